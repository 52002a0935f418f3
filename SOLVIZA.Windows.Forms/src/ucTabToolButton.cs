/*
 * Implements a themed touch button that renders each frame off-screen. A frame has a plain,
 * parent-derived or highlight background, an optional image laid out against the text, optional
 * edge lines, and then text that can shrink to fit. Active and Focused select the highlight look,
 * while a disabled or grayed button draws a gray copy of the image in the disabled text colour.
 * Mouse, click and gesture input is ignored while Locked, and setting Locked also sets IsGrayed so
 * a locked button paints gray. Most setters only store the value, which takes effect at the next
 * repaint.
 */
namespace SOLVIZA.Windows.Forms
{
	using System;
	using System.Drawing;
	using SOLVIZA.Resources;
	using SOLVIZA.Resources.Themes;
	using System.ComponentModel;

	public class ucTabToolButton : ucBaseControl
	{
		/// <summary>
		/// This theme colour is read once when the instance is constructed and is used for the text
		/// while Active.
		/// </summary>
		private System.Drawing.Color activeTxtClr = ThemeResourceManager.CurrentThemeResource.ucTabToolButtonActiveTxtclr;
		protected System.Drawing.Image borderUDImage = ImagesManager.Line.BorderUpDownLine;
		protected System.Drawing.Image borderLRImage = ImagesManager.Line.BorderLeftRightLine;

		public bool IsUpBorder
		{
			get { return _isUpBorder; }
			set { _isUpBorder = value; }
		}
		private bool _isUpBorder = false;
		/// <summary>
		/// This is the designer serialization pattern: the value is written only when it differs
		/// from the default false.
		/// </summary>
		private bool ShouldSerializeIsUpBorder()
		{
			return IsUpBorder;
		}
		public bool IsDownBorder
		{
			get { return _isDownBorder; }
			set { _isDownBorder = value; }
		}
		private bool _isDownBorder = false;
		private bool ShouldSerializeIsDownBorder()
		{
			return IsDownBorder;
		}
		public bool IsLeftBorder
		{
			get { return _isLeftBorder; }
			set { _isLeftBorder = value; }
		}
		private bool _isLeftBorder = false;
		private bool ShouldSerializeIsLeftBorder()
		{
			return IsLeftBorder;
		}
		public bool IsRightBorder
		{
			get { return _isRightBorder; }
			set { _isRightBorder = value; }
		}
		private bool _isRightBorder = false;
		private bool ShouldSerializeIsRightBorder()
		{
			return IsRightBorder;
		}
		public bool Active
		{
			get { return active; }
			set
			{
				// Repaints only on a real change; within this class only OnMouseDown sets it, and
				// only to true.
				if (active != value)
				{
					active = value;
					Refresh();
				}
			}
		}
		private bool active = false;
		private bool ShouldSerializeActive()
		{
			return active;
		}
		protected bool isGrayed = false;
		public bool IsGrayed
		{
			get { return isGrayed; }
			set { isGrayed = value; }
		}
		private bool ShouldSerializeIsGrayed()
		{
			return isGrayed;
		}
		public override bool Locked
		{
			get
			{
				return base.Locked;
			}
			set
			{
				// IsGrayed is set first, so the gray look follows the lock without a separate
				// call.
				IsGrayed = value;
				base.Locked = value;
			}
		}
		private bool transparent = false;
		public bool TransParent
		{
			get { return transparent; }
			set { transparent = value; }
		}
		private bool ShouldSerializeTransparent()
		{
			return transparent;
		}

		private System.Drawing.Image image = null;
		public System.Drawing.Image Image
		{
			get { return image; }
			set
			{
				image = value;
				Refresh();
			}
		}
		private bool ShouldSerializeImage()
		{
			return Image != null;
		}
		private System.Drawing.Image activeImage = null;
		public System.Drawing.Image ActiveImage
		{
			get { return activeImage; }
			set { activeImage = value; }
		}
		private bool ShouldSerializeActiveImage()
		{
			return ActiveImage != null;
		}

