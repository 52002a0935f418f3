// Stand-in for the outside framework's XmasCE.OS.GESTUREINFO: one gesture, as Native.GetGestureInfo
// hands it out; ptsLocation is in screen coordinates.
using System;
using System.Runtime.InteropServices;

namespace XmasCE.OS
{
    [StructLayout(LayoutKind.Sequential)]
    public struct GESTUREINFO
    {
        public int cbSize;
        public int dwFlags;
        public int dwID;
        public IntPtr hwndTarget;
        public POINTS ptsLocation;
        public int dwInstanceID;
        public int dwSequenceID;
        public ulong ullArguments;
        public int cbExtraArgs;
    }
}
