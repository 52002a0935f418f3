/*
 * A touch option button that draws an image plus text and flips its checked state on each tap.
 * Mouse down, move and up only drive the pressed look through Active. The last cursor position is
 * kept so that the look changes only when the pointer crosses the control's edge. OnTap alone
 * changes Checked, which repaints and raises CheckedChanged. OnPaint composes everything in an
 * off-screen bitmap: it picks a text colour from Enabled and Active, lets TextImageRelation place
 * the checked or unchecked image, and then lays the text out in the space that is left.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using SOLVIZA.Resources;

using XmasCE.OS;


namespace SOLVIZA.Windows.Forms
{
	/// <summary>
	/// 自绘选项按钮
	/// </summary>
	public class ucRadioItemu : ucBaseButton
	{
		/// <summary>
		/// Raised after every assignment to Checked, even when the value does not change, so
		/// handlers can be called repeatedly with the same state.
		/// </summary>
		public event EventHandler CheckedChanged;  

		/// <summary>
		/// 构造函数
		/// </summary>
		public ucRadioItemu()
		{
			// These are the default size; the font below is the default that ShouldSerializeFont
			// compares against.
			this.Width = 470;
			this.Height = 65;

			this.Font = new Font( "Lucida Sans Unicode", 15F, FontStyle.Bold);
		}

		/// <summary>
		/// Static fields are read once when the type is initialized, and all instances share these
		/// values.
		/// </summary>
		private static Color textColor = ThemesManager.Theme.HighlightTextClr;					// 普通状态按钮文字颜色
		private static Color activeTextColor = ThemesManager.Theme.ActiveButtonColor;	// 激活状态下的按钮文字颜色

		#region 私有方法
		/// <summary>
		/// Found by the designer through its name, this method makes designer code store the font
		/// only when its name, size or style differs from the constructor default.
		/// </summary>
		private bool ShouldSerializeFont()
		{
			return (this.Font.Name != "Lucida Sans Unicode")
				|| (this.Font.Size != 15)
				|| (this.Font.Style != FontStyle.Bold);
		}
		#endregion

		#region 文本属性
		/// <summary>
		/// OnPaint splits this value into horizontal and vertical parts through GraphicsHelper.
		/// </summary>
		private Alignment textAlignment = Alignment.MiddleCenter;   // 文字位置
		/// <summary>
		/// 文本在项内的位置
		/// </summary>
		public Alignment TextAlignment
		{
			get { return this.textAlignment; }
			set { this.textAlignment = value; }
		}
        private bool ShouldSerializeTextAlignment()
        {
            return this.TextAlignment != Alignment.MiddleCenter;
        }

        /// <summary>
        /// OnPaint shifts the image/text layout area right by this many pixels and narrows it by
        /// the same amount.
        /// </summary>
        private int paddingLeft = 2;							// 项内部到左端的距离
		/// <summary>
		/// 项内容距离左端的内边距
		/// </summary>
		public int PaddingLeft
		{
			get { return this.paddingLeft; }
			set { this.paddingLeft = value; }
		}
        /// <summary>
        /// This always returns false, so PaddingLeft is never written by the designer.
        /// </summary>
        private bool ShouldSerializePaddingLeft()
        {
            return false;
        }
		#endregion

		#region 图像属性 
		/// <summary>
		/// OnPaint picks this image or UnCheckedImage by Checked. When the chosen image is null, no
		/// image is drawn and the text gets the whole client area.
		/// </summary>
		private Image checkedImage = ImagesManager.Control.Radio_Checked;	// 选中时的图像
		/// <summary>
		/// 选中时的图像
		/// </summary>
		public Image CheckedImage
		{
			get { return this.checkedImage; }
			set { this.checkedImage = value; }
		}
		
		
		private Image unCheckedImage = ImagesManager.Control.Radio_UnChecked;	// 未选中时的图像
		/// <summary>
		/// 未选中时的图像
		/// </summary>
		public Image UnCheckedImage
		{
			get { return this.unCheckedImage; }
			set { this.unCheckedImage = value; }
		}

		private Alignment _imageAlignment = Alignment.MiddleCenter;	// 图像位置
		/// <summary>
		/// 图像在项内的位置
		/// </summary>
		public Alignment ImageAlignment
		{
			get { return this._imageAlignment; }
			set { this._imageAlignment = value; }
		}
        private bool ShouldSerializeImageAlignment()
        {
            return this.ImageAlignment != Alignment.MiddleCenter;
        }

		/// <summary>
		/// When true, the image is drawn through DrawImageWithDefaultColorKey; when false, the
		/// whole source image is drawn with GraphicsHelper.DrawImage.
		/// </summary>
		private bool isImageTransparent = true;                     // 绘制图片时是否使用透明色
		/// <summary>
		/// 图像是否为透明背景
		/// </summary>
		public bool IsImageTransparent
		{
			get { return this.isImageTransparent; }
			set { this.isImageTransparent = value; }
		}

		private TextImageRelationStyle textImageRelationStyle = TextImageRelationStyle.ImageBeforeText;		// 图文关系
		/// <summary>
		/// 文本和图像的关系
		/// </summary>
		public TextImageRelationStyle TextImageRelationStyle
		{
			get { return this.textImageRelationStyle; }
			set { this.textImageRelationStyle = value; }
		}
        private bool ShouldSerializeTextImageRelationStyle()
        {
            return this.TextImageRelationStyle != TextImageRelationStyle.ImageBeforeText;
        }
		#endregion

		#region 状态属性
		private bool active = false;						// 按钮是否为激活状态
		/// <summary>
		/// 按钮是否处于激活状态
		/// </summary>
		public bool Active
		{
			get { return this.active; }
			set 
			{
				// The control repaints only on a real change, because mouse moves set this
				// property repeatedly.
				if (this.active != value)
				{
					this.active = value;
					this.Refresh();
				}
			}
		}
        private bool ShouldSerializeActive()
        {
            return this.Active;
        }

        private bool _checked = false;						// 按钮是否选中
		/// <summary>
		/// 按钮是否处于选中状态
		/// </summary>
		public bool Checked
		{
			get { return this._checked; }
			set 
			{
				// Refresh repaints at once, so the new image is on screen before CheckedChanged
				// handlers run.
				this._checked = value;
				this.Refresh();
				if (CheckedChanged != null)
				{ 
					CheckedChanged(this, EventArgs.Empty); 
				}
			}
		}
        private bool ShouldSerializeChecked()
        {
            return this.Checked; 
        }

		#endregion

		/// <summary>
		/// MouseDown and MouseMove share these coordinates so that MouseMove can tell whether the
		/// pointer has just crossed the client edge.
		/// </summary>
		private int lastCursorCoordinateX = 0;					// 上一次光标X坐标
		private int lastCursorCoordinateY = 0;					// 上一次光标Y坐标
		/// <summary>
		/// 鼠标按下事件，如果按下则将按钮切换为激活状态
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Input is ignored when the control is disabled or locked, and the base handler is
			// skipped too, so MouseDown subscribers are not notified.
			if (this.Enabled && !this.Locked)
			{
				lastCursorCoordinateX = e.X;
				lastCursorCoordinateY = e.Y;
				this.Active = true;
				base.OnMouseDown(e);
			}
		}

		/// <summary>
		/// 鼠标移动事件，如果光标移出按钮范围那么将按钮恢复为非激活状态
		/// </summary>
		/// <param name="e">鼠标移动事件参数</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (this.Enabled && !this.Locked)
			{
				// 光标进出按钮范围时切换激活状态
				if (this.ClientRectangle.Contains(e.X, e.Y)
					!= this.ClientRectangle.Contains(lastCursorCoordinateX, lastCursorCoordinateY))
				{
					// For example, with the last point (10,10) inside a 470x65 control and a new
					// point (480,10), the two Contains results differ, so Active becomes false;
					// moving back inside with a button held sets it true again.
					if (this.ClientRectangle.Contains(e.X, e.Y) && e.Button != MouseButtons.None)
						this.Active = true;
					else
						this.Active = false;
				}

				// These are stored on every move so the next move compares against this one.
				lastCursorCoordinateX = e.X;
				lastCursorCoordinateY = e.Y;

				base.OnMouseMove(e);
			}
		}
 
		/// <summary>
		/// 鼠标抬起事件
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (this.Enabled && !this.Locked)
			{
				// Releasing clears only the pressed look; Checked is left to OnTap.
				this.Active = false;
				base.OnMouseUp(e);
			}
		}

        /// <summary>
        /// 处理Tap，模拟MouseClick
        /// </summary>
        /// <param name="e"></param>
		protected override void OnTap(GestureEventArgs e)
		{
			// Checked is toggled before base.OnClick, so Click handlers already see the new state.
			if (!this.Locked)
			{
				Utils.TouchingSound();
				this.Checked = !this.Checked;
				base.OnClick (e);
			}
		}

		#region 绘制操作
		/// <summary>
		/// 绘制事件
		/// </summary>
		/// <param name="e">绘制事件参数</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			// 建立双缓冲
			Bitmap bitmapBuffer = new Bitmap(this.Width, this.Height);
			// All drawing goes to this bitmap and reaches the screen in one DrawImage call; both
			// objects are disposed at the end.
			Graphics displayGraphics = Graphics.FromImage(bitmapBuffer);

			// 用来设置文本需要绘制的颜色
			Color textDisplayColor = Color.Empty;
            // The background takes the parent's colour, so Parent must be set before painting.
            Color backgroundColor = this.Parent.BackColor;

			// 根据控件的状态设置需要绘制的颜色
			if ( this.Enabled ) 
			{
				// 绘制激活状态的按钮
				if (this.Active)
				{ 
					// Active takes priority; checked and unchecked use the same colour, so only
					// the image shows the checked state.
					textDisplayColor = activeTextColor;
				}
				// 绘制选中状态的按钮
				else if ( this.Checked )
				{
					textDisplayColor = textColor;
				}
				// 绘制未选中状态的按钮
				else
				{
					textDisplayColor = textColor;
				}
			}
			else
			{
				textDisplayColor = ThemesManager.Theme.DisabledTextClr;
			}

			// 清除画布，并画背景
            displayGraphics.Clear(backgroundColor);
			// This starts as the full client area and is replaced with the layout's remaining
			// rectangle when an image is drawn.
			Rectangle restRect = this.ClientRectangle;

			// 需要绘制的图像
			Image displayImage = this.Checked?checkedImage:unCheckedImage;
			if (displayImage != null)
			{
				// A disabled control draws a grey copy that is made on each paint and disposed
				// after drawing; the shared source images are never disposed here.
				bool isTempImage = false;
				if (!Enabled)
				{
					Bitmap temp = SOLVIZA.Windows.Drawing.ImageConverter.ConvertToGray(displayImage) ;
					displayImage = temp;
					isTempImage = true;
				}
			
				// With PaddingLeft 2 and width 470, the layout area is (2,0,468,65). The image
				// rectangle is returned, and the space left for text comes back through restRect.
				Rectangle imageRect = TextImageRelation.CalculateTextImageRelationRectangle(
											this.TextImageRelationStyle,
											new Rectangle(PaddingLeft, 0, this.Width - PaddingLeft, this.Height),
											displayImage, 
											out restRect
											);
				
				if (IsImageTransparent)
					GraphicsHelper.DrawImageWithDefaultColorKey(displayGraphics, displayImage, imageRect, ImageAlignment);
				else
					GraphicsHelper.DrawImage(displayGraphics, displayImage, imageRect, new Rectangle(0,0,displayImage.Width, displayImage.Height), ImageAlignment, null);
			
				if (isTempImage)
					displayImage.Dispose();
			}
		
			// 需要绘制的文字位置
			Rectangle textRect = restRect;
			// 设置文字的水平偏移
			HorizontalAlignment horizontalAlign = GraphicsHelper.HorizonAlign(TextAlignment);
			VerticalAlignment verticalAlign = GraphicsHelper.VerticalAlign(TextAlignment);

			if (!string.IsNullOrEmpty(Text))
			{
				// 绘制按钮的文字
				string textDisplay = Text;

				// 计算文本占用空间，及其在控件上高度的偏移量
				Size textdisplaysize = Native.MeasureString(this.Handle, textDisplay, restRect, Font);
				
				int horizonLeft;
				int verticalTop;

				// NoWrap keeps the text on one line; a long text is clipped by textRect instead.
				StringFormat format = new StringFormat();
				format.FormatFlags |= StringFormatFlags.NoWrap;
				
				// 水平方向上的对齐方式，以及所占的区域
				if ( horizontalAlign == HorizontalAlignment.Center )
				{
					format.Alignment = StringAlignment.Center;
					// For example, with restRect Left 100, Width 370 and a text width of 170, the
					// text starts at 100 + 200/2 = 200.
					horizonLeft = restRect.Left + (restRect.Width - textdisplaysize.Width) / 2;
				}
				else if ( horizontalAlign == HorizontalAlignment.Left )
				{
					format.Alignment = StringAlignment.Near;
					// Left alignment keeps a 4-pixel margin, and right alignment below keeps 8.
					horizonLeft = restRect.Left + 4;
				}
				else //HorizontalAlignment.Right
				{
					format.Alignment = StringAlignment.Far;
					horizonLeft = restRect.Left + restRect.Width - textdisplaysize.Width - 8;
				}

				// Text wider than restRect would start left of it; for example, a 400-pixel text
				// in a 370-pixel area gives -15 when centred and is clamped back to the left edge.
				if(horizonLeft < restRect.Left)
					horizonLeft = restRect.Left;

				// 垂直方向的绘制起点
				format.LineAlignment = StringAlignment.Near;

				// 垂直方向上的对齐方式，以及所占的区域
				if ( verticalAlign == VerticalAlignment.Middle )
				{
					// For example, with Top 0, Height 65 and a text height of 25, the text starts
					// at y = 20.
					verticalTop = restRect.Top + (restRect.Height - textdisplaysize.Height) / 2;
				}
				else if (verticalAlign == VerticalAlignment.Top)
				{
					verticalTop = restRect.Top + 4;
				}
				else //Alignment.VerticalAlignment.Bottom
				{
					verticalTop = restRect.Top + restRect.Height - textdisplaysize.Height - 4;
				}

				// The width is capped at the available width, while the height is always the
				// measured text height.
				textRect = new Rectangle(horizonLeft, verticalTop, (textRect.Width>textdisplaysize.Width)?textdisplaysize.Width : textRect.Width, textdisplaysize.Height);
				SolidBrush textBrush = new SolidBrush(textDisplayColor);
				displayGraphics.DrawString(textDisplay, this.Font, textBrush, textRect, format);
				textBrush.Dispose();
				format.Dispose();
			}
			
			g.DrawImage(bitmapBuffer, 0 ,0); 

			// 释放资源
			displayGraphics.Dispose();
			bitmapBuffer.Dispose();
		}
		#endregion
        /// <summary>
        /// OnPaint covers the whole surface with the buffer, so erasing the background first would
        /// only add flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // do nothing
        }

    }
}
