/*
 * Puts the device into an aging state. Open turns the backlight off, stops BLE broadcasting if it
 * is open, and sets the Sound aging flag. It then switches loop power and power management off,
 * stops global popups and shows a black form modally.
 */
using SOLVIZA.App.Base;
using SOLVIZA.Core;
using SOLVIZA.Core.Platform;
using SOLVIZA.Core.Power;
using SOLVIZA.Core.Settings.Configs;
using static SOLVIZA.Module.ElectricM.ElectricityM;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components.PopupForms;
using System.Drawing;

namespace SOLVIZA.App.Aging
{
    public class Aging : ApplicationBase
    {
        public override Image AppActiveImage
        {
            get { return ImagesManager.Application.LeakTest_Active; }
        }

        public override Image AppImage
        {
            get { return ImagesManager.Application.LeakTest; }
        }

        public override string AppName
        {
            get { return StringsManager.GetString("Aging"); }
        }

        public override void Open()
        {
            BackLight.SetBackLightOff();
            if (BLESettings.IsOpened)
            {
                BGM111.BLEService.Instance.StopBroadcasting();
                // Clearing the flag keeps the settings state in line with the stopped broadcast.
                BLESettings.IsOpened = false;
            }
            Sound.AgingExecuting = true;
            Entity.SetLoopPower(false);
            PowerManager.SetPowerManagerEnabled(false);
            GlobalPopupManager.Stop();
            // ShowDialog blocks Open until the form closes, and the using block disposes the form
            // afterwards.
            using (BlackForm black = new BlackForm())
            {
                black.ShowDialog();
            }
        }
    }
}
