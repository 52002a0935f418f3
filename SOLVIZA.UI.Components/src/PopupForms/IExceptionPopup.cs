/*
 * Shows an error popup of 480 by 300 at y 500, with a title, an error code, a message and an icon
 * painted by hand above a Done button. The constructor stores the texts and shrinks the message
 * font until the message fits its box. OnLoad then starts an optional close timer, and OnPaint
 * renders everything into an offscreen bitmap before copying it to the screen. The popup closes on
 * the timer, on Done or when it loses activation, and Dispose releases the two fonts and the timer
 * it owns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using XmasCE.OS;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;

namespace SOLVIZA.UI.Components.PopupForms
{
    public class IExceptionPopup : ucForm
    {
        #region "private button"
        private ucButton btnDone;
        #endregion

        /// <summary>
        /// The getter reports false whatever was assigned, even though the setter still stores the
        /// value in the base field.
        /// </summary>
        public override bool WeakenControls
        {
            get { return false; }
            set
            {
                //always false
                _WeakenControls = value;
            }
        }

        /// <summary>
        /// Height of the top band in which the title is centred.
        /// </summary>
        private const int Title_Height = 65;

        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        private int _timeout = 0;
        private string Title = string.Empty;
        private string Message = string.Empty;
        private string ErrorCode = string.Empty;
        /// <summary>
        /// The message box starts at x 100, right of the 60-pixel icon, and its height of 140 is
        /// the limit the constructor's font fitting aims for; the error code line sits just above
        /// it at y 75.
        /// </summary>
        private Rectangle _messageRectangle = new Rectangle(100, 100, 350, 140);
        private Rectangle _errorCodeRectangle = new Rectangle(100, 75, 350, 20);
        private Font _messageFont = null;
        private Font _errorcodeFont = null;

        private Image _iconImage = null;

        private System.ComponentModel.IContainer components = null;

        public IExceptionPopup(string message, string errorCode, string caption, int timeout)
        {
            InitializeComponent();
           
            GraphicsHelper.NotifyActivedFormWeakened();

            this.StatusBarVisible = false;
            this.SuspendLayout();
            this.Location = new Point(0, 500);
            this.BackColor = ThemesManager.Theme.FormBackColor;
            this.ForeColor = Color.White;
            this._iconImage = ImagesManager.Message.Error;
            this.btnDone.Image = ImagesManager.Message.PopBtn_480w;
            this.btnDone.ActiveImage = ImagesManager.Message.PopBtn_480w_Active;
            this.Message = message;
            this.Title = caption;
            this.ErrorCode = errorCode;
            // Both fonts take this form's font name and stay owned by the popup until Dispose.
            this._messageFont = new Font(this.Font.Name, 14, FontStyle.Bold);
            this._errorcodeFont = new Font(this.Font.Name, 10, FontStyle.Bold);
            if (!string.IsNullOrEmpty(this.Message))//计算字体大小
            {
                // Measuring uses the window handle, so reading Handle here forces the handle to be
                // created inside the constructor.
                if (XmasCE.OS.Native.MeasureString(this.Handle, this.Message, this._messageRectangle, this._messageFont).Height > this._messageRectangle.Height)
                {
                    // Steps down by half a point, disposing each replaced font, until the measured
                    // height fits in 140. The first pass rebuilds the font at the same 14 point,
                    // and if nothing fits the loop ends on a 0.5 point font.
                    for (float i = this._messageFont.Size; i > 0; i -= 0.5f)
                    {
                        Font newfont = new System.Drawing.Font(this._messageFont.Name, i, this._messageFont.Style);
                        this._messageFont.Dispose();
                        this._messageFont = newfont;
                        if (XmasCE.OS.Native.MeasureString(this.Handle, this.Message, this._messageRectangle, this._messageFont).Height <= this._messageRectangle.Height)
                        {
                            break;
                        }
                    }
                }
            }
            // Milliseconds for the close timer; zero or less keeps the popup open until it is
            // dismissed.
            this._timeout = timeout;
            this.ResumeLayout(false);
            this.InterceptHomeKey = true;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The timer is wired here rather than in the constructor, so the countdown starts when
            // the form loads.
            if (this._timeout > 0)
            {
                this.timer.Interval = this._timeout;
                this.timer.Tick += new EventHandler(this.timer_Tick);
                this.timer.Enabled = true;
            }
            else
            {
                this.timer.Enabled = false;
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // One-shot: the timer is stopped and released before closing so it cannot tick again,
            // and Dispose then finds it null.
            this.timer.Enabled = false;
            this.timer.Dispose();
            this.timer = null;
            this.Close();
        }

        /// <summary>
        /// Any loss of activation, such as another form coming forward, closes the popup; base is
        /// not called, so Deactivate subscribers are not notified.
        /// </summary>
        protected override void OnDeactivate(EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Base is not called, so Activated subscribers are not notified for this form.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            //do noting, disable the activated event.
        }

        protected override void OnPaint(PaintEventArgs e)
        {

            // Every piece is drawn into a bitmap the size of the form and then copied with a
            // single DrawImage, instead of drawing each piece straight onto the screen.
            Bitmap mem = new Bitmap(this.Width, this.Height);
            Graphics memG = Graphics.FromImage(mem);

            memG.Clear(this.BackColor);

            // The background image covers the top 480 by 240, the area above the Done button at y
            // 240.
            Rectangle recMsgImg = new Rectangle(0, 0, 480, 240);
            GraphicsHelper.DrawImageWithDefaultColorKey(memG, ImagesManager.Message.PopBbackground, recMsgImg);

            // The title is inset 20 pixels on each side.
            Rectangle titleRect = new Rectangle(20, 0, this.Width - 40, Title_Height);

            StringFormat strFormat = new StringFormat();
            // One StringFormat is shared: the title centres it, and the message and error code
            // branches each reset the alignment to near before drawing.
            if (!string.IsNullOrEmpty(this.Title))//标题
            {
                strFormat.Alignment = StringAlignment.Center;
                strFormat.LineAlignment = StringAlignment.Center;
                Font titleFont = new Font("Lucida Sans Unicode", 18, FontStyle.Bold);
                Brush titleFontBrush = new SolidBrush(this.ForeColor);
                memG.DrawString(this.Title, titleFont, titleFontBrush, titleRect, strFormat);
                titleFontBrush.Dispose();
                titleFont.Dispose();
            }
            Brush fontBrush = null;
            if(!string.IsNullOrEmpty(this.Message))//message
            {
                strFormat.Alignment = StringAlignment.Near;
                strFormat.LineAlignment = StringAlignment.Near;
                // LineLimit drops a last line that would only partly fit, so text the font fitting
                // could not squeeze in is cut at a whole line.
                strFormat.FormatFlags = StringFormatFlags.LineLimit;
                fontBrush = new SolidBrush(ThemesManager.Theme.ExceptionBoxMsgClr);
                memG.DrawString(this.Message, this._messageFont, fontBrush, this._messageRectangle, strFormat);
                fontBrush.Dispose();
            }
            if(!string.IsNullOrEmpty(this.ErrorCode))//错误代码
            {
                strFormat.Alignment = StringAlignment.Near;
                strFormat.LineAlignment = StringAlignment.Near;
                strFormat.FormatFlags = StringFormatFlags.LineLimit;
                fontBrush = new SolidBrush(ThemesManager.Theme.ExceptionBoxErrCodeClr);
                memG.DrawString(this.ErrorCode, this._errorcodeFont, fontBrush, this._errorCodeRectangle, strFormat);
                fontBrush.Dispose();
            }
            // A 60 by 60 icon at the left, level with the top of the message box.
            Rectangle iconRectangle = new Rectangle(10, 100, 60, 60);
            GraphicsHelper.DrawImageWithDefaultColorKey(memG, this._iconImage, iconRectangle);

            Pen pen1 = new Pen(Color.White, 2);
            pen1.Dispose();

            Pen pen2 = new Pen(Color.White, 1);
            pen2.Dispose();

            // The bitmap, its Graphics and the format are created on every paint and released
            // after this copy.
            e.Graphics.DrawImage(mem, 0, 0);
            strFormat.Dispose();
            memG.Dispose();
            mem.Dispose();
        }

        private void btnDone_Click(object sender, EventArgs e)
        {
            this.FormEnterTapped();
        }

        /// <summary>
        /// Shared with the Done button: a running timer is stopped so it cannot fire after closing,
        /// then the form closes.
        /// </summary>
        protected override void FormEnterTapped()
        {
            if (this.timer.Enabled)
            {
                this.timer.Enabled = false;
            }
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // Besides the container, this releases the two fonts and the close timer, nulling each
            // so a second call skips them.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (disposing)
            {
                if (_messageFont != null)
                {
                    _messageFont.Dispose();
                    _messageFont = null;
                }
                if (_errorcodeFont != null)
                {
                    _errorcodeFont.Dispose();
                    _errorcodeFont = null;
                }
                if (timer != null)
                {
                    timer.Dispose(); 
                    timer = null;
                }
            }
            base.Dispose(disposing);
        }

        #region FormDesignerGeneratedCode

        private void InitializeComponent()
        {
            this.btnDone = new ucButton();
            this.SuspendLayout();
            // 
            // btnDone
            // 
            this.btnDone.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Bold);
            this.btnDone.LocalizableTextKeyword = "Done";
            this.btnDone.Location = new System.Drawing.Point(0, 240);
            this.btnDone.Name = "btnDone";
            this.btnDone.Size = new System.Drawing.Size(480, 60);
            this.btnDone.TabIndex = 4;
            this.btnDone.Text = "Done";
            this.btnDone.IsDefaultColorKey = false;
            this.btnDone.TransParent = false;
            this.btnDone.Tapped += new System.EventHandler(this.btnDone_Click);
            // 
            // IExceptionPopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 300);
            this.Controls.Add(this.btnDone);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "IExceptionPopup";
            this.Text = "IExceptionPopup";
            this.ResumeLayout(false);

        }
        #endregion

    }
}
