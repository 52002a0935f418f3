/*
 * Wraps common drawing steps for a caller-supplied Graphics or Bitmap in static methods that keep
 * no state between calls. Aligned text and image drawing first turn an Alignment value into
 * separate horizontal and vertical choices through HorizonAlign and VerticalAlign. They then
 * compute offsets inside a target rectangle, and the text paths can shrink the font a point at a
 * time until the text fits within 95% of the rectangle. Other methods inset lines and rectangles
 * by pen width, paint corner images from the resource manager, copy a parent's background and plot
 * an anti-aliased ellipse pixel by pixel. The last group splits long labels into two or three
 * lines and returns a shrunk font to the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using XmasCE.OS;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// 提供封裝常用繪圖操作。
    /// </summary>
    /// <remarks>例如，將文字對齊並繪於矩型中。</remarks>
    public sealed class GraphicsHelper
    {
        /// <summary>
        /// 取得當前活動視窗。
        /// </summary>
        /// <remarks>
        /// 當有動態視窗或是module內部的IForm物件時，可透過此方法取得真正的活動視窗。
        /// </remarks>
        /// <returns>傳回當前活動視窗。</returns>
        /// <seealso cref="ucForm.WeakenControls"/>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static bool NotifyActivedFormWeakened()
        {
            // result is only set inside the first delegate, so the method returns true only if
            // UIHelper.UIThread has run that delegate by the time it returns; the second delegate
            // does nothing.
            bool result = false;
            UIHelper.UIThread(ucForm.ForegroundForm, delegate()
            {
                // ForegroundForm is read again inside the delegate, so the flag is set on
                // whichever form is in the foreground when the delegate actually runs.
                ucForm.ForegroundForm.WeakenControls = true;

                result = true;
            },
            delegate()
            {
            }
            );

            return result;
        }

        /// <summary>
        /// 取得垂直方向上對齊值。
        /// </summary>
        /// <param name="align">樣式值。</param>
        /// <returns>傳回垂直方向對齊值。有垂直中間對齊、靠上對齊、靠下對齊。</returns>
        public static VerticalAlignment VerticalAlign(Alignment align)
        {
            // Classifies by the raw numeric value rather than by bit tests: below 15 gives Top, 15
            // through 254 gives Middle, 255 and above gives Bottom. A value of 14 is Top, 15 is
            // Middle and 255 is Bottom, so the result depends entirely on the numbers assigned to
            // the Alignment members and their order.
            uint value = (uint)align;

            if (value < 15U)
                return VerticalAlignment.Top;
            else if (value < 255U)
                return VerticalAlignment.Middle;
            else
                return VerticalAlignment.Bottom;
        }

        /// <summary>
        /// 取得水平方向上對齊值。
        /// </summary>
        /// <param name="align">樣式值。</param>
        /// <returns>傳回水平方向對齊值。有水平方向中間對齊、靠左對齊、靠右對齊。</returns>
        public static HorizontalAlignment HorizonAlign(Alignment align)
        {
            uint value = (uint)align;

            // Tests bit masks in a fixed order: any of the three Right bits wins, then any of the
            // three Center bits, and a value with neither falls back to Left. A value that carries
            // both a Right and a Center bit is therefore treated as Right.
            if ((value & ((uint)(Alignment.BottomRight | Alignment.MiddleRight | Alignment.TopRight))) != 0)
                return HorizontalAlignment.Right;
            else if ((value & ((uint)(Alignment.BottomCenter | Alignment.MiddleCenter | Alignment.TopCenter))) != 0)
                return HorizontalAlignment.Center;
            else
                return HorizontalAlignment.Left;
        }

        /// <summary>
        /// 將字串對齊繪於GDI+繪圖介面。
        /// </summary>
        /// <param name="g">欲繪圖的繪圖介面。</param>
        /// <param name="text">欲繪圖的字串。</param>
        /// <param name="textFont">繪圖字體。</param>
        /// <param name="textColor">繪圖顏色。</param>
        /// <param name="rc">繪圖矩形。</param>
        /// <param name="align">繪圖字串對齊方式。</param>
        /// <param name="bFontAutoAdjustment">是否自動調整字型大小。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawString(Graphics g, string text, Font textFont, Color textColor, Rectangle rc, Alignment align, bool bFontAutoAdjustment)
        {
            // A null or empty string returns before any measuring, font creation or drawing.
            if (string.IsNullOrEmpty(text))
                return;

            // Tracks whether textFont currently refers to a font created by this method; the
            // caller's font is never disposed here, only the smaller copies made while shrinking.
            bool bNeedDispose = false;

            //計算文字繪圖大小。
            SizeF textSize = g.MeasureString(text, textFont);

            // Holds the font being replaced in each shrink step so it can be released once the
            // next smaller size exists.
            Font adjustFont;

            //判斷字型大小是否自動調整。如已字型大小調整擋矩型區域則自動減少顯示字型。
            if (bFontAutoAdjustment)
            {
                //如果調整到字型下限則退出。
                while ((int)textSize.Width > rc.Width * 0.95f)
                {
                    // The check truncates the size before comparing, so a 9pt font still shrinks
                    // once: starting from 12pt with text too wide, the loop goes 11, 10, 9, 8 and
                    // stops at 8. The loop also ends as soon as the truncated width fits within
                    // 95% of rc.Width; height is not checked in this overload.
                    if ((int)textFont.Size < 9) // min font size 9
                    {
                        break;
                    }

                    //將字型變小。

                    adjustFont = textFont;

                    // The new size is the truncated old size minus one, so a 10.5pt font becomes
                    // 9pt, not 9.5pt; the name and style carry over.
                    textFont = new Font(textFont.Name, (float)((int)textFont.Size - 1), textFont.Style);

                    // On the first step textFont is still the caller's font, so only fonts created
                    // in earlier steps are disposed.
                    if (bNeedDispose)
                    {
                        //釋出記憶體。
                        adjustFont.Dispose();
                        adjustFont = null;
                    }

                    //計算文字繪圖大小。
                    textSize = g.MeasureString(text, textFont);

                    // From here on textFont is a locally created font, which the end of the method
                    // releases.
                    bNeedDispose = true;
                }
            }

            //取得垂直及水平方向文字樣式。
            HorizontalAlignment hAlign = HorizonAlign(align);
            VerticalAlignment vAlign = VerticalAlign(align);

            int x, y;

            // NoClip lets glyphs that overhang the layout rectangle still be drawn, since textRC
            // below is cut down to the measured text size.
            StringFormat format = new StringFormat();
            format.FormatFlags = StringFormatFlags.NoClip;

            //根據水平繪圖位置判斷對齊樣式。
            if (hAlign == HorizontalAlignment.Center)
            {
                format.Alignment = StringAlignment.Center;

                // Centers by splitting the spare width: rc.Width 100 and text width 60 give x =
                // 20. Text wider than rc makes x negative, which the clamp below lifts to 1.
                x = (rc.Width - (int)textSize.Width) / 2;
            }
            else if (hAlign == HorizontalAlignment.Left)
            {
                format.Alignment = StringAlignment.Near;

                // Left-aligned text starts 2 pixels in from rc.Left.
                x = 2;
            }
            else
            {
                format.Alignment = StringAlignment.Far;

                // Right-aligned text ends 2 pixels before the right edge: 100 − 60 − 2 gives x =
                // 38.
                x = rc.Width - (int)textSize.Width - 2;
            }

            //如果文字寬度大於矩形則使用矩形寬度。
            if (x < 1)
                x = 1;

            // Vertical placement comes entirely from y below, so the format always puts lines at
            // the top of textRC.
            format.LineAlignment = StringAlignment.Near;

            //根據垂直繪圖位置判斷對齊樣式。
            if (vAlign == VerticalAlignment.Middle)
            {
                // Same split as horizontally: rc.Height 30 and text height 14 give y = 8.
                y = (rc.Height - (int)textSize.Height) / 2;
            }
            else if (vAlign == VerticalAlignment.Top)
            {
                y = 2;
            }
            else
            {
                // Bottom alignment keeps a 2 pixel margin; like x, y is clamped to at least 1 when
                // the text is taller than the space.
                y = rc.Height - (int)textSize.Height - 2;
            }

            if (y < 1)
                y = 1;

            // Space left from the offset to rc's far edges. textRC takes the smaller of this and
            // the measured text size, so rc 100×30 with x 20, y 8 and text 60×14 gives a 60×14
            // rectangle, while text wider than rc is cut to rc.Width − 1.
            int width = rc.Width - x;
            int height = rc.Height - y;

            //建立繪圖矩形。
            Rectangle textRC = new Rectangle(rc.Left + x, rc.Top + y, width > (int)textSize.Width ? (int)textSize.Width : width, height > (int)textSize.Height ? (int)textSize.Height : height);

            //建立文字繪圖實體筆刷資料。
            SolidBrush brush = new SolidBrush(textColor);

            //繪上字串。      
            g.DrawString(text, textFont, brush, textRC, format);

            //釋放記憶體。
            brush.Dispose();
            format.Dispose();

            // Only a font made during shrinking is released; when no step ran, textFont is still
            // the caller's and stays alive.
            if (bNeedDispose)
                textFont.Dispose();
        }

        /// <summary>
        /// 將字串對齊繪於GDI+繪圖介面。
        /// </summary>
        /// <param name="g">欲繪圖的繪圖介面。</param>
        /// <param name="text">欲繪圖的字串。</param>
        /// <param name="textFont">繪圖字體。</param>
        /// <param name="textColor">繪圖顏色。</param>
        /// <param name="rc">繪圖矩形。</param>
        /// <param name="align">繪圖字串對齊方式。</param>
        /// <param name="bFontAutoAdjustment">是否自動調整字型大小。</param>
        /// <param name="eslipseAfterAutoAdjustment">字串在自動調整字型後繪圖是否使用省略字號。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawString(Graphics g, string text, Font textFont, Color textColor, Rectangle rc, Alignment align, bool bFontAutoAdjustment, bool eslipseAfterAutoAdjustment)
        {
            // Same early return on null or empty text as the other text overloads.
            if (string.IsNullOrEmpty(text))
                return;

            bool bNeedDispose = false;
            // Working copy of the ellipsis choice, because auto-adjustment below may switch it off
            // or restore it.
            bool bEslipseAfterAutoAdjustment = eslipseAfterAutoAdjustment;

            //計算文字繪圖大小。
            SizeF textSize = g.MeasureString(text, textFont);

            Font adjustFont;

            //判斷字型大小是否自動調整。如已字型大小調整擋矩型區域則自動減少顯示字型。
            if (bFontAutoAdjustment)
            {
                // With auto-adjustment on, ellipsis drawing is off unless shrinking reaches its
                // floor; text that fits after shrinking goes through the GDI+ path instead.
                bEslipseAfterAutoAdjustment = false;

                //如果調整到字型下限則退出。
                while ((int)textSize.Width > rc.Width * 0.95f || (int)textSize.Height > rc.Height * 0.95f)
                {
                    // Unlike the first overload this loop shrinks while either width or height
                    // exceeds 95% of rc. Reaching the floor, which truncates the same way so 9pt
                    // still shrinks to 8pt, is the only way the ellipsis choice is restored.
                    if ((int)textFont.Size < 9) // min font size 9
                    {
                        bEslipseAfterAutoAdjustment = eslipseAfterAutoAdjustment;

                        break;
                    }

                    //將字型變小。

                    adjustFont = textFont;

                    textFont = new Font(textFont.Name, (float)((int)textFont.Size - 1), textFont.Style);

                    if (bNeedDispose)
                    {
                        //釋出記憶體。
                        adjustFont.Dispose();
                        adjustFont = null;
                    }

                    //計算文字繪圖大小。
                    textSize = g.MeasureString(text, textFont);

                    bNeedDispose = true;
                }
            }

            //取得垂直及水平方向文字樣式。
            HorizontalAlignment hAlign = HorizonAlign(align);
            VerticalAlignment vAlign = VerticalAlign(align);

            // The Native.DrawText path runs when the ellipsis flag was passed and either
            // auto-adjustment was off or shrinking hit its floor.
            if (bEslipseAfterAutoAdjustment)
            {
                // Starts from a fixed base set of flags and ORs in alignment flags below; Left and
                // Top add nothing of their own.
                int nTextFormatFlags = 0x48800;

                //根據水平繪圖位置判斷對齊樣式。
                if (hAlign == HorizontalAlignment.Center)
                {
                    nTextFormatFlags = nTextFormatFlags | (int)DTFlags.DT_CENTER;
                }
                else if (hAlign == HorizontalAlignment.Right)
                {
                    nTextFormatFlags = nTextFormatFlags | (int)DTFlags.DT_RIGHT;
                }

                //根據垂直繪圖位置判斷對齊樣式。
                if (vAlign == VerticalAlignment.Middle)
                {
                    nTextFormatFlags = nTextFormatFlags | (int)DTFlags.DT_VCENTER;
                }
                else if (vAlign != VerticalAlignment.Top)
                {
                    // Any vertical value other than Middle and Top is treated as Bottom.
                    nTextFormatFlags = nTextFormatFlags | (int)DTFlags.DT_BOTTOM;
                }

                // This path draws into the whole rc, with placement left to the flags, rather than
                // into a computed text rectangle.
                Native.DrawText(g, text, textFont, textColor, rc, nTextFormatFlags);
            }
            else
            {
                // Without ellipsis the text is placed exactly as in the first overload: offsets
                // with 2 pixel margins, clamped to at least 1, and a rectangle cut to the measured
                // size.
                int x, y;

                StringFormat format = new StringFormat();
                format.FormatFlags = StringFormatFlags.NoClip;

                //根據水平繪圖位置判斷對齊樣式。
                if (hAlign == HorizontalAlignment.Center)
                {
                    format.Alignment = StringAlignment.Center;

                    x = (rc.Width - (int)textSize.Width) / 2;
                }
                else if (hAlign == HorizontalAlignment.Left)
                {
                    format.Alignment = StringAlignment.Near;

                    x = 2;
                }
                else
                {
                    format.Alignment = StringAlignment.Far;

                    x = rc.Width - (int)textSize.Width - 2;
                }

                //如果文字寬度大於矩形則使用矩形寬度。
                if (x < 1)
                    x = 1;

                format.LineAlignment = StringAlignment.Near;

                //根據垂直繪圖位置判斷對齊樣式。
                if (vAlign == VerticalAlignment.Middle)
                {
                    y = (rc.Height - (int)textSize.Height) / 2;
                }
                else if (vAlign == VerticalAlignment.Top)
                {
                    y = 2;
                }
                else
                {
                    y = rc.Height - (int)textSize.Height - 2;
                }

                if (y < 1)
                    y = 1;

                int width = rc.Width - x;
                int height = rc.Height - y;

                //建立繪圖矩形。
                Rectangle textRC = new Rectangle(rc.Left + x, rc.Top + y, width > (int)textSize.Width ? (int)textSize.Width : width, height > (int)textSize.Height ? (int)textSize.Height : height);

                //建立文字繪圖實體筆刷資料。
                SolidBrush brush = new SolidBrush(textColor);

                //繪上字串。      
                g.DrawString(text, textFont, brush, textRC, format);

                //釋放記憶體。
                brush.Dispose();
                format.Dispose();
            }

            // On both drawing paths only a font created while shrinking is disposed; the caller's
            // font is left alone.
            if (bNeedDispose)
                textFont.Dispose();
        }

        /// <summary>
        /// 將字串對齊繪於GDI繪圖介面。
        /// </summary>
        /// <param name="g">欲繪圖的繪圖GDI介面。</param>
        /// <param name="text">欲繪圖的字串。</param>
        /// <param name="textFont">繪圖字體。</param>
        /// <param name="textColor">繪圖顏色。</param>
        /// <param name="rc">繪圖矩形。</param>
        /// <param name="align">繪圖字串對齊方式。</param>
        /// <param name="bFontAutoAdjustment">是否自動調整字型大小。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawString(Graphics g, string text, Font textFont, Color textColor, Color backColor, Rectangle rc, Alignment align, bool bFontAutoAdjustment)
        {
            if (string.IsNullOrEmpty(text))
                return;

            bool bNeedDispose = false;

            //計算文字繪圖大小。
            Size textSize = new Size(0, 0);
            // Measurement goes through Native.MeasureString with rc and yields whole-pixel sizes,
            // so the arithmetic below needs none of the truncating casts used in the GDI+
            // overloads.
            textSize = Native.MeasureString(g, text, rc, textFont);

            Font adjustFont;

            //判斷字型大小是否自動調整。如已字型大小調整擋矩型區域則自動減少顯示字型。
            if (bFontAutoAdjustment)
            {
                //如果調整到字型下限則退出。
                while (textSize.Width > rc.Width * 0.95f)
                {
                    // Compares the exact size, so a 9pt font still shrinks to 8pt and a 9.5pt font
                    // to 8.5pt before the loop stops; only width is checked.
                    if (textFont.Size < 9) // min font size 9
                    {
                        break;
                    }

                    //將字型變小。

                    adjustFont = textFont;

                    // Keeps any fractional part of the size: 10.5pt becomes 9.5pt.
                    textFont = new Font(textFont.Name, textFont.Size - 1, textFont.Style);

                    if (bNeedDispose)
                    {
                        //釋出記憶體。
                        adjustFont.Dispose();
                        adjustFont = null;
                    }

                    //計算文字繪圖大小。
                    textSize = new Size(0, 0);
                    textSize = Native.MeasureString(g, text, rc, textFont);

                    bNeedDispose = true;
                }
            }

            // Base flags for Native.DrawText; alignment flags are ORed in below.
            int textFormatFlags = 0x810;

            //取得垂直及水平方向文字樣式。
            HorizontalAlignment hAlign = HorizonAlign(align);
            VerticalAlignment vAlign = VerticalAlign(align);

            int x, y;

            StringFormat format = new StringFormat();
            format.FormatFlags = StringFormatFlags.NoClip;

            //根據水平繪圖位置判斷對齊樣式。
            if (hAlign == HorizontalAlignment.Center)
            {
                format.Alignment = StringAlignment.Center;

                // DT_CENTER is added only when the text fits, meaning x is at least 1; wider text
                // is drawn from x = 1 without the center flag, so its start stays visible.
                x = (rc.Width - textSize.Width) / 2;

                if (x >= 1)
                    textFormatFlags |= (int)DTFlags.DT_CENTER;
            }
            else if (hAlign == HorizontalAlignment.Left)
            {
                format.Alignment = StringAlignment.Near;

                x = 2;
            }
            else
            {
                format.Alignment = StringAlignment.Far;

                x = rc.Width - textSize.Width - 2;

                // Right alignment always adds DT_RIGHT, even when the clamp below moves x to 1.
                textFormatFlags |= (int)DTFlags.DT_RIGHT;
            }

            //如果文字寬度大於矩形則使用矩形寬度。
            if (x < 1)
                x = 1;

            format.LineAlignment = StringAlignment.Near;

            //根據垂直繪圖位置判斷對齊樣式。
            if (vAlign == VerticalAlignment.Middle)
            {
                y = (rc.Height - textSize.Height) / 2;
            }
            else if (vAlign == VerticalAlignment.Top)
            {
                y = 2;
            }
            else
            {
                y = rc.Height - textSize.Height - 2;
            }

            if (y < 1)
                y = 1;

            // textRC is cut to the measured size, and Native.DrawText draws into it with the flags
            // built above, so right and center flags act inside that smaller rectangle.
            int width = rc.Width - x;
            int height = rc.Height - y;

            //建立繪圖矩形。
            Rectangle textRC = new Rectangle(rc.Left + x, rc.Top + y, width > textSize.Width ? textSize.Width : width, height > textSize.Height ? textSize.Height : height);

            //繪上字串。      
            Native.DrawText(g, text, textFont, textColor, textRC, textFormatFlags);
            format.Dispose();

            if (bNeedDispose)
                textFont.Dispose();
        }

        #region Draw Lines

        /// <summary>
        /// 繪一水平線於GDI+繪圖介面。
        /// </summary>
        /// <param name="g">GDI+ 繪圖介面。</param>
        /// <param name="pen">繪圖線筆。</param>
        /// <param name="x0">起始X軸位置。</param>
        /// <param name="x1">終點X軸位置。</param>
        /// <param name="y">水平位置。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawHLine(Graphics g, Pen pen, int x0, int x1, int y)
        {
            // pen.Width is truncated to whole pixels, then the line moves down by half of it
            // rounded up: widths 1 and 2 shift by 1, width 3 by 2. This moves the stroke, which
            // GDI+ centers on the line, to lie on or below y.
            int width = (int)pen.Width;

            int offset = (width + 1) / 2;

            g.DrawLine(pen, x0, y + offset, x1, y + offset);
        }

        /// <summary>
        /// 繪一垂直線於GDI+繪圖介面。
        /// </summary>
        /// <param name="g">GDI+ 繪圖介面。</param>
        /// <param name="pen">繪圖線筆。</param>
        /// <param name="x">垂直位置。</param>
        /// <param name="y0">起始Y軸位置。</param>
        /// <param name="y1">終點Y軸位置。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawVLine(Graphics g, Pen pen, int x, int y0, int y1)
        {
            // Same half-width shift as DrawHLine, applied to the right of x instead of below y.
            int width = (int)pen.Width;

            int offset = (width + 1) / 2;

            g.DrawLine(pen, x + offset, y0, x + offset, y1);
        }

        /// <summary>
        /// 繪一方型於GDI+繪圖介面。
        /// </summary>
        /// <param name="g">GDI+ 繪圖介面。</param>
        /// <param name="pen">繪圖線筆。</param>
        /// <param name="rc">矩形繪圖範圍。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawRectangle(Graphics g, Pen pen, Rectangle rc)
        {
            // Pulls the outline in from rc's edges using the truncated pen width: halfWidth moves
            // the corner in and shrink reduces both sides. Width 1 gives offset 0 and shrink 1,
            // width 2 gives 1 and 3, width 3 gives 1 and 3, width 4 gives 2 and 5.
            int width = (int)pen.Width;

            int halfWidth = width / 2;
            int shrink = (width + 1) / 2 + width / 2 + (width + 1) % 2;

            g.DrawRectangle(pen, new Rectangle(rc.Left + halfWidth, rc.Top + halfWidth, rc.Width - shrink, rc.Height - shrink));
        }

        #endregion

        /// <summary>
        /// 繪一實體圓角方型於GDI+繪圖介面。
        /// </summary>
        /// <param name="g">GDI+繪圖介面。</param>
        /// <param name="lineStyle">實體方型外圍線樣式。</param>
        /// <param name="penWidth">實體方型外圍線寬度。</param>
        /// <param name="penColor">實體方型外圍線顏色。</param>
        /// <param name="rc">實體方型外圍區域。</param>
        /// <param name="roundWitdh">實體圓角方型圓弧寬度。</param>
        /// <param name="roundHeight">實體圓角方型圓弧高度。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawHollowRoundRectangle(Graphics g, DashStyle lineStyle, int penWidth, Color penColor, Rectangle rc, int roundWitdh, int roundHeight)
        {
            // Uses the same inset arithmetic as DrawRectangle on penWidth, then hands the reduced
            // rectangle and corner sizes to Native.RoundRect.
            int halfWidth = penWidth / 2;
            int shrink = (penWidth + 1) / 2 + penWidth / 2 + (penWidth + 1) % 2;

            Native.RoundRect(g, lineStyle, penWidth, penColor,
                new Rectangle(rc.Left + halfWidth, rc.Top + halfWidth,
                rc.Width - shrink, rc.Height - shrink),
                roundWitdh, roundHeight);
        }

        #region Draw Image

        /// <summary>
        /// 將圖片繪於GDI+繪圖介面中，並濾除圖片背景色。
        /// </summary>
        /// <param name="g">GDI+繪圖介面。</param>
        /// <param name="image">欲繪圖片。</param>
        /// <param name="destRect">繪圖位置。</param>
        /// <param name="srcRect">圖片範圍。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawImageWithDefaultColorKey(Graphics g, Image image, Rectangle destRect, Rectangle srcRect)
        {
            // A null g or image makes the call do nothing.
            if (g != null && image != null)
            {
                ImageAttributes imageAttr = new ImageAttributes();

                //使用圖片背景鍵色做為透明色，將圖片背景變成透明。
                Color color = Drawing.ImageHelper.BackgroundKeyColor(image);

                // A key range from one color to the same color makes exactly that color
                // transparent; every other pixel draws normally.
                imageAttr.SetColorKey(color, color);

                // The source area is stretched to fill destRect, unlike the aligned overloads,
                // which draw at source size.
                g.DrawImage(image, destRect, srcRect.Left, srcRect.Top, srcRect.Width, srcRect.Height, GraphicsUnit.Pixel, imageAttr);
                imageAttr.Dispose();
            }
        }

        /// <summary>
        /// 將圖片繪於GDI+繪圖介面中，並濾除圖片背景色。
        /// </summary>
        /// <param name="g">GDI+繪圖介面。</param>
        /// <param name="image">欲繪圖片。</param>
        /// <param name="destRect">繪圖位置。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawImageWithDefaultColorKey(Graphics g, Image image, Rectangle destRect)
        {
            // Uses the whole image as source; the null check comes first because image.Width is
            // read to build that rectangle.
            if (image != null)
                DrawImageWithDefaultColorKey(g, image, destRect, new Rectangle(0, 0, image.Width, image.Height));
        }

        /// <summary>
        /// 將圖片繪於GDI+繪圖介面中，並濾除圖片背景色。
        /// </summary>
        /// <param name="g">GDI+繪圖介面。</param>
        /// <param name="image">欲繪圖片。</param>
        /// <param name="x">繪圖X軸位置。</param>
        /// <param name="y">繪圖Y軸位置。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawImageWithDefaultColorKey(Graphics g, Image image, int x, int y)
        {
            // Draws the whole image at its own size with its top-left corner at (x, y).
            if (image != null)
                DrawImageWithDefaultColorKey(g, image, new Rectangle(x, y, image.Width, image.Height), new Rectangle(0, 0, image.Width, image.Height));
        }

        /// <summary>
        /// 將圖片對齊繪於GDI+繪圖介面中，並濾除圖片背景色。
        /// </summary>
        /// <param name="g">GDI+繪圖介面。</param>
        /// <param name="image">欲繪圖片。</param>
        /// <param name="destRect">圖片於繪圖介面中遵守對齊規範的繪圖區域。</param>
        /// <param name="align">繪圖對齊樣式。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawImageWithDefaultColorKey(Graphics g, Image image, Rectangle destRect, Alignment align)
        {
            // Aligns the whole image inside destRect with its background color keyed out.
            if (image != null)
                DrawImageWithDefaultColorKey(g, image, destRect, new Rectangle(0, 0, image.Width, image.Height), align);
        }

        /// <summary>
        /// 將圖片對齊繪於GDI+繪圖介面中，並濾除圖片背景色。
        /// </summary>
        /// <param name="g">GDI+繪圖介面。</param>
        /// <param name="image">欲繪圖片。</param>
        /// <param name="destRect">圖片於繪圖介面中遵守對齊規範的繪圖區域。</param>
        /// <param name="srcRect">原圖需繪圖的範圍。</param>
        /// <param name="align">繪圖對齊樣式。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawImageWithDefaultColorKey(Graphics g, Image image, Rectangle destRect, Rectangle srcRect, Alignment align)
        {
            // Same color-key setup as the stretching overload, but placement is delegated to
            // DrawImage, which draws at source size aligned in destRect; the attributes are
            // disposed only after drawing.
            if (g != null && image != null)
            {
                ImageAttributes imageAttr = new ImageAttributes();

                //使用圖片背景鍵色做為透明色，將圖片背景變成透明。
                Color color = Drawing.ImageHelper.BackgroundKeyColor(image);

                imageAttr.SetColorKey(color, color);

                DrawImage(g, image, destRect, srcRect, align, imageAttr);
                imageAttr.Dispose();
            }
        }

        /// <summary>
        /// 將圖片對齊繪於GDI+繪圖介面中。
        /// </summary>
        /// <param name="g">GDI+繪圖介面。</param>
        /// <param name="image">欲繪圖片。</param>
        /// <param name="destRect">圖片於繪圖介面中遵守對齊規範的繪圖區域。</param>
        /// <param name="align">繪圖對齊樣式。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawImage(Graphics g, Image image, Rectangle destRect, Alignment align)
        {
            // Uses the whole image as source and passes no attributes, so the plain GDI+ DrawImage
            // overload is chosen.
            DrawImage(g, image, destRect, new Rectangle(0, 0, image.Width, image.Height), align, null);
        }

        /// <summary>
        /// 將圖片對齊繪於GDI+繪圖介面中。
        /// </summary>
        /// <param name="g">GDI+繪圖介面。</param>
        /// <param name="image">欲繪圖片。</param>
        /// <param name="destRect">圖片於繪圖介面中遵守對齊規範的繪圖區域。</param>
        /// <param name="srcRect">原圖需繪圖的範圍。</param>
        /// <param name="align">繪圖對齊樣式。</param>
        /// <param name="imageAttr">圖片屬性值。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawImage(Graphics g, Image image, Rectangle destRect, Rectangle srcRect, Alignment align, ImageAttributes imageAttr)
        {
            // A null g or image draws nothing.
            if (g != null && image != null)
            {
                int x, y;

                HorizontalAlignment hAlign = HorizonAlign(align);
                if (hAlign == HorizontalAlignment.Center)
                {
                    // The image keeps its source size and is only positioned. A destRect 100 wide
                    // at Left 10 with a 40 wide source gives x = 10 + 30 = 40 when centered, or
                    // 110 − 40 = 70 when right-aligned. A source wider than destRect puts x left
                    // of destRect, so the image spills past both sides.
                    x = destRect.Left + (destRect.Width - srcRect.Width) / 2;
                }
                else if (hAlign == HorizontalAlignment.Right)
                {
                    x = destRect.Right - srcRect.Width;
                }
                else
                {
                    x = destRect.Left;
                }

                VerticalAlignment vAlign = VerticalAlign(align);
                if (vAlign == VerticalAlignment.Middle)
                {
                    // Vertical placement mirrors the horizontal: Middle splits the spare height
                    // and Bottom lines the image's bottom up with destRect.Bottom.
                    y = destRect.Top + (destRect.Height - srcRect.Height) / 2;
                }
                else if (vAlign == VerticalAlignment.Bottom)
                {
                    y = destRect.Bottom - srcRect.Height;
                }
                else
                {
                    y = destRect.Top;
                }

                // Without attributes the overload taking a source Rectangle is enough; with them,
                // the overload that accepts ImageAttributes needs the source passed as separate
                // coordinates.
                if (imageAttr == null)
                    g.DrawImage(image, new Rectangle(x, y, srcRect.Width, srcRect.Height), srcRect, GraphicsUnit.Pixel);
                else
                    g.DrawImage(image, new Rectangle(x, y, srcRect.Width, srcRect.Height), srcRect.Left, srcRect.Top, srcRect.Width, srcRect.Height, GraphicsUnit.Pixel, imageAttr);
            }
        }

        #endregion

        /// <summary>
        /// 清除繪圖介面上控制項的繪圖區域並將畫面保持在目前控制項所在其父容器背景狀態。
        /// </summary>
        /// <param name="g">繪圖介面。</param>
        /// <param name="control">控制項。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawBackground(Graphics g, Control control)
        {
            // Only the direct parent is examined. g is treated as being in the control's own
            // coordinates: the parent's background is copied from the area at control.Bounds to
            // (0, 0), so the control shows the part of the parent's image it covers.
            if (control.Parent is ucForm)
            {
                ucForm frm = control.Parent as ucForm;

                if (frm.Background != null)
                {
                    g.DrawImage(frm.Background, 0, 0, control.Bounds, GraphicsUnit.Pixel);
                }
                else
                {
                    // Without a background image the surface is filled with the form's BackColor.
                    g.Clear(frm.BackColor);
                }
            }
            else if (control.Parent is ucUserControl)
            {
                ucUserControl userCtrl = control.Parent as ucUserControl;

                // Same as the form case, using the user control's current background image or its
                // BackColor.
                if (userCtrl.CurrentBackgroundImage != null)
                {
                    g.DrawImage(userCtrl.CurrentBackgroundImage, 0, 0, control.Bounds, GraphicsUnit.Pixel);
                }
                else
                {
                    g.Clear(userCtrl.BackColor);
                }
            }
            else if (control.Parent != null)
            {
                // Any other parent contributes only its BackColor; a control with no parent leaves
                // g untouched.
                g.Clear(control.Parent.BackColor);
            }
        }

        /// <summary>
        /// 將圓角方型圖案繪圖於指定繪圖介面中。
        /// </summary>
        /// <param name="g">繪圖介面。</param>
        /// <param name="rec">繪圖矩形。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawRoundRect(Graphics g, Rectangle rec)
        {
            // Draws the four corner images inset 1 pixel from each edge of rec; a corner whose
            // image is null is skipped, and nothing is drawn between the corners.
            Image image = Resources.ImagesManager.Window.RoundRect_TopLeftRound;

            if (image != null)
                g.DrawImage(image, rec.Left + 1, rec.Top + 1);

            // Right corners subtract the image's own width so its right edge lands 1 pixel inside
            // rec: rec.Left 0, Width 100 and an 8 pixel image give x = 91.
            image = Resources.ImagesManager.Window.RoundRect_TopRightRound;

            if (image != null)
                g.DrawImage(image, rec.Left + rec.Width - image.Width - 1, rec.Top + 1);

            image = Resources.ImagesManager.Window.RoundRect_BottomLeftRound;

            if (image != null)
                g.DrawImage(image, rec.Left + 1, rec.Top + rec.Height - image.Height - 1);

            image = Resources.ImagesManager.Window.RoundRect_BottomRightRound;

            if (image != null)
                g.DrawImage(image, rec.Left + rec.Width - image.Width - 1, rec.Top + rec.Height - image.Height - 1);
        }

        /// <summary>
        /// 將按鈕專用的圓角方型圖案繪圖於指定繪圖介面中。
        /// </summary>
        /// <param name="g">繪圖介面。</param>
        /// <param name="rec">繪圖矩形。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawButtonRoundRect(Graphics g, Rectangle rec)
        {
            // Same four-corner pattern as DrawRoundRect, but flush with rec's edges with no 1
            // pixel inset.
            Image image = Resources.ImagesManager.Window.ButtonRoundRect_TopLeft;

            if (image != null)
                g.DrawImage(image, rec.Left, rec.Top);

            image = Resources.ImagesManager.Window.ButtonRoundRect_TopRight;

            if (image != null)
                g.DrawImage(image, rec.Left + rec.Width - image.Width, rec.Top);

            image = Resources.ImagesManager.Window.ButtonRoundRect_BottomLeft;

            if (image != null)
                g.DrawImage(image, rec.Left, rec.Top + rec.Height - image.Height);

            image = Resources.ImagesManager.Window.ButtonRoundRect_BottomRight;

            if (image != null)
                g.DrawImage(image, rec.Left + rec.Width - image.Width, rec.Top + rec.Height - image.Height);
        }

        /// <summary>
        /// 將面版專用的圓角方型圖案繪圖於指定繪圖介面中。
        /// </summary>
        /// <param name="g">繪圖介面。</param>
        /// <param name="rec">繪圖矩形。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawPanelRoundRect(Graphics g, Rectangle rec)
        {
            // Flush four-corner pattern like DrawButtonRoundRect, using the panel corner images.
            Image image = Resources.ImagesManager.Window.PanelRoundRect_TopLeft;

            if (image != null)
                g.DrawImage(image, rec.Left, rec.Top);

            image = Resources.ImagesManager.Window.PanelRoundRect_TopRight;

            if (image != null)
                g.DrawImage(image, rec.Left + rec.Width - image.Width, rec.Top);

            image = Resources.ImagesManager.Window.PanelRoundRect_BottomLeft;

            if (image != null)
                g.DrawImage(image, rec.Left, rec.Top + rec.Height - image.Height);

            image = Resources.ImagesManager.Window.PanelRoundRect_BottomRight;

            if (image != null)
                g.DrawImage(image, rec.Left + rec.Width - image.Width, rec.Top + rec.Height - image.Height);
        }

        /// <summary>
        /// 將單選按鈕專用的圓角方型圖案繪圖於指定繪圖介面中。
        /// </summary>
        /// <param name="g">繪圖介面。</param>
        /// <param name="rec">繪圖矩形。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawRadioRoundRect(Graphics g, Rectangle rec)
        {
            // Flush four-corner pattern using the radio button corner images.
            Image image = Resources.ImagesManager.Window.Radio_TopLeftRound;

            if (image != null)
                g.DrawImage(image, rec.Left, rec.Top);

            image = Resources.ImagesManager.Window.Radio_TopRightRound;

            if (image != null)
                g.DrawImage(image, rec.Left + rec.Width - image.Width, rec.Top);

            image = Resources.ImagesManager.Window.Radio_BottomLeftRound;

            if (image != null)
                g.DrawImage(image, rec.Left, rec.Top + rec.Height - image.Height);

            image = Resources.ImagesManager.Window.Radio_BottomRightRound;

            if (image != null)
                g.DrawImage(image, rec.Left + rec.Width - image.Width, rec.Top + rec.Height - image.Height);
        }

        /// <summary>
        /// 將單選按鈕「啟動」式樣專用的圓角方型圖案繪圖於指定繪圖介面中。
        /// </summary>
        /// <param name="g">繪圖介面。</param>
        /// <param name="rec">繪圖矩形。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawRadioActiveRoundRect(Graphics g, Rectangle rec)
        {
            // Flush four-corner pattern using the active radio button corner images.
            Image image = Resources.ImagesManager.Window.Radio_ActiveTopLeftRound;

            if (image != null)
                g.DrawImage(image, rec.Left, rec.Top);

            image = Resources.ImagesManager.Window.Radio_ActiveTopRightRound;

            if (image != null)
                g.DrawImage(image, rec.Left + rec.Width - image.Width, rec.Top);

            image = Resources.ImagesManager.Window.Radio_ActiveBottomLeftRound;

            if (image != null)
                g.DrawImage(image, rec.Left, rec.Top + rec.Height - image.Height);

            image = Resources.ImagesManager.Window.Radio_ActiveBottomRightRound;

            if (image != null)
                g.DrawImage(image, rec.Left + rec.Width - image.Width, rec.Top + rec.Height - image.Height);
        }

        /// <summary>
        /// 將單選按鈕「選取」式樣專用的圓角方型圖案繪圖於指定繪圖介面中。
        /// </summary>
        /// <param name="g">繪圖介面。</param>
        /// <param name="rec">繪圖矩形。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawRadioCheckedRoundRect(Graphics g, Rectangle rec)
        {
            // Flush four-corner pattern using the checked radio button corner images.
            Image image = Resources.ImagesManager.Window.Radio_CheckedTopLeftRound;

            if (image != null)
                g.DrawImage(image, rec.Left, rec.Top);

            image = Resources.ImagesManager.Window.Radio_CheckedTopRightRound;

            if (image != null)
                g.DrawImage(image, rec.Left + rec.Width - image.Width, rec.Top);

            image = Resources.ImagesManager.Window.Radio_CheckedBottomLeftRound;

            if (image != null)
                g.DrawImage(image, rec.Left, rec.Top + rec.Height - image.Height);

            image = Resources.ImagesManager.Window.Radio_CheckedBottomRightRound;

            if (image != null)
                g.DrawImage(image, rec.Left + rec.Width - image.Width, rec.Top + rec.Height - image.Height);
        }

        /// <summary>
        /// 繪一橢圓於Bitmap中。
        /// </summary>
        /// <param name="bm">Bitmap繪圖介面。</param>
        /// <param name="x1">外接矩形的一個頂點X座標。</param>
        /// <param name="y1">外接矩形的一個頂點Y座標。</param>
        /// <param name="x2">外接矩形的對角點X座標。</param>
        /// <param name="y2">外接矩形的對角點Y座標。</param>
        /// <param name="color">顏色。</param>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static void DrawEllipse(Bitmap bm, int x1, int y1, int x2, int y2, Color color)
        {
            // The center is the midpoint of the two corners, computed in integer math.
            int x, y;
            x = (x1 + x2) / 2;
            y = (y1 + y2) / 2;

            int width = x2 - x1;
            int height = y2 - y1;

            // Semi-axes are half the absolute width and height, truncated: corners (10, 10) and
            // (31, 20) give a = 10 and b = 5.
            int a = (int)(Math.Abs(width) / 2.0f);
            int b = (int)(Math.Abs(height) / 2.0f);

            // ratio is the diagonal over b; b / ratio later bounds the rows handled by the second
            // loop. With a = 10 and b = 5 it is about 2.236, so b / ratio is also about 2.236 and
            // that loop runs for rows −2 to 2.
            float ratio = (float)(Math.Sqrt(a * a + b * b) / b);

            if (x2 < x1)
            {
                int temp = x1;
                x1 = x2;
                x2 = temp;

                temp = y1;
                y1 = y2;
                y2 = temp;
            }

            float y_ok;

            int r, g, b1;

            // The first loop walks every column from −a to a and computes the curve's vertical
            // offset there. Each column lights a point-symmetric pair, (x+i, y+offset) and (x−i,
            // y−offset), so sweeping both signs of i covers the top and bottom arcs.
            for (int i = -a; i <= a; i++)
            {
                float y1_ = (float)(b * Math.Sqrt(1f - (float)(i * i) / (float)(a * a)));

                // y_ok is the fractional part of the exact offset and splits the color between the
                // two pixels the curve passes between. At a = 10, b = 5, i = 3 the offset is about
                // 4.77: the pixel at row 4 gets 23% of the color and keeps 77% of its old value,
                // and the pixel at row 5 gets 77% of the color.
                y_ok = y1_ - (int)y1_;

                // Every plotted pixel must lie inside the bitmap, since Bitmap.GetPixel and
                // SetPixel throw for coordinates outside it. Each channel is a weighted sum whose
                // weights add to 1, so it stays within 0 to 255, and the written color is always
                // opaque.
                Color color1 = bm.GetPixel(x + i, y + (int)y1_);

                r = (int)(y_ok * color1.R) + (int)((1f - y_ok) * color.R);
                g = (int)(y_ok * color1.G) + (int)((1f - y_ok) * color.G);
                b1 = (int)(y_ok * color1.B) + (int)((1f - y_ok) * color.B);

                bm.SetPixel(x + i, y + (int)y1_, Color.FromArgb(r, g, b1));

                color1 = bm.GetPixel(x + i, y + (int)y1_ + 1);

                r = (int)((1f - y_ok) * color1.R) + (int)(y_ok * color.R);
                g = (int)((1f - y_ok) * color1.G) + (int)(y_ok * color.G);
                b1 = (int)((1f - y_ok) * color1.B) + (int)(y_ok * color.B);

                bm.SetPixel(x + i, y + (int)y1_ + 1, Color.FromArgb(r, g, b1));

                // The mirrored point pairs with the pixel one row further from the center, so the
                // blend spreads outward on both arcs.
                color1 = bm.GetPixel(x - i, y - (int)y1_);

                r = (int)(y_ok * color1.R) + (int)((1f - y_ok) * color.R);
                g = (int)(y_ok * color1.G) + (int)((1f - y_ok) * color.G);
                b1 = (int)(y_ok * color1.B) + (int)((1f - y_ok) * color.B);

                bm.SetPixel(x - i, y - (int)y1_, Color.FromArgb(r, g, b1));

                color1 = bm.GetPixel(x - i, y - (int)y1_ - 1);

                r = (int)((1f - y_ok) * color1.R) + (int)(y_ok * color.R);
                g = (int)((1f - y_ok) * color1.G) + (int)(y_ok * color.G);
                b1 = (int)((1f - y_ok) * color1.B) + (int)(y_ok * color.B);

                bm.SetPixel(x - i, y - (int)y1_ - 1, Color.FromArgb(r, g, b1));
            }
            // 上面的点算亮了 a~(-a)之间的点

            for (int i = -(int)(b / ratio); i <= (int)(b / ratio); i++)
            {
                // The second loop covers the left and right ends, where the curve is steep and the
                // column sweep lights only one pixel pair per column. It swaps the roles of the
                // axes, computing a horizontal offset for each row and blending into the pixel
                // beyond it.
                float x1_ = (float)(a * Math.Sqrt(1f - (float)(i * i) / (float)(b * b)));

                y_ok = x1_ - (int)x1_;

                Color color1 = bm.GetPixel(x + (int)x1_, y + i);

                r = (int)(y_ok * color1.R) + (int)((1f - y_ok) * color.R);
                g = (int)(y_ok * color1.G) + (int)((1f - y_ok) * color.G);
                b1 = (int)(y_ok * color1.B) + (int)((1f - y_ok) * color.B);

                bm.SetPixel(x + (int)x1_, y + i, Color.FromArgb(r, g, b1));

                color1 = bm.GetPixel(x + (int)x1_ + 1, y + i);

                r = (int)((1f - y_ok) * color1.R) + (int)(y_ok * color.R);
                g = (int)((1f - y_ok) * color1.G) + (int)(y_ok * color.G);
                b1 = (int)((1f - y_ok) * color1.B) + (int)(y_ok * color.B);

                bm.SetPixel(x + (int)x1_ + 1, y + i, Color.FromArgb(r, g, b1));

                color1 = bm.GetPixel(x - (int)x1_, y - i);

                r = (int)(y_ok * color1.R) + (int)((1f - y_ok) * color.R);
                g = (int)(y_ok * color1.G) + (int)((1f - y_ok) * color.G);
                b1 = (int)(y_ok * color1.B) + (int)((1f - y_ok) * color.B);

                bm.SetPixel(x - (int)x1_, y - i, Color.FromArgb(r, g, b1));

                color1 = bm.GetPixel(x - (int)x1_ - 1, y - i);

                r = (int)((1f - y_ok) * color1.R) + (int)(y_ok * color.R);
                g = (int)((1f - y_ok) * color1.G) + (int)(y_ok * color.G);
                b1 = (int)((1f - y_ok) * color1.B) + (int)(y_ok * color.B);

                bm.SetPixel(x - (int)x1_ - 1, y - i, Color.FromArgb(r, g, b1));
            }
            // 左右的点 b~(-b)之间 亮了
        }

        /// <summary>
        /// 將清單組合成指定格式的字串。
        /// </summary>
        /// <param name="stringList">清單。</param>
        /// <returns>傳回格式化的字串。</returns>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static string GetAdjustText(List<string> stringList)
        {
            // Starts empty, so a null or empty list yields an empty string.
            string adjustText = string.Empty;

            if (stringList != null && stringList.Count > 0)
            {
                // Every item except the last gets Environment.NewLine appended, so there is no
                // trailing newline: ["A", "B", "C"] becomes three lines with two separators.
                for (int i = 0; i < stringList.Count - 1; i++)
                {
                    adjustText += stringList[i] + Environment.NewLine;
                }

                adjustText += stringList[stringList.Count - 1];
            }

            return adjustText;
        }

        /// <summary>
        /// 根據繪圖介面、繪圖範圍、繪圖字型自動調整字型大小並轉換成指定格式。
        /// </summary>
        /// <param name="g">繪圖介面。</param>
        /// <param name="srcText">原始字串。</param>
        /// <param name="textRect">繪圖範圍。</param>
        /// <param name="srcFont">原始字型範圍。</param>
        /// <param name="maxRowCount">最多 2~3 行文字。</param>
        /// <param name="textSize">字體尺寸。</param>
        /// <param name="adjustFont">調整後字型。</param>
        /// <param name="adjustTextList">調整後的文字。</param>
        /// <returns>調整成功傳回 <c>true</c>，否則 <c>false</c>。</returns>
        /// <remarks>允許括號內為 2 行文字。</remarks>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static bool AutoAdjustRangeText(Graphics g, string srcText, Rectangle textRect, Font srcFont, int maxRowCount, out Size textSize, out Font adjustFont, out List<string> adjustTextList)
        {
            // Every out value gets a default first, so the method returns false with an empty
            // list, a 0×0 size and a null font when the guard rejects its inputs or the text
            // already fits.
            bool adjusted = false;
            adjustTextList = new List<string>();
            textSize = new Size(0, 0);
            adjustFont = null;

            // More than 3 rows is capped to 3; 0 or less makes the guard below reject the call.
            maxRowCount = maxRowCount > 3 ? 3 : maxRowCount;

            if (g != null && !string.IsNullOrEmpty(srcText) && srcFont != null && maxRowCount > 0)
            {
                // A range needs both ')' and '~'. hasSurface is set when characters follow the
                // first ')' in the trimmed text, as in "1~ 5) abc".
                bool hasRange = srcText.Contains(")") && srcText.Contains("~");
                bool hasSurface = false;

                if (hasRange)
                {
                    string srctext = srcText.Trim();
                    hasSurface = srctext.Length > (srctext.IndexOf(")") + 1) ? true : false;
                }

                // Sets the row limit to 2 for a range with nothing after ')' or for text
                // containing '_', whatever value was passed, so a caller's 1 also becomes 2.
                if ((hasRange && !hasSurface) || srcText.Contains("_"))
                    maxRowCount = 2;

                // The initial single-line measure with the caller's font decides whether any
                // splitting happens at all.
                textSize = g.MeasureString(srcText, srcFont).ToSize();
                Font bakFont;

                string adjustText = srcText;
                float fontSize = srcFont.Size;

                // Each pass first re-splits the text, then shrinks the font; passes repeat only
                // while the result is still wider than 95% of the rectangle and another row is
                // allowed. The first pass always yields exactly two lines, so the three-line
                // branch is reached only when the limit is 3.
                while (textSize.Width > textRect.Width * 0.95f && adjustTextList.Count < maxRowCount)
                {
                    adjusted = true;

                    // Split point in priority order: after the first ')' when text follows it,
                    // after the first '~', after the first '_', otherwise at the middle. For ')',
                    // '~' and '_' the character stays at the end of the first line.
                    if (adjustTextList.Count == 0)
                    {
                        int indexOfBreak;
                        if (hasSurface)
                        {
                            indexOfBreak = srcText.IndexOf(')');
                            adjustTextList.Add(srcText.Substring(0, indexOfBreak + 1));
                            adjustTextList.Add(srcText.Substring(indexOfBreak + 1).TrimStart());
                        }
                        else if (hasRange)
                        {
                            indexOfBreak = srcText.IndexOf('~');
                            adjustTextList.Add(srcText.Substring(0, indexOfBreak + 1));
                            adjustTextList.Add(srcText.Substring(indexOfBreak + 1).TrimStart());
                        }
                        else if (srcText.Contains("_"))
                        {
                            indexOfBreak = srcText.IndexOf('_');
                            adjustTextList.Add(srcText.Substring(0, indexOfBreak + 1));
                            adjustTextList.Add(srcText.Substring(indexOfBreak + 1).TrimStart());
                        }
                        else
                        {
                            // Halving counts characters: a 9 character string splits after 4
                            // characters, and each side is trimmed at the split.
                            int middle = srcText.Length / 2;
                            adjustTextList.Add(srcText.Substring(0, middle).TrimEnd());
                            adjustTextList.Add(srcText.Substring(middle).TrimStart());
                        }

                        adjustText = GetAdjustText(adjustTextList);

                        // Measured with srcFont so that the shrinking below starts fresh from the
                        // caller's font on every pass.
                        textSize = g.MeasureString(adjustText, srcFont).ToSize();
                    }
                    else if (adjustTextList.Count == 2)
                    {// 2行不夠用3行show
                        if (hasSurface && adjustTextList[0].Contains("~"))
                        {
                            // The three-line form splits the first line again at '~'. The new
                            // second line starts after the '~', with leading spaces trimmed.
                            // "1~ 5)" becomes "1~" and "5)", and the old second line moves to
                            // the third.
                            int indexOfBreak = adjustTextList[0].IndexOf('~');
                            adjustTextList.Add(adjustTextList[1]);
                            adjustTextList[1] = adjustTextList[0].Substring(indexOfBreak + 1).TrimStart();
                            adjustTextList[0] = adjustTextList[0].Substring(0, indexOfBreak + 1);
                        }
                        else
                        {
                            // Thirds by character count with the remainder going to the last line:
                            // length 10 gives 3, 3 and 4 characters before trimming.
                            int divide = srcText.Length / 3;
                            adjustTextList.Clear();
                            adjustTextList.Add(srcText.Substring(0, divide).TrimEnd());
                            adjustTextList.Add(srcText.Substring(divide, divide).TrimStart().TrimEnd());
                            adjustTextList.Add(srcText.Substring(divide * 2).TrimStart().TrimEnd());
                        }

                        adjustText = GetAdjustText(adjustTextList);

                        textSize = g.MeasureString(adjustText, srcFont).ToSize();
                    }

                    // A font shrunk on the previous pass is released before shrinking starts again
                    // from srcFont; the caller's font is never disposed.
                    if (adjustFont != null && adjustFont != srcFont)
                        adjustFont.Dispose();

                    // If no shrink step runs, the returned font is srcFont itself, so the caller
                    // should dispose the returned font only when it differs from srcFont.
                    adjustFont = srcFont;
                    bool bNeedDispose = false;

                    // Shrinks a point at a time while width or height exceeds 95% of textRect, and
                    // stops once the font is more than 5 points below the original. From 20pt the
                    // steps run 19 down to 14, where 20 − 14 = 6 ends the loop and the text is
                    // measured once more with the 14pt font.
                    while (textSize.Width > textRect.Width * 0.95f || textSize.Height > textRect.Height * 0.95f)
                    {
                        if (fontSize - adjustFont.Size > 5) // max font size 5
                        {
                            textSize = g.MeasureString(adjustText, adjustFont).ToSize();
                            break;
                        }

                        bakFont = adjustFont;
                        adjustFont = new Font(adjustFont.Name, adjustFont.Size - 1, adjustFont.Style);

                        // The first step's bakFont is srcFont, which must survive; later steps
                        // dispose the previous locally created font.
                        if (bNeedDispose)
                        {
                            bakFont.Dispose();
                            bakFont = null;
                        }

                        textSize = g.MeasureString(adjustText, adjustFont).ToSize();

                        bNeedDispose = true;
                    }
                }
            }

            // true means the text was split at least once, even if it still does not fit after the
            // last pass.
            return adjusted;
        }

        /// <summary>
        /// 根據繪圖介面、繪圖範圍、繪圖字型自動調整字型大小並轉換成指定格式。
        /// </summary>
        /// <param name="g">繪圖介面。</param>
        /// <param name="srcText">原始字串。</param>
        /// <param name="textRect">繪圖範圍。</param>
        /// <param name="srcFont">原始字型範圍。</param>        
        /// <param name="textSize">顯示於螢幕上文字的範圍。</param>
        /// <param name="adjustFont">調整後字型。</param>
        /// <param name="adjustTextList">調整後的文字。</param>
        /// <param name="secondRowSmaller">調整後文字上下行的字型大小，默認為 <c>false</c>。</param>
        /// <param name="additionalFont">調整後文字上下行變動時，新文字的字型。</param>
        /// <param name="addiTextSize">新文字的範圍。</param>
        /// <returns>調整成功傳回 <c>true</c>，否則 <c>false</c>。</returns>
        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static bool AutoAdjustUnit(Graphics g, string srcText, Rectangle textRect, Font srcFont, out Size textSize, out Font adjustFont, out List<string> adjustTextList, out bool secondRowSmaller, out Font additionalFont, out Size addiTextSize)
        {
            // Same default-out pattern: on rejected input or text that already fits, it returns
            // false with an empty list, null fonts and zero sizes.
            bool adjusted = false;
            adjustTextList = new System.Collections.Generic.List<string>();
            textSize = new Size(0, 0);
            addiTextSize = new Size(0, 0);
            adjustFont = null;
            secondRowSmaller = false;
            additionalFont = null;

            if (g != null && !string.IsNullOrEmpty(srcText) && srcFont != null)
            {
                // '@' marks where a second, smaller row starts.
                bool hasUnit = srcText.Contains("@");
                textSize = g.MeasureString(srcText, srcFont).ToSize();

                Font bakFont, delFont;
                string adjustText = srcText;
                float fontSize = srcFont.Size;

                // addiTextSize starts at 0×0, so the first test depends on the single-line width
                // only. The loop stops once two rows exist, which the '@' split reaches in a
                // single pass.
                while ((textSize.Width > textRect.Width * 0.95f || addiTextSize.Width > textRect.Width * 0.95f) && adjustTextList.Count < 2)
                {
                    adjusted = true;

                    if (adjustTextList.Count == 0)
                    {
                        if (hasUnit)
                        {
                            secondRowSmaller = true;
                            // The second row's font is 4 points below the source; the Font
                            // constructor throws for a size of zero or less, so srcFont must be
                            // larger than 4pt on this path.
                            additionalFont = new Font(srcFont.Name, srcFont.Size - 4, srcFont.Style);

                            // The '@' itself starts the second row: "12.5 @mm" gives "12.5" and
                            // "@mm". Each row is then measured with its own font.
                            int indexOfBreak = srcText.IndexOf('@');
                            adjustTextList.Add(srcText.Substring(0, indexOfBreak).TrimEnd());
                            adjustTextList.Add(srcText.Substring(indexOfBreak).TrimStart());

                            textSize = g.MeasureString(adjustTextList[0], srcFont).ToSize();
                            addiTextSize = g.MeasureString(adjustTextList[1], additionalFont).ToSize();
                        }
                        else
                        {
                            // Without '@' the first pass keeps one trimmed row; if the text is
                            // still too wide after shrinking, the next pass splits it in two.
                            adjustTextList.Add(srcText.TrimEnd().TrimStart());
                            textSize = g.MeasureString(adjustText, srcFont).ToSize();//modify for []的padding亦會導致文字沒有置中。
                        }
                    }
                    else
                    {
                        // 2行不夠用3行show

                        int middle = srcText.Length / 2;
                        // The one-row list is replaced by two halves split at the character
                        // midpoint; this branch is reached only without '@', so both rows use the
                        // same font.
                        adjustTextList.Clear();
                        adjustTextList.Add(srcText.Substring(0, middle).TrimEnd());
                        adjustTextList.Add(srcText.Substring(middle).TrimStart());

                        adjustText = GetAdjustText(adjustTextList);
                        textSize = g.MeasureString(adjustText, srcFont).ToSize();
                    }

                    // Releases a font shrunk in the previous pass; srcFont itself is never
                    // disposed.
                    if (adjustFont != null && adjustFont != srcFont)
                        adjustFont.Dispose();

                    adjustFont = srcFont;

                    bool bNeedDispose = false;

                    // The height test adds both rows' heights; without '@' addiTextSize stays 0×0
                    // and only textSize counts.
                    while ((textSize.Width > textRect.Width * 0.95f || addiTextSize.Width > textRect.Width * 0.95f) || (textSize.Height + addiTextSize.Height) > textRect.Height * 0.95f)
                    {
                        // Stops once the font is more than 4 points below the source: from 20pt
                        // the steps run down to 15pt.
                        if (fontSize - adjustFont.Size > 4) // max font size 4
                        {
                            break;
                        }

                        bakFont = adjustFont;
                        adjustFont = new Font(adjustFont.Name, adjustFont.Size - 1, adjustFont.Style);

                        // additionalFont is always created by this method, so the old one is
                        // disposed right after its replacement exists; both rows shrink together
                        // and are measured separately.
                        if (secondRowSmaller)
                        {
                            delFont = additionalFont;
                            additionalFont = new Font(additionalFont.Name, additionalFont.Size - 1, additionalFont.Style);
                            delFont.Dispose();
                            delFont = null;

                            textSize = g.MeasureString(adjustTextList[0], adjustFont).ToSize();
                            addiTextSize = g.MeasureString(adjustTextList[1], additionalFont).ToSize();
                        }
                        else
                        {
                            textSize = g.MeasureString(adjustText, adjustFont).ToSize();
                        }

                        // As in AutoAdjustRangeText, the first bakFont is srcFont and is kept
                        // alive.
                        if (bNeedDispose)
                        {
                            bakFont.Dispose();
                            bakFont = null;
                        }

                        bNeedDispose = true;
                    }
                }
            }

            // true once any split or single-row pass ran, whether or not the final text fits.
            return adjusted;
        }

        [Obsolete("======== No used. SOLVIZA.Windows GraphicsHelper ========")]
        public static bool Activate(Form form)
        {
            // Returns false for a null form. The check reads Control.Handle, which creates the
            // window handle when none exists yet, so the form gets a handle here before it is
            // passed on.
            bool result = false;

            if (form != null && form.Handle != IntPtr.Zero)
            {
                // Returns whatever Native.SetForegroundWindow reports for the form's handle.
                result = Native.SetForegroundWindow(form.Handle);
            }

            return result;
        }
    }
}
