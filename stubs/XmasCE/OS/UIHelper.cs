// Stand-in for the outside framework's XmasCE.OS.UIHelper: runs work on a control's UI thread.
using System.Windows.Forms;

namespace XmasCE.OS
{
    public static partial class UIHelper
    {
        /// <summary>Runs the work on the control's thread, and waits for it.</summary>
        public static void UIThread(this Control control, UIThreadDelegate code)
        {
            if (control != null && control.InvokeRequired)
                control.Invoke(code);
            else
                code();
        }

        /// <summary>
        /// Posts code to the control's thread without waiting for it (a control with no window
        /// yet, such as a menu not shown so far, runs it at once): its callers wait for nothing,
        /// and a modal screen it opens (the calibrator that SCPI's MODE:CALIbrator opens) must
        /// not hold the caller. When the control is gone, runs nonUIThreadCode, if any, on the
        /// calling thread instead.
        /// </summary>
        public static void UIThread(this Control control, UIThreadDelegate code, UIThreadDelegate nonUIThreadCode)
        {
            if (control == null || control.IsDisposed)
            {
                if (nonUIThreadCode != null)
                    nonUIThreadCode();
            }
            else if (control.InvokeRequired)
                control.BeginInvoke(code);
            else
                code();
        }

        /// <summary>As UIThread, but does nothing once the control is gone or has no window.</summary>
        public static void UIThreadSafe(Control control, UIThreadDelegate code)
        {
            if (control == null || control.IsDisposed || !control.IsHandleCreated)
                return;
            UIThread(control, code);
        }
    }
}
