using System;
using System.ComponentModel;
using System.Text; 
using System.Windows.Forms;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.Core;
using SOLVIZA.Core.Power;
using SOLVIZA.Core.Platform; 
using SOLVIZA.Core.Settings;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using XmasCE.Conversion;
using XmasCE.OS;

namespace SOLVIZA.UI.Setup
{
    /// <summary>
    /// This form is used to show brief battery information, 
    /// such as, remaining battery backup time, and power saving options like 
    /// auto screen turn off, auto shutdown and so on.
    /// </summary>
    public partial class PowerManagerForm : ucThreadForm
    {
        #region Variable defines.
        /// <summary>
        /// Each options array holds display strings; an index into it is the value stored in
        /// SystemSettings, and the same strings are compared with the item's TailText to find the
        /// current choice.
        /// </summary>
        private string[] _backLightOptions; 
        private string[] _autoSleepOptions;
        private string[] _powerOffOptions; 
        private SOLVIZA.Windows.Forms.ucButton btnDown;
        private SOLVIZA.Windows.Forms.ucButton btnUp;
        private ucTitleBar titleBar;
        private SOLVIZA.Windows.Forms.ucProgressBar progressBar; 
        private SOLVIZA.Windows.Forms.ucListItem liBrightness;
        private SOLVIZA.Windows.Forms.ucListItem liBatteryInfo;
        private SOLVIZA.Windows.Forms.ucListItem liPowerSave;
        private SOLVIZA.Windows.Forms.ucListItem lbBackLightOff;
        private SOLVIZA.Windows.Forms.ucListItem lbBatteryInfo;
        private SOLVIZA.Windows.Forms.ucListItem lbAutoSleep;
        private SOLVIZA.Windows.Forms.ucListItem lbAutoPowerOff; 
        #endregion

        /// <summary>
        /// Shows the brightness, the battery and the stored power-saving choices, and follows the
        /// battery until the form closes (PowerManagerForm_Closing lets go of it). The status
        /// bar's battery button is off while the form is open.
        /// </summary>
        public PowerManagerForm()
        {
            InitializeComponent();
            SuspendLayout();
            titleBar.Title = StringsManager.GetString("Setup_PowerManagement");
            titleBar.HomeButton.Tapped -= titleBar.btnHome_Tapped;
            titleBar.HomeButton.Tapped += HomeButton_Tapped;

            _backLightOptions = TimeoutTexts(SystemSettings.BacklightOffTimeoutOptions);
            _autoSleepOptions = TimeoutTexts(SystemSettings.AutoSleepOptions);
            _powerOffOptions = TimeoutTexts(SystemSettings.PowerOffTimeoutOptions);
            lbBackLightOff.TailText = _backLightOptions[SystemSettings.AutoBacklightOffOption];
            lbAutoSleep.TailText = _autoSleepOptions[SystemSettings.AutoSleepOption];
            lbAutoPowerOff.TailText = _powerOffOptions[SystemSettings.PowerOffOption];
            lbAutoSleep.Enabled = lbAutoSleep.Visible = SystemSettings.AutoBacklightOffOption != 0;
            lbAutoPowerOff.Enabled = lbAutoPowerOff.Visible = lbAutoSleep.Visible && SystemSettings.AutoSleepOption != 0;

            progressBar.Value = BackLight.GetBackLightPercent();
            progressBar.ProgressBarValueChanged += progressBar_ProgressBarValueChanged;
            lbBatteryInfo.Enabled = PowerManager.IsBatteryOnline;
            PowerManager_OnBatteryStatusInfoChanged(null, null);
            PowerManager.OnBatteryPowerStatusChanged += PowerManager_OnBatteryPowerStatusChanged;
            PowerManager.OnBatteryStatusInfoChanged += PowerManager_OnBatteryStatusInfoChanged;
            if (_InSOLVIZAThread)
                ucStatusBar.Entity.SetTappedBatteryEventEnable(false);
            else
                ucStatusBar.SDCEntity.SetTappedBatteryEventEnable(false);
            ResumeLayout(false);
        }

