/*
 * A self-drawn list row with a head part on the left and a tail part on the right, plus optional
 * border lines, a pressed highlight and a selection outline. The head shows an optional image and
 * text, which comes from a localization keyword when that yields a string and otherwise from
 * HeadText, with an optional second line. The tail shows right-aligned text, additional text and
 * an image chosen by ItemStyle and Checked. OnPaint draws all of this into an off-screen bitmap;
 * an OnDrawItem handler replaces both the head and tail drawing. When AutoAdjustmentFont is on,
 * text that does not fit is redrawn in progressively smaller temporary fonts. Input is ignored
 * while Locked or when ItemStyle is None.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using SOLVIZA.Resources;

namespace SOLVIZA.Windows.Forms {
    public class ucListItem : ucBaseControl {
        #region Properties

        #region BindingObject（绑定对象）
        private object bindingObject = null;

        public object BindingObject {
            get { return bindingObject; }
            set { bindingObject = value; }
        }

        private Boolean ShouldSerializeBindingObject() {
            return (BindingObject != null);
        }

        #endregion

        #region Border (是否显示边框)
        private bool border = false;

        public bool Border {
            get { return border; }
            set { border = value; }
        }

        /// <summary>
        /// The constructor turns Border on, so only false differs from the default and is written
        /// out.
        /// </summary>
        private Boolean ShouldSerializeBorder() {
            return (!border);
        }

        #endregion

        #region BorderWidth (边框宽度)
        private int borderWidth = 1;

        public int BorderWidth {
            get { return borderWidth; }
            set { borderWidth = value; }
        }

        private Boolean ShouldSerializeBorderWidth() {
            return (BorderWidth != 1);
        }

        #endregion

        #region BorderColor (边框颜色)

        /// <summary>
        /// Initialised from the current theme when the instance is created; the constructor then
        /// replaces it with LightLineClr.
        /// </summary>
        private Color borderColor = ThemesManager.Theme.LineClr;

        public Color BorderColor {
            get { return borderColor; }
            set { borderColor = value; }
        }

        private Boolean ShouldSerializeBorderColor() {
            return (borderColor != ThemesManager.Theme.LineClr);
        }
        #endregion

        #region TailTextColor (尾列文字颜色)

        private Color tailTextColor = ThemesManager.Theme.ListTailForeClr;

        public Color TailTextColor {
            get { return tailTextColor; }
            set { tailTextColor = value; }
        }

        private Boolean ShouldSerializeTailTextColor() {
            return (tailTextColor != ThemesManager.Theme.ListTailForeClr);
        }
        #endregion

        #region TailAdditionalTextColor (附加尾列文字颜色)

        private Color tailAdditionalTextColor = ThemesManager.Theme.InfoTextClr;

        public Color TailAdditionalTextColor {
            get { return tailAdditionalTextColor; }
            set { tailAdditionalTextColor = value; }
        }

        private Boolean ShouldSerializeTailAdditionalTextColor() {
            return (tailAdditionalTextColor != ThemesManager.Theme.InfoTextClr);
        }
        #endregion

        #region TopBorder (是否在頂部顯示邊線)

        private bool topBorder = false;

        public bool TopBorder {
            get { return topBorder; }
            set { topBorder = value; }
        }

        private Boolean ShouldSerializeTopBorder() {
            return (topBorder);
        }

        #endregion

        #region ItemStyle (列項樣式)
        private ListItemStyle _ItemSytle = ListItemStyle.None;

        public ListItemStyle ItemStyle {
            get { return _ItemSytle; }
            // Acts only on a real change. Next shows the detail arrow; Radio and Check choose
            // their checked or unchecked image from the current _checked value; None and any other
            // value clear the tail image. The repaint is skipped while the control is hidden.
            set {
                if (_ItemSytle != value) {
                    _ItemSytle = value;
                    // 設置箭頭
                    switch (_ItemSytle) {
                        case ListItemStyle.Next:
                            _tailImage = ImagesManager.General.DetailArrow;
                            break;
                        case ListItemStyle.Radio:
                            _tailImage = _checked ? ImagesManager.Control.Radio_Checked : ImagesManager.Control.Radio_UnChecked;
                            break;
                        case ListItemStyle.Check:
                            _tailImage = _checked ? ImagesManager.Control.List_Checked : ImagesManager.Control.List_UnChecked;
                            break;
                        case ListItemStyle.None:
                        default:
                            _tailImage = null;
                            break;
                    }

                    // 刷新
                    if (Visible)
                        Refresh();
                }
            }
        }

        private Boolean ShouldSerializeItemStyle() {
            // Next is what the constructor assigns, so only other styles are written out.
            return (_ItemSytle != ListItemStyle.Next);
        }
        #endregion
        
        #region Font (列項字體)		

        private Boolean ShouldSerializeFont() {
            // Mirrors the 16-point bold font created in the constructor, so only a different name,
            // size or style is serialized.
            return (!this.Font.Name.Equals("Lucida Sans Unicode") || this.Font.Size != 16 || this.Font.Style != FontStyle.Bold);
        }

        #endregion

        #region TextFont (文字字體)

        private Font textFont = new Font("Lucida Sans Unicode", 14F, FontStyle.Bold);

        public Font TextFont {
            get { return textFont; }
            set {
                // In the designer the assignment is ignored entirely and the value is not stored.
                if (!ucBaseControl.IsDesignMode) {
                    if (!(textFont == value)) {
                        Font oldFont = textFont;
                        textFont = value;
                        // Replacing the font disposes the previous one unless it is one of the
                        // theme's shared static fonts. A font assigned here therefore becomes the
                        // control's to dispose, and callers should not reuse a font once it has
                        // been replaced.
                        if (oldFont != null && !ThemesManager.Theme.StaticFontList.Contains(oldFont)) {
                            oldFont.Dispose();
                            oldFont = null;
                        }
                    }
                }
            }
        }

        private Boolean ShouldSerializeTextFont() {
            return (!this.textFont.Name.Equals("Lucida Sans Unicode") || this.textFont.Size != 14 || this.textFont.Style != FontStyle.Bold);
        }

        #endregion

        #region HeadImage (頭列圖片)
        private Image headImage = null;

        public Image HeadImage {
            get { return headImage; }
            set { headImage = value; }
        }

        private Boolean ShouldSerializeHeadImage() {
            return (HeadImage != null);
        }
        #endregion

        #region HeadImageVisible (頭列圖片可視)
        private bool headImageVisible = false;

        public bool HeadImageVisible {
            get { return headImageVisible; }
            set { headImageVisible = value; }
        }

        private Boolean ShouldSerializeHeadImageVisible() {
            return this.HeadImageVisible;
        }

        #endregion

        #region HeadTextAlign (頭部文字垂直對齊方式)
        private VerticalAlignment headTextAlign = VerticalAlignment.Middle;

        public VerticalAlignment HeadTextAlign {
            get { return headTextAlign; }
            set { headTextAlign = value; }
        }

        private Boolean ShouldSerializeHeadTextAlign() {
            return false;
        }
        #endregion

        #region HeadText (頭列文字)
        private string headText = null;

        public string HeadText {
            get { 
                // The localized string wins whenever the keyword is set and the lookup returns a
                // non-empty string. If the lookup returns empty, the plain headText is used, so
                // the stored text acts as a fallback.
                if (!string.IsNullOrEmpty(LocalizableHeadTextKeyword)) {
                    string text=StringsManager.GetString(LocalizableHeadTextKeyword);
                    if (!string.IsNullOrEmpty(text))
                        return text;
                }
                return headText; 
            }
            set { 
                headText = value;
                Refresh();
            }
        }

        private Boolean ShouldSerializeHeadText() {
            return !String.IsNullOrEmpty(HeadText);
        }
        #endregion
        #region LocalizableHeadTextKeyword (本地化文字资源关键词)
        private string localizableHeadTextKeyword = string.Empty;

        public string LocalizableHeadTextKeyword {
            get { return localizableHeadTextKeyword; }
            set {
                localizableHeadTextKeyword = value;
                //刷新文字显示
                if (TopLevelControl != null && TopLevelControl.Visible) {
                    Refresh();
                }
            }
        }

        private Boolean ShouldSerializeLocalizableHeadTextKeyword() {
            return !string.IsNullOrEmpty(LocalizableHeadTextKeyword);
        }
        #endregion

        #region HeadSecondRowText (第二行头列文字)
        private string headSecondRowText = null;

        public string HeadSecondRowText {
            get { return headSecondRowText; }
            set { 
                headSecondRowText = value;
                Refresh();
            }
        }

        private Boolean ShouldSerializeHeadSecondRowText() {
            return !String.IsNullOrEmpty(headSecondRowText);
        }
        #endregion

        #region TailText (尾列文字)
        private string tailText = string.Empty;

        public string TailText {
            get { return tailText; }
            set { 
                if (tailText != value) {
                    tailText = value;
                    Refresh();
                }
            }
        }

        private Boolean ShouldSerializeTailText() {
            return !String.IsNullOrEmpty(tailText);
        }
        #endregion

        #region TailAdditionalText (附加尾列文字)
        private string tailAdditionalText = string.Empty;

        public string TailAdditionalText {
            get { return tailAdditionalText; }
            set { 
                if (tailAdditionalText != value) {
                    tailAdditionalText = value;
                    Refresh();
                }
            }
        }

        private Boolean ShouldSerializeTailAdditionalText() {
            return !String.IsNullOrEmpty(tailAdditionalText);
        }
        #endregion

        #region TailImage (尾部圖片)
        /// <summary>
        /// Protected so subclasses can draw their own tail image. The ItemStyle and Checked setters
        /// overwrite it, and the TailImage setter does not repaint.
        /// </summary>
        protected Image _tailImage = null;

        public Image TailImage {
            get { return _tailImage; }
            set { _tailImage = value; }
        }

        private Boolean ShouldSerializeTailImage() {
            return false;
        }
        #endregion

        #region AutoAdjustmentFont (自動調整字體)
        private bool autoAdjustmentFont = true;

        public bool AutoAdjustmentFont {
            get { return autoAdjustmentFont; }
            set { autoAdjustmentFont = value; }
        }

        private Boolean ShouldSerializeAutoAdjustmentFont() {
            return (!autoAdjustmentFont);
        }
        #endregion

        #region Active (啟動)
        private bool active = false;

        public bool Active {
            get { return active; }
            set {
                if (active != value) {
                    active = value;
                    Refresh();
                }
            }
        }

        private Boolean ShouldSerializeActive() {
            return (active);
        }
        #endregion

        #region Checked (是否被選中)
        private bool _checked = false;

        public bool Checked {
            get { return _checked; }
            set {
                // Every style stores the new state, but only Radio and Check swap the tail image
                // and repaint; other styles change nothing visible.
                if (_checked != value) {
                    _checked = value;
                    if (this.ItemStyle == ListItemStyle.Radio) {
                        _tailImage = _checked ? ImagesManager.Control.Radio_Checked : ImagesManager.Control.Radio_UnChecked;
                        this.Refresh();
                    }
                    else if (this.ItemStyle == ListItemStyle.Check) {
                        _tailImage = _checked ? ImagesManager.Control.List_Checked : ImagesManager.Control.List_UnChecked;
                        this.Refresh();
                    }
                }
            }
        }

        private Boolean ShouldSerializeChecked() {
            return (_checked);
        }
        #endregion

        #region 背景顏色
        private Color backColor = Color.Empty;

        /// <summary>
        /// Kept in this control's own field, which OnPaint clears the bitmap with when the row is
        /// not Active.
        /// </summary>
        public override Color BackColor {
            get { return backColor; }
            set { backColor = value; }
        }

        private Boolean ShouldSerializeBackColor() {
            return (this.BackColor != ThemesManager.Theme.ListBackClr);
        }

        #endregion

        #region 文字前景顏色
        private Boolean ShouldSerializeForeColor() {
            return (this.ForeColor != ThemesManager.Theme.ListHeadForeClr);
        }

        #endregion
        #endregion

        #region Fields
        /// <summary>
        /// Carries ListTailForeClr. It is shared by the second head row and by the tail text drawn in
        /// its default colour, and it is released in Dispose.
        /// </summary>
        protected Brush textBrush = null;
        #endregion

        #region Ctor
        public ucListItem() {
            // Layout is suspended while the defaults are applied and resumed without a layout
            // pass. ItemStyle is assigned last: because the field starts as None, assigning Next
            // counts as a change and loads the detail-arrow tail image.
            this.SuspendLayout();
            this.Font = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);
            this.Border = true;
            this.BackColor = ThemesManager.Theme.ListBackClr;
            this.BorderColor = ThemesManager.Theme.LightLineClr;
            this.BorderWidth = 1;
            this.ForeColor = ThemesManager.Theme.ListHeadForeClr;
            this.textBrush = new SolidBrush(ThemesManager.Theme.ListTailForeClr);
            this.ItemStyle = ListItemStyle.Next;            
            this.ResumeLayout(false); 
        }
        #endregion  

        #region 事件重寫
        protected override void OnMouseDown(MouseEventArgs e) {
            // Pressing lights the row through Active, and OnMouseUp clears it again. Both guards
            // also withhold the base events while the row is disabled, locked or styled None.
            if (this.Enabled && !this.Locked && this.ItemStyle != ListItemStyle.None) {
                this.Active = true;
                base.OnMouseDown(e);
            }
        }      

        protected override void OnMouseUp(MouseEventArgs e) {
            if (this.Enabled && !this.Locked && this.ItemStyle != ListItemStyle.None) {
                this.Active = false;
                base.OnMouseUp(e);
            }
        }

        protected override void OnClick(EventArgs e) {
            if (!this.Locked && this.ItemStyle != ListItemStyle.None) {
                base.OnClick(e);
            }
        }

        protected override void OnDoubleClick(EventArgs e) {
            // A double click is routed through OnClick, so it is raised as an ordinary click under
            // the same Locked and None checks.
            OnClick(e);
        }

        protected override void OnTap(GestureEventArgs e) {
            if (!this.Locked && this.ItemStyle != ListItemStyle.None) {
                //Sound
                Utils.TouchingSound();
                //Active
                this.Active = false;

                base.OnTap(e);
            }
        }

        protected override void OnDoubleTap(GestureEventArgs e) {
            if (!this.Locked && this.ItemStyle != ListItemStyle.None) {
                //Sound
                Utils.TouchingSound();

                base.OnDoubleTap(e);
            }
        }

        protected override void OnHold(GestureEventArgs e) {
            if (!this.Locked && this.ItemStyle != ListItemStyle.None) {
                //Sound
                Utils.TouchingSound();

                base.OnHold(e);
            }
        }

        protected override void OnPaint(PaintEventArgs e) {

            //绘制背景
            Bitmap bmp = new Bitmap(this.Width, this.Height) ;
            Graphics g = Graphics.FromImage(bmp);

            // The pressed state overrides BackColor with the theme's active button colour.
            g.Clear(Active ? ThemesManager.Theme.ButtonActivedBackClr : BackColor);

            //绘制边框
            if (Border) {
                Pen borderPen = new Pen(BorderColor, BorderWidth);
                if (TopBorder)
                    g.DrawLine(borderPen, 0, (BorderWidth + 1) / 2, Width, (BorderWidth + 1) / 2);

                g.DrawLine(borderPen, 0, Height - (BorderWidth + 1) / 2, Width, Height - (BorderWidth + 1) / 2);
                borderPen.Dispose();
            }

            //调用绘制方法
            if (OnDrawItem != null) {
                OnDrawItem(this, g);
            }
            else {
                //绘制头部
                OnDrawListHead(g);
                //绘制尾部
                DrawListTail(g);
            }

            //绘制选中边框---added 2011-06-08
            if (Selected) {
                // Inset by one pixel on each side, with 24-pixel corner radii, so the two-pixel
                // outline stays inside the client area.
                GraphicsHelper.DrawHollowRoundRectangle(g, DashStyle.Solid, 2, ThemesManager.Theme.LabelBoxSelectedBorderClr,
                        new Rectangle(ClientRectangle.X + 1, ClientRectangle.Y + 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2), 24, 24);
            }

            //绘制最终结果
            e.Graphics.DrawImage(bmp, 0, 0);

            g.Dispose();
            bmp.Dispose();
        }
        #endregion

        #region 处理方法
        public void OnDrawListHead(Graphics g) {
            int headX = 4;
            int headY = 0;
            int headWidth = 0;
            int headHeight = 0;

            //动态计算头部图片的起始位置
            if (HeadImageVisible) {
                if (HeadImage != null) {
                    Rectangle imageRectangle = new Rectangle(headX, (Height - HeadImage.Height) / 2, HeadImage.Width, HeadImage.Height);
                    GraphicsHelper.DrawImageWithDefaultColorKey(g, HeadImage, imageRectangle, new Rectangle(0, 0, HeadImage.Width, HeadImage.Height));
                    headX += HeadImage.Width + 10;
                }
                else
                    headX += 50 + 10;
                headWidth = Width - headX;
            }
            else {
                headX = 8;
                if (string.IsNullOrEmpty(TailText))
                    headWidth = Width - 20;
                else
                    headWidth = Width / 2;
            }

            //绘制头部文字   
            string headStrValue = this.HeadText;
            SizeF headStrValueSize = SizeF.Empty;
            #region 动态计算文字高度
            int fontHeight = 0;
            bool isBlankHeadStrValue = string.IsNullOrEmpty(headStrValue);
            // Measuring a single space gives the line height even when there is no head text, so
            // the vertical layout stays stable.
            if (isBlankHeadStrValue)
                fontHeight = (int)(g.MeasureString(" ", this.Font).Height);
            else {
                headStrValueSize = g.MeasureString(headStrValue, this.Font);
                fontHeight = (int)(headStrValueSize.Height);
            }
            //计算出头部文字的高度，并以此动态计算垂直放置的位置
            if (!string.IsNullOrEmpty(this.HeadSecondRowText))
                headY = (Height / 2 - fontHeight) / 2;
            else {
                if (headTextAlign == VerticalAlignment.Top)
                    headY = 4;
                else if (headTextAlign == VerticalAlignment.Middle)
                    headY = (Height - fontHeight) / 2;
                else//.Bottom
                    headY = Height - fontHeight - 4;
            }
            #endregion

            Rectangle headTextRectangle = new Rectangle(headX, headY, headWidth, fontHeight);
            if (!string.IsNullOrEmpty(headStrValue)) {
                #region 动态进行文字大小的缩放
                bool fontHasNewed = false;
                Font headFont = this.Font;
                if (AutoAdjustmentFont) {
                    // Shrinks by one point until the text fits within 95% of the rectangle width
                    // and within the measured line height. The size check runs before each step,
                    // so a 16-point font can go down to 9 at most. this.Font is never disposed,
                    // because fontHasNewed is false on the first step; each later intermediate
                    // font is disposed once replaced.
                    while (headStrValueSize.Width > (headTextRectangle.Width * 0.95f) || headStrValueSize.Height > fontHeight) {
                        if (headFont.Size < 10F) {
                            break;
                        }
                        Font oldFont = headFont;
                        headFont = new Font(headFont.Name, headFont.Size - 1, headFont.Style);
                        if (fontHasNewed) {
                            oldFont.Dispose();
                            oldFont = null;
                        }
                        fontHasNewed = true;
                        headStrValueSize = g.MeasureString(headStrValue, headFont);
                    }
                }
                #endregion

                StringFormat headFormat = new StringFormat();
                headFormat.Alignment = StringAlignment.Near;
                SolidBrush textSolidBrush = new SolidBrush(this.ForeColor);
                g.DrawString(headStrValue, headFont, textSolidBrush, headTextRectangle, headFormat);
                textSolidBrush.Dispose();
                headFormat.Dispose();

                // The final shrunken font is temporary and is disposed here, after drawing.
                if (fontHasNewed) {
                    headFont.Dispose();
                    headFont = null;
                }
            }

            //绘制头部附加信息
            if (!string.IsNullOrEmpty(this.HeadSecondRowText)) {
                headY += Height / 2;

                // The second row is drawn at a point, not in a rectangle, using the unscaled
                // control font and the shared textBrush.
                g.DrawString(this.HeadSecondRowText, this.Font, this.textBrush, headX, headY);
            }
        }

        protected void DrawListTail(Graphics gImage) {
            bool hasTail = !string.IsNullOrEmpty(TailText);
            bool hasAddTail = !string.IsNullOrEmpty(TailAdditionalText);

            // Tail text always occupies the right half, starting at the horizontal centre.
            int tailX = Width / 2;//尾部文字从控件中间开始
            int tailWidth = 0;//尾部最大宽度
            //绘制图片
            if (_tailImage != null) {
                // The tail image is placed one pixel from the right edge and centred vertically,
                // and the text area then stops 7 pixels before it. For example, Width 400 with a
                // 30-pixel image puts the image at x 369 and ends the text at 362. Without an
                // image the text ends at Width - 10.
                tailWidth = Width - 1 - _tailImage.Width;
                Rectangle imageRect = new Rectangle(tailWidth, (Height - _tailImage.Height) / 2, _tailImage.Width, _tailImage.Height);
                GraphicsHelper.DrawImageWithDefaultColorKey(gImage, _tailImage, imageRect, new Rectangle(0, 0, _tailImage.Width, _tailImage.Height));
                tailWidth -= 7;
            }
            else
                tailWidth = Width - 10;

            // Returns only after the tail image has been drawn, so a row with an arrow or check
            // mark but no tail text still shows the image.
            if (!hasTail && !hasAddTail) return;

            //绘制电话薄中最后编辑日期以及辅助信息
            Rectangle tailTextRect = Rectangle.Empty;
            Rectangle addTailTextRect = Rectangle.Empty;
            // A single text gets the full height. With both texts, the additional text takes the
            // top half from y 4 and the tail text the bottom half minus 4. For example, Height 80
            // gives 4..44 and 40..76.
            if (!hasAddTail)
                tailTextRect = new Rectangle(tailX, 0, tailWidth - tailX, Height);
            else if (!hasTail)
                addTailTextRect = new Rectangle(tailX, 0, tailWidth - tailX, Height);
            else {
                addTailTextRect = new Rectangle(tailX, 4, tailWidth - tailX, Height / 2);
                tailTextRect = new Rectangle(tailX, Height / 2, tailWidth - tailX, Height / 2 - 4);
            }

            //绘制尾部文字
            StringFormat format = new StringFormat();
            // Texts are right-aligned against the image or edge and centred vertically within
            // their rectangles.
            format.Alignment = StringAlignment.Far;
            format.LineAlignment = StringAlignment.Center;

            //绘制尾列文字
            if (hasTail) {

                Font txtFont = this.TextFont;
                bool fontHasNewed = false;
                SizeF strSize = gImage.MeasureString(TailText, txtFont);
                if (AutoAdjustmentFont) {
                    // Shrinks by one point while the text is wider than 95% of its rectangle. The
                    // check runs before each step, so a 14-point TextFont stops at 8. If the text
                    // is still too wide at that size, the rectangle is widened to start at x 4
                    // instead, and the text is not measured again.
                    while (strSize.Width > tailTextRect.Width * 0.95f) {
                        if (txtFont.Size < 9F) {
                            tailTextRect.X = 4;
                            tailTextRect.Width = tailWidth - tailTextRect.X;
                            break;
                        }

                        Font oldFont = txtFont;
                        txtFont = new Font(txtFont.Name, txtFont.Size - 1, txtFont.Style);
                        if (fontHasNewed) {
                            oldFont.Dispose();
                            oldFont = null;
                        }
                        fontHasNewed = true;
                        strSize = gImage.MeasureString(TailText, txtFont);
                    }
                }

                // The shared textBrush already carries the default tail colour, so a temporary
                // brush is created only for a custom TailTextColor.
                if(TailTextColor == ThemesManager.Theme.ListTailForeClr)
                    gImage.DrawString(TailText, txtFont, this.textBrush, tailTextRect, format);
                else
                    using (SolidBrush tailBrush = new SolidBrush(TailTextColor))
                        gImage.DrawString(TailText, txtFont, tailBrush, tailTextRect, format);

                if (fontHasNewed) {
                    txtFont.Dispose();
                    txtFont = null;
                }
            }

            if (hasAddTail) {

                Font txtFont = this.TextFont;
                bool fontHasNewed = false;
                SizeF strSize = gImage.MeasureString(TailAdditionalText, txtFont);
                if (AutoAdjustmentFont) {
                    // Same shrinking and widening rule as for the tail text, applied to the
                    // additional text's own rectangle.
                    while (strSize.Width > addTailTextRect.Width * 0.95f) {
                        if (txtFont.Size < 9F) {
                            addTailTextRect.X = 4;
                            addTailTextRect.Width = tailWidth - addTailTextRect.Left;
                            break;
                        }

                        Font oldFont = txtFont;
                        txtFont = new Font(txtFont.Name, txtFont.Size - 1, txtFont.Style);
                        if (fontHasNewed) {
                            oldFont.Dispose();
                            oldFont = null;
                        }
                        fontHasNewed = true;
                        strSize = gImage.MeasureString(TailAdditionalText, txtFont);
                    }
                }

                using (SolidBrush addTailBrush = new SolidBrush(TailAdditionalTextColor))
                    gImage.DrawString(TailAdditionalText, txtFont, addTailBrush, addTailTextRect, format);

                if (fontHasNewed) {
                    txtFont.Dispose();
                    txtFont = null;
                }
            }
            format.Dispose();
        }
        #endregion
        #region 方法以及事件重寫
        protected override void OnPaintBackground(PaintEventArgs e) {
            //屏蔽掉基類
        }
        #endregion

        #region 事件
        public delegate void OnDrawItemHandler(ucListItem listItem, Graphics g);

        public event OnDrawItemHandler OnDrawItem;
        #endregion

        protected override void Dispose(bool disposing) {
            try {
                // Text and image references are dropped without disposing the images, which stay
                // with whoever supplied them. The shared textBrush is disposed. textFont is
                // disposed unless the control is in design mode or the font is one of the theme's
                // static fonts. Exceptions during cleanup are swallowed, and base.Dispose always
                // runs in finally.
                if (disposing) {     
                    this.bindingObject = null;
                    this.headImage = null;
                    this._tailImage = null;
                    this.headText = string.Empty;
                    this.tailText = string.Empty;
                    this.localizableHeadTextKeyword = string.Empty;
                    this.tailAdditionalText = string.Empty;
                    //remove fonts
                    if (this.textBrush != null) {
                        this.textBrush.Dispose();
                        this.textBrush = null;
                    }

                    if (!ucListItem.IsDesignMode && this.textFont != null && !ThemesManager.Theme.StaticFontList.Contains(this.textFont)) {
                        this.textFont.Dispose();
                        this.textFont = null;
                    }
                }
            }
            catch {
                
            }
            finally {
                base.Dispose(disposing);//调用父类
            }
        }
    }
}
