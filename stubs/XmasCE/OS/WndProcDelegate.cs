// Stand-in for the outside framework's XmasCE.OS.WndProcDelegate: a window procedure.
using System;

namespace XmasCE.OS
{
    public delegate IntPtr WndProcDelegate(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam);
}
