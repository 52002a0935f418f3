// Stand-in for the outside framework's XmasCE.OS.COPYDATASTRUCT: the data a WM_COPYDATA carries.
using System;
using System.Runtime.InteropServices;

namespace XmasCE.OS
{
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public int dwData;
        public int cbData;
        public IntPtr lpData;
    }
}
