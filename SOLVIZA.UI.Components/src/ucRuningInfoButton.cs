/*
 * A touch tile that paints a rounded box with an optional header image, header text, unit text and
 * a value, which is either text or an image. It comes in a small and a big layout. OnPaint builds
 * the whole picture in an off-screen bitmap, grays it when Locked and outlines it when Selected.
 * Setting ValueText repaints only the value area through DrawValueText(), which draws straight
 * onto the control; most other setters call Refresh for a full repaint. The mouse and gesture
 * overrides switch Active to show the pressed fill colour and ignore input while Locked.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using XmasCE.OS;

using SOLVIZA.Resources;
using SOLVIZA.Windows;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Windows.Drawing;

namespace SOLVIZA.UI.Components
{
    /// <summary>
    /// 运行中的信息
    /// </summary>
    public class ucRuningInfoButton : ucBaseControl
    {
        /// <summary>
        /// Starts as white (Big_Value_Color). Static fields are set before any instance, so the
        /// later declaration order does not matter.
        /// </summary>
        private Color valueColor = Big_Value_Color;

        /// <summary>
        /// The setter does not repaint; the new colour shows at the next paint.
        /// </summary>
        public Color ValueColor
        {
            get { return valueColor; }
            set { valueColor = value; }
        }

        /// <summary>
        /// Returning false keeps the designer from writing ForeColor into generated code; the other
        /// ShouldSerialize methods work the same way for their properties.
        /// </summary>
        private bool ShouldSerializeForeColor()
        {
            return false;
        }

        private Color unitColor = Header_Color;

        public Color UnitColor
        {
            get { return unitColor; }
            set { unitColor = value; }
        }

        private bool isDefaultColorKey = false;

        /// <summary>
        /// When true, HeaderImage is drawn with DrawImageWithDefaultColorKey instead of the aligned
        /// DrawImage call.
        /// </summary>
        public bool IsDefaultColorKey
        {
            get { return isDefaultColorKey; }
            set { isDefaultColorKey = value; }
        }

        /// <summary>
        /// _HeadPadding is the x of the header image. _HeadTextPadding, 64, is the left edge of the
        /// header, unit and value text row.
        /// </summary>
        private const int _HeadPadding = 12;
        private const int _Image_Text_Gap = 3;
        private const int _HeadTextPadding = 64;
        private RuningInfoButtonStyle _Style = RuningInfoButtonStyle.Small;

        /// <summary>
        /// 获取或设置
        /// </summary>
        public RuningInfoButtonStyle Style
        {
            get { return _Style; }
            set
            {
                // Changing Style also resizes the control: Big becomes 354x137 and Small becomes
                // 172x135.
                if (_Style != value)
                {
                    _Style = value;
                    switch (_Style)
                    {
                        case RuningInfoButtonStyle.Big:
                            Size = Big_Size;
                            break;
                        case RuningInfoButtonStyle.Small:
                            Size = Small_Size;
                            break;
                        default:
                            break;
                    }
                    this.Refresh();
                }
            }
        }

        private bool ShouldSerializeStyle()
        {
            // Small is the default, so only Big is written by the designer.
            return _Style != RuningInfoButtonStyle.Small;
        }

        private Color _BoxBackColor = ThemesManager.Theme.ucRunningInfoBackClr;

        public Color BoxBackColor
        {
            get { return _BoxBackColor; }
            set
            {
                // Unlike most setters here, this one refreshes even when the value has not
                // changed.
                _BoxBackColor = value;
                this.Refresh();
            }
        }

        private bool ShouldSerializeBoxBackColor()
        {
            return false;
        }

        private string headerText = string.Empty;

        public string HeaderText
        {
            get { return headerText; }
            set
            {
                headerText = value;
                this.Refresh();
            }
        }

        private bool ShouldSerializeHeaderText()
        {
            return false;
        }

        private string unitText = string.Empty;

        public string UnitText
        {
            get { return unitText; }
            set
            {
                unitText = value;
                this.Refresh();
            }
        }

        private bool ShouldSerializeUnitText()
        {
            return false;
        }

        private string valueText = string.Empty;

        public string ValueText
        {
            get { return valueText; }
            set
            {
                // Repaints only the value rectangle at once through DrawValueText() instead of
                // calling Refresh. This keeps frequent value updates cheap.
                valueText = value;
                this.DrawValueText();
            }
        }

        private bool ShouldSerializeValueText()
        {
            return false;
        }

        private Image _Image = null;

        public Image Image
        {
            get { return _Image; }
            set
            {
                if (_Image != value)
                {
                    _Image = value;
                    this.Refresh();
                }
            }
        }

        private bool ShouldSerializeImage()
        {
            return false;
        }

        private bool active = false;

        /// <summary>
        /// Active switches the fill to LabelBoxActivedBackColor in both OnPaint and
        /// DrawValueText().
        /// </summary>
        public bool Active
        {
            get { return active; }
            set
            {
                if (active != value)
                {
                    active = value;
                    this.Refresh();
                }
            }
        }

        private bool ShouldSerializeActive()
        {
            return !this.active;
        }

        private bool autoAdjustmentFont = true;

        /// <summary>
        /// 获取或设置 一个值，该值指示是否根据字符串长度调整字体
        /// </summary>
        public bool AutoAdjustmentFont
        {
            get { return autoAdjustmentFont; }
            set { autoAdjustmentFont = value; }
        }

        private bool ShouldSerializeAutoAdjustmentFont()
        {
            return !autoAdjustmentFont;
        }

        private bool isEllipsis = false;

        /// <summary>
        /// 获取或设置 一个值，该值指示是否采用这种省略号来消除文本
        /// </summary>
        public bool IsEllipsis
        {
            get { return isEllipsis; }
            set { isEllipsis = value; }
        }

        private bool ShouldSerializeIsEllipsis()
        {
            return isEllipsis;
        }

        private bool _IsUpRound = true;

        /// <summary>
        /// 获取或设置 一个值，该值指示是否圆角按钮上
        /// </summary>
        public bool IsUpRound
        {
            get { return _IsUpRound; }
            set
            {
                // When false, OnPaint fills a top band one corner diameter high with the fill
                // colour, which squares the upper corners.
                if (_IsUpRound != value)
                {
                    _IsUpRound = value;
                    this.Refresh();
                }
            }
        }

        private bool ShouldSerializeIsUpRound()
        {
            return !_IsUpRound;
        }

        private bool _IsDownRound = true;

        /// <summary>
        /// 获取或设置 一个值，该值指示是否圆角按钮下边
        /// </summary>
        public bool IsDownRound
        {
            get { return _IsDownRound; }
            set
            {
                // Same as IsUpRound, but for the bottom band.
                if (_IsDownRound != value)
                {
                    _IsDownRound = value;
                    this.Refresh();
                }
            }
        }

        private bool ShouldSerializeIsDownRound()
        {
            return !_IsDownRound;
        }

        private bool _BottomBorder = false;

        /// <summary>
        /// 获取或设置
        /// </summary>
        public bool BottomBorder
        {
            get { return _BottomBorder; }
            set
            {
                // When true, OnPaint draws a one-pixel line at Height - 2.
                if (_BottomBorder != value)
                {
                    _BottomBorder = value;
                    this.Refresh();
                }
            }
        }

        private bool ShouldSerializeBottomBorder()
        {
            return _BottomBorder;
        }

        private Image _HeaderImage = null;

        /// <summary>
        /// 获取或设置 表头按钮的图片
        /// </summary>
        public Image HeaderImage
        {
            get { return _HeaderImage; }
            set
            {
                _HeaderImage = value;
                this.Refresh();
            }
        }

        private bool ShouldSerializeHeaderImage()
        {
            return false;
        }

        /// <summary>
        /// Style starts as Small, so the size is set here directly; the Style setter would skip an
        /// unchanged value.
        /// </summary>
        public ucRuningInfoButton()
        {
            this.BackColor = ThemesManager.Theme.ucControlCenterBackClr;
            Size = Small_Size;
        }

        /// <summary>
        /// 引发 MouseDown 事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // When disabled or locked, the press is swallowed: Active is not set and base handlers
            // are not notified.
            if (Enabled && !this.Locked)
            {
                this.Active = true;

                base.OnMouseDown(e);
            }
        }

        /// <summary>
        /// 引发 MouseUp 事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Enabled && !this.Locked)
            {
                this.Active = false;

                base.OnMouseUp(e);
            }
        }

        /// <summary>
        /// 引发 Click 事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClick(EventArgs e)
        {
            // Locked blocks Click even though Enabled is still true.
            if (!this.Locked)
            {
                base.OnClick(e);
            }
        }

        /// <summary>
        /// 引发 Tap 事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTap(GestureEventArgs e)
        {
            // The touch sound and the base Tap run only when a Tapped handler exists. Active is
            // cleared either way, which ends the pressed look started in OnMouseDown.
            if (!this.Locked)
            {
                if (this.TappedEvent != null)
                {
                    Utils.TouchingSound();
                    this.Active = false;
                    base.OnTap(e);
                }

                this.Active = false;
            }
        }

        /// <summary>
        /// 引发 Hold 事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnHold(GestureEventArgs e)
        {
            // A hold keeps the tile drawn as pressed and plays the touch sound.
            if (!this.Locked)
            {
                Utils.TouchingSound();
                this.Active = true;
                base.OnHold(e);
            }
        }

        /// <summary>
        /// 引发 DoubleClick 事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDoubleClick(EventArgs e)
        {
            // A double click is routed through OnClick, so a fast second tap still raises Click,
            // and the Locked check still applies.
            this.OnClick(e);
        }

        /// <summary>
        /// 引发 Paint 事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Everything is drawn into a bitmap first and copied in one step. Together with the
            // empty OnPaintBackground, this avoids flicker.
            Bitmap bmp = new Bitmap(Width, Height);
            Graphics g = Graphics.FromImage(bmp);
            Region r = new Region(this.ClientRectangle);
            g.Clip = r;

            bool isBig = Style == RuningInfoButtonStyle.Big;
            // Clearing to BackColor gives the area outside the rounded box the surrounding colour.
            g.Clear(this.BackColor);

            Color fillColor;
            // Fill colour rule: disabled uses BackColor, pressed uses the active colour, and
            // otherwise BoxBackColor. DrawValueText() must use the same rule so its patch matches.
            if (Enabled)
                fillColor = Active ? ThemesManager.Theme.LabelBoxActivedBackColor : BoxBackColor;
            else
                fillColor = this.BackColor;

            // The box is inset one pixel with a 2-pixel border in ucRunningInfoBackClr and corners
            // sized from Button_Round_Diameter.
            Native.RoundRect(g, DashStyle.Solid, 2, ThemesManager.Theme.ucRunningInfoBackClr, fillColor, new Rectangle(1, 1, Width - 2, Height - 2), ThemesManager.Theme.Button_Round_Diameter, ThemesManager.Theme.Button_Round_Diameter);

            SolidBrush brush;

            if (!IsUpRound)
            {
                brush = new SolidBrush(fillColor);
                g.FillRectangle(brush, new Rectangle(0, 0, Width, ThemesManager.Theme.Button_Round_Diameter));
                brush.Dispose();
            }
            if (!IsDownRound)
            {
                brush = new SolidBrush(fillColor);
                g.FillRectangle(brush, new Rectangle(0, Height - ThemesManager.Theme.Button_Round_Diameter, Width, ThemesManager.Theme.Button_Round_Diameter));
                brush.Dispose();
            }

            Rectangle r0 = new Rectangle(_HeadPadding, 2, Width - _HeadPadding, 30);

            if (HeaderImage != null)
            {
                // The header image is centered vertically at x = 12. For example, Height 135 with
                // a 48-pixel image gives y = 43.
                if (IsDefaultColorKey)
                    GraphicsHelper.DrawImageWithDefaultColorKey(g, HeaderImage, new Rectangle(_HeadPadding, (Height - HeaderImage.Height) / 2, HeaderImage.Width, HeaderImage.Height));
                else
                    GraphicsHelper.DrawImage(g, HeaderImage, new Rectangle(_HeadPadding, (Height - HeaderImage.Height) / 2, HeaderImage.Width, HeaderImage.Height), SOLVIZA.Windows.Forms.Alignment.VerticalCenter);
            }

            if (BottomBorder)
            {
                Pen pen = new Pen(Bottom_Line_Color, 1.0f);
                g.DrawLine(pen, 0, Height - 2, Width, Height - 2);
                pen.Dispose();
            }
            Color headerColor;
            // Locked or disabled tiles use InfoTextClr for the header and, below, for the unit
            // text.
            if (Locked || !Enabled)
            {
                headerColor = ThemesManager.Theme.InfoTextClr;
            }
            else
            {
                headerColor = Header_Color;
            }
            // The header text row starts at x = 64 and ends 30 pixels before the right edge. On a
            // 172-wide Small tile it is 78 pixels wide.
            r0 = new Rectangle(_HeadTextPadding, 2, Width - _HeadTextPadding - 30, 30);
            if (!string.IsNullOrEmpty(HeaderText))
            {
                GraphicsHelper.DrawString(g, HeaderText, isBig ? Big_Header_Font : Small_Header_Font, headerColor, r0, SOLVIZA.Windows.Forms.Alignment.VerticalLeft, true, true);
                // With a header, the unit row moves to y = 35 and ends at the value rectangle's
                // right edge. For Big that is 304 - 64 = 240 wide; for Small it is 205 - 64 = 141.
                if (isBig)
                    r0 = new Rectangle(_HeadTextPadding, 35, Big_Value_Rect.Right - _HeadTextPadding, 25);
                else
                    r0 = new Rectangle(_HeadTextPadding, 35, Small_Value_WithoutHeaderText_Rect.Right - _HeadTextPadding, 25);
            }
            else
            {
                // Without a header, the unit row takes the header's place at y = 2, 30 pixels
                // high.
                if (isBig)
                    r0 = new Rectangle(_HeadTextPadding, 2, Big_Value_Rect.Right - _HeadTextPadding, 30);
                else
                    r0 = new Rectangle(_HeadTextPadding, 2, Small_Value_WithoutHeaderText_Rect.Right - _HeadTextPadding, 30);
            }
            if (!string.IsNullOrEmpty(UnitText))
            {
                // The unit is right-aligned in r0, so it sits at the right end of whichever row
                // was chosen above.
                GraphicsHelper.DrawString(g, UnitText, isBig ? Big_Unit_Font : Small_Unit_Font, (Locked || !Enabled) ? headerColor : UnitColor, r0, SOLVIZA.Windows.Forms.Alignment.VerticalRight, true, true);
            }

            // The value is drawn into the same off-screen buffer, in the rectangle chosen by
            // DrawValueText(g).
            if (!string.IsNullOrEmpty(ValueText) || this._Image != null)
            {
                DrawValueText(g);
            }

            // When Locked, the whole buffer becomes gray and g is recreated on the gray bitmap.
            // The selection outline drawn next therefore keeps its colour.
            if (Locked)
            {
                Bitmap gray = SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGrayWithoutDefaultKeyColor(bmp);
                g.Dispose();
                bmp.Dispose();
                bmp = gray;
                g = Graphics.FromImage(bmp);
            }
            if (Selected)
            {
                // Selected comes from the base control; the outline is inset one pixel with
                // 24-pixel corners.
                GraphicsHelper.DrawHollowRoundRectangle(g, DashStyle.Solid, 2, SelectedBorderColor, new Rectangle(this.ClientRectangle.X + 1, ClientRectangle.Y + 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2), 24, 24);
            }
            e.Graphics.DrawImage(bmp, 0, 0);

            // The bitmap, graphics and clip region are created on every paint, so each one is
            // disposed here.
            bmp.Dispose();
            bmp = null;
            g.Dispose();
            g = null;
            r.Dispose();
        }

        /// <summary>
        /// These fonts are static and shared by every instance for the life of the program.
        /// </summary>
        private static readonly Font Big_Header_Font = new Font("Lucida Sans Unicode", 18.0f, FontStyle.Bold);
        private static readonly Font Small_Header_Font = new Font("Lucida Sans Unicode", 16.0f, FontStyle.Bold);
        private static readonly Font Big_Unit_Font = new Font("Arial", 16.0f, FontStyle.Regular);
        private static readonly Font Small_Unit_Font = new Font("Arial", 20.0f, FontStyle.Regular);
        private static readonly Font Big_Value_Font = new Font("Arial", 50.0f, FontStyle.Regular);
        private static readonly Font Small_Value_Font = new Font("Arial", 20.0f, FontStyle.Regular);

        private static readonly Color Header_Color = ThemesManager.Theme.LabelBoxValueTextForeClr;
        private static readonly Color Big_Value_Color = Color.FromArgb(255, 255, 255);
        private static readonly Color Small_Value_Color = Color.FromArgb(155, 155, 155);
        private static readonly Color Bottom_Line_Color = ThemesManager.Theme.WorkspaceBackClr;
        private static readonly Color SelectedBorderColor = ThemesManager.Theme.LabelBoxSelectedBorderClr;

        /// <summary>
        /// Fixed pixel sizes that the Style setter applies.
        /// </summary>
        private static readonly Size Big_Size = new Size(354, 137);
        private static readonly Size Small_Size = new Size(172, 135);

        /// <summary>
        /// Value and image areas in control coordinates. Both DrawValueText overloads choose among
        /// these rectangles.
        /// </summary>
        private static readonly Rectangle Big_Value_Rect = new Rectangle(5, 35, 299, 80);
        private static readonly Rectangle Big_Image_Rect = new Rectangle(0, 35, 354, 80);
        private static readonly Rectangle Small_Value_WithHeaderText_Rect = new Rectangle(5, 65, 130, 45);
        private static readonly Rectangle Small_Value_WithoutHeaderText_Rect = new Rectangle(80, 38, 125, 39);
        private static readonly Rectangle Small_Value_WithoutUnitText_Rect = new Rectangle(80, 20, 125, 40);
        private static readonly Rectangle Small_Image_Rect = new Rectangle(0, 0, 80, 80);

        /// <summary>
        /// renderInfo.DrawValueText
        /// </summary>
        protected void DrawValueText()
        {
            // Picks the same rectangle, font and colour as DrawValueText(Graphics); changes to the
            // layout rules must be made in both overloads.
            bool isBig = Style == RuningInfoButtonStyle.Big;
            Rectangle r;
            Color valueColor;
            Font valueFont;
            if (isBig)
            {
                if (this.Image != null)
                {
                    r = Big_Image_Rect;
                }
                else
                {
                    r = Big_Value_Rect;
                }
                valueFont = Big_Value_Font;
                if (Locked || !Enabled)
                {
                    // Locked or disabled values use the grey Small_Value_Color in both layouts.
                    valueColor = Small_Value_Color;
                }
                else
                {
                    valueColor = ValueColor;
                }
            }
            else
            {
                if (this.Image != null)
                {
                    r = Small_Image_Rect;
                }
                else
                {
                    // In the Small layout the value moves with the surrounding text. No header and
                    // no unit gives (80,20,125,40); no header with a unit gives (80,38,125,39); a
                    // header gives (5,65,130,45).
                    if (string.IsNullOrEmpty(this.HeaderText))
                    {
                        if (string.IsNullOrEmpty(unitText))
                        {
                            r = Small_Value_WithoutUnitText_Rect;
                        }
                        else
                        {
                            r = Small_Value_WithoutHeaderText_Rect;
                        }
                    }
                    else
                    {
                        r = Small_Value_WithHeaderText_Rect;
                    }
                }
                valueFont = Small_Value_Font;
                if (Locked || !Enabled)
                {
                    valueColor = Small_Value_Color;
                }
                else
                {
                    valueColor = ValueColor;
                }
            }
            // The bitmap is only as large as the value rectangle, so just that area is redrawn.
            Bitmap bmp = new Bitmap(r.Width, r.Height);
            Graphics g = Graphics.FromImage(bmp);
            Color fillColor;
            if (Enabled)
                fillColor = Active ? ThemesManager.Theme.LabelBoxActivedBackColor : BoxBackColor;
            else
                fillColor = this.BackColor;

            // Clearing to the tile's fill colour erases the previous value before the new one is
            // drawn.
            g.Clear(fillColor);
            if (Image != null)
            {
                // The image is centered inside the patch. An 80x80 Small_Image_Rect with a 48x48
                // image puts it at (16,16).
                GraphicsHelper.DrawImageWithDefaultColorKey(g, Image, new Rectangle((r.Width - Image.Width) / 2, (r.Height - Image.Height) / 2, Image.Width, Image.Height));
                // Only an image patch is grayed here; locked text already gets the grey value
                // colour.
                if (Locked)
                {
                    Bitmap gray = SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGrayWithoutDefaultKeyColor(bmp);
                    g.Dispose();
                    bmp.Dispose();
                    bmp = gray;
                    g = Graphics.FromImage(bmp);
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(ValueText))
                {
                    // Coordinates are local to the patch bitmap, so the text box starts at (0,0).
                    GraphicsHelper.DrawString(g, ValueText, valueFont, valueColor, new Rectangle(0, 0, r.Width, r.Height),
                        SOLVIZA.Windows.Forms.Alignment.VerticalRight, true, false);
                }
            }

            // CreateGraphics draws at once, outside the Paint cycle. The patch is placed at r.X,
            // r.Y to match OnPaint's layout.
            Graphics g1 = this.CreateGraphics();
            g1.DrawImage(bmp, r.X, r.Y);

            g1.Dispose();
            bmp.Dispose();
            g.Dispose();
        }

        /// <summary>
        ///  renderInfo.DrawValueText
        /// </summary>
        /// <param name="g"></param>
        protected void DrawValueText(Graphics g)
        {
            // Called from OnPaint with the buffer's graphics. Nothing is cleared here because
            // OnPaint has already filled the box.
            bool isBig = Style == RuningInfoButtonStyle.Big;
            Rectangle r;
            Color valueColor;
            Font valueFont;
            if (isBig)
            {
                if (this.Image != null)
                {
                    r = Big_Image_Rect;
                }
                else
                {
                    r = Big_Value_Rect;
                }
                valueFont = Big_Value_Font;
                if (Locked || !Enabled)
                {
                    valueColor = Small_Value_Color;
                }
                else
                {
                    valueColor = ValueColor;
                }
            }
            else
            {
                if (this.Image != null)
                {
                    r = Small_Image_Rect;
                }
                else
                {
                    if (string.IsNullOrEmpty(this.HeaderText))
                    {
                        if (string.IsNullOrEmpty(unitText))
                        {
                            r = Small_Value_WithoutUnitText_Rect;
                        }
                        else
                        {
                            r = Small_Value_WithoutHeaderText_Rect;
                        }
                    }
                    else
                    {
                        r = Small_Value_WithHeaderText_Rect;
                    }
                }
                valueFont = Small_Value_Font;
                if (Locked || !Enabled)
                {
                    valueColor = Small_Value_Color;
                }
                else
                {
                    valueColor = ValueColor;
                }
            }
            if (Image != null)
            {
                // Same centering as the other overload, but offset by r.X and r.Y because g covers
                // the whole control.
                GraphicsHelper.DrawImageWithDefaultColorKey(g, Image, new Rectangle(
                    r.X + (r.Width - Image.Width) / 2,
                    r.Y + (r.Height - Image.Height) / 2, Image.Width, Image.Height));
            }
            else
            {
                if (!string.IsNullOrEmpty(ValueText))
                {
                    // The value is right-aligned in r, matching the right alignment of the unit
                    // text.
                    GraphicsHelper.DrawString(g, ValueText, valueFont, valueColor, new Rectangle(r.X, r.Y, r.Width, r.Height),
                        SOLVIZA.Windows.Forms.Alignment.VerticalRight, true, false);
                }
            }
        }

        /// <summary>
        /// 绘图双缓冲技术，不绘制背景
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }
    }
}
