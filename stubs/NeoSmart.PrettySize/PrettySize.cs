/*
 * Stand-in for the NeoSmart.PrettySize package, which the NuGet registry here does not serve. It
 * holds only the members that Mirinex.Diags calls, and hands the formatting on to ByteSizeLib,
 * which writes byte counts in binary units such as "1.5 KiB" or "23.54 GiB".
 */
using ByteSizeLib;

namespace NeoSmart.PrettySize;

public enum UnitBase
{
    Binary,
}

public enum UnitStyle
{
    Abbreviated,
}

public static class PrettySize
{
    public static string Format(long bytes, UnitBase unitBase, UnitStyle unitStyle)
    {
        return ByteSize.FromBytes(bytes).ToBinaryString();
    }
}
