/*
 * Shows a caption on the left and one or two value strings on the right, separated by an optional
 * colon image at the caption width, and tracks a pressed state for touch and mouse input. Most
 * appearance properties are plain fields; only ValueText, SecondValueText and Active repaint when
 * set. OnPaint composes the whole control on an off-screen bitmap: background, colon, caption,
 * values, border lines and, when Selected, a rounded outline. The ShouldSerialize methods tell the
 * Windows Forms designer which properties to write to designer code. ValueTextFont disposes
 * replaced fonts that are not in the theme's static font list.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SOLVIZA.Resources;
using XmasCE.OS;

namespace SOLVIZA.Windows.Forms
{
    public class ucLabelledBox : ucBaseControl
    {
        /// <summary>
        /// Loaded per instance and drawn centered on the caption column's right edge.
        /// </summary>
        readonly Image _Colon = ImagesManager.Control.Colon;
        /// <summary>
        /// Static, so it is read from the theme once for all instances.
        /// </summary>
        readonly static Color SelectedBorderColor = ThemesManager.Theme.LabelBoxSelectedBorderClr;

        /// <summary>
        /// Base flags passed to Native.DrawText. The DT_ values below are OR-ed onto it to choose
        /// horizontal and vertical alignment.
        /// </summary>
        private const int DefaultTextFormat = 0x48800;
        private const int DT_CENTER = 0x1;
        private const int DT_RIGHT = 0x2;
        private const int DT_VCENTER = 0x4;
        private const int DT_BOTTOM = 0x8;

        #region Constructors
        public ucLabelledBox()
        {
            // The constructor font and the default ValueTextFont share the face, size and style
            // that ShouldSerializeValueTextFont treats as the default.
            this.Size = new Size(370, 55);
            this.Font = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);
            this.BackColor = ThemesManager.Theme.WorkspaceBackClr;
            this.ForeColor = ThemesManager.Theme.LabelBoxHeadTextForeClr;
        }
        #endregion

        /// <summary>
        /// ForeColor is written to designer code only when it differs from the theme caption color
        /// that the constructor assigns.
        /// </summary>
        private bool ShouldSerializeForeColor()
        {
            return ForeColor != ThemesManager.Theme.LabelBoxHeadTextForeClr;
        }
        #region BorderColor Property
        private Color borderColor = ThemesManager.Theme.LabelBoxBorderClr;
        [Category("Changed")]
        [Description("Get or set the border color.")]
        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; }
        }
        #endregion

        /// <summary>
        /// Always false, so BorderColor is never written to designer code and always starts from
        /// the theme value.
        /// </summary>
        private bool ShouldSerializeBorderColor()
        {
            return false;
        }

        #region IsColonVisible Property
        private bool _isColonVisible = true;
        [Category("Changed")]
        [Description("Get or set is colon expressed.")]
        public bool IsColonVisible
        {
            get { return this._isColonVisible; }
            set { this._isColonVisible = value; }
        }
        #endregion

        #region TopBorder Property
        private bool _TopBorder = false;
        [Category("Changed")]
        [Description("Get or set showing Top Border.")]
        public bool TopBorder
        {
            get { return this._TopBorder; }
            set { this._TopBorder = value; }
        }
        #endregion

        /// <summary>
        /// Each border ShouldSerialize method returns true only when the flag differs from its
        /// field default: TopBorder and RightBorder default to off, BottomBorder and LeftBorder to
        /// on.
        /// </summary>
        private bool ShouldSerializeTopBorder()
        {
            return TopBorder;
        }


        #region Border Property
        private bool _BottomBorder = true;
        [Category("Changed")]
        [Description("Get or set showing Bottom Border.")]
        public bool BottomBorder
        {
            get { return this._BottomBorder; }
            set { this._BottomBorder = value; }
        }
        #endregion

        private bool ShouldSerializeBottomBorder()
        {
            return !this._BottomBorder;
        }

        #region LeftBorder Property
        private bool _LeftBorder = true;
        [Category("Changed")]
        [Description("Get or set showing Left Border.")]
        public bool LeftBorder
        {
            get { return this._LeftBorder; }
            set { this._LeftBorder = value; }
        }
        #endregion

        private bool ShouldSerializeLeftBorder()
        {
            return !this._LeftBorder;
        }

        #region RightBorder Property
        private bool _RightBorder = false;
        [Category("Changed")]
        [Description("Get or set showing Right Border.")]
        public bool RightBorder
        {
            get { return this._RightBorder; }
            set { this._RightBorder = value; }
        }
        #endregion

        private bool ShouldSerializeRightBorder()
        {
            return this._RightBorder;
        }

        #region TextAlignment Property
        private Alignment textAlignment = Alignment.MiddleRight;
        [Category("Changed")]
        [Description("Get or set the text alignment.")]
        public Alignment TextAlignment
        {
            get { return textAlignment; }
            set { textAlignment = value; }
        }        
        #endregion

        private bool ShouldSerializeTextAlignment()
        {
            return !(TextAlignment == global::SOLVIZA.Windows.Forms.Alignment.MiddleRight);
        }

        #region TextPaddingRight Property
        /// <summary>
        /// Only shortens the caption rectangle; the value area still starts at TextWidth plus
        /// ValueTextPaddingLeft.
        /// </summary>
        private int textPaddingRight = 5;
        [Category("Changed")]
        [Description("Get or set the padding of text to the boarder right at the right. 值框宽度 = 控件总宽度 - 标题区宽度 - 标题左边界与值框之间的宽度")]
        public int TextPaddingRight
        {
            get { return textPaddingRight; }
            set { textPaddingRight = value; }
        }        
        #endregion

        private bool ShouldSerializeTextPaddingRight()
        {
            return false;
        }

        #region TextWidth Property
        /// <summary>
        /// Caption column width in pixels. It sets the caption rectangle, the colon position and
        /// where the value background begins.
        /// </summary>
        private int textWidth = 170;
        [Category("Changed")]
        [Description("Get or set the width of headtext.")]
        public int TextWidth
        {
            get { return textWidth; }
            set { textWidth = value; }
        }        
        #endregion

        #region Label Property
        private string valueText = string.Empty;
        [Category("Changed")]
        [Description("Get or set the Value label text.")]
        public string ValueText
        {
            get { return valueText; }
            set
            {
                // Repaints on every assignment, even when the text is unchanged.
                valueText = value;
                Refresh();
            }
        }
        #endregion

        private bool ShouldSerializeLabel()
        {
            return !string.IsNullOrEmpty(valueText);
        }

        #region SecondLable
        private string secondValueText = string.Empty;
        [Category("Changed")]
        [Description("Get or set the value sencond label text.")]
        public string SecondValueText
        {
            get { return secondValueText; }
            set
            {
                secondValueText = value;
                Refresh();
            }
        }
        #endregion

        private bool ShouldSerializeSecondValueText()
        {
            return !string.IsNullOrEmpty(secondValueText);
        }

        /// <summary>
        /// Gap in pixels between TextWidth and the left edge of both value rectangles.
        /// </summary>
        private int _ValueTextPaddingLeft = 15;
        [Category("Changed")]
        [Description("Get or set the width showing a separate line.")]
        public int ValueTextPaddingLeft
        {
            get { return this._ValueTextPaddingLeft; }
            set { this._ValueTextPaddingLeft = value; }
        }

        private bool ShouldSerializeValueTextPaddingLeft()
        {
            return false;
        }

        #region TextAlign Property
        /// <summary>
        /// Controls value text placement. OnPaint maps it to DrawText flags only when IsEllipsis is
        /// set; otherwise it is passed to GraphicsHelper.DrawString.
        /// </summary>
        private Alignment alignment = Alignment.MiddleLeft;
        [Category("Changed")]
        [Description("Get or set the value text alignment.")]
        public Alignment Alignment
        {
            get { return alignment; }
            set { alignment = value; }
        }        
        #endregion

        private bool ShouldSerializeAlignment()
        {
            return !(this.Alignment == global::SOLVIZA.Windows.Forms.Alignment.MiddleLeft);
        }

        #region LabelForeColor Property
        private Color valueTextForeColor = ThemesManager.Theme.LabelBoxValueTextForeClr;
        [Category("Changed")]
        [Description("Get or set the value text color.")]
        public Color ValueTextForeColor
        {
            get { return valueTextForeColor; }
            set { valueTextForeColor = value; }
        }     
        #endregion

        private bool ShouldSerializeValueTextForeColor()
        {
            return false;
        }

        #region LabelBackColor Property
        private Color valueTextBackColor = ThemesManager.Theme.WorkspaceBackClr;
        [Category("Changed")]
        [Description("Get or set the value text back color.")]
        public Color ValueTextBackColor
        {
            get { return valueTextBackColor; }
            set { valueTextBackColor = value; }
        }        
        #endregion
        private bool ShouldSerializeValueTextBackColor()
        {
            return false;
        }

        #region LabelFont Property

        private Font valueTextFont = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);

        [Category("Changed")]
        [Description("Get or set the Value text Font.")]
        public Font ValueTextFont
        {
            get { return valueTextFont; }
            // In design mode the assignment is ignored. Otherwise the old font is disposed after
            // the swap unless it is in the theme's static font list, because shared theme fonts
            // must stay usable elsewhere. Assigning the current instance again does nothing, so
            // the font in use is not disposed.
            set
            {
                if (!IsDesignMode)
                    if (valueTextFont != value)
                    {
                        Font oldFont = valueTextFont;

                        valueTextFont = value;

                        if ((oldFont != null) && (!ThemesManager.Theme.StaticFontList.Contains(oldFont)))
                        {
                            oldFont.Dispose();
                            oldFont = null;
                        }
                    }
            }
        }

        #endregion

        private bool ShouldSerializeValueTextFont()
        {
            // The font is written to designer code whenever its face, size or style differs from
            // Lucida Sans Unicode 16 bold.
            return !valueTextFont.Name.Equals("Lucida Sans Unicode") || (valueTextFont.Size != 16) ||
                (valueTextFont.Style != FontStyle.Bold);
        }

        #region IsEllipsis
        /// <summary>
        /// Chooses the value drawing path in OnPaint: Native.DrawText with alignment flags when
        /// true, GraphicsHelper.DrawString otherwise.
        /// </summary>
        private bool isEllipsis = false;
        [Category("Changed")]
        [Description("Set or get this lable if can be ellipsis.")]
        public bool IsEllipsis
        {
            get { return isEllipsis; }
            set { isEllipsis = value; }
        }
        #endregion
        private bool ShouldSerializeIsEllipsis()
        {
            return isEllipsis;
        }

        #region Active Property
        private bool active = false;
        [Category("Changed")]
        [Description("active or unactive the control to response the mouse down.")]
        public bool Active
        {
            get { return active; }
            set
            {
                // Repaints only on an actual change, so repeated mouse or gesture events do not
                // trigger extra redraws.
                if (active != value)
                {
                    active = value;
                    Refresh();
                }
            }
        }
        #endregion

        private bool ShouldSerializeActive()
        {
            return active;
        }

        #region Dispose

        /// <summary>
        /// Disposes ValueTextFont under the same rule as its setter. Any exception raised here is
        /// swallowed, and base.Dispose runs in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if ((!IsDesignMode) && valueTextFont != null)
                        if (!ThemesManager.Theme.StaticFontList.Contains(valueTextFont))
                        {
                            valueTextFont.Dispose();
                            valueTextFont = null;
                        }
                }
            }
            catch { }
            finally { base.Dispose(disposing); }
        }

        #endregion

        #region mouse events

        /// <summary>
        /// Pressing turns on the active background, and OnMouseUp turns it off again. A disabled or
        /// locked control ignores both events and does not pass them to the base.
        /// </summary>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if ((Enabled) && (!Locked))
            {
                this.Active = true;
                base.OnMouseDown(e);
            }
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            if ((Enabled) && (!Locked))
            {

                this.Active = false;
                
                base.OnMouseUp(e);
            }
        }

        protected override void OnClick(EventArgs e)
        {
            if (!Locked)
                base.OnClick(e);
        }

        /// <summary>
        /// When the control is not locked, the active state is always cleared. The sound and the
        /// base tap handling run only when TappedEvent has a handler. After the first clear, the
        /// second assignment does nothing because the setter skips unchanged values.
        /// </summary>
        protected override void OnTap(GestureEventArgs e)
        {
            if (!Locked)
            {
                if (TappedEvent != null)
                {
                    Utils.TouchingSound();
                    this.Active = false;
                    base.OnTap(e);
                }
                this.Active = false;
            }
        }

        /// <summary>
        /// A hold marks the control active, and this handler does not clear it again.
        /// </summary>
        protected override void OnHold(GestureEventArgs e)
        {
            if (!Locked)
            {
                Utils.TouchingSound();
                this.Active = true;
                base.OnHold(e);
            }
        }

        /// <summary>
        /// A double click is handled as one more click, so it also passes through the Locked check.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            this.OnClick(e);
        }

        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            // The whole control is drawn on a bitmap clipped to the client rectangle and copied at
            // the end. The bitmap, its Graphics and the region are disposed afterwards.
            Bitmap picture = new Bitmap(this.Width, this.Height);
            Graphics g = Graphics.FromImage(picture);
            Region rgn = new Region(this.ClientRectangle);
            g.Clip = rgn;

            // The caption box spans x 0 to TextWidth minus TextPaddingRight; with the defaults
            // that is 165 px wide.
            Rectangle tRec = new Rectangle(0, 0, TextWidth - TextPaddingRight, this.Height);
            Rectangle vRect, sRect;
            // Example with the default 370 x 55 size, TextWidth 170 and ValueTextPaddingLeft 15:
            // both value rectangles start at x 185 and are 185 px wide. When both texts are
            // present, the first covers y 0 to 27 and the second y 27 to 54; otherwise each spans
            // the full height.
            if ((!string.IsNullOrEmpty(valueText)) && (!string.IsNullOrEmpty(secondValueText)))
            {
                vRect = new Rectangle(TextWidth + ValueTextPaddingLeft, 0, this.Width - TextWidth - ValueTextPaddingLeft, this.Height / 2);
                sRect = new Rectangle(TextWidth + ValueTextPaddingLeft, this.Height / 2, this.Width - TextWidth - ValueTextPaddingLeft, this.Height / 2);
            }
            else
            {
                vRect = new Rectangle(TextWidth + ValueTextPaddingLeft, 0, this.Width - TextWidth - ValueTextPaddingLeft, this.Height);
                sRect = new Rectangle(TextWidth + ValueTextPaddingLeft, 0, this.Width - TextWidth - ValueTextPaddingLeft, this.Height);
            }

            #region 绘制背影

            // The whole bitmap is cleared to the back color, then the value area from TextWidth to
            // the right edge is filled with ValueTextBackColor. While Active, both use the theme's
            // active color.
            g.Clear(Active ? ThemesManager.Theme.LabelBoxActivedBackColor : BackColor);

            Pen pen;

            Brush brush = new SolidBrush(Active ? ThemesManager.Theme.LabelBoxActivedBackColor : ValueTextBackColor);

            g.FillRectangle(brush, new Rectangle(TextWidth, 0, this.Width - TextWidth, this.Height));
            brush.Dispose();

            #endregion


            #region 绘制冒号
            // The colon is centered on x = TextWidth. It is drawn only when TextWidth exceeds half
            // its width, so its left edge stays on the bitmap.
            if ((_Colon != null) && (TextWidth > _Colon.Width / 2) && (_isColonVisible))
            {
                GraphicsHelper.DrawImageWithDefaultColorKey(g, _Colon,
                    new Rectangle(TextWidth - _Colon.Width / 2, (this.Height - _Colon.Height) / 2, _Colon.Width, _Colon.Height));

            }
            #endregion

            string displayText = this.Text;

            #region 显示标题
            if (!string.IsNullOrEmpty(displayText))
            {
                System.Windows.Forms.HorizontalAlignment hAlign = GraphicsHelper.HorizonAlign(TextAlignment);
                VerticalAlignment vAlign = GraphicsHelper.VerticalAlign(TextAlignment);
                int f = DefaultTextFormat;

                // Alignment maps to DrawText flags: Center or Right adds DT_CENTER or DT_RIGHT,
                // and left adds nothing. Middle adds DT_VCENTER, Top adds nothing, and any other
                // value adds DT_BOTTOM. The default MiddleRight gives DefaultTextFormat with
                // DT_RIGHT and DT_VCENTER.
                if (hAlign == System.Windows.Forms.HorizontalAlignment.Center)
                {
                    f |= DT_CENTER;
                }
                else if (hAlign == System.Windows.Forms.HorizontalAlignment.Right)
                {
                    f |= DT_RIGHT;
                }

                if (vAlign == VerticalAlignment.Middle)
                {
                    f |= DT_VCENTER;
                }
                else if (vAlign != VerticalAlignment.Top)
                {
                    f |= DT_BOTTOM;
                }

                Native.DrawText(g, displayText, this.Font, ForeColor, tRec, f);
            }
            #endregion

            #region 显示Value

            displayText = ValueText;
            if (!string.IsNullOrEmpty(displayText))
            {
                if (isEllipsis)
                {
                    System.Windows.Forms.HorizontalAlignment hAlign = GraphicsHelper.HorizonAlign(this.Alignment);
                    VerticalAlignment vAlign = GraphicsHelper.VerticalAlign(this.Alignment);
                    int f = DefaultTextFormat;

                    if (hAlign == System.Windows.Forms.HorizontalAlignment.Center)
                    {
                        f |= DT_CENTER;
                    }
                    else if (hAlign == System.Windows.Forms.HorizontalAlignment.Right)
                    {
                        f |= DT_RIGHT;
                    }

                    if (vAlign == VerticalAlignment.Middle)
                    {
                        f |= DT_VCENTER;
                    }
                    else if (vAlign != VerticalAlignment.Top)
                    {
                        f |= DT_BOTTOM;
                    }

                    // When the control is disabled, the value is drawn in the caption color
                    // instead of ValueTextForeColor.
                    Native.DrawText(g, displayText, ValueTextFont, Enabled ? ValueTextForeColor : ThemesManager.Theme.LabelBoxHeadTextForeClr, vRect, f);
                }
                else
                {
                    GraphicsHelper.DrawString(g, displayText, ValueTextFont, Enabled ? ValueTextForeColor : ThemesManager.Theme.LabelBoxHeadTextForeClr, vRect, this.Alignment, true);
                }
            }
            #endregion

            #region Second Text Drawing
            // The second value is drawn into sRect using the same font, color rule and drawing
            // path as the first. When ValueText is empty, sRect covers the same full-height box
            // that vRect would use.
            if (!string.IsNullOrEmpty(secondValueText))
            {
                displayText = secondValueText;
                if (isEllipsis)
                {
                    System.Windows.Forms.HorizontalAlignment hAlign = GraphicsHelper.HorizonAlign(this.Alignment);
                    VerticalAlignment vAlign = GraphicsHelper.VerticalAlign(this.Alignment);
                    int f = DefaultTextFormat;

                    if (hAlign == System.Windows.Forms.HorizontalAlignment.Center)
                    {
                        f |= DT_CENTER;
                    }
                    else if (hAlign == System.Windows.Forms.HorizontalAlignment.Right)
                    {
                        f |= DT_RIGHT;
                    }

                    if (vAlign == VerticalAlignment.Middle)
                    {
                        f |= DT_VCENTER;
                    }
                    else if (vAlign != VerticalAlignment.Top)
                    {
                        f |= DT_BOTTOM;
                    }

                    Native.DrawText(g, displayText, ValueTextFont, Enabled ? ValueTextForeColor : ThemesManager.Theme.LabelBoxHeadTextForeClr, sRect, f);
                }
                else
                {
                    GraphicsHelper.DrawString(g, displayText, ValueTextFont, Enabled ? ValueTextForeColor : ThemesManager.Theme.LabelBoxHeadTextForeClr, sRect, this.Alignment, true);
                }
            }
            #endregion

            #region 绘制边框
            // In design mode every side follows its own flag. At run time the bottom line is drawn
            // regardless of BottomBorder.
            if (IsDesignMode)
            {
                pen = new Pen(BorderColor, 1f);

                if (TopBorder)
                {
                    g.DrawLine(pen, 0, 0, this.Width, 0);
                }
                if (BottomBorder)
                {
                    g.DrawLine(pen, 0, this.Height - 1, this.Width, this.Height - 1);
                }
                if (LeftBorder)
                {
                    g.DrawLine(pen, 0, 0, 0, this.Height);
                }
                if (RightBorder)
                {
                    g.DrawLine(pen, this.Width - 1, 0, this.Width - 1, this.Height);
                }
                pen.Dispose();
            }
            else
            {
                pen = new Pen(BorderColor, 1f);
                g.DrawLine(pen, 0, this.Height - 1, this.Width, this.Height - 1);
                if (TopBorder)
                {
                    g.DrawLine(pen, 0, 0, this.Width, 0);
                }
                if (LeftBorder)
                {
                    g.DrawLine(pen, 0, 0, 0, this.Height);
                }
                if (RightBorder)
                {
                    g.DrawLine(pen, this.Width - 1, 0, this.Width - 1, this.Height);
                }
                pen.Dispose();
            }
            #endregion

            #region 绘制选中
            if (Selected)
            {
                // The selection outline is inset 1 px on each side, drawn 2 px wide, with corner
                // arguments of 24.
                GraphicsHelper.DrawHollowRoundRectangle(g, DashStyle.Solid, 2, SelectedBorderColor, new Rectangle(this.ClientRectangle.X + 1, this.ClientRectangle.Y + 1, this.ClientRectangle.Width - 2, this.ClientRectangle.Height - 2)
                    , 2 * 12, 2 * 12);
            }
            #endregion

            e.Graphics.DrawImage(picture, 0, 0);
            picture.Dispose();
            picture = null;
            g.Dispose();
            g = null;
            rgn.Dispose();
        }

        /// <summary>
        /// Left empty: OnPaint covers every pixel with its bitmap, so no separate background pass
        /// is needed.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }

        /// <summary>
        /// Only forwards to the base handler, as OnKeyUp does.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }
    }
}
