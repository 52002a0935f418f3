/*
 * Builds a table body row whose cells take the column layout of a TableColumnHead, with one cell
 * per head cell, filled from a list of texts.
 */
using System.Drawing;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>A row of a table: one cell under each column head cell.</summary>
    public class TableRow : BaseTableRow
    {
        public TableRow(int number, int x, int y, int height, TableColumnHead columnHead, Font font,
            Alignment alignment, Color borderColor, int borderWidth, params string[] texts)
            : this(number, x, y, height, columnHead, font, alignment, borderColor, borderWidth, Color.Empty, Color.Empty, texts)
        {
        }

        public TableRow(int number, int x, int y, int height, TableColumnHead columnHead, Font font,
            Alignment alignment, Color borderColor, int borderWidth, Color textColor, Color backColor, params string[] texts)
            : base(number, x, y, height)
        {
            int column = 0;
            foreach (TableCell headCell in columnHead.HeadCells)
            {
                // Missing or null texts give empty cells. With three head cells and texts {"a"},
                // the row gets "a", "", "". Extra texts are ignored.
                string text = texts != null && column < texts.Length ? texts[column] : string.Empty;
                cells.Add(new TableCell(this, headCell, text, font, alignment, borderColor, borderWidth, textColor, backColor));
                column++;
            }
        }
    }
}
