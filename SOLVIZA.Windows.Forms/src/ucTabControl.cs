/*
 * Draws a row of tab headers across the top of a panel and shows one child page below them at a
 * time. ucTabPageCollection holds the pages, and its Add also makes each page a child control of
 * the owning ucTabControl. SelectedIndex clamps its value into range, leaves only the chosen page
 * visible and repaints. A tap in the header strip is turned into an index, passed to
 * SelectedIndex, and then SelectedIndexChanged is raised. Header geometry comes from TabWidth,
 * which is recomputed from the page count on every read, and from HeadRectangle, which places the
 * strip by HeadAlignment; painting and hit testing both use these values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;
using SOLVIZA.Resources;

namespace SOLVIZA.Windows.Forms
{
    public class ucTabControl : ucPanel
    {
        #region Colors

        /// <summary>
        /// Theme colors and the separator image are static readonly, so they are read once when the
        /// type is first initialized and every instance shares them.
        /// </summary>
        private static readonly Color tabTextColor = ThemesManager.Theme.TabControlForeClr;
        private static readonly Color tabBackColor = ThemesManager.Theme.TabControlBackClr;
        private static readonly Color tabFocusedBackColor = ThemesManager.Theme.TabControlFocusedBackClr;
        private static readonly Color tabFocusedTextColor = ThemesManager.Theme.TabControlFocusedForeClr;

        #endregion

        #region Images

        private static readonly Image SeparatorImage = ImagesManager.Line.TabSeparateLine;
        #endregion

        #region Events

        /// <summary>
        /// Raised only from a header tap, after SelectedIndex has been set; assigning SelectedIndex
        /// in code does not raise it.
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        #endregion

        #region Fields

        /// <summary>
        /// Every read of TabWidth overwrites this field, so this starting value is never returned.
        /// </summary>
        private int tabWidth = 160;
        private int tabHeight = 55;
        /// <summary>
        /// Raw backing value, which can sit out of range (for example -1 after SelectedIndex is set
        /// with no pages); reads go through SelectedIndex, which clamps it.
        /// </summary>
        private int selectedIndex = 0;
        private HorizontalAlignment headAlignment = HorizontalAlignment.Left;
        private ucTabPageCollection tabPages = null;


        #endregion

        #region Properties

        /// <summary>
        /// Keeps the page order used for drawing and hit testing. Add, which IList.Add also calls,
        /// is the only member that attaches a page to the owner's Controls and refreshes; the
        /// public Clear also empties Controls, and every other member leaves Controls untouched.
        /// </summary>
        public class ucTabPageCollection : IList, ICollection, IEnumerable
        {
            private List<ucTabPage> pages = new List<ucTabPage>();
            private ucTabControl owner = null;

            public ucTabPageCollection(ucTabControl owner)
            {
                this.Owner = owner;
            }

            private ucTabControl Owner
            {
                get { return owner; }
                set { owner = value; }
            }

            #region Methods

            /// <summary>
            /// A page already in the list is ignored, so adding it twice neither duplicates the tab
            /// nor adds the control again; Refresh repaints the header so the new tab shows at
            /// once.
            /// </summary>
            public void Add(ucTabPage value)
            {
                if (pages.IndexOf(value) == -1)
                {
                    pages.Add(value);
                    Owner.Controls.Add(value);
                    Owner.Refresh();
                }
            }

            public virtual void Clear()
            {
                pages.Clear();
                Owner.Controls.Clear();
            }

            public bool Contains(ucTabPage page)
            {
                return pages.Contains(page);
            }

            public IEnumerator GetEnumerator()
            {
                return pages.GetEnumerator();
            }

            public int IndexOf(ucTabPage page)
            {
                return pages.IndexOf(page);
            }

            public void Insert(int index, ucTabPage tabPage)
            {
                pages.Insert(index, tabPage);
            }

            /// <summary>
            /// Out-of-range indexes return without any change.
            /// </summary>
            public void RemoveAt(int index)
            {
                if (index < 0 || index >= pages.Count) return;
                // The selection steps back before removal. Removing a selected index 0 shows the
                // next page, which then becomes index 0.
                if (index == Owner.SelectedIndex)
                    Owner.SelectedIndex = (index == 0) ? 1 : index - 1;
                // When a page before the selection is removed, the field is decremented directly
                // so the same page stays selected once the list shifts. The setter would instead
                // make the page currently at the lower index visible, which is not the selected
                // one. Example: selected 3, remove 1, selectedIndex becomes 2, still the same
                // page.
                if (index < Owner.SelectedIndex)
                    Owner.selectedIndex = Owner.SelectedIndex - 1;
                pages.RemoveAt(index);
            }

            #endregion

            #region IList, ICollection, IEnumerable interface implementations

            int ICollection.Count
            {
                get { return pages.Count; }
            }

            void ICollection.CopyTo(Array dest, int index)
            {
                ucTabPage[] pa = pages.ToArray();
                pa.CopyTo(dest, index);
            }

            int IList.Add(object value)
            {

                // Values that are not a ucTabPage are rejected with -1; a page already present is
                // not added again, and its existing index is returned.
                ucTabPage page = value as ucTabPage;

                if (page != null)
                {
                    Add(page);
                    // IndexOf gives the position of the page in the list.
                    return pages.IndexOf(page);
                }

                return -1;
            }

            bool IList.Contains(object value)
            {
                ucTabPage page = value as ucTabPage;

                if (page != null)
                    return pages.Contains(page);

                return false;
            }

            int IList.IndexOf(object value)
            {
                ucTabPage page = value as ucTabPage;
                if (page != null)
                    return pages.IndexOf(page);

                return -1;
            }

            void IList.Insert(int index, object value)
            {
                ucTabPage page = value as ucTabPage;
                if (page != null)
                    pages.Insert(index, page);
            }

            void IList.Remove(object value)
            {
                ucTabPage page = value as ucTabPage;
                if (page != null)
                    pages.Remove(page);
            }

            public int Count
            {
                get { return pages.Count; }
            }

            public bool IsReadOnly
            {
                get { return false; }
            }

            /// <summary>
            /// Replacing an entry changes only the list; page visibility and Controls stay as they
            /// were.
            /// </summary>
            public virtual ucTabPage this[int index]
            {
                set { pages[index] = value; }
                get { return pages[index]; }
            }

            bool ICollection.IsSynchronized
            {
                get { return false; }
            }

            object ICollection.SyncRoot
            {
                get { return this; }
            }

            bool IList.IsFixedSize
            {
                get { return false; }
            }

            object IList.this[int index]
            {
                get { return this[index]; }
                // A value that is not a ucTabPage makes the cast throw InvalidCastException.
                set { this[index] = (ucTabPage)value; }
            }

            void IList.Clear()
            {
                pages.Clear();
            }

            bool IList.IsReadOnly
            {
                get { return false; }
            }

            void IList.RemoveAt(int index)
            {
                pages.RemoveAt(index);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.pages.GetEnumerator();
            }

            #endregion
        }

        /// <summary>
        /// 獲取或設置頁簽的寬度。
        /// </summary>
        /// <remarks>
        /// 調用 CalculateTabWidth 方法使重新計算頁簽的寬度。
        /// </remarks>
        public int TabWidth
        {
            // Recomputed from the page count on each read: two or fewer pages give 200, three give
            // 176, and more pages share the control width, e.g. Width 800 with 5 pages gives 160.
            // Integer division drops the remainder, so 7 pages at 800 give 114 each, 798 in all.
            get
            {
                int tabCount = TabCount;

                if (tabCount <= 2)
                    tabWidth = 200;
                else if (tabCount == 3)
                    tabWidth = 176;
                else if (tabCount > 3)
                    tabWidth = this.Width / tabCount;

                return tabWidth;
            }
        }

        /// <summary>
        /// 獲取或設置頁簽的高度
        /// </summary>
        public int TabHeight
        {
            get { return tabHeight; }
            set { tabHeight = value; }
        }
        /// <summary>
        /// Follows the Windows Forms designer convention: the height is written to designer code
        /// only when it differs from 55, and HeadAlignment below only when it is not Left.
        /// </summary>
        public bool ShouldSerializeTabHeight()
        {
            return this.TabHeight != 55;
        }

        /// <summary>
        /// 獲取或設置當前選中的 ucTabPage 控件的索引。
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                // Clamps on read: a field of 0 or less gives 0, and one past the end gives the
                // last index, e.g. a field of 5 with 3 pages gives 2.
                if (selectedIndex <= 0)
                    return 0;
                else if (selectedIndex >= TabPages.Count)
                    return TabPages.Count - 1;

                return selectedIndex;
            }
            set
            {
                // The value is clamped the same way. With no pages it becomes -1, which differs
                // from the 0 read back, so -1 is stored and the loop does nothing.
                int tabCount = TabPages.Count;

                if (value < 0)
                    value = 0;
                else if (value >= tabCount)
                    value = tabCount - 1;

                // Because the comparison uses the clamped getter, reselecting the current page
                // skips both the visibility loop and the repaint.
                if (SelectedIndex != value)
                {
                    selectedIndex = value;

                    // Only the selected page is left Visible; every other page is hidden.
                    for (int i = 0; i < tabCount; i++)
                    {
                        bool visible = false;
                        if (selectedIndex == i) visible = true;
                        TabPages[i].Visible = visible;
                    }

                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// 獲取或設置當前的 ucTabPage 控件。
        /// </summary>
        public ucTabPage SelectedTab
        {
            get { return TabPages[SelectedIndex]; }
            set { TabPages[SelectedIndex] = value; }
        }

        /// <summary>
        /// 獲取或設置 ucTabPage 頁簽區域的對齊方式。
        /// </summary>
        public HorizontalAlignment HeadAlignment
        {
            get { return headAlignment; }
            set { headAlignment = value; }
        }
        private bool ShouldSerializeHeadAlignment()
        {
            return !headAlignment.Equals(HorizontalAlignment.Left);
        }

        /// <summary>
        /// 獲取 頁簽區域的外觀，或者說是 頭部 的外觀。
        /// </summary>
        public Rectangle HeadRectangle
        {
            get
            {
                int tabCount = TabCount;
                int headLeft = 0;

                // Places the strip inside the control width: Width 800 and three tabs of 176 give
                // a strip 528 wide, with left edge 136 for Center and 272 for Right. When the tabs
                // together are wider than the control, the left edge goes negative, e.g. two tabs
                // of 200 centered in 300 give -50.
                switch (this.HeadAlignment)
                {
                    case HorizontalAlignment.Center:
                        headLeft = (Width - tabCount * TabWidth) / 2; break;

                    case HorizontalAlignment.Right:
                        headLeft = Width - tabCount * TabWidth; break;

                    case HorizontalAlignment.Left:
                    default:
                        headLeft = 0; break;
                }

                return new Rectangle(headLeft, 0, TabCount * TabWidth, TabHeight);
            }
        }

        /// <summary>
        /// 獲取對應頁簽標籤頁的外觀。
        /// </summary>
        /// <param name="tabIndex">對應的頁簽標籤頁索引值。</param>
        /// <returns>指定索引對應的頁簽標籤頁的外觀。</returns>
        private Rectangle GetTabRectangle(int tabIndex)
        {
            int tabCount = TabCount;
            // Indexes past the end are pulled back to the last tab; negative indexes pass through
            // unchanged.
            tabIndex = (tabIndex < tabCount) ? tabIndex : tabCount - 1;
            return new Rectangle(HeadRectangle.Left + tabIndex * TabWidth, 0, TabWidth, TabHeight);
        }

        /// <summary>
        /// 獲取包含在 ucTabControl 控件內的 ucTabPage 控件的個數。
        /// </summary>
        /// <remarks>
        /// 只能讀取，外部程式不能由此判斷包含的頁簽的個數來添加，
        /// 而只能通過 TabPages.Add 方法來添加頁簽。
        /// 否則頁簽相關的指示無法自動更新。
        /// </remarks>
        public int TabCount
        {
            get { return TabPages.Count; }
        }

        /// <summary>
        /// 獲取包含在 ucTabControl 控件內的 ucTabPage 控件。
        /// </summary>
        public ucTabControl.ucTabPageCollection TabPages
        {
            get { return tabPages; }
            set { tabPages = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// 初始化 ucTabControl 類別的新執行個體。
        /// </summary>
        public ucTabControl()
        {
            // The collection needs the owner reference so that Add can put pages into this
            // control's Controls.
            tabPages = new ucTabPageCollection(this);
        }

        #endregion

        #region Handlers of OnXXXX events
        #region OnResize

        /// <summary> 
        /// 引發 Resize事件。
        /// </summary>
        /// 對件可以通過在派生類中重寫 OnResize 方法來處理 Resize 事件。
        /// 在派生類中重寫 OnResize 方法時，應該始終調用基類的 OnResize 
        /// 方法，這樣已註冊的委派才可以接收到此事件。
        /// <param name="e">
        /// 一個包含事件數據的 System.EventArgs。
        /// </param>
        protected override void OnResize(EventArgs e)
        {
            // Each page fills the area under the header with a 1 px margin on the left and right:
            // an 800x600 control with TabHeight 55 puts pages at (1, 55) with size 798x545.
            foreach (ucTabPage page in TabPages)
            {
                page.Location = new Point(1, HeadRectangle.Height);
                page.Size = new Size(this.Width - 2, this.Height - HeadRectangle.Height);
            }
            base.OnResize(e);
        }
        #endregion

        #region OnClick

        /// <summary>
        /// 處理 ucTabPage頁簽標籤點擊事件 。
        /// </summary>
        /// <param name="e">
        /// 一個 EventArgs，它包含事件數據。
        /// </param>
        protected override void OnTap(EventArgs e)
        {
            GestureEventArgs mouseE = e as GestureEventArgs;
            // Only taps whose Y lies strictly between 0 and TabHeight + 1 count as header taps.
            if (mouseE != null && mouseE.Y > 0 && mouseE.Y < 1 + TabHeight)
            {
                Rectangle headerArea = HeadRectangle;
                // The tab is found by integer division of the offset from the strip's left edge:
                // with Left 136 and TabWidth 176, X 400 gives (400 - 136) / 176 = 1. Division
                // truncates toward zero, so X 100 would also give 0; the X >= Left test rejects
                // such taps left of the strip.
                int tabIndex = (mouseE.X - headerArea.Left) / TabWidth;

                if (mouseE.X >= headerArea.Left && tabIndex < tabPages.Count)
                {
                    SelectedIndex = tabIndex;
                    // Raised on every header tap, even when the tapped tab was already selected
                    // and the setter changed nothing.
                    OnSelectedIndexChanged(EventArgs.Empty);
                }
            }
            base.OnTap(e);
        }

        #endregion

        #region OnSelectedIndexChanged

        /// <summary>
        /// 觸發 SelectedIndexChanged 事件。
        /// </summary>
        /// <param name="e">包含事件數據的 EventArgs。</param>
        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, e);
            }
        }
        #endregion

        #region OnPaint

        /// <summary>
        /// 處理控件的繪製事件
        /// </summary>
        /// <param name="e">PaintEventArgs，包含事件數據。</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Draws into an off-screen bitmap and copies it to the screen with a single DrawImage,
            // so the tabs appear in one step. OnPaintBackground is empty, so no separate
            // background erase runs first; the bitmap is cleared to BackColor here instead.
            Bitmap buffer = new Bitmap(Width, Height);
            Graphics g = Graphics.FromImage(buffer);
            g.Clear(BackColor);

            int selIndex = SelectedIndex;
            DrawTabButtons(g, selIndex);

            e.Graphics.DrawImage(buffer, 0, 0);

            buffer.Dispose();
            g.Dispose();
        }

        #region Draw
        private void DrawTabButtons(Graphics g, int selIndex)
        {
            int tabCount = tabPages.Count;
            Color backColor = tabBackColor;
            Brush backBrush = new SolidBrush(backColor);

            for (int tabIndex = 0; tabIndex < tabCount; tabIndex++)
            {
                Color foreColor = tabTextColor;
                Image icon = (tabIndex == selIndex) ? tabPages[tabIndex].TitleActiveImage : tabPages[tabIndex].TitleImage;
                Rectangle tabArea = GetTabRectangle(tabIndex);
                // textArea is copied before the selected tab is widened, so text is centered in
                // the tab's own rectangle while the icon uses the widened one.
                Rectangle textArea = tabArea;

                if (tabIndex == selIndex)
                {
                    // 繪製當前選中的 Tab 項
                    foreColor = tabFocusedTextColor;
                    Brush brush = new SolidBrush(tabFocusedBackColor);
                    // The selected tab is widened by 2 px on each side. Its left extension covers
                    // 2 px at the right edge of the previous tab, where that tab's separator is
                    // drawn. Its right extension is painted over when the next tab fills its own
                    // rectangle.
                    tabArea.Inflate(2, 0);
                    g.FillRectangle(brush, tabArea);
                    brush.Dispose();
                }
                else
                {
                    // 繪製未選中的 Tab 項
                    g.FillRectangle(backBrush, tabArea);

                    // 繪製分割線
                    if (tabIndex != tabCount - 1)
                        g.DrawImage(SeparatorImage,
                            new Rectangle(tabArea.Right - SeparatorImage.Width, tabArea.Top, SeparatorImage.Width, tabArea.Height),
                            new Rectangle(0, 0, SeparatorImage.Width, SeparatorImage.Height), GraphicsUnit.Pixel);
                }

                if (icon != null)
                {
                    // 繪製圖示
                    GraphicsHelper.DrawImage(g, icon, tabArea, new Rectangle(0, 0, icon.Width, icon.Height), Alignment.MiddleCenter, null);
                }

                // 繪製文字
                GraphicsHelper.DrawString(g, tabPages[tabIndex].TitleText, tabPages[tabIndex].TitleFont, foreColor, textArea, Alignment.MiddleCenter, true);
            }

            backBrush.Dispose();
        }
        #endregion

        /// <summary>
        /// Left empty so that the base background paint does not run before OnPaint.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        #endregion
        #endregion


    }
}
