/*
 * Does layout arithmetic only, with no drawing: the image size is clipped to the client rectangle,
 * and a side or band of it is cut off according to the style.
 */
using System.Drawing;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>Splits a control's rectangle between its image and its text.</summary>
    public static class TextImageRelation
    {
        /// <summary>
        /// Returns the rectangle of the image and gives the one left for the text. textHeight is
        /// the text's height when they are stacked (0: the image takes its own height).
        /// </summary>
        public static Rectangle CalculateTextImageRelationRectangle(TextImageRelationStyle style, Rectangle clientRect, Image image, out Rectangle textRect, int textHeight = 0)
        {
            // textRect is set first, so for a null image, for TextOnly and for the Overlay default
            // it stays the whole client rectangle.
            textRect = clientRect;
            if (image == null)
                return Rectangle.Empty;
            int width = System.Math.Min(image.Width, clientRect.Width);
            // Both sizes are clipped to the client. With textHeight 20 and a client 100 high, the
            // image band is 80 and ImageAboveText leaves the text the bottom 20.
            int height = textHeight > 0 ? System.Math.Max(0, clientRect.Height - textHeight) : System.Math.Min(image.Height, clientRect.Height);
            switch (style)
            {
                case TextImageRelationStyle.ImageBeforeText:
                    // Side placements use only the image width, and both parts keep the full
                    // client height. For a client 200 wide and an image 48 wide, the image gets
                    // 0..48 and the text 48..200.
                    textRect = new Rectangle(clientRect.Left + width, clientRect.Top, clientRect.Width - width, clientRect.Height);
                    return new Rectangle(clientRect.Left, clientRect.Top, width, clientRect.Height);
                case TextImageRelationStyle.TextBeforeImage:
                    textRect = new Rectangle(clientRect.Left, clientRect.Top, clientRect.Width - width, clientRect.Height);
                    return new Rectangle(clientRect.Right - width, clientRect.Top, width, clientRect.Height);
                case TextImageRelationStyle.ImageAboveText:
                    textRect = new Rectangle(clientRect.Left, clientRect.Top + height, clientRect.Width, clientRect.Height - height);
                    return new Rectangle(clientRect.Left, clientRect.Top, clientRect.Width, height);
                case TextImageRelationStyle.TextAboveImage:
                    textRect = new Rectangle(clientRect.Left, clientRect.Top, clientRect.Width, clientRect.Height - height);
                    return new Rectangle(clientRect.Left, clientRect.Bottom - height, clientRect.Width, height);
                case TextImageRelationStyle.TextOnly:
                    return Rectangle.Empty;
                default:
                    // Overlay and its aliases land here: the image fills the client rectangle, and
                    // so does the text.
                    return clientRect;
            }
        }
    }
}
