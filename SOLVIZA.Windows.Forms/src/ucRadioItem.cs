/*
 * Implements a radio-style item that draws a checked or unchecked image beside its text, an
 * optional bottom rule and a selection frame. Setting Checked to true unchecks every other
 * ucRadioItem under the same Parent and raises CheckedChanged on this item; on touch input, a tap
 * is what sets it. Mouse down, move and up only toggle the Active highlight, using the last cursor
 * position so that dragging out of the control and back switches it off and on. Painting is
 * composed in an off-screen bitmap filled with the parent's back colour.
 */
using SOLVIZA.Resources;
using System;
using System.Drawing;
using System.Windows.Forms;
using XmasCE.OS;

namespace SOLVIZA.Windows.Forms
{
    public class ucRadioItem : ucBaseButton
    {

        /// <summary>
        /// Backing delegate for the explicit event accessors; the Checked setter invokes it.
        /// </summary>
        private EventHandler _CheckChanged = null;
        public event EventHandler CheckedChanged
        {
            add
            {
                _CheckChanged += value;
            }
            remove
            {
                _CheckChanged -= value;
            }
        }

        #region Description Property

        /// <summary>
        /// Controls where OnPaint places the text inside the area left by the image layout.
        /// </summary>
        private Alignment textAlignment = Alignment.MiddleCenter;
        /// <summary>
        /// 获取或设置一个值表示按钮文本对齐方式
        /// </summary>
        /// <value>The text alignment.</value>
        public Alignment TextAlignment
        {
            get { return textAlignment; }
            set { textAlignment = value; }
        }

        private bool ShouldSerializeTextAlignment()
        {
            return TextAlignment != Alignment.MiddleCenter;
        }

        /// <summary>
        /// Left edge of the area handed to the image and text layout. The image is then shifted a
        /// further 10 pixels right.
        /// </summary>
        private int paddingLeft = 2;
        /// <summary>
        /// 获取或设置一个值表示按钮左边与图像之间的间距
        /// </summary>
        public int PaddingLeft
        {
            get { return paddingLeft; }
            set { paddingLeft = value; }
        }

        private bool ShouldSerializePaddingLeft()
        {
            return false;
        }

        /// <summary>
        /// OnPaint picks between the two images by Checked. Setting either image does not repaint.
        /// </summary>
        private System.Drawing.Image checkedImage = ImagesManager.Control.Radio_Checked;
        /// <summary>
        /// 获取或设置按钮选中时的图像
        /// </summary>
        /// <value>The CheckedImage.</value>
        public System.Drawing.Image CheckedImage
        {
            get { return checkedImage; }
            set { checkedImage = value; }
        }

        private System.Drawing.Image unCheckedImage = ImagesManager.Control.Radio_UnChecked;
        /// <summary>
        /// 获取或设置按钮正常时的图像
        /// </summary>
        /// <value>The UnCheckedImage.</value>
        public System.Drawing.Image UnCheckedImage
        {
            get { return unCheckedImage; }
            set { unCheckedImage = value; }
        }


        private Alignment _imageAlignment = Alignment.MiddleCenter;
        /// <summary>
        /// 获取或者设置图片的对齐方式
        /// </summary>
        /// <value>The image alignment.</value>
        public Alignment ImageAlignment
        {
            get { return _imageAlignment; }
            set { _imageAlignment = value; }
        }

        private bool ShouldSerializeImageAlignment()
        {
            return ImageAlignment != Alignment.MiddleCenter;
        }

        /// <summary>
        /// True draws through the colour-key helper; false copies the whole image unchanged.
        /// </summary>
        private bool isImageTransparent = true;
        /// <summary>
        /// 获取或者设置图片是否进行透明处理
        /// </summary>
        /// <value><c>true</c> if this instance is image transparent; otherwise, <c>false</c>.</value>
        public bool IsImageTransparent
        {
            get { return isImageTransparent; }
            set { isImageTransparent = value; }
        }


        private TextImageRelationStyle textImageRelationStyle = TextImageRelationStyle.ImageBeforeText;
        /// <summary>
        /// 确定文本和图形的位置关系
        /// </summary>
        /// <value>The text image relation style.</value>
        public TextImageRelationStyle TextImageRelationStyle
        {
            get { return textImageRelationStyle; }
            set { textImageRelationStyle = value; }
        }

        private bool ShouldSerializeTextImageRelationStyle()
        {
            return TextImageRelationStyle != Forms.TextImageRelationStyle.ImageBeforeText;
        }