		private TextImageRelationStyle textImageRelationStyle = TextImageRelationStyle.Overlay;
		public TextImageRelationStyle TextImageRelationStyle
		{
			get { return textImageRelationStyle; }
			set { textImageRelationStyle = value; }
		}
		private bool ShouldSerializeTextImageRelationStyle()
		{
			return this.TextImageRelationStyle != TextImageRelationStyle.Overlay;
		}

		private bool autoAdjustmentFont = false;
		[DefaultValue(false)]
		public bool AutoAdjustmentFont
		{
			get { return autoAdjustmentFont; }
			set { autoAdjustmentFont = value; }
		}
		private bool ShouldSerializeAutoAdjustmentFont()
		{
			return autoAdjustmentFont;
		}

		private Alignment alignment = Alignment.MiddleCenter;
		public Alignment Alignment
		{
			get { return alignment; }
			set { alignment = value; }
		}
		private bool ShouldSerializeAlignment()
		{
			return alignment != Alignment.MiddleCenter;
		}

		private int textHeight = 60;
		public int TextHeight
		{
			get { return textHeight; }
			set { textHeight = value; }
		}
		private bool ShouldSerializeTextHeight()
		{
			return textHeight != 60;
		}

		private bool textVisible = true;
		public bool TextVisible
		{
			get { return textVisible; }
			set { textVisible = value; }
		}
		/// <summary>
		/// Never serialized, so a value set in the designer is not written to designer code.
		/// </summary>
		private bool ShouldSerializeTextVisible()
		{
			return false;
		}
		private object bindingObject = null;
		public object BindingObject
		{
			get { return bindingObject; }
			set { bindingObject = value; }
		}
		private bool ShouldSerializeBindingObject()
		{
			return false;
		}

