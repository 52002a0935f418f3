/*
 * Shows the MultiCPU switch bound to SystemSettings.MultiCPU. The switch is hidden for the Work
 * role, and the dialog closes with OK from the left title-bar button.
 */
using SOLVIZA.Core.Settings;
using SOLVIZA.Resources;
using SOLVIZA.Windows.Forms;
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using XmasCE.Application.Core;

namespace SOLVIZA.UI.Setup.Services.Maintenance
{
    public partial class AdvancedSettingsForm : ucForm
    {
        private CalibrationRole Role = CalibrationRole.Work;

        public AdvancedSettingsForm(CalibrationRole role)
        {
            InitializeComponent();
            Role = role;
            titleBar.Title = StringsManager.GetString("Maintenance_AdvancedSettings");
            // With DialogResult None, the tap closes the dialog only through LeftButton_Tapped,
            // which sets OK.
            titleBar.LeftButton.DialogResult = DialogResult.None;
            titleBar.LeftButton.Tapped += LeftButton_Tapped;
            this.SuspendLayout();
            lbMultiCPU.SwitchOn = SystemSettings.MultiCPU;
            if(role == CalibrationRole.Work)
            {
                lbMultiCPU.Visible = false;
            }
            this.ResumeLayout();
        }

        private void lbMultiCPU_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // Each toggle is written straight to SystemSettings, so the change stands whatever
            // result the dialog closes with.
            SystemSettings.MultiCPU = lbMultiCPU.SwitchOn;
        }

        private void LeftButton_Tapped(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

    }
}
