/*
 * Shows a modal box, anchored to the bottom of the screen, with a title, a message and an Abort
 * button while a callback runs on a thread-pool thread, then closes with that callback's result.
 * Show builds the form and stores the callback before ShowDialog, OnLoad queues the callback, and
 * the worker and the Abort button each write the shared int result field. A 200 ms UI timer polls
 * that field and, once it leaves -1, turns it into the form's DialogResult, which ends ShowDialog.
 * The constructor measures the message once and, if it is too tall, grows its rectangle and
 * shrinks its font for OnPaint.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Drawing;
using SOLVIZA.Windows.Forms;

using XmasCE.OS;


namespace SOLVIZA.UI.Components.Components
{
	public class IWaitingMessageBox : SOLVIZA.Windows.Forms.ucForm
	{
        /// <summary>
        /// Work run off the UI thread whose return value becomes the dialog result; it receives the
        /// box, through which it can read CancellationPending.
        /// </summary>
        public delegate DialogResult BackgroundCallback(IWaitingMessageBox messageBox);

		#region Setup methods

		private System.ComponentModel.IContainer components = null;
	    protected SOLVIZA.Windows.Forms.ucButton btnAbort;
		private SOLVIZA.Windows.Forms.ucAnimation animationBox;
		
		/// <summary>
		/// This constructor skips InitializeComponent, so btnAbort, animationBox and timer stay
		/// null.
		/// </summary>
		protected IWaitingMessageBox()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IWaitingMessageBox"/> class.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="title">The title.</param>
		public IWaitingMessageBox(string text, string title)
		{
			InitializeComponent();

			SOLVIZA.Windows.Forms.GraphicsHelper.NotifyActivedFormWeakened();

			StatusBarVisible = false;

			SuspendLayout();

			BackColor = ThemesManager.Theme.MenuItemBackClr;
			ForeColor = Color.White;

			_title = title;
			_message = text;
			_messageFont = new Font(Font.Name, 14, FontStyle.Bold);

			if(!string.IsNullOrEmpty(_message))
			{
				// The message is measured against the 340 px wide rectangle. Above 280 px the
				// rectangle is stretched, and only above the screen height minus 200 is the font
				// shrunk in 0.5 pt steps. Example: on a 640 px screen the limit is 440, so a 500
				// px message is remeasured at 14, 13.5, 13 and so on, and the rectangle takes the
				// first height that fits, or the last one measured if none does.
				Size size = Native.MeasureString(Handle, _message, _messageRectangle, _messageFont);
                if (size.Height > _messageRectangle.Height)
                {
                    if (size.Height > Screen.PrimaryScreen.Bounds.Height - 200)
                    {
                        for (float i = _messageFont.Size; i > 0; i = (i - 0.5f))
                        {
                            Font tmp = new Font(_messageFont.Name, i, _messageFont.Style);
                            // The previous font is disposed before it is replaced, so each step
                            // leaves only one live font.
                            _messageFont.Dispose();
                            _messageFont = tmp;
                            size = Native.MeasureString(Handle, _message, _messageRectangle, _messageFont);
                            if (size.Height <= Screen.PrimaryScreen.Bounds.Height - 200)
                            {
                                break;
                            }
                        }
                    }
                    _messageRectangle.Height = size.Height;
                }
			}

			// The form sits at the bottom-left of the primary screen, with the button along the
			// form's bottom edge.
			Left = 0;
            Top = Screen.PrimaryScreen.Bounds.Height - this.Height;
			btnAbort.Top = Height - btnAbort.Height;

            btnAbort.Image = ImagesManager.Message.PopBtn_480w;
            btnAbort.ActiveImage = ImagesManager.Message.PopBtn_480w_Active;
            btnAbort.TextImageRelationStyle = TextImageRelationStyle.Default;

			ResumeLayout(false);

			InterceptHomeKey = true;
		}

		#endregion

		#region Fields

		protected string _title = string.Empty;
		protected string _message = string.Empty;

		/// <summary>
		/// Message area in client coordinates, to the right of the 60 px animation at x 25. The
		/// constructor may change its Height.
		/// </summary>
		private Rectangle _messageRectangle = new Rectangle(105, 120, 340, 280);
        private Font _messageFont = null;

        private BackgroundCallback _callBack = null;


		#endregion

		/// <summary>
		/// Gets or sets a value indicating whether [cancellation pending].
		/// </summary>
		/// <value><c>true</c> if [cancellation pending]; otherwise, <c>false</c>.</value>
		public bool CancellationPending
		{
			get
			{
				return cancellationPending;
			}
			private set
			{
				cancellationPending = true;
			}
		}
		private bool cancellationPending = false;

        #region UI - Events

        protected virtual void btnAbort_OnTap(object sender, EventArgs e)
        {
            CancellationPending = true;
            result = (int)DialogResult.Abort;
        }

        /// <summary>
        /// -1 means no outcome yet. The worker thread and the Abort handler write it, and
        /// timer_Tick reads it on the UI thread.
        /// </summary>
        private int result = -1;

        protected override void OnLoad(EventArgs e)
        {
            if (_callBack != null)
            {
                // If Abort was tapped before the worker starts, the callback is skipped and Abort
                // is stored. Once the callback runs, only the callback itself can react to the
                // flag.
                WaitCallback callBack = (state) =>
                {
                    DialogResult result = DialogResult.Abort;
                    if (!CancellationPending)
                        result = _callBack(this);
                    this.result = (int)result;
                };
                ThreadPool.QueueUserWorkItem(callBack);
            }
            base.OnLoad(e);
        }

        #endregion

		#region Methods

		/// <summary>
		/// Shows the specified text.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="caption">The caption.</param>
		/// <param name="callback">The work to run in the background.</param>
        /// <returns>The dialog result.</returns>
        public static DialogResult Show(string text, string caption, BackgroundCallback callback)
		{
            IWaitingMessageBox mb = new IWaitingMessageBox(text, caption);
            // This must be set before ShowDialog, because OnLoad reads it while the form is being
            // shown.
            mb._callBack = callback;

            // ShowDialog blocks until timer_Tick assigns DialogResult, so the timer must be
            // running first.
            mb.timer.Enabled = true;
            DialogResult r = mb.ShowDialog();

            mb.Dispose();
            return r;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			// Everything is composed in an off-screen bitmap and copied to the screen with one
			// DrawImage.
			Bitmap bmp = new Bitmap(Width, Height);
			Graphics tmp = Graphics.FromImage(bmp);
			tmp.Clear(ThemesManager.Theme.FormBackColor);

			Rectangle titleRect = new Rectangle(20, 0, Width - 40, 55);
			GraphicsHelper.DrawImageWithDefaultColorKey(tmp, ImagesManager.Message.ISplashBackground, ClientRectangle);

			StringFormat strFormat = new StringFormat();
			
			if (!string.IsNullOrEmpty(_title))
			{
				strFormat.Alignment = StringAlignment.Center;
				strFormat.LineAlignment = StringAlignment.Center;
				Font titleFont = new Font("Lucida Sans Unicode", 18, FontStyle.Bold);
				Brush titleBrush = new SolidBrush(Color.White);
				tmp.DrawString(_title, titleFont, titleBrush, titleRect, strFormat);
				titleFont.Dispose();
				titleBrush.Dispose();
			}

			if (!string.IsNullOrEmpty(_message))
			{
				strFormat.Alignment = StringAlignment.Near;
				strFormat.LineAlignment = StringAlignment.Near;
				// With NoWrap, lines break only at newlines in the message.
				strFormat.FormatFlags = StringFormatFlags.NoWrap;
				Brush msgBrush = new SolidBrush(ThemesManager.Theme.WaitingMsgBoxMsgClr);
				tmp.DrawString(_message, _messageFont, msgBrush, _messageRectangle, strFormat);
				msgBrush.Dispose();
			}

			g.DrawImage(bmp, 0, 0);
			tmp.Dispose();
			bmp.Dispose();
			strFormat.Dispose();
		}

		/// <summary>
		/// Left empty, since OnPaint covers the whole client area with its bitmap.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		/// <summary>
		/// Enter behaves like tapping Abort. Escape, below, does nothing.
		/// </summary>
		protected override void FormEnterTapped()
		{
			btnAbort_OnTap(null, null);
		}

		protected override void FormEscapeTapped()
		{
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
		}

        /// <summary>
        /// After Abort, the first tick closes the box even while the callback is still running, and
        /// a later write by the worker is not read.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (result == -1)
                return;

            timer.Enabled = false;

            // Any stored value not defined in DialogResult, such as 99, falls back to Abort.
            if (Enum.IsDefined(typeof(DialogResult), result))
                DialogResult = (DialogResult)result;
            else
                DialogResult = DialogResult.Abort;

            // The handler is unhooked, so no later tick changes the result.
            timer.Tick -= new EventHandler(timer_Tick);
        }

        #endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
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

				if (timer != null)
				{
					timer.Dispose();
					timer = null;
				}
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.btnAbort = new SOLVIZA.Windows.Forms.ucButton();
			this.animationBox = new SOLVIZA.Windows.Forms.ucAnimation();
            this.timer = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			// 
			// btnAbort
			// 
			this.btnAbort.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Bold);
			this.btnAbort.LocalizableTextKeyword = "Abort";
			this.btnAbort.Location = new System.Drawing.Point(0, 160);
			this.btnAbort.Name = "btnAbort";
			this.btnAbort.Size = new System.Drawing.Size(480, 60);
			this.btnAbort.TabIndex = 3;
			this.btnAbort.Text = "Abort";
			this.btnAbort.TransParent = false;
			this.btnAbort.IsDefaultColorKey = false;
			this.btnAbort.Tapped += new System.EventHandler(this.btnAbort_OnTap);
			// 
			// animationBox
			// 
			this.animationBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
			this.animationBox.Location = new System.Drawing.Point(25, 120);
			this.animationBox.Name = "animationBox";
			this.animationBox.Size = new System.Drawing.Size(60, 60);
			this.animationBox.TabIndex = 4;
			// 
            // timer
            // 
            this.timer.Interval = 200;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// IWaitingMessageBox
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(480, 360);
			this.Controls.Add(this.animationBox);
			this.Controls.Add(this.btnAbort);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "IWaitingMessageBox";
			this.Text = "SOLVIZA_Setup_WaitingMessageBox";
			this.ResumeLayout(false);

		}

        private System.Windows.Forms.Timer timer;
	}
}
