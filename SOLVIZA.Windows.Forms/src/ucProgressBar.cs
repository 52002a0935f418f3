/*
 * Horizontal progress bar control that keeps Value clamped between Minimum and Maximum, raises
 * ProgressBarValueChanged and repaints on every assignment. Painting composes an offscreen bitmap:
 * the ProgressBar image is stretched over the whole client area, then the left part of
 * ProgressBarSolid, cropped to the filled fraction, is stretched over the same fraction of the
 * width. Optional centred text shows the progress as a percentage, the raw value or a time string.
 * When CanProgressBarClick is set, a press-and-release sets Value from the horizontal release
 * position.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Resources;

#endregion

namespace SOLVIZA.Windows.Forms
{
    /// <summary>
    /// Represents that occurs when the value is changed
    /// </summary>
    /// <param name="value">The value</param>
    public delegate void ProgressBarValueChangedHandler(float value);

    /// <summary>
    /// SOLVIZA progressbar 
    /// </summary>
	public class ucProgressBar : ucBaseControl
	{
        #region Public Events

        /// <summary>
        /// Occurs when the value is changed
        /// </summary>
		public event ProgressBarValueChangedHandler ProgressBarValueChanged;

        #endregion Public Events

        #region Fields

        /// <summary>
        /// Both flags start off and are never written to designer code, so clicking and text
        /// display must be enabled at run time.
        /// </summary>
        bool canProgressBarClick = false;
        bool isShowValue = false;

        float maximum = 100;
        float minimum = 0;
        float value = 0;

        bool transparent = false;
        Color transParentColor = Color.Black;

        DisplayFormat displayFormat = DisplayFormat.Percentage;
        /// <summary>
        /// Default images come from the shared setup image set; OnPaint reads their sizes, so both
        /// must be non-null while the control paints.
        /// </summary>
        Image progressBar = ImagesManager.Setup.ProgressBar;
        Image progressBarSolid = ImagesManager.Setup.ProgressBarSolid;

        #endregion Fields

        #region Constructors
            /// <summary>
        /// Initializes a new instance of the <see cref="ucProgressBar"/> class.
        /// </summary>
        public ucProgressBar()
        {
            // Background follows the current theme's dialog colour when the control is created.
            this.BackColor = ThemesManager.Theme.DiaglogBackClr;
        }

		#endregion Constructors
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the references to both images are dropped; the setters just assign, so the
                // images themselves are not disposed here.
                ProgressBar = null;
                ProgressBarSolid = null;
            }
            base.Dispose(disposing);
        }

        #region Public Properties

        /// <summary>
        /// Set on press and checked on release, so a release with no press in this control first
        /// does not change Value.
        /// </summary>
        bool _isMouseDown = false;        protected override void OnMouseDown(MouseEventArgs e)
        {
            _isMouseDown = true;
            base.OnMouseDown(e);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (_isMouseDown)
            {
                if (CanProgressBarClick)
                {
                    Sound.Touch();
                    // Converts the release x into a fraction of the control width, rounded to two
                    // decimals and mapped onto the range; with Minimum 0, Maximum 200 and width
                    // 400, x 123 gives 0.3075, rounded to 0.31, so Value 62; a release outside the
                    // control is clamped by the Value setter.
                    float per = (float)(e.X - ClientRectangle.Left) / (float)this.Width;

                    Value = (float)(Minimum + (Maximum - Minimum)* Math.Round(per, 2));
                }
                _isMouseDown = false;
            }
        }

                /// <summary>
        /// Gets or sets the value of CanProgressBarClick
        /// </summary>
        public bool CanProgressBarClick
        {
            get { return canProgressBarClick; }
            set
            {
                canProgressBarClick = value;
            }
        }
        /// <summary>
        /// Windows Forms designer hook: returning false keeps this property out of generated
        /// designer code; the other ShouldSerialize methods below follow the same pattern.
        /// </summary>
        private bool ShouldSerializeCanProgressBarClick()
        {
            return false;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [is show value]
        /// </summary>
        /// <value><c>true</c> if [is show value]; otherwise, <c>false</c>.</value>
        public bool IsShowValue
        {
            get { return isShowValue; }
            set
            {
                isShowValue = value;
            }
        }
        private bool ShouldSerializeIsShowValue()
        {
            return false;
        }

        /// <summary>
        /// Hides the base Size but passes the given width and height through unchanged.
        /// </summary>
        public new Size Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                base.Size = new System.Drawing.Size(value.Width, value.Height);
            }
        }

        private bool ShouldSerializeWidth()
        {
            return true;
        }

        /// <summary>
        /// Gets or sets the maximum value
        /// </summary>
        /// <value>The maximum value.</value>
        public float Maximum
        {
            get { return maximum; }
            set
            {
                maximum = value;
            }
        }
        /// <summary>
        /// Maximum is written to designer code only when it differs from its default 100, and
        /// Minimum only when it differs from 0.
        /// </summary>
        private bool ShouldSerializeMaximum()
        {
            return maximum != 100;
        }

        /// <summary>
        /// Gets or sets the minimum value
        /// </summary>
        /// <value>The minimum value.</value>
        public float Minimum
        {
            get { return minimum; }
            set
            {
                minimum = value;
            }
        }
        private bool ShouldSerializeMinimum()
        {
            return minimum != 0;
        }

        /// <summary>
        /// Gets or sets the value of the ProgressBar
        /// </summary>
        /// <value>The value.</value>
        public float Value
        {
            get { return value; }
            set
            {
                // Out-of-range input is pulled to the nearest bound, so a Value of 150 with
                // Maximum 100 stores 100.
                if (value < Minimum)
                {
                    this.value = Minimum;
                }
                else if (value > Maximum)
                {
                    this.value = Maximum;
                }
                else
                {
                    this.value = value;
                }
                // The event fires on every assignment with the clamped value, even when it did not
                // change, and Refresh then repaints synchronously.
                if (ProgressBarValueChanged != null) ProgressBarValueChanged(this.value);

                this.Refresh();
            }
        }
        private bool ShouldSerializeValue()
        {
            return value!=0;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ucProgressBar"/> is transParent
        /// </summary>
        /// <value><c>true</c> if transParent; otherwise, <c>false</c>.</value>
        public bool TransParent
        {
            get { return transparent; }
            set
            {
                transparent = value;
            }
        }
        private bool ShouldSerializeTransparent()
        {
            return false;
        }

        /// <summary>
        /// Gets or sets the color of the trans parent.
        /// </summary>
        /// <value>The color of the trans parent.</value>
        public Color TransParentColor
        {
            get { return transParentColor; }
            set
            {
                transParentColor = value;
            }
        }
        private bool ShouldSerializeTransParentColor()
        {
            return false;
        }

        /// <summary>
        /// Gets or sets the display format.
        /// </summary>
        /// <value>The display format.</value>
        public DisplayFormat DisplayFormat
        {
            get { return displayFormat; }
            set
            {
                displayFormat = value;
            }
        }

        /// <summary>
        /// Gets or sets the progress bar.
        /// </summary>
        /// <value>The progress bar.</value>
        public Image ProgressBar
        {
            get { return progressBar; }
            set
            {
                progressBar = value;
            }
        }

         /// <summary>
        /// Gets or sets the ProgressBarSolid
        /// </summary>
        /// <value>The ProgressBarSolid.</value>
        public Image ProgressBarSolid
        {
            get { return progressBarSolid; }
            set
            {
                progressBarSolid = value;
            }
        }

        #endregion Public Properties

               #region Events

        /// <summary>
        /// Null until set; while unset, TextColor returns the current BackColor.
        /// </summary>
        Nullable<Color> textColor = null;
        public Color TextColor
        {
            get { if (textColor.HasValue) return textColor.Value; return BackColor; }
            set
            {
                textColor = value;
            }
        }
        private bool ShouldSerializeTextColor()
        {
            return false;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            // All drawing goes to an offscreen bitmap that is copied to the screen in one call at
            // the end.
            Bitmap img = new Bitmap(this.Width, Height);
            Graphics g = Graphics.FromImage(img);
            g.Clear(BackColor);
            // With TransParent set, the buffer is filled with TransParentColor after the parent
            // background is drawn, and the images are then drawn over it.
            if (TransParent)
            {
                GraphicsHelper.DrawBackground(g, this);
                g.Clear(TransParentColor);
            }


            GraphicsHelper.DrawImageWithDefaultColorKey(g, this.ProgressBar, this.ClientRectangle, new
                Rectangle(0, 0, ProgressBar.Width, ProgressBar.Height));

            // The filled fraction crops the solid image and sizes its destination in proportion;
            // with range 0 to 100, Value 25, an image 200 pixels wide and a client width of 400,
            // x1 is 50 source pixels and x2 is 100 screen pixels.
            float per = (this.Value - this.Minimum) / (this.Maximum - this.Minimum);
            int x1 = (int)(ProgressBarSolid.Width * per);//左边框长度
            int x2 = (int)(ClientRectangle.Width * per);

            GraphicsHelper.DrawImageWithDefaultColorKey(g, this.ProgressBarSolid, new Rectangle(ClientRectangle.X, ClientRectangle.Y, x2, ClientRectangle.Height), new
                Rectangle(0, 0,x1, ProgressBarSolid.Height));

            if (IsShowValue)
            {
                string disp = string.Empty;
                // Percentage is the same fraction times 100 with two decimals, e.g. 33.33%; Value
                // shows the value itself with two decimals; Time passes the remainder Maximum
                // minus Value, truncated to an int, to Helper.GetTimeStr.
                if (DisplayFormat == DisplayFormat.Percentage)
                {
                    disp = string.Format("{0}%", Math.Round((double)((Value - Minimum) / (Maximum - Minimum) * 100), 2));
                }
                else if (DisplayFormat == DisplayFormat.Value)
                {
                    disp = string.Format("{0}", Math.Round((double)(this.value), 2));
                }
                else if (displayFormat == DisplayFormat.Time)
                {
                    disp = string.Format("{0}", Helper.GetTimeStr((int)(maximum - value)));
                }
                Size sz = XmasCE.OS.Native.MeasureString(Handle,disp, ClientRectangle, Font);
                StringFormat sf = new StringFormat();
                sf.FormatFlags = StringFormatFlags.NoClip;
                
                sf.Alignment = StringAlignment.Center;
                // The measured text size is centred by hand in the client area, and NoClip lets
                // glyphs extend past that exact-size rectangle.
                int wid = (ClientRectangle.Width - sz.Width) / 2;
                sf.LineAlignment = StringAlignment.Near;
                int hig = (ClientRectangle.Height - sz.Height) / 2;

                SolidBrush txtBrush = new SolidBrush(TextColor);
                g.DrawString(disp, Font, txtBrush, new Rectangle(ClientRectangle.Left + wid, ClientRectangle.Top + hig, sz.Width, sz.Height), sf);
                txtBrush.Dispose();
                sf.Dispose();

            }

            graphics.DrawImage(img, 0, 0);
            g.Dispose();
            img.Dispose();
        }

        /// <summary>
        /// Left empty so no separate background pass runs; OnPaint fills the whole area through its
        /// buffer.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        #endregion Events
    }
}
