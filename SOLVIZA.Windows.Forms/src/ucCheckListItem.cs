/*
 * Draws a list row that puts a check mark in front of the base list item's head area and lays out
 * a right-aligned tail area, composing everything on an off-screen bitmap that is then copied to
 * the control. OnPaint clears the bitmap and draws optional border lines. It then calls
 * OnDrawListHead for the check image, head image and head text, and DrawListTail for the tail
 * image and up to two tail strings. ItemChecked decides whether the check image is drawn or its
 * space is left blank. MarginRight sets how far the tail content stays from the right edge, and
 * clicks are ignored while Locked.
 */
using System.ComponentModel;
using System.Drawing;
using SOLVIZA.Resources;
using System.Windows.Forms;
using System;
using XmasCE.OS;
using System.Drawing.Drawing2D;

namespace SOLVIZA.Windows.Forms
{
    public class ucCheckListItem:ucListItem
    {
        #region MarginRight Property
        /// <summary>
        /// Distance in pixels kept between the tail content and the right edge. The setter does not
        /// repaint, so a change shows only on the next paint.
        /// </summary>
        private int marginRight = 100;
        [Category("Changed")]
        [Description("Get or set the tail image margin right with head.")]
        public int MarginRight
        {
            get { return marginRight; }
            set { marginRight = value; }
        }
        #endregion

        #region chedk prperty
        private bool itemChecked = false;
        /// <summary>
        /// Setting this repaints at once, even when the value is unchanged, because OnDrawListHead
        /// reads it to choose between the check image and a blank gap.
        /// </summary>
        public bool ItemChecked
        {
            get { return itemChecked; }
            set
            {
                itemChecked = value;
                this.Refresh();
            }
        }
        #endregion

        public ucCheckListItem()
        {
        }

        #region Pulic
        /// <summary>
        /// Set by SetTailImageNull and read by OnClick; no member of this class resets it to false.
        /// </summary>
        private bool isTailImageNull = false;
        /// <summary>
        /// Clears the base tail image so DrawListTail uses the image-less text layout, and records
        /// this so OnClick stops swapping ItemStyle. It does not repaint.
        /// </summary>
        public void SetTailImageNull()
        {
            this._tailImage = null;
            isTailImageNull = true;
        }

        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            // The row is composed on a bitmap of the control's size and copied in one call, so
            // head, tail and borders appear together. The bitmap and its Graphics are disposed
            // after the copy.
            Bitmap image = new Bitmap(this.Width, this.Height);
            Graphics gImage = Graphics.FromImage(image);
            gImage.Clear(Active ? ThemesManager.Theme.ButtonActivedBackClr : BackColor);

            #region Border
            if (Border)
            {
                Pen pen = new Pen(this.BorderColor, BorderWidth);
                // Each line is offset by half the pen width, rounded up, so a thick pen stays
                // inside the control: with BorderWidth 2 the top line sits at y 1 and the bottom
                // line at Height minus 1. The bottom line is drawn whenever Border is set; only
                // the top line also depends on TopBorder.
                if (TopBorder) gImage.DrawLine(pen, 0, (BorderWidth + 1) / 2, this.Width, (BorderWidth + 1) / 2);
                gImage.DrawLine(pen, 0, this.Height - (BorderWidth + 1) / 2, this.Width, this.Height - (BorderWidth + 1) / 2);
                pen.Dispose();
            }
            #endregion

            // Head is drawn before tail, so where the two overlap the tail text lands on top.
            OnDrawListHead(gImage);

            DrawListTail(gImage);

            e.Graphics.DrawImage(image, 0, 0);
            gImage.Dispose();
            image.Dispose();

        }

