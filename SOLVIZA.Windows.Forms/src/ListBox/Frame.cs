/*
 * Renders a contiguous run of list items once into an off-screen bitmap and keeps their LBItem
 * objects for lookup and later redraw. The constructor draws every item through the list's draw
 * handler. DrawActivedItem paints one item straight to the screen and, on release, refreshes its
 * stripe in the bitmap. Dispose frees the items and the bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace SOLVIZA.Windows.Forms.ListBox
{
    /// <summary>
    /// A run of list box items drawn once into Buffer, from the item at OffsetTotalItemIndex on;
    /// it covers StartTotalPos..EndTotalPos of the list's total height.
    /// </summary>
    internal class Frame : IDisposable
    {
        public int OffsetTotalItemIndex { get; private set; }
        public int StartTotalPos { get; private set; }
        public int EndTotalPos { get; private set; }
        public Bitmap Buffer { get; private set; }
        private readonly List<LBItem> items = new List<LBItem>();
        private readonly ucListBox listBox;
        private readonly ucListBox.DrawItemHandler drawItem;

        public Frame(ucListBox listBox, int offsetTotalItemIndex, List<object> list, ucListBox.DrawItemHandler drawItem)
        {
            this.listBox = listBox;
            this.drawItem = drawItem;
            OffsetTotalItemIndex = offsetTotalItemIndex;
            // Positions are in pixels down the whole list. With ItemHeight 40 and offset 5,
            // StartTotalPos is 200, and a frame of 10 items ends at 600.
            StartTotalPos = offsetTotalItemIndex * listBox.ItemHeight;
            EndTotalPos = StartTotalPos + list.Count * listBox.ItemHeight;
            // Math.Max(1, …) keeps the bitmap at least 1x1, since Bitmap rejects a zero size, for
            // example when the list is empty.
            Buffer = new Bitmap(Math.Max(1, listBox.FrameSize.Width), Math.Max(1, list.Count * listBox.ItemHeight));
            using (Graphics g = Graphics.FromImage(Buffer))
            {
                g.Clear(listBox.BackColor);
                for (int i = 0; i < list.Count; i++)
                {
                    // Each item's rectangle is in buffer coordinates: the i-th item starts
                    // i*ItemHeight from the frame's top, not from the list's top.
                    LBItem item = new LBItem(this, offsetTotalItemIndex + i, new Rectangle(0, i * listBox.ItemHeight, Buffer.Width, listBox.ItemHeight),
                        list[i], listBox._TextFont, listBox._SecondTextFont, listBox._TextBrush);
                    items.Add(item);
                    if (drawItem != null)
                        drawItem(g, item);
                }
            }
        }

        /// <summary>The item of the list's total index, when it is in this frame.</summary>
        public LBItem GetItem(int totalIndex)
        {
            // Indexes outside the frame give null; with offset 5 and 10 items, totals 5..14 are
            // found.
            int index = totalIndex - OffsetTotalItemIndex;
            return index >= 0 && index < items.Count ? items[index] : null;
        }

        /// <summary>Draws the item on screen at y, highlighted while pressed, and again into Buffer.</summary>
        public void DrawActivedItem(Graphics g, LBItem item, int y, bool active)
        {
            Rectangle rect = new Rectangle(0, y, item.Rect.Width, item.Rect.Height);
            using (Brush brush = new SolidBrush(active ? SOLVIZA.Resources.ThemesManager.Theme.PageGridItemActiveBackClr : listBox.BackColor))
                g.FillRectangle(brush, rect);
            // The screen copy is drawn through a temporary LBItem placed at y, so the stored item
            // keeps its buffer rectangle.
            if (drawItem != null)
                using (LBItem shown = new LBItem(item, rect))
                    drawItem(g, shown);
            // Only a release (active false) of an item marked Invalidate repaints its stripe in
            // Buffer, and the mark is then cleared so the stripe is redrawn only once.
            if (!active && Buffer != null && item.Invalidate)
                using (Graphics bg = Graphics.FromImage(Buffer))
                using (Brush brush = new SolidBrush(listBox.BackColor))
                {
                    bg.FillRectangle(brush, item.Rect);
                    if (drawItem != null)
                        drawItem(bg, item);
                    item.Invalidate = false;
                }
        }

        /// <summary>
        /// Buffer is set to null, so a later DrawActivedItem skips the buffer redraw. A second
        /// Dispose finds an empty item list and a null Buffer.
        /// </summary>
        public void Dispose()
        {
            foreach (LBItem item in items)
                item.Dispose();
            items.Clear();
            if (Buffer != null)
                Buffer.Dispose();
            Buffer = null;
        }
    }
}
