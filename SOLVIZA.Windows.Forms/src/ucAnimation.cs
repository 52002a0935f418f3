/*
 * Plays a strip of frames: a 100 ms timer advances a frame counter and repaints. OnPaint cuts the
 * current square out of Images and draws it centred, with optional one-pixel border lines in
 * ForeColor. The timer runs only while the control is visible and not in design mode, and Dispose
 * frees it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// A waiting animation: Images is a strip of square frames side by side, shown one after the
    /// other while the control is visible.
    /// </summary>
    public class ucAnimation : ucBaseControl
    {
        private readonly Timer timer = new Timer();
        private int frame = 0;

        public ucAnimation()
        {
            timer.Interval = 100;
            timer.Tick += delegate
            {
                // The counter is wrapped in OnPaint rather than here, so a new strip with a
                // different frame count needs only the setter's reset.
                frame++;
                Invalidate();
            };
        }

        private Image images;
        public Image Images
        {
            get { return images; }
            set { images = value; frame = 0; Invalidate(); }
        }

        public bool BottomBorder { get; set; }
        public bool RightBorder { get; set; }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            timer.Enabled = Visible && !IsDesignMode;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            if (images != null && images.Height > 0)
            {
                // The frame count is width divided by height, at least 1. A 480x48 strip gives 10
                // frames, and frame 23 shows index 3, at source x 144.
                int count = Math.Max(1, images.Width / images.Height);
                int index = frame % count;
                Rectangle src = new Rectangle(index * images.Height, 0, images.Height, images.Height);
                // The frame is scaled to a square of the smaller side and centred: in a 100x60
                // control it is 60x60 at (20, 0).
                int size = Math.Min(Width, Height);
                GraphicsHelper.DrawImageWithDefaultColorKey(e.Graphics, images, new Rectangle((Width - size) / 2, (Height - size) / 2, size, size), src);
            }
            using (Pen pen = new Pen(ForeColor))
            {
                if (BottomBorder)
                    e.Graphics.DrawLine(pen, 0, Height - 1, Width, Height - 1);
                if (RightBorder)
                    e.Graphics.DrawLine(pen, Width - 1, 0, Width - 1, Height);
            }
        }

        /// <summary>
        /// OnPaint clears the whole surface with BackColor itself, so no background is painted
        /// here.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
