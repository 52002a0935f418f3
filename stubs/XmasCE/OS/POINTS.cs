// Stand-in for the outside framework's XmasCE.OS.POINTS: a point of two shorts.
using System.Runtime.InteropServices;

namespace XmasCE.OS
{
    [StructLayout(LayoutKind.Sequential)]
    public struct POINTS
    {
        public short X;
        public short Y;
    }
}
