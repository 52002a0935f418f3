/*
 * Paints a rounded button by composing its whole appearance into an off-screen bitmap and copying
 * that to the screen in one draw. The skin, icon, text and selection border depend on inherited
 * state (Active, Focused, Enabled, isGrayed, Selected) and on shared resource managers. Each icon
 * layout call also returns, through its out parameter, the rectangle left for the text. Disabled
 * or grayed buttons get gray copies of the skin and icon from ImageConverter on every paint. In
 * design mode a dashed rounded outline takes the place of the skin and icon.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using XmasCE.OS;
using SOLVIZA.Windows.Drawing;

namespace SOLVIZA.Windows.Forms
{
    public class ucRoundButton:ucButton
    {
        #region Public Interface

        public ucRoundButton()
            : base()
        {

        }

        #endregion //Public Interface

        #region Protected Members

        protected override void OnPaint(PaintEventArgs e)
        {
            // Everything is drawn into this bitmap and copied to e.Graphics in a single DrawImage
            // at the end.
            Bitmap bmpBackground = new Bitmap(Width, Height);
            Graphics graph = Graphics.FromImage(bmpBackground);
            Region region = new Region(ClientRectangle);
            graph.Clip = region;

            graph.Clear(BackColor);

            Color textClr = ForeColor;
            // textRect starts as the whole client area; each icon layout call overwrites it with
            // the area left for text, so text placement depends on whether an icon was drawn.
            Rectangle textRect = ClientRectangle;

            if (ucBaseControl.IsDesignMode)
            {
                Native.RoundRect(graph, DashStyle.Dash, 1, ActivedBackColor, ActivedBackColor,
                                 ClientRectangle, 24, 24);
            }
            else
            {
                if (Enabled && !isGrayed)
                {
                    Image roundButton = null;
                    // Active or focused buttons use the active skin and prefer ActiveImage over
                    // Image as the icon; otherwise the normal skin and Image are used.
                    if (Active || Focused)
                        roundButton = SOLVIZA.Resources.ImagesManager.Window.RoundButton_Active;
                    else
                        roundButton = SOLVIZA.Resources.ImagesManager.Window.RoundButton;
                    // The source rectangle covers the whole skin and the destination is the client
                    // rectangle, so the skin is stretched to the button's size.
                    graph.DrawImage(roundButton, ClientRectangle, new Rectangle(0, 0, roundButton.Width, roundButton.Height), GraphicsUnit.Pixel);

                    if (Active || Focused)
                    {
                        if (ActiveImage != null)
                        {
                            Rectangle imageRect = TextImageRelation.CalculateTextImageRelationRectangle(this.TextImageRelationStyle,
                                                                                                        ClientRectangle,
                                                                                                        ActiveImage,
                                                                                                        out textRect);
                            GraphicsHelper.DrawImageWithDefaultColorKey(graph, ActiveImage, imageRect, this.Alignment);
                        }
                        else if (Image != null)
                        {
                            Rectangle imageRect = TextImageRelation.CalculateTextImageRelationRectangle(this.TextImageRelationStyle,
                                                                                                        ClientRectangle,
                                                                                                        Image,
                                                                                                        out textRect);
                            GraphicsHelper.DrawImageWithDefaultColorKey(graph, Image, imageRect, this.Alignment);
                        }
                    }
                    else
                    {
                        if (Image != null)
                        {
                            Rectangle imageRect = TextImageRelation.CalculateTextImageRelationRectangle(this.TextImageRelationStyle,
                                                                                                        ClientRectangle,
                                                                                                        Image,
                                                                                                        out textRect);
                            GraphicsHelper.DrawImageWithDefaultColorKey(graph, Image, imageRect, this.Alignment);
                        }
                    }
                }
                else
                {
                    // Disabled or grayed path: disabled text color, plus gray copies of the normal
                    // skin and the icon.
                    textClr = SOLVIZA.Resources.ThemesManager.Theme.DisabledTextClr;
                    Image roundButton = SOLVIZA.Resources.ImagesManager.Window.RoundButton;
                    if (roundButton!=null)
                    {
                        // The gray copy is a new bitmap on each paint and is disposed right after
                        // drawing.
                        Bitmap grayImage = SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGrayWithoutDefaultKeyColor(roundButton);
                        GraphicsHelper.DrawImageWithDefaultColorKey(graph, grayImage, ClientRectangle, this.Alignment);
                        grayImage.Dispose();
                    }
                    if (Image != null)
                    {
                        Bitmap grayImage = SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGrayWithoutDefaultKeyColor(Image);
                        // The layout is computed from the original Image; the gray copy is a
                        // clone, so its size matches.
                        Rectangle imageRect = TextImageRelation.CalculateTextImageRelationRectangle(this.TextImageRelationStyle,
                                                                                                        ClientRectangle,
                                                                                                        Image,
                                                                                                        out textRect);
                        GraphicsHelper.DrawImageWithDefaultColorKey(graph, grayImage, imageRect, this.Alignment);
                        grayImage.Dispose();
                    }
                }
            }

            string txt = Text;
            if (TextVisible && !string.IsNullOrEmpty(txt))
            {
                // isNewFont tells whether font was created here. The control's own Font is never
                // disposed, only the shrunk copies.
                bool isNewFont = false;
                Font font = Font;
                SizeF size = e.Graphics.MeasureString(txt, font);
                Font tempFont;
                if (AutoAdjustmentFont)
                {
                    // Shrinks the font one point at a time until the text fits 95% of textRect's
                    // width. For example, 12pt text measuring 110 in a 100-wide area (limit 95) is
                    // retried at 11pt, then 10pt, and so on.
                    while (size.Width > textRect.Width * 0.95f)
                    {
                        // Below 10 points shrinking stops; the size then comes from
                        // Native.MeasureString against a rectangle 95% as wide, and the current
                        // font is kept.
                        if (font.Size < 10)
                        {
                            Size sz = Native.MeasureString(Handle, txt,
                                                           new Rectangle(textRect.Left, textRect.Top,
                                                                         (int)(textRect.Width * 0.95f),
                                                                         textRect.Height), font);
                            size = new SizeF(sz.Width, sz.Height);
                            break;
                        }
                        tempFont = font;
                        font = new Font(font.Name, font.Size - 1, font.Style);

                        // Disposes the previous font only if an earlier iteration created it.
                        if (isNewFont)
                        {
                            tempFont.Dispose();
                            tempFont = null;
                        }
                        // Measuring uses e.Graphics, although drawing goes to graph.
                        size = e.Graphics.MeasureString(txt, font);
                        isNewFont = true;
                    }
                }
                float x, y;
                StringFormat strFmt = new StringFormat();
                strFmt.FormatFlags = StringFormatFlags.NoWrap;

                // x is an offset from textRect.Left. For a 100-wide area and 60-wide text: center
                // gives 20, left gives 2, right gives 38.
                HorizontalAlignment hAlign = GraphicsHelper.HorizonAlign(this.Alignment);
                //水平
                if (hAlign == HorizontalAlignment.Center)
                {
                    strFmt.Alignment = StringAlignment.Center;
                    x = (textRect.Width - size.Width) / 2;
                }
                else if (hAlign == HorizontalAlignment.Left)
                {
                    strFmt.Alignment = StringAlignment.Near;
                    x = 2;
                }
                else
                {
                    strFmt.Alignment = StringAlignment.Far;
                    x = textRect.Width - size.Width - 2;
                }
                // Keeps at least a 2-pixel left margin; centering 120-wide text in 100 would give
                // −10, which becomes 2.
                if (x < 2) x = 2;
                //垂直
                strFmt.LineAlignment = StringAlignment.Near;
                // y is an offset from textRect.Top and LineAlignment stays Near, since y is
                // computed here. For a 30-high area and 14-high text, middle gives 8, top 2,
                // bottom 14.
                VerticalAlignment vAlign = GraphicsHelper.VerticalAlign(this.Alignment);
                if (vAlign == VerticalAlignment.Middle)
                {
                    y = (textRect.Height - size.Height) / 2;
                }
                else if (vAlign == VerticalAlignment.Top)
                {
                    y = 2;
                }
                else
                {
                    y = textRect.Height - size.Height - 2;
                }

                SolidBrush sBrush = new SolidBrush(textClr);
                // The width is capped at textRect.Width − 4; for example, 120-wide text in a
                // 100-wide area gets 96, and NoWrap keeps it on one line.
                RectangleF drawRct = new RectangleF((float)(textRect.Left + x),
                                                (float)(textRect.Top + y),
                                                (textRect.Width - 4 > size.Width ? size.Width : textRect.Width - 4),
                                                size.Height);
                graph.DrawString(txt, font, sBrush, drawRct,
                                 strFmt);
                sBrush.Dispose();
                strFmt.Dispose();
                // Only a font created while shrinking is disposed.
                if (isNewFont)
                    font.Dispose();
            }

            if (Selected)
            {
                // A 2-pixel solid border, inset by one pixel, with the same 24 corner radii as the
                // design-mode outline.
                GraphicsHelper.DrawHollowRoundRectangle(graph, DashStyle.Solid, 2, SOLVIZA.Resources.ThemesManager.Theme.LabelBoxSelectedBorderClr,
                   new Rectangle(ClientRectangle.X + 1, ClientRectangle.Y + 1,
                                 ClientRectangle.Width - 2, ClientRectangle.Height - 2), 24, 24);
            }

            // Copies the finished composition to the screen in one draw.
            e.Graphics.DrawImage(bmpBackground, 0, 0);

            //释放GDI资源
            graph.Dispose();
            // graph is disposed before the bitmap it draws on.
            bmpBackground.Dispose();
            region.Dispose();


        }

        #endregion //Protected Members
    }
}
