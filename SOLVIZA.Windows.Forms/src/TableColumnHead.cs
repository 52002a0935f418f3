using System.Collections.Generic;
using System.Drawing;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>The head row of a table: its cells set the X and Width of each column.</summary>
    public class TableColumnHead : BaseTableRow
    {
        public TableColumnHead(int x, int y, int height)
            : base(-1, x, y, height)
        {
        }

        public override bool IsFristRow
        {
            get { return true; }
        }

        public IEnumerable<TableCell> HeadCells
        {
            get { return cells; }
        }

        /// <summary>The head cell of a column; the head has one row (0).</summary>
        public TableCell this[int row, int column]
        {
            get { return row == 0 ? this[column] : null; }
        }

        /// <summary>Adds a column at the right of the last one.</summary>
        public TableCell AddColumn(string text, int width, Font font, Alignment alignment, Color borderColor, int borderWidth, Color textColor = default(Color), Color backColor = default(Color))
        {
            TableCell cell = new TableCell(this, cells.Count, X + Width, Y, width, Height, text, font, alignment, borderColor, borderWidth, textColor, backColor);
            cells.Add(cell);
            return cell;
        }
    }
}
