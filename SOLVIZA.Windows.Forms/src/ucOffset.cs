/*
 * A themed control that paints a title in its upper half and a signed offset value in its lower
 * half, separated by a horizontal line. All drawing goes to an off-screen bitmap that is copied to
 * the screen in one call, and background painting is left empty. The value text changes only
 * through SetOffsetValue, which formats it and invalidates the control.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using XmasCE.OS;

using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;

using XmasCE.Conversion;

namespace SOLVIZA.Windows.Forms {
    public class ucOffset : ucBaseControl {
        #region Properties

        /// <summary>
        /// Shown until SetOffsetValue is first called; the property has no setter.
        /// </summary>
        private string offset = "--.----";

        public string Offset {
            get { return offset; }
        }

        private string title = "OFFSET";

        public string Title {
            get { return title; }
            // Repaints at once through Refresh, and only when the text actually changes.
            set {
                if (value != title) {
                    title = value;
                    Refresh();
                }
            }
        }

        protected Color borderColor = Color.Empty;

        /// <summary>
        /// Used for the design-time dashed outline and for the divider; changing it does not
        /// repaint.
        /// </summary>
        public Color BorderColor {
            get { return borderColor; }
            set { borderColor = value; }
        }

        private Color accentColor = Color.Empty;

        protected Color AccentColor {
            get { return accentColor; }
            set { accentColor = value; }
        }

        #endregion Properties

        #region Design

        public ucOffset()
            : base() {
            BackColor = ThemesManager.Theme.ucOffsetBackclr;
            ForeColor = ThemesManager.Theme.ucOffsetForeclr;
            AccentColor = ThemesManager.Theme.AccentColor;
            borderColor = ThemesManager.Theme.ButtonBorderClr;

            Font = new Font("Lucida Sans Unicode", 12f, FontStyle.Bold);
        }

        protected override void OnPaint(PaintEventArgs e) {
            // The pieces are drawn into bmp and copied to the screen once; the bitmap is disposed
            // after the copy.
            Bitmap bmp = new Bitmap(this.Width, this.Height);
            using (Graphics g = Graphics.FromImage(bmp)) {
                // Design mode shows a dashed outline, while at run time the RoundButton image is
                // stretched over the whole client area.
                if (IsDesignMode) {
                    using (Pen pen = new Pen(BorderColor)) {
                        pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                        g.DrawRectangle(pen, 0, 0, this.Width - 1, this.Height - 1);
                    }
                } else {
                    Image img = ImagesManager.Window.RoundButton;
                    g.DrawImage(img, this.ClientRectangle, new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
                }

                int marginLeft = 10;
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                // Both texts switch to DisabledTextClr when the control is disabled or Locked.
                Brush b = new SolidBrush(Enabled && !Locked ? ForeColor : ThemesManager.Theme.DisabledTextClr);
                Brush b2 = new SolidBrush(Enabled && !Locked ? AccentColor : ThemesManager.Theme.DisabledTextClr);
                // The title fills the upper band and the value the lower band; each band starts 10
                // pixels from the left and centres its text.
                g.DrawString(title, Font, b, new RectangleF(marginLeft, 0, this.Width - marginLeft, this.Height / 2), format);
                g.DrawString(offset, Font, b2, new RectangleF(marginLeft, this.Height / 2, this.Width - marginLeft, this.Height / 2), format);
                using (Pen pen = new Pen(BorderColor, 2)) {
                    g.DrawLine(pen, marginLeft, this.Height / 2, this.Width - 5, this.Height / 2);
                }
                b.Dispose();
                b2.Dispose();
                format.Dispose();
            }
            e.Graphics.DrawImage(bmp, 0, 0);
            bmp.Dispose();
        }

        /// <summary>
        /// Left empty because OnPaint copies a full-size bitmap over the control.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) {
        }

        #endregion Design

        /// <summary>
        /// NaN goes straight to TextConverter.Format, and infinities become "-OL" or "+OL". Any
        /// other value gets an explicit sign before its formatted absolute value, so -2.5 with 3
        /// decimals becomes "-" followed by Format(2.5, 3). Zero, including negative zero, gets "+"
        /// because -0.0 &gt;= 0 is true.
        /// </summary>
        public void SetOffsetValue(double value, int decimals) {
            if (Double.IsNaN(value)) {
                offset = TextConverter.Format(value, decimals);
            } else if (Double.IsNegativeInfinity(value)) {
                offset = "-OL";
            } else if (Double.IsPositiveInfinity(value)) {
                offset = "+OL";
            } else {
                offset = String.Format("{0}{1}", value >= 0 ? "+" : "-", TextConverter.Format(Math.Abs(value), decimals));
            }
            Invalidate();
        }

    }

}
