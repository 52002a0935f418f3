/*
 * Extends ucButton with a progress strip along the bottom. The upper area shows the optional image
 * and the button text. The bottom _progressAreaHeight pixels hold a bar filled in proportion to
 * ProgressValue/ProgressMax, plus a right-aligned caption. Setting ProgressValue clamps it into
 * 0..ProgressMax and repaints, while ProgressMax and ProgressText take effect at the next paint.
 * Painting goes to an off-screen bitmap that is copied to the screen at the end; in design mode
 * only the back colour is shown.
 */
using SOLVIZA.Resources;
using XmasCE.OS;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// 带进度条的按钮
    /// </summary>
    public class ucProgressButton : ucButton
    {
        //进度条所占的高度区域
        private int _progressAreaHeight = 30;
        /// <summary>
        /// The bar is centred vertically in the 30-pixel area: its offset is (30 - 17) / 2 = 6 with
        /// integer division.
        /// </summary>
        private int _progressHeight = 17;
        private int _progressMax = 100;
        private int _progressValue = 0;
        /// <summary>
        /// When empty, the caption shows "value/max" instead.
        /// </summary>
        private string _progressText = "";

        /// <summary>
        /// OnPaint divides by this value only when it is not 0.
        /// </summary>
        public int ProgressMax
        {
            get { return _progressMax; }
            set { _progressMax = value; }
        }
        private bool ShouldSerializeProgressMax()
        {
            return false;
        }

        public int ProgressValue
        {
            get { return _progressValue; }
            set
            {
                // The comparison uses the raw value, before clamping. With ProgressMax 100,
                // setting 150 stores 100 and setting -5 stores 0.
                if (value != _progressValue)
                {
                    if (value < 0)
                        _progressValue = 0;
                    else if (value > ProgressMax)
                        _progressValue = ProgressMax;
                    else
                        _progressValue = value;
                    Refresh();
                }
            }
        }
        private bool ShouldSerializeProgressValue()
        {
            return false;
        }

        public string ProgressText
        {
            get { return _progressText; }
            set { _progressText = value; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Bitmap image = new Bitmap(Width, Height);
            Graphics gp = Graphics.FromImage(image);

            if (ucBaseControl.IsDesignMode)
            {
                gp.Clear(BackColor);
                e.Graphics.DrawImage(image, 0, 0);
                gp.Dispose();
                image.Dispose();
                return;
            }

            // Despite its name, this is the colour of the progress caption and the button text. It
            // falls back to the theme's disabled colour when the control is disabled or grayed.
            System.Drawing.Color backColor = ForeColor;
            //如果控件没有被禁用并且没有被置灰 
            if (Enabled && !isGrayed)
            {
                // Focus alone also shows the active back colour. The transparent case draws the
                // background through GraphicsHelper instead of a solid fill.
                if (Active || Focused)
                    gp.Clear(ActivedBackColor);
                else
                {
                    if (TransParent)
                        GraphicsHelper.DrawBackground(gp, this);
                    else
                        gp.Clear(BackColor);
                }
            }
            else
                backColor = ThemesManager.Theme.DisabledTextClr;

            //绘制圆角
            if (Round)
            {
                // In round mode this background and the rounded rectangle paint over what the
                // block above drew. The rounded rectangle uses ActivedBackColor only when Active,
                // not when merely focused.
                GraphicsHelper.DrawBackground(gp, this);
                Color penColor = Active ? ActivedBackColor : BackColor;
                Native.RoundRect(gp, System.Drawing.Drawing2D.DashStyle.Solid, 1, penColor,
                    penColor, new Rectangle(0, 0, Width, Height), 8, 8);
            }

            // The text area excludes the progress band; with Height 90 it would be 60 pixels tall.
            Rectangle textRect = new Rectangle(0, 0, Width, Height - _progressAreaHeight);

            if (Image != null)
            {
                // The layout helper replaces textRect with the space left beside the image.
                // ActiveImage is shown while Active if it is set; otherwise Image is used.
                Rectangle imgRect = TextImageRelation.CalculateTextImageRelationRectangle(TextImageRelationStyle.ImageBeforeText, new Rectangle(15, 0, Width, Height - _progressAreaHeight), Image, out textRect,TextHeight);

                GraphicsHelper.DrawImageWithDefaultColorKey(gp, Active ? ActiveImage != null ? ActiveImage : Image : Image, imgRect, ImageAlignment);                
            }

            // The bar keeps a 15-pixel margin on each side. With Width 300 and Height 90 it is
            // (15, 66, 270, 17).
            Rectangle progressRect = new Rectangle(15, Height - _progressAreaHeight + (_progressAreaHeight - _progressHeight)/2, Width - 30, _progressHeight);
            //绘制下方的阅读情况
            Brush progressBarBrush = new SolidBrush(ThemesManager.Theme.progressButtonBarClr);
            Brush progressBackBrush = new SolidBrush(ThemesManager.Theme.progressButtonBackClr);
            Brush progressTextBrush = new SolidBrush(backColor);
            gp.FillRectangle(progressBackBrush, progressRect);
            // Multiplying before dividing keeps integer precision: 270 * 40 / 100 = 108 pixels
            // filled. A ProgressMax of 0 draws an empty bar instead of dividing.
            gp.FillRectangle(progressBarBrush, new Rectangle(15, Height - _progressAreaHeight + (_progressAreaHeight - _progressHeight)/2, ProgressMax != 0 ? (Width - 30) * ProgressValue / ProgressMax : 0, _progressHeight));

            StringFormat progressFormat = new StringFormat();
            Font progressFont = new Font("Arial", 10f);
            progressFormat.Alignment = StringAlignment.Far;
            if (string.IsNullOrEmpty(_progressText))
            {
                // The caption box is Width - 60 wide, so right-aligned text ends 30 pixels before
                // the bar's right end.
                gp.DrawString(string.Format("{0}/{1}", ProgressValue, ProgressMax), progressFont, progressTextBrush, new Rectangle(15, Height - _progressAreaHeight + (_progressAreaHeight - _progressHeight) / 2, Width - 60, _progressHeight), progressFormat);
            }
            else
            {
                gp.DrawString(_progressText, progressFont, progressTextBrush, new Rectangle(15, Height - _progressAreaHeight + (_progressAreaHeight - _progressHeight) / 2, Width - 60, _progressHeight), progressFormat);
            }
            progressBarBrush.Dispose();
            progressBackBrush.Dispose();
            progressTextBrush.Dispose();
            progressFont.Dispose();
            progressFormat.Dispose();



            String text = Text;
            if (TextVisible && !String.IsNullOrEmpty(text))
            {
                bool isCreateFont = false;
                Font wFont = Font;
                Size wSize = Native.MeasureString(Handle, text, textRect, wFont);

                // Shrinks the font one point at a time while the text is wider than 95% of
                // textRect or taller than it. The check for sizes below 10 comes before each step,
                // so a 12pt font can go 11, 10, 9 and then stop.
                if (AutoAdjustmentFont)
                {
                    while (wSize.Width > textRect.Width * 0.95f || wSize.Height > textRect.Height)
                    {                        
                        if (wFont.Size < 10f)
                        {
                            break;
                        }
                        // The control's own Font is never disposed. isCreateFont marks that wFont
                        // is a font created here, so each intermediate font and the final one are
                        // released.
                        Font temp = wFont;
                        wFont = new Font(temp.Name, temp.Size - 1, temp.Style);
                        if (isCreateFont)
                        {
                            temp.Dispose();
                            temp = null;
                        }
                        isCreateFont = true;                        
                        wSize = Native.MeasureString(Handle, text, textRect, wFont);
                    }
                }                

                double x, y;
                StringFormat format = new StringFormat();
                format.FormatFlags = StringFormatFlags.NoWrap;
                HorizontalAlignment halign = GraphicsHelper.HorizonAlign(Alignment);
                if (halign == HorizontalAlignment.Center)
                {
                    format.Alignment = StringAlignment.Center;
                    // The offset is computed in integers: a 200-wide area and 150-wide text give x
                    // = 25. Any alignment whose result falls below 2 is pulled back to 2.
                    x = (textRect.Width - wSize.Width) / 2;
                }
                else if (halign == HorizontalAlignment.Left)
                {
                    format.Alignment = StringAlignment.Near;
                    x = 2;
                }
                else
                {
                    format.Alignment = StringAlignment.Far;
                    x = textRect.Width - wSize.Width - 2;
                }
                if (x < 2)
                    x = 2;

                format.LineAlignment = StringAlignment.Near;
                VerticalAlignment valign = GraphicsHelper.VerticalAlign(Alignment);
                // The vertical offset is not clamped, so text taller than textRect starts above
                // it.
                if (valign == VerticalAlignment.Middle)
                    y = (textRect.Height - wSize.Height) / 2;
                else if (valign == VerticalAlignment.Top)
                    y = 2;
                else
                    y = textRect.Height - wSize.Height - 2;

                SolidBrush brush = new SolidBrush(backColor);
                // The drawn width is capped at textRect.Width - 4, which clips text that still
                // does not fit after shrinking.
                RectangleF wRect = new RectangleF((float)(textRect.Left + x), (float)(textRect.Top + y),
                    textRect.Width - 4 > wSize.Width ? wSize.Width : textRect.Width - 4,
                    wSize.Height);
                gp.DrawString(text, wFont, brush, wRect, format);
                brush.Dispose();
                format.Dispose();
                if (isCreateFont)
                    wFont.Dispose();
            }
             // The selection frame is drawn last, inset by one pixel, over everything else.
             if (Selected)
             {
                 GraphicsHelper.DrawHollowRoundRectangle(gp, System.Drawing.Drawing2D.DashStyle.Solid, 2, ThemesManager.Theme.LabelBoxSelectedBorderClr,
                     new Rectangle(ClientRectangle.X + 1, ClientRectangle.Y + 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2),
                     24, 24);
             }
            // The composed bitmap is copied once; then it and its graphics are released.
            e.Graphics.DrawImage(image, 0, 0);
            gp.Dispose();
            image.Dispose();
        }
    }
}