        /// <summary>
        /// Press highlight, set by mouse handlers. Only Active and Enabled change the text colour;
        /// the checked state shows only through the image.
        /// </summary>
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
                if (active != value)
                {
                    active = value;
                    Refresh();
                }
            }
        }

        private bool ShouldSerializeActive()
        {
            return active;
        }


        /// <summary>
        /// Both colours are read from the theme once, at class initialisation, and shared by all
        /// items.
        /// </summary>
        private static System.Drawing.Color textColor = ThemesManager.Theme.HighlightTextClr;

        private static System.Drawing.Color activeTextColor = ThemesManager.Theme.ActiveButtonColor;

        private bool _checked = false;
        /// <summary>
        /// 获取或设置按钮是否选中
        /// </summary>
        /// <value><c>true</c> if checked; otherwise, <c>false</c>.</value>
        public bool Checked
        {
            get
            {
                return _checked;
            }
            set
            {
                // Stores and repaints even when the value is unchanged. Clearing the flag raises
                // no event.
                _checked = value;
                Refresh();
                //如果是选中
                if (value)
                {
                    //同级
                    if (Parent != null)
                    {
                        // Only direct children of the same Parent form a group. Siblings are set
                        // to false, so this branch does not run for them and they raise no event.
                        for (int i = 0; i < Parent.Controls.Count; i++)
                        {
                            if (Parent.Controls[i] is ucRadioItem && !Parent.Controls[i].Equals(this))
                                (Parent.Controls[i] as ucRadioItem).Checked = false;
                        }
                    }        
                    //Raise event
                    if (_CheckChanged != null)
                        _CheckChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Checked is persisted only when true.
        /// </summary>
        private bool ShouldSerializeChecked()
        {
            return Checked;
        }


        /// <summary>
        /// Draws a horizontal rule along the bottom edge, not a full frame.
        /// </summary>
        private bool border = true;
        /// <summary>
        /// 获取或设置一个值表示是否绘制父容器
        /// </summary>
        public bool Border
        {
            get { return border; }
            set { border = value; }
        }

        private bool ShouldSerializeBorder()
        {
            return !border;
        }

        /// <summary>
        /// The rule's centre is placed at Height - (BorderWidth + 1) / 2 so its thickness stays
        /// inside: width 1 gives Height - 1, and width 3 gives Height - 2.
        /// </summary>
        private int borderWidth = 1;
        /// <summary>
        /// 获取或设置一个值表示父容器边框的宽度
        /// </summary>
        public int BorderWidth
        {
            get { return borderWidth; }
            set { borderWidth = value; }
        }

        private bool ShouldSerializeBorderWidth()
        {
            return BorderWidth != 1;
        }

        private System.Drawing.Color borderColor = ThemesManager.Theme.LineClr;
        /// <summary>
        /// 获取或设置一个值表示父容器边框的颜色
        /// </summary>
        public System.Drawing.Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; }
        }

        private bool ShouldSerializeBorderColor()
        {
            return borderColor != ThemesManager.Theme.LineClr;
        }
        #endregion

        /// <summary>
        /// Position of the previous mouse event, set on press and updated on each move. It lets
        /// OnMouseMove detect crossing the control's edge.
        /// </summary>
        int lastCursorCoordinateX = 0;
        int lastCursorCoordinateY = 0;

        //鼠标按下
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (Enabled && !Locked)
            {
                lastCursorCoordinateX = e.X;
                lastCursorCoordinateY = e.Y;
                Active = true;
                base.OnMouseDown(e);
            }
        }

        //鼠标移动
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (Enabled && !Locked)
            {
                // Active changes only when the pointer crosses the edge. A move from (5,5) to
                // (-3,5) leaves the client area and clears Active, and moving back in sets it
                // again.
                if (ClientRectangle.Contains(e.X, e.Y) != ClientRectangle.Contains(lastCursorCoordinateX, lastCursorCoordinateY))
                {
                    if (ClientRectangle.Contains(e.X, e.Y))
                        Active = true;
                    else
                        Active = false;
                }
                lastCursorCoordinateX = e.X;
                lastCursorCoordinateY = e.Y;
                base.OnMouseMove(e);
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

        /// <summary>
        /// A tap checks the item, which unchecks its siblings. Only Locked is tested here, not
        /// Enabled.
        /// </summary>
        protected override void OnTap(GestureEventArgs e)
        {
            if (!Locked)
            {
                Utils.TouchingSound();
                Checked = true;
                base.OnTap(e);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Bitmap image = new Bitmap(Width, Height);
            Graphics gp = Graphics.FromImage(image);
            System.Drawing.Color textClr = System.Drawing.Color.Empty, currentClr = System.Drawing.Color.Empty;

            // Taking the parent's colour makes the item blend into its container; painting needs a
            // Parent.
            System.Drawing.Color backgroundColor = Parent.BackColor;
            if (Enabled)
            {
                if (Active)
                {
                    textClr = activeTextColor;
                }
                else if (Checked)
                {
                    textClr = textColor;
                }
                else
                {
                    textClr = textColor;
                }
            }
            else
            {
                textClr = ThemesManager.Theme.DisabledTextClr;
            }
            gp.Clear(backgroundColor);
            Rectangle textRect = ClientRectangle;
            Image img = Checked ? checkedImage : unCheckedImage;

            if (img != null)
            {
                bool isDisposeImage = false;
                // A disabled item draws a grayscale copy of the image. Only that copy is disposed
                // afterwards, so the stored images stay intact.
                if (!Enabled)
                {
                    Bitmap tempImage = SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGray(img);
                    img = tempImage;
                    isDisposeImage = true;
                }

                // The layout helper returns the image rectangle and writes the remaining space
                // into textRect. The image is then moved 10 pixels right.
                Rectangle imageRect = TextImageRelation.CalculateTextImageRelationRectangle(TextImageRelationStyle,
                    new Rectangle(paddingLeft, 0, Width - PaddingLeft, Height), img, out textRect);
                imageRect = new Rectangle(imageRect.X + 10, imageRect.Y, imageRect.Width, imageRect.Height);

                if (isImageTransparent)
                    GraphicsHelper.DrawImageWithDefaultColorKey(gp, img, imageRect, ImageAlignment);
                else
                    GraphicsHelper.DrawImage(gp, img, imageRect, new Rectangle(0, 0, img.Width, img.Height),
                        ImageAlignment, null);

                if (isDisposeImage)
                    img.Dispose();
            }
            if (Border)
            {
                Pen borderPen = new Pen(BorderColor, BorderWidth);
                gp.DrawLine(borderPen, 0, Height - (BorderWidth + 1) / 2, Width, Height - (BorderWidth + 1) / 2);
                borderPen.Dispose();
            }

            Rectangle strRect = textRect;
            HorizontalAlignment halign = GraphicsHelper.HorizonAlign(TextAlignment);
            VerticalAlignment valign = GraphicsHelper.VerticalAlign(TextAlignment);
            if (!String.IsNullOrEmpty(Text))
            {
                string text = Text;
                Size size = Native.MeasureString(Handle, text, textRect, Font);
                int x, y;

                StringFormat format = new StringFormat();
                format.FormatFlags = StringFormatFlags.NoWrap;
                if (halign == HorizontalAlignment.Center)
                {
                    format.Alignment = StringAlignment.Center;
                    // The +10 follows the image's shift. With textRect left 50, width 300 and text
                    // 100 wide, x is 160 when centred, 59 when left and 232 when right. Text wider
                    // than the area is pulled back to textRect.Left.
                    x = textRect.Left + (textRect.Width - size.Width) / 2 + 10;
                }
                else if (halign == HorizontalAlignment.Left)
                {
                    format.Alignment = StringAlignment.Near;
                    x = textRect.Left + 4 + 5;
                }
                else
                {
                    format.Alignment = StringAlignment.Far;
                    x = textRect.Left + textRect.Width - size.Width - 4 - 4 - 10;
                }
                if (x < textRect.Left)
                    x = textRect.Left;
                format.LineAlignment = StringAlignment.Near;
                if (valign == VerticalAlignment.Middle)
                {
                    y = textRect.Top + (textRect.Height - size.Height) / 2;
                }
                else if (valign == VerticalAlignment.Top)
                {
                    y = textRect.Top + 4;
                }
                else
                {
                    y = textRect.Top + textRect.Height - size.Height - 4;
                }
                // The text width is capped at textRect's width, so longer text is clipped rather
                // than wrapped (NoWrap).
                strRect = new Rectangle(x, y, strRect.Width > size.Width ? size.Width : strRect.Width, size.Height);

                SolidBrush brush = new SolidBrush(textClr);
                gp.DrawString(text, Font, brush, strRect, format);
                brush.Dispose();
                format.Dispose();
            }
            // The selection frame goes on top, inset by one pixel.
            if (Selected)
            {
                GraphicsHelper.DrawHollowRoundRectangle(gp, System.Drawing.Drawing2D.DashStyle.Solid, 2, ThemesManager.Theme.LabelBoxSelectedBorderClr,
                    new Rectangle(ClientRectangle.X + 1, ClientRectangle.Y + 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2),
                    24, 24);
            }
            g.DrawImage(image, 0, 0);
            gp.Dispose();
            image.Dispose();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// These defaults match ShouldSerializeFont, so an unchanged font is not written to
        /// designer code.
        /// </summary>
        public ucRadioItem()
        {
            Width = 470;
            Height = 65;
            Font = new Font("Lucida Sans Unicode", 15f, FontStyle.Bold);
        }

        private bool ShouldSerializeFont()
        {
            return !Font.Name.Equals("Lucida Sans Unicode") || Font.Size != 15f || Font.Style != FontStyle.Bold;
        }

        /// <summary>
        /// Inside a ucPopupForm, a left-button down, double-click or gesture message sets the
        /// global TouchEnabled flag before normal processing.
        /// </summary>
        protected override IntPtr DefWndProc(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
        {
            if (TopLevelControl is ucPopupForm)
            {
                if (msg == WM.WM_LBUTTONDOWN || msg == WM.WM_LBUTTONDBLCLK || msg == WM.WM_GESTURE)
                {
                    SOLVIZA.Windows.Utils.TouchEnabled = true;
                }
            }
            return base.DefWndProc(hWnd, msg, wParam, lParam);
        }
    }
}
