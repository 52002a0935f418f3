// Stand-in for the outside framework's XmasCE.OS.DTFlags: the DT_* flags of Native.DrawText.
using System;

namespace XmasCE.OS
{
    [Flags]
    public enum DTFlags : int
    {
        DT_TOP = 0x0, DT_LEFT = 0x0, DT_CENTER = 0x1, DT_RIGHT = 0x2, DT_VCENTER = 0x4, DT_BOTTOM = 0x8,
        DT_WORDBREAK = 0x10, DT_SINGLELINE = 0x20, DT_NOPREFIX = 0x800, DT_END_ELLIPSIS = 0x8000,
    }
}