        protected void OnDrawListHead(Graphics g)
        {
            // imageLeft is a running x position, advanced past each element as it is drawn.
            int imageLeft = 4;
            int top = 0;

            if(ItemChecked)
            {
                // The check image is centered vertically, and the next element starts 4 px after
                // it.
                Rectangle imageFront = new Rectangle(imageLeft, (this.Height - frontImage.Height) / 2, frontImage.Width, frontImage.Height);
                GraphicsHelper.DrawImageWithDefaultColorKey(g, frontImage, imageFront, new Rectangle(0, 0, frontImage.Width, frontImage.Height));
                imageLeft += frontImage.Width+ 4;
            }
            else
            {
                // An unchecked row reserves a fixed 52 px gap instead. Head content therefore
                // stays at the same x in both states only when the check image is 48 px wide,
                // since 4 + 48 + 4 equals 4 + 52.
                imageLeft += 44 + 8 ;
            }

            int textWidth = 0;
            // With the head image area shown, a missing image still reserves 54 px, and the head
            // text takes all remaining width. Example: unchecked row, no head image, Width 480:
            // imageLeft goes 4, 56, 110, leaving a text width of 370.
            if (HeadImageVisible)
            {
                if (this.HeadImage != null)
                {
                    Rectangle imageDestRect = new Rectangle(imageLeft, (this.Height - HeadImage.Height) / 2, HeadImage.Width, HeadImage.Height);
                    GraphicsHelper.DrawImageWithDefaultColorKey(g, this.HeadImage, imageDestRect, new Rectangle(0, 0, HeadImage.Width, HeadImage.Height));
                    imageLeft += HeadImage.Width + 4;
                    
                }
                else
                    imageLeft += 46 + 8;

                //动态确定Head Text长度
                textWidth = this.Width - imageLeft;
            }
            else
            {
                // Without a head image area the text starts 8 px further on. It takes the whole
                // row less 20 px when there is no tail text, otherwise only the left half, so it
                // does not run into tail text laid out from the center.
                imageLeft += 8;
                textWidth = string.IsNullOrEmpty(TailText) ? this.Width - 20 : this.Width / 2;
            }

            //绘制Head Text
            string displayText = this.HeadText;
            SizeF textSize = SizeF.Empty;
            int textHeight = 0;
            // An empty head text is still measured as a single space, so textHeight and the
            // positions derived from it keep a real height.
            bool isDisplayTextEmpty = string.IsNullOrEmpty(displayText);
            
            //Head Text为空时强制设置head text height 避免显示tail text位置错误的情况
            if (isDisplayTextEmpty)
                textHeight = (int)(g.MeasureString(" ", this.Font).Height);
            else
            {
                textSize = g.MeasureString(displayText, this.Font);
                textHeight = (int)(textSize.Height);
            }
            

            // With a second row, the first line is centered in the top half. Otherwise
            // HeadTextAlign places it 4 px from the top, centered, or 4 px from the bottom.
            if (!string.IsNullOrEmpty(this.HeadSecondRowText))
                top = (this.Height / 2 - textHeight) / 2;
            else
            {
                if (this.HeadTextAlign == VerticalAlignment.Top)
                    top = 4;
                else if (this.HeadTextAlign == VerticalAlignment.Middle)
                    top = (Height - textHeight) / 2;
                else
                    top = Height - textHeight - 4;
            }
            Rectangle textDestRect = new Rectangle(imageLeft, top, textWidth, textHeight);
            
            //Draw HeadText
            if (!string.IsNullOrEmpty(displayText))
            {
                bool isNewFont = false;
                Font displayFont = this.Font;
                if (AutoAdjustmentFont)
                {

                    // Shrinks the font 1 point at a time until the text fits 95% of the rectangle
                    // width. The size check runs before each shrink, so a 10-point font is shrunk
                    // once more and the loop stops at 9 points. Each font created here is disposed
                    // when replaced, and this.Font itself is never disposed.
                    while (textSize.Width > textDestRect.Width * 0.95f || textSize.Height > textHeight)
                    {
                        if (displayFont.Size < 10f)
                        {
                            break;
                        }

                        Font tempFont = displayFont;

                        displayFont = new Font(displayFont.Name, displayFont.Size - 1, displayFont.Style);

                        if (isNewFont)
                        {
                            tempFont.Dispose();
                            tempFont = null;
                        }

                        textSize = g.MeasureString(displayText, displayFont);

                        isNewFont = true;
                    }
                }


                // The text is drawn into the rectangle so it wraps or clips at textWidth instead
                // of running past it.
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Near;
                SolidBrush sbr = new SolidBrush(this.ForeColor);
                g.DrawString(displayText, displayFont, sbr, textDestRect, sf);
                sbr.Dispose();
                sf.Dispose();
                if (isNewFont)
                    displayFont.Dispose();
            }

            //绘制Head Second Text
            if (!string.IsNullOrEmpty(this.HeadSecondRowText))
            {
                // The second row starts half the control height below the first row's top and uses
                // the control Font with textBrush.
                top = top + (this.Height / 2);
                g.DrawString(this.HeadSecondRowText, this.Font, this.textBrush, imageLeft, top);
            }
        }

        #region Image
        /// <summary>
        /// Static, so one check image is shared by every instance.
        /// </summary>
        private static Image frontImage = ImagesManager.General.ItemChecked;
       #endregion
 
