/*
 * Static drawing helpers for list rows, built on shared fonts, brushes and layout widths that are
 * created when the class is first used. DrawNormalItem lays out a row as a name column on the
 * left, a value and unit column on the right, and a 30 px image column at the far right. Every
 * text piece goes through DrawText, which shrinks the font a little when the text is too wide and
 * then draws it with native text flags.
 */
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using XmasCE.IO.Log;
using XmasCE.OS;

namespace SOLVIZA.SDCControls {
    public static class SDCUIHelper {
        #region const
        /// <summary>
        /// Left inset of the name column; it is also subtracted from half the row width.
        /// </summary>
        private static int _MarginOfLineInfo = 20;
        private static int _MarginOfAddrAndType = 10;
        private static int _AddressWidth = 30;
        private static int _RadioImageWidth = 50;
        /// <summary>
        /// Width of the rightmost column that holds the row image; the value column's width is half
        /// the row minus this.
        /// </summary>
        private static int _ArrowImageWidth = 30;
        /// <summary>
        /// Pixels moved from the name column to the value column when the texts are too long to
        /// share the row.
        /// </summary>
        private static int _ConflictMargin = 7;
        #endregion

        #region Font defination

        static Font _RegularFont = new Font("Lucida Sans Unicode", 16, FontStyle.Regular);
        static Font _MainFont = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);
        static Font _AdditionalFont = new Font("Lucida Sans Unicode", 15, FontStyle.Regular);

        #endregion

        #region Brush defination
        static SolidBrush _AddressBrush = new SolidBrush(Color.Green);
        /// <summary>
        /// The colours are read from ThemesManager.Theme once, when the static fields are
        /// initialised.
        /// </summary>
        static SolidBrush _MainInfoBrush = new SolidBrush(ThemesManager.Theme.LabelBoxValueTextForeClr);
        static SolidBrush _MainHeaderBrush = new SolidBrush(ThemesManager.Theme.LabelBoxHeadTextForeClr);
        static SolidBrush _ReadonlyBrush = new SolidBrush(ThemesManager.Theme.LabelBoxTextDisabledForeClr);
        static SolidBrush _AdditionalInfoBrush = new SolidBrush(ThemesManager.Theme.LabelSVForeClr);
        static SolidBrush _DynamicInfoBrush = new SolidBrush(ThemesManager.Theme.DynamicValueClr);
        #endregion

        #region Pen defination
        static Pen _LinePen = new Pen(ThemesManager.Theme.LineClr, 1);
        #endregion

        /// <summary>
        /// Draws nothing for null or empty text. While the measured width exceeds 95% of the target
        /// width, the font shrinks by one point. The loop stops once the size falls more than 3
        /// points below the start, so a 16 pt font can go 16, 15, 14, 13, 12, and 12 &lt; 13 ends
        /// it. Anything that still overflows is left to the ellipsis flags.
        /// </summary>
        private static void DrawText(Graphics gImage, string text, Font normalFont, SolidBrush brush, Rectangle targetRect, Alignment textAligment) {
            if (!string.IsNullOrEmpty(text)) {
                HorizontalAlignment horizonAlign = GraphicsHelper.HorizonAlign(textAligment);
                Font currentFont = normalFont;
                float previousFontSize = currentFont.Size;
                System.Drawing.Size textSize = System.Drawing.Size.Empty;
                textSize = gImage.MeasureString(text, currentFont).ToSize();
                bool fontSizeChanged = false;
                while (textSize.Width > targetRect.Width * 0.95f) {   //提供容错空间
                    Font tempFont = currentFont;
                    currentFont = new Font(currentFont.Name, currentFont.Size - 1, currentFont.Style);
                    // The caller's font is never disposed; the flag marks fonts made in earlier
                    // passes, and only those are.
                    if (fontSizeChanged) {
                        tempFont.Dispose();
                    }
                    if (currentFont.Size < previousFontSize - 3) {
                        break;
                    }
                    textSize = gImage.MeasureString(text, currentFont).ToSize();
                    fontSizeChanged = true;
                }
                // word ellipsis | end ellipsis | no prefix
                int flags = 0x40000 | 0x8000 | 0x800;
                // Adds the bit for centre or right horizontal alignment; left alignment adds
                // nothing.
                if (horizonAlign == HorizontalAlignment.Center) flags = flags | 0x1;
                else if (horizonAlign == HorizontalAlignment.Right) flags = flags | 0x2;

                // vertical center
                flags = flags | 0x4;
                Native.DrawText(gImage, text, currentFont, brush.Color, targetRect, flags);

                // Disposes the last shrunk font and leaves the caller's font alone.
                if (fontSizeChanged) {
                    currentFont.Dispose();
                }
            }
        }

