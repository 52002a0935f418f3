/*
 * Draws a rounded button with a head line of text, an optional smaller second line, and up to two
 * images in the lower band. Everything is composed in an off-screen bitmap and copied to the
 * screen in one step. The Active flag links input to painting: mouse down and hold set it, mouse
 * up and tap clear it, and each change triggers Refresh so OnPaint switches to the active colours.
 * Locked blocks the mouse, click, tap and hold handlers. Several properties are kept out of
 * designer code, and others are written only when they differ from their defaults.
 */
using SOLVIZA.Resources;
using System;
using System.Windows.Forms;
using System.Drawing;
using XmasCE.OS;

namespace SOLVIZA.Windows.Forms
{
    public class ucImageButton : ucBaseControl
    {
        /// <summary>
        /// Read from the theme once, when the class is initialised. Color is a struct, so every
        /// instance keeps that captured value.
        /// </summary>
        private static System.Drawing.Color SelectedBorderColor = ThemesManager.Theme.LabelBoxSelectedBorderClr;

        /// <summary>
        /// The constructor assigns this theme colour, so ForeColor is written to designer code only
        /// when it has been changed from it.
        /// </summary>
        private bool ShouldSerializeForeColor()
        {
            return ForeColor != ThemesManager.Theme.LabelBoxHeadTextForeClr;
        }

        /// <summary>
        /// Fills the rounded body in OnPaint whenever the button is not Active; the theme's active
        /// colour replaces it while Active.
        /// </summary>
        private System.Drawing.Color _BoxBackColor = ThemesManager.Theme.LabelBoxBackColor;

        /// <summary>
        /// 获取或设置按钮背景色
        /// </summary>
        public System.Drawing.Color BoxBackColor
        {
            get { return _BoxBackColor; }
            set { _BoxBackColor = value; }
        }
        private bool ShouldSerializeBoxBackColor()
        {
            return false;
        }


        /// <summary>
        /// Inset applied to both the left and right sides of the text bands: with the defaults, the
        /// band width is 360 - 2*10 = 340.
        /// </summary>
        private int textPadding = 10;
        /// <summary>
        /// 获取或者设置按钮内文字到按钮边的宽度
        /// </summary>
        /// <value>The text padding.</value>
        public int TextPadding
        {
            get { return textPadding; }
            set { textPadding = value; }
        }

        private bool ShouldSerializeTextPadding()
        {
            return false;
        }

        /// <summary>
        /// Height of the head-text band at the top. The second-text band and both images use the
        /// rest of the height: 60 - 30 = 30 pixels with the constructor's size.
        /// </summary>
        private int textHeight = 30;
        /// <summary>
        /// 获取或者设置按钮上面文字的高度
        /// </summary>
        /// <value>The height of the text.</value>
        public int TextHeight
        {
            get { return textHeight; }
            set { textHeight = value; }
        }


