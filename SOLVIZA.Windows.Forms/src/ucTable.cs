/*
 * Draws a table of header cells and data rows into one off-screen bitmap (Frame) sized to the
 * whole table content, and shows only the scrolled part of it on the control. Paint rebuilds Frame
 * when it is null or modifiedNumber is above zero, then copies the area at the two scroller
 * positions to the screen. Edits to a single cell, row or merge draw only that part into the
 * existing Frame and copy its rectangle straight to the screen through InvalidateFrame; structural
 * changes bump modifiedNumber or null Frame instead. The AnimationScrollers hold both scroll
 * positions and call OnHScrolling/OnVScrolling back to repaint. Gestures from DefWndProc, taps and
 * mouse events map client points to frame points to find the cell under them, with
 * ColumnHeadAlwaysVisible pinning the header strip outside the scrolled region.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using XmasCE.OS;
using SOLVIZA.Resources;


namespace SOLVIZA.Windows.Forms
{

	/// <summary>表格控件</summary>
	public class ucTable : ucBaseControl
    {

        #region 代理和事件

        /// <summary>
        /// Signature for cell-click handlers: receives the table and the cell concerned.
        /// </summary>
        public delegate void OnTableCellClickedEventHandler(ucTable table, TableCell cell);
        public event OnTableCellClickedEventHandler OnTableCellClicked
        {
            // Handlers are kept in the _OnTableCellClicked field through explicit combine and remove.
            add { _OnTableCellClicked = (OnTableCellClickedEventHandler)Delegate.Combine(_OnTableCellClicked, value); }
            remove { _OnTableCellClicked = (OnTableCellClickedEventHandler)Delegate.Remove(_OnTableCellClicked, value); }
        }

        #endregion

        #region 属性

        /// <summary>
        /// The setter disposes the previous bitmap before storing the new one, so assigning null
        /// frees the buffer and makes the next paint rebuild it in OnDrawFrameBuffer. A bitmap held
        /// from an earlier read is invalid once it is replaced. Errors from Dispose are swallowed.
        /// </summary>
        protected Bitmap Frame
        {
            get { return frame; }
            set
            {
                if (frame != null)
                {
                    try
                    {
                        frame.Dispose();  //释放原图像
                        frame = null;
                    }
                    catch { }
                }
                frame = value;
            }
        }

        /// <summary>
        /// Set only by the constructors; the horizontal one is public, the vertical one protected.
        /// </summary>
        public AnimationScroller HScroller
        {
            get { return _HScroller; }
            private set { _HScroller = value; }
        }
        protected AnimationScroller VScroller
        {
            get { return _VScroller; }
            private set { _VScroller = value; }
        }

        /// <summary>
        /// Also overwrites HeadBorderClr and RowBorderClr, so a head colour set earlier is lost;
        /// the constructors therefore set BorderColor first and HeadBorderClr after it.
        /// </summary>
        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                borderColor = value;
                HeadBorderClr = value;
                RowBorderClr = value;
            }
        }
        /// <summary>
        /// The designer writes BorderColor only when it differs from the theme's default border
        /// colour.
        /// </summary>
        private bool ShouldSerializeBorderColor()
        {
            return borderColor != ThemesManager.Theme.TableDefaultBordersClr;
        }

        public Color HeadBorderClr
        {
            get { return headBorderClr; }
            set { headBorderClr = value; }
        }
        /// <summary>
        /// The designer never writes this value; it follows BorderColor or the constructor.
        /// </summary>
        private bool ShouldSerializeHeadBorderClr()
        {
            return false;
        }
        public int HeadBorderWidth
        {
            get { return headBorderWidth; }
            set { headBorderWidth = value; }
        }
        /// <summary>
        /// Ignored in design mode. A replaced font is disposed unless the theme lists it as static,
        /// so the table takes over a font assigned here and the caller must not dispose it or keep
        /// using the old one. Columns receive copies, not this object.
        /// </summary>
        public Font HeadFont
        {
            get { return headFont; }
            set
            {
                if (!IsDesignMode)
                {
                    if (headFont != value)
                    {
                        Font oldFont = headFont;
                        headFont = value;

                        if (oldFont != null && !ThemesManager.Theme.StaticFontList.Contains(oldFont))
                        {
                            oldFont.Dispose();
                            oldFont = null;
                        }
                    }
                }
            }
        }

        public Color RowBorderClr
        {
            get { return rowBorderClr; }
            set { rowBorderClr = value; }
        }
        public int RowBorderWidth
        {
            get { return rowBorderWidth; }
            set { rowBorderWidth = value; }
        }
        /// <summary>
        /// Same ownership rule as HeadFont: ignored in design mode, and the previous font is
        /// disposed unless the theme lists it as static. Rows and cells are given copies of it.
        /// </summary>
        public Font RowFont
        {
            get { return rowFont; }
            set
            {
                if (!IsDesignMode)
                {
                    if (rowFont != value)
                    {
                        Font oldFont = rowFont;
                        rowFont = value;

                        if (oldFont != null && !ThemesManager.Theme.StaticFontList.Contains(oldFont))
                        {
                            oldFont.Dispose();
                            oldFont = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read by ScrollWindowTop, the coordinate mappings, ScrollFrame, InvalidateFrame and
        /// EnableRowVisible; setting it does not repaint by itself.
        /// </summary>
        public bool ColumnHeadAlwaysVisible
        {
            get { return _ColumnHeadAlwaysVisible; }
            set
            {
                _ColumnHeadAlwaysVisible = value;
            }
        }
        private bool ShouldSerializeColumnHeadAlwaysVisible()
        {
            // This property is written by the designer only when it is true.
            return _ColumnHeadAlwaysVisible;
        }
        /// <summary>
        /// Only stores a flag in its own field (false by default); nothing in this class reads it.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
            }
        }
        private bool ShouldSerializeEnabled()
        {
            return false;
        }
        /// <summary>
        /// Horizontal offset of the table content inside the control, used by every client/frame
        /// mapping; default 0.
        /// </summary>
        public int PaddingLeft
        {
            get { return _PaddingLeft; }
            set { _PaddingLeft = value; }
        }
        /// <summary>
        /// Vertical offset of the content inside the control; default 2.
        /// </summary>
        public int PaddingTop
        {
            get { return _PaddingTop; }
            set { _PaddingTop = value; }
        }
        

        #endregion

        #region 函数与变量

        /// <summary>
        /// Reading Handle here forces the window handle to exist before the scrollers get it. The
        /// scrollers start with the control's current width or height and get
        /// OnHScrolling/OnVScrolling as their callbacks; real ranges are set later by
        /// ReSetScrollInfo.
        /// </summary>
        public ucTable()
        {
            this.SuspendLayout();

            Frame = null;

            BackColor = ThemesManager.Theme.TableBackClr;
            ForeColor = ThemesManager.Theme.TableForeClr;
			BorderColor = ThemesManager.Theme.TableBorderClr;
			HeadBorderClr = ThemesManager.Theme.TableHeadBorderClr;

            // The horizontal scroller gets false and the vertical one true as first argument; each
            // is bound to its own callback.
            HScroller = new AnimationScroller(false, Handle, Width, 0, Width, OnHScrolling);
            VScroller = new AnimationScroller(true, Handle, Height, 0, Height, OnVScrolling);

            this.ResumeLayout(false);
        }
        /// <remarks>
        /// 当将本构造函数与Designer相关联时，请将hScroller与vScroller设为控件的内部控件，但此时应将本类与Designer类分离，才会生成完整的图形界面
        /// </remarks>
        public ucTable(AnimationScroller hScroller, AnimationScroller vScroller)
        {
            // Same setup as the default constructor, but a passed-in scroller is used as is; a
            // null argument falls back to a newly created one.
            this.SuspendLayout();

            Frame = null;

            BackColor = ThemesManager.Theme.TableBackClr;
            ForeColor = ThemesManager.Theme.TableForeClr;
            BorderColor = ThemesManager.Theme.TableBorderClr;
            HeadBorderClr = ThemesManager.Theme.TableHeadBorderClr;

            //内部控件初始化
            if (hScroller == null)
            {
                HScroller = new AnimationScroller(false, Handle, Width, 0, Width, OnHScrolling);
            }
            else {
                HScroller = hScroller;
            }
            if (vScroller == null)
            {
                VScroller = new AnimationScroller(true, Handle, Height, 0, Height, OnVScrolling);
            }
            else
            {
                VScroller = vScroller;
            }
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Any value above zero makes the next OnDrawFrameBuffer rebuild the whole Frame and reset
        /// this to 0. AddColumn, RemoveRow, RemoveAllRows and Clear increment it.
        /// </summary>
        private int modifiedNumber = 0;  //被修改的累积次数，用于分析是否重绘整个frame
		
		/// <summary>根据表格实际宽高重设滚动条</summary>
		private void ReSetScrollInfo(int tableWidth, int tableHeight)
		{
            // Page is the visible height below ScrollWindowTop. With a pinned header the header
            // does not scroll, so its height is taken off the range. For example Height 300,
            // PaddingTop 2, header 36 pinned: ScrollWindowTop 39, page 261, range 0 to
            // tableHeight-36. The vertical bar is then placed at x Width-2, y 39.
            if (ColumnHeadAlwaysVisible)
            {
                VScroller.Location = new Point(Width - 2, ScrollWindowTop);
                VScroller.SetScrollInfo(Height - ScrollWindowTop, 0, tableHeight - ColumnHeadHeight);
            }
            else
            {
                VScroller.Location = Point.Empty;
                VScroller.SetScrollInfo(Height - ScrollWindowTop, 0, tableHeight);
            }
            // Horizontal page is the width right of PaddingLeft; range is the content width.
            HScroller.SetScrollInfo(Width - ScrollWindowLeft, 0, tableWidth);
		}
		
		/// <summary>
		/// Releases Frame, the header, every row, both scrollers and the two fonts unless the theme
		/// lists them as static. Any exception is swallowed so base.Dispose always runs. Afterwards
		/// the rows field is null.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
                    if (frame != null)
                    {
                        frame.Dispose();
                        frame = null;
                    }
					if (ColumnHead != null)
					{
						ColumnHead.Dispose();
						ColumnHead = null;
					}
					if (rows != null)
					{
						foreach (TableRow row in rows)
						{
							if (row != null)
								row.Dispose();
						}
						rows.Clear();
						rows = null;
					}

					if (VScroller != null)
					{
						VScroller.Dispose();
					}
					if (HScroller != null)
					{
						HScroller.Dispose();
					}

                    //释放 headFont rowFont
                    if (!IsDesignMode && headFont != null && !ThemesManager.Theme.StaticFontList.Contains(headFont))
                    {
                        headFont.Dispose();
                        headFont = null;
                    }
                    if (!IsDesignMode && rowFont != null && !ThemesManager.Theme.StaticFontList.Contains(rowFont))
                    {
                        rowFont.Dispose();
                        rowFont = null;
                    }
				}
			}
			catch (Exception)
			{ }

			base.Dispose(disposing);
		}

        /*滚动窗口的属性*/
        private int _PaddingLeft = 0;  //左边距
        /// <summary>
        /// Default top offset of the content; ShouldSerialize is not defined for it.
        /// </summary>
        private int _PaddingTop = 2;
        /// <remarks>window top</remarks>
        private int ScrollWindowTop
        {
            // With a pinned header the scrolled rows start below the header plus a 1-pixel line:
            // PaddingTop 2 and header 36 give 39.
            get
            {
                if (ColumnHeadAlwaysVisible)
                    return PaddingTop + ColumnHeadHeight + 1;
                else
                    return PaddingTop;
            }
        }
        /// <remarks>window left</remarks>
        private int ScrollWindowLeft { get { return PaddingLeft; } }

		/// <summary>获取窗口内容在Frame的映射坐标</summary>
		public Point FramePointToClient(Point framePt)
		{
            // Client = frame - scroll position + padding, and ClientPointToFrame is the inverse
            // (but for a point on a pinned header, which does not scroll).
            // For example, frame y 100, VScroller.Pos 40 and PaddingTop 2 give client y 62.
            int x = framePt.X - HScroller.Pos + PaddingLeft;
            int y = framePt.Y - VScroller.Pos + PaddingTop;
			return new Point(x, y);
		}
		/// <summary>获取Frame点在窗口内容上的映射</summary>
        /// <remarks>A point on a pinned header is not shifted by the vertical position.</remarks>
        public Point ClientPointToFrame(Point clientPt)
		{
            // Inverse of FramePointToClient: client y 62, VScroller.Pos 40, PaddingTop 2 give
            // frame y 100. With a pinned header and client y 20 (below 39) the position is ignored
            // and frame y is 18.
            int x = clientPt.X + HScroller.Pos - PaddingLeft;
            int y = clientPt.Y + ((ColumnHeadAlwaysVisible && clientPt.Y < ScrollWindowTop) ? 0 : VScroller.Pos) - PaddingTop;
			return new Point(x, y);
		}
		/// <summary>获取frame矩形在窗口控件上的映射</summary>
		public Rectangle ClientRectToFrame(Rectangle clientRect)
		{
			// Only the location is mapped; the size is kept.
			Point pt = ClientPointToFrame(clientRect.Location);
			return new Rectangle(pt.X, pt.Y, clientRect.Width, clientRect.Height);
		}
		/// <summary>获取窗口内容矩形在Frame上的映射</summary>
		public Rectangle FrameRectToClient(Rectangle frameRect)
		{
			// Only the location is mapped; the size is kept.
			Point pt = FramePointToClient(frameRect.Location);
			return new Rectangle(pt.X, pt.Y, frameRect.Width, frameRect.Height);
		}
		
		/// <summary>无效Frame上的一块矩形</summary>
		/// <param name="rcFrame">需要无效的Frame矩形</param>
		public void InvalidateFrame(Rectangle rcFrame)
		{
			// Copies part of Frame straight to the screen with CreateGraphics instead of queueing
			// a paint, so Frame must already hold the new drawing. Without a Frame nothing
			// happens.
			if (Frame != null)
			{
				// The target box is the content area below a pinned header, or below PaddingTop
				// otherwise.
				Rectangle rcClient = FrameRectToClient(rcFrame);

				//获取窗口内容框在窗口控件上的矩形
                int y = PaddingTop + (ColumnHeadAlwaysVisible ? ColumnHeadHeight : 0);
				Rectangle rcFrameOnClient = new Rectangle(PaddingLeft, y,
                    Width - PaddingLeft, Height - y);
                // A pinned header does not scroll, so the VScroller.Pos that FramePointToClient
                // subtracted is added back and the box becomes the header strip. Example: header
                // cell frame (50,0,80,36), Pos 40, PaddingTop 2: client y -38 becomes 2, box
                // (0,2,W,36) gives (50,2,80,36).
                bool inHead = ColumnHeadAlwaysVisible && rcFrame.Y < ColumnHeadHeight;
                if (inHead)
                {
                    rcClient.Offset(0, VScroller.Pos);
                    rcFrameOnClient = new Rectangle(PaddingLeft, PaddingTop, Width - PaddingLeft, ColumnHeadHeight);
                }
                
				/* 如果需要重绘的区域与窗口内容框有重合，才需要重绘，否则超出了表格显示范围 */
				if (rcFrameOnClient.IntersectsWith(rcClient))
				{
					// Trims the area that lies outside the target box.
					rcClient.Intersect(rcFrameOnClient);  //去除超出窗口内容框的部分
					if (!rcClient.IsEmpty)
					{
						// The trimmed client rectangle is mapped back to get the matching source
						// area; in the header example y 2 is below ScrollWindowTop 39, so the
						// position is ignored and the source y is 0.
						rcFrame = ClientRectToFrame(rcClient);
						using (Graphics g = CreateGraphics())
							g.DrawImage(Frame, rcClient, rcFrame, GraphicsUnit.Pixel);
					}
				}
			}
		}
		
		/// <summary>
		/// Empty and does not call the base method, so resizing neither repaints nor changes scroll
		/// ranges; ranges are reset when Frame is rebuilt and in AddColumn and AddRow.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
		}
		
		#endregion

		#region 鼠标拖动表格的相关变量
		/// <summary>
		/// Location where the current pan started; set at pan begin and moved forward after a
		/// successful scroll at pan end.
		/// </summary>
		POINTS panStartPt;
		#endregion

		#region 消息响应

		/// <summary>
		/// Only WM.GESTURE is acted on; the left-button cases fall through to default processing. A
		/// gesture is sent on to the parent when IsForwardingClickToParent is set, otherwise
		/// OnGesture's result decides whether zero is returned instead of calling default
		/// processing.
		/// </summary>
		protected override IntPtr DefWndProc(IntPtr hWnd, WM msg, IntPtr wParam, IntPtr lParam)
		{
            bool notUseDefproc = false;
            switch (msg)
            {
            case WM.LBUTTONDOWN:
            case WM.LBUTTONDBLCLK:
                break;
            case WM.LBUTTONUP:
                break;
			case WM.GESTURE:
                if (IsForwardingClickToParent && Parent != null)
                {
                    Native.SendMessage(this.Parent.Handle, msg, wParam, lParam);
                    notUseDefproc = true;
                }
                else
				    notUseDefproc = OnGesture(lParam);
                break;
            }

            if (notUseDefproc)
                return IntPtr.Zero;
            else
			    return base.DefWndProc(hWnd, msg, wParam, lParam);
		}

        /// <summary>
        /// Builds the whole view in a control-sized bitmap and draws it in one call, so the screen
        /// receives one finished image. The Frame is rebuilt first when needed, which also resets
        /// the scroll ranges. The scroll bar is drawn only by the scrolling callbacks, not here.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            using (Bitmap b = new Bitmap(Width, Height))
            using (Graphics g = Graphics.FromImage(b))
            {
                g.Clear(BackColor);
                OnDrawFrameBuffer();
                ScrollFrame(g, HScroller.Pos, VScroller.Pos);
                e.Graphics.DrawImage(b, 0, 0);
            }
        }

        /// <summary>
        /// Left empty because OnPaint fills its buffer with BackColor itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>将Frame中按滚动位置对应的部分绘制到指定画布</summary>
        private void ScrollFrame(Graphics g, int hPos, int vPos)
        {
            // With a pinned header, the header strip (ColumnHeadHeight+1 pixels, border line
            // included) is taken from frame y 0 whatever vPos is, and rows from y
            // ColumnHeadHeight+1+vPos are drawn at ScrollWindowTop. Example: header 36, vPos 40,
            // PaddingTop 2: rows source starts at y 77 and is drawn at y 39. Otherwise one copy
            // starts at (hPos, vPos).
            if (Frame != null)
            {
                if (ColumnHeadAlwaysVisible)
                {
                    //列头固定显示，只滚动数据行
                    g.DrawImage(Frame, ScrollWindowLeft, PaddingTop,
                        new Rectangle(hPos, 0, Width, ColumnHeadHeight + 1), GraphicsUnit.Pixel);
                    g.DrawImage(Frame, ScrollWindowLeft, ScrollWindowTop,
                        new Rectangle(hPos, ColumnHeadHeight + 1 + vPos, Width, Height - ColumnHeadHeight), GraphicsUnit.Pixel);
                }
                else
                {
                    g.DrawImage(Frame, ScrollWindowLeft, ScrollWindowTop,
                        new Rectangle(hPos, vPos, Width, Height), GraphicsUnit.Pixel);
                }
            }
        }

        /// <summary>Frame不存在或表格被修改时重绘整个Frame</summary>
        private void OnDrawFrameBuffer()
        {
            // Width is content+1; height is twice the content plus one but at least the control
            // height: content 200 and Height 300 give 401, content 100 gives 300. The spare height
            // lets AddRow draw new rows in place until the content passes Frame.Height. Header and
            // every row are drawn, then the scroll ranges follow the content size.
            if (Frame == null || modifiedNumber > 0)
            {
                modifiedNumber = 0;
                int contentWidth = TableContentWidth;
                int contentHeight = TableContentHeight;
                Frame = new Bitmap(contentWidth + 1,
                    contentHeight * 2 + 1 < Height ? Height : contentHeight * 2 + 1);
                using (Graphics g = Graphics.FromImage(Frame))
                {
                    g.Clear(BackColor);
                    ColumnHead.OnDraw(g, Handle);
                    foreach (TableRow row in Rows)
                    {
                        row.OnDraw(g, Handle);
                    }
                    ReSetScrollInfo(contentWidth, contentHeight);
                }
            }
        }
		
		//参考 Windows Mobile SDK - C# Samples - Gestures
		private bool OnGesture(IntPtr lParam)
		{
            // Returns whether the gesture message is treated as handled. The dwID values follow
            // the comments beside each case.
            bool needRedraw = true;
			// 获得手势信息
			GESTUREINFO gestureinfo = new GESTUREINFO();

			gestureinfo.cbSize = Marshal.SizeOf(gestureinfo);
			Native.GetGestureInfo(lParam, ref gestureinfo);

			switch (gestureinfo.dwID)
			{
				case 4:       // GID_PAN
					// Pan begin only records the start point.
					if ((gestureinfo.dwFlags & 1) == 1)  //GF_BEGIN = 1
					{
						// measure starting pan point
						panStartPt = gestureinfo.ptsLocation;
					}
					else if (gestureinfo.dwFlags == 0) //GF_END = 0
					{
						// At pan end the distance from the start is scrolled: start y 300 and end
						// y 220 give 80. The horizontal scroller is tried only if the vertical one
						// did not scroll, because || stops at the first true.
						int detlaY = panStartPt.Y - gestureinfo.ptsLocation.Y;
                        int detlaX = panStartPt.X - gestureinfo.ptsLocation.X;
						if (VScroller.Scroll(detlaY) || HScroller.Scroll(detlaX))
						{
							panStartPt = gestureinfo.ptsLocation;
						}
					}
                    else if ((gestureinfo.dwFlags & 4) != 0 && (gestureinfo.dwFlags & 2) == 0)
                    {
                        // move continue
                        VScroller.Scroll(panStartPt.Y - gestureinfo.ptsLocation.Y);
                    }

                    // A pan is reported as handled only when the vertical scroller can scroll,
                    // even if horizontal scrolling is possible.
                    needRedraw = VScroller.Scrollable ? true : false;
					break;
				case 5:
					break;
				case 8: // GID_SCROLL
					// 惯性滚动
					GID_SCROLL_DIR dir;
					int velocity;
					// Direction and velocity both come from ullArguments; vertical directions
					// start VScroller, horizontal ones HScroller, each with the command chosen by
					// direction.
					dir = Native.GetGIDScrollDirection(gestureinfo.ullArguments);
					velocity = Native.GetGIDScrollVelocity(gestureinfo.ullArguments);
					if (dir == GID_SCROLL_DIR.UP || dir == GID_SCROLL_DIR.DOWN)
						VScroller.Start(dir == GID_SCROLL_DIR.DOWN ? SBCommand.SB_THUMBTRACK : SBCommand.SB_THUMBPOSITION, velocity);
					else if (dir == GID_SCROLL_DIR.RIGHT || dir == GID_SCROLL_DIR.LEFT)
						HScroller.Start(dir == GID_SCROLL_DIR.RIGHT ? SBCommand.SB_LINEDOWN : SBCommand.SB_LINEUP, velocity); //MSDN说SB_LINEDOWN&SB_LINEUP用于水平滚动条，未测试
                    needRedraw = VScroller.Scrollable ? true : false;
					break;
				case 9:
					break;
				case 10: // GID_TAP
                    // ptsLocation is a screen point and is converted to client coordinates before
                    // OnTap; needRedraw stays true, so the tap counts as handled.
                    System.Drawing.Point pt = this.PointToClient(new Point((int)gestureinfo.ptsLocation.X, (int)gestureinfo.ptsLocation.Y));
                    OnTap(new GestureEventArgs(pt.X, pt.Y));
					break;
				case 11:
					break;
				case 12:
					break;
				default:
                    // Unlisted gesture ids return false and go to default processing.
                    needRedraw = false;
					break;
			}

			return needRedraw;
		}
		#endregion
		
		#region 扩展的表格函数
		
        /// <summary>
        /// Ignored when the scroller cannot scroll.
        /// </summary>
        public void SetHScrollPos(int hPos)
        {
            if (HScroller.Scrollable)
            {
                HScroller.Pos = hPos;
            }
        }
        /// <summary>
        /// Ignored when the scroller cannot scroll.
        /// </summary>
        public void SetVScrollPos(int vPos)
        {
            if (VScroller.Scrollable)
            {
                VScroller.Pos = vPos;
            }
        }
        /// <returns>滚动条已滚动</returns>
        public bool OnHScrolling(AnimationScroller scroller, int newPos)
        {
            // Called by the scroller with its proposed position. Draws the frame at the new
            // horizontal position and the current vertical one, adds the scroll bar and copies the
            // result to the screen at once. Returns false and draws nothing when the scroller
            // cannot scroll.
            if (scroller.Scrollable)
            {
                using (Graphics g = CreateGraphics())
                using (Bitmap b = new Bitmap(Width, Height))
                using (Graphics g2 = Graphics.FromImage(b))
                {
                    g2.Clear(BackColor);
                    ScrollFrame(g2, newPos, VScroller.Pos);
                    scroller.ShowScrollBar(g2, true, newPos);
                    g.DrawImage(b, 0, 0);
                }
                return true;
            }
            return false;
        }
        public bool OnVScrolling(AnimationScroller scroller, int newPos)
        {
            // Mirror of OnHScrolling: new vertical position with the current horizontal one, drawn
            // at once; false when not scrollable.
            if (scroller.Scrollable)
            {
                using (Graphics g = CreateGraphics())
                using (Bitmap b = new Bitmap(Width, Height))
                using (Graphics g2 = Graphics.FromImage(b))
                {
                    g2.Clear(BackColor);
                    ScrollFrame(g2, HScroller.Pos, newPos);
                    scroller.ShowScrollBar(g2, true, newPos);
                    g.DrawImage(b, 0, 0);
                }
                return true;
            }
            return false;
        }
		#endregion

        #region 函数与变量

        /// <summary>
        /// The cell is found from the current mouse position, not from the coordinates in e. After
        /// the cell is notified, a synthetic OnMouseUp is raised; this class's OnMouseUp acts on
        /// CurrentActiveCell from the last mouse-down and does not use the passed coordinates for
        /// lookup.
        /// </summary>
        protected override void OnTap(GestureEventArgs e)
        {
            Point ptClient = PointToClient(Control.MousePosition);//POINTS
            Point ptFrame = ClientPointToFrame(ptClient);

            TableCell cell = GetCellFromFramePoint(ptFrame.X, ptFrame.Y);
            if (cell != null)
            {
                cell.CellTappedEventFromTable(e);
                OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, cell.X, cell.Y,0));
            }

            base.OnTap(e);
        }

        /// <summary>
        /// Points above ColumnHeadHeight search header cells by x only; others search rows in list
        /// order for the first with Y &lt; y &lt;= Y+Height. Ranges exclude the left and top edge:
        /// cells at X 0 and X 80, both 80 wide, give x 80 to the first and x 0 to none. Once the
        /// row is found the search stops, returning null if no column matches.
        /// </summary>
        private TableCell GetCellFromFramePoint(int frameX, int frameY)
        {
            if (frameY < ColumnHeadHeight)
            {
                foreach (TableCell cell in ColumnHead.HeadCells)
                {
                    if (cell.X < frameX && cell.X + cell.Width >= frameX)
                        return cell;
                }
            }
            else
            {
                foreach (TableRow row in Rows)
                {
                    if (row.Y < frameY && row.Y + row.Height >= frameY)
                    {
                        foreach (TableCell cell in row)
                        {
                            if (cell.X < frameX && cell.X + cell.Width >= frameX)
                                return cell;
                        }
                        //如果已经检索到相应Row而未能得到结果则中止寻找
                        break;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Maps a client point to frame coordinates before the cell lookup.
        /// </summary>
        private TableCell GetCellFromClientPoint(int x, int y)
        {
            Point frameP = ClientPointToFrame(new Point(x, y));
            return GetCellFromFramePoint(frameP.X, frameP.Y);
        }

        #endregion
		
		#region 公共成员

		/// <summary>添加一个列</summary>
		/// <param name="columnHeadText">列头文字</param>
		/// <param name="width">初始列宽</param>
		/// <returns>头部创建的单元格</returns>
		public TableCell AddColumn(string columnHeadText, int width)
		{
			// Uses no text colour and the table's BackColor as the header cell background.
			return AddColumn(columnHeadText, width, Color.Empty, BackColor);
		}

		/// <summary>添加一个列</summary>
		/// <param name="columnHeadText">列头文字</param>
		/// <param name="width">初始列宽</param>
		/// <param name="textClr">文字颜色(Color.Empty，表示不设置)</param>
		/// <param name="backClr">背景颜色(Color.Empty，表示不设置)</param>
		/// <returns>头部创建的单元格</returns>
        public TableCell AddColumn(string columnHeadText, int width, Color textClr, Color backClr)
		{
			// The column gets a new Font copied from HeadFont, so replacing or disposing HeadFont
			// later does not touch it. Scroll ranges are updated and modifiedNumber bumped so the
			// next paint rebuilds Frame with the wider header.
			TableCell cell = ColumnHead.AddColumn(columnHeadText, width, 
                new Font(HeadFont.Name, HeadFont.Size, HeadFont.Style),
				Alignment.MiddleCenter, 
				HeadBorderClr, HeadBorderWidth, 
				textClr, backClr);
            //重设滚动条信息
            ReSetScrollInfo(TableContentWidth, TableContentHeight);
			++modifiedNumber;
			return cell;
		}
        /// <summary>设置列头文字</summary>
        public void SetColumnHeadCellText(int rowNum, int colNum, string text, Color textColor)
        {
            // Out-of-range indexes give a null cell and do nothing. With a Frame the cell is
            // redrawn into it and its rectangle copied to the screen; without one only the cell's
            // state changes and the next rebuild draws it.
            TableCell cell = ColumnHead[rowNum, colNum];
            if (cell != null)
            {
                if (Frame != null)
                {
                    using (Graphics g = Graphics.FromImage(Frame))
                    {
                        Rectangle rc = cell.SetText(g, Handle, text, null, textColor, Color.Empty);
                        InvalidateFrame(rc);
                    }
                }
                else
                {
                    cell.SetText(null, IntPtr.Zero, text, null, textColor, Color.Empty);
                }
            }
        }
        /// <summary>设置列头文字</summary>
        public void SetColumnHeadCellText(int rowNum, int colNum, string text)
        {
            SetColumnHeadCellText(rowNum, colNum, text, Color.Empty);
        }

		/// <summary>获取或设置默认的行高</summary>
		public int DefaultRowHeight
		{
			// Used by the AddRow and AddEmptyRows overloads that take no height.
			get { return defaultRowHeight; }
			set { defaultRowHeight = value; }
		}
		private bool ShouldSerializeDefaultRowHeight()
		{
			// The designer writes it only when it differs from the default 30.
			return defaultRowHeight != 30;
		}

		/// <summary>获取指定行的列框架的Y坐标</summary>
		public int GetRowFrameY(int rowNumber)
		{
			// Frame y where row rowNumber starts: the bottom of the row before it. With the header
			// at Y 0, height 36, and rows 30 high: 0 gives 36, 1 gives Rows[0].Y+30 = 66. Numbers
			// past Count fall back to the header's bottom.
			return rowNumber - 1 < Rows.Count
                && rowNumber >= 1 ?
				Rows[rowNumber - 1].Y + Rows[rowNumber - 1].Height :
				ColumnHead.Y + ColumnHeadHeight;
		}

		/// <summary>获取表格内容的宽度</summary>
        public int TableContentWidth
		{
			// The header defines the width; rows do not widen it.
			get
			{
                //宽度为列头的宽度
                return ColumnHead.Width;
			}
		}
		/// <summary>获取表格内容的高度</summary>
        public int TableContentHeight
		{
			get
			{
				// Sum of header and row heights; row Y values are not read.
				int height = ColumnHeadHeight;
				foreach (TableRow row in Rows)
				{
					height += row.Height;
				}
				return height;
			}
		}
		/// <summary>获取表格的总体宽度</summary>
        public int TotalWidth
		{
            // Content width plus the left offset.
            get { return TableContentWidth + PaddingLeft; }
		}
		/// <summary>获取表格的总体高度</summary>
        public int TotalHeight
		{
            // Content height plus the top offset and one pixel.
            get { return TableContentHeight + PaddingTop + 1; }
		}

		/// <summary>数据行集合</summary>
		public List<TableRow> Rows
		{
			// The live list; adding to or removing from it directly skips the Frame, scroll-range
			// and modifiedNumber updates done by AddRow and RemoveRow.
			get { return rows; }
		}
		
		/// <summary>参照Designer"<c><code>this.Controls.Add(objects as Control);</code></c>"使用；最好提前调用。</summary>
		/// <param name="rowHeight">行高</param>
		/// <param name="textColor">文字颜色</param>
		/// <param name="backColor">背景颜色</param>
		/// <param name="colTexts">每一列的文字</param>
		/// <returns>新的行</returns>
		public TableRow AddRow(int rowHeight, Color textColor, Color backColor, params string[] colTexts)
		{
			// The new row is numbered with the current count (0-based) and placed at the bottom of
			// the last row, at x PaddingLeft, with its own copy of RowFont.
			int rowNumer = Rows.Count;

			TableRow row = new TableRow(rowNumer, PaddingLeft, GetRowFrameY(rowNumer),
				rowHeight, ColumnHead,
                new Font(RowFont.Name, RowFont.Size, RowFont.Style),
				Alignment.MiddleCenter, 
				RowBorderClr, RowBorderWidth,
                textColor, backColor, colTexts);

			Rows.Add(row);

			/************以下代码实时刷新图像***************/
            if (Frame != null)
            {
                int contentHeight = TableContentHeight;
                if (Frame.Height < contentHeight)
                {
                    Bitmap b = new Bitmap(Frame.Width, Frame.Height * 2);
                    Graphics g = Graphics.FromImage(b);
                    g.DrawImage(Frame, 0, 0);
                    row.OnDraw(g, Handle);
                    g.Dispose();
                    Frame = b;
                }
                else
                {
                    Graphics g = Graphics.FromImage(Frame);
                    g.DrawImage(Frame, 0, 0);
                    row.OnDraw(g, Handle);
                    g.Dispose();
                }

                // Ranges follow the new content height, and the row's rectangle is copied to the
                // screen.
                ReSetScrollInfo(TableContentWidth, contentHeight);
                InvalidateFrame(row.Rect);
            }
			/************************************************/
			return row;
		}
		/// <summary>参照Designer"<c><code>this.Controls.Add(objects as Control);</code></c>"使用；最好提前调用。</summary>
		public TableRow AddRow(params string[] colTexts)
		{
            // Uses DefaultRowHeight, no text colour and the table's BackColor.
            return AddRow(DefaultRowHeight, colTexts);
		}
		/// <summary>参照Designer"<c><code>this.Controls.Add(objects as Control);</code></c>"使用；最好提前调用。</summary>
        public TableRow AddRow(int rowHeight, params string[] colTexts)
		{
			return AddRow(rowHeight,        //行高
				Color.Empty,                //文字颜色为空
				BackColor,                  //背景颜色为表格的背景颜色
				colTexts);                  //单元格文字
		}
		/// <summary>参照Designer"<c><code>this.Controls.Add(objects as Control);</code></c>"使用；最好提前调用。</summary>
        public TableRow AddRow(Color textColor, Color backColor,
			params string[] colTexts)//行文字颜色
		{
            // Uses DefaultRowHeight with the given colours.
            return AddRow(DefaultRowHeight,
				textColor,                  
				backColor,                  
				colTexts);                 
		}
		/// <summary>使用默认参数添加N行 (等价于:  AddRow(null); x &gt; 0)</summary>
		public void AddEmptyRows(int count)
		{
			// A count of zero or less adds nothing; each row gets null column texts passed on to
			// the row.
			for (int i = 0; i < count; i++)
			{
				AddRow((string[])null);
			}
		}
		/// <summary>添加N个指定参数的行 (等价于:  AddRow(rowHeight, textColor, backColor, null); x &gt; 0</summary>
		public void AddEmptyRows(int count, int rowHeight, Color textColor, Color backColor)
		{
			for (int i = 0; i < count; i++)
			{
                // Same as above with explicit height and colours.
                AddRow(rowHeight, textColor, backColor, (string[])null);
			}
		}

		/// <summary>设置单元格的文字</summary>
		/// <remarks>文字颜色默认为空</remarks>
		public void SetCellText(int rowNum, int colNum, string text)
		{
			// Text colour Empty, so the colour is left unchanged.
			SetCellText(rowNum, colNum, text, Color.Empty);
		}
		/// <summary>设置单元格的文字及文字颜色</summary>
		/// <param name="rowNum">所在的行(从0开始)</param>
		/// <param name="colNum">所在的列(从0开始)</param>
		/// <param name="text">输入文字</param>
		/// <param name="textColor">文字颜色(Color.Empty不设置)</param>
		public void SetCellText(int rowNum, int colNum, string text, Color textColor)
		{
			// Out-of-range indexes give a null cell from the indexer, and the call then does
			// nothing.
			SetCellText(this[rowNum, colNum], text, textColor);
		}
		/// <summary>设置单元格的文字及文字颜色。文字颜色为Color.Empty时表示不设置。</summary>
		/// <param name="cell">对象单元格</param>
		/// <param name="text">输入文字</param>
		/// <param name="textColor">文字颜色</param>
		public void SetCellText(TableCell cell, string text, Color textColor)
		{
			// No font or background change; the changed area is copied to the screen.
			SetCellText(cell, text, null, textColor, Color.Empty, true);
		}
		/// <summary>设置单元格的文字及文字颜色。文字颜色为Color.Empty时表示不设置。</summary>
		/// <param name="cell">对象单元格</param>
		/// <param name="text">输入文字</param>
		/// <param name="textColor">文字颜色</param>
		/// <param name="isInvalidate">是否刷新无效区域</param>
		public void SetCellText(TableCell cell, string text, Color textColor, bool isInvalidate)
		{
			// With isInvalidate false, several edits can be made and the area shown later, for
			// example with InvalidateRow.
			SetCellText(cell, text, null, textColor, Color.Empty, isInvalidate);
		}
		/// <summary>设置单元格的文字、字形、文字颜色、背景颜色（参数null或Color.Empty为不设置）</summary>
		public void SetCellText(TableCell cell, string text, Font font,
			Color textColor, Color backColor, bool isInvalidate = true)
		{
			// A null cell is ignored. Without a Frame only the cell's state changes, and the font
			// is passed on as given.
			if (cell != null)
			{
				if (Frame != null)
				{
					using (Graphics g = Graphics.FromImage(Frame))
					{
                        // When the font is the RowFont object itself a copy is passed instead, so
                        // the cell never receives the instance that the RowFont setter and Dispose
                        // may release.
                        if (font == RowFont)
						    font = new Font(RowFont.Name, RowFont.Size, RowFont.Style);
						Rectangle rc = cell.SetText(g, Handle, text, font, textColor, backColor);
						if (isInvalidate)
							InvalidateFrame(rc);
					}
				}
				else
				{
					cell.SetText(null, IntPtr.Zero, text, font, textColor, backColor);
				}
			}
		}
		/// <summary>设置单元格的文字、字形、文字颜色、背景颜色（参数null或Color.Empty为不设置）</summary>
		public void SetCellInfo(TableCell cell, string text, 
			Color forecolor, Color backcolor, Font textFont)
		{
			// Unlike SetCellText, the font is stored through cell.Font before SetText, which then
			// gets a null font; the changed area is always shown when a Frame exists.
			if (cell != null)
			{
				if (Frame != null)
				{
					using (Graphics g = Graphics.FromImage(Frame))
					{
						if (textFont != null)
						{
                            // The RowFont instance is copied rather than given to the cell.
                            if (textFont == RowFont && RowFont != null)
                                textFont = new Font(RowFont.Name, RowFont.Size, RowFont.Style);
							cell.Font = textFont;
						}
						Rectangle rc = cell.SetText(g, Handle, text, null, forecolor, backcolor);
						InvalidateFrame(rc);
					}
				}
				else
				{
					if (textFont != null)
					{
                        if (textFont == RowFont && RowFont != null)
                            textFont = new Font(RowFont.Name, RowFont.Size, RowFont.Style);
						cell.Font = textFont;
					}
					cell.SetText(null, IntPtr.Zero, text, null, forecolor, backcolor);
				}
			}
		}
		/// <summary>设置单元格的文字颜色</summary>
		public void SetTableCellColor(int rowNum, int colNum, Color textColor)
		{
			// Null text leaves the text as it is, so only the colour changes.
			SetCellText(rowNum, colNum, null, textColor);
		}

		/// <summary>设置行的文字（自动调整行高）</summary>
		/// <param name="rowNum">行数，从0开始</param>
		/// <param name="cellTexts">行中每个单元格的文字</param>
		/// <param name="font">文字字体，null时使用默认</param>
		/// <param name="textColor">文字颜色，Color.Empty为不设置</param>
		/// <param name="backColor">背景颜色，Color.Empty为不设置</param>
		public void SetRowText(int rowNum, string[] cellTexts, 
			Font font, Color textColor, Color backColor)
		{
			// Ignored when rowNum is past the last row or there are no columns; a negative rowNum
			// passes the check and the list indexer throws ArgumentOutOfRangeException.
			if (rowNum < rows.Count && ColumnHead.Count > 0)
			{
				TableRow row = Rows[rowNum];
				SetRowText(row, cellTexts, font, textColor, backColor, true);
			}
		}
		/// <summary>设置行的文字（自动调整行高）</summary>
		/// <param name="row">行对象</param>
		/// <param name="cellTexts">行中每个单元格的文字</param>
		/// <param name="font">文字字体，null时使用默认</param>
		/// <param name="textColor">文字颜色，Color.Empty为不设置</param>
		/// <param name="backColor">背景颜色，Color.Empty为不设置</param>
		/// <param name="isInvalidate">是否刷新无效区域</param>
		public void SetRowText(TableRow row, string[] cellTexts, 
			Font font, Color textColor, Color backColor, bool isInvalidate)
		{
			// Ignored for a null row or when there are no columns. The RowFont instance is copied
			// before either branch, so both paths receive the copy.
			if (row != null && ColumnHead.Count > 0)
			{
				if (font == RowFont && RowFont != null)
					font = new Font(RowFont.Name, RowFont.Size, RowFont.Style);
				if (Frame != null)
				{
					using (Graphics g = Graphics.FromImage(Frame))
					{
						Rectangle rc = row.SetText(g, Handle, cellTexts, font, textColor, backColor);
						if (isInvalidate)
							InvalidateFrame(rc);
					}
				}
				else
				{
                    row.SetText(null, IntPtr.Zero, cellTexts, font, textColor, backColor);
				}
			}
		}
		/// <summary>强制重绘该行</summary>
		public void InvalidateRow(TableRow row)
		{
			// Copies the row's area from the current Frame to the screen without drawing it again;
			// does nothing without a Frame.
			InvalidateFrame(row.Rect);
		}
		/// <summary>确认特定行是否在可视空间内, 若不在则调整滚动条使其显示</summary>
		public void EnableRowVisible(TableRow row)
		{
			// Row above the view: the position is set so the row lands 5 pixels below the top of
			// the scrolled area; row.Y 100, Pos 300, PaddingTop 2 give client -198 and Pos 95. Row
			// below the page: row.Y 500, height 30, nPage 298, Pos 0 give Pos 238, so the row
			// spans client y 264 to 294.
			if (row != null)
			{
                Point ptClient = FramePointToClient(new Point(row.X, row.Y));
				if (ptClient.Y < 0)
				{
                    VScroller.Pos = row.Y - (ColumnHeadAlwaysVisible ? ColumnHeadHeight : 0) - 5;
					Invalidate();
				}
				else if (ptClient.Y + row.Height > VScroller.ScrollInfo.nPage)
				{
                    VScroller.Pos = row.Y + row.Height + 1
                        - (ColumnHeadAlwaysVisible ? ColumnHeadHeight : 0)
                        - VScroller.ScrollInfo.nPage + 5;
					Invalidate();
				}
			}
		}

		/// <summary>从行集合中删除指定的行，并释放该行的占用资源</summary>
		public void RemoveRow(int rowNum)
		{
			// An out-of-range index throws from the list. The rows below move up and are
			// renumbered in ascending order, because GetRowFrameY(i) reads row i-1, which must
			// already be in its new place. Only modifiedNumber is bumped, so the screen changes at
			// the next paint.
			TableRow chk = rows[rowNum];
			rows.RemoveAt(rowNum);
			chk.Dispose();
			// The rows below move up into its place and take their new numbers.
			for (int i = rowNum; i < rows.Count; ++i)
			{
				rows[i].Y = GetRowFrameY(i);
				rows[i].Number = i;
			}
			++modifiedNumber;
		}
		/// <summary>移除所有的数据行及相应内存，但不影响头部信息</summary>
		public void RemoveAllRows()
		{
			// Rows are disposed from the end; the header stays. Nulling Frame frees the bitmap and
			// both positions return to zero.
			for (int i = rows.Count - 1; i >= 0; --i)
			{
				TableRow tb = rows[i];
				rows.Remove(rows[i]);
				tb.Dispose();
			}
			rows.Clear();
			Frame = null;
			++modifiedNumber;
			HScroller.Pos = 0;
			VScroller.Pos = 0;
		}

		/// <summary>合并指定的单元格</summary>
		/// <param name="cell">目标单元格</param>
		/// <param name="rowCount">合并的行数</param>
		/// <param name="colCount">合并的列数</param>
		/// <returns>合并后的单元格，失败返回null</returns>
		public MergedTableCell MergeCells(TableCell cell, int rowCount, int colCount)
		{
			// Needs a cell and more than one cell in total; 1×1 returns null. The grid is filled
			// from the anchor's row and column, and positions past the table become null entries:
			// anchor row 2, col 1 with 2×3 covers rows 2–3, columns 1–3. Text comes from the
			// anchor, with a copy of RowFont and the row border settings.
			if (cell != null && rowCount * colCount > 1)
			{
				TableCell[][] cells = new TableCell[rowCount][];
				for (int y = 0; y < cells.Length; ++y)
					cells[y] = new TableCell[colCount];

				int startRow = cell.RowNumber;
				int startCol = cell.ColumnNumber;

				for (int y = 0; y < rowCount; ++y)
					for (int x = 0; x < colCount; ++x)
						cells[y][x] = this[startRow + y, startCol + x];

				MergedTableCell mCell = new MergedTableCell(cell.Text, cells,
					new Font(RowFont.Name, RowFont.Size, RowFont.Style),
					Alignment.MiddleCenter, RowBorderClr, rowBorderWidth);

				/************以下代码实时刷新图像***************/
				if (Frame != null)
				{
					// Drawn and shown only when a Frame exists; otherwise the next rebuild draws
					// it.
					using (Graphics g = Graphics.FromImage(Frame))
					{
						mCell.OnDraw(g, Handle);
						InvalidateFrame(mCell.Rect);
					}
				}
				/************************************************/
				return mCell;
			}
			return null;
		}
		/// <summary>合并指定的单元格</summary>
		/// <param name="startRowNumber">起点行</param>
		/// <param name="startColNumber">起点列</param>
		/// <param name="endRowNumber">终点行</param>
		/// <param name="endColNumber">终点列</param>
		/// <returns>合并后的单元格，失败返回null</returns>
		public MergedTableCell MergeCells(int startRowNumber, int startColNumber,
			int endRowNumber, int endColNumber)
		{
			// Corners may be given in any order and are swapped into place: (4,3) to (2,1) becomes
			// start (2,1) with 3 rows and 3 columns. A start outside the table gives a null cell
			// and the call returns null.
			int swap;
			if (startRowNumber > endRowNumber)
			{
				swap = startRowNumber;
				startRowNumber = endRowNumber;
				endRowNumber = swap;
			}
			if (startColNumber > endColNumber)
			{
				swap = startColNumber;
				startColNumber = endColNumber;
				endColNumber = swap;
			}
			TableCell cell = this[startRowNumber, startColNumber];
			return MergeCells(cell,
				endRowNumber - startRowNumber + 1,
				endColNumber - startColNumber + 1);
		}
		/// <summary>拆分合并的单元格</summary>
		public void SplitMergedCell(int rowNumber, int colNumber)
		{
			// Any cell inside the merged area can be given. Its rectangle is read before Split,
			// since that is the area to show again afterwards.
			TableCell cell = this[rowNumber, colNumber];
			if (cell != null && cell.MergedCell != null)
			{
				Rectangle rc = cell.MergedCell.Rect;
				if (Frame != null)
				{
					using (Graphics g = Graphics.FromImage(Frame))
					{
						cell.MergedCell.Split(g, Handle);
						InvalidateFrame(rc);
					}
				}
				else
				{
					cell.MergedCell.Split(null, IntPtr.Zero);

				}
			}
		}

		/// <summary>清除表格的列头和所有行及相应内存空间</summary>
		public void Clear()
		{
			// Unlike RemoveAllRows this also clears the header, so ColumnHead.Count is 0 and
			// SetRowText does nothing until columns are added again.
			foreach (TableRow row in Rows)
			{
				if (row != null)
					row.Dispose();
			}
			Rows.Clear();
			ColumnHead.Clear();
			Frame = null;
			++modifiedNumber;
			HScroller.Pos = 0;
			VScroller.Pos = 0;
		}

		/// <summary>获取指定位置的单元格</summary>
		public TableCell this[int row, int column]
		{
			// Both indexes are checked against rows and header columns; out of range gives null.
			get
			{
                if (row >= 0 && row < Rows.Count
                    && column >= 0 && column < ColumnHead.Count)
				    return Rows[row][column];
                else return null;
			}
			// Out-of-range assignments are ignored; nothing is redrawn or disposed.
			set
			{
				if (row >= 0 && row < Rows.Count
                    && column >= 0 && column < ColumnHead.Count)
					Rows[row][column] = value;
			}
		}
		/// <summary>获取指定位置的行</summary>
		public TableRow this[int row]
		{
			// Only the upper bound is checked, so a negative row throws from the list.
			get
			{
				if (row < Rows.Count) 
					return Rows[row];
                else return null;
			}
			// Replaces the list entry without disposing the old row, moving rows or redrawing.
			set
			{
				if (row < Rows.Count) 
					Rows[row] = value;
			}
		}
		/// <summary>获取表格数据表中行的数目</summary>
		public int RowCount { get { return Rows.Count; } }
        
		#endregion

        #region 外观控制

        /// <summary>
        /// Owned by this control; replaced and disposed only through the Frame setter or Dispose.
        /// </summary>
        private Bitmap frame = null;

        private AnimationScroller _HScroller = null;
        private AnimationScroller _VScroller = null;

        /// <summary>
        /// Initial values come from the theme; the constructors then overwrite them through
        /// BorderColor and HeadBorderClr.
        /// </summary>
        private Color borderColor = ThemesManager.Theme.TableDefaultBordersClr;

        private Color headBorderClr = ThemesManager.Theme.TableDefaultBordersClr;
        private int headBorderWidth = 1;
        /// <summary>
        /// Each instance creates its own default fonts, which the setters and Dispose release
        /// unless the theme lists them as static.
        /// </summary>
        private Font headFont = new Font("Lucida Sans Unicode", 14f, FontStyle.Bold);

        private Color rowBorderClr = ThemesManager.Theme.TableDefaultBordersClr;
        private int rowBorderWidth = 1;
        private Font rowFont = new Font("Lucida Sans Unicode", 14f, FontStyle.Bold);


        /// <summary>
        /// Header scrolls with the rows by default.
        /// </summary>
        private bool _ColumnHeadAlwaysVisible = false;

        private bool enabled = false;

        #endregion

        #region 内容

        /// <summary>
        /// Backing field for OnTableCellClicked; null while no handler is attached.
        /// </summary>
        private ucTable.OnTableCellClickedEventHandler _OnTableCellClicked = null;

        private TableColumnHead _ColumnHead = null;
        /// <summary>列头属性</summary>
        public TableColumnHead ColumnHead
        {
            get
            {
                // Created on first use, so callers never see a null header; after Dispose nulls
                // it, the next read creates a new one.
                if (_ColumnHead == null)
                    _ColumnHead = new TableColumnHead(0, 0, 36);  //36
                return _ColumnHead;
            }
            private set { _ColumnHead = value; }
        }
        /// <summary>列头高度属性</summary>
        public int ColumnHeadHeight
        {
            // Changing the height moves no rows and does not mark the table as modified.
            get { return ColumnHead.Height; }
            set { ColumnHead.Height = value; }
        }

        /// <summary>
        /// Default row height used by the overloads without a height.
        /// </summary>
        private int defaultRowHeight = 30;  //默认行高
        /// <summary>
        /// Created with the control; Dispose sets it to null.
        /// </summary>
        private List<TableRow> rows = new List<TableRow>();

		#endregion

        #region 鼠标响应
        
        /// <summary>
        /// Set on every mouse-down, null when no cell is hit, and used by the following mouse-up,
        /// including the one raised by OnTap.
        /// </summary>
        private TableCell CurrentActiveCell = null;
		
		/// <summary>鼠标压下时生效的单元格</summary>
        protected override void OnMouseDown(MouseEventArgs e)
		{
            // Only a cell with a click handler receives the down notice and is redrawn into Frame
            // and shown; nothing is drawn without a Frame.
            Point ptFrame = ClientPointToFrame(new Point(e.X, e.Y));
            CurrentActiveCell = GetCellFromFramePoint(ptFrame.X, ptFrame.Y);

            if (Frame != null && CurrentActiveCell != null && CurrentActiveCell.IsOnTableCellClickNotNull)
            {
                CurrentActiveCell.CellOnMouseDown(e);

                using (Graphics g = Graphics.FromImage(Frame))
                {
                    Rectangle rect = CurrentActiveCell.OnDraw(g, Handle);
                    InvalidateFrame(rect);
                }
            }

			base.OnMouseDown(e);
		}

		/// <summary>鼠标松开时生效的单元格</summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Acts on the cell from the last mouse-down when it has a click handler or is active.
            // The field is not cleared here, so later mouse-ups reach the same cell.
            if (Frame != null && CurrentActiveCell != null)
			{
                if (CurrentActiveCell.IsOnTableCellClickNotNull || CurrentActiveCell.Active)
				{
					CurrentActiveCell.CellOnMouseUp(e);
					using (Graphics g = Graphics.FromImage(Frame))
					{
						Rectangle rect = CurrentActiveCell.OnDraw(g, Handle);
						InvalidateFrame(rect);
					}
                }
			}
			base.OnMouseUp(e);
		}


        #endregion 鼠标响应
	}
}
