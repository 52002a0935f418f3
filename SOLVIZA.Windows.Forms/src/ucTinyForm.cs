/*
 * A fixed-size dialog form that, outside design mode, swaps its native window procedure for
 * DefWndProc once its handle exists. The replacement paints the frame itself: a strip across the
 * top in BorderColor or gray, a 1 px BorderColor border, and a black interior. It then calls the
 * virtual OnPaint with a Graphics on the window DC so that derived forms can draw. Move messages
 * and the system move command are swallowed, other messages go to the saved previous procedure,
 * and on WM_DESTROY that procedure is put back before the message is forwarded.
 */
using System;
using XmasCE.OS;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SOLVIZA.Windows.Forms
{
	public class ucTinyForm : Form
    {
        protected static readonly bool IsDesignMode = Utility.IsDesignTime;

        const int TITLEBAR_HEIGHT = 24;
        
        /// <summary>
        /// Saved by Subclass and used for forwarding; Unsubclass sets it back to zero, so the
        /// procedure is restored only once.
        /// </summary>
        protected IntPtr prevWndProc;
        /// <summary>
        /// Kept in a field so the delegate stays reachable for as long as native code holds the
        /// function pointer made from it.
        /// </summary>
        protected WndProcDelegate newWndProc = null;
        protected IntPtr m_hwndControl;

		public ucTinyForm()
		{			            
			Initialize();
            this.BackColor = Color.Black;
		}


		private void Initialize()
		{
			SuspendLayout();
			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			
			AutoScroll = false;
			ControlBox = true;			
            this.FormBorderStyle = FormBorderStyle.FixedDialog;

            ClientSize = new System.Drawing.Size(750, 580);

            
            this.Size = new System.Drawing.Size(752, 605);

            // With Size 752x605 this gives Location (264, 97); integer division drops the half
            // pixel from 195 / 2.
            this.Location = new System.Drawing.Point((1280 - Size.Width) / 2, (800 - Size.Height) / 2);
			Name = "ucTinyForm";
			this.ResumeLayout(false);
		}

        /// <summary>
        /// 測試OnPaint影響
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeBackColor()
        {
            // Returning false keeps the designer from writing BackColor into the code of derived
            // forms, so the black set in the constructor stays.
            return false;
        }

        /// <summary>
        /// In the same way ClientSize, Location and FormBorderStyle are never serialized, which
        /// leaves the values from Initialize in effect.
        /// </summary>
        private bool ShouldSerializeClientSize()
        {
            return false;
        }

        private bool ShouldSerializeLocation()
        {
            return false;
        }

        private bool ShouldSerializeFormBorderStyle()
        {
            return false;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Subclassing waits for the handle because it changes the native window's procedure
            // and styles; it is skipped at design time.
            if (!IsDesignMode) Subclass();
        }

        private void Subclass()
        {
            newWndProc = new WndProcDelegate(DefWndProc);
            // The current procedure is saved before SetWindowLong installs the replacement, so
            // every message DefWndProc does not handle can still be passed on.
            this.prevWndProc = (IntPtr)Native.GetWindowLong(base.Handle, GWL.WNDPROC);
            Native.SetWindowLong(base.Handle, GWL.WNDPROC, Marshal.GetFunctionPointerForDelegate(newWndProc));
                        
            int windowStyle = Native.GetWindowLong(this.Handle, GWL.STYLE);            
            windowStyle &= ~131072; // WS_MINIMIZEBOX
            windowStyle &= ~65536; // WS_MAXIMIZEBOX
            windowStyle &= ~524288; // WS_SYSMENU
            Native.SetWindowLong(this.Handle, GWL.STYLE, windowStyle);

            int dwExStyle = Native.GetWindowLong(this.Handle, GWL.EXSTYLE);            
            dwExStyle |= 0x40000000;
            Native.SetWindowLong(Handle, GWL.EXSTYLE, dwExStyle);            
        }

        private void Unsubclass() 
        {
            // Returns early when no procedure is saved, so repeated calls do nothing.
            if (prevWndProc == IntPtr.Zero) return;
            Native.SetWindowLong(base.Handle, GWL.WNDPROC, (int)prevWndProc);
            prevWndProc = IntPtr.Zero;
        }
        
        #region WndProc function
        /// <summary>
        /// 重寫系統Window Message
        /// </summary>
        protected virtual IntPtr DefWndProc(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
        {
            #region 基礎#region 基礎
            switch (msg)
            {
                /* WM_DESTROY */
                case WM.DESTROY:
                    // The previous procedure is copied first because Unsubclass zeroes the field,
                    // and the destroy message must still reach the original handler.
                    IntPtr previous = prevWndProc;
                    Unsubclass();
                    return Native.CallWindowProc(previous, hWnd, msg, wParam, lParam);

                /* WM_NCACTIVATE */
                case WM.NCACTIVATE:
                case WM.NCPAINT:              

                    // For WM_NCACTIVATE a wParam of 1 paints the top strip in BorderColor, and any
                    // other value paints it gray; for WM_NCPAINT the form's active state decides.
                    // The message is not passed on to the previous procedure.
                    RECT rect = new RECT();
                    Native.GetWindowRect(hWnd, ref rect);
                    IntPtr dc = Native.GetWindowDC(hWnd);
                    Graphics g = Graphics.FromHdc(dc);
                    bool active = msg == WM.NCACTIVATE ? (int)wParam == 1 : Form.ActiveForm == this;
                    Brush br = active ? new SolidBrush(BorderColor) : new SolidBrush(Color.Gray);
                    // The strip is TITLEBAR_HEIGHT pixels tall across the whole window width. It
                    // is drawn on the window DC so that it also covers the non-client area.
                    g.FillRectangle(br, new Rectangle(0, 0, Width, TITLEBAR_HEIGHT));
                    br.Dispose();
                    g.Dispose();
                    Native.ReleaseDC(hWnd, dc);
                    return IntPtr.Zero;

                /* WM_MOVE */
                case WM.MOVE:
                    return IntPtr.Zero;

                /* WM_PAINT  */
                case WM.PAINT:                    
                    RECT wRect = new RECT();
                    Native.GetWindowRect(hWnd, ref wRect);
                    RECT cRect = new RECT();
                    Native.GetClientRect(hWnd, ref cRect);
                    Native.PAINTSTRUCT ps = new Native.PAINTSTRUCT();
                    
                    // BeginPaint and EndPaint bracket the drawing so the update region is
                    // validated; the drawing itself uses the whole-window DC, not the one
                    // BeginPaint returns.
                    Native.BeginPaint(hWnd, ref ps);
                    dc = Native.GetWindowDC(hWnd);
                    g = Graphics.FromHdc(dc);
                    using (Region clip = new Region(new Rectangle(0, 0, wRect.Width, wRect.Height))) g.Clip = clip;
                    g.Clear(BorderColor);
                    Brush cbrush = new SolidBrush(Color.Black);
                    // The black fill starts at (1, 1), leaving a 1 px BorderColor line on the left
                    // and top. Its height adds TITLEBAR_HEIGHT - 1 to the client height, e.g.
                    // client height 580 gives 603.
                    g.FillRectangle(cbrush, new Rectangle(1, 1, base.ClientRectangle.Width, base.ClientRectangle.Height + TITLEBAR_HEIGHT - 1));
                    // OnPaint receives a Graphics whose origin is the window's top-left corner
                    // rather than the client area, with ClientRectangle passed as the clip
                    // rectangle.
                    PaintEventArgs e = new PaintEventArgs(g, base.ClientRectangle);
                    OnPaint(e);
                    cbrush.Dispose();
                    g.Dispose();
                    Native.ReleaseDC(hWnd, dc);
                    Native.EndPaint(hWnd, ref ps);

                    return IntPtr.Zero;

                case WM.ACTIVATE:
                    return Native.CallWindowProc(prevWndProc, hWnd, msg, wParam, lParam);

                case WM.ERASEBKGND:
                    return IntPtr.Zero;

                /* WM_SYSCOMMAND */
                case WM.SYSCOMMAND:
                    // The low four bits of wParam are masked off before comparing with an SC_
                    // command value, as Win32 system commands require.
                    int command = wParam.ToInt32() & 0xFFF0;
                    if (command == 0xF010) return IntPtr.Zero; // SC_MOVE
                    return Native.CallWindowProc(prevWndProc, hWnd, msg, wParam, lParam);

                default:
                    return Native.CallWindowProc(prevWndProc, hWnd, msg, wParam, lParam);
            }
            #endregion
        }

        #endregion

        protected virtual void OnPaint(PaintEventArgs e)
        {
        }

        private static Color BorderColor = Color.FromArgb(90, 163, 252);
    }
}