		public ucTabToolButton()
		{
			this.BackColor = ThemesManager.Theme.ButtonBackClr;
			this.ForeColor = ThemesManager.Theme.HighlightTextClr;
			// This is the starting size for AutoAdjustmentFont, which shrinks copies of this font
			// and never changes the font itself.
			this.Font = new System.Drawing.Font("Lucida Sans Unicode", 15, FontStyle.Bold);
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			if (this.Enabled && !this.Locked)
			{
				lastCursorCoordinateX = e.X;
				lastCursorCoordinateY = e.Y;
				// Active is set before the base raises MouseDown, so handlers see the button
				// already highlighted.
				this.Active = true;
				base.OnMouseDown(e);
			}
		}
		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			if (this.Enabled && !this.Locked)
			{
				base.OnMouseMove(e);
			}
		}
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			if (this.Enabled && !this.Locked)
			{
				base.OnMouseUp(e);
			}
		}
		private int lastCursorCoordinateX = 0;
		private int lastCursorCoordinateY = 0;
		private bool _IsClickEntryInto = false;
		protected override void OnClick(EventArgs e)
		{
			// The flag blocks re-entry when a Click handler ends up calling OnClick again; Enabled
			// is not checked here.
			if (!this.Locked && !_IsClickEntryInto)
			{
				_IsClickEntryInto = true;
				Utils.TouchingSound();
				base.OnClick(e);
				_IsClickEntryInto = false;
			}
		}
		protected override void OnDoubleClick(EventArgs e)
		{
			// A double click counts as another click, so a fast second tap still plays the sound
			// and raises Click.
			OnClick(e);
		}
		protected override void OnTap(GestureEventArgs e)
		{
			// Gestures check Locked only, not Enabled.
			if (!this.Locked)
			{
				Utils.TouchingSound();
				base.OnTap(e);
			}
		}
		protected override void OnDoubleTap(GestureEventArgs e)
		{
			if (!this.Locked)
			{
				Utils.TouchingSound();
				base.OnDoubleTap(e);
			}
		}
		protected override void OnHold(GestureEventArgs e)
		{
			if (!Locked)
			{
				Utils.TouchingSound();
				base.OnHold(e);
			}
		}
		protected override void Dispose(bool disposing)
		{
			try
			{
				// Only references are dropped and the images are not disposed here; any exception
				// is swallowed before the base dispose.
				if (disposing)
				{
					image = null;
					activeImage = null;
					bindingObject = null;
				}
			}
			catch { }
			finally
			{
				base.Dispose(disposing);
			}
		}
		/// <summary>
		/// Static, so the theme colour is read once for the type and shared by every instance.
		/// </summary>
		protected static System.Drawing.Color activedBackColor = ThemesManager.Theme.ButtonActivedBackClr;
		/// <summary>
		/// Empty because OnPaint fills the entire client area in its bitmap.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			// The frame is composed in a bitmap the size of the control and copied to the screen
			// in one draw.
			System.Drawing.Bitmap drawingImage = new Bitmap(this.Width, this.Height);
			System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(drawingImage);
			System.Drawing.Region region = new System.Drawing.Region(this.ClientRectangle);
			g.Clip = region;

			// Replaced below with the disabled text colour when the button is disabled or grayed.
			System.Drawing.Color foreColor = Active ? activeTxtClr : ForeColor;
			// Starts as the whole client area; when an image is laid out, the calculation returns
			// the remaining text area through the out parameter.
			System.Drawing.Rectangle textRect = this.ClientRectangle;
			if (Enabled && !isGrayed)
			{
				if (TransParent)
				{
					// With TransParent, only an active or focused button gets a solid fill, and
					// that fill is the highlight colour rather than BackColor.
					if (Active || Focused)
					{
						g.Clear(activedBackColor);
					}
					else
					{	//draw background from parents
						GraphicsHelper.DrawBackground(g, this);

					}
				}
				else
				{
					g.Clear(this.BackColor);
				}

				if (Active || Focused)
				{
					// When pressed or focused, ActiveImage is preferred and Image is the fallback;
					// with neither, the text uses the full client area.
					if (ActiveImage != null)
					{
						System.Drawing.Rectangle imageRect = TextImageRelation.CalculateTextImageRelationRectangle(TextImageRelationStyle, this.ClientRectangle, ActiveImage, out textRect, this.TextHeight);
						GraphicsHelper.DrawImageWithDefaultColorKey(g, ActiveImage, imageRect, Alignment);
					}
					else if (Image != null)
					{
						System.Drawing.Rectangle imageRect = TextImageRelation.CalculateTextImageRelationRectangle(TextImageRelationStyle, this.ClientRectangle, Image, out textRect, this.TextHeight);
						GraphicsHelper.DrawImageWithDefaultColorKey(g, Image, imageRect, Alignment);
					}
				}
				else
				{
					if (Image != null)
					{
						System.Drawing.Rectangle imageRect = TextImageRelation.CalculateTextImageRelationRectangle(TextImageRelationStyle, this.ClientRectangle, Image, out textRect, this.TextHeight);
						GraphicsHelper.DrawImageWithDefaultColorKey(g, Image, imageRect, Alignment);
					}
				}
			}
			else
			{
				// On the disabled or grayed path the background is drawn as usual but never
				// highlighted.
				if (TransParent) GraphicsHelper.DrawBackground(g, this);
				else g.Clear(this.BackColor);
				foreColor = ThemesManager.Theme.DisabledTextClr;

				if (Image != null)
				{
					// The gray copy is temporary and disposed after drawing; the layout is
					// computed from the original Image.
					var bmp = Windows.Drawing.ImageConverter.ConvertToGrayWithoutDefaultKeyColor(Image);
					System.Drawing.Rectangle imageRect = TextImageRelation.CalculateTextImageRelationRectangle(TextImageRelationStyle, this.ClientRectangle, Image, out textRect, this.TextHeight);
					GraphicsHelper.DrawImageWithDefaultColorKey(g, bmp, imageRect, Alignment);
					bmp.Dispose();
				}
			}

			//Draw borders
			if (IsUpBorder)
			{
				// Edges are drawn after the image so they lie on top of it; the top and bottom
				// lines span the full width at the line image's height.
				GraphicsHelper.DrawImageWithDefaultColorKey(g
					, borderUDImage
					, new System.Drawing.Rectangle(0, 0, this.Width, borderUDImage.Height));
			}
			if (IsDownBorder)
			{
				// Example: a height of 80 and a 2 px line image put the bottom line at y = 78.
				GraphicsHelper.DrawImageWithDefaultColorKey(g
					, borderUDImage
					, new System.Drawing.Rectangle(0, this.Height - borderUDImage.Height, this.Width, borderUDImage.Height));
			}
			if (IsLeftBorder)
			{
				GraphicsHelper.DrawImageWithDefaultColorKey(g
					, borderLRImage
					, new System.Drawing.Rectangle(0, 0, borderLRImage.Width, this.Height));
			}
			if (IsRightBorder)
			{
				GraphicsHelper.DrawImageWithDefaultColorKey(g
					, borderLRImage
					, new System.Drawing.Rectangle(this.Width - borderLRImage.Width, 0, borderLRImage.Width, this.Height));
			}

			string txt = this.Text;
			if (TextVisible && !string.IsNullOrEmpty(txt))
			{
				// Becomes true once drawFont is a font created here, so shrunk fonts can be
				// disposed while this.Font never is.
				bool improvisation = false;
				System.Drawing.Font drawFont = this.Font;
				System.Drawing.SizeF size = e.Graphics.MeasureString(txt, drawFont);
				if (AutoAdjustmentFont)
				{
					// The font shrinks one point at a time until the text fits 95% of textRect's
					// width. With the default 15 pt font the last shrink reaches 9 pt. If the text
					// still does not fit, a native measurement against the 95% rectangle replaces
					// the size and ends the loop.
					while (size.Width > textRect.Width * 0.95f)
					{
						if (drawFont.Size < 10f)
						{
							Size sz = XmasCE.OS.Native.MeasureString(this.Handle, txt, new Rectangle(textRect.Left, textRect.Top, (int)(textRect.Width * 0.95f), textRect.Height), drawFont);
							size = new SizeF(sz.Width, sz.Height);
							break;
						}
						else
						{
							Font tempFont = drawFont;
							drawFont = new Font(drawFont.Name, drawFont.Size - 1, drawFont.Style);
							if (improvisation)
							{
								// The previous font is disposed only if this loop created it.
								tempFont.Dispose(); tempFont = null;
							}
							size = e.Graphics.MeasureString(txt, drawFont);
							improvisation = true;
						}
					}
				}
				float xPos, yPos;
				StringFormat focus = new StringFormat();
				focus.FormatFlags = System.Drawing.StringFormatFlags.NoWrap;
				System.Windows.Forms.HorizontalAlignment hAlignment = GraphicsHelper.HorizonAlign(this.Alignment);
				if (hAlignment == System.Windows.Forms.HorizontalAlignment.Center)
				{
					focus.Alignment = StringAlignment.Center;
					// xPos and yPos are offsets inside textRect: centred text 60 px wide in a 100
					// px area gets xPos 20.
					xPos = (textRect.Width - size.Width) / 2;
				}
				else if (hAlignment == System.Windows.Forms.HorizontalAlignment.Left)
				{
					focus.Alignment = StringAlignment.Near;
					xPos = 2;
				}
				else
				{
					focus.Alignment = StringAlignment.Far;
					xPos = textRect.Width - size.Width - 2;
				}
				// Keeps text that is too wide at least 2 px from the left; yPos has no such clamp.
				if (xPos < 2) xPos = 2;
				focus.LineAlignment = StringAlignment.Near;
				VerticalAlignment vAlignment = GraphicsHelper.VerticalAlign(this.Alignment);
				if (vAlignment == VerticalAlignment.Middle)
				{
					yPos = (textRect.Height - size.Height) / 2;
				}
				else if (vAlignment == VerticalAlignment.Top)
				{
					yPos = 2;
				}
				else
				{
					yPos = textRect.Height - size.Height - 2;
				}
				System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(foreColor);
				// The width is capped at textRect.Width - 4, and with NoWrap the rest is cut off:
				// 120 px of text in a 100 px area gets 96 px.
				System.Drawing.RectangleF rectangle = new System.Drawing.RectangleF(textRect.Left + xPos, textRect.Top + yPos, textRect.Width - 4 > size.Width ? size.Width : textRect.Width - 4, size.Height);
				g.DrawString(txt, drawFont, brush, rectangle, focus);
				brush.Dispose();
				focus.Dispose();
				if (improvisation) drawFont.Dispose();
			}
			// The bitmap, the graphics and the clip region are freed only after the copy to the
			// screen.
			e.Graphics.DrawImage(drawingImage, 0, 0);
			g.Dispose();
			drawingImage.Dispose();
			region.Dispose();

		}
	}
}
