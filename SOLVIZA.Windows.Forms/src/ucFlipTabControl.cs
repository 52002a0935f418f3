/*
 * Shows one page of a stack of child pages at a time and flips between them, with a centered row
 * of dot indicators drawn in a footer strip below the pages. SelectedIndex is where a page change
 * is committed: it clamps the index, stops any running slide, hides every other page, raises
 * OnFlipTabControlSelectIndexChanged and repaints. While the user drags, PanPage places the
 * current page and a neighbour side by side. ScrollPage then either commits at once or starts a 50
 * ms timer whose ticks slide the two pages 100 pixels at a time before committing. A tap inside
 * the footer selects the page whose dot is under the finger.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Drawing;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// 傳送SelectIndex內容的特殊EventHandler (named in the namespace, as the screens that use the
    /// control name it)
    /// </summary>
    /// <param name="selectIndex"></param>
    public delegate void OnFlipTabControlSelectIndexChangedEventHandler(int selectIndex);

    /// <summary>
    /// Contains a stack of tab pages that can be flipped horizontally, with page indicators in the footer.
    /// </summary>
    public class ucFlipTabControl : ucPanel
    {
        #region private methods and properties
        private Image pointActive = ImagesManager.Control.Point_Active;
        private Image pointNormal = ImagesManager.Control.Point_Normal;
        /// <summary>
        /// Created only on the first slow ScrollPage call and released when the control is
        /// disposed; while it is enabled, _linkIndex and _start describe the slide in progress.
        /// </summary>
        private Timer _refreshTimer = null;
        /// <summary>
        /// Index of the page being slid in, shared between ScrollPage and the timer tick.
        /// </summary>
        private int _linkIndex = 0;
        /// <summary>
        /// Width in pixels of each indicator cell; footer hit testing and painting both use it, so
        /// they stay aligned.
        /// </summary>
        private int _tabButtonWidth = 60;

        #endregion

        #region public members
        /// <summary>
        /// 因為SelectIndex變更時，傳送SelectIndex讓關心的人知道。
        /// </summary> 
        public event OnFlipTabControlSelectIndexChangedEventHandler OnFlipTabControlSelectIndexChanged;

        #endregion
    
        #region constructors and destructors
        /// <summary>
        /// 建構TabControl物件
        /// </summary> 
        public ucFlipTabControl()
        {
            // The collection is created here because FooterHeight, SelectedIndex and painting all
            // read _tabPages.Count.
            _tabPages = new ucFlipTabPageCollection(this);
        }
        #endregion

        #region animate properties
        private int _transitionAreaWidth = 150;

        public int TransitionAreaWidth
        {
            get
            {
                return _transitionAreaWidth;
            }
            set
            {
                _transitionAreaWidth = value;
            }
        }

        private int _footerHeight = 50;

        public int FooterHeight
        {
            get
            {
                // With one page or none no indicators are drawn, so the footer takes no height and
                // OnResize lets the pages fill the whole control.
                if (_tabPages.Count <= 1) return 0;
                return _footerHeight;
            }
            set
            {
                _footerHeight = value;
            }
        }
        #endregion

        #region TabPages process
        private ucFlipTabPageCollection _tabPages = null;

        public ucFlipTabPageCollection TabPages
        {
            get { return _tabPages; }
            set { _tabPages = value; }
        }

        public int TabpageCount
        {
            get { return _tabPages.Count; }
        }

        private int _selectedIndex = 0;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Clamping example: with 3 pages, 5 becomes 2 and -1 becomes 0; with no pages, any
                // value of 0 or more is stored as -1.
                int tabCount = _tabPages.Count;
                if (value < 0)
                    value = 0;
                else if (value >= tabCount)
                    value = tabCount - 1;

                // Stops a slide in progress so that its next tick cannot move pages after this
                // selection is committed.
                if (_refreshTimer != null)
                    _refreshTimer.Enabled = false;
                _selectedIndex = value;
                // Every page is reset to the origin and only the selected one stays visible, which
                // also clears offsets left by PanPage or the timer.
                for (int i = 0; i < tabCount; i++)
                {
                    bool isVisiable = false;
                    if (_selectedIndex == i)
                        isVisiable = true;

                    _tabPages[i].Location = new Point(0, 0);
                    _tabPages[i].Visible = isVisiable;
                }
                // Raised on every assignment, including one that sets the same index again.
                if (OnFlipTabControlSelectIndexChanged != null)
                    OnFlipTabControlSelectIndexChanged(this.SelectedIndex);
                this.Refresh();
            }
        }

        /// <summary>
        /// Pans the selected page by dx pixels; a non-negative value reveals the previous page on the left,
        /// a negative value reveals the next page on the right.
        /// </summary>
        /// <param name="dx"></param>
        public void PanPage(int dx)
        {
            int slideIndex = 0;
            if (!(TabpageCount > 1)) return;
            // A non-negative dx drags the current page right and brings the previous page in from
            // the left; at the first page slideIndex equals SelectedIndex, so the single page just
            // moves to dx.
            if (dx >= 0)
            {
                slideIndex = SelectedIndex - 1;
                if (SelectedIndex == 0)
                    slideIndex = 0;

                if (slideIndex >= 0)
                {
                    if (SelectedIndex >= TabPages.Count)
                        SelectedIndex = TabPages.Count - 1;

                    if (slideIndex >= TabPages.Count)
                    {
                        slideIndex = SelectedIndex - 1;
                        if (SelectedIndex == 0)
                            slideIndex = 0;
                    }
                    // Both pages are first reset to the origin. With Width 480, dx 100 and
                    // SelectedIndex 2, page 1 then goes to x = -380 and page 2 to x = 100, so
                    // their edges touch.
                    TabPages[slideIndex].Location = TabPages[SelectedIndex].Location = new Point(0, 0);
                    TabPages[slideIndex].Location = new Point(dx - this.Width, 0);
                    TabPages[slideIndex].Visible = true;
                    TabPages[SelectedIndex].Location = new Point(dx, 0);
                }
            }
            else
            {
                // At the last page slideIndex equals SelectedIndex, so the page moves to dx with
                // no neighbour shown.
                slideIndex = SelectedIndex + 1;
                if (SelectedIndex == TabpageCount - 1)
                    slideIndex = TabpageCount - 1;

                if (slideIndex < TabpageCount)
                {
                    TabPages[slideIndex].Location = TabPages[SelectedIndex].Location = new Point(0, 0);
                    // Example: Width 480, dx -100 and SelectedIndex 1 put page 2 at x = 380 and
                    // page 1 at x = -100.
                    TabPages[slideIndex].Location = new Point(dx + this.Width, 0);
                    TabPages[slideIndex].Visible = true;
                    TabPages[SelectedIndex].Location = new Point(dx, 0);
                }
            }
            // The pages stay where they were placed until SelectedIndex is set or a ScrollPage
            // slide finishes.
            Refresh();
        }

        public bool ScrollPage(bool next, int dx)
        {
            return ScrollPage(next, dx, false);
        }

        /// <summary>
        /// Returns true only when a move to the neighbour was started or done. With slowly false,
        /// SelectedIndex is set at once. With slowly true, the slide runs on the timer and the
        /// selection changes only at its end. A call made while a slide is running returns false.
        /// </summary>
        public bool ScrollPage(bool next, int dx, bool slowly)
        {
            if (!(TabpageCount > 1)) return false;
            if (slowly)
            {
                if (_refreshTimer == null)
                {
                    // 50 ms ticks with a 100 pixel step mean that a full 480 pixel slide from dx 0
                    // takes five ticks.
                    _refreshTimer = new Timer();
                    _refreshTimer.Tick += new EventHandler(_refreshTimer_Tick);
                    _refreshTimer.Interval = 50;
                    // Ties the timer's lifetime to the control's.
                    this.Disposed += new EventHandler(ucFlipTabControl_Disposed);
                }

                if (!_refreshTimer.Enabled)
                {
                    if (next)
                    {
                        _linkIndex = SelectedIndex + 1;
                        if (_linkIndex < TabpageCount)
                        {
                            // _start is the x of the next page's left edge, continuing from where
                            // PanPage left it: with Width 480 and dx -80 it starts at 400.
                            _start = Width + dx;
                            _refreshTimer.Enabled = true;
                            return true;
                        }
                    }
                    else
                    {
                        _linkIndex = SelectedIndex - 1;
                        if (_linkIndex >= 0)
                        {
                            // For the previous page, _start is the current page's x, so dx 80
                            // continues a rightward drag from x = 80.
                            _start = dx;
                            _refreshTimer.Enabled = true;
                            return true;
                        }
                    }
                }
            }
            else
            {
                if (next)
                {
                    _linkIndex = SelectedIndex + 1;
                    if (_linkIndex < TabpageCount)
                    {
                        SelectedIndex = _linkIndex;
                        return true;
                    }
                }
                else
                {
                    _linkIndex = SelectedIndex - 1;
                    if (_linkIndex >= 0)
                    {
                        SelectedIndex = _linkIndex;
                        return true;
                    }
                }
            }
            // Reached when no neighbour exists in the requested direction or a slide is already
            // running.
            this.Refresh();
            return false;
        }

        /// <summary>
        /// Returns false and changes nothing for an index outside 0 to TabpageCount-1, unlike
        /// SelectedIndex, which clamps.
        /// </summary>
        public bool SetSelectedPage(int pageIndex)
        {
            if (pageIndex >= 0 && pageIndex < TabpageCount)
            {
                SelectedIndex = pageIndex;
                Refresh();
                return true;
            }
            return false;
        }


        private void ucFlipTabControl_Disposed(object sender, EventArgs e)
        {
            if (_refreshTimer != null)
            {
                _refreshTimer.Tick -= new EventHandler(_refreshTimer_Tick);
                _refreshTimer.Dispose();
                _refreshTimer = null;
            }
        }

        /// <summary>
        /// Current slide offset in pixels, set by ScrollPage and stepped by the timer tick.
        /// </summary>
        int _start = 0;

        private void _refreshTimer_Tick(object sender, EventArgs e)
        {
            // Each tick places both pages at the origin and then positions them. A _linkIndex
            // above SelectedIndex means the slide goes toward the next page.
            TabPages[_linkIndex].Location = TabPages[SelectedIndex].Location = new Point(0, 0);
            TabPages[_linkIndex].Visible = true;
            if (_linkIndex > SelectedIndex)
            {
                TabPages[_linkIndex].Location = new Point(_start, 0);
                TabPages[_linkIndex].Visible = true;
                TabPages[SelectedIndex].Location = new Point(_start - Width, 0);

                // Trace with Width 480 and _start 400: the ticks place the next page at 400, 300,
                // 200 and 100. After the fourth tick _start is 0, so the timer stops and
                // SelectedIndex commits, which moves the page to 0.
                _start -= 100;
                if (_start <= 0)
                {
                    _refreshTimer.Enabled = false;
                    SelectedIndex = _linkIndex;
                }
            }
            else
            {
                TabPages[_linkIndex].Location = new Point(_start - Width, 0);
                TabPages[_linkIndex].Visible = true;
                TabPages[SelectedIndex].Location = new Point(_start, 0);

                // Trace with Width 480 and _start 80: the ticks place the current page at 80, 180,
                // 280 and 380. After the fourth tick _start reaches 480 and the previous page is
                // committed.
                _start += 100;
                if (_start >= Width)
                {
                    _refreshTimer.Enabled = false;
                    SelectedIndex = _linkIndex;
                }
            }
        }
        #endregion

        #region Event methods and properties
        /// <summary>
        /// Replaces the panel's resize handling without calling it: each page is put at the origin
        /// and sized to the full width and to the height above the footer.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            foreach (ucFlipTabPage tb in TabPages)
            {
                tb.Location = new Point(0, 0);
                tb.Size = new Size(this.Width, this.Height - FooterHeight);
            }
        }

        /// <summary>
        /// Replaces the panel's tap handling, so Tapped is not raised here. e is used as a
        /// GestureEventArgs, which is the type the panel passes to OnTap.
        /// </summary>
        protected override void OnTap(EventArgs e)
        {
            int totalWidth = TabpageCount * _tabButtonWidth;
            // The indicator row is centered. With Width 480 and 3 pages the row is 180 pixels wide
            // and starts at 150, so a tap at x = 275 gives (275-150)/60 = 2, the third page.
            int st = (Width - totalWidth) / 2;
            int top = Height - FooterHeight;
            Rectangle instanceRect = new Rectangle(st, top, totalWidth, FooterHeight);
            Point pt = new Point((e as GestureEventArgs).X, (e as GestureEventArgs).Y);
            if (instanceRect.Contains(pt))
            {
                Core.Sound.Touch();
                int index = (pt.X - st) / _tabButtonWidth;
                SetSelectedPage(index);
            }
        }

        /// <summary>
        /// override the default OnPaint method
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // Draws only the background and the footer dots, because the pages are child controls
            // that paint themselves. The panel's border, round, image and OnDrawPanel drawing is
            // not used here.
            Bitmap offscreenBitmap = new Bitmap(this.Width, this.Height);
            Graphics offscreenDC = Graphics.FromImage(offscreenBitmap);
            offscreenDC.Clear(this.BackColor);
            if (TabpageCount > 1)
            {
                int totalWidth = TabpageCount * _tabButtonWidth;
                int st = (Width - totalWidth) / 2;
                for (int i = 0; i < TabpageCount; i++)
                {
                    if (i == SelectedIndex)
                        GraphicsHelper.DrawImageWithDefaultColorKey(offscreenDC, pointActive,
                            new Rectangle(st + _tabButtonWidth * i, this.Height - FooterHeight, _tabButtonWidth, FooterHeight),
                            Alignment.MiddleCenter);
                    else
                        GraphicsHelper.DrawImageWithDefaultColorKey(offscreenDC, pointNormal,
                            new Rectangle(st + _tabButtonWidth * i, this.Height - FooterHeight, _tabButtonWidth, FooterHeight),
                            Alignment.MiddleCenter);
                }
            }

            // When Locked is set, the finished frame is converted to gray and drawn over itself.
            if (Locked)
            {
                Bitmap tmp = Drawing.ImageConverter.ConvertToGrayWithoutDefaultKeyColor(offscreenBitmap);
                GraphicsHelper.DrawImageWithDefaultColorKey(offscreenDC, tmp, 0, 0);
                tmp.Dispose();
            }

            e.Graphics.DrawImage(offscreenBitmap, 0, 0);
            offscreenBitmap.Dispose();
            offscreenDC.Dispose();
        }

        /// <summary>
        /// Left empty because OnPaint clears and fills the whole area itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        #endregion
    }
}
