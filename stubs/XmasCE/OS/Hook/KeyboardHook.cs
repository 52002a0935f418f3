// Stand-in for the outside framework's XmasCE.OS.Hook.KeyboardHook: a low-level keyboard hook. Mono
// has no system hooks; the key messages that reach the program's message loop are shown to the hook
// first, and those it claims (a non-zero result) go no further.
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace XmasCE.OS.Hook
{
    public static class KeyboardHook
    {
        private static HookFilter filter;

        public static bool InstallKbdHook(IntPtr hInstance, HookProc proc)
        {
            if (filter != null || proc == null)
                return false;
            filter = new HookFilter(proc);
            System.Windows.Forms.Application.AddMessageFilter(filter);
            return true;
        }

        public static bool UninstallKbdHook()
        {
            if (filter == null)
                return false;
            System.Windows.Forms.Application.RemoveMessageFilter(filter);
            filter = null;
            return true;
        }

        /// <summary>No other hook stands behind this one: the key goes on to its window.</summary>
        public static IntPtr CallNextHook(int nCode, IntPtr wParam, IntPtr lParam)
        {
            return IntPtr.Zero;
        }

        private class HookFilter : IMessageFilter
        {
            private readonly HookProc proc;

            public HookFilter(HookProc proc)
            {
                this.proc = proc;
            }

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg != (int)WM.KEYDOWN && m.Msg != (int)WM.KEYUP)
                    return false;
                KBDLLHOOKSTRUCT key = new KBDLLHOOKSTRUCT();
                key.vkCode = (uint)m.WParam.ToInt64();
                key.time = (uint)Environment.TickCount;
                IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(key));
                try
                {
                    Marshal.StructureToPtr(key, lParam, false);
                    return proc(Native.HC_ACTION, new IntPtr(m.Msg), lParam) != IntPtr.Zero;
                }
                finally
                {
                    Marshal.FreeHGlobal(lParam);
                }
            }
        }
    }
}
