// Stand-in for the outside framework's XmasCE.OS.SCROLLINFO: range, page and position of a scroll bar.
using System.Runtime.InteropServices;

namespace XmasCE.OS
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SCROLLINFO
    {
        public int cbSize;
        public int fMask;
        public int nMin;
        public int nMax;
        public int nPage;
        public int nPos;
        public int nTrackPos;
    }
}
