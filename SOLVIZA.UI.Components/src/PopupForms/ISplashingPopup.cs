/*
 * Shows a borderless popup with a centered title and a message aligned to the top left, sized and
 * placed by the constructor and drawn by OnPaint. The constructor measures the message in a
 * 350-pixel-wide box and grows the popup to fit it. If even that would exceed the screen, it
 * shrinks the font, then anchors the popup centered at the bottom edge. Closing is left to
 * callers, who enable CloseTimer; its first tick disposes the timer and then the popup. Escape,
 * Enter and activation are overridden with empty bodies.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;
using System.ComponentModel;

namespace SOLVIZA.UI.Components.PopupForms
{
    public class ISplashingPopup : ucForm
    {
        #region ISplashingPopup paramters
        private string _title = string.Empty;
        private string _message = string.Empty;
        /// <summary>
        /// The area the message is drawn in. The constructor grows its Height to the measured text
        /// height when that exceeds 280.
        /// </summary>
        private Rectangle _messageRectangle = new Rectangle(100, 120, 350, 280);
        private Font _messageFont = null;

        private Color TitleBackColor;

        private Timer closeTimer = null;
        /// <summary>
        /// Created disabled with a 500 ms interval, and started by callers. It is null once it has
        /// fired or the popup is disposed.
        /// </summary>
        public Timer CloseTimer { get { return closeTimer; } }
        #endregion

        #region ISplashingPopup internal controls

        //controls
        private ucAnimation animationBox;

        #endregion

        public string Message
        {
            get { return this._message; }
            set
            {
                // Only a changed message triggers a repaint. The popup's size is not recalculated
                // for the new text.
                if (!string.Equals(this._message, value))
                {
                    this._message = value;
                    this.Invalidate();
                }
            }
        }

        #region ISplashing Constructor

        public ISplashingPopup(string message, string title)
        {
            InitializeComponent();
            GraphicsHelper.NotifyActivedFormWeakened();
            this.StatusBarVisible = false;
            this.SuspendLayout();
            this.TitleBackColor = ThemesManager.Theme.SplashingBoxBackClr;
            this.BackColor = ThemesManager.Theme.MenuItemBackClr;
            this.ForeColor = Color.White;

            this._title = title;
            this._message = message;
            // The popup owns the message font and replaces it while shrinking. Each replaced font
            // is disposed in the loop, and the last one in Dispose.
            this._messageFont = new Font(this.Font.Name, 14f, FontStyle.Bold);
            if (!string.IsNullOrEmpty(this._message))
            {
                Size size = Native.MeasureString(this.Handle, this._message, this._messageRectangle, this._messageFont);

                if (size.Height > this._messageRectangle.Height)
                {
                    // The limit is the screen height minus 150 (the message top of 120 plus 30 of
                    // margin). On an 800-pixel screen, a message measured at 700 shrinks the font,
                    // while one at 400 keeps 14 pt.
                    if (size.Height > Screen.PrimaryScreen.Bounds.Height - (this._messageRectangle.Top + 20 + 10))
                    {
                        // The font is shrunk only when the popup would be taller than the screen.
                        // It steps down from 14 pt by 0.5 pt, and if nothing fits, the last size
                        // tried is kept.
                        for (float szFnt = this._messageFont.Size; szFnt > 0; szFnt -= 0.5f)
                        {
                            Font newFontSz = new Font(this._messageFont.Name, szFnt, this._messageFont.Style);
                            this._messageFont.Dispose();
                            this._messageFont = newFontSz;
                            size = Native.MeasureString(this.Handle, this._message, this._messageRectangle, this._messageFont);
                            if (size.Height <= Screen.PrimaryScreen.Bounds.Height - (this._messageRectangle.Top + 20 + 10)) //height minus top and bottom margins
                            {
                                break;
                            }
                        }
                    }
                    // The form grows to 120 + text height + 30, so a 400-pixel message gives a
                    // 550-pixel popup. Messages up to 280 pixels keep the 360-pixel design height.
                    this._messageRectangle.Height = size.Height;
                    this.Height = this._messageRectangle.Top + this._messageRectangle.Height + 20 + 10; // 20(Animation W and H); 10(middle)
                }
            }
            else
            {
                // With no message, the animation is centered in the popup, at (210, 150) for the
                // 480x360 design size. Otherwise it stays at (30, 120), beside the message.
                animationBox.Left = (this.Width - animationBox.Width) / 2;
                animationBox.Top = (this.Height - animationBox.Height) / 2;
            }

            this.Left = (Screen.PrimaryScreen.Bounds.Width - this.Width) / 2;
            // The popup is centered horizontally and aligned to the bottom, so a taller popup
            // extends upward.
            this.Top = Screen.PrimaryScreen.Bounds.Height - this.Height;

            this.ResumeLayout(false);

            this.closeTimer = new Timer();
            this.closeTimer.Enabled = false;
            this.closeTimer.Tick += new EventHandler(closeTimer_Tick);
            this.closeTimer.Interval = 500;
            base.InterceptHomeKey = true;
        }

        #endregion

        #region splashing forms events

        /// <summary>
        /// Always reports false. A value that is set is stored in _WeakenControls but never
        /// returned.
        /// </summary>
        public override bool WeakenControls
        {
            get { return false; }
            set
            {
                this._WeakenControls = value;
            }
        }

        /// <summary>
        /// The empty body means the base activation handling does not run for this popup.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Everything is drawn to an off-screen bitmap and copied to the screen with one
            // DrawImage, after which the bitmap and its Graphics are disposed.
            Bitmap surface = new Bitmap(this.Width, this.Height);

            Graphics surfaceg = Graphics.FromImage(surface);
            surfaceg.Clear(SOLVIZA.Resources.ThemesManager.Theme.FormBackColor);

            Rectangle titleRectangle = new Rectangle(20, 0, this.Width - 20, 55);


            // The background image is drawn over the cleared theme color across the whole client
            // area.
            GraphicsHelper.DrawImageWithDefaultColorKey(surfaceg, ImagesManager.Message.ISplashBackground, this.ClientRectangle);

            StringFormat s = new StringFormat();
            if (!string.IsNullOrEmpty(this._title))
            {
                s.Alignment = StringAlignment.Center;
                s.LineAlignment = StringAlignment.Center;

                Font titleFont = new Font("Lucida Sans Unicode", 18, FontStyle.Bold);
                Brush titlebrush = new SolidBrush(ForeColor);

                surfaceg.DrawString(this._title, titleFont, titlebrush, titleRectangle, s);
                titleFont.Dispose();
                titlebrush.Dispose();
            }

            if (!string.IsNullOrEmpty(this._message))
            {
                // The StringFormat left centered for the title is reset to near alignment for the
                // message. NoClip lets text that overflows the rectangle still be drawn.
                s.Alignment = StringAlignment.Near;
                s.LineAlignment = StringAlignment.Near;
                s.FormatFlags = StringFormatFlags.NoClip;

                Brush messagebrush = new SolidBrush(ThemesManager.Theme.SplashingBoxMsgClr);
                surfaceg.DrawString(this._message, this._messageFont, messagebrush, this._messageRectangle, s);
                messagebrush.Dispose();
            }

            e.Graphics.DrawImage(surface, 0, 0);

            s.Dispose();
            surfaceg.Dispose(); surface.Dispose();
        }

        private void closeTimer_Tick(object sender, EventArgs e)
        {
            // Disposes itself on the first tick, so the popup is closed exactly once. Disposed, not
            // closed: a screen shown modally meanwhile leaves it disabled, and Mono's Close passes over it.
            this.closeTimer.Enabled = false;
            this.closeTimer.Dispose(); this.closeTimer = null;
            this.Dispose();
        }

        #endregion


        /// <summary>
        /// Empty overrides, so Escape and Enter taps have no effect here.
        /// </summary>
        protected override void FormEscapeTapped()
        {
        }
        protected override void FormEnterTapped()
        {
        }
        /// <summary>
        /// Stops and releases the timer and the message font. The null checks let this run after
        /// closeTimer_Tick has already released the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                if (this.closeTimer != null)
                {
                    this.closeTimer.Enabled = false;
                    this.closeTimer.Dispose();
                    this.closeTimer = null;
                }

                if (this._messageFont != null)
                {
                    this._messageFont.Dispose(); this._messageFont = null;
                }
            }
            base.Dispose(disposing);
        }

        #region Initialize

        private IContainer components;

        private void InitializeComponent()
        {
            this.animationBox = new SOLVIZA.Windows.Forms.ucAnimation();
            this.SuspendLayout();
            // 
            // animationBox
            // 
            this.animationBox.Location = new System.Drawing.Point(30, 120);
            this.animationBox.Name = "animationBox";
            this.animationBox.Size = new System.Drawing.Size(60, 60);
            this.animationBox.TabIndex = 1;
            // 
            // ISplashingPopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 360);
            this.Controls.Add(this.animationBox);
            this.Font = new System.Drawing.Font("Lucida Sans Unicode", 12F, System.Drawing.FontStyle.Regular);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ISplashingPopup";
            this.Text = "ISplashingPopup";
            this.ResumeLayout(false);
        }

        #endregion

    }
}
