// Stand-in for the outside framework's XmasCE.OS.TextFormatFlags: the DT_* flags of Native.DrawText
// (the same numbers as Windows Forms' TextFormatFlags).
using System;

namespace XmasCE.OS
{
    [Flags]
    public enum TextFormatFlags : int
    {
        Default = 0x0, Top = 0x0, Left = 0x0,
        HorizontalCenter = 0x1, Right = 0x2, VerticalCenter = 0x4, Bottom = 0x8,
        WordBreak = 0x10, SingleLine = 0x20, NoPrefix = 0x800,
        EndEllipsis = 0x8000, WordEllipsis = 0x40000,
    }
}
