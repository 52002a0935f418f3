/*
 * Keeps a scroll position clamped to nMin..MaxPos and moves it through MoveTo, the one place that
 * scrolls the parent window, updates nPos and shows the bar. Scroll and Pos move at once; Start
 * runs a 20 ms timer that steps by velocity and cuts it by a tenth each tick. After each move a
 * second timer redraws the bar in its resting state 1 s later.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using XmasCE.OS;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// The position of a scrolling view in nMin..nMax - nPage, moved by a pan (Scroll), set
    /// (Pos), or animated by a flick (Start) that slows down until it stops. Each move scrolls the
    /// children of the parent window, when there is one, unless the scrolling handler draws the
    /// view itself; the bar is drawn by the owner's handler, or by ShowScrollBar at Location.
    /// </summary>
    public class AnimationScroller : IDisposable
    {
        public delegate void DrawScrollBarHandler(AnimationScroller scroller, Graphics graphics, Boolean bShow, int newPos);
        public delegate bool ScrollingHandler(AnimationScroller scroller, int newPos);

        /// <summary>
        /// The cast picks the ScrollingHandler constructor; a bare null would fit both public
        /// overloads.
        /// </summary>
        public static readonly AnimationScroller Empty = new AnimationScroller(true, IntPtr.Zero, 0, 0, 0, (ScrollingHandler)null);

        private const int Interval = 20;
        private const int HideDelay = 1000;

        private readonly Boolean isVertical;
        private readonly DrawScrollBarHandler drawScrollBar;
        private readonly ScrollingHandler scrolling;
        private SCROLLINFO scrollInfo = new SCROLLINFO();
        private Timer animation;
        private Timer hiding;
        private int velocity;

        public AnimationScroller(Boolean isVertical, IntPtr parentHandle, int pageSize, int nMin, int nMax, DrawScrollBarHandler drawScrollBar)
            : this(isVertical, parentHandle, pageSize, nMin, nMax)
        {
            this.drawScrollBar = drawScrollBar;
        }

        public AnimationScroller(Boolean isVertical, IntPtr parentHandle, int pageSize, int nMin, int nMax, ScrollingHandler scrolling)
            : this(isVertical, parentHandle, pageSize, nMin, nMax)
        {
            this.scrolling = scrolling;
        }

        private AnimationScroller(Boolean isVertical, IntPtr parentHandle, int pageSize, int nMin, int nMax)
        {
            this.isVertical = isVertical;
            ParentHandle = parentHandle;
            SBWidth = 6;
            SBThumbWidth = 4;
            SBColor = Color.FromArgb(40, 40, 40);
            SBThumbColor = Color.Gray;
            SetScrollInfo(0, pageSize, nMin, nMax);
        }

        public IntPtr ParentHandle { get; set; }
        public Boolean ScrollBarAlwaysDisplayed { get; set; }
        public int SBWidth { get; set; }
        public int SBThumbWidth { get; set; }
        public Color SBColor { get; set; }
        public Color SBThumbColor { get; set; }
        /// <summary>The top right corner (vertical) or bottom left corner (horizontal) of the bar.</summary>
        public Point Location { get; set; }

        public SCROLLINFO ScrollInfo
        {
            get { return scrollInfo; }
        }

        /// <summary>True when the content is longer than the page.</summary>
        public Boolean Scrollable
        {
            // nMin 0, nMax 500 and nPage 200 can scroll; a page of 500 or more cannot.
            get { return scrollInfo.nMax - scrollInfo.nMin > scrollInfo.nPage; }
        }

        private int MaxPos
        {
            // Never below nMin, so content shorter than the page pins the position at nMin.
            get { return Math.Max(scrollInfo.nMin, scrollInfo.nMax - scrollInfo.nPage); }
        }

        public int Pos
        {
            get { return scrollInfo.nPos; }
            set { MoveTo(value); }
        }

        public void SetScrollInfo(int nPos, int pageSize, int nMin, int nMax)
        {
            scrollInfo.nPage = pageSize;
            scrollInfo.nMin = nMin;
            scrollInfo.nMax = nMax;
            // Only clamps the stored position; the window is not scrolled and no handler is
            // called.
            scrollInfo.nPos = Math.Max(nMin, Math.Min(nPos, MaxPos));
        }

        public void SetScrollInfo(int pageSize, int nMin, int nMax)
        {
            SetScrollInfo(scrollInfo.nPos, pageSize, nMin, nMax);
        }

        /// <summary>Moves by delta; false when the position stays where it is.</summary>
        public Boolean Scroll(int delta)
        {
            // A pan stops any running flick first so the two don't fight.
            Stop();
            return MoveTo(scrollInfo.nPos + delta);
        }

        /// <summary>
        /// A flick: LINEUP and THUMBPOSITION run toward nMin, LINEDOWN and THUMBTRACK toward nMax,
        /// starting at velocity pixels a second.
        /// </summary>
        public void Start(SBCommand cmd, int velocity)
        {
            Stop();
            // Any other command runs toward nMin; the sign of the given velocity is ignored.
            bool forward = cmd == SBCommand.SB_LINEDOWN || cmd == SBCommand.SB_THUMBTRACK || cmd == SBCommand.SB_PAGEDOWN;
            this.velocity = forward ? Math.Abs(velocity) : -Math.Abs(velocity);
            // The timer and its handler are made once and reused by later flicks.
            if (animation == null)
            {
                animation = new Timer();
                animation.Interval = Interval;
                animation.Tick += OnAnimation;
            }
            animation.Start();
        }

        public void Stop()
        {
            if (animation != null)
                animation.Stop();
        }

        private void OnAnimation(object sender, EventArgs e)
        {
            // Velocity 1000 steps 20 pixels, then 900 steps 18, and so on; integer division ends
            // the flick once its magnitude falls below 50.
            int step = velocity * Interval / 1000;
            velocity = velocity * 9 / 10;
            // A flick also stops when it reaches either end, since MoveTo then returns false.
            if (step == 0 || !MoveTo(scrollInfo.nPos + step))
                Stop();
        }

        private Boolean MoveTo(int newPos)
        {
            newPos = Math.Max(scrollInfo.nMin, Math.Min(newPos, MaxPos));
            int delta = newPos - scrollInfo.nPos;
            if (delta == 0)
                return false;
            // A handler returning true has drawn the view itself, so the window is not scrolled.
            bool drawn = scrolling != null && scrolling(this, newPos);
            if (!drawn && ParentHandle != IntPtr.Zero)
                Native.ScrollWindowEx(ParentHandle, isVertical ? 0 : -delta, isVertical ? -delta : 0,
                    (uint)(ScrollWindowExFlags.SW_SCROLLCHILDREN | ScrollWindowExFlags.SW_INVALIDATE));
            // nPos changes after the handler, so during the call Pos still holds the old position.
            scrollInfo.nPos = newPos;
            if (drawScrollBar != null)
            {
                drawScrollBar(this, null, true, newPos);
                if (hiding == null)
                {
                    hiding = new Timer();
                    hiding.Interval = HideDelay;
                    hiding.Tick += delegate
                    {
                        hiding.Stop();
                        if (drawScrollBar != null)
                            drawScrollBar(this, null, ScrollBarAlwaysDisplayed, scrollInfo.nPos);
                    };
                }
                // Restarting on every move hides the bar 1 s after the last one, unless
                // ScrollBarAlwaysDisplayed keeps it.
                hiding.Stop();
                hiding.Start();
            }
            return true;
        }

        /// <summary>Draws the bar with its thumb at newPos, into graphics at Location.</summary>
        public void ShowScrollBar(Graphics graphics, Boolean bShow, int newPos)
        {
            if (drawScrollBar != null)
            {
                drawScrollBar(this, graphics, bShow, newPos);
                return;
            }
            if (!bShow || graphics == null || !Scrollable)
                return;
            int range = scrollInfo.nMax - scrollInfo.nMin;
            // The track is nPage pixels long: nPage 200 and range 500 give a thumb of 80, and
            // position 300 gives offset 120, ending at 200.
            int length = scrollInfo.nPage * scrollInfo.nPage / range;
            int offset = (newPos - scrollInfo.nMin) * scrollInfo.nPage / range;
            using (Brush brush = new SolidBrush(SBThumbColor))
            {
                if (isVertical)
                    graphics.FillRectangle(brush, Location.X - SBWidth + (SBWidth - SBThumbWidth) / 2, Location.Y + offset, SBThumbWidth, length);
                else
                    graphics.FillRectangle(brush, Location.X + offset, Location.Y - SBWidth + (SBWidth - SBThumbWidth) / 2, length, SBThumbWidth);
            }
        }

        public void Dispose()
        {
            if (animation != null)
                animation.Dispose();
            if (hiding != null)
                hiding.Dispose();
            // Clearing the fields lets a later Start create a fresh timer.
            animation = hiding = null;
        }
    }
}
