/*
 * Draws a one-column paged list on top of ucGenericPageGrid. The grid's item drawing is routed
 * into a seven-argument DrawItem, which adds a second font and draws a mark at each row's right
 * edge according to ItemStyle. It then hands the narrowed row rectangle to the OnDrawItem
 * delegate. RowsPerPage maps onto RowCount, and a positive RowHeight overrides the base item
 * height. The list owns the second font and disposes it along with itself.
 */
using System.Drawing;
using SOLVIZA.Resources;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// A page grid of one column: RowsPerPage rows of RowHeight. Each row is drawn with two fonts
    /// and the mark of its ItemStyle (Radio: the selected row, Check: the checked rows).
    /// </summary>
    public abstract class ucGenericPageList<T, TValue> : ucGenericPageGrid<T, TValue>
    {
        public new delegate void OnDrawItemHandler(Graphics g, T obj, Rectangle itemRect, Font textFont, Font secondTextFont, Brush textBrush);
        public new OnDrawItemHandler OnDrawItem = null;

        public static readonly StringFormat MiddleLeftFormat = new StringFormat { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center };
        public static readonly StringFormat MiddleRightFormat = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center };

        protected Image _Image = ImagesManager.Control.List_UnChecked;
        protected Image _CheckedImage = ImagesManager.Control.List_Checked;
        protected Font _secondTextFont = new Font("Lucida Sans Unicode", 13, FontStyle.Bold);

        protected ucGenericPageList()
        {
            ItemBorder = true;
        }

        public int RowsPerPage
        {
            get { return RowCount; }
            set { RowCount = value; }
        }

        private int rowHeight = 0;
        /// <summary>The height of a row; 0 shares the height among RowsPerPage.</summary>
        public int RowHeight
        {
            get { return rowHeight; }
            set { rowHeight = value; }
        }

        public override int ItemHeight
        {
            // A RowHeight of 0 or below falls back to the base height.
            get { return rowHeight > 0 ? rowHeight : base.ItemHeight; }
        }

        private int selectedRowIndex = -1;
        /// <summary>The row (among all) that a Radio list marks.</summary>
        public int SelectedRowIndex
        {
            get { return selectedRowIndex; }
            set
            {
                selectedRowIndex = value;
                Invalidate();
            }
        }

        protected abstract override TValue GetCheckedDictionaryValue(T value);

        protected override void DrawItem(Graphics g, int totalIndex, T data, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            DrawItem(g, totalIndex, data, itemRect, textFont, _secondTextFont, textBrush);
        }

        /// <summary>Draws the row's mark at its right and the row through OnDrawItem.</summary>
        protected virtual void DrawItem(Graphics g, int totalRowIndex, T bindingObj, Rectangle itemRect, Font textFont, Font secondtextFont, Brush textBrush)
        {
            // Radio compares the row with SelectedRowIndex, Check looks the row index up in
            // checkedItems, and any other style draws no mark.
            Image img = ItemStyle == ListItemStyle.Radio ? (SelectedRowIndex == totalRowIndex ? _CheckedImage : _Image)
                : ItemStyle == ListItemStyle.Check ? (checkedItems.ContainsKey(totalRowIndex) ? _CheckedImage : _Image)
                : null;
            // The mark sits 2 px from the right edge and is centred vertically. For example, a 40
            // px row with a 16 px image places it at Top + 12.
            if (img != null)
                GraphicsHelper.DrawImageWithDefaultColorKey(g, img, new Rectangle(itemRect.Right - 2 - img.Width, itemRect.Top + (itemRect.Height - img.Height) / 2, img.Width, img.Height), Alignment.MiddleCenter);
            // The rectangle shrinks by the image width plus 4, so the row's content stays clear of
            // the mark. For example, a 200 px row with a 16 px image leaves 184.
            if (OnDrawItem != null)
                OnDrawItem(g, bindingObj, new Rectangle(itemRect.Left, itemRect.Top, itemRect.Width - (img == null ? 0 : img.Width + 4), itemRect.Height), textFont, secondtextFont, textBrush);
        }

        protected override void DrawActiveItem(int itemIndexInPage, T bindObj, bool active)
        {
            DrawActiveItem(itemIndexInPage, bindObj, active, ItemStyle);
        }

        /// <summary>Draws the row pressed or released; the style decides its mark.</summary>
        protected virtual void DrawActiveItem(int rowIndex, T bindObj, bool active, ListItemStyle itemStyle)
        {
            // ItemStyle is swapped only for the base call and then restored, so the given style
            // decides the mark without lasting change.
            ListItemStyle style = ItemStyle;
            ItemStyle = itemStyle;
            base.DrawActiveItem(rowIndex, bindObj, active);
            ItemStyle = style;
        }

        protected override void OnItemClick()
        {
            // This writes the field, not the property, so no Invalidate is issued here. The index
            // is stored before the base click handling runs.
            if (_IsListItemDown && ItemStyle == ListItemStyle.Radio)
                selectedRowIndex = SelectedIndex;
            base.OnItemClick();
        }

        protected override void Dispose(bool disposing)
        {
            // The second font is disposed only on an explicit dispose, not during finalization.
            if (disposing)
                _secondTextFont.Dispose();
            base.Dispose(disposing);
        }
    }
}
