// Stand-in for the outside framework's XmasCE.OS.RECT: a rectangle by its edges.
using System.Runtime.InteropServices;

namespace XmasCE.OS
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left, Top, Right, Bottom;
        public int Width { get { return Right - Left; } }
        public int Height { get { return Bottom - Top; } }
    }
}
