/*
 * A toolbar button that paints its whole face into an off-screen bitmap, in this order: background
 * by state, image placed by TextImageRelation, optional image borders on any side, a rounded focus
 * frame, then text fitted into the space the image leaves, and finally optional darkening. When
 * enabled and not grayed, it tells an active or focused look apart from a normal or transparent
 * one. Otherwise it draws a gray copy of the image and uses the theme's disabled text color. The
 * four border flags and two border images drive both the border drawing and the inset of the focus
 * frame.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using XmasCE.OS;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// 三个状态的按钮
    /// </summary>
    public class ucToolButton : ucButton
    {
        private bool _isUpBorder = false;
        public bool IsUpBorder
        {
            get { return _isUpBorder; }
            set { _isUpBorder = value; }
        }

        /// <summary>
        /// The designer writes each border flag only when it is true; the image and color
        /// properties below are never serialized.
        /// </summary>
        private bool ShouldSerializeIsUpBorder()
        {
            return this.IsUpBorder;
        }

        private bool _isDownBorder = false;
        public bool IsDownBorder
        {
            get { return _isDownBorder; }
            set { _isDownBorder = value; }
        }

        private bool ShouldSerializeIsDownBorder()
        {
            return this.IsDownBorder;
        }

        private bool _isLeftBorder = false;
        public bool IsLeftBorder
        {
            get { return _isLeftBorder; }
            set { _isLeftBorder = value; }
        }

        private bool ShouldSerializeIsLeftBorder()
        {
            return this.IsLeftBorder;
        }

        private bool _isRightBorder = false;
        public bool IsRightBorder
        {
            get { return _isRightBorder; }
            set { _isRightBorder = value; }
        }

        private bool ShouldSerializeIsRightBorder()
        {
            return this.IsRightBorder;
        }
        public ucToolButton()
            : base()
        {

        }
        protected Image borderUDImage = Resources.ImagesManager.Line.BorderUpDownLine;
        public Image BorderUDIImage
        {
            get { return borderUDImage; }
            set
            {
                // Null and the current image are ignored, so the button repaints only on a real
                // change.
                if (borderUDImage != value && value != null)
                {
                    borderUDImage = value;
                    this.Refresh();
                }

            }
        }
        public bool ShouldSerializeBorderUDIImage()
        {
            return false;
        }
        protected Image borderLRImage = Resources.ImagesManager.Line.BorderLeftRightLine;
        public Image BorderLRImage
        {
            get { return borderLRImage; }
            set
            {
                if (borderLRImage != value && value != null)
                {
                    borderLRImage = value;
                    this.Refresh();
                }
            }
        }
        public bool ShouldSerializeBorderLRImage()
        {
            return false;
        }
        /// <summary>
        /// Used only when TransParent is set and the button is enabled, not grayed, and neither
        /// active nor focused.
        /// </summary>
        protected Color? transParentBackColor = null;
        public Color? TransParentBackColor
        {
            get { return transParentBackColor; }
            set { transParentBackColor = value; }
        }
        private bool ShouldSerializeTransParentBackColor()
        {
            return false;
        }
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            Bitmap bitmap = new Bitmap(this.Width, this.Height);
            Graphics g = Graphics.FromImage(bitmap);
            Region coreRect = new Region(ClientRectangle);
            g.Clip = coreRect;
            Color newForeColor = this.ForeColor;
            // Starts as the full client area; placing an image overwrites it with the area left
            // for the text, which the text layout below uses.
            Rectangle newClientRect = this.ClientRectangle;

            if (this.Enabled && !isGrayed)
            {
                if (Active || Focused)
                {
                    g.Clear(this.ActivedBackColor);
                }
                else
                {
                    if (TransParent)
                    {
                        GraphicsHelper.DrawBackground(g, this);
                        // Clear fills the whole bitmap, so a set TransParentBackColor completely
                        // covers the parent background just drawn.
                        if (TransParentBackColor.HasValue)
                        {
                            g.Clear(TransParentBackColor.Value);
                        }
                    }
                    else
                    {
                        g.Clear(this.BackColor);
                    }

                }
                if (Active || Focused)
                {
                    // ActiveImage is preferred while the button is active or focused, falling back
                    // to Image.
                    if (ActiveImage != null)
                    {
                        Rectangle rect = TextImageRelation.CalculateTextImageRelationRectangle(this.TextImageRelationStyle, ClientRectangle
                            , ActiveImage,out newClientRect,TextHeight);
                        GraphicsHelper.DrawImageWithDefaultColorKey(g, ActiveImage, rect, this.Alignment);
                    }
                    else if (Image != null)
                    {
                        Rectangle rect = TextImageRelation.CalculateTextImageRelationRectangle(this.TextImageRelationStyle,ClientRectangle,
                            Image,out newClientRect,TextHeight);
                        GraphicsHelper.DrawImageWithDefaultColorKey(g, Image,rect ,this.Alignment);
                    }
                }
                else
                {
                    if (this.Image != null)
                    {
                        Rectangle rect = TextImageRelation.CalculateTextImageRelationRectangle(this.TextImageRelationStyle, ClientRectangle
                            , Image, out newClientRect,TextHeight);
                        GraphicsHelper.DrawImageWithDefaultColorKey(g, Image, rect, this.Alignment);
                    }
                }
            }
            else
            {
                if (TransParent)
                    GraphicsHelper.DrawBackground(g, this);
                else
                    g.Clear(this.BackColor);
                newForeColor = Resources.ThemesManager.Theme.DisabledTextClr;
                if (Image != null)
                {
                    // A grayscale copy is made on each paint and disposed right after drawing.
                    Image disabledImg = Windows.Drawing.ImageConverter.ConvertToGrayWithoutDefaultKeyColor(Image);
                    Rectangle rect = TextImageRelation.CalculateTextImageRelationRectangle(this.TextImageRelationStyle, ClientRectangle
                        , Image,out newClientRect,TextHeight);
                    GraphicsHelper.DrawImageWithDefaultColorKey(g, disabledImg, rect, this.Alignment);
                    disabledImg.Dispose();
                }
            }
            //绘制边框
            if (_isUpBorder)
            {
                // Top and bottom borders span the full width at the image's height; left and right
                // borders span the full height at the image's width.
                GraphicsHelper.DrawImage(g, borderUDImage, new Rectangle(0, 0,
                    this.Width, borderUDImage.Height), Alignment.TopCenter);
            }
            if (_isDownBorder)
            {
                GraphicsHelper.DrawImage(g, borderUDImage, new Rectangle(0, this.Height - borderUDImage.Height,
                    this.Width, borderUDImage.Height), Alignment.BottomCenter);
            }
            if (_isLeftBorder)
            {
                GraphicsHelper.DrawImage(g, borderLRImage, new Rectangle(0, 0, borderLRImage.Width,
                    this.Height), Alignment.MiddleLeft);
            }
            if (_isRightBorder)
            {
                GraphicsHelper.DrawImage(g, borderLRImage, new Rectangle(this.Width - borderLRImage.Width, 0, borderLRImage.Width, this.Height),
                    Alignment.MiddleRight);
            }
            //绘制焦点
            if (this.Selected)
            {
                Color selectBorder = Resources.ThemesManager.Theme.LabelBoxSelectedBorderClr;
                // The focus frame is inset by 1 pixel and shrunk past any drawn border: for a
                // 100×40 button with top and left borders 2 pixels thick, it becomes x=3, y=3,
                // width 96, height 37.
                int x = this.ClientRectangle.X + 1;
                int y = this.ClientRectangle.Y+1;
                int width = this.ClientRectangle.Width - 2;
                int height = this.ClientRectangle.Height-1;
                if (IsUpBorder)
                {
                    y += borderUDImage.Height;
                    height -= borderUDImage.Height;
                }
                if (IsDownBorder)
                {
                    height -= borderUDImage.Height;
                }
                if (IsLeftBorder)
                {
                    x += borderLRImage.Width;
                    width -= borderLRImage.Width;
                }
                if (IsRightBorder)
                {
                    width -= borderLRImage.Width;
                }
                GraphicsHelper.DrawHollowRoundRectangle(g, DashStyle.Solid, 2, selectBorder,
                   new Rectangle(x, y, width, height), 24, 24);
            }
            //绘制文字
            string drawString = Text;
            if (TextVisible && !string.IsNullOrEmpty(drawString))
            {
                // Marks when drawFont is a font created here, so the control's own Font is never
                // disposed.
                bool needToDispose = false;
                Font drawFont = this.Font;
                // adjust font size.
                SizeF drawStringSize = e.Graphics.MeasureString(drawString, drawFont);
                if (AutoAdjustmentFont)
                {
                    // The font shrinks one point at a time until the text fits 95% of the text
                    // area, for example 190 pixels for a 200-pixel area. Below 10 points it stops
                    // shrinking and takes the size from Native.MeasureString within that 95% width
                    // instead. Sizes are measured on the screen Graphics while drawing goes to the
                    // bitmap.
                    while (drawStringSize.Width > newClientRect.Width * 0.95f)
                    {
                        //adjust fail and draw ext
                        if (drawFont.Size < 10)
                        {
                            Size size = Native.MeasureString(this.Handle, drawString,
                                new Rectangle(newClientRect.Left, newClientRect.Top, (int)(newClientRect.Width * 0.95f), newClientRect.Height), drawFont);
                            drawStringSize = new SizeF(size.Width, size.Height);
                            break;
                        }
                        else
                        {
                            Font lastDrawFont = drawFont;
                            drawFont = new Font(drawFont.Name, drawFont.Size - 1, drawFont.Style);
                            if (needToDispose)
                            {
                                lastDrawFont.Dispose();
                                lastDrawFont = null;
                            }

                            drawStringSize = e.Graphics.MeasureString(drawString, drawFont);
                            needToDispose = true;
                        }
                    }
                }
                StringFormat drawFormat = new StringFormat();
                drawFormat.FormatFlags = StringFormatFlags.NoClip;
                float startX;
                // startX is an offset inside the text area: 60-pixel text in a 100-pixel area
                // starts at 20 when centered and at 38 when right-aligned. Any offset below 2 is
                // raised to 2, so text wider than the area starts at the left margin.
                HorizontalAlignment hAlign = GraphicsHelper.HorizonAlign(Alignment);
                if (hAlign == HorizontalAlignment.Center)
                {
                    drawFormat.Alignment = StringAlignment.Center;
                    startX = (newClientRect.Width - drawStringSize.Width) / 2;
                }
                else if (hAlign == HorizontalAlignment.Left)
                {
                    drawFormat.Alignment = StringAlignment.Near;
                    startX = 2;
                }
                else
                {
                    drawFormat.Alignment = StringAlignment.Far;
                    startX = newClientRect.Width - drawStringSize.Width - 2;
                }
                //消除文字两边的的空白
                if (startX < 2)
                    startX = 2;
                drawFormat.LineAlignment = StringAlignment.Near;
                float startY;
                VerticalAlignment vAlign = GraphicsHelper.VerticalAlign(Alignment);
                // Unlike startX, startY has no lower limit, so middle alignment of text taller
                // than the area gives a negative offset.
                if (vAlign == VerticalAlignment.Middle)
                {
                    startY = (newClientRect.Height - drawStringSize.Height) / 2;
                }
                else if (vAlign == VerticalAlignment.Top)
                {
                    startY = 2;
                }
                else
                {
                    startY = newClientRect.Height - drawStringSize.Height - 2;
                }
                SolidBrush drawBrush = new SolidBrush(newForeColor);
                // The width is the measured text width, capped at the area width minus 4.
                RectangleF drawRect = new RectangleF(newClientRect.Left + startX, newClientRect.Top + startY,
                    newClientRect.Width-4 > drawStringSize.Width ? drawStringSize.Width : newClientRect.Width-4,
                    drawStringSize.Height);
                g.DrawString(drawString, drawFont, drawBrush, drawRect, drawFormat);//画文字
                drawBrush.Dispose();
                drawFormat.Dispose();
                if (needToDispose)
                    drawFont.Dispose();
            }
            if (Weakened)
            {
                // The darkened copy replaces the bitmap, and the original is disposed, so only one
                // bitmap is left to release at the end.
                Bitmap bitmapBefMakeDarker = bitmap;
                bitmap = Windows.Drawing.ImageConverter.MakeDarker(bitmapBefMakeDarker);
                bitmapBefMakeDarker.Dispose();
            }

            // A single DrawImage call puts the finished face on the screen.
            e.Graphics.DrawImage(bitmap, 0, 0);
            g.Dispose();
            bitmap.Dispose();
            coreRect.Dispose();
        }
        
    }
}
