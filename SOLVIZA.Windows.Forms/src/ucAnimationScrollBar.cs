/*
 * Wraps an AnimationScroller in a Windows Forms control. The abstract base owns the scroller,
 * forwards scroll calls and range changes to it, and gives it DrawScrollBar as a callback. The
 * vertical subclass places itself along its parent's right edge and paints a thumb from the
 * scroller's SCROLLINFO. The scroller gets the parent's window handle only through the Parent
 * setter and holds IntPtr.Zero until then.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using XmasCE.OS;
using SOLVIZA.Resources;

namespace SOLVIZA.Windows.Forms
{
    abstract class ucAnimationScrollBar : ucBaseControl
    {
        /// <summary>
        /// Starts as AnimationScroller.Empty so Scroller is non-null before the constructor
        /// replaces it; Dispose later sets it to null.
        /// </summary>
        AnimationScroller _Scroller = AnimationScroller.Empty;
        internal AnimationScroller Scroller
        {
            get { return _Scroller; }
            private set { _Scroller = value; }
        }

        public SCROLLINFO ScrollInfo
        {
            get
            {
                return Scroller.ScrollInfo;
            }
        }

        /// <summary>
        /// Hides Control.Parent so that each parent change also updates the scroller's
        /// ParentHandle, with null passing IntPtr.Zero; reading value.Handle creates the parent's
        /// window handle if it has none yet.
        /// </summary>
        public new virtual Control Parent
        {
            get
            {
                return base.Parent;
            }
            set
            {
                base.Parent = value;
                Scroller.ParentHandle = value != null ? value.Handle : IntPtr.Zero;
            }
        }

        public ucAnimationScrollBar(Boolean isVertical, int pageSize, int nMin, int nMax)
            : this(isVertical, pageSize, nMin, nMax, false)
        {
        }

        public ucAnimationScrollBar(Boolean isVertical, int pageSize, int nMin, int nMax, Boolean scrollBarAlwaysDisplayed)
        {
            // The handle starts as IntPtr.Zero and is filled in by the Parent setter;
            // DrawScrollBar is the callback the scroller uses to show, hide or move the bar.
            Scroller = new AnimationScroller(isVertical, IntPtr.Zero, pageSize, nMin, nMax,
                DrawScrollBar);
            Scroller.ScrollBarAlwaysDisplayed = scrollBarAlwaysDisplayed;
            // A bar that is not always displayed starts hidden and becomes visible only when
            // Visible is set, as the vertical subclass does in DrawScrollBar.
            Visible = scrollBarAlwaysDisplayed;
        }

        /// <summary>
        /// Disposes the scroller only on explicit disposal and nulls it so a second Dispose skips
        /// it; base.Dispose runs in finally even if the scroller's Dispose throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (Scroller != null)
                    {
                        Scroller.Dispose();
                        Scroller = null;
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        public virtual void SetScrollInfo(int nPos, int pageSize, int nMin, int nMax)
        {
            Scroller.SetScrollInfo(nPos, pageSize, nMin, nMax);
        }

        public void Start(SBCommand cmd, int velocity)
        {
            Scroller.Start(cmd, velocity);
        }

        public void Stop()
        {
            Scroller.Stop();
        }

        public Boolean Scroll(int delta)
        {
            return Scroller.Scroll(delta);
        }

        /// <summary>
        /// Callback handed to the scroller; the base does nothing, and subclasses show, hide or
        /// move the bar here.
        /// </summary>
        protected virtual void DrawScrollBar(AnimationScroller scroller, Graphics graphics, Boolean bShow, int newPos)
        {
        }

        /// <summary>
        /// Left empty so no background is painted apart from OnPaint.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }

    /// <summary>
    /// Vertical bar placed 2 pixels in from its parent's right and top edges, SBWidth wide and 4
    /// pixels shorter than the parent.
    /// </summary>
    class ucVAnimationScrollBar : ucAnimationScrollBar
    {
        public override Control Parent
        {
            get
            {
                return base.Parent;
            }
            set
            {
                base.Parent = value;

                // Size is set only here, and Location only here and when the bar is shown again,
                // so a later parent resize is not followed automatically.
                if (Parent != null)
                {
                    this.Location = new Point(Parent.Width - 2 - Scroller.SBWidth, 2);
                    this.Size = new Size(Scroller.SBWidth, Parent.Height - 4);
                }
            }
        }

        public ucVAnimationScrollBar(int pageSize, int nMin, int nMax)
            : base(true, pageSize, nMin, nMax)
        {
        }
        public ucVAnimationScrollBar(int pageSize, int nMin, int nMax, Boolean scrollBarAlwaysDisplayed)
            : base(true, pageSize, nMin, nMax, scrollBarAlwaysDisplayed)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Draws into an off-screen bitmap and copies it with one DrawImage, so the track and
            // thumb appear together.
            Bitmap bitmap = new Bitmap(Width, Height);
            Graphics g = Graphics.FromImage(bitmap);

            g.Clear(Scroller.SBColor);

            Brush brush = new SolidBrush(Scroller.SBThumbColor);
            int range = Scroller.ScrollInfo.nMax - Scroller.ScrollInfo.nMin;
            // Guards the divisions below against an empty range where nMax equals nMin.
            range = (range == 0) ? 1 : range;

            // Thumb position and length scale by the control height. For example, height 296,
            // nPos 50, nPage 100 and range 400 give y = 37 and height 74.
            int rcBar = Height;
            int y = Scroller.ScrollInfo.nPos * rcBar / range;
            int height = Scroller.ScrollInfo.nPage * rcBar / range;

            // The thumb is centred across the bar: SBWidth 10 and SBThumbWidth 4 would put it at x
            // = 3.
            g.FillRectangle(brush, new Rectangle((Scroller.SBWidth - Scroller.SBThumbWidth) / 2,
                y,
                Scroller.SBThumbWidth,
                height));

            brush.Dispose();

            e.Graphics.DrawImage(bitmap, 0, 0);

            g.Dispose();
            bitmap.Dispose();
        }

        /// <summary>
        /// Called by the scroller. When showing, it moves the bar back to the right edge, then sets
        /// Visible to bShow; with no parent it does nothing, and graphics and newPos are not used.
        /// </summary>
        protected override void DrawScrollBar(AnimationScroller scroller, Graphics graphics, Boolean bShow, int newPos)
        {
            if (Parent != null)
            {
                if(bShow)
                    this.Location = new Point(Parent.Width - 2 - Scroller.SBWidth, 2);

                this.Visible = bShow;
            }
        }
    }
}
