/*
 * Lays out items in a grid one page at a time. It gets each page's items from GetPageData, paints
 * them into an off-screen bitmap and then copies that bitmap to the screen. Touch input arrives
 * through WndProc: a button down presses an item and redraws it active, a button up releases it, a
 * tap clicks the pressed item, and a pan turns the page by comparing where the pan ended with
 * where it began. Drawing and touch handling share the paging state (totalItemCount,
 * currentPageIndex) and the pressed-item state. A tap acts only after a button down has pressed an
 * item, and items at or past TotalItemCount are never drawn or pressed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using SOLVIZA.Resources;
using XmasCE.OS;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// Items shown a page at a time, ColumnCount x RowCount to a page. The owner hands the items
    /// of a page (GetPageData) and draws each one (OnDrawItem); a tap on an item calls
    /// OnItemClicked (and checks it with the Check styles), a swipe turns the page (left or up:
    /// next), sliding the new page in. Checked items are kept by their index among all items.
    /// </summary>
    public class ucGenericPageGrid<TValue, TCheckedValue> : ucUserControl
    {
        /// <summary>
        /// The returned list starts with the first item of that page. Only its first ItemsPerPage
        /// entries are used, and none at or past totalItemCount.
        /// </summary>
        public delegate List<TValue> GetPageDataHandler(int pageIndex);
        public delegate void OnDrawItemHandler(Graphics g, TValue obj, Rectangle itemRect, Font textFont, Brush textBrush);
        public delegate void OnItemClickedHandler(TValue obj);
        public delegate void OnPageIndexChangedHandler(int currentPage, int count);

        /// <summary>
        /// These stay null until the owner sets them. PageData substitutes an empty list for a null
        /// GetPageData, and the other delegates are checked for null before every call.
        /// </summary>
        public GetPageDataHandler GetPageData = null;
        public OnDrawItemHandler OnDrawItem = null;
        public OnItemClickedHandler OnItemClicked = null;
        public OnPageIndexChangedHandler OnPageIndexChanged = null;

        /// <summary>A swipe shorter than this turns no page.</summary>
        private const int PageTurnDistance = 40;

        protected int _TransitionAreaWidth = 40;
        protected Image _leftImage = new Bitmap(1, 1);
        protected Image _rightImage = new Bitmap(1, 1);
        /// <summary>
        /// This font and brush are passed to every DrawItem and OnDrawItem call and are disposed in
        /// Dispose.
        /// </summary>
        protected Font _textFont = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);
        protected Brush _textBrush = new SolidBrush(ThemesManager.Theme.InfoTextClr);
        protected bool _IsListItemDown = false;
        protected int _selectedIndexInPage = -1;
        protected TValue _selectedItemBindObj;
        /// <summary>The check box of an item of the Check styles, unchecked and checked; without them a checked item is framed.</summary>
        public Image _image, _checkedImage;
        /// <summary>
        /// Keys are indexes among all items (page * ItemsPerPage + position in page), so a check
        /// survives page turns.
        /// </summary>
        protected readonly Dictionary<int, TCheckedValue> checkedItems = new Dictionary<int, TCheckedValue>();

        private int totalItemCount = 0;
        private int currentPageIndex = 0;
        /// <summary>
        /// Set when a pan begins and compared with the pan's end point.
        /// </summary>
        private POINTS panStart;

        /// <summary>
        /// ColumnCount and RowCount start at 1, so there is one item per page until the owner
        /// changes them.
        /// </summary>
        public ucGenericPageGrid()
        {
            BackColor = ThemesManager.Theme.ListBackClr;
            ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
            ItemActiveBackgroundColor = ThemesManager.Theme.PageGridItemActiveBackClr;
            RoundItemButtonBackColor = ThemesManager.Theme.ButtonBackClr;
            ItemBorderColor = Color.FromArgb(60, 60, 60);
            ColumnCount = 1;
            RowCount = 1;
            RoundDiameter = 8;
        }

        #region layout
        public int ColumnCount { get; set; }
        public int RowCount { get; set; }
        public int LeftMargin { get; set; }
        public int RightMargin { get; set; }
        public int TopMargin { get; set; }
        public int BottomMargin { get; set; }
        public int HorizonGap { get; set; }
        public int VerticalGap { get; set; }
        public bool ItemBorder { get; set; }
        public Color ItemBorderColor { get; set; }
        public bool IsRoundItem { get; set; }
        public int RoundDiameter { get; set; }
        public Color ItemBackgroundColor { get; set; }
        public Color ItemActiveBackgroundColor { get; set; }
        public Color RoundItemButtonBackColor { get; set; }
        public ListItemStyle ItemStyle { get; set; } = ListItemStyle.None;

        /// <summary>
        /// The floor of 1 keeps the divisions in TotalPageCount, SelectedIndex and
        /// GetCurrentPageSelectedCount from dividing by zero.
        /// </summary>
        public int ItemsPerPage
        {
            get { return Math.Max(1, ColumnCount * RowCount); }
        }

        public virtual int ItemWidth
        {
            // Integer division leaves any spare pixels at the right. Example: Width 240, margins
            // 10 and 10, gap 4, 3 columns gives (240 - 20 - 8) / 3 = 70.
            get { return (Width - LeftMargin - RightMargin - HorizonGap * (ColumnCount - 1)) / Math.Max(1, ColumnCount); }
        }

        public virtual int ItemHeight
        {
            get { return (Height - TopMargin - BottomMargin - VerticalGap * (RowCount - 1)) / Math.Max(1, RowCount); }
        }

        protected virtual Rectangle GetItemRectangle(int indexInPage)
        {
            // Slots run row by row. Example: with 3 columns, slot 4 is column 4 % 3 = 1 and row 4
            // / 3 = 1.
            return new Rectangle(LeftMargin + indexInPage % ColumnCount * (ItemWidth + HorizonGap),
                TopMargin + indexInPage / ColumnCount * (ItemHeight + VerticalGap), ItemWidth, ItemHeight);
        }
        #endregion

        #region pages
        public int TotalItemCount
        {
            get { return totalItemCount; }
            set
            {
                // Negative counts become 0. If the count shrinks, the current page moves back to
                // the last page. Example: 10 per page on page 2, count set to 15, gives 2 pages,
                // so page 1.
                totalItemCount = Math.Max(0, value);
                if (currentPageIndex >= TotalPageCount)
                    currentPageIndex = Math.Max(0, TotalPageCount - 1);
                Invalidate();
            }
        }

        public int TotalPageCount
        {
            // Ceiling division with at least one page, so page 0 is valid even with no items.
            // Example: 25 items at 10 per page gives (25 + 9) / 10 = 3.
            get { return Math.Max(1, (totalItemCount + ItemsPerPage - 1) / ItemsPerPage); }
        }

        /// <summary>Setting it shows that page at the next UpdateCurrentPage, without sliding.</summary>
        public int CurrentPageIndex
        {
            get { return currentPageIndex; }
            // Only negatives are corrected here; the upper bound is enforced by UpdateCurrentPage.
            set { currentPageIndex = Math.Max(0, value); }
        }

        /// <summary>The index among all items of the item last pressed, -1 for none.</summary>
        public int SelectedIndex
        {
            // Computed from the current page, so after a page turn it names the same slot on the
            // new page.
            get { return _selectedIndexInPage < 0 ? -1 : currentPageIndex * ItemsPerPage + _selectedIndexInPage; }
        }

        /// <summary>Shows the page; one next to the current one slides in.</summary>
        public void SetCurrentPage(int pageIndex)
        {
            // An out-of-range page changes nothing and raises no OnPageIndexChanged.
            if (pageIndex < 0 || pageIndex >= TotalPageCount)
                return;
            int previous = currentPageIndex;
            currentPageIndex = pageIndex;
            // Only a neighbouring page slides in, and only on a visible control with a handle; any
            // other change repaints later through OnPaint. A higher page comes in from the right.
            if (IsHandleCreated && Visible && Math.Abs(pageIndex - previous) == 1)
                using (Graphics g = CreateGraphics())
                    DrawPage(g, pageIndex, PageData(pageIndex), Point.Empty, true, pageIndex > previous);
            else
                Invalidate();
            // Raised for every in-range request, including one for the page already shown.
            if (OnPageIndexChanged != null)
                OnPageIndexChanged(currentPageIndex, TotalPageCount);
        }

        /// <summary>Draws the current page again from its data.</summary>
        public void UpdateCurrentPage()
        {
            // TotalPageCount is at least 1, so the clamped index is never negative.
            if (currentPageIndex >= TotalPageCount)
                currentPageIndex = TotalPageCount - 1;
            Invalidate();
        }

        private List<TValue> PageData(int pageIndex)
        {
            // A missing delegate or a null result both give an empty list, so callers never index
            // null.
            return GetPageData != null ? GetPageData(pageIndex) ?? new List<TValue>() : new List<TValue>();
        }
        #endregion

        #region checked items
        /// <summary>The value kept for a checked item.</summary>
        protected virtual TCheckedValue GetCheckedDictionaryValue(TValue value)
        {
            // Casting through object only works when the item really is a TCheckedValue; otherwise
            // it throws InvalidCastException. Subclasses can override this to keep another value.
            return (TCheckedValue)(object)value;
        }

        public void SetItemChecked(int index, TValue entity, bool isChecked)
        {
            // Assigning through the indexer means checking an item twice replaces its value
            // instead of adding a duplicate.
            if (isChecked)
                checkedItems[index] = GetCheckedDictionaryValue(entity);
            else
                checkedItems.Remove(index);
            Invalidate();
        }

        public void CheckCurrentPageItems(bool isChecked)
        {
            List<TValue> data = PageData(currentPageIndex);
            // Uses the same bounds as DrawPage, so only items actually shown are checked. Each
            // SetItemChecked call invalidates the control.
            for (int i = 0; i < data.Count && i < ItemsPerPage && currentPageIndex * ItemsPerPage + i < totalItemCount; i++)
                SetItemChecked(currentPageIndex * ItemsPerPage + i, data[i], isChecked);
        }

        public void ClearCheckedItems()
        {
            checkedItems.Clear();
            Invalidate();
        }

        public TCheckedValue[] GetCheckedValues()
        {
            // Keys are sorted so values come back in item order, whatever order they were checked
            // in. Example: checking 7 then 2 returns the value for 2 first.
            List<int> keys = new List<int>(checkedItems.Keys);
            keys.Sort();
            return keys.ConvertAll(key => checkedItems[key]).ToArray();
        }

        /// <summary>
        /// Counts the checked items of any given page, not only the current one. Example: key 23 at
        /// 10 per page belongs to page 2.
        /// </summary>
        public int GetCurrentPageSelectedCount(int pageIndex)
        {
            int count = 0;
            foreach (int key in checkedItems.Keys)
                if (key / ItemsPerPage == pageIndex)
                    count++;
            return count;
        }

        private bool IsCheckStyle
        {
            get { return ItemStyle == ListItemStyle.Check; }
        }
        #endregion

        #region drawing
        /// <summary>Draws one item over its background: its check mark, then OnDrawItem.</summary>
        protected virtual void DrawItem(Graphics g, int totalIndex, TValue data, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            // Check boxes are drawn only when both images are set. Otherwise a checked item gets a
            // 4-pixel frame inset by 2 pixels, drawn before OnDrawItem so the owner's drawing can
            // cover it.
            bool boxes = IsCheckStyle && _image != null && _checkedImage != null;
            if (!boxes && IsCheckStyle && checkedItems.ContainsKey(totalIndex))
                using (Pen pen = new Pen(ItemActiveBackgroundColor, 4))
                    g.DrawRectangle(pen, itemRect.Left + 2, itemRect.Top + 2, itemRect.Width - 5, itemRect.Height - 5);
            if (OnDrawItem != null)
                OnDrawItem(g, data, itemRect, textFont, textBrush);
            // Drawn after OnDrawItem so the box sits on top, 10 pixels in from the right edge and
            // centred vertically.
            if (boxes)
            {
                Image box = checkedItems.ContainsKey(totalIndex) ? _checkedImage : _image;
                g.DrawImage(box, itemRect.Right - box.Width - 10, itemRect.Top + (itemRect.Height - box.Height) / 2);
            }
        }

        protected void DrawItemBackground(Graphics g, Rectangle itemRect, bool active)
        {
            // The pressed colour wins over everything; otherwise round items use the button
            // colour.
            Color back = active ? ItemActiveBackgroundColor : IsRoundItem ? RoundItemButtonBackColor : ItemBackgroundColor;
            // Shrunk by one pixel so the rounded outline stays inside the item.
            Rectangle r = new Rectangle(itemRect.Left, itemRect.Top, itemRect.Width - 1, itemRect.Height - 1);
            if (IsRoundItem)
                Native.RoundRect(g, System.Drawing.Drawing2D.DashStyle.Solid, 1, ItemBorder ? ItemBorderColor : back, back, r, RoundDiameter, RoundDiameter);
            else
            {
                using (Brush brush = new SolidBrush(back))
                    g.FillRectangle(brush, itemRect);
                // Square items get only a line along the bottom as their border.
                if (ItemBorder)
                    using (Pen pen = new Pen(ItemBorderColor))
                        g.DrawLine(pen, itemRect.Left, itemRect.Bottom - 1, itemRect.Right, itemRect.Bottom - 1);
            }
        }

        /// <summary>
        /// Draws the page at location; slowly, it slides in from the right (direction true) or
        /// from the left.
        /// </summary>
        protected virtual void DrawPage(Graphics g, int pageIndex, List<TValue> dataList, Point location, bool slowly, bool direction)
        {
            if (pageIndex < 0 || pageIndex >= TotalPageCount || dataList == null)
                return;
            // The size is at least 1 because a Bitmap cannot have zero width or height.
            using (Bitmap page = new Bitmap(Math.Max(1, Width), Math.Max(1, Height)))
            {
                using (Graphics pageG = Graphics.FromImage(page))
                {
                    // OnPaintBackground erases nothing, so this clear provides the background of
                    // the whole page.
                    pageG.Clear(BackColor);
                    int start = pageIndex * ItemsPerPage;
                    // Slots past the data or past totalItemCount keep the plain background.
                    for (int i = 0; i < dataList.Count && i < ItemsPerPage && start + i < totalItemCount; i++)
                    {
                        DrawItemBackground(pageG, GetItemRectangle(i), false);
                        DrawItem(pageG, start + i, dataList[i], GetItemRectangle(i), _textFont, _textBrush);
                    }
                }
                if (slowly)
                {
                    // Example: Width 240 gives a step of 30, so frames are drawn at x = 240, 210,
                    // and so on down to 30, which is 8 frames. Slide frames use x and ignore
                    // location.X.
                    int step = Math.Max(1, Width / 8);
                    for (int x = direction ? Width : -Width; direction ? x > 0 : x < 0; x += direction ? -step : step)
                    {
                        g.DrawImage(page, x, location.Y);
                        // The slide runs on the calling thread, so no input is handled until it
                        // ends.
                        Thread.Sleep(5);
                    }
                }
                g.DrawImage(page, location.X, location.Y);
            }
        }

        /// <summary>Draws one item of the current page pressed (active) or released.</summary>
        protected virtual void DrawActiveItem(int itemIndexInPage, TValue bindObj, bool active)
        {
            // Redraws a single item straight to the screen without repainting the page.
            Rectangle rect = GetItemRectangle(itemIndexInPage);
            using (Graphics g = CreateGraphics())
            using (Bitmap item = new Bitmap(Math.Max(1, rect.Width), Math.Max(1, rect.Height)))
            {
                using (Graphics itemG = Graphics.FromImage(item))
                {
                    itemG.Clear(BackColor);
                    Rectangle itemRect = new Rectangle(0, 0, rect.Width, rect.Height);
                    DrawItemBackground(itemG, itemRect, active);
                    // Uses the item's index among all items, so its check mark is drawn correctly.
                    DrawItem(itemG, currentPageIndex * ItemsPerPage + itemIndexInPage, bindObj, itemRect, _textFont, _textBrush);
                }
                g.DrawImage(item, rect.X, rect.Y);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The whole page is rebuilt on every paint, whatever the clip area.
            DrawPage(e.Graphics, currentPageIndex, PageData(currentPageIndex), Point.Empty, false, false);
            base.OnPaint(e);
        }

        /// <summary>
        /// Left empty because the page bitmap covers the whole control.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        #endregion

        #region touch
        /// <summary>Presses the item under pt; true when pt is on an item.</summary>
        protected virtual bool OnLButtonDown(Point pt)
        {
            // A point on an empty slot returns true without pressing anything, so the message
            // still counts as handled. A point in the margins or gaps returns false.
            for (int i = 0; i < ItemsPerPage; i++)
            {
                if (!GetItemRectangle(i).Contains(pt))
                    continue;
                List<TValue> list = PageData(currentPageIndex);
                if (i < list.Count && currentPageIndex * ItemsPerPage + i < totalItemCount)
                {
                    Utils.TouchingSound();
                    _selectedIndexInPage = i;
                    _IsListItemDown = true;
                    _selectedItemBindObj = list[i];
                    DrawActiveItem(i, _selectedItemBindObj, true);
                }
                return true;
            }
            return false;
        }

        /// <summary>Releases the pressed item; true when one was pressed.</summary>
        protected virtual bool OnLButtonUp(Point pt)
        {
            // _selectedIndexInPage is kept, so SelectedIndex still reports this item after
            // release.
            if (!_IsListItemDown)
                return false;
            _IsListItemDown = false;
            DrawActiveItem(_selectedIndexInPage, _selectedItemBindObj, false);
            return true;
        }

        /// <summary>The pressed item is clicked: checked or unchecked with the Check styles, then OnItemClicked.</summary>
        protected virtual void OnItemClick()
        {
            // A tap with no item pressed, including after a pan began, does nothing.
            if (!_IsListItemDown)
                return;
            TValue item = _selectedItemBindObj;
            // SelectedIndex is read before the release; the check is toggled.
            if (IsCheckStyle)
                SetItemChecked(SelectedIndex, item, !checkedItems.ContainsKey(SelectedIndex));
            // Releasing first means the item is drawn inactive before the owner's callback runs.
            OnLButtonUp(Point.Empty);
            if (OnItemClicked != null)
                OnItemClicked(item);
        }

        protected override IntPtr WndProc(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
        {
            bool handled = false;
            // While Locked or disabled, every message goes to the base handler.
            if (!Locked && Enabled)
            {
                switch (msg)
                {
                    case WM.LBUTTONDOWN:
                        handled = OnLButtonDown(Native.LParamToPoint((int)lParam));
                        break;
                    case WM.LBUTTONUP:
                        handled = OnLButtonUp(Native.LParamToPoint((int)lParam));
                        break;
                    case WM.GESTURE:
                        handled = OnGesture(lParam);
                        break;
                }
            }
            // Handled messages return zero and skip the base handler.
            return handled ? IntPtr.Zero : base.WndProc(hWnd, msg, wParam, lParam);
        }

        private bool OnGesture(IntPtr lParam)
        {
            GESTUREINFO gi = new GESTUREINFO();
            // cbSize must be set before GetGestureInfo fills the structure.
            gi.cbSize = Marshal.SizeOf(gi);
            Native.GetGestureInfo(lParam, ref gi);
            switch (gi.dwID)
            {
                case GID.PAN:
                    if ((gi.dwFlags & GF.GF_BEGIN) != 0)
                    {
                        // Releases any pressed item so it is not left drawn active and a later tap
                        // does nothing.
                        panStart = gi.ptsLocation;
                        OnLButtonUp(Point.Empty);
                    }
                    else if ((gi.dwFlags & GF.GF_END) != 0)
                    {
                        int dx = gi.ptsLocation.X - panStart.X, dy = gi.ptsLocation.Y - panStart.Y;
                        // Uses the axis with the larger movement. Example: start (100,50), end
                        // (30,60) gives dx -70 and dy 10, so -70, which goes to the next page.
                        // SetCurrentPage ignores pages beyond either end.
                        int distance = Math.Abs(dx) >= Math.Abs(dy) ? dx : dy;
                        if (Math.Abs(distance) >= PageTurnDistance)
                            SetCurrentPage(currentPageIndex + (distance < 0 ? 1 : -1));
                    }
                    // Pan messages are consumed even when no page turns.
                    return true;
                case GID.TAP:
                    OnItemClick();
                    return true;
                default:
                    // Other gestures go to the base handler.
                    return false;
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // Releases the font and brush the control created, and drops the owner's delegates so
            // they are no longer referenced.
            if (disposing)
            {
                _textFont.Dispose();
                _textBrush.Dispose();
                GetPageData = null;
                OnDrawItem = null;
                OnItemClicked = null;
                OnPageIndexChanged = null;
            }
            base.Dispose(disposing);
        }
    }
}
