/*
 * Shows a full-screen countdown that powers the device down unless the adapter is connected in
 * time. The constructor starts a one-second Windows Forms timer, and each tick lowers the counter,
 * polls the adapter and updates the seconds label. Either way the handler disables the timer and
 * sets DialogResult, which ends the modal ShowDialog inside the static Show; Show then disposes
 * the form and hands the result to its caller.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Core.Platform;
using XmasCE.OS;

namespace SOLVIZA.UI.PowerMgr
{
    /// <summary>
    /// Dialog for low power management
    /// </summary>
    public class PowerLowWarnForm : ucForm
    {
        /// <summary>
        /// Holds the open dialog only while Show is running; it is cleared right after disposal.
        /// </summary>
        private static PowerLowWarnForm _powerLowWarnForm = null;
        /// <summary>
        /// Seconds left, lowered before each check: the 19th tick shows "1 s" and the 20th reaches
        /// 0, about 20 s after opening.
        /// </summary>
        private int _shutDownTimeout = 20;
        private Timer _timer = new Timer();
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public PowerLowWarnForm()
        {
            InitializeComponent();

            // Starts at "20 s" and drops by one on each 1000 ms tick.
            this.lblTimer.Text = _shutDownTimeout.ToString() + " s";
            this.lblMessage.Text = SOLVIZA.Resources.StringsManager.GetString("Battery_Msg_LowEnergy");

            _timer.Interval = 1000;
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.Enabled = true;
        }

        #region Public Methods
        /// <summary>
        /// Returns OK only if the adapter comes online during the countdown. The timeout returns
        /// Cancel.
        /// </summary>
        public static DialogResult Show()
        {
            _powerLowWarnForm = new PowerLowWarnForm();
            DialogResult result = _powerLowWarnForm.ShowDialog();

            // The form is disposed here and the field cleared, so each Show call builds a fresh
            // form with a full 20-second count.
            if (_powerLowWarnForm != null)
            {
                _powerLowWarnForm.Dispose();
                _powerLowWarnForm = null;
                return result;
            }
            else
                return DialogResult.None;
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// The timeout is checked before the adapter. On the last tick the result is therefore
        /// Cancel, even if the adapter has just been connected.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            // Decrementing first means the label never shows "0 s"; that tick closes the dialog
            // instead.
            _shutDownTimeout--;
            if (_shutDownTimeout <= 0)
            {
                UIHelper.UIThread(this, () =>
                    {
                        _timer.Enabled = false;
                        // Disabling the timer and removing the handler together stop any later
                        // tick from setting a second result.
                        _timer.Tick -= new EventHandler(_timer_Tick);
                        // Setting DialogResult on a modal form closes it, which returns control to
                        // ShowDialog in Show.
                        this.DialogResult = DialogResult.Cancel;
                    });
            }
            else
            {
                // The adapter is polled once per second, so connecting it closes the dialog with
                // OK within about a second.
                if (SOLVIZA.Core.Platform.Gpios.IsAdapterOnline)
                {
                    UIHelper.UIThread(this, () =>
                    {
                        _timer.Enabled = false;
                        _timer.Tick -= new EventHandler(_timer_Tick);
                        this.DialogResult = DialogResult.OK;
                    });
                    return;
                }
                UIHelper.UIThread(this, () =>
                    {
                        this.lblTimer.Text = _shutDownTimeout.ToString() + " s";
                    });
            }
        }
        #endregion

        #region components Initializer
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The timer is disposed with the form so it cannot tick after Show returns.
            if (disposing && (_timer != null))
            {
                _timer.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblTitle = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblMessage = new SOLVIZA.Windows.Forms.ucLabel();
            this.lblTimer = new SOLVIZA.Windows.Forms.ucLabel();
            this.SuspendLayout();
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
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(90, 185);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(300, 200);
            this.lblMessage.TabIndex = 2;
            this.lblMessage.Font = new System.Drawing.Font("Lucida Sans Unicode", 20F, System.Drawing.FontStyle.Bold);
            this.lblMessage.TextImageRelationStyle = TextImageRelationStyle.TextBeforeImage;
            // 
            // lblTimer
            // 
            this.lblTimer.Location = new System.Drawing.Point(90, 385);
            this.lblTimer.Name = "lblTimer";
            this.lblTimer.Size = new System.Drawing.Size(300, 200);
            this.lblTimer.TabIndex = 3;
            this.lblTimer.Font = new System.Drawing.Font("Lucida Sans Unicode", 30, System.Drawing.FontStyle.Bold);
            this.lblTimer.TextImageRelationStyle = TextImageRelationStyle.TextBeforeImage;
            // 
            // PowerLowWarnForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.lblTimer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Text = "PowerLowWarnForm";
            this.Name = "PowerLowWarnForm";
            this.ResumeLayout(false);
        }
        #endregion

        #region components

        private ucLabel lblTitle;
        private ucLabel lblMessage;
        private ucLabel lblTimer;

        #endregion
    }
}
