// Stand-in for the GUI members of the outside framework's XmasCE.OS.Native (window procedures,
// messages, gestures, text and shapes on a Graphics). Mono has no window subclassing and no
// WM_GESTURE: a procedure set by SetWindowLong(GWL.WNDPROC) is kept here, and the mouse events that
// Mono delivers to its control are turned into the LBUTTON and GESTURE messages it expects (tap,
// double tap, hold, pan, flick). A message the procedure passes on to the previous one ends in
// DefWindowProc below; an unhandled gesture goes on to the parent, as on Windows CE.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace XmasCE.OS
{
    public static partial class Native
    {
        public const int HC_ACTION = 0;
        public const int DT_LEFT = 0x0, DT_CENTER = 0x1, DT_RIGHT = 0x2, DT_VCENTER = 0x4;

        [Flags]
        public enum DrawTextFormatFlags : int
        {
            DT_TOP = 0x0, DT_LEFT = 0x0, DT_CENTER = 0x1, DT_RIGHT = 0x2, DT_VCENTER = 0x4,
            DT_BOTTOM = 0x8, DT_WORDBREAK = 0x10, DT_SINGLELINE = 0x20, DT_NOPREFIX = 0x800,
            DT_END_ELLIPSIS = 0x8000,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PAINTSTRUCT
        {
            public IntPtr hdc;
            public bool fErase;
            public RECT rcPaint;
        }

        #region window procedures
        /// <summary>The token GetWindowLong gives for a window's own (Mono's) procedure.</summary>
        internal const int OwnProc = 1;
        private static readonly Dictionary<int, WndProcDelegate> procTable = new Dictionary<int, WndProcDelegate>();
        private static int lastProc = OwnProc;
        private static readonly Dictionary<IntPtr, int> currentProc = new Dictionary<IntPtr, int>();
        private static readonly Dictionary<IntPtr, int> windowLongs = new Dictionary<IntPtr, int>();

        public static int GetWindowLong(IntPtr hWnd, GWL nIndex)
        {
            int value;
            if (nIndex == GWL.WNDPROC)
                return currentProc.TryGetValue(hWnd, out value) ? value : OwnProc;
            // Any index other than the procedure gives only what SetWindowLong stored here, or 0
            // when nothing was stored, unlike Windows, which reports the window's actual style
            // bits.
            return windowLongs.TryGetValue(Key(hWnd, nIndex), out value) ? value : 0;
        }

        public static int SetWindowLong(IntPtr hWnd, GWL nIndex, IntPtr dwNewLong)
        {
            if (nIndex != GWL.WNDPROC)
                return SetWindowLong(hWnd, nIndex, dwNewLong.ToInt32());
            // Windows returns the previous procedure's address. Here each procedure set gets a
            // counting token from 2 up, which is never reused, and GetWindowLong and SetWindowLong
            // return that token, with OwnProc standing for Mono's own procedure.
            WndProcDelegate proc = (WndProcDelegate)Marshal.GetDelegateForFunctionPointer(dwNewLong, typeof(WndProcDelegate));
            procTable[++lastProc] = proc;
            return SetWindowLong(hWnd, nIndex, lastProc);
        }

        public static int SetWindowLong(IntPtr hWnd, GWL nIndex, int dwNewLong)
        {
            int previous = GetWindowLong(hWnd, nIndex);
            if (nIndex != GWL.WNDPROC)
            {
                // The value is only recorded. Unlike on Windows, a new style or extended style
                // does not change the control.
                windowLongs[Key(hWnd, nIndex)] = dwNewLong;
                return previous;
            }
            if (dwNewLong == OwnProc)
            {
                currentProc.Remove(hWnd);
                procTable.Remove(previous);
            }
            else
            {
                if (!currentProc.ContainsKey(hWnd))
                {
                    GestureRecognizer.Attach(Control.FromHandle(hWnd));
                    if (Control.FromHandle(hWnd) is Form)
                        PublishWindows();
                }
                currentProc[hWnd] = dwNewLong;
            }
            return previous;
        }

        private static IntPtr Key(IntPtr hWnd, GWL nIndex)
        {
            return new IntPtr(hWnd.ToInt64() * 32 - (int)nIndex);
        }

        public static IntPtr CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
        {
            WndProcDelegate proc;
            if (procTable.TryGetValue(lpPrevWndFunc.ToInt32(), out proc))
                return proc(hWnd, msg, wParam, lParam);
            return DefWindowProc(hWnd, msg, wParam, lParam);
        }

        /// <summary>
        /// What is left of a message once no procedure handled it: Mono's control has already seen
        /// its own input, so only these are acted on here.
        /// </summary>
        private static IntPtr DefWindowProc(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return IntPtr.Zero;
            // Only gestures, paint, close and key messages are acted on. Any other message is
            // dropped with a zero result, unlike Windows' DefWindowProc, which gives default
            // behaviour and results for many more messages.
            switch (msg)
            {
                case WM.GESTURE:
                    for (Control parent = control.Parent; parent != null; parent = parent.Parent)
                        if (parent.IsHandleCreated && currentProc.ContainsKey(parent.Handle))
                            return SendMessage(parent.Handle, msg, wParam, lParam);
                    break;
                case WM.PAINT:
                    control.Refresh();
                    break;
                case WM.CLOSE:
                    // Windows closes a disabled window too; Mono's Form.Close passes over it.
                    if (control is Form)
                    {
                        control.Enabled = true;
                        ((Form)control).Close();
                    }
                    break;
                case WM.KEYDOWN:
                case WM.KEYUP:
                    Control focused = control;
                    if (control is ContainerControl && ((ContainerControl)control).ActiveControl != null)
                        focused = ((ContainerControl)control).ActiveControl;
                    KeyEventArgs e = new KeyEventArgs((Keys)wParam.ToInt32());
                    typeof(Control).GetMethod(msg == WM.KEYDOWN ? "OnKeyDown" : "OnKeyUp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Invoke(focused, new object[] { e });
                    break;
            }
            return IntPtr.Zero;
        }

        public static IntPtr SendMessage(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
        {
            int token;
            if (currentProc.TryGetValue(hWnd, out token))
                return CallWindowProc(new IntPtr(token), hWnd, msg, wParam, lParam);
            return DefWindowProc(hWnd, msg, wParam, lParam);
        }

        public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            return SendMessage(hWnd, (WM)msg, wParam, lParam);
        }

        public static bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            return PostMessage(hWnd, (int)msg, wParam, lParam);
        }

        public static bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null || control.IsDisposed || !control.IsHandleCreated)
                return false;
            // Unlike Windows, the message is not queued. It runs later on the control's thread
            // through BeginInvoke, and a window without a live Mono control gives false.
            control.BeginInvoke(new MethodInvoker(() => SendMessage(hWnd, (WM)msg, wParam, lParam)));
            return true;
        }

        public static bool PostMessage(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
        {
            return PostMessage(hWnd, (int)msg, wParam, lParam);
        }

        public static int LOWORD(int value)
        {
            return value & 0xFFFF;
        }

        public static Point LParamToPoint(int lParam)
        {
            return new Point((short)(lParam & 0xFFFF), (short)(lParam >> 16));
        }

        /// <summary>The active form; without a window manager, the form that holds the focus.</summary>
        public static IntPtr GetForegroundWindow()
        {
            Form form = Form.ActiveForm;
            if (form == null)
                foreach (Form open in System.Windows.Forms.Application.OpenForms)
                    if (open.ContainsFocus)
                        form = open;
            return form != null ? form.Handle : IntPtr.Zero;
        }

        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            Form form = Control.FromHandle(hWnd) as Form;
            if (form == null)
                return false;
            form.Activate();
            return true;
        }

        public static bool EnableWindow(IntPtr hWnd, bool bEnable)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return false;
            bool wasDisabled = !control.Enabled;
            // A form not shown yet is left as it is: showing it as a dialog enables its window,
            // as the modal loop does on Windows CE.
            if (control is Form && !control.Visible)
                return wasDisabled;
            control.Enabled = bEnable;
            return wasDisabled;
        }

        public static bool GetWindowRect(IntPtr hWnd, ref RECT rect)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return false;
            Rectangle r = control.Parent == null ? control.Bounds : control.RectangleToScreen(new Rectangle(Point.Empty, control.Size));
            rect.Left = r.Left; rect.Top = r.Top; rect.Right = r.Right; rect.Bottom = r.Bottom;
            return true;
        }

        public static bool GetClientRect(IntPtr hWnd, ref RECT rect)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return false;
            rect.Left = 0; rect.Top = 0; rect.Right = control.ClientSize.Width; rect.Bottom = control.ClientSize.Height;
            return true;
        }

        private static readonly Dictionary<IntPtr, Graphics> windowDCs = new Dictionary<IntPtr, Graphics>();

        public static IntPtr GetWindowDC(IntPtr hWnd)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return IntPtr.Zero;
            // CreateGraphics covers only the client area, unlike a Windows window DC, which also
            // takes in the title bar and borders.
            Graphics g = control.CreateGraphics();
            IntPtr hdc = g.GetHdc();
            windowDCs[hdc] = g;
            return hdc;
        }

        public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
        {
            Graphics g;
            if (!windowDCs.TryGetValue(hDC, out g))
                return 0;
            windowDCs.Remove(hDC);
            g.ReleaseHdc(hDC);
            g.Dispose();
            return 1;
        }

        public static IntPtr BeginPaint(IntPtr hWnd, ref PAINTSTRUCT ps)
        {
            // Unlike Windows, no update region is validated here, and rcPaint and fErase are left
            // as they were.
            ps.hdc = GetWindowDC(hWnd);
            return ps.hdc;
        }

        public static bool EndPaint(IntPtr hWnd, ref PAINTSTRUCT ps)
        {
            return ReleaseDC(hWnd, ps.hdc) == 1;
        }

        /// <summary>Moves the children of the window by (dx, dy) and repaints it.</summary>
        public static int ScrollWindowEx(IntPtr hWnd, int dx, int dy, uint flags)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return 0;
            // Only child controls move: unlike Windows, the window's drawn pixels are not
            // scrolled. The result is always 1 for any window that is found, rather than a region
            // type.
            if ((flags & (uint)ScrollWindowExFlags.SW_SCROLLCHILDREN) != 0)
                foreach (Control child in control.Controls)
                    child.Location = new Point(child.Left + dx, child.Top + dy);
            if ((flags & (uint)ScrollWindowExFlags.SW_INVALIDATE) != 0)
                control.Invalidate();
            return 1;
        }

        /// <summary>Draws the source rectangle stretched over the destination rectangle. The device
        /// contexts that Mono's Graphics.GetHdc hands out are libgdiplus's graphics, whose cairo
        /// context follows their first field: the source context's surface is painted through the
        /// destination's (over it: the placeholder images are transparent).</summary>
        public static bool StretchBlt(IntPtr hdcDest, int nXOriginDest, int nYOriginDest, int nWidthDest, int nHeightDest,
            IntPtr hdcSrc, int nXOriginSrc, int nYOriginSrc, int nWidthSrc, int nHeightSrc, uint dwRop)
        {
            // dwRop is never read, so the source is always painted over the destination, where
            // Windows applies the given raster operation.
            if (hdcDest == IntPtr.Zero || hdcSrc == IntPtr.Zero || nWidthSrc <= 0 || nHeightSrc <= 0)
                return false;
            IntPtr dest = Marshal.ReadIntPtr(hdcDest, IntPtr.Size);
            IntPtr source = cairo_get_target(Marshal.ReadIntPtr(hdcSrc, IntPtr.Size));
            cairo_surface_flush(source);
            cairo_save(dest);
            cairo_identity_matrix(dest);
            cairo_rectangle(dest, nXOriginDest, nYOriginDest, nWidthDest, nHeightDest);
            cairo_clip(dest);
            cairo_translate(dest, nXOriginDest, nYOriginDest);
            cairo_scale(dest, (double)nWidthDest / nWidthSrc, (double)nHeightDest / nHeightSrc);
            cairo_set_source_surface(dest, source, -nXOriginSrc, -nYOriginSrc);
            cairo_paint(dest);
            cairo_restore(dest);
            return cairo_status(dest) == 0;
        }

        private const string Cairo = "libcairo.so.2";
        [DllImport(Cairo)] private static extern IntPtr cairo_get_target(IntPtr cr);
        [DllImport(Cairo)] private static extern void cairo_surface_flush(IntPtr surface);
        [DllImport(Cairo)] private static extern void cairo_save(IntPtr cr);
        [DllImport(Cairo)] private static extern void cairo_restore(IntPtr cr);
        [DllImport(Cairo)] private static extern void cairo_identity_matrix(IntPtr cr);
        [DllImport(Cairo)] private static extern void cairo_rectangle(IntPtr cr, double x, double y, double width, double height);
        [DllImport(Cairo)] private static extern void cairo_clip(IntPtr cr);
        [DllImport(Cairo)] private static extern void cairo_translate(IntPtr cr, double x, double y);
        [DllImport(Cairo)] private static extern void cairo_scale(IntPtr cr, double x, double y);
        [DllImport(Cairo)] private static extern void cairo_set_source_surface(IntPtr cr, IntPtr surface, double x, double y);
        [DllImport(Cairo)] private static extern void cairo_paint(IntPtr cr);
        [DllImport(Cairo)] private static extern int cairo_status(IntPtr cr);
        #endregion

        /// <summary>The open form whose title is windowName, else another process's (the class name is not kept).</summary>
        public static IntPtr FindWindow(string className, string windowName)
        {
            IntPtr own = OpenForm(windowName);
            return own != IntPtr.Zero ? own : FindOtherWindow(windowName);
        }

        /// <summary>There is no task bar or input panel beside the program's window: nothing to hide.</summary>
        public static void HideTaskBar()
        {
        }

        public static void ShowTaskBar()
        {
        }

        public static void HideIMPanel()
        {
        }

        public static bool SetCursorPos(int x, int y)
        {
            Cursor.Position = new Point(x, y);
            return true;
        }

        /// <summary>Draws the bitmap file into the rectangle.</summary>
        public static bool LoadBitmapFromFile(Graphics graph, int x, int y, int width, int height, string file)
        {
            if (!System.IO.File.Exists(file))
                return false;
            using (Image image = Image.FromFile(file))
                graph.DrawImage(image, new Rectangle(x, y, width, height));
            return true;
        }

        #region caret
        private static IntPtr caretWindow;
        private static Rectangle caret;

        /// <summary>One caret for the program, drawn as a bar on its window while shown.</summary>
        public static bool CreateCaret(IntPtr hWnd, int hBitmap, int nWidth, int nHeight)
        {
            // hBitmap is ignored and a zero width becomes 1, whereas Windows draws a bitmap caret
            // or uses the system border width.
            caretWindow = hWnd;
            caret.Size = new Size(Math.Max(1, nWidth), nHeight);
            return true;
        }

        public static bool SetCaretPos(int x, int y)
        {
            caret.Location = new Point(x, y);
            return true;
        }

        public static bool ShowCaret(IntPtr hWnd)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null || hWnd != caretWindow)
                return false;
            // The caret is drawn once, with no blinking and no show count, unlike Windows, whose
            // caret blinks and needs as many ShowCaret calls as HideCaret calls.
            using (Graphics g = control.CreateGraphics())
            using (Brush brush = new SolidBrush(control.ForeColor))
                g.FillRectangle(brush, caret);
            return true;
        }

        public static bool HideCaret(IntPtr hWnd)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null || hWnd != caretWindow)
                return false;
            control.Invalidate(caret);
            return true;
        }

        public static bool DestroyCaret()
        {
            // A bar that is already drawn stays until the window repaints, whereas Windows removes
            // a destroyed caret from the screen.
            caretWindow = IntPtr.Zero;
            return true;
        }
        #endregion

        #region gestures
        private static readonly Dictionary<IntPtr, GESTUREINFO> gestures = new Dictionary<IntPtr, GESTUREINFO>();
        private static int lastGesture = 0;

        public static bool GetGestureInfo(IntPtr hGestureInfo, ref GESTUREINFO pGestureInfo)
        {
            GESTUREINFO gi;
            if (!gestures.TryGetValue(hGestureInfo, out gi))
                return false;
            gi.cbSize = pGestureInfo.cbSize;
            pGestureInfo = gi;
            return true;
        }

        /// <summary>Sends the gesture to the window as a WM_GESTURE message.</summary>
        public static bool Gesture(IntPtr hWnd, ref GESTUREINFO pGestureInfo, byte[] pExtraArguments)
        {
            IntPtr handle = new IntPtr(++lastGesture);
            pGestureInfo.hwndTarget = hWnd;
            gestures[handle] = pGestureInfo;
            try
            {
                SendMessage(hWnd, WM.GESTURE, IntPtr.Zero, handle);
            }
            finally
            {
                gestures.Remove(handle);
            }
            return true;
        }

        public static bool IsPanning(ref GESTUREINFO gi)
        {
            return gi.dwID == GID.PAN && (gi.dwFlags & GF.GF_END) == 0;
        }

        /// <summary>A flick's arguments: direction in the low byte, velocity (pixels a second) above it.</summary>
        public static ulong GIDScrollArguments(GID_SCROLL_DIR direction, int velocity)
        {
            return (ulong)(uint)direction | ((ulong)(uint)velocity << 8);
        }

        public static GID_SCROLL_DIR GetGIDScrollDirection(ulong ullArguments)
        {
            return (GID_SCROLL_DIR)(int)(ullArguments & 0xFF);
        }

        public static int GetGIDScrollVelocity(ulong ullArguments)
        {
            return (int)(ullArguments >> 8);
        }
        #endregion

        #region text and shapes
        public static void DrawText(Graphics g, string text, Font font, Color color, Rectangle rect, TextFormatFlags format)
        {
            DrawText(g, text, font, color, rect, (int)format);
        }

        public static void DrawText(Graphics g, string text, Font font, Color color, Rectangle rect, DrawTextFormatFlags format)
        {
            DrawText(g, text, font, color, rect, (int)format);
        }

        public static void DrawText(Graphics g, string text, Font font, Color color, Rectangle rect, uint format)
        {
            DrawText(g, text, font, color, rect, (int)format);
        }

        /// <summary>Draws text with Win32 DT_* flags (the same numbers as TextFormatFlags).</summary>
        public static void DrawText(Graphics g, string text, Font font, Color color, Rectangle rect, int format)
        {
            if (string.IsNullOrEmpty(text) || font == null)
                return;
            TextRenderer.DrawText(g, text, font, rect, color, (System.Windows.Forms.TextFormatFlags)format);
        }

        /// <summary>The size that the text takes wrapped to the width of rect.</summary>
        public static Size MeasureString(IntPtr hWnd, string text, Rectangle rect, Font font)
        {
            if (string.IsNullOrEmpty(text) || font == null)
                return Size.Empty;
            return TextRenderer.MeasureText(text, font, new Size(rect.Width, int.MaxValue),
                System.Windows.Forms.TextFormatFlags.WordBreak | System.Windows.Forms.TextFormatFlags.NoPadding | System.Windows.Forms.TextFormatFlags.NoPrefix);
        }

        public static Size MeasureString(Graphics g, string text, Rectangle rect, Font font)
        {
            return MeasureString(g, text, rect, true, font);
        }

        public static Size MeasureString(Graphics g, string text, Rectangle rect, bool wordBreak, Font font)
        {
            if (string.IsNullOrEmpty(text) || font == null)
                return Size.Empty;
            System.Windows.Forms.TextFormatFlags flags = System.Windows.Forms.TextFormatFlags.NoPadding | System.Windows.Forms.TextFormatFlags.NoPrefix;
            if (wordBreak)
                flags |= System.Windows.Forms.TextFormatFlags.WordBreak;
            return TextRenderer.MeasureText(g, text, font, new Size(wordBreak ? rect.Width : int.MaxValue, int.MaxValue), flags);
        }

        public static void RoundRect(Graphics g, DashStyle style, int penWidth, Color penColor, Rectangle rect, int ellipseWidth, int ellipseHeight)
        {
            DrawRoundRect(g, style, penWidth, penColor, null, rect, ellipseWidth, ellipseHeight);
        }

        public static void RoundRect(Graphics g, DashStyle style, int penWidth, Color penColor, Color fillColor, Rectangle rect, int ellipseWidth, int ellipseHeight)
        {
            DrawRoundRect(g, style, penWidth, penColor, fillColor, rect, ellipseWidth, ellipseHeight);
        }

        private static void DrawRoundRect(Graphics g, DashStyle style, int penWidth, Color penColor, Color? fillColor, Rectangle rect, int ellipseWidth, int ellipseHeight)
        {
            int w = Math.Max(1, Math.Min(ellipseWidth, rect.Width)), h = Math.Max(1, Math.Min(ellipseHeight, rect.Height));
            using (GraphicsPath path = new GraphicsPath())
            {
                Rectangle r = new Rectangle(rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
                path.AddArc(r.Left, r.Top, w, h, 180, 90);
                path.AddArc(r.Right - w, r.Top, w, h, 270, 90);
                path.AddArc(r.Right - w, r.Bottom - h, w, h, 0, 90);
                path.AddArc(r.Left, r.Bottom - h, w, h, 90, 90);
                path.CloseFigure();
                SmoothingMode mode = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.AntiAlias;
                if (fillColor.HasValue)
                    using (Brush brush = new SolidBrush(fillColor.Value))
                        g.FillPath(brush, path);
                using (Pen pen = new Pen(penColor, penWidth) { DashStyle = style })
                    g.DrawPath(pen, path);
                g.SmoothingMode = mode;
            }
        }
        #endregion
    }
}