        /// <summary>The option texts of timeouts in seconds, as SystemSettings.ParseTimeout names them.</summary>
        private static string[] TimeoutTexts(int[] timeouts)
        {
            string[] texts = new string[timeouts.Length];
            for (int i = 0; i < timeouts.Length; i++)
            {
                int value;
                TimeOutUnit unit;
                SystemSettings.ParseTimeout(timeouts[i], out value, out unit);
                texts[i] = unit == TimeOutUnit.Never ? StringsManager.GetString("Never")
                    : string.Format("{0} {1}", value, StringsManager.GetString(unit.ToString()));
            }
            return texts;
        }

        /// <summary>
        /// When user tap on the "Home" button on the status bar, this event 
        /// will return user to the main home.
        /// </summary>
        /// <param name="sender">The "Home" button.</param>
        /// <param name="e">Event arguments.</param>
        private void HomeButton_Tapped(object sender, EventArgs e)
        {
            // Disabled first so further taps on this form are ignored while ToMainHome runs.
            this.Enabled = false;
            ToMainHome();
        }

        /// <summary>
        /// This method is used to update information about power manager.
        /// </summary>
        void PowerManager_OnBatteryStatusInfoChanged(object sender, BatteryStatusInfo batInfo)
        {
            // Label updates go through UIHelper.UIThread instead of being set directly from the
            // event's caller.
            UIHelper.UIThread(this, () =>
            {
                // Index 0 is the head text and index 1 the tail text; both builders always exist,
                // though either may be empty.
                StringBuilder[] sbs = GetBatteryRemainingOrChargingTimeText();
                lbBatteryInfo.HeadText = sbs[0].ToString();
                lbBatteryInfo.TailText = sbs[1].ToString();
            });  
        }

        /// <summary>
        /// This method is used to return the battery remaining time string.
        /// </summary>
        /// <returns>
        /// Return the battery remaining time string.
        /// </returns>
        private StringBuilder[] GetBatteryRemainingOrChargingTimeText()
        {
            System.TimeSpan t;
            int days = 0;
            int hours = 0;
            int mins = 0;
            // Both builders are created up front so callers can call ToString on either in every
            // branch.
            StringBuilder[] retSb = new StringBuilder[2];
            retSb[0] = new StringBuilder();
            retSb[1] = new StringBuilder();

            if (PowerManager.IsACOnline)
            {
                if (!PowerManager.BatteryInfo.IsFullyCharged)
                {
                    // UInt16.MaxValue gets no time; only a single space goes into the tail, and
                    // while charging the head stays empty too.
                    if (PowerManager.BatteryInfo.RemainingTimeForChargingToFull != UInt16.MaxValue)
                    {
                        // The value is in minutes, e.g. 1500 becomes 1 day, 1 hour and 0 minutes.
                        t = new System.TimeSpan(0, PowerManager.BatteryInfo.RemainingTimeForChargingToFull, 0);
                        days = t.Days;
                        hours = t.Hours;
                        mins = t.Minutes;
                        retSb[0].Append(SOLVIZA.Resources.StringsManager.GetString("BatteryMgr_RemainTimeToFull"));                       
                    }
                    else
                    {
                        hours = 0;
                        mins = 0;
                        days = 0;
                        retSb[1].Append(" ");
                    }
                }
                else
                {
                    // When fully charged no time is added and the tail stays empty.
                    retSb[0].Append(SOLVIZA.Resources.StringsManager.GetString("BatteryMgr_FullCharged")); 
                }
            }               
            else
            {
                // UInt16.MaxValue gets no time; the tail is a single space, but the head still
                // gets the time-to-empty label.
                if (PowerManager.BatteryInfo.AvailableRunTime != UInt16.MaxValue)
                {
                    t = new System.TimeSpan(0, PowerManager.BatteryInfo.AvailableRunTime, 0);
                    days = t.Days;
                    hours = t.Hours;
                    mins = t.Minutes;
                }
                else
                {
                    hours = 0;
                    mins = 0;
                    days = 0;
                    retSb[1].Append(" ");
                }

                retSb[0].Append(SOLVIZA.Resources.StringsManager.GetString("BatteryMgr_RemainTimeToEmpty"));                
            }

            // Only parts above zero are shown, e.g. 125 minutes gives " 2" Hours " 5" Minutes with
            // no days, and 0 minutes gives an empty tail.
            if ( days > 0 )
            {
                retSb[1].Append(" ");
                retSb[1].Append(days);
                retSb[1].Append(SOLVIZA.Resources.StringsManager.GetString("Days")); 
            }

            if (hours > 0)
            {
                retSb[1].Append(" ");
                retSb[1].Append(hours);
                retSb[1].Append(SOLVIZA.Resources.StringsManager.GetString("Hours"));
            }

            if (mins > 0)
            {
                retSb[1].Append(" ");
                retSb[1].Append(mins);
                retSb[1].Append(SOLVIZA.Resources.StringsManager.GetString("Minutes"));
            }

            return retSb;
        }
  
