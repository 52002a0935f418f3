/*
 * Static drawing helpers that lay out one list row in two halves of its rectangle: names on the
 * left and unit, value, device details or a radio mark on the right. The three row layouts draw
 * through DrawText, which shrinks the font a little when text is too wide. The helpers share one
 * set of fonts, brushes and pixel margins that are created once and used by every call.
 * SelectPressureModules is separate from the drawing: it picks one pressure channel from the
 * external modules that are online, and shows a selection dialog when there is more than one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using XmasCE.OS;
using SOLVIZA.Core.Settings;
using static SOLVIZA.Module.Pressure.ExternalModules;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.UI.HART.Components;

namespace SOLVIZA.UI.HART
{
    public class HartUIHelper
    {
        /// <summary>
        /// Pixel margins shared by every row layout: gap at the row's left edge, gap between
        /// address and device type, address column width and the right-hand strip kept for an
        /// arrow.
        /// </summary>
        static int _MarginOfLineInfo = 20;
        static int _MarginOfAddrAndType = 10;
        static int _AddressWidth = 30;
        static int _RadioImageWidth = 50;
        static int _ArrowImageWidth = 20;

        /// <summary>
        /// Extra pixels taken from both columns of DrawNormalItem when the texts on its two sides
        /// would be too wide for the row together.
        /// </summary>
        static int _ConflictMargin = 7;

        /// <summary>
        /// Shared fonts and brushes live for the life of the type; DrawText disposes only fonts it
        /// creates itself, never these.
        /// </summary>
        static Font _RegularFont = new Font("Lucida Sans Unicode", 16, FontStyle.Regular);
        static Font _MainFont = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);
        static Font _AdditionalFont = new Font("Lucida Sans Unicode", 15, FontStyle.Regular);


        static SolidBrush _AddressBrush = new SolidBrush(Color.Green);
        static SolidBrush _ReadonlyBrush = new SolidBrush(ThemesManager.Theme.LabelBoxTextDisabledForeClr);
        static SolidBrush _MainHeaderBrush = new SolidBrush(ThemesManager.Theme.LabelBoxHeadTextForeClr);
        static SolidBrush _AdditionalInfoBrush = new SolidBrush(ThemesManager.Theme.LabelSVForeClr);
        static SolidBrush _DynamicInfoBrush = new SolidBrush(Color.White);
        static SolidBrush _MainInfoBrush = new SolidBrush(Color.White);

        static Pen _LinePen = new Pen(ThemesManager.Theme.LineClr, 1);

        /// <summary>
        /// Draws text inside targetRect with the given alignment and does nothing for null or empty
        /// text. While the measured width is more than 95% of the rectangle's width, the font is
        /// rebuilt one point smaller, down to four points under the starting size. For a 16 point
        /// font in a 200 pixel rectangle the limit is 190 pixels; if 13 point text is still too
        /// wide, the loop makes a 12 point font, stops, and draws at 12 points without measuring
        /// again.
        /// </summary>
        private static void DrawText(Graphics gImage, string text, Font normalFont, SolidBrush brush, Rectangle targetRect, Alignment textAligment)
        {
            if (!string.IsNullOrEmpty(text))
            {
                System.Windows.Forms.HorizontalAlignment horAlign = GraphicsHelper.HorizonAlign(textAligment);
                Font font = normalFont;
                float normalTextSize = font.Size;

                Size stringSize = Size.Empty;
                stringSize = gImage.MeasureString(text, font).ToSize();

                bool created = false;
                // Each smaller font replaces the one before it, and the one before is disposed
                // only if this loop created it, so the caller's font is never disposed.
                while (stringSize.Width > targetRect.Width * 0.95f)
                {
                    Font prvFont = font;
                    font = new Font(font.Name, font.Size - 1, font.Style);

                    if (created) prvFont.Dispose();

                    if (font.Size < normalTextSize - 3)
                        break;

                    stringSize = gImage.MeasureString(text, font).ToSize();
                    created = true;
                }
                // Flag value handed to Native.DrawText: Center adds 1, Right adds 2, and 4 is
                // always added.
                int textALign = 296960;

                if (horAlign == System.Windows.Forms.HorizontalAlignment.Center)
                    textALign |= 1;
                else if (horAlign == System.Windows.Forms.HorizontalAlignment.Right)
                    textALign |= 2;

                textALign |= 4;

                Native.DrawText(gImage, text, font, brush.Color, targetRect, textALign);

                // Only the last font the loop made is still alive here, and it is released after
                // drawing.
                if (created)
                {
                    font.Dispose();
                }
            }
        }

        /// <summary>
        /// Lays out one polling result row. The left half has the address in green next to the left
        /// margin, then the device type in the rest of that half. For a 400 pixel row at Left 0,
        /// the address sits at x 20 with width 30, and the device type at x 60 with width 200 - 10
        /// - 20 - 30 = 140. The right half, at x 200 with width 180, holds the manufacturer
        /// right-aligned: over the full height when tag is empty, otherwise in the top half above
        /// the tag.
        /// </summary>
        public static void DrawPollingItem(Graphics g, Rectangle itemRect, string address,
            string deviceType, string manufacture, string tag,
            bool bottomLine)
        {
            //draw address
            DrawText(g, address, _MainFont, _AddressBrush,
               new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top, _AddressWidth, itemRect.Height),
               Alignment.MiddleLeft);

            //draw deviceType
            DrawText(g, deviceType, _MainFont, _MainHeaderBrush,
               new Rectangle(itemRect.Left + _MarginOfLineInfo + _MarginOfAddrAndType + _AddressWidth, itemRect.Top,
               itemRect.Width / 2 - _MarginOfAddrAndType - _MarginOfLineInfo - _AddressWidth, itemRect.Height),
               Alignment.MiddleLeft);

            //draw manufacture
            if (String.IsNullOrEmpty(tag))
            {
                DrawText(g, manufacture, _RegularFont, _AdditionalInfoBrush,
                    new Rectangle(itemRect.Left + itemRect.Width / 2, itemRect.Top,
                    itemRect.Width / 2 - _MarginOfLineInfo, itemRect.Height),
                    Alignment.MiddleRight);
            }
            else
            {
                // With a tag present the manufacturer uses the smaller additional font so that two
                // lines fit in the row's height.
                DrawText(g, manufacture, _AdditionalFont, _AdditionalInfoBrush,
                  new Rectangle(itemRect.Left + itemRect.Width / 2, itemRect.Top,
                  itemRect.Width / 2 - _MarginOfLineInfo, itemRect.Height / 2),
                  Alignment.MiddleRight);

                DrawText(g, tag, _RegularFont, _DynamicInfoBrush,
                  new Rectangle(itemRect.Left + itemRect.Width / 2, itemRect.Top + itemRect.Height / 2,
                  itemRect.Width / 2 - _MarginOfLineInfo, itemRect.Height / 2),
                  Alignment.MiddleRight);
            }
        }

        /// <summary>
        /// Lays out one process-variable row with a radio mark. The name, with the additional name
        /// under it if given, fills the left half. The unit, on top, and the value, below, fill the
        /// right half minus a 50 pixel strip. The checked or unchecked radio image is centred in
        /// that strip.
        /// </summary>
        public static void DrawProcessItem(Graphics g, Rectangle itemRect, string mainName, string additionalName,
                string unit, string value, bool selected, bool bottomLine)
        {
            // Width of the right strip kept for the radio image; unit and value end this many
            // pixels before the row's right edge.
            int rightMar = 50;

            Image selectImage = selected ? ImagesManager.Control.Radio_Checked : ImagesManager.Control.Radio_UnChecked;

            if (string.IsNullOrEmpty(additionalName))
            {
                DrawText(g, mainName, _MainFont, _MainHeaderBrush,
                    new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top, 
                    itemRect.Width / 2 - _MarginOfLineInfo, itemRect.Height),
                    Alignment.MiddleLeft);
            }
            else
            {
                DrawText(g, mainName, _MainFont, _MainHeaderBrush,
                    new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top,
                    itemRect.Width / 2 - _MarginOfLineInfo, itemRect.Height / 2),
                    Alignment.MiddleLeft);
                DrawText(g, additionalName, _AdditionalFont, _AdditionalInfoBrush,
                    new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top + itemRect.Height / 2,
                    itemRect.Width / 2 - _MarginOfLineInfo, itemRect.Height / 2),
                    Alignment.MiddleLeft);
            }
            DrawText(g, unit, _AdditionalFont, _AdditionalInfoBrush,
                   new Rectangle(itemRect.Left + itemRect.Width / 2, itemRect.Top, 
                   itemRect.Width / 2 - rightMar, itemRect.Height / 2),
                   Alignment.MiddleRight);
            DrawText(g, value, _MainFont, _DynamicInfoBrush,
              new Rectangle(itemRect.Left + itemRect.Width / 2, itemRect.Top + itemRect.Height / 2,
              itemRect.Width / 2 - rightMar, itemRect.Height / 2),
              Alignment.MiddleRight);

            // Centres the image in the strip: for a row whose right edge is 400 and an image 30
            // pixels wide, x = 400 - 50 + (50 - 30) / 2 = 360, and y is centred the same way over
            // the row's height.
            GraphicsHelper.DrawImageWithDefaultColorKey(g, selectImage, new Rectangle(itemRect.Right - rightMar + (rightMar - selectImage.Width) / 2,
                itemRect.Top + (itemRect.Height - selectImage.Height) / 2, selectImage.Width, selectImage.Height));
        }

        /// <summary>
        /// Same layout as DrawProcessItem but with no radio image, so the unit and value columns
        /// reach to 10 pixels from the row's right edge.
        /// </summary>
        public static void DrawProcessItemNoSelect(Graphics g, Rectangle itemRect, string mainName, string additionalName,
                string unit, string value, bool selected, bool bottomLine)
        {
            // The 10 pixel width is also written into the shared static _RadioImageWidth.
            _RadioImageWidth = 10;
            int rightMar = _RadioImageWidth;

            if (string.IsNullOrEmpty(additionalName))
            {
                DrawText(g, mainName, _MainFont, _MainHeaderBrush,
                    new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top,
                    itemRect.Width / 2 - _MarginOfLineInfo, itemRect.Height),
                    Alignment.MiddleLeft);
            }
            else
            {
                DrawText(g, mainName, _MainFont, _MainHeaderBrush,
                    new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top,
                    itemRect.Width / 2 - _MarginOfLineInfo, itemRect.Height / 2),
                    Alignment.MiddleLeft);
                DrawText(g, additionalName, _AdditionalFont, _AdditionalInfoBrush,
                    new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top + itemRect.Height / 2,
                    itemRect.Width / 2 - _MarginOfLineInfo, itemRect.Height / 2),
                    Alignment.MiddleLeft);
            }
            DrawText(g, unit, _AdditionalFont, _AdditionalInfoBrush,
                   new Rectangle(itemRect.Left + itemRect.Width / 2, itemRect.Top,
                   itemRect.Width / 2 - rightMar, itemRect.Height / 2),
                   Alignment.MiddleRight);
            DrawText(g, value, _MainFont, _DynamicInfoBrush,
              new Rectangle(itemRect.Left + itemRect.Width / 2, itemRect.Top + itemRect.Height / 2,
              itemRect.Width / 2 - rightMar, itemRect.Height / 2),
              Alignment.MiddleRight);
        }

        /// <summary>
        /// Lays out a general setting row: names on the left, unit and value on the right, and a
        /// strip of _ArrowImageWidth kept clear at the right edge. canEdit picks the brushes:
        /// editable rows use the header brush for the name and, by isDynamic, the dynamic or main
        /// brush for the value, while read-only rows draw both with the read-only brush. The unit
        /// and additional name use the same brush in both cases.
        /// </summary>
        public static void DrawNormalItem(Graphics g, Rectangle itemRect, string mainName, string additionalName,
            string unit, string value, bool canEdit, bool isDynamic, bool bottomLine)
        {
            int readonlyMar = 0;
            // Starting column widths: each half of the row less its margin. For a 400 pixel row
            // this gives leftMar 180, rightMar 180 and itemWidth 360.
            int leftMar = itemRect.Width / 2 - _MarginOfLineInfo;
            int rightMar = itemRect.Width / 2 - _ArrowImageWidth;
            int itemWidth = itemRect.Width - _MarginOfLineInfo - _ArrowImageWidth;

            if (canEdit)
            {
                // With no value and no unit the name gets the whole row, less the left margin and
                // the arrow strip, rather than just the left half.
                if (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(unit))
                {
                    if (string.IsNullOrEmpty(additionalName))
                    {
                        DrawText(g, mainName, _MainFont, _MainHeaderBrush,
                                    new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top,
                                    itemRect.Width - _MarginOfLineInfo - _ArrowImageWidth, itemRect.Height),
                                    Alignment.MiddleLeft);
                    }
                    else
                    {
                        DrawText(g, mainName, _MainFont, _MainHeaderBrush,
                                    new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top,
                                    itemRect.Width - _MarginOfLineInfo - _ArrowImageWidth, itemRect.Height / 2),
                                    Alignment.MiddleLeft);
                        DrawText(g, additionalName, _AdditionalFont, _AdditionalInfoBrush,
                            new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top + itemRect.Height / 2,
                            itemRect.Width - _MarginOfLineInfo - _ArrowImageWidth, itemRect.Height / 2),
                            Alignment.MiddleLeft);
                    }
                }
                else
                {
                    // Measured at the fonts used to draw them, so the overlap test matches what
                    // will be drawn before DrawText does any shrinking.
                    SizeF mainNameWidth = g.MeasureString(mainName, _MainFont);
                    SizeF additionalNameWidth = g.MeasureString(additionalName, _AdditionalFont);
                    SizeF unitWidth = g.MeasureString(unit, _AdditionalFont);
                    SizeF valueWidth = g.MeasureString(value, _MainFont);

                    // If any left text next to any right text is wider than itemWidth, both
                    // columns lose _ConflictMargin and the right column moves right by it. With a
                    // 200 pixel name and a 170 pixel value (370 > 360), the name column becomes 20
                    // to 193 and the value column 207 to 380, so a 14 pixel gap opens while the
                    // right edge stays at 380.
                    if ((mainNameWidth.Width + unitWidth.Width) > itemWidth ||
                        (mainNameWidth.Width + valueWidth.Width) > itemWidth ||
                       (additionalNameWidth.Width + unitWidth.Width) > itemWidth ||
                       (additionalNameWidth.Width + valueWidth.Width) > itemWidth)
                    {
                        leftMar -= _ConflictMargin;
                        rightMar -= _ConflictMargin;
                        readonlyMar = _ConflictMargin;
                    }

                    if (string.IsNullOrEmpty(additionalName))
                    {
                        DrawText(g, mainName, _MainFont, _MainHeaderBrush,
                            new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top,
                            leftMar, itemRect.Height),
                            Alignment.MiddleLeft);
                    }
                    else
                    {
                        DrawText(g, mainName, _MainFont, _MainHeaderBrush,
                            new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top,
                            leftMar, itemRect.Height / 2),
                            Alignment.MiddleLeft);
                        DrawText(g, additionalName, _AdditionalFont, _AdditionalInfoBrush,
                            new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top + itemRect.Height / 2,
                            leftMar, itemRect.Height / 2),
                            Alignment.MiddleLeft);
                    }

                    // With no unit the value fills the whole right column's height; otherwise the
                    // unit takes the top half and the value the bottom half.
                    if (string.IsNullOrEmpty(unit))
                    {
                        if (readonlyMar > 0)
                        {
                            DrawText(g, value, _MainFont, isDynamic ? _DynamicInfoBrush : _MainInfoBrush,
                                new Rectangle(itemRect.Left + itemRect.Width / 2 + readonlyMar, itemRect.Top,
                                rightMar, itemRect.Height),
                                Alignment.MiddleRight);
                        }
                        else
                        {
                            DrawText(g, value, _MainFont, isDynamic ? _DynamicInfoBrush : _MainInfoBrush,
                               new Rectangle(itemRect.Left + itemRect.Width / 2 + readonlyMar, itemRect.Top,
                               rightMar, itemRect.Height),
                               Alignment.MiddleRight);
                        }
                    }
                    else
                    {
                        if (readonlyMar > 0)
                        {
                            DrawText(g, unit, _AdditionalFont, _AdditionalInfoBrush,
                                new Rectangle(itemRect.Left + itemRect.Width / 2 + readonlyMar, itemRect.Top,
                                rightMar, itemRect.Height / 2),
                                Alignment.MiddleRight);

                            DrawText(g, value, _MainFont, isDynamic ? _DynamicInfoBrush : _MainInfoBrush,
                                new Rectangle(itemRect.Left + itemRect.Width / 2 + readonlyMar, itemRect.Top + itemRect.Height / 2,
                                rightMar, itemRect.Height / 2),
                                Alignment.MiddleRight);
                        }
                        else
                        {
                            DrawText(g, unit, _AdditionalFont, _AdditionalInfoBrush,
                                new Rectangle(itemRect.Left + itemRect.Width / 2 + readonlyMar, itemRect.Top,
                                rightMar, itemRect.Height / 2),
                                Alignment.MiddleRight);

                            DrawText(g, value, _MainFont, isDynamic ? _DynamicInfoBrush : _MainInfoBrush,
                                new Rectangle(itemRect.Left + itemRect.Width / 2 + readonlyMar, itemRect.Top + itemRect.Height / 2,
                                rightMar, itemRect.Height / 2),
                                Alignment.MiddleRight);
                        }
                    }
                }
            }
            else
            {
                // Read-only rows follow the same layout steps as editable ones; only the brushes
                // differ.
                if (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(unit))
                {
                    if (string.IsNullOrEmpty(additionalName))
                    {
                        DrawText(g, mainName, _MainFont, _ReadonlyBrush,
                                    new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top,
                                    itemRect.Width - _MarginOfLineInfo - _ArrowImageWidth, itemRect.Height),
                                    Alignment.MiddleLeft);
                    }
                    else
                    {
                        DrawText(g, mainName, _MainFont, _ReadonlyBrush,
                                    new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top,
                                    itemRect.Width - _MarginOfLineInfo - _ArrowImageWidth, itemRect.Height / 2),
                                    Alignment.MiddleLeft);
                        DrawText(g, additionalName, _AdditionalFont, _AdditionalInfoBrush,
                            new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top + itemRect.Height / 2,
                            itemRect.Width - _MarginOfLineInfo - _ArrowImageWidth, itemRect.Height / 2),
                            Alignment.MiddleLeft);
                    }
                }
                else
                {
                    SizeF mainNameWidth = g.MeasureString(mainName, _MainFont);
                    SizeF additionalNameWidth = g.MeasureString(additionalName, _AdditionalFont);
                    SizeF unitWidth = g.MeasureString(unit, _AdditionalFont);
                    SizeF valueWidth = g.MeasureString(value, _MainFont);

                    // Same overlap test and column shift as for editable rows, with the same
                    // numbers.
                    if ((mainNameWidth.Width + unitWidth.Width) > itemWidth ||
                        (mainNameWidth.Width + valueWidth.Width) > itemWidth ||
                       (additionalNameWidth.Width + unitWidth.Width) > itemWidth ||
                       (additionalNameWidth.Width + valueWidth.Width) > itemWidth)
                    {
                        leftMar -= _ConflictMargin;
                        rightMar -= _ConflictMargin;
                        readonlyMar = _ConflictMargin;
                    }

                    if (string.IsNullOrEmpty(additionalName))
                    {
                        DrawText(g, mainName, _MainFont, _ReadonlyBrush,
                            new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top,
                            leftMar, itemRect.Height),
                            Alignment.MiddleLeft);
                    }
                    else
                    {
                        DrawText(g, mainName, _MainFont, _ReadonlyBrush,
                            new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top,
                            leftMar, itemRect.Height / 2),
                            Alignment.MiddleLeft);
                        DrawText(g, additionalName, _AdditionalFont, _AdditionalInfoBrush,
                            new Rectangle(itemRect.Left + _MarginOfLineInfo, itemRect.Top + itemRect.Height / 2,
                            leftMar, itemRect.Height / 2),
                            Alignment.MiddleLeft);
                    }

                    if (string.IsNullOrEmpty(unit))
                    {
                        if (readonlyMar > 0)
                        {
                            DrawText(g, value, _MainFont, _ReadonlyBrush,
                                new Rectangle(itemRect.Left + itemRect.Width / 2 + readonlyMar, itemRect.Top,
                                rightMar, itemRect.Height),
                                Alignment.MiddleRight);
                        }
                        else
                        {
                            DrawText(g, value, _MainFont, _ReadonlyBrush,
                               new Rectangle(itemRect.Left + itemRect.Width / 2 + readonlyMar, itemRect.Top,
                               rightMar, itemRect.Height),
                               Alignment.MiddleRight);
                        }
                    }
                    else
                    {
                        if (readonlyMar > 0)
                        {
                            DrawText(g, unit, _AdditionalFont, _AdditionalInfoBrush,
                                new Rectangle(itemRect.Left + itemRect.Width / 2 + readonlyMar, itemRect.Top,
                                rightMar, itemRect.Height / 2),
                                Alignment.MiddleRight);

                            DrawText(g, value, _MainFont, _ReadonlyBrush,
                                new Rectangle(itemRect.Left + itemRect.Width / 2 + readonlyMar, itemRect.Top + itemRect.Height / 2,
                                rightMar, itemRect.Height / 2),
                                Alignment.MiddleRight);
                        }
                        else
                        {
                            DrawText(g, unit, _AdditionalFont, _AdditionalInfoBrush,
                                new Rectangle(itemRect.Left + itemRect.Width / 2 + readonlyMar, itemRect.Top,
                                rightMar, itemRect.Height / 2),
                                Alignment.MiddleRight);

                            DrawText(g, value, _MainFont, _ReadonlyBrush,
                                new Rectangle(itemRect.Left + itemRect.Width / 2 + readonlyMar, itemRect.Top + itemRect.Height / 2,
                                rightMar, itemRect.Height / 2),
                                Alignment.MiddleRight);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the pressure channel to use from the external modules. PA and then PB are added
        /// if online, and the differential channel is added only when its config is enabled and
        /// both PA and PB are online. With no channel it returns null, and with one it returns that
        /// channel without asking.
        /// </summary>
        public static SOLVIZA.Module.BaseChannels.PressureChannel SelectPressureModules()
        {
            Module.Pressure.PressureModule pa = Entity.ExtPA;
            Module.Pressure.PressureModule pb = Entity.ExtPB;
            Module.Pressure.DifferentialPressureModule diff = Entity.ExtDiff;
            List<Module.BaseChannels.PressureChannel> channels = new List<Module.BaseChannels.PressureChannel>();
            Module.BaseChannels.PressureChannel selectedChannel = null;
            if (pa.IsOnline)
            {
                channels.Add(pa);
                // The last online channel added stays the result when no dialog is shown.
                selectedChannel = pa;
            }
            if (pb.IsOnline)
            {
                channels.Add(pb);
                selectedChannel = pb;
            }
            // The count is exactly 2 only when PA and PB are both online, so the differential
            // channel never appears alone or with a single side.
            if(DifferentialPressureModuleConfig.Enable
                && channels.Count == 2)
            {
                channels.Add(Entity.ExtDiff);
                selectedChannel = Entity.ExtDiff;
            }
            // With two or three candidates the user picks one; the dialog is disposed when the
            // using block ends.
            if (channels.Count > 1)
            {
                using (ChannelSelectionForm dlg = new ChannelSelectionForm(channels.ToArray()))
                {
                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        selectedChannel = (Module.BaseChannels.PressureChannel)dlg.SelectedChannel;
                    }
                    else
                    {
                        // Cancelling the dialog returns null even though channels were online, so
                        // callers have to handle null as "no channel chosen".
                        selectedChannel = null;
                    }
                }
            }

            return selectedChannel;
        }
    }
}
