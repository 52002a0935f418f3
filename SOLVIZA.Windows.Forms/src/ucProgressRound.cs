/*
 * Draws a circular progress ring. ProgressValue, kept within 0 to 100, is turned into start and
 * end angles. Each paint builds three CircleDescribe arcs: the outer and inner guide circles, and
 * the coloured progress arc between them. AGGManager renders these straight into a bitmap's pixel
 * buffer before the bitmap is drawn on screen. Subscribers to ProgressRoundValueChanged receive
 * the new value before the repaint.
 */
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Core;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using XmasCE.OS;
using System;

namespace SOLVIZA.Windows.Forms
{
    public class ucProgressRound : ucBaseControl
    {
        /// <summary>
        /// Backing delegate for ProgressRoundValueChanged; the event's add and remove accessors
        /// just combine handlers into it.
        /// </summary>
        private ProgressRoundValueChangedHandler IntProgressChanged;

        public event ProgressRoundValueChangedHandler ProgressRoundValueChanged
        {
            add
            {
                IntProgressChanged += value;
            }
            remove
            {
                IntProgressChanged -= value;
            }
        }

        private float start_Angel = 0;
        private float end_Angel = 0;

        private int padding = 5;

        private CircleDescribe outside = null;
        private CircleDescribe inside = null;
        private CircleDescribe active = null;

        private int backLineWidth = 1;
        private Color backLineColor = Color.White;
        private int lineWidth = 10;
        private Color lineColor = Color.Green;
        private int progressValue = 0;

        private System.ComponentModel.IContainer components = null;

        public ucProgressRound()
        {
            BackColor = SOLVIZA.Resources.ThemesManager.Theme.DiaglogBackClr;
        }

        /// <summary>
        /// Gap in pixels between the control's edge and the outer circle. It hides the inherited
        /// Padding with a plain int and, unlike the line properties, does not repaint.
        /// </summary>
        public int Padding
        {
            get { return padding; }
            set { padding = value; }
        }

        new public Size Size
        {
            get { return base.Size; }
            set { base.Size = new Size(value.Width, value.Height); }
        }

        public int BackLineWidth
        {
            get { return backLineWidth; }
            set { backLineWidth = value; Refresh(); }
        }

        public Color BackLineColor
        {
            get { return backLineColor; }
            set { backLineColor = value; Refresh(); }
        }

        public int LineWidth
        {
            get { return lineWidth; }
            set { lineWidth = value; Refresh(); }
        }

        public Color LineColor
        {
            get { return lineColor; }
            set { lineColor = value; Refresh(); }
        }

        public int ProgressValue
        {
            get { return progressValue; }
            set
            {
                if (progressValue != value)
                {
                    // Values outside 0 to 100 are ignored without error, and setting the current
                    // value again does nothing. Below 100 the arc always starts at 270. The angles
                    // use integer arithmetic before becoming float: 10 gives 10*360/100+270 = 306,
                    // 50 gives 180-90 = 90, and 26 gives 93-90 = 3. A value of 100 draws the full
                    // 0 to 360 circle.
                    if (value >= 0 && value <= 100)
                    {
                        start_Angel = 270;
                        progressValue = value;

                        if (value == 100)
                        { start_Angel = 0; end_Angel = 360; }
                        else if (value > 25)
                        { end_Angel = (value) * 360 / 100 - 90; }
                        else
                        { end_Angel = (value) * 360 / 100 + 270; }

                        if (IntProgressChanged != null)
                            IntProgressChanged(value);
                        Refresh();
                    }
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The radii come from Width only. With Width 100, padding 5 and LineWidth 10, the
            // outer circle has radius 45 and the inner 35. The progress arc runs on radius 40 with
            // a 10-pixel pen, filling the band between them.
            outside = new CircleDescribe(new Point(Width / 2, Height / 2), (Width / 2 - padding), backLineWidth, backLineColor, 0, 360);
            inside = new CircleDescribe(new Point(Width / 2, Height / 2), (Width / 2 - LineWidth - padding), backLineWidth, backLineColor, 0, 360);
            active = new CircleDescribe(new Point(Width / 2, Height / 2), (Width / 2 - (LineWidth / 2) - padding), lineWidth, lineColor, start_Angel, end_Angel);

            Bitmap attachImage = new Bitmap(Width, Height);
            Graphics atatchGraphics = Graphics.FromImage(attachImage);
            // The Graphics is needed only for this clear and is released before the pixels are
            // locked.
            atatchGraphics.Clear(BackColor);
            atatchGraphics.Dispose();
            // The pixels are handed out as 32-bit ARGB (GDI+ on Mono locks no 16-bit formats). GDI+
            // writes them back into the bitmap at UnlockBits, which has to come before DrawImage.
            System.Drawing.Imaging.BitmapData bmpData = attachImage.LockBits(new Rectangle(0, 0, attachImage.Width, attachImage.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            IntPtr ar = bmpData.Scan0;
            // All three arcs are drawn into the same locked 32-bit buffer in the order outer,
            // inner, active, so a later arc lands on top of an earlier one where they overlap.
            AGGManager.DrawArcLine(ar, Width, Height, outside);
            AGGManager.DrawArcLine(ar, Width, Height, inside);
            AGGManager.DrawArcLine(ar, Width, Height, active);
            attachImage.UnlockBits(bmpData);

            e.Graphics.DrawImage(attachImage, 0, 0);
            attachImage.Dispose();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        { }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            { components.Dispose(); }
            base.Dispose(disposing);
        }

        #region Initialize this control.
        private void InitializeComponent()
        { components = new System.ComponentModel.Container(); }
        #endregion
    }
}
