// Stand-in for the outside framework's XmasCE.OS.OSMemoryStatus: the Win32 MEMORYSTATUS structure.
using System.Runtime.InteropServices;

namespace XmasCE.OS
{
    [StructLayout(LayoutKind.Sequential)]
    public struct OSMemoryStatus
    {
        public int dwLength;
        public uint dwMemoryLoad;
        public uint dwTotalPhys;
        public uint dwAvailPhys;
        public uint dwTotalPageFile;
        public uint dwAvailPageFile;
        public uint dwTotalVirtual;
        public uint dwAvailVirtual;
    }
}