        /// <summary>
        /// Draws one row into itemRect. The image depends on itemStyle: radio or checkbox state, an
        /// edit or arrow image for Edit depending on canEdit, and none for Default. With no value
        /// and no unit, the name spans everything but the image column; otherwise the row splits at
        /// the middle. isDynamic selects the dynamic colour for the value.
        /// </summary>
        public static void DrawNormalItem(Graphics g, Rectangle itemRect, string mainName, string additionalName, string unit, string value, ListItemStyle itemStyle, bool canEdit, bool isChecked, bool isDynamic, bool bottomLine) {
            Image billboardImg = null;
            switch (itemStyle) {
                case ListItemStyle.Radio:
                    billboardImg = isChecked ? ImagesManager.Control.Radio_Checked : ImagesManager.Control.Radio_UnChecked;
                    break;
                case ListItemStyle.CheckBox:
                    billboardImg = isChecked ? ImagesManager.Control.List_Checked : ImagesManager.Control.List_UnChecked;
                    break;
                case ListItemStyle.Edit:
                    billboardImg = canEdit ? ImagesManager.General.EditSmall : ImagesManager.General.DetailArrow;
                    break;
                case ListItemStyle.Default:
                default:
                    break;
            }

            // For a 480 px row, halfWidth = 240 - 20 = 220 for the name column and xWidth = 240 -
            // 30 = 210 for the value column. xAllUsed = 480 - 20 - 30 = 430 is the text room
            // across the row.
            int halfWidth = itemRect.Width / 2 - _MarginOfLineInfo;
            int xWidth = itemRect.Width / 2 - _ArrowImageWidth;
            int xAllUsed = itemRect.Width - _MarginOfLineInfo - _ArrowImageWidth;
            int offsetXbyConflict = 0;

            //Draw ArrowImage
            if (billboardImg != null) {
                // The image is centred in the rightmost 30 px column and vertically in the row.
                GraphicsHelper.DrawImageWithDefaultColorKey(g, billboardImg,
                    new Rectangle(itemRect.Right - _ArrowImageWidth + (_ArrowImageWidth - billboardImg.Width) / 2,
                        itemRect.Top + (itemRect.Height - billboardImg.Height) / 2,
                        billboardImg.Width, billboardImg.Height));
            }

            if (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(unit)) {
                // With an additional name, the main name takes the top half and the additional
                // name the bottom half.
                if (string.IsNullOrEmpty(additionalName)) {
                    DrawText(g, mainName, _MainFont, _MainHeaderBrush, new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top, itemRect.Width - _MarginOfLineInfo - _ArrowImageWidth, itemRect.Height), Alignment.MiddleLeft);
                }
                else {
                    //Draw Main Name
                    DrawText(g, mainName, _MainFont, _MainHeaderBrush, new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top, itemRect.Width - _MarginOfLineInfo - _ArrowImageWidth, itemRect.Height / 2), Alignment.MiddleLeft);
                    //Draw additional name if exist
                    DrawText(g, additionalName, _AdditionalFont, _AdditionalInfoBrush, new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top + itemRect.Height / 2, itemRect.Width - _MarginOfLineInfo - _ArrowImageWidth, itemRect.Height / 2), Alignment.MiddleLeft);
                }
            }
            else {
                SizeF mainNameSize = g.MeasureString(mainName, _MainFont);
                SizeF additionalNameSize = g.MeasureString(additionalName, _AdditionalFont);
                SizeF unitSize = g.MeasureString(unit, _AdditionalFont);
                SizeF valueSize = g.MeasureString(value, _MainFont);

                // If either name, paired with the value or the unit, would exceed xAllUsed, the
                // name column gives 7 px to the value column. In the 480 px row the name column
                // becomes 213 px and the value column 203 px, starting 247 px from the left.
                if (mainNameSize.Width + unitSize.Width > xAllUsed || mainNameSize.Width + valueSize.Width > xAllUsed || additionalNameSize.Width + unitSize.Width > xAllUsed || additionalNameSize.Width + valueSize.Width > xAllUsed) {
                    halfWidth -= _ConflictMargin;
                    xWidth -= _ConflictMargin;
                    offsetXbyConflict = +_ConflictMargin;
                }

                if (string.IsNullOrEmpty(additionalName)) {
                    //Draw Main Name
                    DrawText(g, mainName, _MainFont, _MainHeaderBrush, new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top, halfWidth, itemRect.Height), Alignment.MiddleLeft);
                }
                else {
                    //Draw Main Name
                    DrawText(g, mainName, _MainFont, _MainHeaderBrush, new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top, halfWidth, itemRect.Height / 2), Alignment.MiddleLeft);
                    //Draw additional name if exist
                    DrawText(g, additionalName, _AdditionalFont, _AdditionalInfoBrush, new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top + itemRect.Height / 2, halfWidth, itemRect.Height / 2), Alignment.MiddleLeft);
                }

                // Without a unit, the value is centred vertically over the full height. With a
                // unit, the unit takes the top half and the value the bottom half, both
                // right-aligned.
                if (string.IsNullOrEmpty(unit)) {
                    if (offsetXbyConflict > 0) {
                        DrawText(g, value, _MainFont, isDynamic ? _DynamicInfoBrush : _MainInfoBrush, new Rectangle(itemRect.Left + itemRect.Width / 2 + offsetXbyConflict, itemRect.Top, xWidth, itemRect.Height), Alignment.MiddleRight);
                    }
                    else {
                        DrawText(g, value, _MainFont, isDynamic ? _DynamicInfoBrush : _MainInfoBrush, new Rectangle(itemRect.Left + itemRect.Width / 2 + offsetXbyConflict, itemRect.Top, xWidth, itemRect.Height), Alignment.MiddleRight);
                    }
                }
                else {
                    if (offsetXbyConflict > 0) {
                        DrawText(g, unit, _AdditionalFont, _AdditionalInfoBrush, new Rectangle(itemRect.Left + itemRect.Width / 2 + offsetXbyConflict, itemRect.Top, xWidth, itemRect.Height / 2), Alignment.MiddleRight);
                        DrawText(g, value, _MainFont, isDynamic ? _DynamicInfoBrush : _MainInfoBrush, new Rectangle(itemRect.Left + itemRect.Width / 2 + offsetXbyConflict, itemRect.Top + itemRect.Height / 2, xWidth, itemRect.Height / 2), Alignment.MiddleRight);
                    }
                    else {
                        DrawText(g, unit, _AdditionalFont, _AdditionalInfoBrush, new Rectangle(itemRect.Left + itemRect.Width / 2 + offsetXbyConflict, itemRect.Top, xWidth, itemRect.Height / 2), Alignment.MiddleRight);
                        DrawText(g, value, _MainFont, isDynamic ? _DynamicInfoBrush : _MainInfoBrush, new Rectangle(itemRect.Left + itemRect.Width / 2 + offsetXbyConflict, itemRect.Top + itemRect.Height / 2, xWidth, itemRect.Height / 2), Alignment.MiddleRight);
                    }
                }
            }
        }
    }
}
