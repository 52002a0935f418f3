/*
 * Pixel operations on bitmaps through unsafe pointers: gray conversion (of the whole image,
 * sparing a key color, or only inside given rectangles), inversion around a key color, forcing
 * blue, and darkening. Every method except MakeMoreBlue works on a clone and returns it, leaving
 * the input untouched; MakeMoreBlue changes the bitmap passed in. Each method locks the full
 * bitmap as Format24bppRgb, so the buffer holds 3 bytes per pixel in B, G, R order. It then walks
 * the rows left to right, skipping stride padding, and unlocks to write the changes back. Where a
 * key color is used, it is the color of the top-left pixel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace SOLVIZA.Windows.Drawing
{
	public class ImageConverter
	{
		/// <summary>
		/// Right-shift count used by MakeDarker; 1 halves each channel.
		/// </summary>
		private const int DARK_RATIO = 1;

		public static unsafe Bitmap ConvertToGray(Image image)
		{
			// A null image gives a null result.
			if (image == null) return null;

			Bitmap newBmp = (Bitmap)image.Clone();

			Rectangle rect = new Rectangle(0, 0, newBmp.Width, newBmp.Height);
			BitmapData bmpData = newBmp.LockBits(rect, ImageLockMode.ReadWrite, 
															PixelFormat.Format24bppRgb);

			byte* pixel = (byte*)(bmpData.Scan0.ToPointer());

			int colorR, colorG, colorB;
			byte newColor;
			for (int y = 0;y < bmpData.Height;y++)
			{
				for (int x = 0;x < bmpData.Width;x++)
				{
					colorR = *(pixel + 2);
					colorG = *(pixel + 1);
					// The weights 4897, 9617 and 1868 sum to 16382, just under 2^14, so the >>14
					// stays within a byte. White gives 254, which the write below caps at 200.
					colorB = *(pixel);

					// 公式  Gray = R * 0.299f + G * 0.587f + B * 0.114f
					//		 Gray = (R * 299 + G * 587 + B * 114 + 500) / 1000;
					//       Gray = (R * 19595 + G * 38469 + B * 7472) >> 16
					//		 Gray = (R * 4897 + G * 9617 + B * 1868) >> 14
					newColor = (byte)((colorR * 4897 + colorG * 9617 + colorB * 1868) >> 14);

					// 但是由于设定要颜色太黑，暂时在他的基础上再降一些颜色出来
					*(pixel) = 
					*(pixel + 1) = 
					*(pixel + 2) = (byte)(newColor > 200 ? 200 : newColor);

					pixel += 3;
				}
				// Skips padding at the end of each row: for example, width 5 uses 15 bytes, so a
				// stride of 16 leaves 1 byte to skip.
				pixel += bmpData.Stride - bmpData.Width * 3;
			}

			newBmp.UnlockBits(bmpData);

			return newBmp;
		}
		public static unsafe Bitmap ConvertToGrayWithoutDefaultKeyColor(Image image)
		{
			if (image == null) return null;

			Bitmap newBmp = (Bitmap)image.Clone();

			Rectangle rect = new Rectangle(0, 0, newBmp.Width, newBmp.Height);
			BitmapData bmpData = newBmp.LockBits(rect, ImageLockMode.ReadWrite, 
															PixelFormat.Format24bppRgb);

			byte* pixel = (byte*)(bmpData.Scan0.ToPointer());

			int colorR, colorG, colorB;
			// The key color is read from the top-left pixel before the pointer starts moving.
			byte defaulyColorR = *(pixel + 2);
			byte defaulyColorG = *(pixel + 1);
			byte defaulyColorB = *(pixel);
			byte newColor;
			for (int y = 0;y < bmpData.Height;y++)
			{
				for (int x = 0;x < bmpData.Width;x++)
				{
					// Pixels matching the key color are left unchanged, so the key survives for
					// later color-keyed drawing.
					if ( *(pixel + 2) == defaulyColorR && 
						 *(pixel + 1) == defaulyColorG && 
						 *(pixel) == defaulyColorB)
					{

					}
					else
					{
						// The weights 38, 75 and 15 sum to 128, so the >>7 maps white to 255 and
						// black to 0.
						colorR = *(pixel + 2);
						colorG = *(pixel + 1);
						colorB = *(pixel);

						// 公式 Grey = (R * 38 + G * 75 + B * 15) >> 7
						newColor = (byte)((colorR * 38 + colorG * 75 + colorB * 15) >> 7);
						*(pixel) = *(pixel + 1) = *(pixel + 2) = newColor;
					}

					pixel += 3;
				}
				pixel += bmpData.Stride - bmpData.Width * 3;
			}

			newBmp.UnlockBits(bmpData);

			return newBmp;
		}
		public static unsafe Bitmap ConvertToGrayWithoutDefaultKeyColor(Image image, Rectangle[] targetRects)
		{
			// Returns null if either argument is null; an empty array yields an unchanged copy.
			if (image == null || targetRects == null) return null;

			Bitmap newBmp = (Bitmap)image.Clone();

			Rectangle rect = new Rectangle(0, 0, newBmp.Width, newBmp.Height);
			BitmapData bmpData = newBmp.LockBits(rect, ImageLockMode.ReadWrite, 
															PixelFormat.Format24bppRgb);

			bool likeDefaultKeyColor = false;
			byte* pixel = (byte*)(bmpData.Scan0.ToPointer());

			int colorR, colorG, colorB;
			byte defaulyColorR = *(pixel + 2);
			byte defaulyColorG = *(pixel + 1);
			byte defaulyColorB = *(pixel);
			byte newColor;
			for (int y = 0;y < bmpData.Height;y++)
			{
				for (int x = 0;x < bmpData.Width;x++)
				{
					#region need to convert to gray
					// A pixel is eligible only if it lies inside at least one rectangle, in image
					// pixel coordinates; overlapping rectangles have no extra effect.
					likeDefaultKeyColor = false;
					foreach (Rectangle targetRect in targetRects)
					{
						if (targetRect.Contains(x, y))
						{
							likeDefaultKeyColor = true;
							break;
						}
					}
					#endregion


					// Pixels outside every rectangle, or matching the key color, are kept as they
					// are.
					if (!likeDefaultKeyColor ||
						(*(pixel + 2) == defaulyColorR &&
						 *(pixel + 1) == defaulyColorG &&
						 *(pixel) == defaulyColorB ) )
					{

					}
					else
					{
						colorR = *(pixel + 2);
						colorG = *(pixel + 1);
						colorB = *(pixel);

						// 公式 Grey = (R * 38 + G * 75 + B * 15) >> 7
						newColor = (byte)((colorR * 38 + colorG * 75 + colorB * 15) >> 7);
						*(pixel) = *(pixel + 1) = *(pixel + 2) = newColor;
					}

					pixel += 3;
				}
				pixel += bmpData.Stride - bmpData.Width * 3;
			}
			newBmp.UnlockBits(bmpData);
			return newBmp;
		}

		public static unsafe Image InvertImage(Image image, Color replacedKeyColor)
		{
			Bitmap bmp = (Bitmap)image.Clone();
			Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
			BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.ReadWrite, 
														PixelFormat.Format24bppRgb);
			byte* scan0 = (byte*)(bmpData.Scan0.ToPointer());

			// The top-left pixel's color is the key; every pixel equal to it becomes
			// replacedKeyColor.
			int currentR = *(scan0 + 2);
			int currentG = *(scan0 + 1);
			int currentB = *scan0;
			for (int y = 0;y<bmpData.Height;++y)
			{
				for (int x = 0;x<bmpData.Width;++x)
				{
					if (currentR == *(scan0 + 2) && currentG == *(scan0 + 1) && currentB == *scan0)
					{
						*(scan0 + 2) = replacedKeyColor.R;
						*(scan0 + 1) = replacedKeyColor.G;
						*(scan0) = replacedKeyColor.B;
					}
					else
					{
						// Each channel becomes 255 + key channel − pixel, less 255 when the sum
						// reaches 255. With key 0 and pixel 100 this gives 155; with key 200 and
						// pixel 100, 355 becomes 100.
						int rvalue = 255 + replacedKeyColor.B - *(scan0);
						*(scan0) = (byte)(rvalue < 255 ? rvalue : rvalue - 255);

						int gvalue = 255 + replacedKeyColor.G - *(scan0 + 1);
						*(scan0 + 1) = (byte)(gvalue < 255 ? gvalue : gvalue - 255);


						int bvalue = 255 + replacedKeyColor.R - *(scan0 + 2);
						*(scan0 + 2) = (byte)(bvalue < 255 ? bvalue : bvalue - 255);
					}
					scan0 += 3;
				}

				scan0 += bmpData.Stride - bmpData.Width * 3;
			}
			bmp.UnlockBits(bmpData);

			return bmp;
		}

		public static void MakeMoreBlue(Bitmap bmp)
		{
			PixelFormat pixelFmt = PixelFormat.Format24bppRgb;
			Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
			BitmapData bitmapData = bmp.LockBits(rect, ImageLockMode.ReadWrite, pixelFmt);

			IntPtr scan0 = bitmapData.Scan0;

			// Copies Stride*Height bytes, so row padding is included in the buffer.
			int bytesCount = bitmapData.Stride * bmp.Height;
			byte[] grayValues = new byte[bytesCount];
			Marshal.Copy(scan0, grayValues, 0, bytesCount);

			// Sets every third byte from index 0 to 255; in B, G, R order the first of these is
			// the first pixel's blue.
			for (int i = 0; i < grayValues.Length; i+=3)
				grayValues[i] = 255;

			// The edited buffer must be copied back before UnlockBits to take effect.
			Marshal.Copy(grayValues, 0, scan0, bytesCount);
			bmp.UnlockBits(bitmapData);
		}

		public static unsafe Bitmap MakeDarker(Image image)
		{
			if (image == null) return null;

			Bitmap newBmp = (Bitmap)image.Clone();

			Rectangle rect = new Rectangle(0, 0, newBmp.Width, newBmp.Height);
			BitmapData bmpData = newBmp.LockBits(rect, ImageLockMode.ReadWrite, 
															PixelFormat.Format24bppRgb);

			byte* pixel = (byte*)(bmpData.Scan0.ToPointer());

			// Each channel is shifted right by DARK_RATIO, for example 200 becomes 100.
			for (int y = 0;y < bmpData.Height;y++)
			{
				for (int x = 0;x < bmpData.Width;x++)
				{
					*(pixel + 2) = (byte)(*(pixel + 2) >> DARK_RATIO);
					*(pixel + 1) = (byte)(*(pixel + 1) >> DARK_RATIO);
					*(pixel) = (byte)(*pixel >> DARK_RATIO);

					pixel += 3;
				}
				pixel += bmpData.Stride - bmpData.Width * 3;
			}

			newBmp.UnlockBits(bmpData);
			return newBmp;
		}

	}
}
