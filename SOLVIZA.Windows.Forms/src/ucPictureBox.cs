/*
 * Draws an image in a themed control by composing each frame off-screen. The frame gets the
 * background colour, a dashed outline in design mode, then the image placed according to SizeMode.
 * The image is drawn with no transparency, with one exact key colour, or with the library's
 * default key colour. Changing Image, SizeMode, ImageDrawingMode or KeyColor repaints at once, and
 * the ShouldSerialize methods keep default values out of designer code.
 */
namespace SOLVIZA.Windows.Forms
{
	using System.Drawing;

	public class ucPictureBox : ucBaseControl
	{
		protected System.Drawing.Image image = null;
		public System.Drawing.Image Image
		{
			get { return image; }
			set
			{
				if (image != value)
				{
					image = value;
					Refresh();
				}
			}
		}

		private System.Windows.Forms.PictureBoxSizeMode sizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
		public System.Windows.Forms.PictureBoxSizeMode SizeMode
		{
			get { return sizeMode; }
			set
			{
				if (sizeMode != value)
				{
					sizeMode = value;
					Refresh();
				}
			}
		}
		private bool ShouldSerializeSizeMode()
		{
			return SizeMode != System.Windows.Forms.PictureBoxSizeMode.Normal;
		}

		private ImageDrawingMode imageDrawingMode = ImageDrawingMode.DefaultKeyColor;
		public ImageDrawingMode ImageDrawingMode
		{
			get { return imageDrawingMode; }
			set
			{
				if (imageDrawingMode != value)
				{
					imageDrawingMode = value;
					Refresh();
				}
			}
		}
		private bool ShouldSerializeImageDrawingMode()
		{
			return ImageDrawingMode != ImageDrawingMode.DefaultKeyColor;
		}

		protected System.Drawing.Color keyColor = System.Drawing.Color.Empty;
		public System.Drawing.Color KeyColor
		{
			get { return keyColor; }
			set
			{
				if (keyColor != value)
				{
					keyColor = value;
					this.Refresh();
				}
			}
		}

		public ucPictureBox()
		{
			this.BackColor = SOLVIZA.Resources.ThemesManager.Theme.PictureBoxBackClr;
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only the reference is dropped; the image object is not disposed here.
				image = null;
			}
			base.Dispose(disposing);
		}
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			// The frame is built in a bitmap and copied once; together with the empty
			// OnPaintBackground, the background is never drawn separately.
			System.Drawing.Bitmap drawingImage = new Bitmap(this.Width, this.Height);
			System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(drawingImage);
			g.Clear(this.BackColor);
			if (ucBaseControl.IsDesignMode)
			{
				System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, this.Width - 1, this.Height - 1);
				System.Drawing.Pen pen = new System.Drawing.Pen(this.ForeColor);
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				g.DrawRectangle(pen, rect);
				pen.Dispose();
			}
			if (this.Image != null)
			{
				System.Drawing.Rectangle drawRect = System.Drawing.Rectangle.Empty;
				System.Drawing.Rectangle srcRect = new System.Drawing.Rectangle(0, 0, this.Image.Width, Image.Height);
				// CenterImage example: a 100x80 control with a 40x20 image gives (30,30), and a
				// larger image gets negative offsets and is clipped. Zoom, AutoSize and other
				// modes fall to the Normal case and draw at natural size from the top-left.
				switch (SizeMode)
				{
					case System.Windows.Forms.PictureBoxSizeMode.StretchImage:
						drawRect = this.ClientRectangle;
						break;
					case System.Windows.Forms.PictureBoxSizeMode.CenterImage:
						drawRect = new Rectangle((this.Width - Image.Width) / 2, (this.Height - Image.Height) / 2, Image.Width, Image.Height);
						break;
					case System.Windows.Forms.PictureBoxSizeMode.Normal:
					default:
						drawRect = srcRect;
						break;
				}
				switch (ImageDrawingMode)
				{
					case ImageDrawingMode.SetKeyColor:
						System.Drawing.Imaging.ImageAttributes imageAttributes = new System.Drawing.Imaging.ImageAttributes();
						// Both ends of the key range are the same colour, so only pixels exactly
						// equal to KeyColor become transparent.
						imageAttributes.SetColorKey(keyColor, this.KeyColor);
						g.DrawImage(this.image, drawRect, srcRect.Left, srcRect.Top, srcRect.Width, srcRect.Height, System.Drawing.GraphicsUnit.Pixel, imageAttributes);
						imageAttributes.Dispose();
						break;
					case ImageDrawingMode.DefaultKeyColor:
						GraphicsHelper.DrawImageWithDefaultColorKey(g, Image, drawRect, srcRect);
						break;
					case ImageDrawingMode.Normal:
					default:
						g.DrawImage(Image, drawRect, srcRect, System.Drawing.GraphicsUnit.Pixel);
						break;
				}
			}
			e.Graphics.DrawImage(drawingImage, 0, 0);
			g.Dispose();
			drawingImage.Dispose();
		}

		/// <summary>
		/// Left empty because OnPaint clears the whole area itself.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
		}
	}
}
