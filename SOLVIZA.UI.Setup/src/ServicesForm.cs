/*
 * Presents a service menu whose list items open calibration, maintenance, factory reset and update
 * dialogs, with the calibration item shown in the slot that the hidden update item also occupies.
 * Each protected action first shows a numeric password box. The entered text is then mapped to a
 * CalibrationRole by comparing it with values read from AuthorityManager: the user password as an
 * MD5 digest, the others in plain text. The chosen role is passed to the target form. Calibration
 * also turns off auto sleep and puts ChannelManager into Setup mode while its dialog is open.
 */
using System;
using System.Text;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using XmasCE.IO.Log;
using SOLVIZA.Resources;
using SOLVIZA.UI.Setup.Services;
using XmasCE.IO.Profile;
using XmasCE.Application.Core;
using SOLVIZA.UI.Base;
using SOLVIZA.Core;
using SOLVIZA.Core.Settings;
using SOLVIZA.Core.Platform;
using SOLVIZA.Core.Power;
using SOLVIZA.UI.Setup.Service.Update;

namespace SOLVIZA.UI.Setup
{
	public partial class ServicesForm : ucForm
	{
        private ucTitleBar titleBar;

        private ucListItem liUpdate;

        private ucListItem liMaintenance;

        private ucListItem liRestore;
        private ucListItem liCalibration;

        /// <summary>
        /// Read from AuthorityManager when each form is built. Only the first is compared as an MD5
        /// digest, through GetPasswordMD5; the others are compared to the entered text as plain
        /// strings.
        /// </summary>
        private readonly string userPasswordInMd5 = SOLVIZA.Core.AuthorityManager.DataPassword;
        private readonly string manufacturerPassword = SOLVIZA.Core.AuthorityManager.FacturerAdminPassword;
        private readonly string engineerPassword = SOLVIZA.Core.AuthorityManager.EngineerPassword;
        private readonly string bootUppassword = SOLVIZA.Core.AuthorityManager.BootUpPassword;
		public ServicesForm()
		{
			this.InitializeComponent();

            // Localized titles and images are set after InitializeComponent, because the designer
            // code leaves the list items without head text or images.
            this.SuspendLayout();

            titleBar.Style = TitleBarStyle.Back;
            titleBar.Title = StringsManager.GetString("Setup_Service");

            liUpdate.HeadImage = ImagesManager.Setup.Update;
            liUpdate.HeadText = StringsManager.GetString("Services_Update");

            liMaintenance.HeadImage = ImagesManager.Setup.Maintenance;
            liMaintenance.HeadText = StringsManager.GetString("Servcies_Maintenance");

            liRestore.HeadImage = ImagesManager.Setup.FactoryReset;
            liRestore.HeadText = StringsManager.GetString("Services_Restore");

            liCalibration.HeadImage = ImagesManager.Setup.Calibrate;
            liCalibration.HeadText = StringsManager.GetString("Services_Calibration");
            this.ResumeLayout(false);
		}

        private void liCalibration_Tapped(object sender, EventArgs e)
        {
            // Calibration accepts the user, manufacturer and engineer passwords. The box gets the
            // compare delegate, the user digest and this array of alternate passwords.
            string[] passwords = { manufacturerPassword, engineerPassword};
            NewNumericBox numberInputBox = new NewNumericBox(AuthorityManager.ComparePassword, userPasswordInMd5, 8, passwords);
            numberInputBox.Title = StringsManager.GetString("Password");
            if (numberInputBox.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                CalibrationRole role = CalibrationRole.Assemble;
                // The starting Assemble value is replaced in every branch. An entry whose digest
                // matches the user digest, ignoring case, gives Assemble. Text equal to the
                // manufacturer password gives Factory. Any other text gives Engineer.
                if (AuthorityManager.GetPasswordMD5(numberInputBox.ValueText).Equals(userPasswordInMd5, StringComparison.OrdinalIgnoreCase))
                    role = CalibrationRole.Assemble;
                else
                    role = numberInputBox.ValueText.Equals(manufacturerPassword) ? CalibrationRole.Factory : CalibrationRole.Engineer;
                using (CalibrationForm form = new CalibrationForm(role))
                {
                    // The dialog is modal, so the previous mode is restored and auto sleep is
                    // re-enabled only after the calibration form closes.
                    PowerManager.SetAutoSleepEnable(false);
                    var lastMode = ChannelManager.Entity.Mode;
                    ChannelManager.Entity.Mode = ManagerMode.Setup;
                    form.ShowDialog();
                    ChannelManager.Entity.Mode = lastMode;
                    PowerManager.SetAutoSleepEnable(true);
                }
            }
           
            // Disposed whether the password box returned OK or not.
            numberInputBox.Dispose();
        }

        private void liRestore_Tapped(object sender, EventArgs e)
        {
            // Factory reset uses NumericBox, which, unlike the other two prompts, takes no length
            // argument.
            string[] passwords = { manufacturerPassword, engineerPassword};
            NumericBox numberInput = new NumericBox(AuthorityManager.ComparePassword, userPasswordInMd5, passwords);
            numberInput.Title = StringsManager.GetString("Password");
            if (numberInput.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // A second confirmation is shown. Only OK on both the password box and this popup
                // writes the reset config and reboots; Cancel leaves everything unchanged.
                if (System.Windows.Forms.DialogResult.OK == GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("AskToFactoryReset"), StringsManager.GetString("Services_Restore"), System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Question))
                {
                    // The raw entered password text, not a role, is passed to the reset config
                    // before the device reboots.
                    FactoryResetConfig.SetFactoryResetConfig(numberInput.ValueText);
                    PlatformHelper.ReBoot();
                }
            }
            numberInput.Dispose();
        }

        private void liMaintenance_Tapped(object sender, EventArgs e)
        {
            // Maintenance also accepts the boot-up password. In the role check it is tested after
            // the user digest and before the manufacturer password, and it maps to MaintainImage.
            string[] passwords = { manufacturerPassword, engineerPassword,bootUppassword };
            NewNumericBox numberInputBox = new NewNumericBox(AuthorityManager.ComparePassword, userPasswordInMd5, 8, passwords);
            numberInputBox.Title = StringsManager.GetString("Password");
            if (numberInputBox.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                CalibrationRole role = CalibrationRole.Assemble;
                if (AuthorityManager.GetPasswordMD5(numberInputBox.ValueText).Equals(userPasswordInMd5, StringComparison.OrdinalIgnoreCase))
                    role = CalibrationRole.Assemble;
                else if (numberInputBox.ValueText.Equals(this.bootUppassword))
                    role = CalibrationRole.MaintainImage;
                else
                    role = numberInputBox.ValueText.Equals(manufacturerPassword) ? CalibrationRole.Factory : CalibrationRole.Engineer;

                using (MaintenanceForm form = new MaintenanceForm(role))
                {
                    form.ShowDialog();
                }
            }
            numberInputBox.Dispose();
        }

        private void liUpdate_Tapped(object sender, EventArgs e)
        {
            // Opens the update dialog with a fixed file path on the SD card and disposes it once
            // the modal dialog closes.
            UpdateForm form = new UpdateForm(@"\SD Card\ZipPath\FenneVoDDLibraryUpdater.HFCDDLib");
            form.ShowDialog();
            form.Dispose();

        }
	}
}