        private bool active = false;
        /// <summary>
        /// 获取或设置按钮是否处理活动状态
        /// </summary>
        /// <value><c>true</c> if active; otherwise, <c>false</c>.</value>
        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                // Repaints only on a real change, so repeated sets from mouse and gesture handlers
                // do not redraw needlessly.
                if (active != value)
                {
                    active = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Active is persisted only when true, its non-default value.
        /// </summary>
        private bool ShouldSerializeActive()
        {
            return active;
        }


        /// <summary>
        /// Passed straight to GraphicsHelper.DrawString for both text lines, together with
        /// IsEllipsis.
        /// </summary>
        private bool autoAdjustmentFont = true;
        /// <summary>
        /// 获取或者设置控件的属性
        /// 当控件有自适应字体性质的时候，此属性无效
        /// </summary>
        /// <value>
        /// <c>true</c> if [auto adjustment font]; otherwise, <c>false</c>.
        /// </value>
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
        /// 获取或者设置控件是否显示不完整的字符
        /// 为false：的时候自动缩小字体
        /// 为true：的时候自动截取字符后显示
        /// </summary>
        /// <value><c>true</c> if this instance is ellipsis; otherwise, <c>false</c>.</value>
        public bool IsEllipsis
        {
            get { return isEllipsis; }
            set { isEllipsis = value; }
        }
        private bool ShouldSerializeIsEllipsis()
        {
            return isEllipsis;
        }

        private Alignment _textAlignment = Alignment.MiddleCenter;
        /// <summary>
        /// 获取或者设置文字对齐方式
        /// </summary>
        /// <value>The alignment.</value>
        public Alignment TextAlignment
        {
            get { return _textAlignment; }
            set { _textAlignment = value; }
        }
        private bool ShouldSerializeTextAlignment()
        {
            return false;
        }

        private Image image = null;
        /// <summary>
        /// 获取或者设置按钮上的图片
        /// </summary>
        public Image Image
        {
            get { return image; }
            // Image, SecondImage, ShowImageEnable and SecondText repaint at once when set.
            // BoxBackColor, TextPadding, TextHeight and TextAlignment wait for the next paint.
            set { image = value; Refresh(); }
        }
        private bool ShouldSerializeImage()
        {
            return false;
        }

        private Image secondImage = null;
        /// <summary>
        /// 获取或者设置按钮上的图片
        /// </summary>
        public Image SecondImage
        {
            get { return secondImage; }
            set { secondImage = value; Refresh(); }
        }
        private bool ShouldSerializeSecondImage()
        {
            return false;
        }
        
        private bool showImageEnable = false;
        /// <summary>
        /// 获取或设置按钮是否显示图片
        /// </summary>
        public bool ShowImageEnable
        {
            get { return showImageEnable; }
            set { showImageEnable = value; Refresh(); }
        }
        private bool ShouldSerializeShowImageEnable()
        {
            return false;
        }

        private string secondText = string.Empty;
        /// <summary>
        /// 获取或者设置按钮上下两个文字中的下边文字
        /// </summary>
        public string SecondText
        {
            get { return secondText; }
            set { secondText = value; Refresh(); }
        }
        private bool ShouldSerializeSecondText()
        {
            return false;
        }
         
        /// <summary>
        /// base.Dispose sits in finally so the base cleanup runs even if the disposing branch
        /// throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                }
            }
            catch { }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region 构造函数
        public ucImageButton()
        {            
            // With this size and the default TextHeight of 30, the head band and the second band
            // each get 30 pixels.
            Size = new System.Drawing.Size(360, 60);
            Font = new Font("Lucida Sans Unicode", 16f, FontStyle.Bold);
            BackColor = ThemesManager.Theme.WorkspaceBackClr;
            ForeColor = ThemesManager.Theme.LabelBoxHeadTextForeClr;
        }
        #endregion

        //鼠标按下
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // When disabled or Locked, the press neither highlights the button nor reaches the
            // base handler.
            if (Enabled && !Locked)
            {
                Active = true;
                base.OnMouseDown(e);
            }
        }

