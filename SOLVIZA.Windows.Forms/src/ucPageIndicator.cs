/*
 * A row of page dots, one per page, centred in the control, with the selected page drawn using the
 * active image. TotalPageNo and SelectedPageIndex repaint when they change. A tap maps its X
 * position to a dot index and goes through SetSelectedPage, which checks the range and calls
 * OnPageIndexChanged. Painting fills an off-screen bitmap either through the shared background
 * helper or with BackColor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SOLVIZA.Core;
using SOLVIZA.Resources;

using XmasCE.OS;

namespace SOLVIZA.Windows.Forms
{
	/// <summary>
	/// 绘制翻页指示标记
	/// </summary>
	public class ucPageIndicator : ucBaseControl
	{
        #region ucPageIndicator variables and properties
		private Image pointActive = ImagesManager.Control.Point_Active;
		private Image pointNormal = ImagesManager.Control.Point_Normal;
		/// <summary>
		/// Zero and negative values are ignored, so there is always at least one page.
		/// </summary>
		private int _TotalPageNo = 1;
		/// <summary>
		/// 总页数
		/// </summary>
		public int TotalPageNo
		{
			get
			{
				return this._TotalPageNo;
			}
			set
			{
				if(this._TotalPageNo != value && value > 0)
				{
					this._TotalPageNo = value;
					Refresh();
				}
			}
		}

        /// <summary>
        /// The setter rejects only negatives and never calls OnPageIndexChanged. An index at or
        /// beyond TotalPageNo is stored, and then no dot is drawn as active.
        /// </summary>
        private int _SelectedPageIndex = 0;
        /// <summary>
		/// 当前选中的 Page 的序号
		/// </summary>
		public int SelectedPageIndex
		{
			get
			{
				return this._SelectedPageIndex;
			}
			set
			{
				if(this._SelectedPageIndex != value && value>=0)
				{
					this._SelectedPageIndex = value;
					Refresh();
				}
			}
		}
		private const int Point_Gap = 20;	// 指示点之间的间隔
		private const int Point_Height = 50;

        private bool _transparent = true;
        public bool Transparent { get => _transparent; set => _transparent = value; }
        private bool ShouldSerializeTransparent()
        {
            return !this.Transparent;
        }
        public delegate void OnPageIndexChangedHandler(int currentPageIndex, int Count);//当前页面改变通知delegate.
        /// <summary>
        /// A public field invoked by SetSelectedPage with the new index and the total page count.
        /// </summary>
        public OnPageIndexChangedHandler OnPageIndexChanged = null;
        #endregion
		public ucPageIndicator()
		{
			// The default width fits five dots; with a dot 10 wide this is 4*(20+10)+10 = 130.
			this.Width = 4 * (Point_Gap + pointNormal.Width) + pointNormal.Width;
			this.Height = Point_Height;
		}
		
		protected override void OnPaint(PaintEventArgs e) 
		{
			base.OnPaint (e);

			// 建立双缓冲
			Bitmap bitmapBuffer = new Bitmap(this.Width, this.Height);
			Graphics displayGraphics = Graphics.FromImage(bitmapBuffer);
			int totalPage = TotalPageNo;
            if (Transparent) {
                GraphicsHelper.DrawBackground(displayGraphics, this);
            }
            else
            {
                displayGraphics.Clear(this.BackColor);
            }
            // A single page draws no dots at all.
            if (totalPage > 1)
			{
                // 绘制指示点
				int left = (this.Width - (totalPage - 1) * (pointNormal.Width + Point_Gap)-pointNormal.Width) / 2;
				for (int i = 0; i < totalPage; ++i)	
				{
					if (i == this.SelectedPageIndex)
					{
						// Every dot is sized by pointActive, while the stride between dots uses
						// pointNormal's width.
						GraphicsHelper.DrawImageWithDefaultColorKey(
								displayGraphics, 
								pointActive, 
								new Rectangle(left + i * (pointNormal.Width + Point_Gap),
								(this.Height  - pointActive.Height) / 2, pointActive.Width, pointActive.Height));
                    }
                    else
                    {
						GraphicsHelper.DrawImageWithDefaultColorKey(
								displayGraphics, 
								pointNormal, 
								new Rectangle(left + i * (pointNormal.Width + Point_Gap), 
								(this.Height  - pointActive.Height) / 2, pointActive.Width, pointActive.Height));
                    }
                }
			}
			e.Graphics.DrawImage(bitmapBuffer, 0, 0);

			// 释放资源
            bitmapBuffer.Dispose();
			bitmapBuffer = null;
			displayGraphics.Dispose();
			displayGraphics = null;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // do nothing
        }

        protected override void OnTap(GestureEventArgs e)
		{
			// This rebuilds the horizontal span that OnPaint uses for the dots, so the tap hit
			// area matches the drawing.
			int totalSize = (TotalPageNo - 1) * (pointNormal.Width + Point_Gap) + pointNormal.Width;	// 所有点占用的长度
			int totalLeft = (this.Width - totalSize) / 2;							// 所有点占用区域的左边界
			int totalTop = (this.Height - Point_Height) / 2;						// 所有点占用区域的上边界
			Rectangle totalRect = new Rectangle(totalLeft, totalTop, totalSize, Point_Height);	// 所有点占用的区域

			Point touchPoint = new Point(e.X, e.Y);
			if (totalRect.Contains(touchPoint))
			{
				Sound.Touch();
				// The gap after a dot counts toward that dot. With totalLeft 30 and a stride of
				// 30, X = 55 gives 0 and X = 62 gives 1. The rectangle ends at the last dot, so
				// the index stays below TotalPageNo.
				int index = (touchPoint.X - totalLeft) / (pointNormal.Width + Point_Gap);
				this.SetSelectedPage(index);
			}
		}

		/// <summary>
		/// 跳转到指定的页面
		/// </summary>
		/// <param name="pageIndex">需要跳转的页的序号，从0开始</param>
		/// <returns>是否可以跳转到指定页面</returns>
		public bool SetSelectedPage(int pageIndex)
		{
			// An out-of-range index returns false with no change, while the current index returns
			// true without a callback.
			if  (pageIndex < 0 || pageIndex>= TotalPageNo)
                return false ;
			if (SelectedPageIndex != pageIndex)
			{
				this.SelectedPageIndex = pageIndex;
                if (OnPageIndexChanged != null)
                    OnPageIndexChanged(this.SelectedPageIndex, TotalPageNo);
			}
			return true;
		}
	}
}
