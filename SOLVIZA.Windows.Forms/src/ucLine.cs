/*
 * Draws a line-style control by filling its whole client area with ForeColor, or by drawing Image
 * over the client rectangle through GraphicsHelper when an image is set. Setting Image repaints at
 * once, clicks do nothing, and background erasing is suppressed because OnPaint covers the surface
 * itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SOLVIZA.Windows.Forms
{
    public class ucLine : ucBaseControl
    {
        private Image image = null;
        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// The Windows Forms designer calls this by naming convention and persists Image only when
        /// one is set.
        /// </summary>
        private bool ShouldSerializeImage()
        {
            return Image != null;
        }

        public ucLine()
            : base()
        {
        }

        protected override void OnClick(EventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (Image != null)
            {
                GraphicsHelper.DrawImageWithDefaultColorKey(e.Graphics, Image, this.ClientRectangle);
            }
            else
            {
                e.Graphics.Clear(this.ForeColor);
            }
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
    }
}
