using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// A row of table cells at (X, Y) in the table's frame. Its cells take their Y and Height
    /// from the row.
    /// </summary>
    public abstract class BaseTableRow : IEnumerable<TableCell>, IDisposable
    {
        protected readonly List<TableCell> cells = new List<TableCell>();

        protected BaseTableRow(int number, int x, int y, int height)
        {
            Number = number;
            X = x;
            Y = y;
            Height = height;
        }

        public int Number { get; internal set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Height { get; set; }

        /// <summary>True for the row drawn at the top of the table, which has no border above.</summary>
        public virtual bool IsFristRow
        {
            get { return false; }
        }

        public int Count
        {
            get { return cells.Count; }
        }

        public int Width
        {
            get
            {
                int width = 0;
                foreach (TableCell cell in cells)
                    width += cell.Width;
                return width;
            }
        }

        public Rectangle Rect
        {
            get { return new Rectangle(X, Y, Width, Height); }
        }

        public TableCell this[int column]
        {
            get { return column >= 0 && column < cells.Count ? cells[column] : null; }
            set { cells[column] = value; }
        }

        internal Rectangle OnDraw(Graphics g, IntPtr handle)
        {
            foreach (TableCell cell in cells)
                cell.OnDraw(g, handle);
            return Rect;
        }

        /// <summary>Sets the texts of the first cells, one per text, and draws them.</summary>
        public Rectangle SetText(Graphics g, IntPtr handle, string[] texts, Font font, Color textColor, Color backColor)
        {
            for (int i = 0; texts != null && i < texts.Length && i < cells.Count; i++)
                cells[i].SetText(g, handle, texts[i], font, textColor, backColor);
            return Rect;
        }

        public IEnumerator<TableCell> GetEnumerator()
        {
            return cells.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Clear()
        {
            foreach (TableCell cell in cells)
                cell.Dispose();
            cells.Clear();
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