        //鼠标弹起
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Enabled && !Locked)
            {
                Active = false;
                base.OnMouseUp(e);
            }
        }

        //鼠标单击
        protected override void OnClick(System.EventArgs e)
        {
            // Only Locked is checked here; the double-click override also routes through this
            // method.
            if (!Locked)            
            {
                base.OnClick(e);
            }
        }

        /// <summary>
        /// The sound and the base tap run only when TappedEvent has subscribers. Active is cleared
        /// in both cases, so the highlight left by a press or a hold never sticks after a tap.
        /// </summary>
        protected override void OnTap(GestureEventArgs e)
        {
            if (!Locked)
            {
                if (TappedEvent != null)
                {
                    Utils.TouchingSound();
                    Active = false;
                    base.OnTap(e);
                }
                Active = false;
            }
        }

        /// <summary>
        /// A hold marks the button active and leaves it that way until a mouse up or a tap clears
        /// it.
        /// </summary>
        protected override void OnHold(GestureEventArgs e)
        {
            if (!Locked)
            {
                Utils.TouchingSound();
                Active = true; 
                base.OnHold(e);
            }
        }

        /// <summary>
        /// The second click of a quick pair is raised as an ordinary Click, still subject to
        /// Locked.
        /// </summary>
        protected override void OnDoubleClick(EventArgs e)
        {
            OnClick(e);
        }
                
        /// <summary>
        /// The local bitmap shadows the Image property inside this method. The graphics clip is the
        /// client rectangle, so drawing cannot spill past the control.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Bitmap image = new Bitmap(Width, Height);
            Graphics gp = Graphics.FromImage(image);
            System.Drawing.Region region = new Region(ClientRectangle);
            gp.Clip = region;            
                     
            // With Width 360, Height 60 and the defaults, the head band is (10,0,340,30) and the
            // second band is (10,30,340,30).
            int textWidth = Width - TextPadding * 2;
            Rectangle headTextRect = new Rectangle(TextPadding, 0, textWidth, TextHeight);
            Rectangle secondTextRect = new Rectangle(TextPadding, textHeight, textWidth, Height - textHeight);

            // BackColor shows only outside the rounded corners. The body is filled and outlined in
            // one colour: the theme's active colour while Active, otherwise BoxBackColor.
            gp.Clear(BackColor);
            System.Drawing.Color penColor = Active ? ThemesManager.Theme.LabelBoxActivedBackColor : BoxBackColor;
            Native.RoundRect(gp, System.Drawing.Drawing2D.DashStyle.Solid, 1, penColor, penColor, new Rectangle(0, 0, Width, Height),
                8, 8);

            string txt = Text;
            if (!string.IsNullOrEmpty(txt))
            {
                System.Drawing.Color textColor;
                if (Enabled)
                {
                    // Disabled overrides Active: a disabled button always uses the theme's
                    // disabled text colour.
                    textColor = Active ? ThemesManager.Theme.LabelBoxTextActivedForeClr : ForeColor;
                }
                else
                    textColor = ThemesManager.Theme.LabelBoxTextDisabledForeClr;
                // Only MiddleLeft and BottomLeft move the head band; with Height 60 they put its
                // top at (60-30)/2 = 15 and 60-30 = 30. Other alignments keep the band at the top,
                // and the text inside it is always drawn MiddleLeft.
                if (_textAlignment == Alignment.MiddleLeft)
                    headTextRect = new Rectangle(TextPadding, (Height - textHeight) / 2, textWidth, TextHeight);
                if (_textAlignment == Alignment.BottomLeft)
                    headTextRect = new Rectangle(TextPadding, Height - textHeight, textWidth, TextHeight);

                GraphicsHelper.DrawString(gp, txt, this.Font, textColor, headTextRect,
                    Alignment.MiddleLeft, AutoAdjustmentFont, IsEllipsis);
            }

            if (!string.IsNullOrEmpty(secondText))
            {
                System.Drawing.Color textColor;
                if (Enabled)
                {
                    textColor = Active ? ThemesManager.Theme.LabelBoxTextActivedForeClr : ForeColor;
                }
                else
                    textColor = ThemesManager.Theme.LabelBoxTextDisabledForeClr;
                // The second line uses a fixed 11pt bold font, created and disposed on each paint,
                // and the same colour rules as the head text.
                Font wFont = new Font("Lucida Sans Unicode", 11f, FontStyle.Bold);
                GraphicsHelper.DrawString(gp, secondText, wFont, textColor, secondTextRect,
                    Alignment.MiddleLeft, AutoAdjustmentFont, IsEllipsis);
                wFont.Dispose();
            }
            // Images appear only when ShowImageEnable is true. The first image is right-aligned
            // and vertically centred in the second band.
            if (showImageEnable && Image != null)
            {
                GraphicsHelper.DrawImageWithDefaultColorKey(gp, Image, secondTextRect, Alignment.MiddleRight);
            }
            if (showImageEnable && secondImage != null)
            {
                // The second image sits on the bottom edge and ends just left of the first image.
                // With a band width of 340 and a 40-pixel Image, its rectangle is 300 wide and
                // ends at x = 310.
                int addWidth = Image == null ? 0 : Image.Width;
                Rectangle secondImageRect = new Rectangle(secondTextRect.X, Height - secondImage.Height, secondTextRect.Width - addWidth, secondImage.Height);
                GraphicsHelper.DrawImageWithDefaultColorKey(gp, SecondImage, secondImageRect, Alignment.MiddleRight);
            }
            // The selection frame is drawn last and inset by one pixel, so it lies over the text
            // and images.
            if (Selected)
            {
                GraphicsHelper.DrawHollowRoundRectangle(gp, System.Drawing.Drawing2D.DashStyle.Solid, 2, SelectedBorderColor,
                    new Rectangle(ClientRectangle.X + 1, ClientRectangle.Y + 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2),
                    24, 24);
            }
            // The bitmap, its graphics and the clip region are created on every paint and released
            // right after the single copy to the screen.
            e.Graphics.DrawImage(image, 0, 0);
            image.Dispose();
            image = null;
            gp.Dispose();
            gp = null;
            region.Dispose();
        }

        /// <summary>
        /// Left empty because OnPaint clears and covers the whole client area itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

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
