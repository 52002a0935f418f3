/*
 * Reads an image's key colour from its top-left pixel, and inverts a colour's RGB while keeping
 * alpha.
 */
using System.Drawing;

namespace SOLVIZA.Windows.Drawing
{
    public static class ImageHelper
    {
        /// <summary>The colour of the image's top-left pixel, which its drawing leaves transparent.</summary>
        public static Color BackgroundKeyColor(Image image)
        {
            Bitmap bitmap = image as Bitmap;
            if (bitmap != null)
                return bitmap.GetPixel(0, 0);
            // Other Image kinds are copied into a temporary Bitmap first, since only Bitmap has
            // GetPixel.
            using (Bitmap copy = new Bitmap(image))
                return copy.GetPixel(0, 0);
        }

        public static Color InvertColor(Color color)
        {
            return Color.FromArgb(color.A, 255 - color.R, 255 - color.G, 255 - color.B);
        }
    }
}
