/*
 * Paints a themed push button in one offscreen pass: the background, a rounded or square fill and
 * outline, an image chosen by pressed state, and then the text, before the bitmap is copied to the
 * screen. The constructor reads its colours and font from the current theme. Only the Image and
 * ActiveImage setters repaint; other properties take effect at the next paint. RoundPath builds
 * the one outline shape that OnPaint both fills and strokes.
 */
namespace SOLVIZA.Windows.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using XmasCE.OS;
    using SOLVIZA.Resources;

    /// <summary>
    /// 按钮: a text button (ucTextButton: pressed while touched, a tap sets the form's
    /// DialogResult) drawn rounded, with an image placed against its text.
    /// </summary>
    public class ucButton : ucTextButton
    {
        public ucButton()
        {
            BackColor = ThemesManager.Theme.ButtonBackClr;
            ForeColor = ThemesManager.Theme.TextButtonForeClr;
            BorderColor = ThemesManager.Theme.ButtonBorderClr;
            ActivedBackColor = ThemesManager.Theme.ButtonActivedBackClr;
            Font = new Font("Lucida Sans Unicode", 15F, FontStyle.Bold);
        }

        /// <summary>The colours while pressed (Active) or focused.</summary>
        protected Color activedForeColor = ThemesManager.Theme.TextButtonActivedForeClr;
        protected Color focusedForeColor = ThemesManager.Theme.TextButtonActivedForeClr;
        protected Color focusedBackColor = ThemesManager.Theme.ButtonFocusColor;

        private Image image;
        public Image Image
        {
            get { return image; }
            set { image = value; Invalidate(); }
        }

        private Image activeImage;
        /// <summary>The image while pressed; Image when null.</summary>
        public Image ActiveImage
        {
            get { return activeImage; }
            set { activeImage = value; Invalidate(); }
        }

        public Color ActivedBackColor { get; set; }

        /// <summary>True: pressing shows no pressed colour.</summary>
        public bool CancelSelectedColor { get; set; }

        /// <summary>Draws images with their top-left pixel's colour left transparent.</summary>
        [DefaultValue(true)]
        public bool IsDefaultColorKey { get; set; } = true;

        public bool IsImageTransparent { get; set; }

        public Alignment TextAlignment { get; set; } = Alignment.MiddleCenter;
        public Alignment ImageAlignment { get; set; } = Alignment.MiddleCenter;
        public ContentAlignment PressedImageAlignment { get; set; } = ContentAlignment.MiddleCenter;
        public TextImageRelationStyle TextImageRelationStyle { get; set; } = TextImageRelationStyle.Overlay;
        /// <summary>The height of the text below (or above) the image.</summary>
        public int TextHeight { get; set; }
        /// <summary>The space kept between the text and the sides.</summary>
        public int TextMarin { get; set; } = 2;
        public bool TextVisible { get; set; } = true;
        /// <summary>Text longer than the width goes on to more lines.</summary>
        public bool Wrapped { get; set; }

        /// <summary>Rounded corners; each corner can be made square on its own.</summary>
        public bool Round { get; set; } = true;
        public bool TopLeftRound { get; set; } = true;
        public bool TopRightRound { get; set; } = true;
        public bool BottomLeftRound { get; set; } = true;
        public bool BottomRightRound { get; set; } = true;

        private GraphicsPath RoundPath(Rectangle r, int d)
        {
            GraphicsPath path = new GraphicsPath();
            // Square mode, or a diameter of zero or less, gives a plain rectangle.
            if (!Round || d <= 0)
            {
                path.AddRectangle(r);
                return path;
            }
            // Corners are added clockwise from the top-left. A square corner adds a zero-length
            // line at its corner point so the figure still passes through it. Consecutive segments
            // in the figure are joined by straight edges, and CloseFigure joins the last corner
            // back to the first.
            if (TopLeftRound) path.AddArc(r.Left, r.Top, d, d, 180, 90); else path.AddLine(r.Left, r.Top, r.Left, r.Top);
            if (TopRightRound) path.AddArc(r.Right - d, r.Top, d, d, 270, 90); else path.AddLine(r.Right, r.Top, r.Right, r.Top);
            if (BottomRightRound) path.AddArc(r.Right - d, r.Bottom - d, d, d, 0, 90); else path.AddLine(r.Right, r.Bottom, r.Right, r.Bottom);
            if (BottomLeftRound) path.AddArc(r.Left, r.Bottom - d, d, d, 90, 90); else path.AddLine(r.Left, r.Bottom, r.Left, r.Bottom);
            path.CloseFigure();
            return path;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Math.Max keeps the bitmap at least 1x1, because a Bitmap cannot have a zero size; it
            // is copied to the screen in one DrawImage call at the end.
            using (Bitmap bitmap = new Bitmap(Math.Max(1, Width), Math.Max(1, Height)))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // Pressed covers both touch (Active) and keyboard focus. A disabled or grayed
                    // button, or one with CancelSelectedColor set, never looks pressed. This flag
                    // picks the fill, the ActiveImage and the text colour below.
                    bool pressed = (Active || Focused) && Enabled && !isGrayed && !CancelSelectedColor;
                    if (TransParent || Round)
                        GraphicsHelper.DrawBackground(g, this);
                    else
                        g.Clear(BackColor);

                    // One pixel smaller than the control so the right and bottom strokes of the
                    // 2-pixel pen stay inside the bitmap.
                    Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
                    // The arc box is twice the theme value, so that value acts as the corner
                    // radius: a value of 8 gives 16-pixel arc squares and 8-pixel rounding.
                    int diameter = ThemesManager.Theme.Button_Round_Diameter * 2;
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    using (GraphicsPath path = RoundPath(rect, diameter))
                    {
                        // A transparent button is filled only while pressed, so it shows
                        // ActivedBackColor on touch and otherwise keeps the background painted
                        // above.
                        if (!TransParent || pressed)
                            using (Brush brush = new SolidBrush(pressed ? ActivedBackColor : BackColor))
                                g.FillPath(brush, path);
                        // Selected draws an outline in the focus colour even when Border is false.
                        // In the designer, a dashed outline marks the bounds of a borderless
                        // button.
                        if (Border || IsDesignMode || Selected)
                            using (Pen pen = new Pen(Selected ? ThemesManager.Theme.ButtonFocusColor : BorderColor, 2f))
                            {
                                if (IsDesignMode) pen.DashStyle = DashStyle.Dash;
                                g.DrawPath(pen, path);
                            }
                    }
                    g.SmoothingMode = SmoothingMode.Default;

                    Rectangle textRect = ClientRectangle;
                    // ActiveImage is used only while pressed and only when set; otherwise Image is
                    // drawn.
                    Image drawImage = pressed && ActiveImage != null ? ActiveImage : Image;
                    if (drawImage != null)
                    {
                        // textRect starts as the whole client area and is replaced by the area the
                        // layout leaves for the text.
                        Rectangle imageRect = TextImageRelation.CalculateTextImageRelationRectangle(TextImageRelationStyle, ClientRectangle, drawImage, out textRect, TextHeight);
                        Image shown = Enabled && !isGrayed ? drawImage : SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGrayWithoutDefaultKeyColor(drawImage);
                        // An ImageAlignment of MiddleCenter defers to the control's Alignment, so
                        // MiddleCenter itself cannot override a different Alignment.
                        if (IsDefaultColorKey)
                            GraphicsHelper.DrawImageWithDefaultColorKey(g, shown, imageRect, ImageAlignment != Alignment.MiddleCenter ? ImageAlignment : Alignment);
                        else
                            GraphicsHelper.DrawImage(g, shown, imageRect, ImageAlignment != Alignment.MiddleCenter ? ImageAlignment : Alignment);
                        // A gray copy made for this paint is disposed here; the assigned images
                        // are left alone.
                        if (shown != drawImage)
                            shown.Dispose();
                    }

                    string text = Text;
                    if (TextVisible && !string.IsNullOrEmpty(text))
                    {
                        Color color = !Enabled || isGrayed ? ThemesManager.Theme.DisabledTextClr
                            : pressed ? ThemesManager.Theme.TextButtonActivedForeClr : ForeColor;
                        // With a text area 100 pixels wide and TextMarin 2, the text box starts 2
                        // pixels in and is 96 wide. Its width never drops below 1.
                        Rectangle r = new Rectangle(textRect.Left + TextMarin, textRect.Top, Math.Max(1, textRect.Width - 2 * TextMarin), textRect.Height);
                        // TextAlignment applies only when the text sits beside an image rather
                        // than over it; otherwise the control's Alignment is used.
                        Alignment align = drawImage != null && TextImageRelationStyle != TextImageRelationStyle.Overlay ? TextAlignment : Alignment;
                        if (Wrapped)
                        {
                            HorizontalAlignment h = GraphicsHelper.HorizonAlign(align);
                            VerticalAlignment v = GraphicsHelper.VerticalAlign(align);
                            // Left and top alignment add no flag, because DT_LEFT and DT_TOP are
                            // zero. DT_NOPREFIX keeps an ampersand as plain text.
                            Native.DrawText(g, text, Font, color, r, (int)DTFlags.DT_WORDBREAK | (int)DTFlags.DT_NOPREFIX
                                | (h == HorizontalAlignment.Center ? (int)DTFlags.DT_CENTER : h == HorizontalAlignment.Right ? (int)DTFlags.DT_RIGHT : 0)
                                | (v == VerticalAlignment.Middle ? (int)DTFlags.DT_VCENTER : v == VerticalAlignment.Bottom ? (int)DTFlags.DT_BOTTOM : 0));
                        }
                        else
                            GraphicsHelper.DrawString(g, text, Font, color, r, align, AutoAdjustmentFont);
                    }
                }
                // Weakened shows a darkened copy of the whole finished bitmap.
                if (Weakened)
                {
                    using (Bitmap dark = SOLVIZA.Windows.Drawing.ImageConverter.MakeDarker(bitmap))
                        e.Graphics.DrawImage(dark, 0, 0);
                }
                else
                    e.Graphics.DrawImage(bitmap, 0, 0);
            }
        }

        /// <summary>
        /// Left empty because the offscreen bitmap covers the whole client area; erasing first
        /// would only add flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
