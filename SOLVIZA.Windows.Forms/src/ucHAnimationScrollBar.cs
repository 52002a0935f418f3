/*
 * Draws a horizontal scroll bar along the bottom edge of its parent control. Whenever Parent is
 * assigned or DrawScrollBar shows the bar, the bar is placed 2 px in from the left, right and
 * bottom edges, with a height of Scroller.SBWidth. OnPaint sizes and places the thumb from
 * Scroller.ScrollInfo, in proportion to the control's width.
 */
using System.Windows.Forms;
using System.Drawing;

using SOLVIZA;
using SOLVIZA.Windows;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Windows.Drawing;

namespace SOLVIZA.Windows.Forms
{
	/// <summary>
	/// Summary description for ucHAnimationScrollBar.
	/// </summary>
	internal class ucHAnimationScrollBar : ucAnimationScrollBar
	{
		public override System.Windows.Forms.Control Parent 
		{
			get 
			{
				return base.Parent;
			}
			set 
			{
				base.Parent = value;
				if( this.Parent != null )
				{
					// The bar sits 2 px above the parent's bottom edge and is 4 px narrower than
					// the parent, leaving 2 px on each side.
					this.Location = new Point( 2, this.Parent.Height - 2 - this.Scroller.SBWidth );
					this.Size = new Size( this.Parent.Width - 4, this.Scroller.SBWidth );
				}
			}
		}

		public ucHAnimationScrollBar( int pageSize, int nMin, int nMax )
			: base(  false, pageSize, nMin, nMax )
		{
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			// Everything is drawn into an off-screen bitmap first, then copied to the screen in
			// one step.
			Bitmap bitmap = new Bitmap( this.Width, this.Height );
			Graphics g = Graphics.FromImage( bitmap );
			g.Clear( this.Scroller.SBColor );

			System.Drawing.Brush brush = new System.Drawing.SolidBrush( this.Scroller.SBThumbColor );
			int range = this.Scroller.ScrollInfo.nMax - this.Scroller.ScrollInfo.nMin;
			// An empty range (nMax equal to nMin) is treated as 1 so the divisions below never
			// divide by zero.
			range = range == 0 ? 1 : range;
			// The track length is the control width. With width 296, nMin 0, nMax 400, nPage 100
			// and nPos 200, the thumb starts at 148 and is 74 wide.
			int width = this.Width;
			int left = this.Scroller.ScrollInfo.nPos * width / range;
			int boxWidth = this.Scroller.ScrollInfo.nPage * width / range;
			// The thumb is centred vertically: with SBWidth 10 and SBThumbWidth 6 it starts at y =
			// 2.
			g.FillRectangle( brush, new System.Drawing.Rectangle( left, (this.Scroller.SBWidth - this.Scroller.SBThumbWidth)/2, boxWidth, this.Scroller.SBThumbWidth ) );
			brush.Dispose();
			
			e.Graphics.DrawImage( bitmap, 0, 0 );
			g.Dispose();
			bitmap.Dispose();
		}

		protected override void DrawScrollBar( AnimationScroller scroller, Graphics graphics, bool bShow, int newPos )
		{
			// The graphics and newPos arguments are not used. Showing the bar re-anchors it to the
			// parent's current height, and hiding it only clears Visible.
			if( bShow )
				this.Location = new Point( 2, this.Parent.Height - 2 - this.Scroller.SBWidth );
			this.Visible = bShow;
		}

	}
}
