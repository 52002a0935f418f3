/*
 * A Panel base class that paints through an off-screen bitmap and replaces native scrolling with
 * an animated vertical scroll bar driven by touch gestures. The painting covers a round shape, a
 * stretched image, an inherited background or a plain color, plus a border, a drawing hook and a
 * darkened Weakened look. Once the handle exists, the panel subclasses its own window procedure so
 * that DefWndProc sees every message: clicks and taps are gated by Locked, pan and scroll gestures
 * move the scroll bar, and taps reach OnTap. Whenever the size or parent changes,
 * InitializeScrollBar measures the children and either attaches the scroll bar or moves the
 * children back to the top. A parent change also re-registers selectable children with the new
 * top-level container.
 */
using System;
using System.Collections.Generic;
using XmasCE.OS;
using SOLVIZA.Core;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Drawing;
using XmasCE.IO.Log;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// Create new control of Panel.
    /// All child control of this control moves with animation properly.
    /// </summary>
    public class ucPanel : Panel
    {

        #region private and proteced member fields
        /// <summary>
        /// Original window procedure, saved by Subclass and restored by Unsubclass; IntPtr.Zero
        /// means the window is not subclassed.
        /// </summary>
        protected IntPtr prevWndProc = IntPtr.Zero;
        /// <summary>
        /// Kept in a field so the delegate stays alive for as long as native code holds the
        /// function pointer made from it; a delegate referenced only by native code can be
        /// collected by the garbage collector.
        /// </summary>
        protected WndProcDelegate newWndProc = null;
        protected bool _Weakened = false;

        private bool border = false;
        private Color borderColor = ThemesManager.Theme.InfoTextClr;
        private bool locked = false;
        private Image image = null;
        private Color foreColor = Color.Empty;
        private bool transparent = false;
        private bool _AutoScroll = true;
        /// <summary>
        /// Created together with the panel, and made a child only while the content is taller than
        /// the panel.
        /// </summary>
        private ucVAnimationScrollBar _VScrollBar = new ucVAnimationScrollBar(0, 0, 0, true);

        private bool _IsRoundPanel = false;
        private Color _RoundBackColor = ThemesManager.Theme.LabelBoxBackColor;
        private int _RoundDiameter = ThemesManager.Theme.Button_Round_Diameter;
        #endregion

        /// <summary>
        /// Screen-coordinate anchor of the current pan gesture; inertia frames scroll by their
        /// distance from it.
        /// </summary>
        private POINTS _PanStartPt = new POINTS();

        #region common properties
        /// <summary>
        /// Evaluated once for the type.
        /// </summary>
        protected static readonly bool IsDesignMode = XmasCE.OS.Utility.IsDesignTime;

        public virtual bool Weakened
        {
            get { return _Weakened; }
            set
            {
                // Only a change repaints and reaches the direct children; deeper controls are
                // reached only through each child's own Weakened setter.
                if (_Weakened != value)
                {
                    _Weakened = value;
                    base.Invalidate();
                    foreach (Control c in this.Controls)
                    {
                        if (c is ucBaseControl) (c as ucBaseControl).Weakened = value;
                        else if (c is ucUserControl) (c as ucUserControl).Weakened = value;
                    }
                }
            }
        }

        /// <summary>
        /// whever this control should serilize Weakened property
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeWeakened()
        {
            // The ShouldSerialize methods follow the designer convention: false keeps the property
            // out of generated designer code, so Weakened is never written.
            return false;
        }

        public bool Border
        {
            get { return border; }
            set
            {
                if (border != value)
                {
                    border = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// whever this control should serilize Border property
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeBorder()
        {
            // Written to designer code only when true.
            return this.Border;
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                if (borderColor != value)
                {
                    borderColor = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// whever this control should serilize BorderColor property
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeBorderColor()
        {
            return false;
        }

        /// <summary>
        /// whever this control should serilize Font property
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeFont()
        {
            return false;
        }

        /// <summary>
        /// Locks the control or makes it read-only. When locked, the control cannot be modifed in any way, and no events can be trigerred.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public virtual bool Locked
        {
            get { return this.locked; }
            // Repaints on every assignment, even when the value does not change.
            set { this.locked = value; this.Refresh(); }
        }

        public Image Image
        {
            get { return this.image; }
            set
            {
                this.image = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// whever this control should serilize Image property
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeImage()
        {
            return false;
        }

        /// <summary>
        /// Gets or sets the color of the text in the control.
        /// </summary>
        public Color ForeColor
        {
            // Has the same name as Control.ForeColor but is stored in its own field. Setting it
            // does not repaint, and code working through a Control reference sees the base
            // property.
            get { return this.foreColor; }
            set
            {
                this.foreColor = value;
            }
        }

        /// <summary>
        /// whever this control should serilize BackColor property
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeBackColor()
        {
            return false;
        }

        /// <summary>
        /// Gets or sets whever the control should inherit its parent control's background.
        /// </summary>
        public bool TransParent
        {
            get
            {
                // Read only by OnPaint, and only when the panel is not round and has no Image.
                return this.transparent;
            }
            set
            {
                this.transparent = value;
            }
        }

        /// <summary>
        /// whever this control should serilize TransParent property
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeTransParent()
        {
            return transparent;
        }

        #endregion

        #region override methods
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // The image reference is dropped but not disposed here.
                    if (image != null)
                    {
                        image = null;
                    }
                    // The scroll bar is removed from Controls before it is disposed. The
                    // surrounding catch discards any exception from these steps, and the finally
                    // still runs base.Dispose.
                    if (VScrollBar != null)
                    {
                        Controls.Remove(VScrollBar);
                        VScrollBar.Dispose();
                        VScrollBar = null;
                    }
                    this.Parent = null;
                }
            }
            catch { } // We dont care if there are exceptions when disposing the form
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        #region animation scroll

        /// <summary>
        /// Get or set whether automatic scrolling is enabled.
        /// </summary>
        public bool AutoScroll
        {
            get
            {
                // In the designer the standard panel scrolling is shown. At run time the base
                // scrolling is kept off, and this flag only switches the animated scroll bar used
                // by InitializeScrollBar.
                if (ucPanel.IsDesignMode) return base.AutoScroll;
                else return _AutoScroll;
            }

            set
            {
                if (ucPanel.IsDesignMode)
                {
                    base.AutoScroll = value;
                    VScrollBar.Visible = false;
                }
                else
                {
                    base.AutoScroll = false;
                    _AutoScroll = value;
                }
            }
        }

        /// <summary>
        /// whever this control should serilize AutoScroll property
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeAutoScroll()
        {
            // The constructor turns scrolling on, so only a false value is written.
            return !this.AutoScroll;
        }

        private ucVAnimationScrollBar VScrollBar
        {
            get { return _VScrollBar; }
            set { _VScrollBar = value; }
        }

        public bool IsScrolling
        {
            get { return _VScrollBar.Visible; }
        }

        private int VScrollOffset
        {
            get
            {
                    // Returns the most negative Top among the children other than scroll bars, and
                    // never more than 0. Tops of 20, -150 and 40 give -150, meaning the content is
                    // scrolled 150 pixels up; all non-negative Tops give 0.
                    int y = 0;
                    foreach (Control c in this.Controls)
                    {
                        if (c is ucAnimationScrollBar) continue;
                        if (y > c.Top) y = c.Top;
                    }
                    return y;
            }
        }
        #endregion

        #region round panel

        /// <summary>
        /// Get or set whether to draw the rectangle by round control.
        /// </summary>
        public bool IsRoundPanel
        {
            get
            {
                return _IsRoundPanel;
            }

            set
            {
                if(_IsRoundPanel != value)
                {
                    _IsRoundPanel = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// whever this control should serilize IsRoundPanel property
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeIsRoundPanel()
        {
            // Written to designer code only when true.
            return this.IsRoundPanel;
        }

        /// <summary>
        /// Get or set the color of the round rectangle.
        /// </summary>
        public Color RoundBackColor
        {
            get
            {
                return _RoundBackColor;
            }

            set
            {
                if (_RoundBackColor != value)
                {
                    _RoundBackColor = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// whever this control should serilize RoundBackColor property
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeRoundBackColor()
        {
            return false;
        }

        /// <summary>
        /// Get or set the diameter of the round rectangle.
        /// </summary>
        public int RoundDiameter
        {
            get
            {
                return _RoundDiameter;
            }

            set
            {
                if(_RoundDiameter != value)
                {
                    _RoundDiameter = value;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// whever this control should serilize RoundDiameter property
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeRoundDiameter()
        {
            return false;
        }
        #endregion

        public ucPanel()
        {
            // The theme colors are applied first. At run time, AutoScroll = true also forces the
            // base panel scrolling off.
            BackColor = ThemesManager.Theme.WorkspaceBackClr;
            ForeColor = ThemesManager.Theme.InfoTextClr;
            BorderColor = ThemesManager.Theme.LineClr;
            AutoScroll = true; // enable the animation scroll.
        }

        #region public members
        /// <summary>
        /// Has the same name as Control.SuspendLayout; sending WM_SETREDRAW with zero stops the
        /// window from redrawing until ResumeLayout. Calls made through a Control reference reach
        /// the base method instead.
        /// </summary>
        public void SuspendLayout()
        {
            Native.SendMessage(this.Handle, WM.WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
        }

        public void ResumeLayout()
        {
            this.ResumeLayout(true);
        }

        public virtual void ResumeLayout(bool performLayout)
        {
            // Redraw is turned back on first. With performLayout, the panel and its children are
            // invalidated and a WM_PAINT is sent synchronously, so the result shows at once.
            Native.SendMessage(this.Handle, WM.WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);

            if (performLayout)
            {
                this.Invalidate(true);
                Native.SendMessage(this.Handle, WM.WM_PAINT, IntPtr.Zero, IntPtr.Zero);
            }
        }
        #endregion

        #region override methods
        /// <summary>
        /// Paint override for a double buffer effect.
        /// </summary>
        /// <param name="e">Parameters of the paint event.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Every layer is drawn to a bitmap that is copied to the screen in one DrawImage call.
            // The order is background, then border, then the OnDrawPanel hook, with darkening last
            // so that it also covers the hook's drawing.
            Bitmap offscreenBitmap = new Bitmap(this.Width, this.Height);
            Graphics offscreenDC = Graphics.FromImage(offscreenBitmap);
            offscreenDC.Clear(this.BackColor);
            if (IsRoundPanel)
            {
                // Fills the whole control rectangle in RoundBackColor with corners of
                // RoundDiameter.
                Native.RoundRect(offscreenDC, DashStyle.Solid, 1, RoundBackColor, RoundBackColor, new Rectangle(0, 0, this.Width, this.Height), RoundDiameter, RoundDiameter);
            }
            else if (Image == null)
            {          
                if (TransParent) GraphicsHelper.DrawBackground(offscreenDC, this);
                else offscreenDC.Clear(this.BackColor);
            }
            else
            {
                // Stretches the whole image over the client area through GDI device contexts,
                // scaling Image.Width by Image.Height to Width by Height.
                IntPtr hdc = offscreenDC.GetHdc();
                using (Graphics g = Graphics.FromImage(Image))
                {
                    IntPtr htnDC = g.GetHdc();
                    Native.StretchBlt(hdc, 0, 0, this.Width, this.Height, htnDC, 0, 0, Image.Width, Image.Height, 0x00CC0020);
                    g.ReleaseHdc(htnDC);
                }
                offscreenDC.ReleaseHdc(hdc);
            }
            if (Border)
            {
                // A 2 pixel pen drawn one pixel in from the edge: for a 100 by 60 panel the
                // rectangle runs from 1 to 98 across and from 1 to 58 down.
                Pen borderPen = new Pen(BorderColor, 2.0f);
                offscreenDC.DrawRectangle(borderPen, 1, 1, this.Width - 3, this.Height - 3);
                borderPen.Dispose();
            }

            if (OnDrawPanel != null) OnDrawPanel(this, offscreenDC);

            if (Weakened)
            {
                // MakeDarker returns a new bitmap; the original is disposed, and the darker copy
                // is used for the final draw and then disposed.
                Image tmp = offscreenBitmap;
                offscreenBitmap = Drawing.ImageConverter.MakeDarker((Bitmap)tmp);
                tmp.Dispose();
            }
            e.Graphics.DrawImage(offscreenBitmap, 0, 0);
            offscreenDC.Dispose();
            offscreenBitmap.Dispose();
        }

        /// <summary>
        /// Empty because OnPaint fills the whole area, so the background is not erased separately.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }

        /// <summary>
        /// Any size change re-measures the children, since the page size given to the scroll bar is
        /// the panel height.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.InitializeScrollBar();
        }
        #endregion

        #region Keyboard Functions
        /// <summary>
        /// Empty hooks for derived panels.
        /// </summary>
        public virtual void SetKeyboardFunctions(int startRow, int startColumn)
        {

        }

        public virtual void SetKeyboardFunctions(ucForm parentForm)
        {

        }
        public virtual void ResetFormKeyboardFunctions()
        {
            // Only direct children are reset; selectable controls nested in further containers are
            // not reached here.
            foreach (Control ctl in this.Controls)
            {
                if (ctl is ISelectable)
                {
                    ISelectable select = (ISelectable)ctl;
                    // reset all selectable control to non-selected mode.
                    select.SetSelectedFeatures(-1, -1, false);
                }
            }
        }
        #endregion

        #region animation scroll
        protected override void OnParentChanged(EventArgs e)
        {
            // The scroll bar is set up before the children are re-registered, and
            // base.OnParentChanged runs last, so ParentChanged handlers see both steps done.
            this.InitializeScrollBar();

            // Null when the top-level control is not a selection container or the panel has no
            // parent; in that case children are only detached.
            ISelectableContainer parentContainer = this.TopLevelControl as ISelectableContainer;
            ISelectable selectable = null;
            foreach (Control ctl in Controls)
            {

                selectable = ctl as ISelectable;

                if (selectable != null && selectable.SelectEnable)
                {// 處理原本的Control可能連動到兩個畫面，所以暫時取消所有的參考，再確實設置。
                    // Every enabled selectable child is first detached from its current container,
                    // so that it is never registered with two screens at once.
                    Utils.SetSelectableContainer(selectable, selectable.SelectionContainer, false);
                    if (parentContainer != null)
                    {  // 因為畫面切換時，本ucPanel的Parent會被設為null而拋出
                       // NullReferenceException。
                        Utils.SetSelectableContainer(selectable, parentContainer, true);
                    }
                }
            }

            base.OnParentChanged(e);
        }

        public void InitializeScrollBar()
        {
            // Skipped in the designer, when AutoScroll is off, and after Dispose has released the
            // scroll bar.
            if (!IsDesignMode && this.AutoScroll && VScrollBar != null)
            {
                int nMax = 0;
                int nMin = 0;
                int count = Controls.Count;
                for (int i = count - 1; i >= 0; i--)
                {
                    Control ctl = Controls[i];
                    // nMax is the lowest Bottom among ucBaseControl children that are really
                    // visible; other kinds of control do not extend the range.
                    if (ctl.Bottom > nMax && ctl != VScrollBar)
                    {
                        if (ctl is ucBaseControl)
                            if ((ctl as ucBaseControl).VisibleReal)
                                nMax = ctl.Bottom;
                    }

                    // nMin is the most negative Top among all children, the scroll bar included,
                    // and stays 0 if no child lies above the panel.
                    if (nMin > ctl.Top) nMin = ctl.Top;
                }
                // Example: a visible child from Top -120 to Bottom 600 in a panel 400 high gives
                // position 120, page 400 and a range of 0 to 720.
                SetScrollInfo(-nMin, this.Height, 0, nMax - nMin);
            }
        }

        private void SetScrollInfo(int nPos, int nPage, int nMin, int nMax)
        {
            // The old position is read before it is overwritten, because it tells how far the
            // children are currently shifted up.
            int delta = VScrollBar.ScrollInfo.nPos;
            VScrollBar.SetScrollInfo(nPos, nPage, nMin, nMax);

            if (VScrollBar.Scroller.Scrollable)
            {
                VScrollBar.Parent = this;
                VScrollBar.BringToFront();
            }
            else
            {
                // When the content fits, the position returns to 0 and the children move down by
                // the old position (120 in the example above), so the content sits at the top
                // again; the bar is then detached.
                VScrollBar.SetScrollInfo(0, nPage, nMin, nMax);
                int y0 = -delta;
                ResetControlsLocation(y0);
                VScrollBar.Parent = null;
            }
        }

        public void SetScrollInfo(SCROLLINFO scrollInfo)
        {
            SetScrollInfo(scrollInfo.nPos, scrollInfo.nPage, scrollInfo.nMin, scrollInfo.nMax);
        }

        public void SetScrollPosition(int nPos)
        {
            // Positions outside the bar's current range are ignored.
            if (nPos < VScrollBar.Scroller.ScrollInfo.nMin || nPos > VScrollBar.Scroller.ScrollInfo.nMax)
                return;
            // Scrolls the children by the difference between the current offset and the target:
            // with the children shifted 120 up (VScrollOffset -120) and nPos 200, they move 80
            // more pixels up.
            Native.ScrollWindowEx(Handle, 0, -VScrollOffset - nPos, (uint)(ScrollWindowExFlags.SW_SCROLLCHILDREN | ScrollWindowExFlags.SW_INVALIDATE));

            SetScrollInfo(nPos, VScrollBar.Scroller.ScrollInfo.nPage, VScrollBar.Scroller.ScrollInfo.nMin, VScrollBar.Scroller.ScrollInfo.nMax);
        }

        public SCROLLINFO GetScrollInfo()
        {
            return VScrollBar.Scroller.ScrollInfo;
        }

        private void ResetControlsLocation(int delta)
        {
            // Every child except the scroll bar moves by the same amount; a negative delta moves
            // them down.
            foreach (Control c in this.Controls)
            {
                if (c != VScrollBar)
                    c.Top -= delta;
            }
        }
        #endregion

        #region windows message process & gestrue process
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Subclassing is skipped in the designer, so no gesture or click gating happens there.
            if (!IsDesignMode) Subclass();
        }

        private void Subclass()
        {
            // DefWndProc becomes the window procedure, and every message it does not consume is
            // forwarded to the saved previous procedure.
            newWndProc = new WndProcDelegate(DefWndProc);
            prevWndProc = (IntPtr)Native.GetWindowLong(this.Handle, GWL.GWL_WNDPROC);
            Native.SetWindowLong(this.Handle, GWL.GWL_WNDPROC, System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(newWndProc));
        }

        private void Unsubclass()
        {
            // Does nothing if the procedure was never replaced or is already restored.
            if (prevWndProc == IntPtr.Zero) return;
            Native.SetWindowLong(this.Handle, GWL.GWL_WNDPROC, (int)prevWndProc);
            prevWndProc = IntPtr.Zero;
        }

        protected virtual IntPtr DefWndProc(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
        {
            bool handled = false;
            // The previous procedure is copied before WM_DESTROY restores it and clears
            // prevWndProc, so the destroy message is still forwarded to it.
            IntPtr wpFuncPtr = prevWndProc;
            if (msg == WM.WM_DESTROY)
            {
                Unsubclass();
            }
            else if (msg == WM.WM_LBUTTONDOWN || msg == WM.WM_LBUTTONDBLCLK)
            {
                // Left-button presses are consumed when Utils.IsClickEventHandled returns true for
                // the current Locked state.
                handled = Utils.IsClickEventHandled(Locked);
            }
            else if (msg == WM.WM_GESTURE)
            {
                handled = GestureProc(lParam);
            }
            else if (msg == WM.WM_APP_NOTIFY)
            {
                this.OnAppNotified(wParam, lParam);
            }
            // A consumed message returns zero and never reaches the original procedure.
            if (handled)
                return IntPtr.Zero;
            else
                return Native.CallWindowProc(wpFuncPtr, hWnd, msg, wParam, lParam);
        }

        protected virtual void OnAppNotified(IntPtr wParam, IntPtr lParam) { }

        private bool GestureProc(IntPtr lParam)
        {
            // Gestures count as handled unless they fall to the default case; a tap on a locked
            // panel depends on the click helper instead.
            bool handled = true;

            GESTUREINFO gi = new GESTUREINFO();
            gi.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(gi);
            Native.GetGestureInfo(lParam, ref gi);
            // Tap coordinates are converted to client space for OnTap; the pan math uses the raw
            // screen points.
            Point pt = this.PointToClient(new Point(gi.ptsLocation.X, gi.ptsLocation.Y));
            switch (gi.dwID)
            {
                case GID.GID_BEGIN:
                    break;
                case GID.GID_PAN:
                    if ((gi.dwFlags & GF.GF_BEGIN) != 0)
                    {
                        _PanStartPt = gi.ptsLocation;
                    }
                    else if (gi.dwFlags == GF.GF_INERTIA)
                    {
                        // dy is positive when the finger moves up, so Y going from 500 to 470
                        // gives 30. The anchor moves only when the scroll bar accepts the step, so
                        // a refused step is added to the next one.
                        int dy = _PanStartPt.Y - gi.ptsLocation.Y;
                        if (VScrollBar.Scroll(dy))
                            _PanStartPt = gi.ptsLocation;
                    }
                    else if ((gi.dwFlags & GF.GF_END) != 0 && (gi.dwFlags & GF.GF_INERTIA) == 0)
                    {
                        // A pan released without inertia scrolls once by the whole distance from
                        // the anchor.
                        VScrollBar.Scroll(_PanStartPt.Y - gi.ptsLocation.Y);
                    }
                    break;
                case GID.GID_ZOOM:
                    break;
                case GID.GID_ROTATE:
                    break;
                case GID.GID_SCROLL:
                    GID_SCROLL_DIR dir = Native.GetGIDScrollDirection(gi.ullArguments);
                    int velocity = Native.GetGIDScrollVelocity(gi.ullArguments);
                    // Only vertical flicks start the animated scroll, using the gesture's
                    // velocity; left and right flicks are ignored but still reported as handled.
                    if ((dir == GID_SCROLL_DIR.SCR_UP || dir == GID_SCROLL_DIR.SCR_DOWN))
                        VScrollBar.Start(dir == GID_SCROLL_DIR.SCR_UP ? SBCommand.SB_LINEUP : SBCommand.SB_LINEDOWN, velocity);
                    break;
                case GID.GID_TWOFINGERTAP:
                    break;
                case GID.GID_PRESSANDTAP:
                    break;
                case GID.GID_TAP:
                    if (locked)
                    {
                        handled = Utils.IsClickEventHandled(Locked);
                    }
                    else
                    {
                        // When touch is disabled, this tap is swallowed and only turns touch back
                        // on, so the next tap reaches OnTap.
                        if (Utils.TouchEnabled)
                            OnTap(new GestureEventArgs(pt.X, pt.Y));
                        else
                            Utils.TouchEnabled = true;

                    }
                    break;
                case GID.GID_END:
                    break;
                default:
                    handled = false;
                    break;
            }

            return handled;
        }

        protected virtual void OnTap(EventArgs e)
        {
            // Tapped carries EventArgs.Empty rather than the tap position; derived classes that
            // need the point override OnTap.
            if (this.Tapped != null)
                Tapped(this, EventArgs.Empty);
        }
        #endregion

        #region event definitions
        public event EventHandler Tapped;

        /// <summary>
        /// Called by OnPaint with the off-screen Graphics after the border and before darkening, so
        /// handlers draw on top of the panel's own background.
        /// </summary>
        public delegate void OnDrawPanelEventHandler(ucPanel panel, Graphics g);
        public event OnDrawPanelEventHandler OnDrawPanel;
        #endregion
    }

}
