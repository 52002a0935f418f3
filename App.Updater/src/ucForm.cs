/*
 * Base form that draws itself from a cached bitmap in a borderless 800 by 800 client area. The
 * bitmap is built on first use of Background, from Image or from BackColor with an optional
 * border, and is reused afterwards. Background erasing is turned off, so OnPaint alone fills the
 * window. SuspendLayout and ResumeLayout are replaced by WM_SETREDRAW messages that stop and
 * restart window redrawing. The form owns its Font and background bitmap and disposes them.
 */
namespace App.Updater
{
    using SOLVIZA.Resources;
    using SOLVIZA.Windows.Forms;
    using System;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using XmasCE.OS;

    public class ucForm : Form
    {
        private bool _border = false;
        private Image image = null;
        protected Bitmap background = null;
        private Font font = new Font("Lucida Sans Unicode", 12f, FontStyle.Bold);
        /// <summary>
        /// Read once. In design mode the redraw messages are skipped and fonts are never disposed.
        /// </summary>
        protected static readonly bool IsDesignMode = Utility.IsDesignTime;

        public ucForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Hides Control.SuspendLayout: it turns off redrawing of the window rather than suspending
        /// layout logic.
        /// </summary>
        public void SuspendLayout()
        {
            if (!IsDesignMode)
            {
                Native.SendMessage(base.Handle, WM.SETREDRAW, IntPtr.Zero, IntPtr.Zero);
            }
        }

        public void ResumeLayout()
        {
            this.ResumeLayout(true);
        }

        /// <summary>
        /// Turns redrawing back on; with performLayout true it also sends WM_PAINT so the form
        /// repaints at once.
        /// </summary>
        public void ResumeLayout(bool performLayout)
        {
            if (!IsDesignMode)
            {
                Native.SendMessage(base.Handle, WM.SETREDRAW, new IntPtr(1), IntPtr.Zero);
                if (performLayout)
                {
                    Native.SendMessage(base.Handle, WM.PAINT, IntPtr.Zero, IntPtr.Zero);
                }
            }
        }

        private void InitializeComponent()
        {
            // At its Location (the screen's top-left corner unless set), as Windows CE opens it;
            // set before SuspendLayout creates the window.
            base.StartPosition = FormStartPosition.Manual;
            this.SuspendLayout();
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = ThemesManager.Theme.FormBackColor;
            base.ClientSize = new Size(0x320, 800);
            base.ControlBox = false;
            base.FormBorderStyle = FormBorderStyle.None;
            base.Name = "ucForm";
            this.ResumeLayout(false);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.Background != null)
            {
                // Copies the whole cached bitmap to the top-left corner; reading Background builds
                // it on the first paint.
                e.Graphics.DrawImage(this.Background, 0, 0, new Rectangle(0, 0, this.background.Width, this.background.Height), GraphicsUnit.Pixel);
            }
            else
            {
                Pen pen = new Pen(ThemesManager.Theme.ButtonBorderClr);
                e.Graphics.DrawRectangle(pen, base.ClientRectangle);
                pen.Dispose();
            }
        }

        /// <summary>
        /// Left empty so the window is not erased before OnPaint covers it.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (this.background != null)
                    {
                        this.background.Dispose();
                        this.background = null;
                    }
                    // Outside design mode the form disposes its font, matching the ownership rule
                    // of the Font setter.
                    if (!IsDesignMode && (this.font != null))
                    {
                        this.font.Dispose();
                        this.font = null;
                    }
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

        public bool Border
        {
            get
            {
                return this._border;
            }
            set
            {
                this._border = value;
            }
        }

        /// <summary>
        /// Designer convention: Border is written to designer code only when true.
        /// </summary>
        private bool ShouldSerializeBorder()
        {
            return this._border;
        }

        public Image Image
        {
            get
            {
                return this.image;
            }
            set
            {
                this.image = value;
            }
        }

        /// <summary>
        /// Built once on first read and then cached. Changes to Image, Border, BackColor or size
        /// made afterwards are not drawn, because nothing clears the cache before Dispose.
        /// </summary>
        public Image Background
        {
            get
            {
                if (this.background == null)
                {
                    this.background = new Bitmap(base.Width, base.Height);
                    Graphics graphics;
                    // With an Image set, it is drawn at its own size from the top-left corner, and
                    // neither BackColor nor Border is used.
                    if (this.image != null)
                    {
                        graphics = Graphics.FromImage(this.background);
                        graphics.DrawImage(this.image, 0, 0);
                        graphics.Dispose();
                    }
                    else
                    {
                        graphics = Graphics.FromImage(this.background);
                        graphics.Clear(this.BackColor);
                        if (this.Border)
                        {
                            Pen pen = new Pen(ThemesManager.Theme.ButtonBorderClr, 2f);
                            GraphicsHelper.DrawRectangle(graphics, pen, base.ClientRectangle);
                            pen.Dispose();
                        }
                        graphics.Dispose();
                    }
                }
                return this.background;
            }
        }

        public override Font Font
        {
            get
            {
                return this.font;
            }
            set
            {
                // Outside design mode the previous font is disposed when a different one is
                // assigned, so a caller must not keep using a font after replacing it.
                if (!IsDesignMode)
                {
                    if (this.font != value)
                    {
                        Font font = this.font;
                        this.font = value;
                        if (font != null)
                        {
                            font.Dispose();
                            font = null;
                        }
                    }
                }
                else
                {
                    this.font = value;
                }
            }
        }
    }
}
