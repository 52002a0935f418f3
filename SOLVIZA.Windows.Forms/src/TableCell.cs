/*
 * Models one cell of a table and draws it into a caller's Graphics. A cell takes its row number, Y
 * and Height from an attached row, and its column number, X and Width from a column head cell;
 * without those it falls back to the base values. OnDraw works out an outer rectangle that
 * overlaps neighbouring borders, then paints background, border, image and text. If a merged cell
 * is attached, drawing and SetText go through it. Click handlers are held in a private delegate,
 * and the table calls the internal Cell* methods to raise the event and toggle the pressed
 * highlight.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using XmasCE.OS;
using SOLVIZA.Resources;


namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// 表示一个table控件的单元格
    /// </summary>
    public class TableCell : BaseTableCell
    {
        #region 常量静态常量颜色值

        /// <summary>
        /// Static readonly theme colors are copied once, when the type is initialized, so later
        /// theme switches do not reach these fields.
        /// </summary>
        private static readonly Color defaultBorderClr = ThemesManager.Theme.TableCellDefaultBorderClr;

        /// <summary>
        /// Shared sentinel built with no row or column head, so its row and column numbers passed
        /// to the base are -1; IsNullOrEmpty tests against this instance.
        /// </summary>
        public static readonly TableCell Empty = new TableCell(null, null, string.Empty);

        #endregion

        #region 逻辑属性值

        /// <summary>
        /// DefaultBackColor is the text background fallback when BackColor is Empty; the Active*
        /// colors replace the normal ones while the cell is pressed.
        /// </summary>
        public static readonly Color DefaultForeColor = ThemesManager.Theme.TableCellDafaultForeClr;
        public static readonly Color DefaultBackColor = ThemesManager.Theme.TableCellDafaultBackClr;
        public static readonly Color ActiveBackColor = ThemesManager.Theme.TableCellActivedBackClr;
        public static readonly Color ActiveForeColor = ThemesManager.Theme.TableCellActivedForeClr;

        public BaseTableRow Row
        {
            get
            {
                return _Row;
            }

            private set
            {
                _Row = value;
            }
        }

        Font _font = null;
        /// <summary>
        /// The setter makes a new Font from the name, size and style of value, so the cell holds an
        /// instance it can dispose itself. The old font is disposed only after its replacement
        /// exists. value must not be null, because its Name is read.
        /// </summary>
        public Font Font
        {
            get
            {
                return _font;
            }

            set
            {
                Font temp = _font;

                _font = new Font(value.Name, value.Size, value.Style);

                if (temp != null)
                {
                    temp.Dispose();
                }
            }
        }

        /// <summary>
        /// RowNumber, Y and Height follow Row, and ColumnNumber, X and Width follow ColumnCell; the
        /// base values apply only when that link is null. A cell from the third constructor
        /// therefore keeps its own X and Width but takes Y and Height from its row.
        /// </summary>
        public override int RowNumber
        {
            get
            {
                return Row == null ? base.RowNumber : Row.Number;
            }
        }

        public override int ColumnNumber
        {
            get
            {
                if (ColumnCell == null)
                    return base.ColumnNumber;
                else
                    return ColumnCell.ColumnNumber;
            }
        }

        public BaseTableCell ColumnCell
        {
            get
            {
                return _ColumnCell;
            }

            private set
            {
                _ColumnCell = value;
            }
        }

        public override int X
        {
            get
            {
                return ColumnCell == null ? base.X : ColumnCell.X;
            }
        }

        public override int Y
        {
            get
            {
                return Row == null ? base.Y : Row.Y;
            }
        }

        public override int Height
        {
            get
            {
                return Row == null ? base.Height : Row.Height;
            }
        }

        public override int Width
        {
            get
            {
                return ColumnCell == null ? base.Width : ColumnCell.Width;
            }
        }

        /// <summary>
        /// Set by CellOnMouseDown and cleared by CellOnMouseUp; OnDraw swaps in the Active colors
        /// while it is true.
        /// </summary>
        internal bool Active
        {
            get
            {
                return active;
            }

            private set
            {
                active = value;
            }
        }

        /// <summary>
        /// When set, OnDraw and SetText hand the work to this merged cell instead of painting the
        /// cell alone.
        /// </summary>
        public MergedTableCell MergedCell
        {
            get
            {
                return _MergedCell;
            }

            set
            {
                _MergedCell = value;
            }
        }

        #endregion

        #region 构造函数/析构函数

        /// <summary>
        /// The finalizer passes false, so only base cleanup runs; the row and column links and the
        /// owned font are released only by an explicit Dispose.
        /// </summary>
        ~TableCell()
        {
            Dispose(false);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Row = null;
                ColumnCell = null;

                // The Font getter returns _font, so this check keeps the field from being disposed
                // when it is null.
                if (Font != null)
                {
                    _font.Dispose();
                    _font = null;
                }
            }

            base.Dispose(disposing);
        }

        private BaseTableRow _Row = null;
        private BaseTableCell _ColumnCell = null;


        private bool active = false;
        private MergedTableCell _MergedCell = null;


        /// <summary>
        /// The base gets -1 as the row or column number when row or columnHeadCell is null.
        /// Position and size are passed as zero because the overridden getters read them from the
        /// row and the column head.
        /// </summary>
        public TableCell(BaseTableRow row, BaseTableCell columnHeadCell, string text, Font font,
            Alignment aligment, Color borderClr, int borderWidth)
            : base(text, row != null ? row.Number : -1, columnHeadCell != null ? columnHeadCell.ColumnNumber : -1,
            0, 0, 0, 0, font, aligment, borderClr, borderWidth)
        {
            Row = row;
            ColumnCell = columnHeadCell;
            Font = font;
        }

        public TableCell(BaseTableRow row, BaseTableCell columnHeadCell, string text, Font font,
            Alignment aligment, Color borderClr, int borderWidth, Color textColor, Color backColor)
            : base(text, row != null ? row.Number : -1, columnHeadCell != null ? columnHeadCell.ColumnNumber : -1,
            0, 0, 0, 0, font, aligment, borderClr, borderWidth, textColor, backColor)
        {
            Row = row;
            ColumnCell = columnHeadCell;
            Font = font;
        }

        /// <summary>
        /// row must not be null, because row.Number is read before the body runs. ColumnCell is
        /// left null, so X, Width and ColumnNumber come from the values passed here.
        /// </summary>
        public TableCell(BaseTableRow row,
                    int colNum, int x, int y, int width, int height,
                    string text, Font font, Alignment aligment, Color borderClr, int borderWidth,
                    Color textColor, Color backColor)
            : base(text, row.Number, colNum, x, y, width, height, font, aligment, borderClr, borderWidth, textColor, backColor)
        {
            Row = row;
            ColumnCell = null;
            Font = font;
        }

        /// <summary>
        /// The base receives a new default font, centered alignment and a 1-pixel light gray
        /// border; the Font setter then copies base.Font into the cell's own field.
        /// </summary>
        public TableCell(BaseTableRow row, BaseTableCell columnHeadCell, string text)
            : base(text, row != null ? row.Number : -1, columnHeadCell != null ? columnHeadCell.ColumnNumber : -1,
             0, 0, 0, 0, new Font("Lucida Sans Unicode", 12F), Alignment.MiddleCenter, Color.LightGray, 1)
        {
            Row = row;
            ColumnCell = columnHeadCell;
            Font = base.Font;
        }
        #endregion

        #region 静态方法

        /// <summary>
        /// 值表明单元格 cell是否为null或者为空单元格
        /// </summary>
        /// <param name="cell">单元格</param>
        /// <returns>表明单元格是否为空单元格</returns>
        public static bool IsNullOrEmpty(TableCell cell)
        {
            // Only null or the Empty sentinel count as empty; any other cell, even one with empty
            // text, returns false.
            if (cell == null || cell == Empty)
                return true;

            return false;
        }
        #endregion

        #region 成员方法

        internal override Rectangle OnDraw(Graphics g, IntPtr handle, int x0, int y0)
        {
            // x0 and y0 offset the cell's table position into the target surface.
            int x1 = X + x0;
            int y1 = Y + y0;
            int width = Width;
            int height = Height;

            // Except in column 0, and in the first row or at y1 0, the rectangle grows left or up
            // by BorderWidth so it overlaps the neighbour's border and the shared edge is drawn
            // once. Example: X 100, x0 0, Width 50, BorderWidth 1 in column 2 give x1 99 and width
            // 51.
            if (ColumnNumber != 0)
            {
                x1 -= BorderWidth;
                width += BorderWidth;
            }

            if (!Row.IsFristRow && y1 > 0)
            {
                y1 -= BorderWidth;
                height += BorderWidth;
            }

            Rectangle r = new Rectangle(x1, y1, width, height);

            // With no Graphics or no window handle, nothing is drawn and only the computed bounds
            // are returned.
            if (g == null || handle == IntPtr.Zero)
                return r;

            // Only the cell at the merged block's start row and start column draws the merged cell
            // and returns its rectangle. The other covered cells return their own rectangle
            // without painting.
            if (MergedCell != null)
            {
                if (MergedCell.StartRowNumber == RowNumber && MergedCell.StartColumnNumber == ColumnNumber)
                    return MergedCell.OnDraw(g, handle, x0, y0);
                else
                    return r;
            }

            // Background, then border, then image and text are drawn in that order, so each layer
            // sits on top of the one before.
            SolidBrush backClr = new SolidBrush(Active ? ActiveBackColor : BackColor);
            g.FillRectangle(backClr, r);
            backClr.Dispose();

            if (BorderWidth > 0)
            {
                // An Empty BorderColor falls back to the theme default border color.
                Pen borderPen = new Pen(BorderColor == Color.Empty
                    ? defaultBorderClr : BorderColor, BorderWidth);

                GraphicsHelper.DrawRectangle(g, borderPen, r);

                borderPen.Dispose();
            }

            if (Image != null)
            {
                if (!string.IsNullOrEmpty(Text))
                {
                    // Image and text go on opposite sides. MiddleLeft text puts the image at
                    // MiddleRight, and MiddleRight text puts it at MiddleLeft. Any other alignment
                    // puts the image at the top right and forces the text to the middle center.
                    switch (Alignment)
                    {
                        case Alignment.MiddleLeft:
                            GraphicsHelper.DrawImageWithDefaultColorKey(g, Image, r, Alignment.MiddleRight); //二次绘制
                            GraphicsHelper.DrawString(g, Text, Font, Active ? ActiveForeColor : ForeColor,
                                BackColor == Color.Empty ? DefaultBackColor : BackColor,
                                r, Alignment, true); //绘制文字
                            return r;
                        case Alignment.MiddleRight:
                            GraphicsHelper.DrawImageWithDefaultColorKey(g, Image, r, Alignment.MiddleLeft); //二次绘制
                            GraphicsHelper.DrawString(g, Text, Font, Active ? ActiveForeColor : ForeColor,
                                BackColor == Color.Empty ? DefaultBackColor : BackColor,
                                r, Alignment, true); //绘制文字
                            return r;
                        default:
                            GraphicsHelper.DrawImageWithDefaultColorKey(g, Image, r, Alignment.TopRight); //二次绘制
                            GraphicsHelper.DrawString(g, Text, Font, Active ? ActiveForeColor : ForeColor,
                                BackColor == Color.Empty ? DefaultBackColor : BackColor,
                                r, Alignment.MiddleCenter, true); //绘制文字
                            break;
                    }
                }
                else
                    GraphicsHelper.DrawImageWithDefaultColorKey(g, Image, r, Alignment.MiddleCenter);
            }
            else
            {
                // With no image, only the text is drawn, at the cell's own alignment.
                if (!string.IsNullOrEmpty(Text))
                {
                    Size txtSiz = Native.MeasureString(handle, Text, r, Font);
                    GraphicsHelper.DrawString(g, Text, Font, Active ? ActiveForeColor : ForeColor,
                        BackColor == Color.Empty ? DefaultBackColor : BackColor,
                        r, Alignment, false);
                }
            }

            return r;
        }

        /// <summary>
        /// A null text or font, or an Empty color, keeps the current value, so a caller can change
        /// one attribute alone. A merged cell takes the whole call. The result is the rectangle
        /// returned by the redraw.
        /// </summary>
        public override Rectangle SetText(Graphics g, IntPtr handle, string text, Font font, Color textColor, Color backColor)
        {
            if (MergedCell != null)
                return MergedCell.SetText(g, handle, text, font, textColor, backColor);

            if (text != null)
                Text = text;

            if (font != null)
            {
                Font = font;
            }

            if (!textColor.IsEmpty)
                ForeColor = textColor;

            if (!backColor.IsEmpty)
                BackColor = backColor;

            return OnDraw(g, handle);
        }


        #endregion

        #region Tap-Event

        /// <summary>
        /// 绑定表格控件被点击事件
        /// </summary>
        EventHandler em = null;
        /// <summary>
        /// The custom accessors keep handlers in em, which the Cell* methods and
        /// IsOnTableCellClickNotNull read directly.
        /// </summary>
        public event EventHandler OnTableCellClick
        {
            add { em += value; }
            remove { em -= value; }
        }

        /// <summary>
        /// Called by the table on a tap. Handlers run only when at least one is attached and
        /// ScreenLocker is not locked.
        /// </summary>
        internal void CellTappedEventFromTable(EventArgs e)
        {
            if (em != null && !ScreenLocker.Entity.Locked)
            {
                em(this, e);
            }
        }

        /// <summary>
        /// The pressed highlight is shown only when a click handler exists and the screen is
        /// unlocked, so cells that ignore taps never change color; mouse up always clears it.
        /// </summary>
        internal void CellOnMouseDown(MouseEventArgs e)
        {
            if (em != null && !ScreenLocker.Entity.Locked)
            {
                Active = true;
            }
        }

        internal void CellOnMouseUp(MouseEventArgs e)
        {
            Active = false;
        }

        /// <summary>
        /// Lets the table ask whether this cell reacts to taps.
        /// </summary>
        public bool IsOnTableCellClickNotNull
        {
            get
            {
                return !(em == null);
            }
        }
        #endregion
    }
}
