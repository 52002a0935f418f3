/*
 * Opens one fieldbus dialog chosen by form type, but only after checking that fieldbus is enabled
 * and the communication module is online; if either check fails it shows an information popup and
 * returns DialogResult.None. When a device is currently connected and listed as online, its PD tag
 * (PROFIBUS) or device id (other types) is passed to the menu forms. CalibratorMenuFlag is raised
 * while the dialog is shown and cleared afterwards.
 */
using System.Text;
using SOLVIZA.Core.Settings;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components.PopupForms;
using System.Windows.Forms;
using SOLVIZA.UI.Fieldbus.FieldbusUI.MethodUI;

namespace SOLVIZA.UI.Fieldbus
{
    public class FieldbusFormManager
    {
        public static object ShowFieldbusForms(FieldbusType fieldbusType, FieldbusFormType fieldbusFormType)
        {
            // Held as object so the caller receives whatever ShowDialog returned, or None if no
            // dialog was opened.
            object result = DialogResult.None;
            if (!SOLVIZAHost.FieldbusEnable)
            {
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus Disable"),
                                                       StringsManager.GetString("Fieldbus_FF_H1"),
                                                       MessageBoxButtons.OK,
                                                       MessageBoxIcon.Information);
                return result;
            }
            if (!FieldbusService.Entity.FieldbusModuleIsOnline)
            {
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_CommModulePoweroff"),
                                                       StringsManager.GetString("Fieldbus_FF_H1"),
                                                       MessageBoxButtons.OK,
                                                       MessageBoxIcon.Information);
                return result;
            }

            // Reaching this point means the module is online, so the offline tip counter is reset
            // to zero.
            FieldbusService.Entity.FieldbusModuleOfflineTipCount = 0;

            string TempTaginIdent = null;

            // An address of 0 or below, or an address missing from the online dictionary, leaves
            // the tag null for the menu forms.
            if(FieldbusService.Entity.CurrentConnectDeviceAddr>0 && FieldbusService.Entity.dictOnlineDevice.ContainsKey(FieldbusService.Entity.CurrentConnectDeviceAddr))
            {
                if(fieldbusType == FieldbusType.PROFIBUS)
                {
                    TempTaginIdent = FieldbusService.Entity.dictOnlineDevice[FieldbusService.Entity.CurrentConnectDeviceAddr].strDevicePdTag;
                }
                else
                {
                    TempTaginIdent = FieldbusService.Entity.dictOnlineDevice[FieldbusService.Entity.CurrentConnectDeviceAddr].strDeviceId;
                }
            }


            FieldbusService.CalibratorMenuFlag = true;

            switch (fieldbusFormType)
            {
                case FieldbusFormType.SEARCHING:
                    // SEARCHING uses neither the tag nor the address, and the using block disposes
                    // the form once ShowDialog returns.
                    using (FieldbusUI.SearchingForm searchingForm = new FieldbusUI.SearchingForm(fieldbusType))
                    {
                        result = searchingForm.ShowDialog();
                    }
                    break;
                case FieldbusFormType.PROCESS_MENU:
                    // The three menu cases differ only in MenuType, and the device address is
                    // passed as text.
                    using (FieldbusUI.MainMenuForm mainMenuForm = new FieldbusUI.MainMenuForm(fieldbusType, FieldbusService.Entity.CurrentConnectDeviceAddr.ToString(), TempTaginIdent,FieldbusUI.MenuType.ProcessMenu))
                    {
                        result = mainMenuForm.ShowDialog();
                    }
                    break;
                case FieldbusFormType.DEVICE_BASIC_SETUP_MENU:
                    using (FieldbusUI.MainMenuForm mainMenuForm = new FieldbusUI.MainMenuForm(fieldbusType, FieldbusService.Entity.CurrentConnectDeviceAddr.ToString(), TempTaginIdent, FieldbusUI.MenuType.SetupMenu))
                    {
                        result = mainMenuForm.ShowDialog();
                    }
                    break;
                case FieldbusFormType.SERVICE_MENU:
                    using (FieldbusUI.MainMenuForm mainMenuForm = new FieldbusUI.MainMenuForm(fieldbusType, FieldbusService.Entity.CurrentConnectDeviceAddr.ToString(), TempTaginIdent, FieldbusUI.MenuType.ServiceMenu))
                    {
                        result = mainMenuForm.ShowDialog();
                    }
                    break;
                // Unknown form types show nothing and keep DialogResult.None as the result.
                default:
                    break;
            }

            // Cleared only after the chosen dialog closes, so the flag stays true for the whole
            // modal session.
            FieldbusService.CalibratorMenuFlag = false;
            return result;
        }
    }
}
