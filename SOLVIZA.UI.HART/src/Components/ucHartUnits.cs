/*
 * Draws a grid of unit buttons in one control and lets a touch or click pick one of them. Items
 * fill the grid row by row, Columns cells to a row, and any items past Rows times Columns are
 * never shown. Mouse-down finds the cell under the pointer and stores its index and rectangle.
 * Mouse-move redraws that cell when the pointer crosses its edge, mouse-up draws it released, and
 * a click inside the same cell stores the item as SelectedPressureUnit. OnPaint and the pointer
 * handlers all draw through DrawButton, which picks colours or images from the item's state and
 * from the current selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Windows;
using SOLVIZA.Windows.Drawing;
using XmasCE.Application.Core;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.HART.Components
{
    public class ucHartUnits : ucBaseControl
    {

        #region variables
        /// <summary>
        /// Theme colours are read only once: the instance fields when the control is built and the
        /// static ones when the type is first used, so a later theme change does not affect them.
        /// </summary>
        private Color focusedBackColor = ThemesManager.Theme.FocusedBackClr;
        private Color focusedBorderColor = ThemesManager.Theme.FocusedBorderClr;
        private Color focusedForeColor = ThemesManager.Theme.FocusedTextClr;
        private static Color BtnActiveBackColor = ThemesManager.Theme.ButtonActivedBackClr;
        private static Color BtnActiveBorderColor = ThemesManager.Theme.ButtonActivedBorderClr;
        private static Color BtnBackColor = ThemesManager.Theme.ButtonBackClr;
        private static Color TextColor = ThemesManager.Theme.InfoTextClr;
        private static Color BtnBorderColor = ThemesManager.Theme.ButtonBorderClr;
        private static Color ActivedTextColor = ThemesManager.Theme.ActivedTextClr;

        /// <summary>
        /// Index of the cell last pressed, computed from the pointer position, so it can point past
        /// the end of Items; every reader checks it against Items.Count first.
        /// </summary>
        private int _SelectedIndex = 0;
        /// <summary>
        /// Current choice; DrawButton compares each item's Id with this, so it has to be set before
        /// the control is painted.
        /// </summary>
        Unit _SelectedUnit = null;
        private List<Unit> items = new List<Unit>();
        /// <summary>
        /// Columns and Rows split Width and Height into equal cells and must be positive, since
        /// both divide the control's size.
        /// </summary>
        private int _Columns = 3;
        private int _rows = 10;
        private Image image = null;
        private Image activeImage = null;
        /// <summary>
        /// Rectangle of the pressed enabled cell, or Rectangle.Empty when no such cell is held;
        /// OnMouseMove and OnClick act only while it is set.
        /// </summary>
        private Rectangle activedButtonRectangle = Rectangle.Empty;
        /// <summary>
        /// Last pointer position, updated on every move, so OnMouseMove can tell when the pointer
        /// has just crossed the pressed cell's edge.
        /// </summary>
        private int lastCursorCoordinateX = 0;
        private int lastCursorCoordinateY = 0;
        private System.ComponentModel.IContainer components = null;

        public ucHartUnits()
        {
            this.BackColor = ThemesManager.Theme.BackColor;   
            this.Font = new System.Drawing.Font("Lucida Sans Unicode", 12F);
        }
        #endregion

        #region properties
        public Unit SelectedPressureUnit
        {
            get
            {
                return _SelectedUnit;
            }
            set
            {
                _SelectedUnit = value;
            }
        }

        /// <summary>
        /// The designer sees the list as content, but ShouldSerializeItems returning false keeps it
        /// from writing the items into designer code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public List<Unit> Items
        {
            get
            {
                return items;
            }
            set
            {
                items = value;
            }
        }

        private bool ShouldSerializeItems()
        {
            return false;
        }

        /// <summary>
        /// Changing Columns or Rows does not repaint; the new grid shows on the next paint.
        /// </summary>
        public int Columns
        {
            get
            {
                return _Columns;
            }
            set
            {
                _Columns = value;
            }
        }

        public int Rows
        {
            get
            {
                return _rows;
            }
            set
            {
                _rows = value;
            }
        }

        /// <summary>
        /// Image is drawn stretched over each normal enabled cell in place of the button colours,
        /// and setting it repaints at once.
        /// </summary>
        public Image Image
        {
            get
            {
                return image;
            }
            set
            {
                image = value;
                Refresh();
            }
        }

        private bool ShouldSerializeImage()
        {
            return !(Image == null);
        }

        /// <summary>
        /// ActiveImage replaces the colours of pressed and selected cells, and setting it does not
        /// repaint, so it shows on the next paint.
        /// </summary>
        public Image ActiveImage
        {
            get
            {
                return activeImage;
            }
            set
            {
                activeImage = value;
            }
        }

        private bool ShouldSerializeActiveImage()
        {
            return !(ActiveImage == null);
        }

        #endregion

        #region event handlers
        /// <summary>
        /// Works out which cell is under the pointer and draws it pressed at once. For example,
        /// with Width 300, Height 400, 3 columns and 10 rows, cells are 100 by 40, so a press at
        /// (250, 85) gives column 2, row 2 and index 2 * 3 + 2 = 8.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if (!Enabled || Locked)
            {
                return;
            }
            // Cell sizes are kept as floats, as in IndexToRectangle, so the computed column stays
            // below Columns.
            float buttonWidth = (float)Width / (float)Columns;
            float buttonHeight = (float)Height / (float)Rows;

            int xColumn;
            int xRow;
            xColumn = (int)(e.X / buttonWidth);
            xRow = (int)(e.Y / buttonHeight);

            _SelectedIndex = xRow * Columns + xColumn;
            // A press on an empty cell or a disabled item records no rectangle, so the following
            // move, up and click events leave the grid alone.
            if(_SelectedIndex<Items.Count && Items[_SelectedIndex].Enabled)
            {
                activedButtonRectangle = IndexToRectangle(_SelectedIndex);
                DrawButton(null, _SelectedIndex, true, activedButtonRectangle);
            }
            else
                activedButtonRectangle = Rectangle.Empty;
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            if (!Enabled || Locked)
            {
                return;
            }
            // Redraws only when the pointer moves into or out of the pressed cell, comparing where
            // it is now with where it was, so moves inside one state do no drawing.
            if (!activedButtonRectangle.IsEmpty && activedButtonRectangle.Contains(e.X, e.Y) != activedButtonRectangle.Contains(lastCursorCoordinateX, lastCursorCoordinateY))
            {
                if (activedButtonRectangle.Contains(e.X, e.Y))
                    DrawButton(null, _SelectedIndex, true, activedButtonRectangle);
                else
                    DrawButton(null, _SelectedIndex, false, activedButtonRectangle);
            }

            lastCursorCoordinateX = e.X;
            lastCursorCoordinateY = e.Y;
            base.OnMouseMove(e);
        }         

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
             if(!Enabled || Locked)
             {
                 return;
             }
             // Always draws the pressed cell released; DrawButton returns at once for an index
             // past the items, and an empty rectangle is rebuilt from the index.
             DrawButton(null, _SelectedIndex, false, activedButtonRectangle);
             activedButtonRectangle = Rectangle.Empty;
             base.OnMouseUp(e);
        }        

        protected override void OnClick(EventArgs e)
        {
            // Checks the index against Items.Count before reading Items, so a press past the last
            // item cannot index out of range.
            if(Locked || _SelectedIndex>Items.Count-1 || !Items[_SelectedIndex].Enabled )
            {
                return;
            }
            else if (activedButtonRectangle.Contains(PointToClient(Control.MousePosition)))
            {
                // Only counts as a choice when the pointer is still inside the cell recorded at
                // mouse-down; an empty rectangle contains no point, so a press that did not start
                // on an enabled cell never selects.
                Utils.TouchingSound();
                // Stores the choice before base.OnClick raises Click, so Click handlers already
                // read the new SelectedPressureUnit.
                SelectedPressureUnit = Items[_SelectedIndex];

                base.OnClick(e);
            }
        }

        #region draw
        /// <summary>
        /// Draws every cell into an off-screen bitmap and then copies the bitmap to the screen in
        /// one call; the bitmap, its Graphics and the brush are disposed once the copy is done.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {

            Bitmap bacImage = new Bitmap(Width, Height);
            Graphics graphics = Graphics.FromImage(bacImage);
            graphics.FillRectangle(new SolidBrush(BackColor), ClientRectangle);

            float buttonWidth = (float)Width / (float)Columns;
            float buttonHeight = (float)Height / (float)Rows;
            int index = 0;

            System.Drawing.Brush brush = new SolidBrush(BtnBackColor);
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Columns; j++)
                {
                    // The break leaves only the inner loop, but every later row breaks at once
                    // too, so drawing stops after the last item.
                    if (index > Items.Count - 1)
                    {
                        break;
                    }
                    // Rectangles are cut from float cell sizes, matching IndexToRectangle, so a
                    // cell painted here lines up with the one the pointer handlers redraw.
                    Rectangle rect = new Rectangle((int)(buttonWidth * j), (int)(buttonHeight * i), (int)buttonWidth, (int)buttonHeight);
                    DrawButton(graphics, index, false, rect);
                    index++;
                }
            }

            // In the designer a dashed outline in the inverted back colour shows where the
            // control's bounds are.
            if (IsDesignMode)
            {
                //draw rectangle with line-color to enable indicate bounder
                //of user controls in designer;
                Pen pen = new Pen(ImageHelper.InvertColor(this.BackColor));
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                graphics.DrawRectangle(pen, new Rectangle(0, 0, Width - 1, Height - 1));
            }

            e.Graphics.DrawImage(bacImage, 0, 0);
            brush.Dispose();
            bacImage.Dispose();
            graphics.Dispose();

        }

        /// <summary>
        /// Left empty because OnPaint fills the whole client area itself from the bitmap.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Maps an item index to its cell row by row. With 3 columns in a 300 by 400 control split
        /// into 10 rows, index 8 is row 2, column 2, giving (200, 80, 100, 40).
        /// </summary>
        private Rectangle IndexToRectangle(int index)
        {
            int row = index / Columns;
            int column = index % Columns;

            float buttonWidth = (float)Width / (float)Columns;
            float buttonHeight = (float)Height / (float)Rows;

            return new Rectangle((int)(buttonWidth * column), (int)(buttonHeight * row), (int)buttonWidth, (int)buttonHeight);
        }

        /// <summary>
        /// Draws one cell, either onto the given Graphics during OnPaint or, when g is null,
        /// straight onto the control through CreateGraphics, which it then disposes. A disabled
        /// item is drawn plain with dim grey text. An enabled item that is pressed, or that has the
        /// selected unit's Id, uses ActiveImage or else the pressed or focused colours, with
        /// pressed winning over focused. Any other enabled item uses Image or the normal colours,
        /// with dark green text when the item is customized.
        /// </summary>
        private void DrawButton(Graphics g, int index, bool active, Rectangle btnRectangle)
        {
            if (index > Items.Count - 1)
                return;

            // Callers can pass Rectangle.Empty and let the cell be found from the index.
            if (btnRectangle.IsEmpty)
            {
                btnRectangle = IndexToRectangle(index);
            }
            bool ownsGraphics = g == null;
            if (g == null)
                g = CreateGraphics();

            bool isEnabled = Items[index].Enabled;
            bool isCustomized = Items[index].IsCustomized;
            bool isActived = Items[index].Id == SelectedPressureUnit.Id;

            Brush brush = null;
            Color borderColor = Color.Empty;
            Color drawTextColor = Color.Empty;
            if (isEnabled)
            {
                if (active || isActived)
                {
                    if (ActiveImage != null)
                        g.DrawImage(ActiveImage, btnRectangle, new Rectangle(0, 0, ActiveImage.Width, ActiveImage.Height), GraphicsUnit.Pixel);
                    else
                    {
                        if(active)
                        {
                            brush = new SolidBrush(BtnActiveBackColor);
                            borderColor = BtnActiveBorderColor;
                            drawTextColor = ActivedTextColor;
                        }
                        else
                        {
                            brush = new SolidBrush(focusedBackColor);
                            borderColor = focusedBorderColor;
                            drawTextColor = focusedForeColor;
                        }
                        g.FillRectangle(brush, btnRectangle);
                    }
                }
                else
                {
                    if (Image != null)
                        g.DrawImage(Image, new Rectangle(btnRectangle.Left, btnRectangle.Top, btnRectangle.Width, btnRectangle.Height), new Rectangle(0, 0, Image.Width, Image.Height), GraphicsUnit.Pixel);
                    else
                    {
                        brush = new SolidBrush(BtnBackColor);
                        borderColor = BtnBorderColor;
                        drawTextColor = isCustomized ? System.Drawing.Color.DarkGreen : TextColor;
                        g.FillRectangle(brush, btnRectangle);
                    }
                }
            }
            else
            {
                brush = new SolidBrush(BtnBackColor);
                borderColor = BtnBorderColor;
                drawTextColor = Color.DimGray;
                g.FillRectangle(brush, btnRectangle);
            }
            // The border is one pixel narrower and shorter than the cell so its right and bottom
            // edges fall inside the cell.
            using (Pen borderPen = new Pen(borderColor))
                g.DrawRectangle(borderPen, btnRectangle.Left, btnRectangle.Top, btnRectangle.Width - 1, btnRectangle.Height - 1);

            string drawText = Items[index].Name;
            if (!string.IsNullOrEmpty(drawText))
            {
                SizeF stringSize = g.MeasureString(drawText, this.Font);
                // Centres the name in the cell: text 60 by 20 in a 100 by 40 cell starts 20 pixels
                // in from the left and 10 pixels down from the top.
                float textLeft = ((btnRectangle.Width - stringSize.Width) / 2) + btnRectangle.Left;
                float textTop = ((btnRectangle.Height - stringSize.Height) / 2) + btnRectangle.Top;
                using (Brush textBrush = new SolidBrush(drawTextColor))
                    g.DrawString(drawText, this.Font, textBrush, textLeft, textTop);
            }
            // Only the brush made here is disposed; the shared theme colours and images are left
            // alone.
            if (brush != null)
                brush.Dispose();
            if (ownsGraphics)
                g.Dispose();
        }
        #endregion

        #endregion

        #region generated code

        /// <summary>
        /// Releases the components container, if one was made, before the base control cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
