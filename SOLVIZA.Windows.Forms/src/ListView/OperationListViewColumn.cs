/*
 * Paints the cell of a list-view column that holds an operation image. When the row is active, the
 * cell is first filled with the list view's shared active-item colour. The column's Image is then
 * drawn into the same rectangle using the column's Alignment. If no Image is set, the cell is left
 * untouched.
 */
using SOLVIZA.Resources;
using System.Drawing;

namespace SOLVIZA.Windows.Forms.ListView
{
    public class OperationListViewColumn : ListViewColumn
    {
        private Image image = null;
        public Image Image
        {
            get { return image; }
            set { image = value; }
        }

        public OperationListViewColumn(int colIdx, string text, Rectangle rect, Alignment align)
            : base(colIdx, text, rect, align)
        {
        }

        internal void DrawOperations(Graphics g, bool isActive, Rectangle destRect)
        {
            if (Image != null)
            {
                if (isActive)
                {
                    Brush backBrush = new SolidBrush(ucListView.ListViewItemActivedColor);
                    g.FillRectangle(backBrush, destRect);
                    backBrush.Dispose();
                }
                GraphicsHelper.DrawImageWithDefaultColorKey(g, Image, destRect, Alignment);
            }
        }
    }
}
