// Stand-in for the outside framework's XmasCE.OS.Hook.KBDLLHOOKSTRUCT: the key that a keyboard hook sees.
using System;
using System.Runtime.InteropServices;

namespace XmasCE.OS.Hook
{
    [StructLayout(LayoutKind.Sequential)]
    public struct KBDLLHOOKSTRUCT
    {
        public uint vkCode;
        public uint scanCode;
        public uint flags;
        public uint time;
        public IntPtr dwExtraInfo;
    }
}
