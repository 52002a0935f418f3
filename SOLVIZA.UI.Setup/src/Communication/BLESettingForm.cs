/*
 * Shows a Bluetooth on/off switch with the device name and MAC address as read-only rows, and
 * keeps the switch in step with BLEService. The constructor reads the current state from the
 * BLEService singleton and subscribes to its status event. Toggling the switch saves IsOpened and
 * starts or stops broadcasting. Status events reset the switch from the saved setting, and
 * OnClosed removes the subscription.
 */
using System;
using System.Windows.Forms;
using SOLVIZA.BGM111;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using RegUIResources = SOLVIZA.Resources;
using XmasCE.OS;

namespace SOLVIZA.UI.Setup.Communication
{
    public partial class BLESettingForm : ucForm
    {
        public BLESettingForm()
        {
            InitializeComponent();

            titleBar.Title = RegUIResources.StringsManager.GetString("Bluetooth");

            this.SuspendLayout();

            lbEnable.SwitchOn = SOLVIZA.BGM111.BLEService.Instance.Enabled;
            this.lbName.TailText = SOLVIZA.BGM111.BLEService.Instance.BLEName;
            this.lbName.Enabled = false;
            this.lbMAC.TailText = SOLVIZA.BGM111.BLEService.Instance.MACAddressText;
            this.lbMAC.Enabled = false;
            // Removed again in OnClosed, so the singleton no longer holds a reference to a closed
            // form.
            BLEService.Instance.OnStatusChanged += this.BLE_OnStatusChanged;

            this.ResumeLayout(false);
        }
        #region UI event

        void lbEnable_OnOptionsSelectedChanged(object sender, EventArgs e)
        {
            // The switch is disabled while broadcasting starts or stops, to block repeat toggles.
            // The setting is saved before starting and only after stopping.
            this.lbEnable.Enabled = false;
            if (this.lbEnable.SwitchOn == true)
            {
                SOLVIZA.Core.Settings.Configs.BLESettings.IsOpened = true;
                BLEService.Instance.StartBroadcasting();
            }
            else
            {
                BLEService.Instance.StopBroadcasting();
                SOLVIZA.Core.Settings.Configs.BLESettings.IsOpened = false;
            }
            this.lbEnable.Enabled = true;
        }

        void BLE_OnStatusChanged(BLEServiceStatus curStatus, BLEServiceStatus preStatus)
        {
            // The switch is set from the saved IsOpened setting, not from curStatus, and the
            // update is wrapped in UIHelper.UIThreadSafe.
            UIHelper.UIThreadSafe(this, () =>
            {
                this.lbEnable.SwitchOn = SOLVIZA.Core.Settings.Configs.BLESettings.IsOpened;
            });
        }

        protected override void OnClosed(EventArgs e)
        {
            BLEService.Instance.OnStatusChanged -= this.BLE_OnStatusChanged;
            base.OnClosed(e);
        }


        #endregion
    }
}
