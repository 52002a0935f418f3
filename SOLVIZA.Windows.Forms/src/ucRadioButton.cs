/*
 * A button-style radio control. Its checked state is exclusive among the ucRadioButton siblings
 * under the same parent, and it shows a pressed state driven by mouse events. The mouse handlers
 * set Active, while a tap sets Checked. Checked clears the siblings and raises CheckedChanged.
 * Both properties repaint through Refresh. OnPaint chooses colours from Enabled, Active and
 * Checked, then draws a rounded fill, an optional image, a selection frame and the text into an
 * off-screen bitmap. It can darken that bitmap before copying it to the screen in one call.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using XmasCE.OS;
using XmasCE.IO.Log;
using SOLVIZA.Resources;
using System.Drawing.Drawing2D;

namespace SOLVIZA.Windows.Forms
{
    public class ucRadioButton : ucBaseButton
    {
        #region Field

        public Color backColor = SOLVIZA.Resources.ThemesManager.Theme.RadioItemBackColor;

        /// <summary>
        /// Static colours are read once, when the class is first used, and shared by all instances.
        /// </summary>
        private static Color borderColor = SOLVIZA.Resources.ThemesManager.Theme.ErrorGraphAxisClr;

        private static Color activeBorderClr = SOLVIZA.Resources.ThemesManager.Theme.ActiveButtonColor;

        private static Color checkedBorderColor = SOLVIZA.Resources.ThemesManager.Theme.RadioButtonFocusedClr;

        /// <summary>
        /// Text colour for the enabled state when the button is neither pressed nor checked.
        /// </summary>
        private static Color textColor = SOLVIZA.Resources.ThemesManager.Theme.RadioItemTextForeColor;

        /// <summary>
        /// Text colour for the pressed or checked state. The same colour is used for both.
        /// </summary>
        private static Color activeTextColor = SOLVIZA.Resources.ThemesManager.Theme.RadioItemActivedTextForeColor;

        /// <summary>
        /// Backs CheckedBackColor. OnPaint fills the rounded shape with it while the button is
        /// pressed or checked.
        /// </summary>
        private static Color checkedBackColor = SOLVIZA.Resources.ThemesManager.Theme.RadioItemActivedBackColor;


        #region 属性
        /// <summary>
        /// Only callers read this, through BindingObject. Nothing in this class uses it.
        /// </summary>
        private object bindingObject = null;
        private Alignment textAlignment = Alignment.MiddleCenter;
        /// <summary>
        /// Left inset of the area handed to the image layout in OnPaint. It affects the layout only
        /// when Image is set.
        /// </summary>
        private int paddingLeft = 2;
        private Image image = null;
        private Image activeImage = null;
        private Alignment _imageAlignment = Alignment.MiddleCenter;
        private bool isImageTransparent = true;
        /// <summary>
        /// Overlay is the default, and ShouldSerializeTextImageRelationStyle compares against it.
        /// </summary>
        private TextImageRelationStyle textImageRelationStyle = TextImageRelationStyle.Overlay;
        /// <summary>
        /// The pressed state. The mouse handlers set it, and OnPaint gives it the same look as
        /// Checked.
        /// </summary>
        private bool active = false;
        /// <summary>
        /// When false, a tap plays the sound but never sets Checked.
        /// </summary>
        private bool _checkedEnable = true;
        private bool _checked = false;
        /// <summary>
        /// Pointer position from the last down or move event. OnMouseMove compares against it to
        /// detect the pointer crossing the client edge.
        /// </summary>
        private int lastCursorCoordinateX = 0;
        private int lastCursorCoordinateY = 0;
        #endregion


        #region Event

        /// <summary>
        /// Backing delegate for CheckedChanged. The Checked setter invokes it directly after a null
        /// check.
        /// </summary>
        private EventHandler checkedChanged = null;

        public event EventHandler CheckedChanged
        {
            add
            {
                checkedChanged += value;
            }
            remove
            {
                checkedChanged -= value;
            }
        }

        #endregion
        #region Property

        public ucRadioButton()
        {
            // ShouldSerializeFont treats this font as the default, so change both together.
            Font = new Font("Lucida Sans Unicode",
                                                15f,
                                                FontStyle.Bold);
            // OnPaint uses this instance BackColor to clear the bitmap and to fill the shape when
            // the button is unchecked or disabled.
            this.BackColor = SOLVIZA.Resources.ThemesManager.Theme.RadioItemBackColor;
        }

        /// <summary>
        /// 获取或设置绑定到该控件上的对象
        /// </summary>
        public object BindingObject
        {
            get
            {
                return bindingObject;
            }
            set
            {
                bindingObject = value;
            }
        }

        /// <summary>
        /// The backing field is static, so setting this changes the checked colour of every
        /// ucRadioButton, each at its next paint.
        /// </summary>
        public Color CheckedBackColor
        {
            get
            {
                return checkedBackColor;
            }
            set
            {
                checkedBackColor = value;
            }
        }

        /// <summary>
        /// Returns true when the name, size or style differs from the constructor's font, so the
        /// designer writes the font out only when it has been changed.
        /// </summary>
        private bool ShouldSerializeFont()
        {
            return !Font.Name.Equals("Lucida Sans Unicode") ||
                                                  Font.Size != 15f ||
                                                  Font.Style != FontStyle.Bold;
        }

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
        /// TextAlignment is written only when it differs from the MiddleCenter field default.
        /// </summary>
        private bool ShouldSerializeTextAlignment()
        {
            return TextAlignment != Alignment.MiddleCenter;
        }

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
        /// Always false, so a PaddingLeft set in the designer is not saved and comes back as 2 on
        /// reload.
        /// </summary>
        private bool ShouldSerializePaddingLeft()
        {
            return false;
        }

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
        /// Always false, so a designer-set Image is not written out.
        /// </summary>
        private bool ShouldSerializeImage()
        {
            return false;
        }

        /// <summary>
        /// Falls back to Image when unset; it is shown while the button is pressed or checked.
        /// </summary>
        public Image ActiveImage
        {
            get
            {
                return activeImage == null ? image : activeImage;
            }
            set
            {
                activeImage = value;
            }
        }

        /// <summary>
        /// Always false, so ActiveImage is not written out either.
        /// </summary>
        private bool ShouldSerializeActiveImage()
        {
            return false;
        }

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
        /// Written only when it differs from the MiddleCenter default.
        /// </summary>
        private bool ShouldSerializeImageAlignment()
        {
            return !(ImageAlignment == Alignment.MiddleCenter);
        }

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

        public TextImageRelationStyle TextImageRelationStyle
        {
            get
            {
                return textImageRelationStyle;
            }
            set
            {
                textImageRelationStyle = value;
            }
        }

        private bool ShouldSerializeTextImageRelationStyle()
        {
            return TextImageRelationStyle != TextImageRelationStyle.Overlay;
        }

        public bool Active
        {
            get
            {
                return active;
            }
            set
            {
                // Repaints only on a real change, so repeated move events inside the control do
                // not redraw it each time.
                if (active != value)
                {
                    active = value;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Written only when true, because false is the field default.
        /// </summary>
        private bool ShouldSerializeActive()
        {
            return active;
        }

        public bool CheckedEnable
        {
            get
            {
                return _checkedEnable;
            }
            set
            {
                _checkedEnable = value;
            }
        }

        /// <summary>
        /// Always false, so CheckedEnable returns to true on reload.
        /// </summary>
        private bool ShouldSerializeCheckedEnable()
        {
            return false;
        }

        /// <summary>
        /// Always repaints and raises CheckedChanged, even when the value is unchanged. Setting
        /// true unchecks every other ucRadioButton under the same Parent, and their CheckedChanged
        /// events fire before this control's own. Buttons in other containers are untouched.
        /// Setting false touches no siblings, so a group can end up with none checked.
        /// </summary>
        public bool Checked
        {
            get
            {
                return _checked;
            }
            set
            {
                // This button repaints before any sibling is cleared, and each sibling repaints in
                // its own setter.
                _checked = value;
                Refresh();

                if (value)
                {
                    if (Parent != null)
                    {
                        for (int i = 0; i < Parent.Controls.Count; i++)
                        {
                            // Siblings receive false, which skips this block in their own setter,
                            // so the clearing never recurses.
                            if ((Parent.Controls[i] is ucRadioButton) && !Parent.Controls[i].Equals(this))
                            {
                                ((ucRadioButton)Parent.Controls[i]).Checked = false;
                            }
                        }
                    }
                }
                // Raised for false as well as true, so a handler is also called once for each
                // sibling being cleared and should read Checked.
                if (checkedChanged != null)
                {
                    checkedChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Checked is written only when true.
        /// </summary>
        private bool ShouldSerializeChecked()
        {
            return Checked;
        }

        #endregion

        #endregion

        #region Method

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // When the control is disabled or Locked, the press is ignored and the base handler is
            // not called.
            if (Enabled && !Locked)
            {
                // Stores the press point so the first move compares against it.
                lastCursorCoordinateX = e.X;
                lastCursorCoordinateY = e.Y;
                Active = true;
                base.OnMouseDown(e);
            }
        }

        /// <summary>
        /// Active changes only when the pointer crosses the client edge since the last move.
        /// Dragging off a pressed button drops the highlight, and dragging back restores it.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (Enabled && !Locked)
            {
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

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Clears the pressed look wherever the pointer is released. Checking happens in OnTap,
            // not here.
            if (Enabled && !Locked)
            {
                Active = false;
                base.OnMouseUp(e);
            }
        }

        /// <summary>
        /// Checked is set, and CheckedChanged raised, before base.OnTap runs. With CheckedEnable
        /// false a tap gives only the sound.
        /// </summary>
        protected override void OnTap(GestureEventArgs e)
        {
            // Only Locked is tested here, while the mouse handlers also require Enabled.
            if (!Locked)
            {
                Utils.TouchingSound();
                if (CheckedEnable)
                    Checked = true;
                base.OnTap(e);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;

            // A new full-size bitmap is created on every paint. All drawing goes to it, and it
            // reaches the screen in one DrawImage call.
            Bitmap bitmap = new Bitmap(Width, Height);

            Graphics graph = Graphics.FromImage(bitmap);

            Color localBackColor = Color.Empty;
            Color localTextColor = Color.Empty;

            // Pressed and checked states look the same. When disabled, the normal background is
            // used with the disabled text colour.
            if (Enabled)
            {
                if (this.Active)
                {
                    // The pressed branch and the checked branch below pick the same colours.
                    localBackColor = this.CheckedBackColor;
                    localTextColor = activeTextColor;
                }
                else if (this.Checked)
                {
                    localBackColor = this.CheckedBackColor;
                    localTextColor = activeTextColor;
                }
                else
                {
                    localBackColor = this.BackColor;
                    localTextColor = textColor;
                }
            }
            else
            {
                localBackColor = this.BackColor;
                localTextColor = SOLVIZA.Resources.ThemesManager.Theme.DisabledTextClr;
            }            

            // Clears to BackColor first, so the corners outside the rounded shape keep that
            // colour.
            graph.Clear(this.BackColor);
            Color c1 = localBackColor;
            // Both colour arguments are the state colour, and the corner radius is 8.
            Native.RoundRect(graph, DashStyle.Solid, 1, c1, c1, new Rectangle(0, 0, Width, Height), 8, 8);

            Rectangle boundsOfTextRect = ClientRectangle;
            // This local shadows the image field for the rest of the method. The Image and
            // ActiveImage properties are still read through this.
            Image image = null;

            if (this.Image != null)
            {
                bool needDispose = false;

                // ActiveImage falls back to Image when unset, so pressed or checked with no active
                // image shows Image.
                image = Active || Checked ? this.ActiveImage : this.Image;

                if (!Enabled)
                {
                    // A grey copy is made on every disabled paint. needDispose makes sure only
                    // this copy is disposed, never Image or ActiveImage.
                    Bitmap newImage = SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGray(image);
                    image = newImage;
                    needDispose = true;
                }

                // The out argument replaces boundsOfTextRect with the area left for text beside
                // the image.
                Rectangle imgRect=TextImageRelation.CalculateTextImageRelationRectangle(this.TextImageRelationStyle, new Rectangle(PaddingLeft, 0, Width - PaddingLeft, Height), image, out boundsOfTextRect);

                // IsImageTransparent picks the colour-keyed draw. Otherwise the whole source
                // rectangle is drawn.
                if (IsImageTransparent)
                    GraphicsHelper.DrawImageWithDefaultColorKey(graph, image, imgRect, this.ImageAlignment);
                else
                    GraphicsHelper.DrawImage(graph, image, imgRect, new Rectangle(0, 0, image.Width, image.Height), this.ImageAlignment, null);

                if (needDispose) image.Dispose();
            }

            // Drawn before the text, so any overlapping text lies over the border.
            if (Selected)
            {
                GraphicsHelper.DrawHollowRoundRectangle(graph, DashStyle.Solid, 2, SOLVIZA.Resources.ThemesManager.Theme.LabelBoxSelectedBorderClr, new Rectangle(this.ClientRectangle.X + 1, this.ClientRectangle.Y + 1, this.ClientRectangle.Width - 2, this.ClientRectangle.Height - 2), 24, 24);
            }

            // Stays as the text area when there is no text, and is replaced below when there is.
            Rectangle textRect = boundsOfTextRect;
            HorizontalAlignment horizonAlignment = GraphicsHelper.HorizonAlign(this.TextAlignment);
            VerticalAlignment verticalAlignment = GraphicsHelper.VerticalAlign(this.TextAlignment);

            // base.Text is read here. When it is null or empty, no text is measured or drawn.
            if (!string.IsNullOrEmpty(base.Text))
            {
                String outputString = base.Text;
              
                Rectangle imageRectangle = boundsOfTextRect;
                // Measures the text against the area that the image layout left, or the full
                // client area when there is no image.
                Size imageSize = XmasCE.OS.Native.MeasureString(Handle, outputString, imageRectangle, Font);

                StringFormat format = new StringFormat();
                format.FormatFlags = StringFormatFlags.NoWrap;
                int tempX, tempY;

                if (horizonAlignment == HorizontalAlignment.Center)
                {
                    format.Alignment = StringAlignment.Center;
                    // For example, a 100-pixel area and 60-pixel text give Left + 20.
                    tempX = imageRectangle.Left + (imageRectangle.Width - imageSize.Width) / 2;
                }
                else if (horizonAlignment == HorizontalAlignment.Left)
                {
                    format.Alignment = StringAlignment.Near;
                    // The left-aligned text gets a 4-pixel margin, while the right branch uses 8.
                    tempX = imageRectangle.Left + 4;

                }
                else
                {
                    format.Alignment = StringAlignment.Far;
                    // For example, an area at Left 0 that is 100 wide with text 60 wide gives x =
                    // 100 - 60 - 8 = 32.
                    tempX = imageRectangle.Left + imageRectangle.Width - imageSize.Width - 8;
                }

                // Text wider than the area starts at its left edge instead of running off to the
                // left.
                if (tempX < imageRectangle.Left)
                    tempX = imageRectangle.Left;

                format.LineAlignment = StringAlignment.Near;

                if (verticalAlignment == VerticalAlignment.Middle)
                {
                    // For example, an area 65 high with text 25 high gives Top + 20.
                    tempY = imageRectangle.Top + (imageRectangle.Height - imageSize.Height) / 2;
                }
                else if (verticalAlignment == VerticalAlignment.Top)
                {
                    // The top and bottom branches use a 4-pixel margin.
                    tempY = imageRectangle.Top + 4;
                }
                else
                {
                    tempY = imageRectangle.Top + imageRectangle.Height - imageSize.Height - 4;
                }

                // The width is capped to the area; with NoWrap, longer text is clipped to this
                // rectangle.
                textRect = new Rectangle(tempX, tempY, textRect.Width > imageSize.Width ? imageSize.Width : textRect.Width, imageSize.Height);
                SolidBrush textBrush = new SolidBrush(localTextColor);
                graph.DrawString(outputString, Font, textBrush, textRect, format);
                textBrush.Dispose();
                format.Dispose();
            }

            // Darkens the whole finished image, including text and border; the undarkened bitmap
            // is disposed and replaced.
            if (Weakened)
            {
                Bitmap tempbmp = bitmap;
                bitmap = SOLVIZA.Windows.Drawing.ImageConverter.MakeDarker(tempbmp);
                tempbmp.Dispose();
            }

            // If Weakened ran, bitmap now holds the darkened copy, so that copy is drawn here and
            // disposed below.
            graphics.DrawImage(bitmap, 0, 0);
            // The Graphics is disposed after the copy. It still refers to the undarkened bitmap,
            // which was already disposed when Weakened was set.
            graph.Dispose();
            bitmap.Dispose();
        }

        /// <summary>
        /// Left empty so the surface is not erased before OnPaint, which clears and fills the whole
        /// bitmap itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {

        }
        #endregion
    }
}
