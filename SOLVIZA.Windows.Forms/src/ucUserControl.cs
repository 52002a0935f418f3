/*
 * Once its handle exists, the control replaces its own window procedure with WndProc, so taps and
 * clicks are seen before the default handling. On WM_DESTROY it puts the previous procedure back.
 * A tap gesture becomes OnTap and the Tapped event. A click is dropped when
 * Utils.IsClickEventHandled says so, and while Locked a tap goes to that same call instead. The
 * control also paints an optional border and keeps its Selected state in step with the
 * ISelectableContainer it is registered with through SetSelectedFeatures.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using XmasCE.OS;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// A composite control of the touch UI: it takes window messages through WndProc, as
    /// ucBaseControl does, raises Tapped on a tap, can be locked, selected by the cursor keys, and
    /// draws an optional border (all round, or only the bottom line).
    /// </summary>
    public class ucUserControl : UserControl, ISelectable
    {
        /// <summary>
        /// Read once for all instances; in design mode the window procedure is left alone.
        /// </summary>
        protected readonly static bool IsDesignMode = Utility.IsDesignTime;
        protected IntPtr prevWndProc = IntPtr.Zero;
        /// <summary>
        /// Kept in a field so that the delegate behind the native function pointer stays alive for
        /// as long as the window uses it.
        /// </summary>
        protected WndProcDelegate newWndProc;

        public ucUserControl()
        {
            BorderColor = Color.Gray;
            BorderWidth = 1;
        }

        #region border
        private bool border;
        public bool Border
        {
            get { return border; }
            set { border = value; Invalidate(); }
        }

        private bool bottomBorder;
        public bool BottomBorder
        {
            get { return bottomBorder; }
            set { bottomBorder = value; Invalidate(); }
        }

        public Color BorderColor { get; set; }
        public int BorderWidth { get; set; }
        /// <summary>Drawn across the bottom in place of the bottom line, where set.</summary>
        public Image BottomLineImage { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!Border && !BottomBorder)
                return;
            using (Pen pen = new Pen(BorderColor, BorderWidth))
            {
                // A full border wins over BottomBorder. Its rectangle is inset by half the pen
                // width so the stroke lies inside: BorderWidth 2 draws at (1, 1), size Width-2 by
                // Height-2. The bottom line sits at Height - (BorderWidth + 1) / 2: Height-1 for
                // width 1, Height-2 for width 3. A BottomLineImage, when set, is stretched across
                // the full width at its own height.
                if (Border)
                    e.Graphics.DrawRectangle(pen, BorderWidth / 2, BorderWidth / 2, Width - BorderWidth, Height - BorderWidth);
                else if (BottomLineImage != null)
                    e.Graphics.DrawImage(BottomLineImage, new Rectangle(0, Height - BottomLineImage.Height, Width, BottomLineImage.Height));
                else
                    e.Graphics.DrawLine(pen, 0, Height - (BorderWidth + 1) / 2, Width, Height - (BorderWidth + 1) / 2);
            }
        }
        #endregion

        /// <summary>The image drawn as background now; controls on it draw it behind themselves.</summary>
        public Image CurrentBackgroundImage { get; set; }

        private bool weakened = false;
        /// <summary>按键弱化: drawn dimmed while a dialog is over the form.</summary>
        public virtual bool Weakened
        {
            get { return weakened; }
            set
            {
                // Invalidates only on a real change.
                if (weakened == value) return;
                weakened = value;
                Invalidate();
            }
        }

        public IntPtr ControlHandle
        {
            // Reading Handle creates the window handle if it does not exist yet.
            get { return Handle; }
        }

        private bool locked = false;
        /// <summary>控件被锁定: a tap does nothing but the screen lock prompt.</summary>
        [DefaultValue(false)]
        public virtual bool Locked
        {
            get { return locked; }
            set
            {
                // Repaints on every set, even when the value is unchanged.
                locked = value;
                Refresh();
            }
        }

        #region window procedure and gestures
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!IsDesignMode)
            {
                newWndProc = WndProc;
                // Saves the old procedure before installing the new one; WndProc forwards messages
                // to it.
                prevWndProc = (IntPtr)Native.GetWindowLong(Handle, GWL.WNDPROC);
                Native.SetWindowLong(Handle, GWL.WNDPROC, Marshal.GetFunctionPointerForDelegate(newWndProc));
            }
        }

        /// <summary>
        /// Window procedure: a tap raises Tapped, clicks are dropped while locked; everything else
        /// goes on to the previous procedure.
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
        {
            bool handled = false;
            // Copied before the switch because WM_DESTROY clears prevWndProc, yet that message
            // must still reach the old procedure.
            IntPtr previous = prevWndProc;
            switch (msg)
            {
                case WM.DESTROY:
                    Native.SetWindowLong(hWnd, GWL.WNDPROC, (int)prevWndProc);
                    prevWndProc = IntPtr.Zero;
                    break;
                case WM.LBUTTONDOWN:
                case WM.LBUTTONDBLCLK:
                    // Whether the click goes on is decided by Utils.IsClickEventHandled with the
                    // current lock state.
                    handled = Utils.IsClickEventHandled(Locked);
                    break;
                case WM.GESTURE:
                    GESTUREINFO gi = new GESTUREINFO();
                    // cbSize must hold the structure size before GetGestureInfo fills the
                    // structure.
                    gi.cbSize = Marshal.SizeOf(gi);
                    Native.GetGestureInfo(lParam, ref gi);
                    if (gi.dwID == GID.TAP)
                    {
                        // A tap is never forwarded, whichever branch follows.
                        handled = true;
                        if (Locked)
                            Utils.IsClickEventHandled(Locked);
                        else if (Utils.TouchEnabled)
                        {
                            // Gesture coordinates are screen points and are converted to client
                            // coordinates here.
                            Point pt = PointToClient(new Point(gi.ptsLocation.X, gi.ptsLocation.Y));
                            OnTap(new GestureEventArgs(pt.X, pt.Y));
                        }
                        else
                            Utils.TouchEnabled = true;
                    }
                    break;
            }
            // A handled message returns zero without reaching the previous procedure.
            return handled ? IntPtr.Zero : Native.CallWindowProc(previous, hWnd, msg, wParam, lParam);
        }

        protected virtual void OnTap(GestureEventArgs e)
        {
            if (Tapped != null)
                Tapped(this, EventArgs.Empty);
        }

        public event EventHandler Tapped;
        #endregion

        #region selection
        private ISelectableContainer _SelectContainer;
        public bool SelectEnable { get; protected set; }
        private bool _SelectVisible = true;
        public bool SelectVisible
        {
            // Reports true only when Visible, Enabled and SelectEnable also hold; the setter
            // stores just the first flag.
            get { return _SelectVisible && Visible && SelectEnable && Enabled; }
            set { _SelectVisible = value; }
        }

        public ISelectableContainer SelectionContainer
        {
            get { return _SelectContainer; }
            set { _SelectContainer = value; }
        }

        private bool _Selected = false;
        public virtual bool Selected
        {
            get { return _Selected; }
            set
            {
                // The early return also ends the call at once when the container sets Selected
                // back on this control.
                if (_Selected == value)
                    return;
                _Selected = value;
                // Points the container's Selection at this control while it is selected, and
                // clears it when this control was the selection.
                if (SelectionContainer != null)
                {
                    if (_Selected && SelectionContainer.Selection != this)
                        SelectionContainer.Selection = this;
                    else if (!_Selected && SelectionContainer.Selection == this)
                        SelectionContainer.Selection = null;
                }
                Refresh();
            }
        }

        /// <summary>
        /// -1 marks a control that is not placed in the selection grid.
        /// </summary>
        public int SelectRow { get; protected set; } = -1;
        public int SelectColumn { get; protected set; } = -1;

        public virtual bool ProcessKeyUp(XKeyEventArgs e)
        {
            // The base handles no keys and returns false; subclasses override it.
            return false;
        }

        public virtual bool ProcessKeyDown(XKeyEventArgs e)
        {
            return false;
        }

        /// <summary>Registers the control at (row, column) of its form, or takes it out.</summary>
        public virtual void SetSelectedFeatures(int row, int column, bool selectEnable)
        {
            // Unregisters from the current container first, when the control was registered with a
            // valid position.
            if (SelectEnable && SelectionContainer != null && SelectRow >= 0 && SelectColumn >= 0)
                Utils.SetSelectableContainer(this, SelectionContainer, false);
            SelectEnable = selectEnable;
            // When selection is disabled, both row and column are stored as -1.
            SelectRow = selectEnable ? row : -1;
            SelectColumn = selectEnable ? column : -1;
            // The cast gives null when the top-level control is not an ISelectableContainer;
            // registration needs a row and column of at least 0.
            if (selectEnable && row >= 0 && column >= 0)
                Utils.SetSelectableContainer(this, TopLevelControl as ISelectableContainer, true);
        }

        public virtual void SetSelectedFeatures(int row, int column)
        {
            // This overload always enables selection.
            SetSelectedFeatures(row, column, true);
        }
        #endregion
    }
}
