/*
 * Shows a modal progress dialog while the SDC module starts on its own thread. OnLoad registers
 * UpdateSDCStartingUpInfo as the module's callback and starts the thread. The callback marshals
 * each notification onto the UI thread with Invoke, where it updates the progress bar and the step
 * messages and sets DialogResult to close the form. The cancel button raises IsUserCancel, which
 * the next callback hands back to the module through its ref parameter. A one-second timer then
 * counts down and aborts the starting thread if the form has not closed by then. OnPaint draws the
 * accumulated messages as a vertical list of steps, with the last one highlighted as the current
 * step.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using SOLVIZA.Windows.Forms;
using SOLVIZA.SDCControls.DrawLayoutListItem;
using XmasCE.OS;
using XmasCE.IO.Log;
using System.Threading;
using System.ComponentModel;

using SOLVIZA.SDCControls.Resources;
using SOLVIZA.Resources;
using SDCModule;
using SOLVIZA.UI.Components.PopupForms;
using System.Drawing.Drawing2D;

namespace SOLVIZA.SDCControls.Forms
{
    public class SDCConnectingForm : ucForm
    {
        #region -----Members-----

        private SDCModule.SDCModule sdcModule = null;
        /// <summary>
        /// CloseMonitor decrements this once per one-second tick after cancel. The post-decrement
        /// test first succeeds when the value before decrement is -1, which happens on the 22nd
        /// tick: 21 ticks bring it from 20 down to -1.
        /// </summary>
        private int closeCount = 20;

        private System.Drawing.Color TitleBackColor;
        /// <summary>
        /// Each entry is painted as one step, in order, and the last entry is the current step.
        /// OnPaint indexes this list directly, so it must never be empty, and the constructor
        /// always adds at least one entry.
        /// </summary>
        private List<string> messages = new List<string>();

        private ucPictureBox picMsgIcon;
        private ucButton btnCancel;
        private ucProgressBar progressBar;
        private ucAnimation animationBox;

        private string _title = string.Empty;
        private string _message = string.Empty;
        /// <summary>
        /// Used only to measure the message when choosing the font size. OnPaint lays messages out
        /// in its own rectangle.
        /// </summary>
        private System.Drawing.Rectangle _messageRectangle = new System.Drawing.Rectangle(40, 200, 460, 280);
        private Font _messageFont = null;
        private MessageBoxIcon icon;

        private System.Windows.Forms.Timer closeTimer;

        private Thread sdcModuleStartingThread = null;

        private DialogResult buttonClickResult = DialogResult.None;
        
        /// <summary>
        /// Set by the cancel button and copied into the callback's ref parameter, so the module
        /// learns of the cancel on its next notification.
        /// </summary>
        public bool IsUserCancel { get; set; }
        /// <summary>
        /// Raised just before the starting thread is aborted.
        /// </summary>
        public bool IsTerminateThread { get; protected set; }

        #endregion

        bool deviceExistFlag = false;
        /// <summary>
        /// Makes UpdateDisplayMessage append its step at most once.
        /// </summary>
        bool updateFlag = false;

        #region -----Constructors-----

        public SDCConnectingForm(SDCModule.SDCModule sdcInstance, bool isDeviceExist)
        {
            sdcModule = sdcInstance;

            // Clear StatusBar, no reissue all the time.
            this.StatusBarVisible = false;
            GraphicsHelper.NotifyActivedFormWeakened();

            InitializeComponent();
            this.SuspendLayout();

            Location = new Point(0, 120);

            this.buttonClickResult = DialogResult.None;
            this.TitleBackColor = ThemesManager.Theme.SplashingBoxBackClr;
            this.BackColor = ThemesManager.Theme.MenuItemBackClr;
            this.ForeColor = ThemesManager.Theme.SplashingBoxForeClr;
            this.picMsgIcon.ImageDrawingMode = ImageDrawingMode.FillParent;

            _title = SDCControlResourceManager.GetString("SDC_HART_Setup");

            // Without a device there is one step, connecting. With a device there are two:
            // connecting, then reading critical parameters as the current step.
            deviceExistFlag = isDeviceExist;
            if (!isDeviceExist)
            {
                _message = SDCControlResourceManager.GetString("SDC_Connecting_Message");
                this.messages.Add(_message);
            }
            else
            {
                this._message = SDCControlResourceManager.GetString("SDC_ReadCriticalParams");
                this.messages.Add(SDCControlResourceManager.GetString("SDC_Connecting_Message"));
                this.messages.Add(_message);
            }
            // Change the button image
            this.btnCancel.Image = ImagesManager.Message.PopBtn_480w;
            this.btnCancel.ActiveImage = ImagesManager.Message.PopBtn_480w_Active;
            this.btnCancel.TransParent = false;
            this.btnCancel.TextImageRelationStyle = TextImageRelationStyle.TextUnderImage;
            // The message font starts at 14pt bold. The block below may replace it with a smaller
            // size.
            this._messageFont = new Font(this.Font.Name, 14, FontStyle.Bold);
            if (!String.IsNullOrEmpty(this._message))
            {
                // Compute the message' height to fit the parent's height.
                Size msgSize = Native.MeasureString(this.Handle, this._message, this._messageRectangle, this._messageFont);
                // Shrinking happens only when the text is taller than the 280-pixel rectangle and
                // also taller than the screen height minus 200.
                if (msgSize.Height > this._messageRectangle.Height)
                {
                    if (msgSize.Height > Screen.PrimaryScreen.Bounds.Height - 200)
                    {
                        // The loop starts at the current size, so its first pass recreates a 14pt
                        // font, then tries 13.5, 13 and so on. Each pass disposes the previous
                        // font. It stops when the measured height is at most the screen width
                        // minus 200, or when the size reaches 0.
                        float size = this._messageFont.Size;
                        while (size > 0)
                        {
                            Font curFont = new Font(this._messageFont.Name, size, this._messageFont.Style);
                            this._messageFont.Dispose();
                            this._messageFont = curFont;

                            // Compute the message size once more to check whether it is suitable to show.
                            msgSize = Native.MeasureString(this.Handle, this._message, this._messageRectangle, this._messageFont);
                            if (msgSize.Height <= Screen.PrimaryScreen.Bounds.Width - 200)
                            {
                                break;
                            }

                            size -= 0.5f;
                        }

                    }
                }
            }
            else
            {
                // Centres the animation only when there is no message text.
                animationBox.Left = (this.Width - animationBox.Width) / 2;
                animationBox.Top = (this.Height - animationBox.Height) / 2;
            }

            // The cancel button sits at the bottom edge and is centred horizontally.
            this.btnCancel.Top = this.Height - this.btnCancel.Height;
            this.btnCancel.LocalizableTextKeyword = "Cancel";
            this.btnCancel.Visible = true;
            this.btnCancel.Left = (this.Width - this.btnCancel.Width) / 2;

            // The timer is created idle. The cancel handler attaches CloseMonitor and enables it.
            closeTimer = new System.Windows.Forms.Timer();

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Lays out a borderless 480 x 680 form holding the animation, icon, cancel button and
        /// progress bar. The icon starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.picMsgIcon = new SOLVIZA.Windows.Forms.ucPictureBox();
            this.btnCancel = new SOLVIZA.Windows.Forms.ucButton();
            this.progressBar = new ucProgressBar();
            this.animationBox = new ucAnimation();
            this.SuspendLayout();
            // 
            // animationBox
            // 
            this.animationBox.Location = new System.Drawing.Point(210, 120);
            this.animationBox.Name = "animationBox";
            this.animationBox.Size = new System.Drawing.Size(60, 60);
            this.animationBox.TabIndex = 1;
            this.animationBox.Visible = true;
            this.animationBox.BackColor = SOLVIZA.Resources.ThemesManager.Theme.SplashingBoxWorkspaceBackClr;
            // 
            // picMsgIcon
            // 
            this.picMsgIcon.Image = global::SOLVIZA.Resources.ImagesManager.Message.Info;
            this.picMsgIcon.Location = new System.Drawing.Point(210, 120);
            this.picMsgIcon.Name = "picMsgIcon";
            this.picMsgIcon.Size = new System.Drawing.Size(60, 60);
            this.picMsgIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.picMsgIcon.TabIndex = 3;
            this.picMsgIcon.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F, System.Drawing.FontStyle.Bold);
            this.btnCancel.LocalizableTextKeyword = "Cancel";
            this.btnCancel.Location = new System.Drawing.Point(0, 222);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(480, 60);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.TransParent = false;
            this.btnCancel.IsDefaultColorKey = false;
            this.btnCancel.BackColor = SOLVIZA.Resources.ThemesManager.Theme.SplashingBoxBackClr;
            this.btnCancel.Tapped += new EventHandler(btnCancel_Click);
            this.btnCancel.Enabled = true;
            // 
            // progressBar
            // 
            this.progressBar.DisplayFormat = SOLVIZA.Windows.Forms.DisplayFormat.Percentage;
            this.progressBar.Location = new System.Drawing.Point(30, 470);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(420, 30);
            this.progressBar.TabIndex = 2;
            this.progressBar.TransParent = true;
            this.progressBar.TransParentColor = SOLVIZA.Resources.ThemesManager.Theme.MenuItemBackClr;
            this.progressBar.BackColor = SOLVIZA.Resources.ThemesManager.Theme.MsgBoxWorkspaceBackClr;
            this.progressBar.ProgressBar = global::SOLVIZA.Resources.ImagesManager.Setup.ProgressBarGreenBack;
            this.progressBar.ProgressBarSolid = global::SOLVIZA.Resources.ImagesManager.Setup.ProgressBarGreen;
            // 
            // SDCConnectingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 680);
            this.Controls.Add(this.animationBox);
            this.Controls.Add(this.picMsgIcon);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SDCConnectingForm";
            this.Text = "SDCConnectingForm";
            this.ResumeLayout(false);
        }

        #endregion

        #region -----Event Handlers-----

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Once the module reports Complete, for example after a start failure has relabelled
            // the button Done, a tap just closes the form with Cancel. Otherwise it starts the
            // cancel sequence.
            if (sdcModule != null && sdcModule.SDCModuleState == SDCModuleOperatingState.Complete)
            {
                this.DialogResult = DialogResult.Cancel;
            }
            else
            {
                this.IsUserCancel = true;
                _title = SDCControlResourceManager.GetString("SDC_Disconnect_Title");
                _message = SDCControlResourceManager.GetString("SDC_Disconnect_Message");
                this.messages.Add(_message);
                // The button is disabled so the cancel sequence runs once. The disconnect message
                // becomes the current step, and the timer starts the forced-close countdown.
                this.btnCancel.Enabled = false;
                picMsgIcon.Image = global::SOLVIZA.Resources.ImagesManager.Message.Error;
                picMsgIcon.Visible = true;
                progressBar.Visible = false;
                animationBox.Visible = true;
                closeTimer.Tick += new EventHandler(CloseMonitor);
                closeTimer.Interval = 1000;
                closeTimer.Enabled = true;
                this.Refresh();
            }
        }

        protected void CloseMonitor(object sender, EventArgs e)
        {
            // For example, counting from 20, this branch first runs on the 22nd tick, about 22
            // seconds after cancel.
            if (closeCount-- < 0)
            {
                LogHelper.WriteFatal(this.GetType(), "SDCConnectingForm no response, will force starting thread terminated");
                if (this.sdcModuleStartingThread != null)
                {
                    this.IsTerminateThread = true;
                    try
                    {
                        // Any exception from Abort is logged. The finally block sets DialogResult
                        // to Cancel in every case, which closes the modal form.
                        this.sdcModuleStartingThread.Abort();
                        this.sdcModuleStartingThread = null;
                    }
                    catch (System.Exception ex)
                    {
                        LogHelper.WriteFatal(this.GetType(), string.Format("SDCConnectingForm terminate thread got exception {0}", ex.ToString()));
                    }
                    finally
                    {
                        LogHelper.WriteFatal(this.GetType(), "SDCConnectingForm terminate thread over");
                        this.DialogResult = DialogResult.Cancel;
                    }
                }
                else
                {
                    LogHelper.WriteFatal(this.GetType(), "SDCConnectingForm starting thread is null");
                    this.DialogResult = DialogResult.Cancel;
                }
            }
        }

        /// <summary>
        /// The callback is registered before the thread starts, so no notification is missed. If
        /// the module is missing or the thread fails to start, the form closes at once.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (sdcModule != null)
            {
                sdcModule.SDCModuleOperatingInfo = new SDCModuleOperatingInfoEventHandler(UpdateSDCStartingUpInfo);
                if (!sdcModule.RunStartSDCModuleThread())
                {
                    LogHelper.WriteFatal(this.GetType(), "SDCConnectingForm start SDCModuleThread failed");
                    this.Close();
                }
            }
            else
            {
                LogHelper.WriteFatal(this.GetType(), "SDCConnectingForm OnLoad no SDCModule");
                this.Close();
            }
        }

        private void UpdateDisplayMessage()
        {
            // Runs at most once, because updateFlag is raised on the first call.
            if (!this.updateFlag)
            {
                updateFlag = true;

                // Appends the critical-parameters step only if it is not already the current
                // message, which it already is when a device existed at construction.
                if (_message != SDCControlResourceManager.GetString("SDC_ReadCriticalParams"))
                {
                    UIHelper.UIThread(this, delegate()
                    {
                        _message = SDCControlResourceManager.GetString("SDC_ReadCriticalParams");
                        this.messages.Add(_message);
                    },
                    delegate()
                    {
                    });
                }
            }
        }

        #endregion

        #region -----Override Methods-----

        /// <summary>
        /// Everything is drawn to an off-screen bitmap, which is then copied to the screen in one
        /// call.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Color moveColor = ThemesManager.Theme.FormBackColor;
            Bitmap bmp = new Bitmap(this.Width, this.Height);

            Graphics g = Graphics.FromImage(bmp);
            g.Clear(moveColor);

            // Title
            Rectangle titleRectangle = new Rectangle(20, 20, this.Width - 40, 40);
            Rectangle messageRectangle = new Rectangle(40, 240, 460, 280);
            GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.Message.ISplashBackgroundNoLine, this.ClientRectangle);
            StringFormat format = new System.Drawing.StringFormat();
            // The title is centred in a 40-pixel band, with a white rule under it at y = 80.
            if (!String.IsNullOrEmpty(_title))
            {
                format.Alignment = System.Drawing.StringAlignment.Center;
                format.LineAlignment = System.Drawing.StringAlignment.Center;

                Font titleFont = new Font("Lucida Sans Unicode", 18, FontStyle.Bold);
                Brush titleBrush = new SolidBrush(Color.White);
                g.DrawString(_title, titleFont, titleBrush, titleRectangle, format);
                Pen linePen = new Pen(Color.White, 2.0f);
                g.DrawLine(linePen, 0, 80, 480, 80);
                linePen.Dispose();
                titleBrush.Dispose();
                titleFont.Dispose();
            }

            int i = 0;
            format.Alignment = System.Drawing.StringAlignment.Near;
            format.LineAlignment = System.Drawing.StringAlignment.Near;
            format.FormatFlags = StringFormatFlags.NoClip;
            Brush fontBrush = new SolidBrush(ThemesManager.Theme.SplashingBoxMsgClr);

            Rectangle circleRectangle = new Rectangle(10, 240, 20, 20);
            Rectangle borderRect = new Rectangle(10, 240, 20, 20);
            // Shrinking the 20 x 20 circle by 5 on each side leaves a 10 x 10 dot at its centre.
            borderRect.Inflate(-5, -5);
            Pen boardOutPen = new Pen(ThemesManager.Theme.FinishTextClr, 2.0f);
            Brush boardFillBrush = new SolidBrush(ThemesManager.Theme.FinishTextClr);
            Pen boardOutPenLastLine = new Pen(Color.White, 2);
            Brush boardFillBrushLastLine = new SolidBrush(Color.White);
            // Every earlier step gets a circle and dot in the finish colour and a connector line
            // down to the next circle, and each row is 60 pixels below the last. For example, with
            // two messages the first circle is at y 240 with a connector from 260 to 300, and the
            // second is drawn at y 300.
            if (messages.Count > 1)
            {
                for (; i < messages.Count - 1; i++)
                {
                    g.DrawEllipse(boardOutPen, circleRectangle);
                    g.FillEllipse(boardFillBrush, borderRect);
                    g.DrawLine(boardOutPen, 20, 260 + i * 60, 20, 260 + i * 60 + 40);
                    g.DrawString(messages[i], _messageFont, boardFillBrush, messageRectangle, format);
                    circleRectangle.Y += 60;
                    borderRect.Y += 60;
                    messageRectangle.Location = new Point(messageRectangle.Location.X, messageRectangle.Location.Y + 60);
                }
            }
            // After the loop, i indexes the last message, which is drawn in white as the current
            // step. With a single message the loop is skipped and message 0 is drawn here.
            g.DrawEllipse(boardOutPenLastLine, circleRectangle);
            g.FillEllipse(boardFillBrushLastLine, borderRect);
            g.DrawString(messages[i], _messageFont, boardFillBrushLastLine, messageRectangle, format);

            e.Graphics.DrawImage(bmp, 0, 0);

            fontBrush.Dispose();
            boardOutPen.Dispose();
            boardFillBrush.Dispose();
            boardOutPenLastLine.Dispose();
            boardFillBrushLastLine.Dispose();
            format.Dispose();
            g.Dispose();
            bmp.Dispose();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Used for SDCModule UpdateSDCStartingUpInfo call back. Notification from target, update progress status.
        /// </summary>
        public void UpdateSDCStartingUpInfo(uint errorCode, uint warningCode, uint progress, ref bool isUserCancel, SDCModule.SDCModuleOperatingState state)
        {
            isUserCancel = this.IsUserCancel;

            // Use this.Invoke to update the UI message for threadsafe
            this.Invoke(new MethodInvoker(delegate()
            {
                if (!IsDisposed)
                {
                    // start complete
                    if (state == SDCModuleOperatingState.Complete)
                    {
                        // A start failure shows the error icon and the error text as a new step,
                        // and relabels the button Done. Because the module is then Complete, the
                        // next tap closes the form through btnCancel_Click.
                        if (errorCode != 0)
                        {
                            picMsgIcon.Image = ImagesManager.Message.Error;
                            picMsgIcon.Visible = true;
                            animationBox.Visible = false;
                            _title = SDCControlResourceManager.GetString("SDC_Start_Failed_Title");
                            _message = SDCControlResourceManager.GetSDCModuleErrorString(errorCode);
                            this.messages.Add(_message);
                            buttonClickResult = System.Windows.Forms.DialogResult.Cancel;
                            btnCancel.LocalizableTextKeyword = "Done";
                            btnCancel.Enabled = true;
                            progressBar.Visible = false;
                            LogHelper.WriteFatal(this.GetType(), string.Format("SDCConnectingForm start failed with message {0}", this._message));
                        }
                    }

                    // start update progress
                    if (state == SDCModuleOperatingState.Start)
                    {
                        // While not cancelled, a warning takes precedence over an error, and
                        // progress is applied only when neither is set.
                        if (!this.IsUserCancel)
                        {
                            if (warningCode != 0)
                            {
                                animationBox.Visible = true;
                                GlobalPopupManager.ShowMessagePopup(
                                    SDCControlResourceManager.GetSDCModuleWarningString(warningCode),
                                    SDCControlResourceManager.GetString("SDC_DDFile_Title"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                            }
                            else if (errorCode != 0)
                            {
                                GlobalPopupManager.ShowMessagePopup(
                                    SDCControlResourceManager.GetSDCModuleErrorString(errorCode),
                                    SDCControlResourceManager.GetString("SDC_DDFile_Title"),
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                                progressBar.Visible = false;
                                LogHelper.WriteFatal(this.GetType(), string.Format("SDCConnectingForm start failed with message {0}", SDCControlResourceManager.GetSDCModuleErrorString(errorCode)));
                            }
                            else if (progress != 0 && (progress > progressBar.Value || progress >= 84))
                            {
                                // Progress has two phases. Values 1 to 83 are scaled by about
                                // 100/84, so 42 gives 50. Exactly 84 adds the critical-parameters
                                // step and resets the bar to 5. Above 84, the excess is scaled by
                                // 100/16, so 92 gives 50 and 100 gives 100.
                                if (progress == 84)
                                {
                                    UpdateDisplayMessage();
                                    progressBar.Value = 5;
                                }
                                else
                                {
                                    if (progress < 84)
                                    {
                                        progressBar.Value = 1.1904762f * progress;
                                    }
                                    else if (progress > 84)
                                    {
                                        progressBar.Value = 6.25f * (progress - 84);
                                    }
                                }
                            }
                        }
                    }

                    // start success, set the form DialogResult to OK
                    if (state == SDCModuleOperatingState.Setup)
                    {
                        // A successful start fills the bar and sets DialogResult to OK, which
                        // closes the modal form.
                        progressBar.Value = 100;
                        this.DialogResult = DialogResult.OK;
                    }

                    // Repaints so new messages and the title appear at once.
                    Refresh();
                }
            }
            )
            );
        }

        #endregion Methods

        #region Overrides

        protected override void OnClosing(CancelEventArgs e)
        {
            // Stops the countdown so CloseMonitor does not fire while the form closes.
            closeTimer.Enabled = false;
            base.OnClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Fields are set to null after disposal, so a second Dispose call skips them.
            if (closeTimer != null)
            {
                closeTimer.Enabled = false;
                closeTimer.Dispose();
                closeTimer = null;
            }

            if (this._messageFont != null)
            {
                this._messageFont.Dispose();
                this._messageFont = null;
            }
            base.Dispose(disposing);
        }

        #endregion Overrides
    }
}
