/*
 * Paints a button into an off-screen bitmap and then copies that bitmap to the screen in one draw
 * call. The enabled/grayed and active/focused state choose the background, the image and the text
 * colour. A design-mode outline or an ordinary border goes over that, then text split across as
 * many rows as its measured width needs. A selection outline and optional darkening come last. The
 * image layout call also produces the rectangle the text is placed in, so images must be laid out
 * before text.
 */
using System;
using System.Drawing;
using XmasCE.OS;
using SOLVIZA.Resources;
using System.Windows.Forms;
using SOLVIZA.Windows.Drawing;
using SOLVIZA.Windows.Forms;

namespace SOLVIZA.UI.Components.Components
{
	public class ucUnitButton : ucButton
	{
		public ucUnitButton()
		{
		}

		/// <summary>The width of the border's pen; the range boxes set it.</summary>
		public int BorderWidth { get; set; } = 1;

		protected override void OnPaint(PaintEventArgs e)
		{
			Bitmap bmp = null;
			Graphics bufg = null;
			Region reg = null;
			try
			{
			// Everything below is composed on this bitmap, sized to the control, and reaches the
			// screen only through the final DrawImage.
			bmp = new Bitmap(Width, Height);
			bufg = Graphics.FromImage(bmp);

			reg = new Region(ClientRectangle);
			bufg.Clip = reg;

			Color textClr = ForeColor;
			Rectangle drawRect = ClientRectangle;
			// Disabled or grayed buttons take the else branch, which uses the theme's disabled
			// text colour and a grayscale copy of Image.
			if (Enabled && !isGrayed)
			{
				if (Active || Focused)
				{
					//it's better put front of graphics fill
					bufg.Clear(ActivedBackColor);
				}
				else
				{
					if (TransParent)
						GraphicsHelper.DrawBackground(bufg, this);
					else
						bufg.Clear(this.BackColor);
				}

				// This repaints the background and a filled rounded rectangle over the fill chosen
				// above; the colour tests Active only, so a focused but inactive round button gets
				// BackColor here.
				if (Round)
				{
					GraphicsHelper.DrawBackground(bufg, this);
					Color clr = Active ? ActivedBackColor : this.BackColor;
					Native.RoundRect(bufg, System.Drawing.Drawing2D.DashStyle.Solid, 1, clr, clr, new Rectangle(0, 0, Width, Height), 8, 8);
				}
					
				if (Active || Focused)
				{
					// While active or focused, ActiveImage wins and Image is the fallback; with
					// neither, drawRect stays the whole client area.
					if (ActiveImage != null)
					{
						// The text layout below uses the rectangle this call leaves in drawRect.
						Rectangle imgBounds = SOLVIZA.Windows.Forms.TextImageRelation.CalculateTextImageRelationRectangle(
							TextImageRelationStyle, this.ClientRectangle, ActiveImage, out drawRect);

						GraphicsHelper.DrawImageWithDefaultColorKey(bufg, ActiveImage, imgBounds);
					}
					else if (Image != null)
					{
						Rectangle imgBounds = SOLVIZA.Windows.Forms.TextImageRelation.CalculateTextImageRelationRectangle(
							TextImageRelationStyle, this.ClientRectangle, Image, out drawRect);

						GraphicsHelper.DrawImageWithDefaultColorKey(bufg, Image, imgBounds);
					}
				}
				else
				{
					if (Image != null)
					{
						Rectangle imgBounds = SOLVIZA.Windows.Forms.TextImageRelation.CalculateTextImageRelationRectangle(
							TextImageRelationStyle, this.ClientRectangle, Image, out drawRect);

						GraphicsHelper.DrawImageWithDefaultColorKey(bufg, Image, imgBounds);
					}
				}
			}
			else
			{
				if (TransParent)
					GraphicsHelper.DrawBackground(bufg, this);
				else
					bufg.Clear(this.BackColor);
				
				textClr = SOLVIZA.Resources.ThemesManager.Theme.DisabledTextClr;

				if (Round)
				{
					GraphicsHelper.DrawBackground(bufg, this);
					Color clr = Active ? ActivedBackColor : this.BackColor;
					Native.RoundRect(bufg, System.Drawing.Drawing2D.DashStyle.Solid, 1, clr, clr, new Rectangle(0, 0, Width, Height), 8, 8);
				}

				if (Image != null)
				{
					// Layout is computed from the original Image, and the gray copy is disposed
					// right after it is drawn.
					Bitmap grayImg = SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGrayWithoutDefaultKeyColor(Image);
					Rectangle imgBounds = SOLVIZA.Windows.Forms.TextImageRelation.CalculateTextImageRelationRectangle(
						TextImageRelationStyle, this.ClientRectangle, Image, out drawRect);

					GraphicsHelper.DrawImageWithDefaultColorKey(bufg, grayImg, imgBounds);

					grayImg.Dispose();
				}
			}

			//draw border
			if (ucBaseControl.IsDesignMode)
			{
				// In the designer a dashed white outline replaces the Border setting; the
				// rectangle is one pixel smaller so its right and bottom edges stay inside the
				// bitmap.
				Pen pen = new Pen(Color.White);
				pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
				bufg.DrawRectangle(pen, new Rectangle(0, 0, Width - 1, Height - 1));
				pen.Dispose();
			}
			else 
			{
				if (Border)
				{
					Pen pen = new Pen(borderColor, BorderWidth);
					GraphicsHelper.DrawRectangle(bufg, pen, ClientRectangle);
					pen.Dispose();
				}
			}

			// 文字
			string content = this.Text;

			if (TextVisible && !string.IsNullOrEmpty(content))
			{
				bool needDispose = false;
				Font fnt = this.Font;
				// The text is measured as a single line on the screen Graphics, not the buffer.
				SizeF sf = e.Graphics.MeasureString(content, fnt);

				// Example: measured width 150 in a 100-wide drawRect gives 150 / 90 = 1.67, so 2
				// rows; 10 characters then give 5 characters per row.
				double Rows = Math.Ceiling(Convert.ToDouble(sf.Width) / (drawRect.Width * 0.9f));
				int charCountPerRow = Convert.ToInt32(Math.Ceiling(content.Length / Rows));

				float textLeft;
				float textTop;

				StringFormat drawFormat = new StringFormat();
				drawFormat.FormatFlags = StringFormatFlags.NoClip;
				HorizontalAlignment horizonAlign = SOLVIZA.Windows.Forms.GraphicsHelper.HorizonAlign(Alignment);
				if (horizonAlign == HorizontalAlignment.Center)
				{
					drawFormat.Alignment = StringAlignment.Center;
					// Horizontal position uses the full single-line width, not the width of one
					// row, and is clamped to at least 2 below.
					textLeft = (drawRect.Width - sf.Width) / 2;
				}
				else if (horizonAlign == HorizontalAlignment.Left)
				{
					drawFormat.Alignment = StringAlignment.Near;
					textLeft = 2;
				}
				else
				{
					drawFormat.Alignment = StringAlignment.Far;
					textLeft = drawRect.Width - sf.Width - 2;
				}

				if (textLeft < 2)	textLeft = 2;

				drawFormat.LineAlignment = StringAlignment.Near;
				
				VerticalAlignment ver = SOLVIZA.Windows.Forms.GraphicsHelper.VerticalAlign(Alignment);
				if (ver == VerticalAlignment.Middle)
				{
					textTop = (drawRect.Height - sf.Height) / 2;
				}
				else if (ver == VerticalAlignment.Top)
				{
					textTop = 2;
				}
				else
				{
					textTop = drawRect.Height - sf.Height - 2;
				}

				SolidBrush myBrush = new SolidBrush(textClr);
				// This rectangle is only a template: one line high, and no wider than drawRect
				// minus 4.
				RectangleF drawRect_ = new RectangleF(drawRect.Left + textLeft, drawRect.Top + textTop, drawRect.Width - 4 > sf.Width ? sf.Width : drawRect.Width - 4, sf.Height);
				int i;
				// All rows but the last are drawn here; the offset (i - rounded Rows/2) places the
				// block around textTop. With 2 rows, row 0 sits one line above textTop and the
				// last row sits at textTop.
				for (i = 0; i < (Rows - 1); i++)
				{
					RectangleF drawRect_1 = new RectangleF(drawRect.Left + textLeft, drawRect.Top + textTop + (i - Convert.ToInt32(Rows / 2)) * drawRect_.Height, drawRect_.Width, drawRect_.Height);
					string content_ = content.Substring(Math.Min(i * charCountPerRow, content.Length), Math.Max(0, Math.Min(charCountPerRow, content.Length - i * charCountPerRow)));
					bufg.DrawString(content_, fnt, myBrush, drawRect_1, drawFormat);
				}
				RectangleF drawRect_2 = new RectangleF(drawRect.Left + textLeft, drawRect.Top + textTop + (i - Convert.ToInt32(Rows / 2)) * drawRect_.Height, drawRect_.Width, drawRect_.Height);
                // The last row takes everything from i * charCountPerRow onward; with a single row
                // that is the whole text.
                if (i == 0)
                    content = content.Substring(0, content.Length);
                else
                    content = content.Substring(Math.Min(i * charCountPerRow, content.Length));
				bufg.DrawString(content, fnt, myBrush, drawRect_2, drawFormat);

				if (needDispose)
					fnt.Dispose();
				myBrush.Dispose();
				drawFormat.Dispose();
			}

			if (Selected)
			{
				// The selection outline is 2 pixels wide and inset by one pixel on each side.
				GraphicsHelper.DrawHollowRoundRectangle(bufg, System.Drawing.Drawing2D.DashStyle.Solid,
					2,
					SOLVIZA.Resources.ThemesManager.Theme.LabelBoxSelectedBorderClr,
					new Rectangle(ClientRectangle.X + 1, ClientRectangle.Y + 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2),
					24, 24);
			}

			if (Weakened)
			{
				// The darkened copy replaces bmp, so the finally block disposes the copy and the
				// original is disposed here.
				Bitmap img = bmp;
				bmp = SOLVIZA.Windows.Drawing.ImageConverter.MakeDarker(img);
				img.Dispose();
			}

			e.Graphics.DrawImage(bmp, 0, 0);
			}
			finally
			{
				if (bufg != null)
					bufg.Dispose();
				if (bmp != null)
					bmp.Dispose();
				if (reg != null)
					reg.Dispose();
			}
		}
	}
}
