/*
 * Shows a table of text cells under a column head by drawing the whole table once into an
 * off-screen bitmap, Frame, and copying the visible window of it to the screen. OnPaint rebuilds
 * Frame through OnDrawFrameBuffer when it is null or when modifiedNumber has been raised by a
 * column or row change, then ScrollFrame copies the part at the current scroll positions. Cell,
 * row and merge edits draw straight into an existing Frame and send only the changed rectangle to
 * the screen with InvalidateFrame; while Frame is null they only update the cell objects. Two
 * AnimationScroller instances hold the scroll positions and call back into OnHScrolling and
 * OnVScrolling to redraw. Touch gestures arriving in DefWndProc pan, fling or tap the table, and
 * the frame/client conversion helpers keep hit-testing and partial repaints aligned, including a
 * pinned header.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using XmasCE.OS;

using SOLVIZA.Core;
using SOLVIZA.Resources;

namespace SOLVIZA.Windows.Forms{
    public class ucBriefTable : ucBaseControl
    {
        public delegate void OnTableCellClickedEventHandler(ucTable table, TableCell cell);
        /// <summary>
        /// Off-screen image of the whole table in frame coordinates. Assigning any value, null
        /// included, first disposes the bitmap held now and ignores any exception from that.
        /// Setting it to null is how Clear and RemoveAllRows force a full rebuild at the next
        /// paint.
        /// </summary>
        protected Bitmap Frame{
            get { return frame; }
            set{
                if (frame != null){
                    try{
                        frame.Dispose();
                        frame = null;
                    }catch {
                    }
                }
                frame = value;
            }
        }
        
        private Bitmap frame = null;

        /// <summary>
        /// Horizontal scroller; its Pos is the frame X that ScrollFrame copies to the left edge of
        /// the scroll window.
        /// </summary>
        private AnimationScroller _HScroller = null;
        [System.ComponentModel.Category("Behavior")]
        public AnimationScroller HScroller{
            get { return _HScroller; }
            private set { _HScroller = value; }
        }

        /// <summary>
        /// Vertical scroller; its Pos is the frame Y offset of the scrolled body, counted from just
        /// below the header when the header is pinned.
        /// </summary>
        private AnimationScroller _VScroller = null;
        protected AnimationScroller VScroller{
            get { return _VScroller; }
            private set { _VScroller = value; }
        }

        private Color borderColor = ThemesManager.Theme.TableDefaultBordersClr;
        [System.ComponentModel.Category("Appearance")]
        public Color BorderColor{
            get { return borderColor; }
            // Overwrites both the head and the row border colours as well. Setting this after
            // HeadBorderClr or RowBorderClr discards them, which is why the constructor sets
            // HeadBorderClr after it.
            set{
                borderColor = value;
                headBorderClr = value;
                rowBorderClr = value;
            }
        }

        /// <summary>
        /// Designer serialization hook: BorderColor is written only when it differs from the
        /// theme's default border colour.
        /// </summary>
        private bool ShouldSerializeBorderColor(){
            return borderColor != ThemesManager.Theme.TableDefaultBordersClr;
        }

        private Color headBorderClr = ThemesManager.Theme.TableDefaultBordersClr;
        [System.ComponentModel.Category("Appearance")]
        public Color HeadBorderClr{
            get { return headBorderClr; }
            set { headBorderClr = value; }
        }

        /// <summary>
        /// Read when a column is created, so a change affects only columns added afterwards.
        /// </summary>
        private int headBorderWidth = 1;
        [System.ComponentModel.Category("Appearance")]
        public int HeadBorderWidth{
            get { return headBorderWidth; }
            set { headBorderWidth = value; }
        }

        /// <summary>
        /// Template only: AddColumn builds a new Font from its name, size and style for each head
        /// cell, so cells never share this instance.
        /// </summary>
        private Font headFont = new Font("Lucida Sans Unicode", 14f, FontStyle.Regular);
        [System.ComponentModel.Category("Appearance")]
        public Font HeadFont{
            get { return headFont; }
            set{
                // Ignored in design mode. A replaced font is disposed unless it is one of the
                // theme's StaticFontList fonts.
                if (!IsDesignMode)
                {
                    if (headFont != value)
                    {
                        Font oldFont = headFont;
                        headFont = value;
                        if (oldFont != null && !ThemesManager.Theme.StaticFontList.Contains(oldFont))
                        {
                            oldFont.Dispose(); oldFont = null;
                        }
                    }
                }
            }
        }
        private Color rowBorderClr = ThemesManager.Theme.TableDefaultBordersClr;
        [System.ComponentModel.Category("Appearance")]
        public Color RowBorderClr{
            get { return rowBorderClr; }
            set { rowBorderClr = value; }
        }

        private int rowBorderWidth = 1;
        [System.ComponentModel.Category("Appearance")]
        public int RowBorderWidth{
            get { return rowBorderWidth; }
            set { rowBorderWidth = value; }
        }

        /// <summary>
        /// Template for row fonts; AddRow and MergeCells each build a new Font from its name, size
        /// and style.
        /// </summary>
        private Font rowFont = new Font("Lucida Sans Unicode", 12f, FontStyle.Regular);
        [System.ComponentModel.Category("Appearance")]
        public Font RowFont{
            get { return rowFont; }
            set{
                // Same rules as HeadFont: ignored in design mode, and the old font is disposed
                // unless the theme's StaticFontList holds it.
                if (!IsDesignMode)
                {
                    if (rowFont != value)
                    {
                        Font oldFont = rowFont;
                        rowFont = value;
                        if (oldFont != null && !ThemesManager.Theme.StaticFontList.Contains(oldFont))
                        {
                            oldFont.Dispose(); oldFont = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When true, the head is pinned: ScrollFrame draws it at PaddingTop whatever the vertical
        /// position, and the vertical range leaves out its height. The setter refreshes nothing;
        /// the effect shows at the next ReSetScrollInfo and paint.
        /// </summary>
        private bool _ColumnHeadAlwaysVisible = false;
        [System.ComponentModel.Category("Behavior")]
        public bool ColumnHeadAlwaysVisible{
            get { return _ColumnHeadAlwaysVisible; }
           set {
                _ColumnHeadAlwaysVisible = value;
            }
        }

        /// <summary>
        /// Written by the designer only when the header is pinned.
        /// </summary>
        private bool ShouldSerializeColumnHeadAlwaysVisible()
        {
            return _ColumnHeadAlwaysVisible;
        }

        private bool enabled = false;
        [System.ComponentModel.Category("Behavior")]
        public bool Enabled{
            get { return enabled; }
            set {
                enabled = value;
            }
        }

        /// <summary>
        /// Enabled is never written by the designer.
        /// </summary>
        private bool ShouldSerializeEnabled()
        {
            return false;
        }
        /// <summary>
        /// Left offset of the scroll window in the client area. AddRow also passes it to each new
        /// row as its X.
        /// </summary>
        private int _PaddingLeft = 0;
        [System.ComponentModel.Category("Appearance")]
        public int PaddingLeft{
            get { return _PaddingLeft; }
            set { _PaddingLeft = value; }
        }

        /// <summary>
        /// Gap above the table in the client area; it enters every frame-to-client conversion.
        /// </summary>
        private int _PaddingTop = 2;
        [System.ComponentModel.Category("Appearance")]
        public int PaddingTop{
            get { return _PaddingTop; }
            set { _PaddingTop = value; }
        }

        /// <summary>
        /// Count of structural changes since Frame was last built. OnDrawFrameBuffer rebuilds when
        /// it is above zero and resets it to 0. Only AddColumn, RemoveRow, RemoveAllRows and Clear
        /// raise it; AddRow draws into Frame itself.
        /// </summary>
        int modifiedNumber = 0;

        public event OnTableCellClickedEventHandler OnTableCellClicked;

        private TableColumnHead _ColumnHead = null;
        [System.ComponentModel.Category("Data"),
        System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public TableColumnHead ColumnHead
        {
            get {
                // Created on first access, so reading ColumnHead never returns null, even after
                // Dispose has set the field to null.
                if (_ColumnHead == null) _ColumnHead = new TableColumnHead(0, 0, 36);
                return _ColumnHead; 
            }
            private set { _ColumnHead = value; }
        }

        /// <summary>
        /// Height of the head band in frame coordinates; hit-testing treats frame Y below this
        /// value as the head.
        /// </summary>
        public int ColumnHeadHeight
        {
            get { return ColumnHead.Height; }
            set { ColumnHead.Height = value; }
        }

        /// <summary>
        /// Adds a head cell that gets its own copy of HeadFont plus the current head border colour
        /// and width.
        /// </summary>
        public TableCell AddColumn(string columnHeadText, int width){
            TableCell resultCell = ColumnHead.AddColumn(columnHeadText, width, 
                new Font(HeadFont.Name, HeadFont.Size, HeadFont.Style), Alignment.MiddleCenter, HeadBorderClr, HeadBorderWidth);

            // Widens the scroll range to the new ColumnHead.Width.
            ReSetScrollInfo(TableContentWidth, TableContentHeight);

            // Frame's width is fixed to the content width when it is built, so a new column needs
            // a rebuild, which this requests for the next paint.
            modifiedNumber++;

            return resultCell;
        }

        /// <summary>
        /// With a Frame the cell redraws itself into it and only its rectangle is repainted;
        /// without one, SetText gets a null Graphics and a zero handle.
        /// </summary>
        public void SetColumnHeadCellText(int rowNum, int colNum, string text, Color textColor)
        {
            TableCell cell = ColumnHead[rowNum, colNum];
            if (cell != null)
            {
                if (Frame != null)
                {
                    Graphics g = Graphics.FromImage(Frame);
                    Rectangle rect = cell.SetText(g, Handle, text, null, textColor, Color.Empty);
                    g.Dispose();
                    InvalidateFrame(rect);
                }
                else cell.SetText(null, IntPtr.Zero, text, null, textColor, Color.Empty);
            }
        }

        /// <summary>
        /// Passes Color.Empty as the text colour and leaves its handling to TableCell.SetText.
        /// </summary>
        public void SetColumnHeadCellText(int rowNum, int colNum, string text)
        {
            SetColumnHeadCellText(rowNum, colNum, text, Color.Empty);
        }

        private int defaultRowHeight = 30;
        [System.ComponentModel.Category("DefaultRowHeight"),
        System.ComponentModel.DefaultValue(30)]
        public int DefaultRowHeight{
            get { return defaultRowHeight; }
            set { defaultRowHeight = value; }
        }

        /// <summary>
        /// The designer writes DefaultRowHeight only when it is not 30.
        /// </summary>
        private bool ShouldSerializeDefaultRowHeight()
        {
            return (defaultRowHeight != 30);
        }

        /// <summary>
        /// Returns the frame Y just below row rowNumber - 1, or the bottom of the head when
        /// rowNumber is 0 or past the row count. With a head at Y 0 and 36 high and row 0 being 30
        /// high, GetRowFrameY(1) is 66 and GetRowFrameY(0) is 36.
        /// </summary>
        public int GetRowFrameY(int rowNumber){
            return (rowNumber - 1 < Rows.Count && rowNumber >= 1) ? Rows[rowNumber - 1].Y + Rows[rowNumber - 1].Height : ColumnHead.Y + ColumnHeadHeight;
        }

        /// <summary>
        /// Row order here is the display order: each row's Y and Number come from its index.
        /// </summary>
        private List<TableRow> rows = new List<TableRow>();
        [System.ComponentModel.Category("Data"),
        System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public List<TableRow> Rows{
            get { return rows; }
        }

        public TableRow AddRow(int rowHeight, params string[] colTexts){
            // The new row's zero-based number is the current count, and GetRowFrameY places it
            // directly under the last row.
            int rowNumber = Rows.Count;
            TableRow tableRow = new TableRow(rowNumber, PaddingLeft, GetRowFrameY(rowNumber), rowHeight, ColumnHead,
                new Font(RowFont.Name, RowFont.Size, RowFont.Style), Alignment.MiddleCenter, RowBorderClr, rowBorderWidth, colTexts);

            Rows.Add(tableRow);

            if (Frame != null){
                int newTableContentHeight = TableContentHeight;
                // Frame is built at about twice the content height, so most new rows fit into
                // spare space. When the content outgrows it, the bitmap height is doubled (300
                // becomes 600) at the same width, and the old image is copied before the new row
                // is drawn.
                if (Frame.Height < newTableContentHeight){
                    Bitmap newFrame = new Bitmap(Frame.Width, Frame.Height * 2);
                    Graphics g = Graphics.FromImage(newFrame);
                    g.DrawImage(Frame, 0, 0);
                    tableRow.OnDraw(g, Handle);
                    g.Dispose();
                    // Assigning Frame disposes the old bitmap, which has already been copied into
                    // newFrame.
                    Frame = newFrame;
                }else{
                    Graphics g = Graphics.FromImage(Frame);
                    g.DrawImage(Frame, 0, 0);
                    tableRow.OnDraw(g, Handle);
                    g.Dispose();
                }

                // The scroll range is updated before the repaint so the new height becomes
                // scrollable.
                ReSetScrollInfo(TableContentWidth, newTableContentHeight);
                InvalidateFrame(tableRow.Rect);
            }
            // While Frame is null nothing is drawn here; the row appears when OnDrawFrameBuffer
            // next builds the frame.
            return tableRow;
        }

        /// <summary>
        /// Uses DefaultRowHeight for the new row.
        /// </summary>
        public TableRow AddRow(params string[] colTexts){
            return AddRow(DefaultRowHeight, colTexts);
        }

        /// <summary>
        /// Each row gets a null text array and the default height.
        /// </summary>
        public void AddEmptyRows(int count){
            for (int i = 0; i < count; i++)
                AddRow(null);
        }

        public void SetCellText(int rowNum, int colNum, string text)
        {
            SetCellText(rowNum, colNum, text, Color.Empty);
        }
        public void SetCellText(int rowNum, int colNum, string text, Color textColor){
            // An out-of-range position gives a null cell from the indexer, and the call then does
            // nothing.
            SetCellText(this[rowNum, colNum], text, textColor);
        }

        public void SetCellText(TableCell cell, string text, Color textColor)
        {
            SetCellText(cell, text, null, textColor, Color.Empty, true);
        }

        /// <summary>
        /// Passing false for isInvalidate updates Frame without touching the screen, so several
        /// edits can be shown later with one InvalidateRow or InvalidateFrame call.
        /// </summary>
        public void SetCellText(TableCell cell, string text, Color textColor, bool isInvalidate)
        {
            SetCellText(cell, text, null, textColor, Color.Empty, isInvalidate);
        }

        /// <summary>
        /// Central text update that the other overloads call. The cell redraws itself into Frame
        /// and returns the area it changed, which is repainted only when isInvalidate is true.
        /// </summary>
        public void SetCellText(TableCell cell, string text, Font font, Color textColor, Color backColor, bool isInvalidate)
        {
            if (cell != null){
                if (Frame != null){
                    Graphics g = Graphics.FromImage(Frame);
                    Rectangle rect = cell.SetText(g, Handle, text, font, textColor, backColor);
                    g.Dispose();
                    if (isInvalidate)
                        InvalidateFrame(rect);
                }else
                    cell.SetText(null, IntPtr.Zero, text, font, textColor, backColor);
            }
        }

        /// <summary>
        /// The font is assigned to the cell itself before drawing, and SetText then gets a null
        /// font.
        /// </summary>
        public void SetCellInfo(TableCell cell, string text, Color forecolor, Color backcolor, Font textFont){
            if (cell != null){
                if (Frame != null){
                    Graphics g = Graphics.FromImage(Frame);
                    if (textFont != null)
                      cell.Font = textFont;
                    Rectangle rect = cell.SetText(g, Handle, text, null, forecolor, backcolor);
                    g.Dispose();
                    InvalidateFrame(rect);
                }else{
                    if (textFont != null)
                      cell.Font = textFont;
                    cell.SetText(null, IntPtr.Zero, text, null, forecolor, backcolor);
                }
            }
        }
        /// <summary>
        /// Passes null as the text together with the new colour, through the same path as
        /// SetCellText.
        /// </summary>
        public void SetTableCellColor(int rowNum, int colNum, Color textColor){
            SetCellText(rowNum, colNum, null, textColor);
        }

        public void SetRowText(int rowNum, string[] cellTexts, Font font, Color textColor, Color backColor){
            // A row number at or past Rows.Count, or a table with no columns, is ignored. The
            // screen is always repainted.
            if (rowNum < rows.Count && ColumnHead.Count > 0){
                TableRow row = Rows[rowNum];
                SetRowText(row, cellTexts, font, textColor, backColor, true);
            }
        }

        /// <summary>
        /// The row redraws all its cells into Frame and returns the area they cover; isInvalidate
        /// decides whether that area is shown now.
        /// </summary>
        public void SetRowText(TableRow row, string[] cellTexts, Font font, Color textColor, Color backColor, bool isInvalidate)
        {
            if (row != null && ColumnHead.Count > 0){
                if (Frame != null){
                    Graphics g = Graphics.FromImage(Frame);
                    Rectangle rect = row.SetText(g, Handle, cellTexts, font, textColor, backColor);

                    g.Dispose();
                    if (isInvalidate)
                        InvalidateFrame(rect);
                }else
                    row.SetText(null, IntPtr.Zero, cellTexts, font, textColor, backColor);

            }
        }
        
        /// <summary>
        /// Copies the row's area from Frame to the screen, typically after edits made with
        /// isInvalidate false.
        /// </summary>
        public void InvalidateRow(TableRow row){
            InvalidateFrame(row.Rect);
        }

        /// <summary>
        /// Scrolls vertically just enough to show the whole row with a 5 px margin. For example,
        /// with the header not pinned, Pos 0, PaddingTop 2, a 200 px page and a row at Y 300 that
        /// is 30 high, the client Y is 302, which overflows the page, so Pos becomes 300 + 30 + 1 -
        /// 200 + 5 = 136.
        /// </summary>
        public void EnableRowVisible(TableRow row){
            if (row != null){
                Point clientPt = FramePointToClient(new Point(row.X, row.Y));
                if (clientPt.Y < 0){
                    // The row starts above the window, so its top is put 5 px inside the window's
                    // top, below a pinned header if there is one.
                    VScroller.Pos = row.Y - (ColumnHeadAlwaysVisible ? ColumnHeadHeight : 0) - 5;
                    Invalidate();
                }else if (clientPt.Y + row.Height > VScroller.ScrollInfo.nPage){
                    VScroller.Pos = row.Y + row.Height + 1 - (ColumnHeadAlwaysVisible ? ColumnHeadHeight : 0) - VScroller.ScrollInfo.nPage + 5;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The List indexer throws when rowNum is out of range. The removed row is disposed after
        /// it leaves the list.
        /// </summary>
        public void RemoveRow(int rowNum){
            TableRow row = rows[rowNum];
            rows.RemoveAt(rowNum);
            if (row != null)
                row.Dispose();
            // The rows below move up into its place and take their new numbers.
            for (int i = rowNum; i < rows.Count; i++){
                rows[i].Y = GetRowFrameY(i);
                rows[i].Number = i;
            }

            // The removed row's image is still in Frame, so a rebuild is requested for the next
            // paint.
            modifiedNumber++;
        }
        public void RemoveAllRows()
        {
            foreach (TableRow row in rows)
                if (row != null)
                    row.Dispose();
            rows.Clear();
            // Dropping Frame disposes it and makes the next paint rebuild it at the new, smaller
            // size.
            Frame = null;
            modifiedNumber++;
            HScroller.Pos = 0;
            VScroller.Pos = 0;
        }
      
        /// <summary>
        /// The head band is searched when frameY is above ColumnHeadHeight, otherwise the rows.
        /// Each cell spans X &lt; x &lt;= X + Width, so a point on a shared border belongs to the
        /// left cell, and a row spans Y &lt; y &lt;= Y + Height.
        /// </summary>
        private TableCell GetCellFromFramePoint(int frameX, int frameY)
        {
            if (frameY < ColumnHeadHeight){
                foreach (TableCell cell in ColumnHead.HeadCells){
                    if (cell.X < frameX && cell.X + cell.Width >= frameX)
                        return cell;
                }
            }else{
                foreach (TableRow row in Rows)
                    if (row.Y < frameY && row.Y + row.Height >= frameY){
                        foreach (TableCell cell in row)
                            if (cell.X < frameX && cell.X + cell.Width >= frameX)
                                return cell;
                        // Only the first row whose span holds frameY is searched; when none of its
                        // cells matches, the result is null.
                        break;
                    }
            }
            return null;
        }

        /// <summary>
        /// Converts through ClientPointToFrame, so taps on a pinned header hit the head cells
        /// whatever the vertical scroll.
        /// </summary>
        private TableCell GetCellFromClientPoint(int x, int y){
            Point framePt = ClientPointToFrame(new Point(x, y));
            return GetCellFromFramePoint(framePt.X, framePt.Y);
        }

        /// <summary>
        /// Collects rowCount by colCount cells from the start cell's position; rowCount 2 and
        /// colCount 3 take rows r and r+1 and columns c to c+2. A single cell or a null start gives
        /// null.
        /// </summary>
        public MergedTableCell MergeCells(TableCell cell, int rowCount, int colCount){
            if (cell != null && rowCount * colCount > 1){
                TableCell[][] tableCellTable = new TableCell[rowCount][];
                for (int i = 0; i < tableCellTable.Length; i++)
                    tableCellTable[i] = new TableCell[colCount];

                int startRow = cell.RowNumber;
                int startCol = cell.ColumnNumber;
                for (int i = 0; i < rowCount; i++)
                    for (int j = 0; j < colCount; j++)
                        tableCellTable[i][j] = this[startRow + i, startCol + j];

                // The merged cell takes the start cell's text and its own copy of RowFont.
                MergedTableCell resultCell = new MergedTableCell(cell.Text, tableCellTable, new Font(RowFont.Name, RowFont.Size, RowFont.Style),
                    Alignment.MiddleCenter, RowBorderClr, rowBorderWidth);

                if (Frame != null){
                    Graphics g = Graphics.FromImage(Frame);
                    resultCell.OnDraw(g, Handle);
                    g.Dispose();
                    InvalidateFrame(resultCell.Rect);
                }
                return resultCell;
            }else
                return null;
        }

        public MergedTableCell MergeCells(int startRowNumber, int startColNumber, int endRowNumber, int endColNumber)
        {
            int tmp;
            //如果开始行号比结束行号大，那么交换位置.
            if (startRowNumber > endRowNumber)
            {
                tmp = startRowNumber;
                startRowNumber = endRowNumber;
                endRowNumber = tmp;
            }
            //如果开始列号比结束列号大，那么交换位置.
            if (startColNumber > endColNumber)
            {
                tmp = startColNumber;
                startColNumber = endColNumber;
                endColNumber = tmp;
            }

            // The corners may come in either order: (3, 4, 1, 2) becomes start (1, 2) and end (3,
            // 4), giving a 3 by 3 merge.
            TableCell cell = this[startRowNumber, startColNumber];
            return MergeCells(cell, endRowNumber - startRowNumber + 1, endColNumber - startColNumber + 1);
        }

        /// <summary>
        /// Does nothing unless the cell at that position belongs to a merged cell.
        /// </summary>
        public void SplitMergedCell(int rowNumber, int colNumber){
            TableCell cell = this[rowNumber, colNumber];
            if (cell != null && cell.MergedCell != null){
                // The merged area is read before Split so the whole area it covered is repainted
                // afterwards.
                Rectangle rect = cell.MergedCell.Rect;
                if (Frame != null){
                    Graphics g = Graphics.FromImage(Frame);
                    cell.MergedCell.Split(g, Handle);
                    g.Dispose();
                    InvalidateFrame(rect);
                }else
                    cell.MergedCell.Split(null, IntPtr.Zero);
            }
        }

        /// <summary>
        /// Unlike RemoveAllRows, this also empties the column head.
        /// </summary>
        public void Clear(){
            foreach (TableRow row in Rows){
                if (row != null)
                    row.Dispose();
            }
            Rows.Clear();
            ColumnHead.Clear();
            Frame = null;
            modifiedNumber++;
            HScroller.Pos = 0;
            VScroller.Pos = 0;
        }

        /// <summary>
        /// Returns null, and the setter ignores the value, for any position outside the rows and
        /// current columns.
        /// </summary>
        public TableCell this[int row, int column]{
            get{
                if (row >= 0 && row < Rows.Count && column >= 0 && column < ColumnHead.Count)
                    return Rows[row][column];
                else
                    return null;
            }
            set{
                if (row >= 0 && row < Rows.Count && column >= 0 && column < ColumnHead.Count)
                    Rows[row][column] = value;
            }
        }
        
        public TableRow this[int row]{
            get{
                // Only the upper bound is checked here.
                if (row < Rows.Count)
                    return Rows[row];
                else
                    return null;
            }
            set{
                if (row < Rows.Count)
                    Rows[row] = value;
            }
        }

        public int TableContentWidth{
            get { return ColumnHead.Width; }
        }

        /// <summary>
        /// Head height plus all row heights: a 36 px head and three 30 px rows give 126.
        /// </summary>
        public int TableContentHeight{
            get {
                int totalHeight = ColumnHeadHeight;
                foreach (TableRow r in Rows){
                    totalHeight += r.Height;
                }
                return totalHeight;
            }
        }

        public int TotalWidth{
            get { return TableContentWidth + PaddingLeft; }
        }

        /// <summary>
        /// Adds PaddingTop and one more pixel to the content height.
        /// </summary>
        public int TotalHeight{
            get { return TableContentHeight + PaddingTop + 1; }
        }

        int ScrollWindowTop{
            // With PaddingTop 2 and a pinned 36 px head this is 39, the client Y where the
            // scrolled body starts; otherwise it is just PaddingTop.
            get { return ColumnHeadAlwaysVisible ? PaddingTop + ColumnHeadHeight + 1 : PaddingTop; }
        }

        int ScrollWindowLeft{
            get { return PaddingLeft; }
        }

        public int RowCount{
            get{ return Rows.Count; }
        }

        /// <summary>
        /// With a pinned head the head height is left out of the vertical content extent, since
        /// that strip does not scroll, and the vertical bar is placed at the right edge starting
        /// below the head. Both scrollers get the client extent left after the window offsets.
        /// </summary>
        private void ReSetScrollInfo(int tableWidth, int tableHeight)
        {
            if (ColumnHeadAlwaysVisible)
            {
                VScroller.Location = new Point(this.Width - 2, ScrollWindowTop);
                VScroller.SetScrollInfo(Height - ScrollWindowTop, 0, tableHeight + 1 - ColumnHeadHeight);
            }
            else
            {
                VScroller.Location = Point.Empty;
                VScroller.SetScrollInfo(Height - ScrollWindowTop, 0, tableHeight + 1);                
            }
            HScroller.SetScrollInfo(Width - ScrollWindowLeft, 0, tableWidth);
        }

        /// <summary>
        /// Releases the frame, the column head, every row and the fonts the control owns. Fonts in
        /// the theme's StaticFontList, and fonts in design mode, are left alone. Exceptions are
        /// swallowed so base.Dispose always runs.
        /// </summary>
        protected override void Dispose(bool disposing){
            try{
                if (disposing){
                    if (frame != null){
                        frame.Dispose();
                        frame = null;
                    }

                    if (ColumnHead != null){
                        ColumnHead.Dispose();
                        ColumnHead = null;
                    }

                    if (rows != null){
                        foreach (TableRow row in rows)
                            if (row != null)
                                row.Dispose();
                        rows.Clear();
                        rows = null;
                    }

                    if (!IsDesignMode && headFont != null && !ThemesManager.Theme.StaticFontList.Contains(HeadFont)){
                        headFont.Dispose();
                        headFont = null;
                    }

                    if (!IsDesignMode && rowFont != null && !ThemesManager.Theme.StaticFontList.Contains(rowFont)){
                        rowFont.Dispose();
                        rowFont = null;
                    }
                }
            }catch (Exception){                
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Screen point where the current pan began or last produced a scroll; pan distances are
        /// measured from it.
        /// </summary>
        private POINTS _PanStartPt;

        /// <summary>
        /// Frame is set to null so the first paint builds it.
        /// </summary>
        public ucBriefTable()
            : base()
        {
            this.SuspendLayout();

            Frame = null;
         
            BackColor = ThemesManager.Theme.TableBackClr;
            ForeColor = ThemesManager.Theme.TableForeClr;
            // BorderColor overwrites the head border colour, so the head colour is set after it.
            BorderColor = ThemesManager.Theme.TableBorderClr;
            HeadBorderClr = ThemesManager.Theme.TableHeadBorderClr;

            // Each scroller gets the window handle, the current size and a callback that repaints
            // when its position changes.
            HScroller = new AnimationScroller(false, Handle, this.Width, 0, this.Width, OnHScrolling);
            VScroller = new AnimationScroller(true, Handle, this.Height, 0, this.Height, OnVScrolling);
        }

        /// <summary>
        /// Inverse of ClientPointToFrame without the pinned-header case: frame (120, 300) with
        /// HScroller.Pos 20, VScroller.Pos 150, PaddingLeft 0 and PaddingTop 2 maps to client (100,
        /// 152).
        /// </summary>
        public Point FramePointToClient(Point framePt){
            int x = framePt.X - HScroller.Pos + PaddingLeft;
            int y = framePt.Y - VScroller.Pos + PaddingTop;
            return new Point(x, y);
        }
        /// <summary>
        /// Frame coordinates are client coordinates shifted by scroll position and padding. For
        /// example, client (10, 50) with HScroller.Pos 0, VScroller.Pos 100, PaddingLeft 0 and
        /// PaddingTop 2 maps to frame (10, 148). A point on a pinned header is not shifted by the
        /// vertical position.
        /// </summary>
        public Point ClientPointToFrame(Point clientPt){
            int x = clientPt.X + HScroller.Pos - PaddingLeft;
            int y = clientPt.Y + ((ColumnHeadAlwaysVisible && clientPt.Y < ScrollWindowTop) ? 0 : VScroller.Pos) - PaddingTop;
            return new Point(x, y);
        }

        /// <summary>
        /// Only the location is converted; the size is kept.
        /// </summary>
        public Rectangle ClientRectToFrame(Rectangle clientRect){
            Point framePt = ClientPointToFrame(clientRect.Location);
            return new Rectangle(framePt.X, framePt.Y, clientRect.Width, clientRect.Height);
        }

        public Rectangle FrameRectToClient(Rectangle frameRect){
            Point clientPt = FramePointToClient(frameRect.Location);
            return new Rectangle(clientPt.X, clientPt.Y, frameRect.Width, frameRect.Height);
        }

        public void InvalidateFrame(Rectangle rcFrame){
            if (Frame != null)
            {
                // Paints the changed area straight to the screen from Frame instead of queueing a
                // paint. It is clipped to the area below a pinned header, so cell updates cannot
                // overwrite the fixed header strip. For example, with PaddingTop 2 and a pinned 36
                // px header, only client rows from 38 down are touched. A change in the pinned
                // header itself is painted in that strip, which does not scroll.
                Rectangle rcClient = FrameRectToClient(rcFrame);
                int curBottom = PaddingTop + (ColumnHeadAlwaysVisible ? ColumnHeadHeight : 0);
                Rectangle visibleClientSize = new Rectangle(PaddingLeft, curBottom, this.Width - PaddingLeft, this.Height - curBottom);
                if (ColumnHeadAlwaysVisible && rcFrame.Y < ColumnHeadHeight)
                {
                    // FrameRectToClient subtracted the vertical position, which the pinned head
                    // ignores; adding it back puts a head cell at Y 0 with Pos 100 and PaddingTop
                    // 2 at client 2 instead of -98.
                    rcClient.Offset(0, VScroller.Pos);
                    visibleClientSize = new Rectangle(PaddingLeft, PaddingTop, this.Width - PaddingLeft, ColumnHeadHeight);
                }
                if (visibleClientSize.IntersectsWith(rcClient))
                {
                    rcClient.Intersect(visibleClientSize);
                    if (!rcClient.IsEmpty)
                    {
                        // The clipped client area is mapped back to find the matching source area
                        // in Frame.
                        Rectangle rcFrameRect = ClientRectToFrame(rcClient);

                        Graphics g2 = this.CreateGraphics();
                        g2.DrawImage(Frame, rcClient, rcFrameRect, GraphicsUnit.Pixel);
                        g2.Dispose();
                    }
                }
            }
        }

        #region Event
        /// <summary>
        /// Overridden with an empty body, so a resize does no work here; scroll ranges change only
        /// when the frame is rebuilt or rows or columns are added.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
        }

        /// <summary>
        /// Mouse button messages fall through to the base handling, which raises OnMouseDown and
        /// OnMouseUp. Gestures are either forwarded to the parent or handled by OnGesture, and a
        /// handled message returns zero without reaching the base.
        /// </summary>
        protected override IntPtr DefWndProc(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
        {
            bool handled = false;
            switch (msg)
            {
                case XmasCE.OS.WM.LBUTTONUP:
                    handled = false;
                    break;
                case XmasCE.OS.WM.LBUTTONDOWN:
                case XmasCE.OS.WM.LBUTTONDBLCLK:
                    handled = false;
                    break;
                case XmasCE.OS.WM.GESTURE:
                    if (IsForwardingClickToParent && this.Parent != null)
                    {
                        Native.SendMessage(Parent.Handle, msg, wParam, lParam);
                        handled = true;
                    } 
                    else
                    {
                        handled = OnGesture(lParam);
                    }
                    break;
            }
            if (handled) return IntPtr.Zero; else return base.DefWndProc(hWnd, msg, wParam, lParam);
        }

        /// <summary>
        /// Composes the whole client area in an off-screen bitmap and copies it in one step.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Bitmap doubleBufferBmp = new Bitmap(Width, Height);
            Graphics g = Graphics.FromImage(doubleBufferBmp);

            g.Clear(BackColor);

            // Rebuilds Frame first when it is missing or out of date, since ScrollFrame reads from
            // it.
            OnDrawFrameBuffer();
                        
            ScrollFrame(g, HScroller.Pos, VScroller.Pos);            
            e.Graphics.DrawImage(doubleBufferBmp, 0, 0);            
            doubleBufferBmp.Dispose();
            g.Dispose();
        }

        /// <summary>
        /// Does nothing, so the background is cleared only inside the off-screen buffer in OnPaint.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// With a pinned head the strip from frame Y 0 is drawn at PaddingTop, shifted only
        /// horizontally, and the body is taken from frame Y ColumnHeadHeight + 1 + vPos and drawn
        /// at ScrollWindowTop; a 36 px head with vPos 100 reads the body from Y 137 onto client Y
        /// 39. Otherwise a single copy starts at frame (hPos, vPos).
        /// </summary>
        void ScrollFrame(Graphics g, int hPos, int vPos)
        {
            if (ColumnHeadAlwaysVisible)
            {
                g.DrawImage(Frame, ScrollWindowLeft, PaddingTop,
    new Rectangle(hPos, 0, Width, ColumnHeadHeight + 1), GraphicsUnit.Pixel);
                g.DrawImage(Frame, ScrollWindowLeft, ScrollWindowTop, 
                    new Rectangle(hPos, ColumnHeadHeight + 1 + vPos, Width, Height - ColumnHeadHeight), GraphicsUnit.Pixel);
            }
            else
            {
                g.DrawImage(Frame, ScrollWindowLeft, ScrollWindowTop,
                    new Rectangle(hPos, vPos, Width, Height), GraphicsUnit.Pixel);
            }
        }
        
        /// <summary>
        /// Redraws the head and every row into a fresh bitmap that is one pixel wider than the
        /// content and twice the content height plus one, but never shorter than the control. For
        /// example, 126 px of content in a 300 px control gives a 300 px frame, and 200 px of
        /// content gives 401.
        /// </summary>
        void OnDrawFrameBuffer(){
            if (Frame == null || modifiedNumber > 0)
            {
                modifiedNumber = 0;
                int columnWidth = TableContentWidth;
                int newTableContentHeight = TableContentHeight;

                Frame = new Bitmap(columnWidth + 1, newTableContentHeight * 2 + 1 < this.Height ? this.Height : newTableContentHeight * 2 + 1);
                Graphics g = Graphics.FromImage(Frame);

                g.Clear(BackColor);

                ColumnHead.OnDraw(g, Handle);

                foreach (TableRow row in Rows)
                    row.OnDraw(g, Handle);
                // The scroll ranges are reset to the rebuilt size.
                ReSetScrollInfo(columnWidth, newTableContentHeight);
                
                g.Dispose();
            }
        }

        /// <summary>
        /// Returns whether the gesture was consumed; pan and scroll gestures count as consumed only
        /// while the table can scroll vertically.
        /// </summary>
        bool OnGesture(IntPtr lParam)
        {
            bool handled = true;
            GESTUREINFO gi;
            gi = new GESTUREINFO();
            // cbSize must be set before GetGestureInfo fills the structure.
            gi.cbSize = Marshal.SizeOf(gi);
            Native.GetGestureInfo(lParam, ref gi);

            switch (gi.dwID)
            {
                case XmasCE.OS.GestureID.BEGIN:
                    break;
                case XmasCE.OS.GestureID.END:
                    break;
                case XmasCE.OS.GestureID.PAN:
                    if ((gi.dwFlags & GF.BEGIN) != 0)
                    {
                        // A new pan starts measuring from its first touch point.
                        this._PanStartPt = gi.ptsLocation;
                    }
                    else if ((gi.dwFlags) == 0)
                    {
                        // Distances are the start point minus the current point, so moving a
                        // finger from Y 400 to Y 370 passes 30.
                        int vScrollDistance = _PanStartPt.Y - gi.ptsLocation.Y;
                        int hScrollDistance = _PanStartPt.X - gi.ptsLocation.X;

                        // Because of the short-circuit ||, the horizontal scroller is tried only
                        // when the vertical one reports no scroll. The start point moves only
                        // after a scroll, so small moves add up until one takes effect.
                        if (VScroller.Scroll(vScrollDistance) || HScroller.Scroll(hScrollDistance))
                        {
                            _PanStartPt = gi.ptsLocation;
                        }
                    }
                    else if ((gi.dwFlags & GF.INERTIA) != 0 && ((gi.dwFlags & GF.END) == 0))
                    {
                        // Inertia after the finger lifts scrolls only vertically.
                        VScroller.Scroll(_PanStartPt.Y - gi.ptsLocation.Y);
                    }
                    handled = VScroller.Scrollable ? true : false;
                    break;
                case XmasCE.OS.GestureID.ZOOM:
                    break;
                case XmasCE.OS.GestureID.SCROLL:
                    // Direction and velocity are both packed in ullArguments. Up and down start an
                    // animated vertical line scroll, left and right a horizontal one.
                    GID_SCROLL_DIR scrollDir = Native.GetGIDScrollDirection(gi.ullArguments);
                    int speed = Native.GetGIDScrollVelocity(gi.ullArguments);
                    if (scrollDir == GID_SCROLL_DIR.UP || scrollDir == GID_SCROLL_DIR.DOWN)
                        VScroller.Start((scrollDir == GID_SCROLL_DIR.UP) ? SBCommand.LINEUP : SBCommand.LINEDOWN, speed);
                    else if (scrollDir == GID_SCROLL_DIR.LEFT || scrollDir == GID_SCROLL_DIR.RIGHT)
                        HScroller.Start((scrollDir == GID_SCROLL_DIR.LEFT) ? SBCommand.LINELEFT : SBCommand.LINERIGHT, speed);
                    handled = VScroller.Scrollable ? true : false;
                    break;
                case XmasCE.OS.GestureID.ROTATE:
                    break;
                case XmasCE.OS.GestureID.TAP:
                    // The gesture location is in screen coordinates and is converted to client
                    // coordinates for OnTap.
                    Point point = PointToClient(new Point((int)gi.ptsLocation.X, (int)gi.ptsLocation.Y));
                    OnTap(new GestureEventArgs(point.X, point.Y));
                    break;
                case XmasCE.OS.GestureID.TWOFINGERTAP:
                    break;
                case XmasCE.OS.GestureID.PRESSANDTAP:
                    break;
                default:
                    handled = false;
                    break;
            }
            return handled;
        }

        #endregion
        
        #region Scroll

        /// <summary>
        /// Ignored while the content fits horizontally; SetVScrollPos does the same vertically.
        /// </summary>
        public void SetHScrollPos(int hPos){
            if (HScroller.Scrollable){
                HScroller.Pos = hPos;
            }          
        }        

        public void SetVScrollPos(int vPos){
            if (VScroller.Scrollable){
                VScroller.Pos = vPos;
            }
        }

        /// <summary>
        /// Callback from HScroller. It draws the frame at the new horizontal position and the
        /// current vertical one, adds the scroll bar and copies the result straight to the screen.
        /// It returns false, drawing nothing, when there is nothing to scroll.
        /// </summary>
        private bool OnHScrolling(AnimationScroller scroller, int newPos)
        {
            if (scroller.Scrollable)
            {
                Graphics bg = this.CreateGraphics();
                Bitmap doubleBufferBmp = new Bitmap(Width, Height);
                Graphics g = Graphics.FromImage(doubleBufferBmp);

                g.Clear(BackColor);

                ScrollFrame(g, newPos, VScroller.Pos);
                scroller.ShowScrollBar(g, true, newPos);

                bg.DrawImage(doubleBufferBmp, 0, 0);

                g.Dispose();
                doubleBufferBmp.Dispose();
                bg.Dispose();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Vertical counterpart of OnHScrolling, which uses the new vertical position and the
        /// current horizontal one.
        /// </summary>
        private bool OnVScrolling(AnimationScroller scroller, int newPos)
        {
            if (scroller.Scrollable)
            {
                Graphics bg = this.CreateGraphics();
                Bitmap doubleBufferBmp = new Bitmap(Width, Height);
                Graphics g = Graphics.FromImage(doubleBufferBmp);

                g.Clear(BackColor);

                ScrollFrame(g, HScroller.Pos, newPos);
                scroller.ShowScrollBar(g, true, newPos);

                bg.DrawImage(doubleBufferBmp, 0, 0);

                g.Dispose();
                doubleBufferBmp.Dispose();
                bg.Dispose();

                return true;
            }
            return false;
        }
        
        #endregion 
        
        protected override void OnTap(GestureEventArgs e){
            // The cell is found from the current cursor position, converted from screen to
            // client coordinates.
            Point mousePosition = PointToClient(MousePosition);
            Point framePt = ClientPointToFrame(mousePosition);
            TableCell cell = GetCellFromFramePoint(framePt.X, framePt.Y);
            if (cell != null){
                cell.CellTappedEventFromTable(e);
                // OnMouseUp here works on the cell recorded at mouse-down, so this synthetic event
                // redraws that cell rather than using its coordinates.
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, cell.X, cell.Y, 0));
            }
            base.OnTap(e);
        }

        /// <summary>
        /// Cell under the pointer at the last mouse-down; OnMouseUp sends its release to this cell
        /// even if the pointer has moved.
        /// </summary>
        TableCell CurrentActiveCell = null;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Point framePt = ClientPointToFrame(new Point(e.X, e.Y));
            CurrentActiveCell = GetCellFromFramePoint(framePt.X, framePt.Y);
            // Only cells with a click handler react, redraw themselves into Frame and repaint
            // their area.
            if (CurrentActiveCell != null && CurrentActiveCell.IsOnTableCellClickNotNull)
            {
                CurrentActiveCell.CellOnMouseDown(e);
                Graphics g = Graphics.FromImage(Frame);
                Rectangle rect = CurrentActiveCell.OnDraw(g, Handle);
                InvalidateFrame(rect);
                g.Dispose();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e){
            // Releases and redraws the cell recorded at mouse-down, not the cell under the release
            // point.
            if (CurrentActiveCell != null && CurrentActiveCell.IsOnTableCellClickNotNull){
                CurrentActiveCell.CellOnMouseUp(e);
                Graphics g = Graphics.FromImage(Frame);
                Rectangle rect = CurrentActiveCell.OnDraw(g, Handle);
                InvalidateFrame(rect);
                g.Dispose();
            }
            
            base.OnMouseUp(e);
        }
    }
}
