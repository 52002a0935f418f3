/*
 * Builds the fieldbus configuration popup menu and sends each item's tap to a dialog or a device
 * call. The constructor adds click handlers and icons to the items that InitializeComponent
 * creates, then gives every child a bottom border. The device-search and address dialogs report
 * success through two parameterless events, and the address path also sets this menu's
 * DialogResult. The address path needs the device map passed in earlier through SetDicDeviceSet.
 * The schedule item asks for confirmation, then writes a schedule to the current device address
 * while a splash popup is shown.
 */
namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using System.Windows.Forms.Layout;
    using System.Drawing;
    using SOLVIZA.Module.Fieldbus;
    using SOLVIZA.Resources;
    using SOLVIZA.Core;
    using SOLVIZA.Windows.Forms;
    using SOLVIZA.UI.Components;
    using SOLVIZA.UI.Components.PopupForms;
    using SOLVIZA.UI.WireHelper;

    public partial class ConfigMenuForm : ucMenu
    {
        
        public ConfigMenuForm()
        {           
            // The menu item fields stay null until InitializeComponent creates them, so it must
            // run before any handler or image is assigned below.
            this.InitializeComponent();

            this.SuspendLayout();

            this.MenuFieldbusConfig.ClickedHandler += new EventHandler(OnFieldbusConfigClick);
            this.MenuFieldbusConfig.Image = ImagesManager.Menu.Settings;
            this.MenuFieldbusConfig.ActiveImage = ImagesManager.Menu.Settings;
           
            this.MenuFieldbusAddrConfig.ClickedHandler += new EventHandler(OnFieldbusAddrConfigClick);
            this.MenuFieldbusAddrConfig.Image = ImagesManager.Menu.Settings;
            this.MenuFieldbusAddrConfig.ActiveImage = ImagesManager.Menu.Settings;
           
            this.MenuWireHelper.Image = ImagesManager.Menu.WireHelp;
            this.MenuWireHelper.ActiveImage = ImagesManager.Menu.WireHelp;
           
            // Every control in Controls must be a ucMenuItem; any other type would make the cast
            // yield null and throw here.
            foreach (var item in Controls)
            {
                (item as ucMenuItem).DownBorder = true;
            }

            this.ResumeLayout(false);
        }
        
        /// <summary>
        /// Only forwards to the base popup logic.
        /// </summary>
        public override void Show(Control context, MenuPopupDirection popupDirection)
        {
                      

            base.Show(context, popupDirection);
        }
        
        public delegate void SearchConfigSetFinishedEvetHandler();

        public event SearchConfigSetFinishedEvetHandler SearchConfigSetFinishedEvent = null;
        
        /// <summary>
        /// 设备搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFieldbusConfigClick(object sender, EventArgs e)
        {
            using (SearchConfigForm dlg = new SearchConfigForm(FieldbusService.fieldbusType))
            {
                dlg.ShowDialog();

                if (dlg.DialogResult == DialogResult.OK)
                {
                    // Subscribers are notified only when the dialog returned OK and the static
                    // SearchConfigFlag is set; a plain OK without the flag raises nothing.
                    if (SearchConfigForm.SearchConfigFlag)
                    {
                        if (SearchConfigSetFinishedEvent != null)
                        {
                            SearchConfigSetFinishedEvent();
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// address configuration
        /// </summary>
        private Dictionary<byte, string> dicDeviceSet = null;
        
        /// <summary>
        /// The dictionary is kept by reference, so changes the caller makes later are seen on the
        /// next tap of the address item.
        /// </summary>
        public void SetDicDeviceSet(Dictionary<byte, string> dicDeviceSet)
        {
            this.dicDeviceSet = dicDeviceSet;
        }

        public delegate void AddrConfigSetFinishedEvetHandler();

        public event AddrConfigSetFinishedEvetHandler AddrConfigSetFinishedEvent = null;
       
        private void OnFieldbusAddrConfigClick(object sender, EventArgs e)
        {
            // With no map or an empty map the tap does nothing.
            if (dicDeviceSet == null || dicDeviceSet.Count == 0)
                return;
            // More than one entry opens SetDeviceForm with the whole map; exactly one entry opens
            // SetAddrTagForm with that entry's key and value.
            if (dicDeviceSet.Count > 1)
            {
                using (SetDeviceForm dlg = new SetDeviceForm(FieldbusService.fieldbusType, dicDeviceSet))
                {
                    dlg.ShowDialog();
                    if (dlg.DialogResult == DialogResult.OK)
                    {
                        if (AddrConfigSetFinishedEvent != null)
                        {
                            AddrConfigSetFinishedEvent();
                        }
                        // Passing OK up to this menu lets whoever shows it react to a finished
                        // address change.
                        base.DialogResult = DialogResult.OK;

                    }
                    else if (dlg.DialogResult == DialogResult.Abort && !FieldbusService.Entity.FieldbusModuleIsOnline)
                    {
                        // Only an Abort while the fieldbus module is offline clears the async
                        // worker's list and passes Abort up; an Abort while the module is online
                        // leaves this menu's DialogResult unchanged.
                        FieldbusService.Entity.AsyncWorker.ClearList();      
                        base.DialogResult = DialogResult.Abort;                
                    }
                }
            }
            else
            {
                using (SetAddrTagForm dlg = new SetAddrTagForm(FieldbusService.fieldbusType, dicDeviceSet.First().Key, dicDeviceSet.First().Value))
                {
                    dlg.ShowDialog();

                    if (dlg.DialogResult == DialogResult.OK)
                    {
                        if (AddrConfigSetFinishedEvent!=null)
                        {
                            AddrConfigSetFinishedEvent();
                        }
                        base.DialogResult = DialogResult.OK;

                    }
                }
            }
        }

        private void OnWireHelperTapped(object sender, EventArgs e)
        {
            // Opens the wiring help for the "FIELDBUS" topic at index 0.
            SOLVIZA.UI.WireHelper.Helper.show("FIELDBUS", 0);
        }

        private void OnScheduleConfigTapped(object sender, EventArgs e)
        {
            DialogResult dr = GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_Confirm Write IO Block Schedule"), FieldbusService.ShowMessagePopupTitle,
                                                                  MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            // Only Cancel stops here; OK and any other result go on to the write.
            if (dr == DialogResult.Cancel)
                return;
            // A new id per tap ties the splash popup to the matching close call.
            Guid popId = Guid.NewGuid();

            GlobalPopupManager.ShowSplashingPopup(popId, StringsManager.GetString("Fieldbus_Write IO Block Schedule"), FieldbusService.ShowMessagePopupTitle);
            // The call runs synchronously on the UI thread while the splash popup is shown, and
            // the popup is closed right after it returns.
            short ret = FieldbusIpcApi.SetSchedule(FieldbusService.Entity.CurrentConnectDeviceAddr, "32000", "100");
            GlobalPopupManager.CloseSplashingPopup(popId);

            // A return of 0 means success; any other value shows the failure popup.
            if (ret == 0)
            {
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus Write IO block schedule OK!"), FieldbusService.ShowMessagePopupTitle,
                                                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            else
            {
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_Failed to write IO block schedule"), FieldbusService.ShowMessagePopupTitle,
                                                        MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
        }
    }
}