        /// <summary>
        /// Draws the tail image first, then lays out up to two tail strings between the control's
        /// horizontal center and titleRight, each right-aligned and vertically centered in its
        /// rectangle.
        /// </summary>
        protected void DrawListTail(Graphics gImage)
        {         
            bool existTitle = (!string.IsNullOrEmpty(TailText));

            bool existSubTitle = (!string.IsNullOrEmpty(TailAdditionalText));

            int centerLeft = this.Width / 2;

            int titleRight = 0;

            // titleRight ends up as the right limit of the tail text. Example with Width 480 and
            // MarginRight 100: a 32 px tail image sits at x 347 and the text ends at 340. Without
            // an image the text ends at 370, giving a 240 to 370 text box.
            if (this.TailImage != null)
            {
                titleRight = this.Width - marginRight - 1 - this.TailImage.Width;
                Rectangle imageDrawRect = new Rectangle(titleRight, (this.Height - this.TailImage.Height) / 2, this.TailImage.Width, this.TailImage.Height);
                GraphicsHelper.DrawImageWithDefaultColorKey(gImage, this.TailImage, imageDrawRect, new Rectangle(0, 0, this.TailImage.Width, this.TailImage.Height));
                titleRight -= 7;
            }
            else
                titleRight = this.Width - marginRight - 10;

            // The image is drawn even when there is no text, which is why this return comes after
            // it.
            if (!existTitle && !existSubTitle)
                return;

            Rectangle titleRect = Rectangle.Empty;
            Rectangle subTitleRect = Rectangle.Empty;


            //如果既没有Title又没有SubTitle，保持Title Rect和SubTitle Rect都为空
            if (!existSubTitle)
                //无SubTitle, 文本右对齐， 并垂直居中
                titleRect = new Rectangle(centerLeft, 0, titleRight - centerLeft, this.Height);
            else if (!existTitle)
                //无Title, 文本右对齐， 并垂直居中
                subTitleRect = new Rectangle(centerLeft, 0, titleRight - centerLeft, this.Height);
            else
            {
                //Title和SubTitle都存在，分成上下两块显示，都右对齐，并垂直居中
                subTitleRect = new Rectangle(centerLeft, 4, titleRight - centerLeft, this.Height / 2);
                // With both strings present, the additional text takes the upper half starting at
                // y 4, and TailText takes the lower half, ending 4 px above the bottom.
                titleRect = new Rectangle(centerLeft, this.Height / 2, titleRight - centerLeft, this.Height / 2 - 4);
            }


            StringFormat strFormat = new StringFormat();
            strFormat.Alignment = StringAlignment.Far;
            strFormat.LineAlignment = StringAlignment.Center;
            Font displayFont;
            bool isNewFont = false;

            //显示Title Text
            if (existTitle)
            {
                displayFont = TextFont;
                SizeF textSize = (gImage.MeasureString(TailText, displayFont));
                if (AutoAdjustmentFont)
                {
                    // Same shrink loop as for the head text, but the floor is 8 points. At that
                    // floor the rectangle is widened to start at x 4, letting the text extend over
                    // the left half of the row instead of shrinking further.
                    while (textSize.Width > titleRect.Width * 0.95f)
                    {
                        if (displayFont.Size < 9f)
                        {
                            titleRect.X = 4;
                            titleRect.Width = titleRight - titleRect.X;
                            break;
                        }
                        Font tempFont = displayFont;

                        displayFont = new Font(displayFont.Name, displayFont.Size - 1, displayFont.Style);
                        if (isNewFont)
                        {
                            tempFont.Dispose();
                            tempFont = null;
                        }

                        textSize = gImage.MeasureString(TailText, displayFont);

                        isNewFont = true;
                    }
                }

                // TailText uses textBrush when TailAdditionalTextColor equals the theme's info
                // text color, otherwise a temporary brush in TailAdditionalTextColor.
                if (this.TailAdditionalTextColor == ThemesManager.Theme.InfoTextClr)
                    gImage.DrawString(TailText, displayFont, this.textBrush, titleRect, strFormat);
                else
                    using (SolidBrush tailBrush = new SolidBrush(TailAdditionalTextColor))
                        gImage.DrawString(TailText, displayFont, tailBrush, titleRect, strFormat);

                if (isNewFont)
                {
                    displayFont.Dispose();
                }
            }

            //显示SubTitle Text
            isNewFont = false;
            // isNewFont is reset first, so this second loop disposes only the fonts it creates
            // itself and never TextFont.
            if (existSubTitle)
            {
                displayFont = TextFont;
                SizeF textSize = (gImage.MeasureString(TailAdditionalText, displayFont));

                if (AutoAdjustmentFont)
                {
                    while (textSize.Width > subTitleRect.Width * 0.95f)
                    {
                        if (displayFont.Size < 9f)
                        {
                            subTitleRect.X = 4;
                            subTitleRect.Width = titleRight - subTitleRect.Left;
                            break;
                        }
                        Font tempFont = displayFont;

                        displayFont = new Font(displayFont.Name, displayFont.Size - 1, displayFont.Style);
                        if (isNewFont)
                        {
                            tempFont.Dispose();
                            tempFont = null;
                        }

                        textSize = gImage.MeasureString(TailAdditionalText, displayFont);

                        isNewFont = true;
                    }
                }
                // The additional text always uses textBrush, whatever TailAdditionalTextColor
                // holds.
                gImage.DrawString(TailAdditionalText, displayFont, this.textBrush, subTitleRect, strFormat);

                if (isNewFont)
                {
                    displayFont.Dispose();
                }
            }
            strFormat.Dispose();
        }

        #region Events

        protected override void OnClick(EventArgs e)
        {
            if (!Locked)
            {
                // A locked row plays no sound and raises no click.
                Utils.TouchingSound();
                // Until SetTailImageNull has run, the base click handling sees ItemStyle as
                // Custom. The previous style is restored right after, so the swap lasts only for
                // the duration of the call.
                if (!isTailImageNull)
                {
                    ListItemStyle tempItemStyle = ItemStyle;
                    ItemStyle = ListItemStyle.Custom;
                    base.OnClick(e);
                    ItemStyle = tempItemStyle;
                }
                else
                {
                    base.OnClick(e);
                }
            }
        }
        #endregion
    }
}
