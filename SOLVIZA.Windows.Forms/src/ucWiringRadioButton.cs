/*
 * A card-style radio button that shows a caption above a wiring image on a themed, rounded
 * background. Mouse down, move and up track a pressed state, Active, for highlighting. A tap sets
 * Checked, and checking one button unchecks every sibling ucWiringRadioButton under the same
 * parent. It then raises CheckedChanged. OnPaint composes everything in an offscreen bitmap, with
 * optional graying when disabled and darkening when Weakened, then copies that bitmap to the
 * screen in one call. OnPaintBackground is left empty.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using XmasCE.OS;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Drawing;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// 接线图用的按钮
    /// </summary>
    public class ucWiringRadioButton : ucBaseButton
    {
        #region 颜色常量

        /// <summary>
        /// Theme colors are copied once, at type initialization; later theme changes do not reach
        /// these fields.
        /// </summary>
        private static Color borderColor = ThemesManager.Theme.ErrorGraphAxisClr;
        private static Color activeBorderClr = ThemesManager.Theme.ActiveButtonColor;
        private static Color checkedBorderColor = ThemesManager.Theme.RadioButtonFocusedClr;
        private static Color textColor = ThemesManager.Theme.HighlightTextClr;
        private static Color activeTextColor = ThemesManager.Theme.RadioItemActivedTextForeColor;
        private static Color backColor = ThemesManager.Theme.WireRadioButtonBackColor;
        private static Color checkedBackColor = ThemesManager.Theme.WireRadioButtonBackColor;

        #endregion

        #region 事件

        /// <summary>
        /// Backing delegate for CheckedChanged; the Checked setter invokes it directly.
        /// </summary>
        private EventHandler el = null;
        public event EventHandler CheckedChanged
        {
            add { el += value; }
            remove { el -= value; }
        }

        #endregion

        #region 属性

        public ucWiringRadioButton()
            : base()
        {
            // These defaults are what ShouldSerializeFont compares against, so the designer writes
            // the font only when it differs from 15-point bold Lucida Sans Unicode.
            this.Size = new Size(450, 320);
                       
            this.Font = new Font("Lucida Sans Unicode", 15F, FontStyle.Bold);
            this.BackColor = ThemesManager.Theme.WorkspaceBackClr;
            
        }

        /// <summary>
        /// 按钮上文字的样式
        /// </summary>
        private bool ShouldSerializeFont()
        {
            return !(Font.Name.Equals("Lucida Sans Unicode") && Font.Size == 15F && Font.Style == FontStyle.Bold);
        }

        Alignment textAlignment = Alignment.MiddleCenter;

        /// <summary>
        /// 在控件中显示文本的位置
        /// </summary>
        public Alignment TextAlignment
        {
            get
            {
                return textAlignment;
            }

            set
            {
                textAlignment = value;
            }
        }

        /// <summary>
        /// 在控件中显示文本的位置
        /// </summary>
        private bool ShouldSerializeTextAlignment()
        {
            return TextAlignment != Alignment.MiddleCenter;
        }

        /// <summary>
        /// 对应的接线图的Y值
        /// </summary>
        int _WiringImagePositionY = 100;
        /// <summary>
        /// Splits the control. The caption band starts at y 10 and is this many pixels tall, and
        /// the image area starts at this y. The setter redraws only when the value changes.
        /// </summary>
        public int WiringImagePositionY
        {
            get
            {
                return _WiringImagePositionY;
            }

            set
            {
                if (_WiringImagePositionY != value)
                {
                    _WiringImagePositionY = value;
                    Refresh();
                }
            }
        }
        /// <summary>
        /// 对应的接线图的Y值
        /// </summary>
        private bool ShouldSerializeWiringImagePositionY()
        {
            return _WiringImagePositionY != 100;
        }

        /// <summary>
        /// 图片左偏移量
        /// </summary>
        int paddingLeft = 10;
        public int PaddingLeft
        {
            get
            {
                return paddingLeft;
            }

            set
            {
                paddingLeft = value;
            }
        }

        /// <summary>
        /// 图片左偏移量
        /// </summary>
        private bool ShouldSerializePaddingLeft()
        {
            return false;
        }

        /// <summary>
        /// 接线图
        /// </summary>
        Image image = null;
        public Image Image
        {
            get
            {
                return image;
            }

            set
            {
                image = value;
            }
        }

        /// <summary>
        /// 接线图
        /// </summary>
        private bool ShouldSerializeImage()
        {
            return false;
        }

        /// <summary>
        /// 接线图激活的状态
        /// </summary>
        Image activeImage = null;
        public Image ActiveImage
        {
            get
            {
                // Falls back to the normal image when no active image is set, so pressed and
                // checked states still show a picture.
                return activeImage == null ? image : activeImage;
            }

            set
            {
                activeImage = value;
            }
        }

        /// <summary>
        /// 接线图激活的状态
        /// </summary>
        private bool ShouldSerializeActiveImage()
        {
            return false;
        }

        Alignment _imageAlignment = Alignment.MiddleCenter;
        public Alignment ImageAlignment
        {
            get
            {
                return _imageAlignment;
            }

            set
            {
                _imageAlignment = value;
            }
        }

        /// <summary>
        /// 图片在控件的位置
        /// </summary>
        private bool ShouldSerializeImageAlignment()
        {
            return ImageAlignment != Alignment.MiddleCenter;
        }

        /// <summary>
        /// 图片是否以透明色绘制
        /// </summary>
        bool isImageTransparent = true;
        /// <summary>
        /// When true, the image is drawn through GraphicsHelper's default color key; when false, it
        /// is drawn as is.
        /// </summary>
        public bool IsImageTransparent
        {
            get
            {
                return isImageTransparent;
            }

            set
            {
                isImageTransparent = value;
            }
        }

        /// <summary>
        /// 获取或设置一个值，指示按钮是否显示为已按下状态
        /// </summary>
        private bool active = false;
        /// <summary>
        /// Pressed highlight set by the mouse handlers; the setter repaints only when the value
        /// actually changes.
        /// </summary>
        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                if (active != value)
                {
                    active = value;

                    Refresh();
                }
            }
        }

        /// <summary>
        /// 是否激活
        /// </summary>
        private bool ShouldSerializeActive()
        {
            return active;
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool _checked = false;
        public bool Checked
        {
            get
            {
                return _checked;
            }

            set
            {
                // The setter always repaints and raises CheckedChanged, even when the value did
                // not change.
                _checked = value;

                Refresh();

                // Only setting true touches siblings. Each sibling ucWiringRadioButton is set to
                // false, which repaints it and raises its own CheckedChanged. Setting false leaves
                // the others as they are.
                if (value)
                {
                    if (Parent != null)
                    {
                        for (int c = 0; c < Parent.Controls.Count; c++)
                        {
                            if (Parent.Controls[c] is ucWiringRadioButton && !Parent.Controls[c].Equals(this))
                            {
                                (Parent.Controls[c] as ucWiringRadioButton).Checked = false;
                            }
                        }
                    }
                }

                if (el != null)
                {
                    el(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool ShouldSerializeChecked()
        {
            return Checked;
        }
        #endregion

        #region 事件函数

        /// <summary>
        /// Last pointer position, kept so OnMouseMove can spot when the pointer crosses the
        /// control's edge.
        /// </summary>
        int lastCursorCoordinateX = 0;
        int lastCursorCoordinateY = 0;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Disabled or locked buttons ignore mouse input, and the base handler is not called
            // either.
            if (Enabled && !Locked)
            {
                lastCursorCoordinateX = e.X;
                lastCursorCoordinateY = e.Y;

                this.Active = true;
                base.OnMouseDown(e);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (Enabled && !Locked)
            {
                // Active changes only when the current point and the previous one lie on different
                // sides of the client edge. Example: last (5, 5) inside, now (-3, 5) outside, so
                // Active becomes false. The inner if/else is the whole body of this condition.
                if (this.ClientRectangle.Contains(e.X, e.Y) != this.ClientRectangle.Contains(lastCursorCoordinateX, lastCursorCoordinateY))

                    if (this.ClientRectangle.Contains(e.X, e.Y))
                        this.Active = true;
                    else
                        this.Active = false;

                lastCursorCoordinateX = e.X;
                lastCursorCoordinateY = e.Y;
                base.OnMouseMove(e);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Enabled && !Locked)
            {
                this.Active = false;
                base.OnMouseUp(e);
            }
        }

        protected override void OnTap(GestureEventArgs e)
        {
            if (!Locked)
            {
                // A tap plays the touch sound and always checks the button, never unchecks it.
                // Only the Locked flag is tested here.
                Utils.TouchingSound();
                Checked = true;
                base.OnTap(e);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics c = e.Graphics;

            // All drawing goes to this offscreen bitmap and is copied to the screen once at the
            // end.
            Bitmap g = new Bitmap(Width, Height);
            Graphics h = Graphics.FromImage(g);

            Color backClr = Color.Empty;
            Color textClr = Color.Empty;

            if (Enabled)
            {
                if (Active)
                {
                    backClr = checkedBackColor;
                    textClr = activeTextColor;
                }
                else if (Checked)
                {
                    backClr = checkedBackColor;
                    textClr = activeTextColor;
                }
                else
                {
                    backClr = ucWiringRadioButton.backColor;
                    textClr = ucWiringRadioButton.textColor;
                }
            }
            else
            {
                backClr = ucWiringRadioButton.backColor;
                textClr = ThemesManager.Theme.DisabledTextClr;
            }

            //底色
            h.Clear(BackColor);

            //圆角矩形框
            Color borderClr = Checked ? checkedBackColor : ucWiringRadioButton.backColor;
            // Rounded outline with 8-pixel corner radii over the full client area, filled and
            // stroked in the same color.
            Native.RoundRect(h,
                System.Drawing.Drawing2D.DashStyle.Solid, 1,
                borderClr, borderClr,
                new Rectangle(0, 0, Width, Height), 8, 8);

            //背景图片
            Image imgBG = ImagesManager.Wiring.BackGroundNormal;

            // Controls taller than 215 pixels use the Big background images; Selected picks the
            // selected variant in both sizes.
            if (Height > 215)
            {
                imgBG = Selected ? ImagesManager.Wiring.BackGroundSelectedBig : ImagesManager.Wiring.BackGroundNormalBig;
            }
            else
            {
                imgBG = Selected ? ImagesManager.Wiring.BackGroundSelected : ImagesManager.Wiring.BackGroundNormal;
            }

            // The background image is placed at its own pixel size from the origin, using
            // ImageAlignment.
            GraphicsHelper.DrawImage(h, imgBG, new Rectangle(0, 0, imgBG.Width, imgBG.Height), ImageAlignment); ;

            //绘制图片
            Rectangle rectImg = new Rectangle(PaddingLeft, 10, Width - paddingLeft * 2, WiringImagePositionY);
            Image img = null;
            if (image != null)
            {
                bool isNeedDispose = false;

                // The pressed or checked state shows ActiveImage, otherwise the normal image.
                img = (Active || Checked) ? ActiveImage : image;

                // When disabled, a gray copy is drawn. Only that copy is disposed afterwards,
                // never the caller's image.
                if (!Enabled)
                {
                    Bitmap bm = SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGray(img);
                    img = bm;
                    isNeedDispose = true;
                }

                // The image area runs from WiringImagePositionY to 10 pixels past the bottom. The
                // caption band is (PaddingLeft, 10, Width − 2·PaddingLeft, WiringImagePositionY).
                // Example: 450×320 with padding 10 and position 100 gives image (10, 100, 430,
                // 230) and caption band (10, 10, 430, 100).
                Rectangle rectImageSite = new Rectangle(paddingLeft, WiringImagePositionY, Width - PaddingLeft * 2, Height - WiringImagePositionY + 10);
                if (IsImageTransparent)
                    GraphicsHelper.DrawImageWithDefaultColorKey(h, img, rectImageSite, ImageAlignment);
                else
                    GraphicsHelper.DrawImage(h, img, rectImageSite, new Rectangle(0, 0, img.Width, img.Height), ImageAlignment, null);

                if (isNeedDispose)
                    img.Dispose();
            }

            // 绘制文本
            Rectangle textRect = rectImg;

            HorizontalAlignment hAlign = GraphicsHelper.HorizonAlign(TextAlignment);
            VerticalAlignment vAlign = GraphicsHelper.VerticalAlign(TextAlignment);

            if (!string.IsNullOrEmpty(Text))
            {
                string text = Text;
                // The text is measured first so its offsets inside the caption band can be
                // computed by hand.
                Size txtSiz = Native.MeasureString(Handle, text, rectImg, Font);

                StringFormat format = new StringFormat();
                format.FormatFlags = StringFormatFlags.NoWrap;

                int left;
                int top;

                // Center places left at band left plus half the spare width, left uses a 4-pixel
                // inset, and right uses an 8-pixel inset. Example: band (10, 10, 430, 100) with
                // 200-pixel text centered gives left 10 + 115 = 125.
                if (hAlign == HorizontalAlignment.Center)
                {
                    format.Alignment = StringAlignment.Center;
                    left = rectImg.Left + (rectImg.Width - txtSiz.Width) / 2;
                }
                else if (hAlign == HorizontalAlignment.Left)
                {
                    format.Alignment = StringAlignment.Near;
                    left = rectImg.Left + 4;
                }
                else
                {
                    format.Alignment = StringAlignment.Far;
                    left = rectImg.Left + rectImg.Width - txtSiz.Width - 8;
                }

                // Text wider than the band would give a left edge outside it, so it is clamped to
                // the band's left edge.
                if (left < rectImg.Left)
                {
                    left = rectImg.Left;
                }

                format.LineAlignment = StringAlignment.Near;

                // Middle, top and bottom work the same way vertically, with 4-pixel insets at top
                // and bottom. Example: 30-pixel-tall text in a 100-pixel band starting at 10 gives
                // top 45.
                if (vAlign == VerticalAlignment.Middle)
                {
                    top = rectImg.Top + (rectImg.Height - txtSiz.Height) / 2;
                }
                else if (vAlign == VerticalAlignment.Top)
                {
                    top = rectImg.Top + 4;
                }
                else
                {
                    top = rectImg.Top + rectImg.Height - txtSiz.Height - 4;
                }

                // The width is capped at the band width; with NoWrap set, text wider than the band
                // is cut off rather than wrapped.
                textRect = new Rectangle(left, top,
                    textRect.Width > txtSiz.Width ? txtSiz.Width : textRect.Width, txtSiz.Height);

                SolidBrush brushText = new SolidBrush(Color.Black);

                h.DrawString(text, Font, brushText, textRect, format);
                brushText.Dispose();
                format.Dispose();
            }

            //新控件的弱显示效果！！
            if (Weakened)
            {
                // The darker copy replaces the offscreen bitmap, and the original is disposed so
                // only one bitmap remains to dispose at the end.
                Bitmap temp = g;
                g = SOLVIZA.Windows.Drawing.ImageConverter.MakeDarker(temp);
                temp.Dispose();
            }

            // A single copy of the finished bitmap to the screen avoids showing partly drawn
            // layers.
            c.DrawImage(g, 0, 0);

            h.Dispose();
            g.Dispose();
        }

        /// <summary>
        /// Left empty because OnPaint clears and covers the whole client area from the offscreen
        /// bitmap, so no separate background pass is made.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }
        #endregion
    }
}
