// Stand-in for the outside framework's XmasCE.OS.UIHelper: runs work on a control's UI thread.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace XmasCE.OS
{
    public static partial class UIHelper
    {
        /// <summary>A call waiting to run on a control's thread.</summary>
        private sealed class SentCall
        {
            public Control Control;
            public UIThreadDelegate Code;
            public Exception Error;
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            private int _started;

            /// <summary>Runs the call once, from the thread's message loop or from its wait.</summary>
            public void Run()
            {
                if (Interlocked.Exchange(ref _started, 1) != 0)
                    return;
                try { Code(); }
                catch (Exception ex) { Error = ex; }
                finally { Done.Set(); }
            }
        }

        private static readonly List<SentCall> _sentCalls = new List<SentCall>();

        /// <summary>
        /// Runs the work on the control's thread, and waits for it. As a message sent on the
        /// device, a thread waiting here runs meanwhile the work other threads send to its own
        /// controls (the popup thread builds a popup for the UI thread and asks it back to dim its
        /// screen), so two threads sending to each other don't wait on each other for ever.
        /// </summary>
        public static void UIThread(this Control control, UIThreadDelegate code)
        {
            if (control != null && control.InvokeRequired)
            {
                SentCall call = new SentCall { Control = control, Code = code };
                lock (_sentCalls)
                    _sentCalls.Add(call);
                try
                {
                    control.BeginInvoke(new MethodInvoker(call.Run));
                    while (!call.Done.WaitOne(10, false))
                    {
                        SentCall[] calls;
                        lock (_sentCalls)
                            calls = _sentCalls.ToArray();
                        foreach (SentCall other in calls)
                            if (!other.Control.InvokeRequired && other.Control.IsHandleCreated)
                                other.Run();
                    }
                }
                finally
                {
                    lock (_sentCalls)
                        _sentCalls.Remove(call);
                }
                if (call.Error != null)
                    throw call.Error;
            }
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
            {
                // A control whose window is gone with its closed screen, not yet disposed (the SDC
                // status bar after the SDC screens), is gone too.
                try { control.BeginInvoke(code); }
                catch (InvalidOperationException)
                {
                    if (nonUIThreadCode != null)
                        nonUIThreadCode();
                }
            }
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
