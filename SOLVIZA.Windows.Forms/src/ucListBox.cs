/*
 * A virtualized, scrollable list control that pulls item data in chunks through GetData and paints
 * items through DrawItem into buffered frames, each holding ItemCountInFrame rows of ItemHeight
 * pixels. An AnimationScroller owns the scroll position and range, and TotalItemCount sets that
 * range. Both the scroller's Scrolling callback and OnPaint compose frames plus scroll bar into an
 * off-screen bitmap and then copy it to the screen in one step. WndProc routes mouse buttons and
 * touch gestures: button-down finds and highlights the item under the point, button-up restores
 * it, and tap gestures become a down, click, up sequence. Update clears the frames and reloads
 * from the current scroll position, and the next paint rebuilds them.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms.ListBox;

using XmasCE.OS;

namespace SOLVIZA.Windows.Forms
{
    public class ucListBox : ucUserControl
    {
        public delegate void DrawItemHandler(Graphics g, LBItem lbItem);
        public delegate List<object> GetDataHandler(int index, int count);
        public delegate void OnItemClickedHanlder(LBItem lbItem);
        public delegate Image GetTailImageHandler(LBItem lbItem);

        /// <summary>
        /// Caller-supplied hooks: GetData returns count data objects starting at index, DrawItem
        /// paints one item, and OnItemClicked is raised on taps; while OnItemClicked is null,
        /// button-down never selects an item.
        /// </summary>
        public DrawItemHandler DrawItem = null;
        public GetDataHandler GetData = null;
        public OnItemClickedHanlder OnItemClicked = null;
        private GetTailImageHandler _GetTailImage = null;

        static public readonly StringFormat MiddleLeftFormat = new StringFormat();
        static public readonly StringFormat MiddleRightFormat = new StringFormat();
        static public readonly StringFormat MiddleCenterFormat = new StringFormat();

        private BufferedFrames _Frames = null;
        private int _TotalItemCount = 0;
        /// <summary>
        /// The constructors always overwrite this default with their itemcountInFrame argument (21
        /// by default).
        /// </summary>
        private int _ItemCountInFrame = 30;
        /// <summary>
        /// Recomputed as Height / ItemHeight with integer division in the ItemHeight setter and
        /// OnResize, e.g. a 400 px tall control with 65 px items gives 6.
        /// </summary>
        private int _ItemsPerPage = 12;
        private int _ItemHeight = 65;
        private AnimationScroller _Scroller = null;
        private ListItemStyle _ItemStyle = ListItemStyle.Next;
        private bool _FirstBorder = false;
        private bool itemBorder = true;

        /// <summary>
        /// These fonts and the brush belong to the control and are disposed in Dispose.
        /// </summary>
        internal Font _TextFont = new Font("Lucida Sans Unicode", 16, FontStyle.Bold);
        internal Font _SecondTextFont = new Font("Lucida Sans Unicode", 13, FontStyle.Bold);
        internal Brush _TextBrush = new SolidBrush(ThemesManager.Theme.InfoTextClr);
        internal Color BorderColor = ThemesManager.Theme.LightLineClr;
        internal int BorderWidth = 1;
        internal int PaddingLeft = 4;
        internal int PaddingRight = 2;
        /// <summary>
        /// Extra pixels added below the last item in the scroll range set by TotalItemCount.
        /// </summary>
        internal int PaddingBottom = 2;

        #region Properties
        public GetTailImageHandler GetTailImage
        {
            get { return _GetTailImage; }
            set
            {
                // A null value is replaced by a default handler that returns DetailArrow when
                // ItemStyle is Next at call time and null otherwise, so the stored handler is
                // never null after any assignment.
                if (value == null)
                    value = new GetTailImageHandler(lbItem =>
                    {
                        if (ItemStyle == ListItemStyle.Next)
                            return ImagesManager.General.DetailArrow;
                        else
                            return null;
                    });
                _GetTailImage = value;
            }
        }

        /// <summary>
        /// Keeps the designer from trying to serialize the delegate.
        /// </summary>
        private bool ShouldSerializeGetTailImage()
        {
            return false;
        }

        private BufferedFrames Frames
        {
            get { return _Frames; }
            set { _Frames = value; }
        }

        /// <summary>
        /// 获取或设置条目的总数
        /// </summary>
        public int TotalItemCount
        {
            get { return _TotalItemCount; }
            set
            {
                // Negative or unchanged counts are ignored. The range ends at count * ItemHeight +
                // PaddingBottom, e.g. 100 items of 65 px give 6502, and the first argument is the
                // height of ItemsPerPage rows.
                if (_TotalItemCount != value && value >= 0)
                {
                    _TotalItemCount = value;
                    Scroller.SetScrollInfo(this.ItemsPerPage * ItemHeight, 0, _TotalItemCount * ItemHeight + PaddingBottom);
                }
            }
        }

        internal int FramesEndPos
        {
            get
            {
                // Removes the PaddingBottom that TotalItemCount adds to the range, leaving the end
                // of the item content.
                return Scroller.ScrollInfo.nMax - PaddingBottom;
            }
        }

        /// <summary>
        /// 获取每帧的宽度和高度
        /// </summary>
        public Size FrameSize
        {
            get
            {
                // For example, 21 items per frame at 65 px gives frames 1365 px tall.
                return new Size(this.Width, ItemCountInFrame * ItemHeight);
            }
        }

        /// <summary>
        /// 获取或设置每帧中中包含的条目数
        /// </summary>
        public int ItemCountInFrame
        {
            get { return _ItemCountInFrame; }
            private set { _ItemCountInFrame = value; }
        }
        /// <summary>
        /// 获取显示区域内，能同时显示的条目数
        /// </summary>
        internal int ItemsPerPage
        {
            get { return _ItemsPerPage; }
            private set { _ItemsPerPage = value; }
        }

        /// <summary>
        /// 获取或设置条目的高度
        /// </summary>
        public int ItemHeight
        {
            get { return _ItemHeight; }
            set
            {
                _ItemHeight = value;
                // ItemHeight must be nonzero, because it is used as the divisor here.
                this.ItemsPerPage = this.Height / _ItemHeight;
            }
        }

        public int ItemWidth
        {
            get
            {
                return this.Width - PaddingLeft - PaddingRight;
            }
        }

        internal AnimationScroller Scroller
        {
            get { return _Scroller; }
            set { _Scroller = value; }
        }

        public int ScrollerPos
        {
            get { return Scroller.Pos; }
            set { Scroller.Pos = value; }
        }

        public virtual ListItemStyle ItemStyle
        {
            get { return _ItemStyle; }
            set
            {
                if (value != _ItemStyle)
                {
                    // Only stored; nothing is redrawn, and the default tail-image handler reads
                    // the new value the next time it runs.
                    _ItemStyle = value;
                }
            }
        }

        public bool FirstBorder
        {
            get { return _FirstBorder; }
            set { _FirstBorder = value; }
        }

        public bool ItemBorder
        {
            get { return itemBorder; }
            set { itemBorder = value; }
        }

        #endregion

        static ucListBox()
        {
            MiddleLeftFormat.Alignment = StringAlignment.Near;
            MiddleLeftFormat.LineAlignment = StringAlignment.Center;
            MiddleRightFormat.Alignment = StringAlignment.Far;
            MiddleRightFormat.LineAlignment = StringAlignment.Center;

            MiddleCenterFormat.Alignment = StringAlignment.Center;
            MiddleCenterFormat.LineAlignment = StringAlignment.Center;
        }

        public ucListBox(bool isAsyncLoading, int itemcountInFrame, int bufferedFramesCount)
        {
            this.BackColor = ThemesManager.Theme.ListBackClr;
            // Reading base.Handle forces the window handle to exist so the scroller can bind to
            // it; Scrolling is the scroller's draw callback.
            Scroller = new AnimationScroller(true, base.Handle, 0, 0, 0, Scrolling);
            Scroller.ScrollBarAlwaysDisplayed = true;
            ItemCountInFrame = itemcountInFrame;

            // Assigning null installs the default tail-image handler described in the GetTailImage
            // setter.
            GetTailImage = null;
            Frames = isAsyncLoading ? new AsyncBufferedFrames(this, OnGetData, OnDrawItem, bufferedFramesCount)
                : new BufferedFrames(this, OnGetData, OnDrawItem, bufferedFramesCount);
        }

        /// <summary>
        /// Defaults to 21 items per frame and 5 buffered frames.
        /// </summary>
        public ucListBox(bool isAsyncLoading)
            : this(isAsyncLoading, 21, 5)
        {
        }

        public ucListBox()
            : this(false)
        {
        }

        /// <summary>
        /// Any exception during cleanup is swallowed, and base.Dispose always runs in finally.
        /// Parent is cleared before the scroller stops, so a late Scrolling callback returns false
        /// without drawing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (_TextFont != null)
                    {
                        _TextFont.Dispose();
                        _TextFont = null;
                    }

                    if (_SecondTextFont != null)
                    {
                        _SecondTextFont.Dispose();
                        _SecondTextFont = null;
                    }

                    if (_TextBrush != null)
                    {
                        _TextBrush.Dispose();
                        _TextBrush = null;
                    }

                    if (Frames != null)
                    {
                        Frames.Dispose();
                        Frames = null;
                    }

                    Parent = null;
                    Scroller.Stop();
                }
            }
            catch
            {
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Resetting _IsLoaded makes the next OnPaint rebuild through Frames.Scroll instead of
        /// Frames.OnDraw; Refresh then paints synchronously.
        /// </summary>
        public void Update()
        {
            Clear();
            _IsLoaded = false;
            Frames.Update(Scroller.Pos);
            this.Refresh();
        }

        public void Clear()
        {
            Frames.Clear();
        }

        /// <summary>
        /// Null items are ignored. With bRedraw the item is repainted unhighlighted at once at
        /// TotalRowIndex * ItemHeight - Scroller.Pos, e.g. row 10 at scroll position 500 lands at y
        /// 150.
        /// </summary>
        public void InvalidateLBItem(LBItem item, bool bRedraw)
        {
            if (item != null)
            {
                item.Invalidate = true;
                if (bRedraw)
                {
                    Graphics g = this.CreateGraphics();
                    item.Frame.DrawActivedItem(g, item, item.TotalRowIndex * ItemHeight - this.Scroller.Pos, false);
                    g.Dispose();
                }
            }
        }

        #region 消息处理
        /// <summary>
        /// A handled message returns zero and is not passed on; everything else goes to the base
        /// procedure. A double-click is treated as another button-down.
        /// </summary>
        protected override nint WndProc(nint hWnd, WM msg, nint wParam, nint lParam)
        {
            bool analysised = false;

            switch (msg)
            {
                case WM.LBUTTONDOWN:
                case WM.LBUTTONDBLCLK:

                    analysised = this.OnLButtonDown(Native.LParamToPoint((int)lParam));
                    break;

                case WM.LBUTTONUP:

                    analysised = this.OnLButtonUp(Native.LParamToPoint((int)lParam));
                    break;

                case WM.GESTURE:
                    analysised = this.OnGesture(lParam);
                    break;
            }

            return analysised ? IntPtr.Zero : base.WndProc(hWnd, msg, wParam, lParam);
        }
        #endregion

        protected bool IsActived
        {
            get { return _IsActived; }
        }
        bool _IsActived = false;
        LBItem _SelectedItem = null;
        #region 通用事件处理

        /// <summary>
        /// Converts the client y into a content position by adding the scroll offset, and GetFrame
        /// returns the frame there plus the offset inside it. OnItemClicked is only checked here,
        /// never called; the tap gesture path calls it. Returning true consumes the message.
        /// </summary>
        private bool OnLButtonDown(Point pt)
        {
            int inFramePos;

            Frame frame = Frames.GetFrame(Scroller.Pos + pt.Y, out inFramePos);
            if (frame != null && OnItemClicked != null)
            {
                _SelectedItem = frame.GetItem(inFramePos);
                if (_SelectedItem != null)
                {
                    Utils.TouchingSound();
                    _IsActived = true;
                    // 选中当前条目
                    Graphics g = CreateGraphics();
                    frame.DrawActivedItem(g, _SelectedItem, inFramePos * ItemHeight - this.Scroller.Pos, true);
                    g.Dispose();

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The point is not used, which lets the gesture path pass Point.Empty. When an item was
        /// activated, it is redrawn unhighlighted at its row position and the message is consumed;
        /// otherwise the selection is still cleared and the message passes on.
        /// </summary>
        private bool OnLButtonUp(Point pt)
        {
            if (_IsActived)
            {
                _IsActived = false;
                Graphics g = CreateGraphics();

                if (_SelectedItem != null && _SelectedItem.Frame != null)
                {
                    _SelectedItem.Frame.DrawActivedItem(g, _SelectedItem, _SelectedItem.TotalRowIndex * ItemHeight - this.Scroller.Pos, false);
                }
                g.Dispose();

                _SelectedItem = null;

                return true;
            }

            _SelectedItem = null;
            return false;
        }

        /// <summary>
        /// Stays false until the first paint after construction or Update.
        /// </summary>
        bool _IsLoaded = false;

        #endregion
        #region 触摸屏专用消息处理
        /// <summary>
        /// Anchor point for pan deltas, moved forward only when the scroller accepts a step.
        /// </summary>
        POINTS _PanStartPt;

        private bool OnGesture(nint lParam)
        {
            Boolean bResult = true;
            GESTUREINFO info = new GESTUREINFO();
            // GetGestureInfo needs cbSize filled in before the call.
            info.cbSize = Marshal.SizeOf(info);
            Native.GetGestureInfo(lParam, ref info);

            switch (info.dwID)
            {
                case GID.PAN:
                    if ((info.dwFlags & GF.BEGIN) != 0)
                    {
                        _PanStartPt = info.ptsLocation;
                    }
                    else if (info.dwFlags == 0)
                    {
                        // Finger moving up gives a positive delta, e.g. anchor y 300 and current y
                        // 280 give 20.
                        int delta = _PanStartPt.Y - info.ptsLocation.Y;

                        // The anchor is kept when Scroll returns false, so the movement it did not
                        // apply adds up into the next delta.
                        if (Scroller.Scroll(delta))
                        {
                            _PanStartPt = info.ptsLocation;
                        }
                    }
                    else if ((info.dwFlags & GF.END) != 0 && (info.dwFlags & GF.INERTIA) == 0)
                    {
                        // A pan that ends without inertia applies any remaining movement since the
                        // last anchor.
                        Scroller.Scroll(_PanStartPt.Y - info.ptsLocation.Y);
                    }
                    break;

                case GID.ZOOM:

                    break;

                case GID.GDI_SCROLL:

                    GID_SCROLL_DIR dir = Native.GetGIDScrollDirection(info.ullArguments);
                    int distance = Native.GetGIDScrollVelocity(info.ullArguments);

                    // A flick starts an animated scroll up or down, using the gesture velocity as
                    // distance; other directions are ignored.
                    if (dir == GID_SCROLL_DIR.DOWN || dir == GID_SCROLL_DIR.UP)
                        Scroller.Start(dir == GID_SCROLL_DIR.DOWN ? SBCommand.SB_LINEDOWN : SBCommand.SB_LINEUP, distance);

                    break;

                case GID.LONGPRESS:
                case GID.TAP:
                case GID.DOUBLETAP:

                    // A tap with no preceding button-down gets one synthesized at the touch point,
                    // converted from screen to client coordinates, so the item is found and
                    // highlighted.
                    if (_SelectedItem == null)
                    {
                        Point clientPoint = PointToClient(new Point((int)info.ptsLocation.X, (int)info.ptsLocation.Y));
                        OnLButtonDown(clientPoint);
                    }

                    if (_SelectedItem != null && OnItemClicked != null)
                    {
                        OnItemClicked(_SelectedItem);
                        // Clears the highlight and selection after the click handler runs.
                        OnLButtonUp(Point.Empty);
                    }
                    break;

                case GID.PRESSANDTAP:
                    break;

                default:
                    // Gestures not listed return false so WndProc passes them to the base
                    // procedure.
                    bResult = false;
                    break;
            }

            return bResult;
        }

        #endregion Uitl

        /// <summary>
        /// Scroller callback with the target position. The frames are drawn from the current
        /// scroller.Pos to newPos into an off-screen bitmap, the scroll bar is drawn at newPos, and
        /// a single copy to the screen avoids flicker; the Frames.Scroll result goes back to the
        /// scroller.
        /// </summary>
        private bool Scrolling(AnimationScroller scroller, int newPos)
        {
            if (this.Parent == null) return false;

            Graphics g = this.CreateGraphics();

            Bitmap bit = new Bitmap(this.Width, this.Height);
            Graphics newG = Graphics.FromImage(bit);
            newG.Clear(this.BackColor);
            bool result = Frames.Scroll(newG, scroller.Pos, newPos);

            scroller.ShowScrollBar(newG, true, newPos);
            g.DrawImage(bit, 0, 0);

            newG.Dispose();
            bit.Dispose();
            g.Dispose();

            return result;
        }

        protected override void OnResize(EventArgs e)
        {
            this.ItemsPerPage = this.Height / this.ItemHeight;
        }

        /// <summary>
        /// The first paint after loading builds the frames with Frames.Scroll using the same start
        /// and end position; later paints redraw the buffered content with Frames.OnDraw. Both go
        /// through a bitmap copied in one step.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Bitmap bit = new Bitmap(this.Width, this.Height);
            Graphics newG = Graphics.FromImage(bit);
            newG.Clear(this.BackColor);
            if (!_IsLoaded)
            {
                _IsLoaded = true;
                Frames.Scroll(newG, Scroller.Pos, Scroller.Pos);
            }
            else
                Frames.OnDraw(newG, 0, Scroller.Pos, Scroller.Pos);

            // 绘制滚动条
            if (Scroller.Scrollable)
                Scroller.ShowScrollBar(newG, true, Scroller.Pos);

            e.Graphics.DrawImage(bit, 0, 0);
            newG.Dispose();
            bit.Dispose();
        }

        /// <summary>
        /// Left empty to skip the erase pass; OnPaint clears its bitmap to BackColor.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Without a GetData handler an empty list is returned, so there is no item data to draw.
        /// </summary>
        protected virtual List<object> OnGetData(int index, int count)
        {
            if (this.GetData != null)
                return this.GetData(index, count);

            return new List<object>();
        }

        /// <summary>
        /// The caller's DrawItem runs first and the tail image is drawn on top, right-aligned 2 px
        /// inside the item and centered vertically. For a 476x65 rect at y 65 and a 20x20 image, x
        /// = 476 - 2 - 20 = 454 and y = 65 + 45 / 2 = 87.
        /// </summary>
        protected virtual void OnDrawItem(Graphics g, LBItem lbItem)
        {
            if (DrawItem != null) DrawItem(g, lbItem);

            Image img = lbItem != null ? lbItem.TailImage : null;
            if (img != null)
                GraphicsHelper.DrawImageWithDefaultColorKey(g, img , new Rectangle(lbItem.Rect.Left + lbItem.Rect.Width - 2 - img.Width,
                    lbItem.Rect.Top + (lbItem.Rect.Height - img.Height) / 2, img.Width, img.Height), Alignment.MiddleCenter);
        }
    }
}
