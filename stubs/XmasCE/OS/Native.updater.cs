// Stand-in for GUI members of the outside framework's XmasCE.OS.Native that 007 App.Updater calls.
// There is no shell task bar or input panel here, and only this program's windows can be found.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace XmasCE.OS
{
    public static partial class Native
    {
        public static void HideTaskBar()
        {
        }

        public static void HideIMPanel()
        {
        }

        /// <summary>The open form of this program with the window name; IntPtr.Zero where none is open.</summary>
        public static IntPtr FindWindow(string className, string windowName)
        {
            foreach (Form form in System.Windows.Forms.Application.OpenForms)
                if (form.Text == windowName)
                    return form.Handle;
            return IntPtr.Zero;
        }

        public static IntPtr SendMessage(IntPtr hWnd, WM msg, IntPtr wParam, ref COPYDATASTRUCT data)
        {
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