        /// <summary>
        ///	When battery or AC power state changed, this event handler will be
        /// called.
        /// </summary>
        /// <param name="sender">The main form of power manager.</param>
        /// <param name="isBatteryOnline">
        /// The state of battery, true indicates battery is on line, 
        /// false otherwise.
        /// </param>
        private void PowerManager_OnBatteryPowerStatusChanged(
            object sender, bool isBatteryOnline)
        {  
            UIHelper.UIThread(this, () =>
            {
                // The battery info item stays disabled while no battery is online.
                this.lbBatteryInfo.Enabled = isBatteryOnline;
            });
        }

        /// <summary>
        /// When the progress bar value changed, this method will handle it.
        /// Set the LCD back light percentage.
        /// </summary>
        /// <param name="value">Progress bar value.</param>
        private void progressBar_ProgressBarValueChanged(float value)
        {
            // The float value is truncated to a whole percent, stepped by the up and down buttons.
            BackLight.SetBackLightPercent((uint)value);
        }

        /// <summary>
        /// When user tap on the "down" button, this method will decrease the back light percentage.
        /// </summary>
        /// <param name="sender">The "down" button.</param>
        /// <param name="e">Event arguments.</param>
        private void btnDown_Tapped(object sender, EventArgs e)
        {
            // At the lower bound the value is not stepped and an error sound plays; the up button
            // does the same at 100.
            if (progressBar.Value <= 0)
            {
                Sound.Error();
            }
            else
                progressBar.Value -= 5;
        }

        /// <summary>
        /// When user tap on the "up" button, this method will increase the back light percentage.
        /// </summary>
        /// <param name="sender">The "up" button</param>
        /// <param name="e">Event arguments.</param>
        private void btnUp_Tapped(object sender, EventArgs e)
        {
            if (progressBar.Value >= 100)
            {
                Sound.Error();
            }
            else
                progressBar.Value += 5;
        }

        /// <summary>
        /// When the user taps on the "Battery info" button, this method will show
        /// detailed battery information.
        /// </summary>
        /// <param name="sender">The button "Batteryinfo".</param>
        /// <param name="e">Event arguments.</param>
        private void lbBatteryInfo_Tapped(object sender, EventArgs e)
        {
            // The detail form only opens while a battery is online; otherwise the tap does
            // nothing.
            if (PowerManager.IsBatteryOnline)
            {
                UI.Setup.PowerManagement.BatteryInfoForm biForm = new UI.Setup.PowerManagement.BatteryInfoForm(false);
                biForm.ShowDialog();
                // A form shown with ShowDialog is not disposed when it closes, so it is disposed
                // here.
                biForm.Dispose();
            }
        }

