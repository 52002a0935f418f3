/*
 * Shows a message popup for a 480-pixel-wide screen with a title, an icon, a message and one or
 * two buttons chosen from a MessageBoxButtons value, and can close itself after a timeout. The
 * constructor shrinks the message font until the text fits its rectangle, then labels and places
 * the buttons, picks the icon image and sets up the timer; OnLoad starts that timer. Button taps
 * and timer expiry both end by setting Result, which ignores None. OnPaint draws the whole form
 * into an off-screen bitmap and copies it to the screen in one step.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;

namespace SOLVIZA.UI.Components.PopupForms
{
    /// <summary>
    /// 信息提示窗口.
    /// </summary>
    public class IMessagePopup : ucForm
    {
        // title height
        private const int Title_Height = 65;

        // 标题
        private string _title = string.Empty;

        // 信息
        private string _message = string.Empty;

        // 按钮
        private MessageBoxButtons _buttons = MessageBoxButtons.OKCancel;
        /// <summary>
        /// One timer serves both timeout modes: with the countdown label it ticks each second,
        /// otherwise it fires once after the full timeout.
        /// </summary>
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        private bool _timeLabelVisible = false;
        /// <summary>
        /// Milliseconds left; in countdown mode it drops by 1000 per tick and the title shows it in
        /// whole seconds.
        /// </summary>
        private int _timeout = 0;
        /// <summary>
        /// Message area to the right of the 60x60 icon at (10, 80); the constructor shrinks the
        /// font until the text fits its 160-pixel height.
        /// </summary>
        private Rectangle _messageRectangle = new Rectangle(90, 80, 380, 160);
        private Font _messageFont = null;
        private Image infoImage = null;

        /// <summary>
        /// Starts as None and changes only through the Result setter.
        /// </summary>
        private DialogResult _Result = DialogResult.None;

        private ucButton btnDone;
       
        private ucButton btnCancel;

        /// <summary>
        /// Set only by timer_Tick, the silent timeout; the countdown path never sets it.
        /// </summary>
        private bool _isTimeOut;
        public bool IsTimeOut
        {
            get { return this._isTimeOut; }
            set { this._isTimeOut = value; }
        }
        /// <summary>
        /// None is ignored, so once a result is set it cannot go back to None, though another
        /// result can overwrite it.
        /// </summary>
        public DialogResult Result
        {
            get
            {
                return this._Result;
            }
            set
            {
                if (value != DialogResult.None)
                {
                    this._Result = value;
                }
            }
        }

        /// <summary>
        /// Reads always give false; writes are still stored in the inherited field.
        /// </summary>
        public override bool WeakenControls
        {
            get
            {
                return false;
            }
            set
            {
                this._WeakenControls = value;
            }
        }
        /// <summary>
        /// timeout is in milliseconds; timeout &lt;= 0 means no timer, and timeLabelVisible chooses
        /// the per-second countdown over a single silent tick.
        /// </summary>
        public IMessagePopup(string text, string title, MessageBoxButtons buttons, MessageBoxIcon icon, int timeout, bool timeLabelVisible)
        {
            this.InitializeComponent();
            GraphicsHelper.NotifyActivedFormWeakened();
            IsTimeOut = false;
            base.StatusBarVisible = false;
            base.SuspendLayout();
            // With the 301-pixel client height from InitializeComponent, a top of 499 puts the
            // bottom edge at y 800.
            base.Location = new Point(0, 499);
            base.Border = true;
            this.BackColor = Resources.ThemesManager.Theme.FormBackColor;
            this.ForeColor = Color.White;

            this._title = title;
            this._message = text;
            // Starts at 14 pt bold in the form's font family, before any fitting.
            this._messageFont = new Font(this.Font.Name, 14, FontStyle.Bold);
            if (!string.IsNullOrEmpty(this._message))
            {
                // When the text is taller than 160 pixels, the font drops 0.5 pt at a time (14,
                // 13.5, 13, …) until it fits; if nothing fits, the last size tried, 0.5 pt, is
                // kept.
                if (XmasCE.OS.Native.MeasureString(this.Handle, this._message, this._messageRectangle, this._messageFont).Height > this._messageRectangle.Height)
                {                    
                    for (float size = this._messageFont.Size; size > 0; size -= 0.5f)
                    {
                        // The replacement reads the current font's name and style, so it must be
                        // built before that font is disposed.
                        Font tempFont = new Font(this._messageFont.Name, size, this._messageFont.Style);
                        this._messageFont.Dispose();
                        this._messageFont = tempFont;
                        if (!(XmasCE.OS.Native.MeasureString(this.Handle, this._message, this._messageRectangle, this._messageFont).Height > this._messageRectangle.Height))
                        {
                            break;
                        }
                    }
                }
            }
            // The branches below override the InitializeComponent defaults; a value none of them
            // matches keeps those defaults: Done at x 0, Cancel at x 240, and no button images.
            this._buttons = buttons;
            // Done, the positive button, sits on the right at x 240 and Cancel on the left; widths
            // 240 and 239 fill the 480-pixel row.
            if (buttons == MessageBoxButtons.OKCancel)
            {
                btnDone.LocalizableTextKeyword = "Ok";
                btnCancel.LocalizableTextKeyword = "Cancel";
                btnDone.Width = 240;
                btnCancel.Width = 239;
                // 240*60
                btnCancel.Image = Resources.ImagesManager.Message.PopBtn_240w;
                btnCancel.ActiveImage = Resources.ImagesManager.Message.PopBtn_240w_Active;
                btnDone.Image = Resources.ImagesManager.Message.PopBtn_240w;
                btnDone.ActiveImage = Resources.ImagesManager.Message.PopBtn_240w_Active;
                this.btnDone.Location = new Point(240, 240);
                this.btnCancel.Location = new Point(0, 240);
            }
            else if (buttons == MessageBoxButtons.OK)
            {
                // One full-width Done button; Cancel is hidden.
                btnDone.LocalizableTextKeyword = "Done";
                btnCancel.Visible = false;
                btnDone.Width = 480;
                // 480*60
                btnDone.Image = Resources.ImagesManager.Message.PopBtn_480w;
                btnDone.ActiveImage = Resources.ImagesManager.Message.PopBtn_480w_Active;
                btnDone.Location = new Point(0, 240);
            }
            else if (buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel)
            {
                btnDone.LocalizableTextKeyword = "Yes";
                btnCancel.LocalizableTextKeyword = "No";
                btnDone.LocalizableTextKeyword = "Yes";
                btnCancel.LocalizableTextKeyword = "No";
                btnDone.Image = Resources.ImagesManager.Message.PopBtn_240w;
                btnDone.ActiveImage = Resources.ImagesManager.Message.PopBtn_240w_Active;
                btnCancel.Image = Resources.ImagesManager.Message.PopBtn_240w;
                btnCancel.ActiveImage = Resources.ImagesManager.Message.PopBtn_240w_Active;
                btnDone.Width = 240;
                btnCancel.Width = 239;
                this.btnDone.Location = new Point(240, 240);
                this.btnCancel.Location = new Point(0, 240);
            }
            else if (buttons == MessageBoxButtons.RetryCancel)
            {
                btnDone.LocalizableTextKeyword = "Retry";
                btnCancel.LocalizableTextKeyword = "No";

                btnDone.LocalizableTextKeyword = "Retry";
                btnCancel.LocalizableTextKeyword = "Cancel";
                btnDone.Width = 239;
                btnCancel.Width = 240;
                btnCancel.Image = Resources.ImagesManager.Message.PopBtn_240w;
                btnCancel.ActiveImage = Resources.ImagesManager.Message.PopBtn_240w_Active;
                btnDone.Image = Resources.ImagesManager.Message.PopBtn_240w;
                btnDone.ActiveImage = Resources.ImagesManager.Message.PopBtn_240w_Active;
                this.btnDone.Location = new Point(240, 240);
                this.btnCancel.Location = new Point(0, 240);
            }

            // Error maps to the error image. Any value not matched here falls back to the info
            // image.
            if (icon == MessageBoxIcon.Warning)
            {
                infoImage = Resources.ImagesManager.Message.Warning;
            }
            else if (icon == MessageBoxIcon.Question)
            {
                infoImage = Resources.ImagesManager.Message.Question;
            }
            else if (icon == MessageBoxIcon.Error)
            {
                infoImage = Resources.ImagesManager.Message.Error;
            }
            else if (icon == MessageBoxIcon.None)
            {
                infoImage = null;
            }
            else
            {
                infoImage = Resources.ImagesManager.Message.Info;
            }
            this._timeLabelVisible = timeLabelVisible;
            if (timeout > 0)
            {
                this._timeout = timeout;
                if (this._timeLabelVisible)
                {
                    // Countdown mode: with a timeout of 5000 the title shows 5s, 4s, 3s, 2s, 1s,
                    // and the fifth tick expires.
                    timer.Interval = 1000;
                    timer.Tick += new System.EventHandler(this.visibleTimer_Tick);
                }
                else
                {
                    // Silent mode: one tick after the whole timeout.
                    timer.Interval = timeout;
                    timer.Tick += new EventHandler(timer_Tick);
                }
            }
            else
            {
                timer.Enabled = false;
            }
            base.ResumeLayout(false);
            base.InterceptHomeKey = true;
        }

        /// <summary>
        /// The timer is enabled only here, so any timeout counts from form load rather than from
        /// construction.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (this._timeout > 0)
            {
                if (this._timeLabelVisible)
                {
                    timer.Enabled = true;
                }
                else
                {
                    timer.Enabled = true;
                }
            }
            else
            {
                timer.Enabled = false;
            }
        }

        private void visibleTimer_Tick(object sender, EventArgs e)
        {
            // Subtracts the tick interval, 1000 ms in this mode.
            this._timeout -= timer.Interval;
            if (this._timeout <= 0)
            {
                timer.Enabled = false;
                timer.Tick -= new EventHandler(this.visibleTimer_Tick);
                // Countdown expiry chooses the positive answer: OK for OK and OKCancel, Yes for
                // YesNo; other button sets get no result.
                if (this._buttons == MessageBoxButtons.OK)
                {
                    this.Result = DialogResult.OK;
                }
                else if (this._buttons == MessageBoxButtons.OKCancel)
                {
                    this.Result = DialogResult.OK;
                }
                else if (this._buttons == MessageBoxButtons.YesNo)
                {
                    this.Result = DialogResult.Yes;
                }
            }
            else
            {
                // Redraws so the title shows the new remaining seconds.
                this.Refresh();
            }
        }

        /// <summary>
        /// Silent expiry differs from the countdown: OKCancel gives Cancel, YesNo gives No,
        /// YesNoCancel gives Cancel, and RetryCancel gets no result.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            IsTimeOut = true;
            timer.Enabled = false;
            timer.Tick -= new EventHandler(this.timer_Tick);
            if (this._buttons == MessageBoxButtons.OK)
            {
                this.Result = DialogResult.OK;
            }
            else if (this._buttons == MessageBoxButtons.OKCancel)
            {
                this.Result = DialogResult.Cancel;
            }
            else if (this._buttons == MessageBoxButtons.YesNo)
            {
                this.Result = DialogResult.No;
            }
            else if (this._buttons == MessageBoxButtons.YesNoCancel)
            {
                this.Result = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// 更新显示的文字内容
        /// </summary>
        /// <param name="text"></param>
        /// <param name="title"></param>
        public static void Update(IMessagePopup box, String text, String title)
        {
            // A null box is ignored; the font fitted in the constructor is kept for the new text.
            if (box != null)
            {
                box._title = title;
                box._message = text;
                box.Refresh();
            }
        }

        /// <summary>
        /// Taps go through the same overrides that set Result, so tapping a button and confirming
        /// give the same outcome.
        /// </summary>
        private void btnDone_Click(object sender, EventArgs e)
        {
            this.FormEnterTapped();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.FormEscapeTapped();
        }

        #region Methods

        /// <summary>
        /// Empty body, so the base class's activation handling never runs.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {            
            // Everything is drawn into an off-screen bitmap first and copied to the form with one
            // DrawImage.
            using (Bitmap bmp = new Bitmap(this.Width, this.Height))
            using (Graphics bmpGraphics = Graphics.FromImage(bmp))
            {
                bmpGraphics.Clear(this.BackColor);
                // The background image covers the 480x240 area above the button strip at y 240.
                Rectangle imgRect = new Rectangle(0, 1, 480, 240);
                GraphicsHelper.DrawImageWithDefaultColorKey(bmpGraphics, ImagesManager.Message.PopBbackground, imgRect);
                Rectangle titleRect = new Rectangle(20, 0, this.Width - 40, Title_Height);
                using (StringFormat stringFormat = new StringFormat())
                {
                    string titleStr = this._title;
                    if (this._timeLabelVisible)
                    {
                        // In countdown mode the seconds are appended, e.g. "Alert (3s)", or shown
                        // alone as "(3s)" when there is no title.
                        if (!string.IsNullOrEmpty(this._title))
                            titleStr = string.Format("{0} ({1}s)", this._title, this._timeout / 1000);
                        else
                            titleStr = string.Format("({0}s)", this._timeout / 1000);
                    }
                    if (!string.IsNullOrEmpty(titleStr))
                    {
                        stringFormat.Alignment = StringAlignment.Center;
                        stringFormat.LineAlignment = StringAlignment.Center;
                        using (Font font = new Font("Lucida Sans Unicode", 18f, FontStyle.Bold))
                        using (Brush textBrush = new SolidBrush(this.ForeColor))
                            bmpGraphics.DrawString(titleStr, font, textBrush, titleRect, stringFormat);
                    }
                }

                if (bmp != null)
                {
                    // The icon sits at (10, 80), left of the message area that starts at x 90.
                    Rectangle imgRectangle = new Rectangle(10, 80, 60, 60);
                    GraphicsHelper.DrawImageWithDefaultColorKey(bmpGraphics, infoImage, imgRectangle);
                }

                if (!string.IsNullOrEmpty(this._message))
                {
                    using (StringFormat stringFormat = new StringFormat())
                    {
                        stringFormat.Alignment = StringAlignment.Near;
                        stringFormat.LineAlignment = StringAlignment.Near;
                        // NoClip lets text that still doesn't fit draw past the rectangle instead
                        // of being cut off.
                        stringFormat.FormatFlags = StringFormatFlags.NoClip;

                        using (Brush textBrush = new SolidBrush(Resources.ThemesManager.Theme.MsgBoxMsgClr))
                            bmpGraphics.DrawString(this._message, this._messageFont, textBrush, this._messageRectangle, stringFormat);
                    }
                }

                Pen borderPen = new Pen(Color.White, 2);
                borderPen.Dispose();

                Pen splitPen = new Pen(Color.White, 1);
                splitPen.Dispose();              

                e.Graphics.DrawImage(bmp, 0, 0);
            }
        }

        /// <summary>
        /// Left empty: OnPaint covers every pixel from the bitmap, so no separate background pass
        /// is needed.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Stops a pending timeout first so it cannot overwrite the choice; OK and OKCancel give
        /// OK, YesNo and YesNoCancel give Yes, and RetryCancel gives Retry.
        /// </summary>
        protected override void FormEnterTapped()
        {
            if (timer.Enabled)
            {
                timer.Enabled = false;
                timer.Tick -= new EventHandler(this.timer_Tick);
            }
            if ((this._buttons == MessageBoxButtons.OK) ||
                (this._buttons == MessageBoxButtons.OKCancel))
                this.Result = DialogResult.OK;
            else if ((this._buttons == MessageBoxButtons.YesNo) ||
                (this._buttons == MessageBoxButtons.YesNoCancel))
                this.Result = DialogResult.Yes;
            else if (this._buttons == MessageBoxButtons.RetryCancel)
                this.Result = DialogResult.Retry;
        }

        /// <summary>
        /// An OK-only popup gets no result here; the other button sets map to Cancel or No.
        /// </summary>
        protected override void FormEscapeTapped()
        {
            if (timer.Enabled)
            {
                timer.Enabled = false;
                timer.Tick -= new EventHandler(this.timer_Tick);
            }
            if (this._buttons == MessageBoxButtons.OKCancel)
                this.Result = DialogResult.Cancel;
            else if ((this._buttons == MessageBoxButtons.YesNo) ||
                (this._buttons == MessageBoxButtons.YesNoCancel))
                this.Result = DialogResult.No;
            else if (this._buttons == MessageBoxButtons.RetryCancel)
                this.Result = DialogResult.Cancel;
        }

        #endregion

        /// <summary>
        /// Besides the container, this releases the fitted message font and the timer and clears
        /// the message.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            if (disposing)
            {
                if (this._messageFont != null)
                {
                    this._messageFont.Dispose();
                    this._messageFont = null;
                }
                this._message = string.Empty;
                if (this.timer != null)
                {
                    this.timer.Dispose();
                    this.timer = null;
                }
            }
            base.Dispose(disposing);
        }

        #region 代码优化

        private IContainer components = null;

        /// <summary>
        /// Defaults: two 240x60 buttons on the y 240 row in a 480x301 borderless form; the
        /// constructor then adjusts them for the chosen buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnDone = new ucButton();
            this.btnCancel = new ucButton();
            this.SuspendLayout();

            this.btnDone.Font = new Font("Lucida Sans Unicode", 16F, FontStyle.Bold);
            this.btnDone.LocalizableTextKeyword = "Done";
            this.btnDone.Location = new Point(0, 240);
            this.btnDone.Name = "btnDone";
            this.btnDone.Size = new Size(240, 60);
            this.btnDone.TabIndex = 2;
            this.btnDone.Text = "Done";
            this.btnDone.TransParent = false;
            this.btnDone.IsDefaultColorKey = false;
            this.btnDone.Tapped += new EventHandler(this.btnDone_Click);

            this.btnCancel.Font = new Font("Lucida Sans Unicode", 16F, FontStyle.Bold);
            this.btnCancel.LocalizableTextKeyword = "Cancel";
            this.btnCancel.Location = new Point(240, 240);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(240, 60);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.TransParent = false;
            this.btnCancel.IsDefaultColorKey = false;
            this.btnCancel.Tapped += new EventHandler(this.btnCancel_Click);

            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.btnDone);
            this.Controls.Add(this.btnCancel);
            this.ClientSize = new Size(480, 301);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "IMessagePopup";
            this.Text = "IMessagePopup";
            this.ResumeLayout(false);
        }
        #endregion

    }
}
