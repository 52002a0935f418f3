/*
 * Draws a rectangular block of table cells as one cell, with a single filled, bordered area, text
 * and an optional image. The constructor takes the block as a jagged [row][column] array, points
 * every cell's MergedCell back at this object and records the corner row and column numbers. Width
 * and Height are not stored; each read sums the first row's widths or the first column's heights.
 * Split undoes the link and redraws the member cells one by one, and enumeration yields the same
 * cells row by row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using XmasCE.OS;

namespace SOLVIZA.Windows.Forms
{
    public class MergedTableCell : BaseTableCell, IEnumerable, IDisposable
    {
        /// <summary>
        /// Row and column numbers of the block's top-left and bottom-right cells, set once by the
        /// constructor from the corner cells of Cells.
        /// </summary>
        private int _StartRowNumber = 0;
        private int _EndRowNumber = 0;
        private int _StartColumnNumber = 0;
        private int _EndColumnNumber = 0;

        /// <summary>
        /// Block of member cells indexed [row][column]; the setter ignores null, so the field keeps
        /// its current array, empty at first, when given null.
        /// </summary>
        public TableCell[][] Cells
        {
            get { return _Cells; }
            private set
            {
                if (value != null) _Cells = value;
            }
        }
        /// <summary>
        /// Adds the first cell of each row, which assumes the cells within a row share one height;
        /// two rows of height 30 give 60.
        /// </summary>
        public override int Height
        {
            get
            {
                int h = 0;
                for (int i = 0; i < Cells.Length; i++)
                {
                    h += Cells[i][0].Height;
                }
                return h;
            }
        }
        /// <summary>
        /// Adds the widths of the first row only, assuming each column is equally wide in every
        /// row; widths 40, 60 and 40 give 140.
        /// </summary>
        public override int Width
        {
            get
            {
                int w = 0;
                for (int i = 0; i < Cells[0].Length; i++)
                {
                    w += Cells[0][i].Width;
                }
                return w;
            }
        }
        public Rectangle Rect
        {
            get
            {
                // Built fresh from X, Y and the summed size on each read, so it follows any change
                // to the member cells.
                return new Rectangle(X, Y, Width, Height);
            }
        }
        public int StartRowNumber
        {
            get { return _StartRowNumber;}
            private set { _StartRowNumber = value; }
        }
        public int EndRowNumber
        {
            get { return _EndRowNumber; }
            private set { _EndRowNumber = value; }
        }
        public int StartColumnNumber
        {
            get { return _StartColumnNumber; }
            private set { _StartColumnNumber = value; }
        }
        public int EndColumnNumber
        {
            get { return _EndColumnNumber; }
            private set { _EndColumnNumber = value; }
        }
       
        bool IsColumnHead
        {
            get;
            set;
        }
        public MergedTableCell(string text, TableCell[][] cells, Font font, Alignment aligment, Color borderClr, int borderWidth)
            : this(text,cells,false,font,aligment,borderClr,borderWidth)
        {
           
        }

        private TableCell[][] _Cells = new TableCell[0][];
        /// <summary>
        /// The base gets the top-left cell's row, column and position with a size of zero, because
        /// Width and Height are recomputed from Cells on every read.
        /// </summary>
        public MergedTableCell(string text, TableCell[][] cells, bool isColumnHead, Font font, Alignment aligment, Color borderClr, int borderWidth)
            :base(text, cells[0][0].RowNumber, cells[0][0].ColumnNumber, cells != null ? cells[0][0].X : 0, cells != null ? cells[0][0].Y : 0, 
            0, 0, font, aligment, borderClr, borderWidth)
        {
            Cells = cells;

            int rowCount = Cells.Length;
            int columnCount = Cells[0].Length;
            // Each member cell is pointed back at this merged cell; Split clears these links
            // again.
            for (int i = 0; i < rowCount; i++)
            {
                foreach (TableCell cell in Cells[i])
                {
                    cell.MergedCell = this;
                }
            }
            StartRowNumber = cells[0][0].RowNumber;
            StartColumnNumber = cells[0][0].ColumnNumber;
            // The end row comes from the last row's first cell and the end column from the first
            // row's last cell; a 2×3 block starting at row 4, column 1 with consecutive numbers
            // ends at row 5, column 3.
            EndRowNumber = Cells[rowCount - 1][0].RowNumber;
            EndColumnNumber = Cells[0][columnCount - 1].ColumnNumber;
            IsColumnHead = isColumnHead;
        }
        
        /// <summary>
        /// Clears each member cell's MergedCell link and has each cell draw itself, so the block
        /// shows as separate cells again; this object's own Cells and corner numbers stay as they
        /// were.
        /// </summary>
        public void Split(Graphics g, IntPtr handle)
        {
            for (int i = 0; i < Cells.Length; i++)
            {
                foreach (TableCell cell in Cells[i])
                {
                    cell.MergedCell = null;
                    cell.OnDraw(g, handle);
                }
            }
        }

        /// <summary>
        /// On explicit disposal, only the reference to the cell array is dropped; after this, Cells
        /// returns null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Cells != null)
                    _Cells = null;
            }
            base.Dispose(disposing);
        }

        #region IEnumerable Members

        /// <summary>
        /// Yields cells row by row, left to right within each row.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Cells.Length; i++)
            {
                foreach (TableCell cell in Cells[i])
                {
                    yield return cell;
                }
            }
        }

        #endregion

        internal override Rectangle OnDraw(Graphics g, IntPtr handle, int x0, int y0)
        {
            // Without both a Graphics and a window handle nothing is drawn, and the caller gets an
            // empty rectangle.
            if (g == null || handle == IntPtr.Zero) return Rectangle.Empty;

            int x = X+x0;
            int y = Y+y0;
            int w = Width;
            int h = Height;

            // A block that does not start in column 0 or row 0 is widened by one border width to
            // the left or upward, so its border lies over the neighbour's; with X 100, x0 10 and
            // BorderWidth 2 in column 3, drawing starts at x 108 and is 2 pixels wider.
            if (StartColumnNumber != 0)
            {
                x -= BorderWidth;
                w += BorderWidth;
            }
            if (StartRowNumber != 0)
            {
                y -= BorderWidth;
                h += BorderWidth;
            }

            Rectangle rect = new Rectangle(x, y, w, h);

            SolidBrush brush = new SolidBrush(BackColor);
            g.FillRectangle(brush, rect);
            brush.Dispose();

                Pen bdPen = new Pen((BorderColor != Color.Empty ? BorderColor : BorderColor), BorderWidth);
                GraphicsHelper.DrawRectangle(g, bdPen, rect);
                bdPen.Dispose();

            // With both image and text, the image goes to the top-right and the text is centred;
            // an image alone uses the cell's own Alignment.
            if (Image != null)
            {
                if (!string.IsNullOrEmpty(Text))
                {
                    GraphicsHelper.DrawImageWithDefaultColorKey(g, this.Image, rect, Alignment.TopRight);

                  Size sz =  Native.MeasureString(handle, Text, rect, Font);

                  GraphicsHelper.DrawString(g, Text, Font, ForeColor, (BackColor != Color.Empty ? BackColor : BackColor), rect, Alignment.MiddleCenter, false);
                }
                else
                {
                    GraphicsHelper.DrawImageWithDefaultColorKey(g, this.Image, rect, this.Alignment);
                }
            }
            else
            {
                // Text without an image is placed according to the cell's own Alignment.
                if (!string.IsNullOrEmpty(Text))
                {
                    Size sz = Native.MeasureString(handle, Text, rect, Font);
                    GraphicsHelper.DrawString(g, Text, Font, ForeColor, (BackColor != Color.Empty ? BackColor : BackColor), rect, Alignment, false);
                }
            }
            return rect;
        }

        /// <summary>
        /// Changes only the values actually supplied (non-null text and font, non-empty colours),
        /// then redraws through the two-argument OnDraw and returns its rectangle.
        /// </summary>
        public override Rectangle SetText(Graphics g, IntPtr handle, string text, Font font, Color textColor, Color backColor)
        {
            if (text != null) Text = text;
            if(font!=null)Font = font;
            if(!textColor.IsEmpty)ForeColor = textColor;
            if (!backColor.IsEmpty) BackColor = backColor;

            return OnDraw(g, handle);
        }
    }

}
