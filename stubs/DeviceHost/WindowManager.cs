// Stand-in of the device's window manager (Windows CE's) on the start command's X display: the
// window shown is the active one, as is a window the program activates (Form.Activate, which Mono
// asks of a window manager by a _NET_ACTIVE_WINDOW message) unless one shown after it is active;
// when the active window goes and the program activates none (a dialog's owner is, as the dialog
// ends), the one shown last is. Mono's Windows Forms takes the active window from the root
// window's _NET_ACTIVE_WINDOW, which a window manager keeps; Xvfb has none, so no screen was ever
// activated (and ucForm hands the status bar to the screen activated).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace DeviceHost
{
    public static class WindowManager
    {
        private const int DestroyNotify = 17, UnmapNotify = 18, MapNotify = 19, ClientMessage = 33;
        private const int SubstructureNotifyMask = 1 << 19, XA_WINDOW = 33, PropModeReplace = 0;

        private delegate int ErrorHandler(IntPtr display, IntPtr error);
        // A window gone before its request is served is no fault here.
        private static readonly ErrorHandler Ignore = delegate { return 0; };

        [DllImport("libX11")] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11")] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11")] private static extern int XSelectInput(IntPtr display, IntPtr window, IntPtr mask);
        [DllImport("libX11")] private static extern int XNextEvent(IntPtr display, IntPtr e);
        [DllImport("libX11")] private static extern int XPending(IntPtr display);
        [DllImport("libX11")] private static extern int XFlush(IntPtr display);
        [DllImport("libX11")] private static extern IntPtr XSetErrorHandler(ErrorHandler handler);
        [DllImport("libX11")] private static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, IntPtr[] data, int count);

        /// <summary>Keeps the active window of the display that DISPLAY names, if there is one.</summary>
        public static void Start()
        {
            IntPtr display = XOpenDisplay(IntPtr.Zero);
            if (display == IntPtr.Zero)
                return;
            XSetErrorHandler(Ignore);
            new Thread(delegate() { Run(display); }) { IsBackground = true, Name = "window manager" }.Start();
        }

        private static void Run(IntPtr display)
        {
            IntPtr root = XDefaultRootWindow(display);
            IntPtr activeAtom = XInternAtom(display, "_NET_ACTIVE_WINDOW", false);
            XSelectInput(display, root, new IntPtr(SubstructureNotifyMask));
            // Each top-level window by the order it was last shown in, and those shown now.
            Dictionary<IntPtr, long> order = new Dictionary<IntPtr, long>();
            HashSet<IntPtr> shown = new HashSet<IntPtr>();
            IntPtr active = IntPtr.Zero, window;
            long count = 0, requested;
            int none = 0;
            // XEvent: its type, then (after serial, send_event and display) two windows and an int.
            int n = IntPtr.Size;
            IntPtr e = Marshal.AllocHGlobal(24 * n);
            while (true)
            {
                if (XPending(display) == 0)
                {
                    // With none active for a while (the program activates the next, such as a
                    // dialog's owner when it ends), the one shown last is, as on Windows CE.
                    Thread.Sleep(20);
                    if (active != IntPtr.Zero || shown.Count == 0 || Environment.TickCount - none < 300)
                        continue;
                    window = IntPtr.Zero;
                    foreach (IntPtr w in shown)
                        if (window == IntPtr.Zero || order[w] > order[window])
                            window = w;
                }
                else
                {
                    XNextEvent(display, e);
                    int type = Marshal.ReadInt32(e);
                    IntPtr first = Marshal.ReadIntPtr(e, 4 * n), second = Marshal.ReadIntPtr(e, 5 * n);
                    if (type == MapNotify && Marshal.ReadInt32(e, 6 * n) == 0)
                    {
                        order[second] = ++count;
                        shown.Add(second);
                        window = second;
                    }
                    // A window shown before the active one does not take its place (Mono asks for
                    // the dialog running when a popup or a menu shown over it becomes active); a
                    // window shown after it, but gone (a dialog that closed), leaves none active.
                    else if (type == ClientMessage && second == activeAtom && order.TryGetValue(first, out requested)
                        && (active == IntPtr.Zero || requested > order[active]))
                        window = shown.Contains(first) ? first : IntPtr.Zero;
                    else if ((type == UnmapNotify || type == DestroyNotify) && shown.Remove(second) && second == active)
                        window = IntPtr.Zero;
                    else
                        continue;
                }
                if (window == active)
                    continue;
                active = window;
                none = Environment.TickCount;
                XChangeProperty(display, root, activeAtom, new IntPtr(XA_WINDOW), 32, PropModeReplace, new[] { active }, 1);
                XFlush(display);
            }
        }
    }
}
