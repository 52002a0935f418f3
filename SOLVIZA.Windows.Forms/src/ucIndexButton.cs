/*
 * A button for list-like composite controls. It paints a small index label across its top, an
 * optional check image at its right, and its text, which can shrink to fit. Checked and
 * ButtonStyle share _headImage: in Check style a change to either picks the checked or unchecked
 * list image, and in any other style the head image is null. OnClick toggles Checked only in Check
 * style. OnPaint draws into an off-screen bitmap in a fixed order (background and image, head
 * image, index text, main text, selection border) and copies the result to the screen in one call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Drawing;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// 序号按钮，用于创建列表之类的复合控件
    /// </summary>
    public class ucIndexButton : ucButton
    {
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public ucIndexButton() : base()
        {
            // Default text font. When AutoAdjustmentFont is on, OnPaint draws with temporary
            // smaller copies and never replaces this font.
            this.Font = new Font("Arial", 18, FontStyle.Bold);
        }
        #endregion

        #region 成员变量
        // 按钮序号
        private string _IndexText;

        // 按钮上的图像
        private Image _headImage = null;

        // 是否选中
        private bool _checked = false;

        // 按钮类型
        private IndexButtonStyle _ButtonSytle = IndexButtonStyle.None;

        // 默认按钮透明时的背景色(本色为白)
        protected static Color transBackColor = ThemesManager.Theme.WorkspaceBackClr;

        // 默认按钮透明时按钮激活状态下的背景色(本色为白)
        protected static Color transActivedBackColor = ThemesManager.Theme.ButtonActivedBackClr;

        // 默认按钮透明时按钮的文字颜色(本色为黑)
        protected static Color transForeColor = ThemesManager.Theme.HighlightTextClr;

        // 默认按钮获得焦点背景色(本色为橘黄色)
        protected static Color focusBackColor = ThemesManager.Theme.ButtonFocusColor;

        // 默认按钮不透明时按钮的文字颜色(本色为白)
        protected static Color untransForeColor = ThemesManager.Theme.ButtonUnTransTextClr;


        // 序号字体
        protected static Font indexTextFont = new Font("Arial", 13, FontStyle.Bold);

        // 序号字体颜色
        protected static Color indexTextColor = ThemesManager.Theme.ProgressBarForeClr;


        #endregion

        #region 属性

        /// <summary>
        /// 按钮序号
        /// </summary>
        public string IndexText
        {
            get 
            { 
                return _IndexText; 
            }
            // Repaints on every assignment, even when the value is unchanged or the control is
            // hidden, unlike ButtonStyle, which checks both.
            set
            {
               _IndexText = value;
               // 刷新
               this.Refresh();
            }
        }

        /// <summary>
        /// 按钮上的图像
        /// </summary>
        public Image HeadImage
        {
            // Read-only: only the Checked and ButtonStyle setters change it.
            get
            {
                return _headImage;
            }
        }

        /// <summary>
        /// 是否已选中
        /// </summary>
        public bool Checked
        {
            get
            {
                return _checked;
            }
            // In a style other than Check, the new value is stored without an image change or
            // repaint. Switching ButtonStyle to Check later reads _checked and picks the matching
            // image at that point.
            set
            {
                if (_checked != value)
                {
                    _checked = value;
                    // 选择状态
                    if (this.ButtonStyle == IndexButtonStyle.Check)
                    {
                        // 换图片
                        _headImage = _checked ? ImagesManager.Control.List_Checked : ImagesManager.Control.List_UnChecked;
                        // 刷新
                        this.Refresh();
                    }
                }
            }
        }
        /// <summary>
        /// 为解决属性“选中”的默认值为True的问题
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeChecked()
        {
            // The designer writes Checked only when it is true, so the default false is never
            // serialised.
            return _checked;
        }

        /// <summary>
        /// 按钮样式
        /// </summary>
        public IndexButtonStyle ButtonStyle
        {
            get 
            {
                return _ButtonSytle;
            }
            // An equal value returns without doing any work, and the repaint is skipped while the
            // control is hidden.
            set
            {
                if (_ButtonSytle != value)
                {
                    _ButtonSytle = value;
                    // 选择状态
                    switch (_ButtonSytle)
                    {
                        case IndexButtonStyle.Check:
                            _headImage = _checked ? ImagesManager.Control.List_Checked : ImagesManager.Control.List_UnChecked;
                            break;
                        // None and any other unlisted style both clear the head image, so OnPaint
                        // reserves no space for it.
                        case IndexButtonStyle.None:
                        default:
                            _headImage = null;
                            break;
                    }
                    // 刷新
                    if (this.Visible) this.Refresh();
                }
            }
        }
        /// <summary>
        /// 为解决属性“选择状态”的默认值的问题
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeButtonStyle()
        {
            // ButtonStyle is persisted only when it differs from the None default.
            return this._ButtonSytle != IndexButtonStyle.None;
        }
        #endregion

        #region ucControl接口

        /// <summary>
        /// 单击控件
        /// </summary>
        /// <param name="e">事件参数</param>
        protected override void OnClick(EventArgs e)
        {
            // The base handling runs before the toggle, so anything it triggers still sees the
            // previous Checked value.
            base.OnClick(e);
            // 选择状态
            if (_ButtonSytle == IndexButtonStyle.Check)
            {
                // Toggles through the property so that the image swap and repaint both happen.
                this.Checked = !this.Checked;
            }
        }

        /// <summary>
        /// 重绘
        /// </summary>
        /// <param name="e">事件参数</param>
        protected override void OnPaint(PaintEventArgs e)
        {
         
            #region 初始化绘图环境
            // All drawing goes to this bitmap and reaches the screen in a single DrawImage at the
            // end. The bitmap, its graphics and the clip region are disposed after that copy.
            Bitmap bmp = new Bitmap(this.Width, this.Height);
            Graphics gphCache = Graphics.FromImage(bmp);
            Region region = new Region(this.ClientRectangle);
            gphCache.Clip = region;
            gphCache.Clear(this.BackColor);
            #endregion

            #region 绘制背景色和图像
            Color txtClr = this.ForeColor;
            // indexRect starts at (4,4) and is as tall as the measured index text; ctrlRec, the
            // text area, takes the rest of the height below it. Example: Height 80 and an index
            // height of 20 give indexRect.Bottom 24, so ctrlRec starts at y 24 with height 56.
            // Both rectangles are this.Width wide starting at x 4, so they run 4 pixels past the
            // right edge, where the clip cuts them.
            int indexHeight = (int)gphCache.MeasureString(IndexText, indexTextFont).Height;
            // 序号位置
            Rectangle indexRect = new Rectangle(4, 4, this.Width, indexHeight);
            // 首先画背景图
            Rectangle ctrlRec = new Rectangle(4, indexRect.Bottom, this.Width, this.Height - indexRect.Bottom);
            // In the designer only a dashed rounded outline is drawn, with no background images.
            // The head image, index and text are still drawn further down.
            if (ucBaseControl.IsDesignMode)
            {
                XmasCE.OS.Native.RoundRect(gphCache,
                    DashStyle.Dash, 1, this.ActivedBackColor,
                    this.ActivedBackColor, this.ClientRectangle, 6, 6);
            }
            else
            {
                // 显示图片
                if (Enabled && !this.isGrayed)
                {
                    // An active or focused control uses the active round background, which the
                    // next call stretches over the whole client area.
                    Image img = null;
                    if (Active || Focused) img = ImagesManager.Window.RoundButton_Active;
                    else img = ImagesManager.Window.RoundButton;
                    gphCache.DrawImage(img, this.ClientRectangle,
                        new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                    if (Active || Focused)
                    {
                        // ActiveImage is preferred while active or focused, with Image as the
                        // fallback. Each CalculateTextImageRelationRectangle call overwrites
                        // ctrlRec through its out parameter, so the text area then follows the
                        // image layout instead of the area under the index.
                        if (this.ActiveImage != null)
                        {
                            Rectangle destRect = TextImageRelation.CalculateTextImageRelationRectangle(
                                this.TextImageRelationStyle, this.ClientRectangle, this.ActiveImage, out ctrlRec);
                            GraphicsHelper.DrawImageWithDefaultColorKey(gphCache, this.ActiveImage, destRect, this.Alignment);
                        }
                        else if (this.Image != null)
                        {
                            Rectangle destRect = TextImageRelation.CalculateTextImageRelationRectangle(
                                this.TextImageRelationStyle, this.ClientRectangle, this.Image, out ctrlRec);
                            GraphicsHelper.DrawImageWithDefaultColorKey(gphCache, this.Image, destRect, this.Alignment);
                        }
                    }
                    else
                    {
                        if (this.Image != null)
                        {
                            Rectangle destRect = TextImageRelation.CalculateTextImageRelationRectangle(
                                this.TextImageRelationStyle, this.ClientRectangle, this.Image, out ctrlRec);
                            GraphicsHelper.DrawImageWithDefaultColorKey(gphCache, this.Image, destRect, this.Alignment);

                        }
                    }
                }
                else
                {
                    // 文字采用指定颜色
                    txtClr = ThemesManager.Theme.DisabledTextClr;
                    // 以灰色显示背景和图片
                    Image img = ImagesManager.Window.RoundButton;
                    if (img != null)
                    {
                        // Gray copies of the background and of Image are each drawn and then
                        // disposed at once. The text colour was already switched to the disabled
                        // colour above.
                        Bitmap bmpDisable = SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGrayWithoutDefaultKeyColor(img);
                        GraphicsHelper.DrawImageWithDefaultColorKey(gphCache, bmpDisable,
                            this.ClientRectangle, this.Alignment);
                        bmpDisable.Dispose();
                    }
                    if (this.Image != null)
                    {
                        Bitmap bmpDisable = SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGrayWithoutDefaultKeyColor(this.Image);
                        Rectangle destRect = TextImageRelation.CalculateTextImageRelationRectangle(
                            this.TextImageRelationStyle, this.ClientRectangle, this.Image, out ctrlRec);
                        GraphicsHelper.DrawImageWithDefaultColorKey(gphCache, bmpDisable, destRect, this.Alignment);
                        bmpDisable.Dispose();
                    }
                }
            }
            #endregion

            #region 绘制按钮上的小图像及空间
            // 头部小图像
            if (this._headImage != null)
            {
                // The head image sits 5 pixels from the right edge and is centred vertically.
                // Example: in a 200 by 80 button, a 32 by 32 image is placed at (163, 24).
                Rectangle imageRec = new Rectangle(this.Width - 5 - _headImage.Width,
                    (this.Height - _headImage.Height) / 2, _headImage.Width, _headImage.Height);
                GraphicsHelper.DrawImageWithDefaultColorKey(gphCache, _headImage, imageRec,
                    new Rectangle(0, 0, _headImage.Width, _headImage.Height));
                // ctrlRec is replaced by the area left of the head image, starting at x 0. This
                // also discards any image-based layout from above; in the example the text area
                // becomes 163 pixels wide.
                ctrlRec = new Rectangle(0, indexRect.Bottom, imageRec.Left,
                this.Height - indexRect.Bottom);
            }
            // Drawn only when IndexText is non-empty, left-aligned and vertically centred inside
            // indexRect.
            if (!string.IsNullOrEmpty(IndexText))
            {
                StringFormat sf = new StringFormat();
                sf.LineAlignment = StringAlignment.Center;
                SolidBrush indexBrush = new SolidBrush(indexTextColor);
                gphCache.DrawString(IndexText, indexTextFont,
                    indexBrush, indexRect, sf);
                indexBrush.Dispose();
                sf.Dispose();
            }
            #endregion

            #region 绘制文字
            string Txt = this.Text;
            if (!string.IsNullOrEmpty(Txt))
            {
                // 调整字体大小
                Font adjustedFont = Font;
                bool customFont = false; // 是自定义字体
                // Measured with the screen Graphics rather than the cache. The result drives both
                // the shrink loop and the alignment below.
                SizeF size = e.Graphics.MeasureString(Txt, adjustedFont);
                if (this.AutoAdjustmentFont)
                {
                    // Shrinks the font by one point per pass while the text is wider than 95% of
                    // ctrlRec. Example: from the 18-point default it tries 17, 16 and so on down
                    // to 9. If the text is still too wide at 9 points, the size check sends it to
                    // the native wrapping measurement, which ends the loop.
                    while (size.Width > ctrlRec.Width * .95F)
                    {
                        // Below 10 points the font stops shrinking. The native call measures the
                        // text wrapped to 95% of the width, and that height becomes the text block
                        // height used below.
                        if (adjustedFont.Size < 10)
                        {
                            // 字体过小时，使用固定字体并支持多行
                            Size msz = XmasCE.OS.Native.MeasureString(Handle, Txt,
                                new Rectangle(ctrlRec.Left, ctrlRec.Top, (int)(ctrlRec.Width * .95F), ctrlRec.Height), adjustedFont);
                            size = new SizeF(msz.Width, msz.Height);
                            break;
                        }
                        else
                        {
                            Font oldFont = adjustedFont;
                            adjustedFont = new Font(adjustedFont.Name,
                                adjustedFont.Size - 1, adjustedFont.Style);
                            // 释放前一个临时自定义字体对象
                            if (customFont)
                            {
                                // Only temporary fonts are disposed. On the first pass customFont
                                // is false, so the control's own Font is kept.
                                oldFont.Dispose();
                            }
                            customFont = true;
                            size = e.Graphics.MeasureString(Txt, adjustedFont);
                        }
                    }
                }
                // 绘制文本
                StringFormat stringFormat = new StringFormat();
                // 不裁剪超出区域的文字部分
                stringFormat.FormatFlags = StringFormatFlags.NoClip;
                // 水平对齐
                float x = 0;
                // x is an offset inside ctrlRec: centred, 2 pixels from the left, or 2 pixels from
                // the right.
                if (GraphicsHelper.HorizonAlign(Alignment) == HorizontalAlignment.Center)
                {
                    stringFormat.Alignment = StringAlignment.Center;
                    x = (ctrlRec.Width - size.Width) / 2;
                }
                else if (GraphicsHelper.HorizonAlign(Alignment) == HorizontalAlignment.Left)
                {
                    stringFormat.Alignment = StringAlignment.Near;
                    x = 2;
                }
                else
                {
                    stringFormat.Alignment = StringAlignment.Far;
                    x = ctrlRec.Width - size.Width - 2;
                }
                // Text wider than the area would give a negative x, so it is clamped to 2 and long
                // text starts at the left. Example: a ctrlRec width of 100 with centred text 130
                // wide gives -15, which is drawn at 2.
                if (x < 2) x = 2;
                stringFormat.LineAlignment = StringAlignment.Near;
                // 垂直对齐
                float y = 0;
                // y is not clamped, so text taller than ctrlRec starts above the area.
                if (GraphicsHelper.VerticalAlign(Alignment) == VerticalAlignment.Middle)
                {
                    y = (ctrlRec.Height - size.Height) / 2;
                }
                else if (GraphicsHelper.VerticalAlign(Alignment) == VerticalAlignment.Top)
                {
                    y = 2;
                }
                else
                {
                    y = ctrlRec.Height - size.Height - 2;
                }
                // The width is capped at ctrlRec.Width - 4, and NoClip lets wider text draw past
                // that limit. Example: with a width of 163, text 120 wide keeps 120, while text
                // 170 wide gives 159.
                RectangleF textRect = new RectangleF(ctrlRec.Left + x, ctrlRec.Top + y,
                    ctrlRec.Width - 4 > size.Width ? size.Width : ctrlRec.Width - 4, size.Height);
                var brush = new SolidBrush(txtClr);
                // 绘制文字
                gphCache.DrawString(Txt, adjustedFont,
                    brush,
                    textRect, stringFormat);
                brush.Dispose();
                stringFormat.Dispose();
                // 释放临时自定义字体对象
                if (customFont)
                {
                    adjustedFont.Dispose();
                    adjustedFont = null;
                }
            }
            #endregion

            #region 选中状态的边框
            // Selected adds a 2-pixel rounded border inset by 1 pixel on each side. It is drawn
            // last, so it lies over everything else.
            if(Selected)
            {
                GraphicsHelper.DrawHollowRoundRectangle(gphCache
                    , DashStyle.Solid, 2, ThemesManager.Theme.LabelBoxSelectedBorderClr
                    , new Rectangle(this.ClientRectangle.X + 1, this.ClientRectangle.Y + 1
                        , this.ClientRectangle.Width - 2, this.ClientRectangle.Height - 2)
                        , 24, 24);
            }
            #endregion

            #region 提交绘图成果到控制端
            // Copies the finished frame in one call before the cached resources are disposed.
            e.Graphics.DrawImage(bmp, 0, 0);
            // 释放资源
            gphCache.Dispose();
            bmp.Dispose();
            region.Dispose();
            #endregion
        }


        #endregion

    };
}
