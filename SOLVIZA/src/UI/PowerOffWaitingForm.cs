/*
 * Modal countdown dialog that asks whether to shut down. It starts at 20 and counts down once a
 * second, returning OK when the count reaches zero or ShutDown is tapped, and Cancel when Cancel
 * is tapped. The static Show builds the form, blocks in ShowDialog, then disposes it and returns
 * the result.
 */
using System;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;
namespace SOLVIZA.UI
{
    public class PowerOffWaitingForm : ucForm
    {
        private ucButton btnShutDown;
        private ucButton btnCancel;
        private ucLabel lblMessage;
        private ucLabel lblTitle;

        private PowerOffWaitingForm()
        {
            InitializeComponent();

            // With this flag off, the form is skipped when OnucFormClosing searches the forms
            // below a closing one for a new status bar parent.
            this.StatusBarVisible = false;
            this.SuspendLayout();

            //set label's style
            this.lblMessage.Font = new System.Drawing.Font("Lucida Sans Unicode", 30, System.Drawing.FontStyle.Bold);
            // The label shows the seconds left, starting from the initial 20.
            this.lblMessage.Text = _shutDownTimeout.ToString();

            _timer.Interval = 1000;
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.Enabled = true;

            this.ResumeLayout(false);
            this.InterceptHomeKey = true;
        }

        #region Components Initializer

        /// <summary>
        /// The timer is disposed even when disposing is false, and set to null so a second call
        /// skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnShutDown = new SOLVIZA.Windows.Forms.ucButton();
            this.btnCancel = new SOLVIZA.Windows.Forms.ucButton();
            this.lblMessage = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblTitle = new SOLVIZA.Windows.Forms.ucLabel();
            this.SuspendLayout();
            // 
            // btnShutDown
            // 
            this.btnShutDown.LocalizableTextKeyword = "ShutDown";
            this.btnShutDown.Location = new System.Drawing.Point(60, 551);
            this.btnShutDown.Name = "btnShutDown";
            this.btnShutDown.Size = new System.Drawing.Size(150, 120);
            this.btnShutDown.TabIndex = 0;
            this.btnShutDown.Text = "ShutDown";
            this.btnShutDown.TextHeight = 50;
            this.btnShutDown.TransParent = false;
            this.btnShutDown.Tapped += new System.EventHandler(this.btnShutDown_Tapped);
            // 
            // btnCancel
            // 
            this.btnCancel.LocalizableTextKeyword = "Cancel";
            this.btnCancel.Location = new System.Drawing.Point(270, 551);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(150, 120);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.TextHeight = 50;
            this.btnCancel.TransParent = false;
            this.btnCancel.Tapped += new System.EventHandler(this.btnCancel_Tapped);
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(90, 185);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(300, 200);
            this.lblMessage.TabIndex = 2;
            this.lblMessage.TextImageRelationStyle = TextImageRelationStyle.TextBeforeImage;
            // 
            // lblTitle
            // 
            this.lblTitle.LocalizableTextKeyword = "PowerMgr_AutoPowerOff";
            this.lblTitle.Location = new System.Drawing.Point(0, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(480, 50);
            this.lblTitle.TabIndex = 3;
            this.lblTitle.Text = "PowerMgr_AutoPowerOff";
            this.lblTitle.TextImageRelationStyle = TextImageRelationStyle.TextBeforeImage;
            // 
            // PowerOffWaitingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnShutDown);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "PowerOffWaitingForm";
            this.Text = "PowerOffOrWakeUpForm";
            this.ResumeLayout(false);
        }
        #endregion

        #region Private Fields

        private System.ComponentModel.IContainer components = null;
        private int _shutDownTimeout = 20;
        private Timer _timer = new Timer();
        private static PowerOffWaitingForm _powerOffOrWakeUpForm = null;

        #endregion

        #region Event Handler

        /// <summary>
        /// Each tick lowers the count: starting from 20, the label reads 19 after one second, and
        /// the 20th tick sets OK about 20 seconds after opening. The timer is stopped and unhooked
        /// before the result is set, so no later tick runs.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            _shutDownTimeout--;
            if (_shutDownTimeout <= 0)
            {
                _timer.Enabled = false;
                _timer.Tick -= new EventHandler(_timer_Tick);
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                UIHelper.UIThread(this, () =>
                {
                    lblMessage.Text = _shutDownTimeout.ToString();
                });
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns None only when the static field was cleared while the dialog was open; otherwise
        /// the form is disposed here and its result returned.
        /// </summary>
        public static DialogResult Show()
        {
            _powerOffOrWakeUpForm = new PowerOffWaitingForm();
            DialogResult result = _powerOffOrWakeUpForm.ShowDialog();

            if (_powerOffOrWakeUpForm != null)
            {
                _powerOffOrWakeUpForm.Dispose();
                _powerOffOrWakeUpForm = null;
                return result;
            }
            else
                return DialogResult.None;
        }
        #endregion

        #region Button Event

        /// <summary>
        /// Ends the dialog the same way as the countdown reaching zero, but at once.
        /// </summary>
        private void btnShutDown_Tapped(object sender, EventArgs e)
        {
            _timer.Enabled = false;
            _timer.Tick -= new EventHandler(_timer_Tick);
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Stops and unhooks the timer as the other exits do, then returns Cancel, the only result
        /// here that is not OK.
        /// </summary>
        private void btnCancel_Tapped(object sender, EventArgs e)
        {
            _timer.Enabled = false;
            _timer.Tick -= new EventHandler(_timer_Tick);
            this.DialogResult = DialogResult.Cancel;
        }
        #endregion
    }
}
