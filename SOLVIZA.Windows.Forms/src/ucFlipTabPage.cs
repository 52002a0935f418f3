/*
 * Makes a panel act as a page of a flip tab control. When placed in one, it registers itself in
 * its owner's TabPages, and it turns horizontal pan gestures into page turns. Window messages
 * reach OnGesture through DefWndProc, which on a locked page lets Utils.IsClickEventHandled decide
 * whether clicks and gestures are swallowed. A gesture starts with GID.BEGIN, which records the
 * start point and re-arms turning. The first pan message asks the owner to lay out the
 * neighbouring page, and the pan's end, either a drag past TransitionAreaWidth or a fast flick,
 * calls ScrollPage once.
 */
using System;
using XmasCE.OS;
using System.Runtime.InteropServices;

namespace SOLVIZA.Windows.Forms
{
    public class ucFlipTabPage : ucPanel
    {
        /// <summary>
        /// Touch point recorded at GID.BEGIN; the end of a pan measures its horizontal distance
        /// from here.
        /// </summary>
        POINTS _PanStartPt = new POINTS();
        internal ucFlipTabControl _owner;
        /// <summary>
        /// True once a turn has been requested in the current gesture, which blocks another turn
        /// until the next GID.BEGIN; ScrollPage's return value sets it.
        /// </summary>
        bool _IsPageTurning = true;

        public ucFlipTabPage()
        {
        }

        protected override void OnParentChanged(EventArgs e)
        {
            // Unregisters from the previous owner first, so a page moved between controls is not
            // listed twice. If the new parent is not a flip tab control, _owner keeps the previous
            // owner, and that owner is still refreshed below.
            if (_owner != null)
            {
                int index = _owner.TabPages.IndexOf(this);
                if (index != -1) _owner.TabPages.RemoveAt(index);
            }

            if (Parent is ucFlipTabControl)
            {
                _owner = Parent as ucFlipTabControl;
                _owner.TabPages.Add(this);

                Location = new System.Drawing.Point(0, 0);
                Size = new System.Drawing.Size(_owner.Width, _owner.Height - _owner.FooterHeight);

                // When the second page arrives, the first is resized to the same area: full width,
                // and height minus the footer.
                if (_owner.TabpageCount == 2)
                {
                    _owner.TabPages[0].Size = new System.Drawing.Size(_owner.Width, _owner.Height - _owner.FooterHeight);
                }
            }

            base.OnParentChanged(e);

            if (_owner != null)
            {
                // Refreshes after base handling so the owner repaints with its updated page list.
                _owner.Refresh();
            }
        }

        protected override IntPtr DefWndProc(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
        {
            bool bHandled = false;

            switch (msg)
            {
                case WM.LBUTTONDOWN:
                case WM.LBUTTONUP:
                case WM.LBUTTONDBLCLK:
                    // Mouse button messages are consumed or passed on as Utils.IsClickEventHandled
                    // decides from Locked.
                    bHandled = Utils.IsClickEventHandled(Locked);
                    break;

                case WM.GESTURE:
                    if (Locked)
                    {
                        bHandled = Utils.IsClickEventHandled(Locked);
                    }
                    else
                    {
                        bHandled = OnGesture(lParam);
                    }
                    break;
            }

            // Handled messages return zero without reaching the default procedure.
            if (bHandled)
                return IntPtr.Zero;
            else
                return base.DefWndProc(hWnd, msg, wParam, lParam);
        }

        bool OnGesture(IntPtr lParam)
        {
            bool bResult = true;

            // cbSize must hold the structure size before GetGestureInfo fills it.
            GESTUREINFO gi = new GESTUREINFO();
            gi.cbSize = Marshal.SizeOf(gi);
            Native.GetGestureInfo(lParam, ref gi);

            // A pan ends with a GID.PAN flagged GF_END, and GF_INERTIA too when flicked, as the
            // other controls read it: those are the PAN | END and PAN | INERTIA cases below.
            int id = gi.dwID;
            if (id == GID.PAN && (gi.dwFlags & GF.GF_END) != 0)
                id |= (gi.dwFlags & GF.GF_INERTIA) != 0 ? GID.INERTIA : GID.END;
            switch (id)
            {
                case GID.BEGIN:
                    _IsPageTurning = false;
                    _PanStartPt = gi.ptsLocation;
                    break;
                case GID.PAN:
                    if ((gi.dwFlags & GF.GF_BEGIN) != 0)
                    {
                        // The pan's first message lays the neighbouring page beside this one.
                        if (_owner != null)
                        {
                            _owner.PanPage(0);
                        }
                    }
                    break;
                case GID.PAN | GID.END:
                    if (!_IsPageTurning)
                    {
                        bool bValid = false;
                        int deltaX = gi.ptsLocation.X - _PanStartPt.X;

                        if (_owner != null)
                        {
                            // Only drags longer than TransitionAreaWidth turn a page, and the
                            // distance passed on is clamped to that width: with a width of 50, a
                            // drag of -120 pixels calls ScrollPage(true, -50).
                            if (Math.Abs(deltaX) > _owner.TransitionAreaWidth)
                            {
                                bValid = true;

                                if (deltaX > 0)
                                    deltaX = _owner.TransitionAreaWidth;
                                else
                                    deltaX = -_owner.TransitionAreaWidth;
                            }
                        }

                        if (bValid)
                        {
                            if (_owner != null)
                            {
                                // A drag to the right (positive deltaX) calls ScrollPage(false),
                                // and a drag to the left calls ScrollPage(true).
                                if (deltaX > 0)
                                    _IsPageTurning = _owner.ScrollPage(false, deltaX);
                                else
                                    _IsPageTurning = _owner.ScrollPage(true, deltaX);
                            }
                        }
                    }
                    break;
                case GID.PAN | GID.INERTIA:
                    if (!_IsPageTurning)
                    {
                        GID_SCROLL_DIR scrollDir = Native.GetGIDScrollDirection(gi.ullArguments);
                        int scrollVel = Native.GetGIDScrollVelocity(gi.ullArguments);

                        // Flicks need a velocity above 100, and only left and right directions
                        // act: a flick to the left scrolls RIGHT, to the next page.
                        if (scrollVel > 100)
                        {
                            if (_owner != null)
                            {
                                if (scrollDir == GID_SCROLL_DIR.LEFT)
                                    _IsPageTurning = _owner.ScrollPage(false, 0);
                                else if (scrollDir == GID_SCROLL_DIR.RIGHT)
                                    _IsPageTurning = _owner.ScrollPage(true, 0);
                            }
                        }
                    }
                    break;
                default:
                    {
                        // Unrecognised gesture IDs return false, so DefWndProc passes the message
                        // on to the base.
                        bResult = false;
                        break;
                    }
            }

            return bResult;
        }
    }
}
