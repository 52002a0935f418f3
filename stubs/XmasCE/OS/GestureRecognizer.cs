// Stand-in for the gesture engine of the outside framework's Windows CE: it watches the mouse events
// that Mono delivers to a control whose window procedure was replaced (Native.SetWindowLong) and
// sends that procedure the messages Windows CE would: WM_LBUTTONDOWN/UP and WM_GESTURE with a tap,
// double tap, hold, or a pan (begin, moves, end) with a flick (GID.SCROLL) when released moving.
// A form's procedure also gets WM_ACTIVATE when Mono activates or deactivates the form. The mouse is
// watched on the window's messages, not the Mouse* events, which a control's own OnMouse* overrides
// may keep from being raised (on Windows CE the gesture comes whatever those overrides do). A
// form disabled under a dialog is deactivated too, as on Windows (Mono's Form passes over it).
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace XmasCE.OS
{
    internal class GestureRecognizer
    {
        private const int PanThreshold = 8;
        private const int HoldTime = 1000;
        private const int FlickVelocity = 300;

        private static Control lastTapControl;
        private static int lastTapTime;

        private readonly Control control;
        private readonly IntPtr handle;
        private readonly Timer holdTimer = new Timer();
        private readonly PressWatcher pressWatcher;
        private bool down, panning, held;
        private Point start, last;
        private int lastTime, velocityX, velocityY;

        public static void Attach(Control control)
        {
            if (control != null)
                new GestureRecognizer(control);
        }

        private GestureRecognizer(Control control)
        {
            this.control = control;
            handle = control.Handle;
            holdTimer.Interval = HoldTime;
            holdTimer.Tick += delegate
            {
                holdTimer.Stop();
                if (down && !panning)
                {
                    held = true;
                    Send(GID.HOLD, 0, start, 0);
                }
            };
            pressWatcher = new PressWatcher(this);
            pressWatcher.AssignHandle(handle);
            control.HandleDestroyed += OnHandleDestroyed;
            Form form = control as Form;
            if (form != null)
            {
                form.Activated += delegate { Native.SendMessage(handle, WM.ACTIVATE, new IntPtr(1), IntPtr.Zero); };
                form.Deactivate += delegate { Native.SendMessage(handle, WM.ACTIVATE, IntPtr.Zero, IntPtr.Zero); };
            }
        }

        private void OnHandleDestroyed(object sender, EventArgs e)
        {
            holdTimer.Dispose();
            pressWatcher.ReleaseHandle();
            control.HandleDestroyed -= OnHandleDestroyed;
            Native.SetWindowLong(handle, GWL.WNDPROC, Native.OwnProc);
        }

        private static IntPtr MakeLParam(Point p)
        {
            return new IntPtr((p.Y << 16) | (p.X & 0xFFFF));
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            down = true;
            panning = held = false;
            start = last = control.PointToScreen(e.Location);
            lastTime = Environment.TickCount;
            velocityX = velocityY = 0;
            Native.SendMessage(control.Handle, WM.LBUTTONDOWN, new IntPtr(1), MakeLParam(e.Location));
            holdTimer.Start();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!down)
                return;
            Point p = control.PointToScreen(e.Location);
            if (!panning)
            {
                if (Math.Abs(p.X - start.X) <= PanThreshold && Math.Abs(p.Y - start.Y) <= PanThreshold)
                    return;
                panning = true;
                holdTimer.Stop();
                Send(GID.BEGIN, 0, start, 0);
                Send(GID.PAN, GF.GF_BEGIN, start, 0);
            }
            int now = Environment.TickCount, dt = Math.Max(1, now - lastTime);
            velocityX = (p.X - last.X) * 1000 / dt;
            velocityY = (p.Y - last.Y) * 1000 / dt;
            last = p;
            lastTime = now;
            Send(GID.PAN, 0, p, 0);
        }

        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (!down)
                return;
            down = false;
            holdTimer.Stop();
            Point p = control.PointToScreen(e.Location);
            if (panning)
            {
                bool moving = Environment.TickCount - lastTime < 100;
                int vx = moving ? velocityX : 0, vy = moving ? velocityY : 0;
                int velocity = Math.Max(Math.Abs(vx), Math.Abs(vy));
                if (velocity > FlickVelocity)
                {
                    GID_SCROLL_DIR dir = Math.Abs(vy) >= Math.Abs(vx)
                        ? (vy < 0 ? GID_SCROLL_DIR.DOWN : GID_SCROLL_DIR.UP)
                        : (vx < 0 ? GID_SCROLL_DIR.RIGHT : GID_SCROLL_DIR.LEFT);
                    ulong args = Native.GIDScrollArguments(dir, velocity);
                    Send(GID.SCROLL, 0, p, args);
                    Send(GID.PAN, GF.GF_END | GF.GF_INERTIA, p, args);
                }
                else
                    Send(GID.PAN, GF.GF_END, p, 0);
                Send(GID.END, 0, p, 0);
            }
            else if (!held)
            {
                int now = Environment.TickCount;
                bool second = lastTapControl == control && now - lastTapTime < SystemInformation.DoubleClickTime;
                lastTapControl = second ? null : control;
                lastTapTime = now;
                Send(second ? GID.DOUBLETAP : GID.TAP, 0, p, 0);
            }
            if (!control.IsDisposed && control.IsHandleCreated)
                Native.SendMessage(control.Handle, WM.LBUTTONUP, IntPtr.Zero, MakeLParam(e.Location));
        }

        /// <summary>Sees the left button's press, moves and release once the control has handled them.</summary>
        private class PressWatcher : NativeWindow
        {
            private readonly GestureRecognizer owner;

            public PressWatcher(GestureRecognizer owner)
            {
                this.owner = owner;
            }

            protected override void WndProc(ref Message m)
            {
                base.WndProc(ref m);
                // Windows deactivates a disabled form too (a dialog's owner, which Mono's ShowDialog
                // disables before the dialog shows); Mono's Form passes over it, so the owner stayed
                // active and was not told when it was active again. The top dialog, disabled while a
                // popup shows, stays active as Mono leaves it: its activation after the popup went
                // would come after its own close.
                if (m.Msg == 0x0006 && m.WParam == IntPtr.Zero && owner.control is Form)
                {
                    ArrayList dialogs = (ArrayList)typeof(Form).GetField("modal_dialogs", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                    if (dialogs.Count == 0 || dialogs[dialogs.Count - 1] != owner.control)
                        typeof(Form).GetProperty("IsActive", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner.control, false, null);
                }
                if (m.Msg == 0x0200 || m.Msg == 0x0201 || m.Msg == 0x0202)
                {
                    // Where the pointer is: Mono also posts the window a move in its parent's frame.
                    Point at = owner.control.PointToClient(Control.MousePosition);
                    MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0);
                    if (m.Msg == 0x0201)
                        owner.OnMouseDown(owner.control, e);
                    else if (m.Msg == 0x0200)
                        owner.OnMouseMove(owner.control, e);
                    else
                        owner.OnMouseUp(owner.control, e);
                }
            }
        }

        private void Send(int id, int flags, Point screen, ulong args)
        {
            if (control.IsDisposed || !control.IsHandleCreated)
                return;
            GESTUREINFO gi = new GESTUREINFO();
            gi.dwID = id;
            gi.dwFlags = flags;
            gi.ptsLocation.X = (short)screen.X;
            gi.ptsLocation.Y = (short)screen.Y;
            gi.ullArguments = args;
            Native.Gesture(control.Handle, ref gi, null);
        }
    }
}
