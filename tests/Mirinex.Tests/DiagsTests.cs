/*
 * Checks the shape of Diags output: that RenderAll keeps its section order, that Render and Header
 * join and underline lines, the line count of each section, and that size values are written in
 * binary units.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Mirinex;
using Xunit;

namespace Mirinex.Tests;

public class DiagsTests
{
    /// <summary>
    /// Matches a colon, a number that may hold dots or commas, one space, and a binary unit at the
    /// end of the line, such as ":1.5 KiB".
    /// </summary>
    private const string Size = @":\d[\d.,]* (B|KiB|MiB|GiB|TiB|PiB|EiB)$";

    [Fact]
    public void RenderAllJoinsTheSectionsInOrder()
    {
        var report = Diags.RenderAll(" | ");
        // The " | " prefix on each later marker shows that each section starts right after a
        // separator.
        var sections = new[] { "OS :", " | HW Processor Count:", " | GC INFO: A gen0", " | Drive Name:" }
            .Select(s => report.IndexOf(s, StringComparison.Ordinal)).ToArray();

        Assert.Equal(0, sections[0]);
        // A missing marker gives -1 and breaks this ascending order.
        Assert.Equal(sections.OrderBy(i => i), sections);
        Assert.DoesNotContain("Info Error:", report);
        // With the default separator, splitting on newline puts "OS Version:" at the start of the
        // second line.
        Assert.StartsWith("OS Version:", Diags.RenderAll().Split('\n')[1]);
    }

    [Fact]
    public void RenderJoinsLinesAndHeaderAddsDashes()
    {
        // The title "GC INFO: X" has ten characters and gets ten dashes, and the longer GC title
        // below also gets ten, so the dash count is fixed.
        Assert.Equal("GC INFO: X\n----------\na", Diags.Render(new[] { Diags.Header("GC INFO: X"), "a" }));
        Assert.Equal("a, b", Diags.Render(new[] { "a", "b" }, ", "));
        Assert.Equal("", Diags.Render(null));
        Assert.Equal("", Diags.Render(Array.Empty<string>()));
    }

    [Fact]
    public void OSInfoHasSevenLines()
    {
        var lines = Diags.GetOSInfo().ToList();

        Assert.Equal(7, lines.Count);
        Assert.Equal($"OS :{Environment.OSVersion.Platform}", lines[0]);
        Assert.StartsWith(".NET Framework:", lines[6]);
    }

    [Fact]
    public void ProcessInfoHasCountsSizesAndTimes()
    {
        var lines = Diags.GetProcessInfo().ToList();

        Assert.Equal(14, lines.Count);
        Assert.Equal($"HW Processor Count:{Environment.ProcessorCount}", lines[0]);
        Assert.Matches("^Process PeakWorkingSet64" + Size, lines[7]);
        var started = lines[10].Substring("Process started:".Length);
        // ParseExact throws if the start time is not in sortable "s" form, which fails the test.
        DateTime.ParseExact(started, "s", CultureInfo.InvariantCulture);
        Assert.StartsWith("Process TotalProcessorTime in sec:", lines[13]);
    }

    [Fact]
    public void GarbageCollectorInfoHasThreeKinds()
    {
        var lines = Diags.GetGarbageCollectorInfo().ToList();

        // One header line plus three GC kinds of nine lines each, each kind opening with its title
        // line at 1, 10 and 19.
        Assert.Equal(27, lines.Count);
        Assert.Equal("GC INFO: A gen0 or gen1 collection\n----------", lines[0]);
        Assert.Equal("GC Ephemeral info:", lines[1]);
        Assert.Matches("^GC Total Available" + Size, lines[7]);
        Assert.Equal("GC FullBlocking info:", lines[10]);
        Assert.Equal("GC Background info:", lines[19]);
    }

    [Fact]
    public void UnknownGarbageCollectorKindGivesOneErrorLine()
    {
        // 42 is no named GCKind, so its number appears in the error text.
        var line = Assert.Single(Diags.GetSpecificGarbageCollectorInfo((GCKind)42));

        Assert.StartsWith("GC 42 Info Error:", line);
    }

    [Fact]
    public void DrivesInfoHasFiveLinesForEachDrive()
    {
        var drives = DriveInfo.GetDrives();
        var lines = Diags.GetDrivesInfo().ToList();

        Assert.Equal(5 * drives.Length, lines.Count);
        // Assumes at least one drive.
        Assert.Equal($"Drive Name:{drives[0].Name}", lines[0]);
        Assert.Matches($"^Drive {drives[0].Name} Total size" + Size, lines[4]);
    }
}
