using System;
using System.Drawing;

namespace SOLVIZA.Windows.Forms.ListView
{
    /// <summary>
    /// ListView的列，用于绘制ListView的抬头
    /// </summary>
    public class ListViewColumn
    {
        /// <summary>
        /// 文字对齐方式（默认向左）
        /// </summary>
        public Alignment Alignment { get; set; }

        /// <summary>
        /// 列的下标
        /// </summary>
        public Int32 ColIndex { get; private set; }

        /// <summary>
        /// 列的矩形区域
        /// </summary>
        public Rectangle Rect { get; private set; }

        /// <summary>
        /// 列的X座标
        /// </summary>
        public Int32 X
        {
            // X, Y, Width and Height all read from Rect. Rect is set only in the constructor, so
            // moving or resizing a column means creating a new instance.
            get
            {
                return this.Rect.X;
            }
        }

        /// <summary>
        /// 列的Y座标
        /// </summary>
        public Int32 Y 
        {
            get
            {
                return this.Rect.Y;
            }
        }

        /// <summary>
        /// 列的宽度
        /// </summary>
        public Int32 Width 
        {
            get
            {
                return this.Rect.Width;
            }
        }

        /// <summary>
        /// 列的高度
        /// </summary>
        public Int32 Height
        {
            get
            {
                return this.Rect.Height;
            }
        }

        /// <summary>
        /// 文字
        /// </summary>
        public String Text { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="colIdx">列下标</param>
        /// <param name="text">文字</param>
        /// <param name="rect">区域</param>
        /// <param name="align">文字对齐方式</param>
        public ListViewColumn(Int32 colIdx, String text, Rectangle rect, Alignment align)
        {
            // Text and Alignment stay writable after construction; the column index and rectangle
            // do not.
            this.ColIndex = colIdx;
            this.Text = text;
            this.Rect = rect;
            this.Alignment = align;
        }
    }
}
