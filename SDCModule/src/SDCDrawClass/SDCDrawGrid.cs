/*
 * Turns a DD grid, whose children are column vectors, into rows. InitialGridData reads each
 * vector's label as a column header and then transposes the vectors' children into rows of cells.
 * Each cell holds a drawn item made by Create, with empty text and a zero mask. GetGridHandling
 * reads the grid's handling bits separately, and like InitialGridData it fails on a zero item.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SDCModule.SDCDrawClass
{
    /// <summary>
    /// One cell of a grid: the drawn item, its text and its mask bits.
    /// </summary>
    public class GridCellInfo
    {
        public object CellBaseData { get; set; }

        public string CellText { get; set; }

        public uint Mask { get; set; }
    }

    /// <summary>
    /// A DD grid: its children are the vectors (columns), whose label is the header and whose
    /// children are the cells.
    /// </summary>
    public class SDCDrawGrid : SDCDrawBase
    {
        [DllImport(SDCMacro.DDImport)]
        private static extern ulong SDCItemGetHandling(IntPtr item);

        public SDCDrawGrid(IntPtr item) : base(item)
        {
            GridHeaderList = new List<string>();
            GridCellList = new List<List<GridCellInfo>>();
        }

        public bool IsHasHeader { get; protected set; }

        public List<string> GridHeaderList { get; protected set; }

        /// <summary>
        /// Rows of cells: GridCellList[row][column].
        /// </summary>
        public List<List<GridCellInfo>> GridCellList { get; protected set; }

        /// <summary>
        /// Length of the longest column. Because of this, every row has one cell per column.
        /// </summary>
        public int RowSize { get; protected set; }

        public int ColumnSize { get; protected set; }

        public RETURNCODE GetGridHandling(ref ulong gridHandling)
        {
            if (item == IntPtr.Zero)
            {
                return RETURNCODE.FAILURE;
            }
            gridHandling = SDCItemGetHandling(item);
            return RETURNCODE.SUCCESS;
        }

        public RETURNCODE InitialGridData()
        {
            if (item == IntPtr.Zero)
            {
                return RETURNCODE.FAILURE;
            }
            // Lists and sizes are reset first, so calling this again rebuilds the grid from the
            // engine instead of adding to it.
            GridHeaderList.Clear();
            GridCellList.Clear();
            ColumnSize = SDCItemGetChildCount(item);
            RowSize = 0;
            IsHasHeader = false;
            List<IntPtr> vectors = new List<IntPtr>();
            for (int column = 0; column < ColumnSize; column++)
            {
                IntPtr vector = SDCItemGetChild(item, column);
                vectors.Add(vector);
                string header = Marshal.PtrToStringAnsi(SDCItemGetLabel(vector));
                GridHeaderList.Add(header);
                // Becomes true as soon as any column has a non-empty label.
                IsHasHeader |= !string.IsNullOrEmpty(header);
                // Columns may hold different numbers of cells, and the row count follows the
                // longest one.
                RowSize = Math.Max(RowSize, SDCItemGetChildCount(vector));
            }
            for (int row = 0; row < RowSize; row++)
            {
                List<GridCellInfo> cells = new List<GridCellInfo>();
                foreach (IntPtr vector in vectors)
                {
                    GridCellInfo cell = new GridCellInfo() { CellText = string.Empty };
                    // For example, columns of 3 and 2 cells give 3 rows. In row 2 the shorter
                    // column gets a cell with null CellBaseData, so every row still has ColumnSize
                    // entries.
                    if (row < SDCItemGetChildCount(vector))
                    {
                        // Each cell goes through Create, so its drawing class follows the cell's
                        // own style.
                        cell.CellBaseData = Create(SDCItemGetChild(vector, row));
                    }
                    cells.Add(cell);
                }
                GridCellList.Add(cells);
            }
            return RETURNCODE.SUCCESS;
        }
    }
}
