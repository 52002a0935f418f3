// Stand-in for a GUI member of the outside framework's XmasCE.OS.Native that 007 App.Updater calls:
// WM_COPYDATA to a window of this program or of another (Native.Windows.cs).
using System;
using System.Runtime.InteropServices;

namespace XmasCE.OS
{
    public static partial class Native
    {
        public static IntPtr SendMessage(IntPtr hWnd, WM msg, IntPtr wParam, ref COPYDATASTRUCT data)
        {
            IntPtr result;
            if (SendToOtherWindow(hWnd, msg, wParam, data, out result))
                return result;
            IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(COPYDATASTRUCT)));
            try
            {
                Marshal.StructureToPtr(data, lParam, false);
                return SendMessage(hWnd, msg, wParam, lParam);
            }
            finally
            {
                Marshal.FreeHGlobal(lParam);
            }
        }
    }
}
