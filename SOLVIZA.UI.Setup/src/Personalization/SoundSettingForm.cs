/*
 * Lets the user set the output volume and turn five beep settings on or off, writing each change
 * through to SystemSettings or Multimedia as soon as it happens. The constructor loads the current
 * values into the switches and the progress bar before it subscribes to value changes, so setting
 * the initial value does not write the volume back. The back button detaches the volume handler
 * and sets the result to OK, and closing passes the current wave-out volume to the audio register.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Setup.Personalization;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.Core.Settings;
using SOLVIZA.Core.Platform;

namespace SOLVIZA.UI.Setup.Personalization
{
    public partial class SoundSettingForm : ucForm
    {
        public SoundSettingForm()
        {
            InitializeComponent();

            this.titleBar.Title = StringsManager.GetString("Sound");
            this.titleBar.LeftButton.DialogResult = DialogResult.None;
            this.titleBar.LeftButton.Tapped += LeftButton_Tapped;

            SuspendLayout();

            this.liVolume.BackColor = ThemesManager.Theme.ListDarkBackClr;
            this.liSound.BackColor = ThemesManager.Theme.ListDarkBackClr;

            lbTouchSound.SwitchOn = SystemSettings.TouchBeepEnable;
            lbPromptSound.SwitchOn = SystemSettings.PromptBeepEnable;
            lbStableSound.SwitchOn = SystemSettings.StableBeepEnable;
            lbOverRangeSound.SwitchOn = SystemSettings.OverRangeBeepEnable;
            lbSnapshotSound.SwitchOn = SystemSettings.CameraBeepEnable;

            btnDown.Image = ImagesManager.Setup.VolumeDown;
            btnUp.Image = ImagesManager.Setup.VolumeUp;
            progressBar.CanProgressBarClick = true;
            progressBar.DisplayFormat = DisplayFormat.Percentage;
            // Read before the handler below is attached, so this assignment never reaches
            // SetWaveOutVolumePercent.
            progressBar.Value = Multimedia.GetWaveOutVolumePercent();
            
            progressBar.ProgressBarValueChanged += new ProgressBarValueChangedHandler(progressBar_ProgressBarValueChanged);

            ResumeLayout(false);
        }

        private void LeftButton_Tapped(object sender, EventArgs e)
        {
            // Detached here so value changes made while the form closes no longer reach the
            // volume.
            progressBar.ProgressBarValueChanged -= new ProgressBarValueChangedHandler(progressBar_ProgressBarValueChanged);
            this.DialogResult = DialogResult.OK;
        }

        private void progressBar_ProgressBarValueChanged(float value)
        {
            // The value is a percentage; the cast drops any fraction, so 42.7 sets 42.
            Multimedia.SetWaveOutVolumePercent((UInt32)value);
        }

        private void btnUp_Tapped(object sender, EventArgs e)
        {
            // Steps by 5 percent: 95 goes to 100, and any tap at 100 or above is ignored.
            if (progressBar.Value >= 100) return;
            progressBar.Value += 5;
        }

        private void btnDown_Tapped(object sender, EventArgs e)
        {
            // Steps down by 5 percent: 5 goes to 0, and any tap at 0 or below is ignored.
            if (progressBar.Value <= 0) return;
            progressBar.Value -= 5;
        }

        /// <summary>
        /// Each switch handler copies the new switch state into its setting at once, with no
        /// separate save step.
        /// </summary>
        private void lbTouchSound_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            SystemSettings.TouchBeepEnable = lbTouchSound.SwitchOn;
        }

        private void lbPromptSound_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            SystemSettings.PromptBeepEnable = lbPromptSound.SwitchOn;
        }

        private void lbOverRangeSound_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            SystemSettings.OverRangeBeepEnable = lbOverRangeSound.SwitchOn;
        }

        private void lbSnapshotSound_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            SystemSettings.CameraBeepEnable = lbSnapshotSound.SwitchOn;
        }

        private void lbStableSound_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            SystemSettings.StableBeepEnable = lbStableSound.SwitchOn;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Passes the current wave-out volume to the audio register before the base closing
            // logic runs.
            Multimedia.SetAudioRegister((uint)Multimedia.GetWaveOutVolume());
            base.OnClosing(e);
        }
    }
}
