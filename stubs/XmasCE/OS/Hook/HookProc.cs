// Stand-in for the outside framework's XmasCE.OS.Hook.HookProc: a low-level keyboard hook procedure.
using System;

namespace XmasCE.OS.Hook
{
    public delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);
}
