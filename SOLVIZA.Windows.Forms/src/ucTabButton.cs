/*
 * Draws a tab-strip button: a ucButton subclass that swaps in left, middle or right tab artwork
 * depending on TabButtonType and paints everything itself in OnPaint. Painting builds the whole
 * picture in an off-screen bitmap and then copies it to the screen in one DrawImage call. The
 * visual state is chosen first (active or focused, normal, or disabled/grayed), which fixes the
 * background art, icon treatment and text colour. The text is then measured, optionally shrunk to
 * fit, aligned and drawn with that colour. The six tab images are static and shared by every
 * instance.
 */
namespace SOLVIZA.Windows.Forms {
	using System.Drawing;
	using System.Windows.Forms;

	using SOLVIZA.Resources;
	using SOLVIZA.Windows.Drawing;

	using XmasCE.OS;

	public class ucTabButton : ucButton {

		/// <summary>
		/// 左边背景.
		/// </summary>
		static private Image LeftBackgroundImage = ImagesManager.Window.Tab_Left;

		/// <summary>
		/// 激活后左边背景.
		/// </summary>
		static private Image LeftActiveBackgroundImage = ImagesManager.Window.Tab_LeftActive;

		/// <summary>
		/// 中间背景.
		/// </summary>
		static private Image MiddleBackgroundImage = ImagesManager.Window.Tab_Middle;

		/// <summary>
		/// 激活后中间背景.
		/// </summary>
		static private Image MiddleActiveBackgroundImage = ImagesManager.Window.Tab_MiddleActive;

		/// <summary>
		/// 右边背景.
		/// </summary>
		static private Image RightBackgroundImage = ImagesManager.Window.Tab_Right;

		/// <summary>
		/// 激活后右边背景.
		/// </summary>
		static private Image RightActiveBackgroundImage = ImagesManager.Window.Tab_RightActive;

		/// <summary>
		/// Left and Right select the matching edge images, and any other value falls through to the
		/// middle artwork.
		/// </summary>
		private TabButtonType _tabButtonType = TabButtonType.Middle;

		/// <summary>
		/// 获取或设置tab按钮种类.
		/// </summary>
		public TabButtonType TabButtonType {
			get { return _tabButtonType; }
			set { _tabButtonType = value; }
		}

		/// <summary>
		/// Returning false keeps the designer from ever writing TabButtonType into generated code,
		/// so the tab position has to be assigned at runtime.
		/// </summary>
		private bool ShouldSerializeTabButtonType() {
			return false;
		}

		/// <summary>
		/// 获取背景.
		/// </summary>
		private Image BackgroundImage {
			get {
				// Only Left and Right have their own case, so every other TabButtonType value uses
				// the middle image.
				switch (TabButtonType) {
					case TabButtonType.Left:
						return LeftBackgroundImage;
					case TabButtonType.Right:
						return RightBackgroundImage;
				}
				return MiddleBackgroundImage;
			}
		}

		/// <summary>
		/// 获取激活下的背景.
		/// </summary>
		private Image ActiveBackgroundImage {
			get {
				switch (TabButtonType) {
					case TabButtonType.Left:
						return LeftActiveBackgroundImage;
					case TabButtonType.Right:
						return RightActiveBackgroundImage;
				}
				return MiddleActiveBackgroundImage;
			}
		}


        public ucTabButton()
		{
            // Default tab caption font; the auto-shrink loop in OnPaint starts from this size when
            // AutoAdjustmentFont is on.
            Font = new Font("Lucida Sans Unicode", 14F, FontStyle.Bold);
		}

		/// <summary>
		/// The finalizer goes through Dispose(false), so any cleanup guarded by the disposing flag
		/// is skipped on this path.
		/// </summary>
		~ucTabButton() {
			Dispose(false);
		}

