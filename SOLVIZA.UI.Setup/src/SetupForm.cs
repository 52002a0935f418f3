/*
 * Top-level setup menu. The constructor fills each list item with a localized caption and an icon,
 * and each tap opens a sub-form modally and disposes it when it closes. The calibration entry
 * first asks for a numeric password and maps the entry to a user, factory or engineer role. While
 * calibration is open, automatic sleep is turned off and the shared channel manager is switched to
 * a calibration mode; both are restored afterwards. Opening the product info logs any exception
 * instead of letting it escape the handler.
 */
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Setup.Communication;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Base;
using System;
using System.Windows.Forms;
using XmasCE.IO.Log;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Core;
using XmasCE.Application.Core;
using SOLVIZA.Core.Power;

namespace SOLVIZA.UI.Setup
{
    public partial class SetupForm : ucForm
    {
        /// <summary>
        /// Read once when the form is built. The user value is held as an MD5 hash and compared
        /// against the hash of the entered text, while the other two are compared as entered.
        /// </summary>
        private readonly string userPasswordInMd5 = AuthorityManager.DataPassword;
        private readonly string manufacturerPassword = AuthorityManager.FacturerAdminPassword;
        private readonly string engineerPassword = AuthorityManager.EngineerPassword;

        public SetupForm()
        {
            InitializeComponent();

            SuspendLayout();
            titleBar.Title = StringsManager.GetString("Setup_Title");
            // Replaces the SpecialButton style set in the designer with a single left button that
            // shows the home image.
            titleBar.Style = TitleBarStyle.LeftButton;
            titleBar.LeftButton.Image = ImagesManager.General.Home;
            titleBar.IsShowHome = false;

            liCommunication.HeadImageVisible = true;
            liCommunication.HeadImage = ImagesManager.Setup.Communication;
            liCommunication.HeadText = StringsManager.GetString("Setup_Communicaton");
            liPowerManager.HeadImageVisible = true;
            liPowerManager.HeadImage = ImagesManager.Setup.PowerManager;
            liPowerManager.HeadText = StringsManager.GetString("Setup_PowerManagement");
            liServices.HeadImageVisible = true;
            liServices.HeadImage = ImagesManager.Setup.Service;
            liServices.HeadText = StringsManager.GetString("Setup_Service");
            liPersonal.HeadImageVisible = true;
            liPersonal.HeadImage = ImagesManager.Setup.Personalization;
            liPersonal.HeadText = StringsManager.GetString("Setup_Personalization");
            liInfo.HeadImageVisible = true;
            liInfo.HeadImage = ImagesManager.Setup.SystemInfo;
            liInfo.HeadText = StringsManager.GetString("Setup_ProductInfo");
            ResumeLayout();
        }

        private void liCommunication_Tapped(object sender, EventArgs e)
        {
            using (var f = new CommunicationForm())
            {
                f.ShowDialog();
            }
        }

        private void liPersonal_Tapped(object sender, EventArgs e)
        {
            using (var f = new PersonalizationForm())
            {
                f.ShowDialog();
            }
        }

        private void liCalibration_Tapped(object sender, EventArgs e)
        {
            // Passed to the box together with the compare method, the user hash and 8.
            string[] AdminAndMfuPasword = { manufacturerPassword, engineerPassword };
            NewNumericBox numBox = new NewNumericBox(AuthorityManager.ComparePassword, userPasswordInMd5, 8, AdminAndMfuPasword);
            numBox.Title = StringsManager.GetString("Password");

            if (numBox.ShowDialog() == DialogResult.OK)
            {
                CalibrationRole calirationRole = CalibrationRole.USER;
                
                // Example: if the hash of the entered digits matches the stored user hash,
                // ignoring letter case, the role is USER. If the digits equal the manufacturer
                // password exactly, the role is FACTORY. Any other entry the box accepted with OK
                // becomes ENGINEER.
                if (AuthorityManager.GetPasswordMD5(numBox.ValueText).Equals(userPasswordInMd5, StringComparison.OrdinalIgnoreCase))
                    calirationRole = CalibrationRole.USER;
                else
                    calirationRole = numBox.ValueText.Equals(manufacturerPassword) ? CalibrationRole.FACTORY : CalibrationRole.ENGINEER;

                using (var calibrationForm = new CalibrationForm(calirationRole))
                {
                    //标定时休眠另作处理
                    PowerManager.SetAutoSleepEnable(false);
                    //标定时，只有标定命令可发，将通道管理器的模式设置为正好满足标定命令发送的mode
                    //为了防止多个设备业务同时发送启动业务指令及标定指令
                    ManagerMode modeDenpend = ChannelManager.Entity.Mode;
                    // The previous mode is saved just before this line and written back once the
                    // dialog returns, so the rest of the app resumes in the mode it had.
                    ChannelManager.Entity.Mode = ManagerMode.CalibrationT3E5Auto;
                    calibrationForm.ShowDialog();
                    ChannelManager.Entity.Mode = modeDenpend;
                    // Auto sleep is turned back on after the mode is restored, whatever its state
                    // was before.
                    PowerManager.SetAutoSleepEnable(true);
                }
            }

            // Disposed on both the OK and the non-OK paths.
            numBox.Dispose();
        }

        private void liServices_Tapped(object sender, EventArgs e)
        {
            using (var f = new ServicesForm())
            {
                f.ShowDialog();
            }
        }

        private void liPowerManager_Tapped(object sender, EventArgs e)
        {
            using (var autoSleep = new PowerManagerForm())
            {
                autoSleep.ShowDialog();
            }
        }

        private void liInfo_Tapped(object sender, EventArgs e)
        {
            try
            {
                using (var systemInfoForm = new SystemInfoForm())
                {
                    systemInfoForm.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Logs under the SystemInfoForm type, with the message and stack trace joined
                // without a separator; the menu stays open.
                LogHelper.WriteInfo(typeof(SystemInfoForm), ex.Message + ex.StackTrace);
            }
        }
    }
}