        /// <summary>
        /// When the user taps on the button "Back Light Off", this method
        /// will show the options about auto back light off.
        /// </summary>
        /// <param name="sender">The button "Back Light Off".</param>
        /// <param name="e">Event arguments.</param>
        private void lbBackLightOff_Tapped(object sender, EventArgs e)
        {
            // Stays -1 when the tail text matches no option, and that -1 is passed to the list
            // form; with duplicate strings the last match wins.
            int currentElement = -1;
            for (int i = 0; i < _backLightOptions.Length; i++)
            {
                if (_backLightOptions[i] == lbBackLightOff.TailText)
                {
                    currentElement = i;
                }
            }

            using (RadioListForm form = new RadioListForm(
                StringsManager.GetString("PowerMgr_BacklightOff"), 
                _backLightOptions, currentElement))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // The selected index becomes the stored option, and the tail text is read back
                    // through that stored value.
                    SystemSettings.AutoBacklightOffOption = form.SelectedIndex;
                    lbBackLightOff.TailText = 
                        _backLightOptions[SystemSettings.AutoBacklightOffOption];
                    // Called after the new option is stored, so the reset sees the updated
                    // backlight setting.
                    PowerManager.ResetStandByTimeout(false);
                    // Reset the "Auto Sleep" and "Auto Power Off" option availability.
                    if (SystemSettings.AutoBacklightOffOption == 0)
                    {
                        // Backlight option 0 hides both Auto Sleep and Auto Power Off, keeping the
                        // chain backlight, then sleep, then power off.
                        this.lbAutoSleep.Enabled = this.lbAutoPowerOff.Enabled = false;
                        this.lbAutoSleep.Visible = false;
                        this.lbAutoPowerOff.Visible = false;
                    }
                    else
                    {
                        this.lbAutoSleep.Enabled = true;
                        this.lbAutoSleep.Visible = true;
                        // Auto Power Off follows the stored Auto Sleep option, not the current
                        // state of the Auto Sleep item.
                        this.lbAutoPowerOff.Enabled = (SystemSettings.AutoSleepOption != 0);
                        this.lbAutoPowerOff.Visible = (SystemSettings.AutoSleepOption != 0);
                    }
                }
            }
        }

        /// <summary>
        /// When the user taps on the button "Auto Sleep", this method will show
        /// options about auto sleep.
        /// </summary>
        /// <param name="sender">The button "Auto Sleep".</param>
        /// <param name="e">Event arguments.</param>
        private void lbAutoSleep_Tapped(object sender, EventArgs e)
        {
            int currentElement = -1;
            for (int i = 0; i < _autoSleepOptions.Length; i++)
            {
                if (_autoSleepOptions[i] == lbAutoSleep.TailText)
                {
                    currentElement = i;
                }
            }

            using (RadioListForm form = new RadioListForm(
                StringsManager.GetString("PowerMgr_AutoSleepAfterLightOff"),
                _autoSleepOptions, currentElement))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // Auto Sleep option 0 hides Auto Power Off, since power off only follows
                    // sleep.
                    SystemSettings.AutoSleepOption = form.SelectedIndex;                    
                    lbAutoSleep.TailText = _autoSleepOptions[SystemSettings.AutoSleepOption];
                    // Reset the "Auto Power Off" option availability.
                    this.lbAutoPowerOff.Enabled = 
                        (SystemSettings.AutoSleepOption != 0);
                    this.lbAutoPowerOff.Visible = 
                        (SystemSettings.AutoSleepOption != 0);
                }
            }
        }

        /// <summary>
        /// When the user taps on the "Auto Power Off" button, this method will show
        /// options about auto power off.
        /// </summary>
        /// <param name="sender">The button "Auto Power Off".</param>
        /// <param name="e">Event arguments.</param>
        private void lbAutoPowerOff_Tapped(object sender, EventArgs e)
        {
            // Stays -1 when the tail text matches no option.
            int currentElement = -1;
            for (int i = 0; i < _powerOffOptions.Length; i++)
            {
                if (_powerOffOptions[i] == lbAutoPowerOff.TailText)
                {
                    currentElement = i;
                }
            }

            using (RadioListForm form = new RadioListForm(
                StringsManager.GetString("PowerMgr_AutoPowerOffAfterSleep"),
                _powerOffOptions, currentElement))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    SystemSettings.PowerOffOption = form.SelectedIndex;                    
                    lbAutoPowerOff.TailText = _powerOffOptions[SystemSettings.PowerOffOption];
                }
            }
        }

        /// <summary>
        /// When this form closing, this event handler will be called.
        /// Unsubscribe UI form event handlers.
        /// </summary>
        /// <param name="sender">The main power manager form.</param>
        /// <param name="e">Cancell event arguments.</param>
        private void PowerManagerForm_Closing(object sender, CancelEventArgs e)
        {
            // Without removing these handlers, PowerManager would keep referencing this form after
            // it closes and could update disposed labels.
            PowerManager.OnBatteryPowerStatusChanged
                -= PowerManager_OnBatteryPowerStatusChanged;
            PowerManager.OnBatteryStatusInfoChanged
                -= PowerManager_OnBatteryStatusInfoChanged;
            this.progressBar.ProgressBarValueChanged
                -= progressBar_ProgressBarValueChanged;
            // Battery taps on the status bar are re-enabled on close; _InSOLVIZAThread selects
            // Entity or SDCEntity.
            if (_InSOLVIZAThread)
            {
                ucStatusBar.Entity.SetTappedBatteryEventEnable(true);
            }
            else
            {
                ucStatusBar.SDCEntity.SetTappedBatteryEventEnable(true);
            }
        }
    }
}