		override protected void OnPaint(PaintEventArgs e) {
			//cached bitmap
			Bitmap cachedBitmap = new Bitmap(Width, Height);
			//cached graphics
			Graphics cachedGraphics = Graphics.FromImage(cachedBitmap);
			//the clip region
			Region region = new Region(ClientRectangle);
			cachedGraphics.Clip = region;

			Color color = Color.Empty, backColor = Color.Empty;
			Rectangle rectangle = ClientRectangle;
			// Three looks are possible: enabled and not grayed with Active or Focused, enabled and
			// not grayed with neither, or disabled/grayed. Active wins over Focused when choosing
			// colours.
			if (Enabled && !IsGrayed) {//enable
				if (Active || Focused) {//active
					if (Active) {
						color = activedForeColor;
						backColor = ActivedBackColor;
					} else {
						color = focusedForeColor;
						backColor = focusedBackColor;
					}
					if (ActiveBackgroundImage != null) {//has active background image
						Image image = ActiveBackgroundImage;
						// The whole source image is stretched onto the client area, so the tab art
						// scales to any button size.
						cachedGraphics.DrawImage(image, ClientRectangle, new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
					}

					if (ActiveImage != null) {//has pressed image
						// The out parameter replaces rectangle with the area left over for the
						// text once the image has been placed.
						Rectangle imageRect = TextImageRelation.CalculateTextImageRelationRectangle(TextImageRelationStyle, ClientRectangle, ActiveImage, out rectangle);

						GraphicsHelper.DrawImageWithDefaultColorKey(cachedGraphics, ActiveImage, imageRect, Alignment);
					} else if (Image != null) {//use the origin image
						// While Active, the plain Image is inverted against the active back
						// colour; when only Focused, it is drawn unchanged.
						Image image = Active ? SOLVIZA.Windows.Drawing.ImageConverter.InvertImage(Image, backColor) : Image;

						Rectangle imageRect = TextImageRelation.CalculateTextImageRelationRectangle(TextImageRelationStyle, ClientRectangle, Image, out rectangle);

						GraphicsHelper.DrawImageWithDefaultColorKey(cachedGraphics, image, imageRect, Alignment);

						// Only a result that differs from Image is disposed, so the control's own
						// Image is kept when no inversion took place.
						if (image != Image) image.Dispose();
					}
				} else {//normal
					color = ForeColor;

					// In the normal state, the inherited background is painted first and the tab
					// image is stretched over it.
					GraphicsHelper.DrawBackground(cachedGraphics, this);
					if (BackgroundImage != null) {//has background image
						Image image = BackgroundImage;
						cachedGraphics.DrawImage(image, ClientRectangle, new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
					}
					// Gray one-pixel separators on the left and right edges. The right line sits
					// at Width - 1 so that it falls inside the bitmap.
					Pen pen = new Pen(Color.FromArgb(112, 112, 112), 1.0F);
					cachedGraphics.DrawLine(pen, 0, 0, 0, Height);
					cachedGraphics.DrawLine(pen, Width - 1, 0, Width - 1, Height);
					pen.Dispose();

					if (Image != null) {
						Rectangle imageRect = TextImageRelation.CalculateTextImageRelationRectangle(TextImageRelationStyle, ClientRectangle, Image, out rectangle);
						GraphicsHelper.DrawImageWithDefaultColorKey(cachedGraphics, Image, imageRect, Alignment);
					}
				}
			} else {//disable
				color = ThemesManager.Theme.DisabledTextClr;

				// The grayed active background is fetched only when the control has focus.
				// Otherwise null is passed, and a null result skips the background draw.
				Bitmap temp = SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGray(Focused ? ActiveBackgroundImage : null);

				if (temp != null) {
					cachedGraphics.DrawImage(temp, ClientRectangle,
						new Rectangle(0, 0, temp.Width, temp.Height), GraphicsUnit.Pixel);
					temp.Dispose();
				}

				if (Image != null) {
					Bitmap image = SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGray(Image);

					Rectangle imageRect = TextImageRelation.CalculateTextImageRelationRectangle(TextImageRelationStyle, ClientRectangle, Image, out rectangle);

					// The gray copy is drawn unscaled at the top-left of imageRect, using the full
					// size of the original Image as the source rectangle.
					cachedGraphics.DrawImage(image, imageRect.Left, imageRect.Top, new Rectangle(0, 0, Image.Width, Image.Height), GraphicsUnit.Pixel);
					image.Dispose();
				}
			}

			//drawing the string
			if (!string.IsNullOrEmpty(Text)) {
				// Marks whether font is a temporary copy. The control's own Font is never disposed
				// here.
				bool fontDisposeFlag = false;
				Font font = Font;
				SizeF stringSize = e.Graphics.MeasureString(Text, font);

				if (AutoAdjustmentFont) {
					// Shrinks the font one point at a time until the text fits in 95% of the text
					// width. For example, with a width of 200 the limit is 190, so text measuring
					// 230 at 14pt is re-measured at 13pt, then at 12pt, and so on.
					while (stringSize.Width > rectangle.Width * 0.95F) {
						if (font.Size < 10f) {
							// Once the size has dropped below 10pt, a native wrapped measure
							// inside the 95% box replaces further shrinking, and the loop ends.
							Size sz = XmasCE.OS.Native.MeasureString(Handle, Text, new Rectangle(rectangle.Left, rectangle.Top, (int)(rectangle.Width * 0.95F), rectangle.Height), font);
							stringSize = new SizeF(sz.Width, sz.Height);
							break;
						}

						Font tempFont = font;
						font = new Font(font.Name, font.Size - 1f, font.Style);

						// The previous font is disposed only when it was itself a temporary copy,
						// so the first step keeps the control's Font alive.
						if (fontDisposeFlag) {
							tempFont.Dispose();
							tempFont = null;
						}

						stringSize = e.Graphics.MeasureString(Text, font);
						fontDisposeFlag = true;
					}
				}

				float drawedRectLeft, drawedRectTop;
				StringFormat format = new StringFormat();
				format.FormatFlags = StringFormatFlags.NoWrap;

				switch (GraphicsHelper.HorizonAlign(Alignment)) {
					case HorizontalAlignment.Center:
						format.Alignment = StringAlignment.Center;
						// For example, a width of 200 and text 150 wide give a left offset of 25.
						// Text wider than the area gives a negative value, which is clamped below.
						drawedRectLeft = (rectangle.Width - stringSize.Width) / 2;
						break;
					case HorizontalAlignment.Left:
						format.Alignment = StringAlignment.Near;
						drawedRectLeft = 2;
						break;
					default:
						format.Alignment = StringAlignment.Far;
						drawedRectLeft = rectangle.Width - stringSize.Width - 2;
						break;
				}

				// Keeps at least a 2-pixel margin on the left, whatever the alignment.
				if (drawedRectLeft < 2) drawedRectLeft = 2;

				format.LineAlignment = StringAlignment.Near;
				switch (GraphicsHelper.VerticalAlign(Alignment)) {
					case VerticalAlignment.Middle:
						// For example, a height of 40 and text 20 high give a top offset of 10.
						// There is no clamp here, so tall text can start above the area.
						drawedRectTop = (rectangle.Height - stringSize.Height) / 2;
						break;
					case VerticalAlignment.Top:
						drawedRectTop = 2;
						break;
					default:
						drawedRectTop = rectangle.Height - stringSize.Height - 2;
						break;
				}

				// The width is the text width capped at the area width minus 4. With a width of
				// 200, text 150 wide keeps 150 and text 230 wide is cut to 196.
				RectangleF drawedRect = new RectangleF(rectangle.Left + drawedRectLeft,
					rectangle.Top + drawedRectTop,
					rectangle.Width - 4 > stringSize.Width ? stringSize.Width : rectangle.Width - 4, stringSize.Height);
				SolidBrush brush = new SolidBrush(color);
				cachedGraphics.DrawString(Text, font, brush, drawedRect, format);
				brush.Dispose();
				format.Dispose();
				if (fontDisposeFlag) font.Dispose();
			}

			// The finished off-screen picture is copied to the screen in a single call.
			e.Graphics.DrawImage(cachedBitmap, 0, 0);

			cachedGraphics.Dispose();
			cachedBitmap.Dispose();
			region.Dispose();
		}
	}
}
