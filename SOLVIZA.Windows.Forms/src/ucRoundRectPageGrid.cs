/*
 * A paged grid that paints each page on one rounded rectangle of RoundRectColor, laying items out
 * row by row in ColumnCount columns inset by PaddingXOfRoundRect. DrawPage renders into a bitmap
 * wider than the control by _TransitionAreaWidth on each side, where the page-arrow images sit,
 * and either copies it at once or slides it in with a blocking animation. OnLButtonDown hit-tests
 * the cells, fetches the current page through GetPageData, and has DrawActiveItem repaint the
 * touched cell in ItemActiveBackColor. The page size, margins, gaps, images and selection state
 * used here are inherited.
 */
namespace SOLVIZA.Windows.Forms
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.Threading;
    using XmasCE.OS;

    public class ucRoundRectPageGrid<TValue> : ucGenericPageGrid<TValue, TValue>
    {
        private System.ComponentModel.IContainer components = null;

        private bool _transparent = true;
        public bool Transparent
        {
            get { return _transparent; }
            set { _transparent = value; }
        }

        /// <summary>
        /// A FilletSize of 12 gives 24 px corner arcs.
        /// </summary>
        public ucRoundRectPageGrid()
        {
            InitializeComponent();
            this.Size = new Size(640, 360);
            RoundRectColor = Color.FromArgb(30, 30, 30);
            ItemActiveBackColor = Color.FromArgb(80, 80, 80);
            FilletSize = 12;
        }

        private int _FilletSize;
        public int FilletSize
        {
            get { return _FilletSize; }
            set { _FilletSize = value; }
        }

        private Color _RoundRectColor;
        public Color RoundRectColor
        {
            get { return _RoundRectColor; }
            set { _RoundRectColor = value; }
        }

        private Color _ItemActiveBackColor;
        public Color ItemActiveBackColor
        {
            get { return _ItemActiveBackColor; }
            set { _ItemActiveBackColor = value; }
        }

        /// <summary>
        /// Horizontal inset of the rounded rectangle on each side; every cell is shifted right by
        /// it and ItemWidth shrinks by twice it.
        /// </summary>
        private int _PaddingXOfRoundRect;
        public int PaddingXOfRoundRect
        {
            get { return _PaddingXOfRoundRect; }
            set { _PaddingXOfRoundRect = value; }
        }

        public override int ItemWidth
        {
            get
            {
                // For example, Width 640, no padding, margins of 10 each, gap 8 and 4 columns give
                // (640 - 20 - 24) / 4 = 149. ColumnCount must be nonzero.
                return (this.Width -PaddingXOfRoundRect*2- LeftMargin - RightMargin - HorizonGap * (this.ColumnCount - 1)) / this.ColumnCount;
            }
        }

        protected override void DrawPage(Graphics g, int pageIndex, List<TValue> dataList, Point location, bool slowly, bool direction)
        {
            // Out-of-range pages and null data draw nothing.
            if (pageIndex < 0 || pageIndex >= this.TotalPageCount || dataList == null) return;

            // Layout: the left arrow sits in the first _TransitionAreaWidth pixels and the page
            // follows them, with the right arrow after it; drawing at location.X -
            // _TransitionAreaWidth puts the page at location.X.
            Bitmap newBit = new Bitmap(this.Width + _TransitionAreaWidth * 2, this.Height);
            Graphics newG = Graphics.FromImage(newBit);
            newG.Clear(this.BackColor);
            using (Brush brush = new SolidBrush(RoundRectColor))
            {

                // Doubles the fillet radius into an arc diameter, e.g. 12 becomes 24.
                int arcWidth = FilletSize << 1;
                Native.RoundRect(newG, System.Drawing.Drawing2D.DashStyle.Solid, 1, RoundRectColor, RoundRectColor,
                                            new Rectangle(_TransitionAreaWidth + PaddingXOfRoundRect,
                                                                              0, this.Width - PaddingXOfRoundRect * 2,
                                                                              this.Height - TopMargin - BottomMargin),
                                            arcWidth, arcWidth);
            }

            // Items remaining from this page on, e.g. 25 items with 12 per page leave 1 on page 2;
            // the loop is also capped by dataList.Count and ItemsPerPage.
            int dataCountInPage = this.TotalItemCount - pageIndex * this.ItemsPerPage;
            if (dataCountInPage < 0)
                dataCountInPage = 0;

            int startPos = pageIndex * ItemsPerPage;
            for (int i = 0; i < dataCountInPage && i < dataList.Count && i < ItemsPerPage; i++)
            {
                TValue data = dataList[i];

                // Row-major cell placement: with 4 columns, i = 5 is column 1, row 1.
                int ix = _TransitionAreaWidth + PaddingXOfRoundRect + LeftMargin + i % ColumnCount * (ItemWidth + HorizonGap);
                int iy = TopMargin + i / ColumnCount * (ItemHeight + VerticalGap);
                Rectangle iRect = new Rectangle(ix, iy, ItemWidth, ItemHeight);
                // Passes the item's absolute index, not its index in the page.
                DrawItem(newG, startPos + i, data, iRect, _textFont, _textBrush);
            }

            GraphicsHelper.DrawImage(newG, _leftImage, new Rectangle(0, (this.Height - _leftImage.Height) / 2, _leftImage.Width, _leftImage.Height), Alignment.MiddleCenter);
            GraphicsHelper.DrawImage(newG, _rightImage, new Rectangle(this.Width + _TransitionAreaWidth, (this.Height - _rightImage.Height) / 2, _rightImage.Width, _rightImage.Height), Alignment.MiddleCenter);

            // A slide moves the bitmap 30 px every 5 ms and blocks the calling thread until it
            // ends; from a 640 px width that takes 22 steps.
            if (slowly)
            {
                if (direction)
                {
                    // During this slide the left margin shows the right-arrow image.
                    GraphicsHelper.DrawImage(newG, _rightImage, new Rectangle(0, (this.Height - _leftImage.Height) / 2, _leftImage.Width, _leftImage.Height), Alignment.MiddleCenter);

                    location = new Point(this.Width, 0);
                    while (location.X > 0)
                    {
                        g.Clear(this.BackColor);
                        g.DrawImage(newBit, location.X - _TransitionAreaWidth, location.Y);
                        location.X -= 30;
                        Thread.Sleep(5);
                    }
                }
                else
                {
                    GraphicsHelper.DrawImage(newG, _leftImage, new Rectangle(this.Width + _TransitionAreaWidth, (this.Height - _rightImage.Height) / 2, _rightImage.Width, _rightImage.Height), Alignment.MiddleCenter);

                    location = new Point(-this.Width, 0);
                    while (location.X < 0)
                    {

                        g.Clear(this.BackColor);
                        g.DrawImage(newBit, location.X - _TransitionAreaWidth, location.Y);
                        location.X += 30;
                        Thread.Sleep(5);
                    }
                }

                // Puts the usual arrows back and draws once more at a fixed offset, so the page
                // ends exactly at x 0 wherever the loop stopped.
                GraphicsHelper.DrawImage(newG, _leftImage, new Rectangle(0, (this.Height - _leftImage.Height) / 2, _leftImage.Width, _leftImage.Height), Alignment.MiddleCenter);
                GraphicsHelper.DrawImage(newG, _rightImage, new Rectangle(this.Width + _TransitionAreaWidth, (this.Height - _rightImage.Height) / 2, _rightImage.Width, _rightImage.Height), Alignment.MiddleCenter);
                g.DrawImage(newBit, -_TransitionAreaWidth, location.Y);
            }
            else
                g.DrawImage(newBit, location.X - _TransitionAreaWidth, location.Y);

            newG.Dispose();
            newBit.Dispose();
            newG = null;
            newBit = null;
        }

        /// <summary>
        /// Repaints one cell in its own bitmap: the corners are first filled with RoundRectColor so
        /// they blend into the page background, then the cell's rounded rectangle goes in the
        /// active or normal color, then the item content. Its x has no _TransitionAreaWidth term
        /// because the page bitmap was drawn shifted left by that amount.
        /// </summary>
        protected override void DrawActiveItem(int itemIndexInPage, TValue bindObj, bool active)
        {
            Graphics g = this.CreateGraphics();

            // 缓冲
            Bitmap itemBit = new Bitmap(ItemWidth, ItemHeight);
            Graphics itemG = Graphics.FromImage(itemBit);
            itemG.Clear(RoundRectColor);
            Color color = active ? ItemActiveBackColor : RoundRectColor;

            int arcWidth = FilletSize << 1;
            Native.RoundRect(itemG, System.Drawing.Drawing2D.DashStyle.Solid, 1, color, color,
                                           new Rectangle(0, 0, ItemWidth, ItemHeight),
                                           arcWidth, arcWidth);


            int ix = PaddingXOfRoundRect + LeftMargin + itemIndexInPage % ColumnCount * (ItemWidth + HorizonGap);
            int iy = TopMargin + itemIndexInPage / ColumnCount * (ItemHeight + VerticalGap);

            Rectangle iRect = new Rectangle(0, 0, ItemWidth, ItemHeight);
            // Absolute item index, as DrawPage passes it.
            DrawItem(itemG, CurrentPageIndex * ItemsPerPage + itemIndexInPage, bindObj, iRect, _textFont, _textBrush);

            g.DrawImage(itemBit, ix, iy);
            itemBit.Dispose();
            itemG.Dispose();
            g.Dispose();

            itemBit = null;
            itemG = null;
            g = null;
        }

        /// <summary>
        /// Every cell slot is tested, including empty ones, and the first one containing the point
        /// wins. A hit always consumes the message, but the item is highlighted only when
        /// GetPageData is set and the page list holds an item at that index.
        /// </summary>
        protected override bool OnLButtonDown(Point pt)
        {
            int index = -1;
            for (int i = 0; i < ItemsPerPage; i++)
            {
                int ix = LeftMargin + PaddingXOfRoundRect + i % ColumnCount * (ItemWidth + HorizonGap);
                int iy = TopMargin + i / ColumnCount * (ItemHeight + VerticalGap);
                Rectangle iRect = new Rectangle(ix, iy, ItemWidth, ItemHeight);
                if (iRect.Contains(pt))
                {
                    index = i;
                    break;
                }
            }

            if (index >= 0 && index < ItemsPerPage)
            {
                if (GetPageData != null)
                {
                    _selectedIndexInPage = index;
                    List<TValue> list = GetPageData(CurrentPageIndex);
                    if (list != null && _selectedIndexInPage >= 0 && _selectedIndexInPage < list.Count)
                    {
                        Utils.TouchingSound();
                        _IsListItemDown = true;
                        _selectedItemBindObj = list[_selectedIndexInPage];
                        // 选中当前条目
                        DrawActiveItem(_selectedIndexInPage, _selectedItemBindObj, true);
                    }
                }
                return true;
            }
            else
            return false;
        }

        /// <summary>
        /// Releases the designer component container before base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
