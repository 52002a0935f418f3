// Stand-in for Windows CE's power manager, its user activity timer, whose events the program's
// PowerManager opens by name: "PowerManager/UserActivity_Active" is set while the user taps or
// presses keys on the program's windows, "PowerManager/UserActivity_Inactive" once nothing came for
// a second. The program's own timeouts (backlight off, sleep, power off) run from there.
using System;
using System.Windows.Forms;

namespace XmasCE.OS
{
    internal sealed class UserActivity : IMessageFilter
    {
        public const string Prefix = "PowerManager/UserActivity_";
        private const int WM_KEYDOWN = 0x0100, WM_LBUTTONDOWN = 0x0201, WM_LBUTTONUP = 0x0202;
        private const int Timeout = 1000;
        private static UserActivity timer;

        private readonly IntPtr active = Native.CreateEvent(IntPtr.Zero, true, false, Prefix + "Active");
        private readonly IntPtr inactive = Native.CreateEvent(IntPtr.Zero, true, true, Prefix + "Inactive");
        private readonly System.Threading.Timer idle;

        private UserActivity()
        {
            idle = new System.Threading.Timer(delegate
            {
                Native.ResetEvent(active);
                Native.SetEvent(inactive);
            });
            System.Windows.Forms.Application.AddMessageFilter(this);
        }

        /// <summary>Brings the timer up, once: the system has it from its start.</summary>
        public static void Start()
        {
            lock (typeof(UserActivity))
                if (timer == null)
                    timer = new UserActivity();
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDOWN || m.Msg == WM_LBUTTONUP || m.Msg == WM_KEYDOWN)
            {
                Native.SetEvent(active);
                Native.ResetEvent(inactive);
                idle.Change(Timeout, System.Threading.Timeout.Infinite);
            }
            return false;
        }
    }
}
