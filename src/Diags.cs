/*
 * Gathers diagnostics about the host OS, the running process, the garbage collector and local
 * drives as "label:value" strings, and joins them into one text report. Each Get method builds its
 * own list and catches any exception, adding a single error line in its place, so one failing
 * source never throws to the caller or stops the other sections. RenderAll chains the sections in
 * a fixed order (OS, process, GC, drives) and hands them to Render with the chosen delimiter. Byte
 * counts go through PrettySize.Format with the default unit base and style. No state is kept
 * between calls, so every call reads fresh values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using NeoSmart.PrettySize;
using System.Diagnostics;
using System.IO;


namespace Mirinex;

public class Diags
{
    
    public static string Render(IEnumerable<string> lines, string delimiter = "\n")
    {
        if (lines == null)
            return String.Empty;
        
        // Count() walks the sequence once and Join walks it again. For RenderAll this does not
        // re-query anything, because each Get method has already returned a finished list before
        // Concat chains them. For example, ["a","b"] gives "a\nb".
        if (lines.Count() == 0 )
            return String.Empty;
        
        return String.Join(delimiter, lines );
    }

    public static string RenderAll(string delimiter = "\n")
    {
        // Each section is evaluated when this expression is built, in the order OS, process, GC,
        // drives, and the report keeps that order.
        return Render(GetOSInfo().Concat(GetProcessInfo()).Concat(GetGarbageCollectorInfo()).Concat(GetDrivesInfo()), delimiter);
    }


    /// <summary>
    /// With the default delimiter the result has a line break in it, so "GC INFO: X" renders as the
    /// text followed by a line of dashes.
    /// </summary>
    public static string Header(string text, string delimiter = "\n----------")
    {
        return text + delimiter;
    }

    public static IEnumerable<string> GetGarbageCollectorInfo()
    {
        var list = new List<string>();

        try
        {
            list.Add(Header($@"GC INFO: A gen0 or gen1 collection", "\n----------"));
            // Each kind is read by its own call, and that call catches its own errors. The outer
            // catch is therefore reached only if building the list or a header fails.
            list.AddRange(GetSpecificGarbageCollectorInfo( GCKind.Ephemeral ));
            list.Add(Header($@"GC INFO: A blocking gen2 collection.", "\n----------"));
            list.AddRange(GetSpecificGarbageCollectorInfo( GCKind.FullBlocking ));
            list.Add(Header($@"GC INFO: A background collection.", "\n----------"));
            list.AddRange(GetSpecificGarbageCollectorInfo( GCKind.Background ));

        }
        catch (Exception e)
        {
            list.Add($@"GC Info Error:{e}");
        }

        return list;

    }

    public static IEnumerable<string> GetSpecificGarbageCollectorInfo( GCKind kind)
    {
        var list = new List<string>();

        try
        {

            // The returned figures describe the most recent collection of the given kind. They can
            // be empty if no collection of that kind has happened yet.
            var info = GC.GetGCMemoryInfo(kind);

            list.Add($@"GC {kind} info:" );
            list.Add($@"GC Finalization Pending Count:{info.FinalizationPendingCount}");
            list.Add($@"GC Heap Size Bytes:{PrettySize.Format(info.HeapSizeBytes, default(UnitBase), default(UnitStyle))}");
            list.Add($@"GC High Memory Threshold:{PrettySize.Format(info.HighMemoryLoadThresholdBytes, default(UnitBase), default(UnitStyle))}");
            list.Add($@"GC Memory Loads Bytes:{PrettySize.Format(info.MemoryLoadBytes, default(UnitBase), default(UnitStyle))}");
            list.Add($@"GC Pinned Objects Count:{info.PinnedObjectsCount}");
            list.Add($@"GC Total Available:{PrettySize.Format(info.TotalAvailableMemoryBytes, default(UnitBase), default(UnitStyle))}");
            list.Add($@"GC Total Committed Bytes:{PrettySize.Format(info.TotalCommittedBytes, default(UnitBase), default(UnitStyle))}");

        }

        catch (Exception e)
        {
            // The kind is included so that an error line shows which of the three collection kinds
            // failed.
            list.Add($@"GC {kind} Info Error:{e}");
        }

        return list;

    }

    public static IEnumerable<string> GetOSInfo()
    {
        var list = new List<string>();

        try
        {
            list.Add($@"OS :{Environment.OSVersion.Platform}");
            list.Add($@"OS Version:{Environment.OSVersion.VersionString}");
            list.Add($@"OS ServicePack:{Environment.OSVersion.ServicePack}");
            list.Add($@"OS Architecture:{RuntimeInformation.OSArchitecture}");
            list.Add($@"OS Description:{RuntimeInformation.OSDescription}");
            list.Add($@"OS Runtime:{RuntimeInformation.RuntimeIdentifier}");
            list.Add($@".NET Framework:{RuntimeInformation.FrameworkDescription}");
        }
        catch (Exception e)
        {
            list.Add($@"OS Info Error:{e}");
        }
        return list;
    }

    public static IEnumerable<string> GetDrivesInfo()
    {
        var list = new List<string>();

        try
        {
            // Any exception ends the whole loop. Lines already added stay in the list, so the
            // failing drive may show its name and type before the error line.
            var drives = DriveInfo.GetDrives();
            
            foreach(var d in drives)
            {
                list.Add( $@"Drive Name:{d.Name}");
                list.Add( $@"Drive {d.Name} Type:{d.DriveType}");
                // The space available to the process can be lower than the total free space when
                // quotas apply.
                list.Add( $@"Drive {d.Name} Free space for process:{PrettySize.Format(d.AvailableFreeSpace, default(UnitBase), default(UnitStyle))}");
                list.Add( $@"Drive {d.Name} Total Free space:{PrettySize.Format(d.TotalFreeSpace, default(UnitBase), default(UnitStyle))}");
                list.Add( $@"Drive {d.Name} Total size:{PrettySize.Format(d.TotalSize, default(UnitBase), default(UnitStyle))}");
                
            }       
            
            
        }
        catch (Exception e)
        {
            list.Add($@"Drives Info Error:{e}");
        }
        
        return list;
    }

    public static IEnumerable<String> GetProcessInfo()
    {
        var list = new List<string>();

        try
        {
            using Process p = Process.GetCurrentProcess();
            list.Add($@"HW Processor Count:{Environment.ProcessorCount}");
            // MaxWorkingSet is pointer-sized and widens to long for Format.
            list.Add($@"Process MaxWorkingSet:{PrettySize.Format(p.MaxWorkingSet, default(UnitBase), default(UnitStyle))}");
            list.Add($@"Process NonpagedSystemMemorySize64:{PrettySize.Format(p.NonpagedSystemMemorySize64, default(UnitBase), default(UnitStyle))}");
            list.Add($@"Process PagedMemorySize64:{PrettySize.Format(p.PagedMemorySize64, default(UnitBase), default(UnitStyle))}");
            list.Add($@"Process PagedSystemMemorySize64:{PrettySize.Format(p.PagedSystemMemorySize64, default(UnitBase), default(UnitStyle))}");
            list.Add($@"Process PeakPagedMemorySize64:{PrettySize.Format(p.PeakPagedMemorySize64, default(UnitBase), default(UnitStyle))}");
            list.Add($@"Process PeakVirtualMemorySize64:{PrettySize.Format(p.PeakVirtualMemorySize64, default(UnitBase), default(UnitStyle))}");
            list.Add($@"Process PeakWorkingSet64:{PrettySize.Format(p.PeakWorkingSet64, default(UnitBase), default(UnitStyle))}");
            list.Add($@"Process VirtualMemorySize64:{PrettySize.Format(p.VirtualMemorySize64, default(UnitBase), default(UnitStyle))}");
            list.Add($@"Process Physical Mem Mapped to the process:{PrettySize.Format(Environment.WorkingSet, default(UnitBase), default(UnitStyle))}");
            // The "s" format gives a sortable UTC stamp such as 2000-01-02T03:04:05, with no zone
            // suffix.
            list.Add( $@"Process started:{p.StartTime.ToUniversalTime().ToString("s")}");
            // Uptime is the current UTC time minus the start time. N1 rounds it to one decimal and
            // uses the current culture's group separator, so 3725.46 seconds prints as "3,725.5"
            // in an English culture.
            list.Add( $@"Process started before (sec):{(DateTime.UtcNow - p.StartTime.ToUniversalTime()).TotalSeconds:N1}");
            list.Add( $@"Process UserProcessorTime in sec:{p.UserProcessorTime.TotalSeconds:N1}");
            // Total processor time is user time plus privileged time, so it is never below the
            // user figure on the line above.
            list.Add( $@"Process TotalProcessorTime in sec:{p.TotalProcessorTime.TotalSeconds:N1}");

        }
        catch (Exception e)
        {
            list.Add($@"Process Info Error:{e}");
        }

        return list;


    }



}
