/*
 * Searches a fieldbus segment (FF H1 or Profibus PA) for devices through the fieldbus IPC API,
 * lists them in a paged grid, and connects to the device the user taps before opening its main
 * menu. The constructor sets up the IPC link and subscribes to the module-offline event. OnLoad
 * initialises the communication module and protocol stack, then starts a search unless a device is
 * already connected. A search is queued as SearchDevicesCallBack on
 * FieldbusService.Entity.AsyncWorker, where StartSearchDevice fills
 * FieldbusService.Entity.dictOnlineDevice and the local address-to-tag set; NotifyDisplayDevices
 * then copies those devices into the grid on the UI thread. _IsSearchStarted is the switch shared
 * by the search button, the worker callback and StopSearchDevice, and OtherFormOpenFlag keeps the
 * offline handler from closing this form while a child dialog is open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.Module.Fieldbus;
using XmasCE.IO.Log;
using XmasCE.OS;
using XmasCE.OS.Async;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    /// <summary>
    /// Searching Form
    /// </summary>
    public class SearchingForm : ucForm
    {
        /// <summary>
        /// Default only; the constructor always overwrites it, and every FF-versus-PA branch below
        /// reads this field.
        /// </summary>
        private FieldbusType fieldbusType = FieldbusType.FF_H1;
        /// <summary>
        /// Rows shown in the grid, in the order they were found. PageList_GetPageData slices it per
        /// page, and AddDevice keeps at most one row per device address.
        /// </summary>
        List<SearchDisplayItem> list = new List<SearchDisplayItem>();
        ucPageGrid<SearchDisplayItem> pageList = new ucPageGrid<SearchDisplayItem>();
        /// <summary>
        /// Address-to-tag set for the devices found: the PD tag for FF H1 and the device ID for
        /// Profibus PA. SetAddrTagButton_Tapped and the config menu read it, and its count decides
        /// which editing dialog opens.
        /// </summary>
        private Dictionary<byte, string> dicDeviceSet = new Dictionary<byte, string>();
        private ucTitleBar titleBar;
        private ucTitleBar SearchSetAddrTagBar;
        private ucAnimation animationBox;
        /// <summary>
        /// Created once with the form and reused on every tap of the right title button; OnClosing
        /// closes it.
        /// </summary>
        ConfigMenuForm menuForm = new ConfigMenuForm();
        /// <summary>
        /// Created lazily in ConfigMenuButton_Tapped with an infinite due time, so it does not fire
        /// until SearchConfigSetFinished arms it.
        /// </summary>
        System.Threading.Timer timer = null;
        /// <summary>
        /// True while a child dialog opened from this form is up; OnNotifyFieldbusModuleOffline
        /// then leaves this form open instead of aborting it.
        /// </summary>
        bool OtherFormOpenFlag = false;
        /// <summary>
        /// True from the moment a search is queued until NotifyDisplayDevices or StopSearchDevice
        /// ends it; SearchButtonClickProc uses it to toggle between starting and stopping.
        /// </summary>
        private bool _IsSearchStarted = false;
        private bool _SearchDeviceClickFlag = false;
        private ucLabel lblNotice;
        private ucAutoPageIndicator Indicator;
        /// <summary>
        /// Static, so every show and close of the connecting or initialising splash uses the same
        /// ID and each CloseSplashingPopup call matches the popup that was opened.
        /// </summary>
        private static Guid _FieldbusConnectingPopupID = Guid.NewGuid();

        #region" Component Designer Support "
        public SearchingForm(FieldbusType fieldbusType)
        {
            // Child controls must exist before the title bar, grid and indicator below are
            // configured.
            InitializeComponent();
            this.SuspendLayout();
            this.fieldbusType = fieldbusType;

            if (fieldbusType == FieldbusType.FF_H1)
            {
                titleBar.Title = StringsManager.GetString("Fieldbus_FF_H1");
            }
            else
            {
                titleBar.Title = StringsManager.GetString("Fieldbus_Profibus_PA");
            }

            // Outside calibrator-menu mode the left title button shows the home image; its tap
            // still goes to HomeBackButton_Tapped.
            if (!FieldbusService.CalibratorMenuFlag)
            {
                titleBar.LeftButton.Image = ImagesManager.General.Home;
                titleBar.IsShowHome = false;
            }
            // Drops any calls still queued on the shared AsyncWorker before this form queues its
            // own searches.
            FieldbusService.Entity.AsyncWorker.ClearList();
            if (FieldbusService.Entity.FieldbusModuleIsUpdate)
                FieldbusService.Entity.FieldbusModuleIsUpdate = false;

            // Must run before NotifyDisplayDevices below, because AddDevice updates pageList and
            // Indicator.
            InitialPageList();

            this.ResumeLayout();

            // Devices cached in FieldbusService from an earlier search are shown again without
            // searching. dicDeviceSet is rebuilt from the same dictionary, keyed the same way as
            // StartSearchDevice does, so the edit button can be shown at once.
            if (FieldbusService.Entity.dictOnlineDevice.Count > 0)
            {
                NotifyDisplayDevices(FieldbusService.Entity.dictOnlineDevice.Count);
                dicDeviceSet.Clear();
                foreach (KeyValuePair<byte, FieldbusDevice> kVal in FieldbusService.Entity.dictOnlineDevice)
                {
                    if (fieldbusType == FieldbusType.FF_H1)
                    {
                        dicDeviceSet.Add(kVal.Key, kVal.Value.strDevicePdTag);
                    }
                    else
                    {
                        dicDeviceSet.Add(kVal.Key, kVal.Value.strDeviceId);
                    }
                }
                SearchSetAddrTagBar.LeftButton.Visible = true;
            }
            // Runs before the offline subscription. On failure it may set DialogResult to Cancel
            // already during construction.
            IpcCreateProc();

            // Removing before adding leaves exactly one subscription of this instance's handler.
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent += new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
            _SearchDeviceClickFlag = false;
        }

        private void OnNotifyFieldbusModuleOffline(string notifyInfo)
        {
            try
            {
                // Let this control do UI thread.
                UIHelper.UIThread(this,
                    () =>
                    {
                        // Connected devices are cleared on every offline notice, whether or not
                        // this form then closes.
                        FieldbusService.Entity.ClearConnectedDevices();
                        // While a child dialog or SearchConfigForm is open, this form stays up and
                        // only the device state above is dropped.
                        if ((!OtherFormOpenFlag) && (!SearchConfigForm.SearchConfigFormOpenFlag))
                        {
                            ShowMessagePopupFieldbusOfflineTip(notifyInfo);
                            this.DialogResult = DialogResult.Abort;
                        }
                    },
                    () =>
                    {
                        // The second delegate given to UIHelper.UIThread only detaches this
                        // handler.
                        FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
                    });
            }
            catch (Exception)
            {
                // Any failure detaches the handler, so this form receives no further offline
                // notices, then beeps and logs.
                FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
                Sound.Error();
                LogHelper.WriteDebug(typeof(SearchingForm), "OnNotifyFieldbusModuleOffline Excute Faield!---");
            }
        }

        /// <summary>
        /// Static so other fieldbus forms can use it. It shows at most one tip until
        /// FieldbusModuleOfflineTipCount is reset to 0, which this form does when a search starts
        /// or a device is tapped. It also stays silent if the module reports online again.
        /// </summary>
        public static void ShowMessagePopupFieldbusOfflineTip(string errorInfo)
        {
            if ((FieldbusService.Entity.FieldbusModuleOfflineTipCount == 0) && (!FieldbusService.Entity.FieldbusModuleIsOnline))
            {
                Sound.Error();
                // Counted before the empty check, so an empty errorInfo still uses up the single
                // tip without showing anything.
                FieldbusService.Entity.FieldbusModuleOfflineTipCount += 1;
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    // errorInfo is a string-table key, looked up through StringsManager.
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(errorInfo),
                       FieldbusService.ShowMessagePopupTitle,
                       MessageBoxButtons.OK,
                       MessageBoxIcon.Information, 8000);
                }
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Queued worker calls, including a pending SearchDevicesCallBack, are dropped first.
            // The handler is then detached and the menu popup closed before base closing runs.
            FieldbusService.Entity.AsyncWorker.ClearList();
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
            _SearchDeviceClickFlag = false;
            menuForm.Close();
            base.OnClosing(e);
        }

        /// <summary>
        /// Works only while CurrentConnectDeviceAddr is 0; when a device is connected, the existing
        /// IPC link is left untouched.
        /// </summary>
        private void IpcCreateProc()
        {
            if (FieldbusService.Entity.CurrentConnectDeviceAddr == 0)
            {
                try
                {
                    if (!FieldbusService.IpcCreateFlag)
                    {
                        // The IPC channel is created once per process, tracked by the static
                        // IpcCreateFlag. A failed create returns with the flag still false, so the
                        // next form tries again.
                        if (!FieldbusIpcComm.IpcCreate(FieldbusIpcComm.IpcName, SERVERTYPE.SOLVIZA_FIELDBUS_COM))
                        {
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_IpcCreate_Failed"),
                                FieldbusService.ShowMessagePopupTitle,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                            return;
                        }

                    }

                    if (!FieldbusService.IpcCreateFlag)
                    {
                        FieldbusService.IpcCreateFlag = true;
                    }

                    // Stale messages are cleared before the server process is started, so the
                    // connection test below reads a fresh reply.
                    FieldbusIpcComm.IpcClearMsg(SERVERTYPE.SOLVIZA_FIELDBUS_COM);
                    FieldbusService.Entity.IpcServerStartProc(true);

                    // The round-trip test runs only when the service reports its process started.
                    // Failure shows a popup and cancels this form.
                    if (FieldbusService.Entity.IsServiceProcessStartFlag)
                    {
                        if (!FieldbusIpcApi.IpcCommTest(IPC_TEST_CODE.IPC_CONNECTION_TEST))
                        {
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_IpcCommTest_Failed"),
                                  FieldbusService.ShowMessagePopupTitle,
                                  MessageBoxButtons.OK,
                                  MessageBoxIcon.Information);
                            this.DialogResult = DialogResult.Cancel;
                            return;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Exceptions are only logged, and construction carries on.
                    LogHelper.WriteError(typeof(SearchingForm), e.StackTrace + "\n error info:" + e.Message);
                }
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            bool isPopupSplash = false;
            bool searchFlag = false;
            // ShowMessagePopupTitle is static and shared, so every popup from here on, including
            // the offline tip, uses this fieldbus type's title.
            base.OnLoad(e);
            if (fieldbusType == FieldbusType.FF_H1)
            {
                FieldbusService.ShowMessagePopupTitle = StringsManager.GetString("Fieldbus_FF_H1");
            }
            else
            {
                FieldbusService.ShowMessagePopupTitle = StringsManager.GetString("Fieldbus_Profibus_PA");
            }

            // The splash appears only when the module or this type's protocol stack is not yet
            // marked ready. searchFlag follows the same test, so a first-time start clears old
            // devices when it searches.
            if ((!FieldbusService.CommModuleInitFlag) || ((fieldbusType == FieldbusType.FF_H1) && (!FieldbusService.FFProtocolStackConfigFlag)) ||
                ((fieldbusType == FieldbusType.PROFIBUS_PA) && (!FieldbusService.PAProtocolStackConfigFlag)))
            {
                isPopupSplash = true;
                GlobalPopupManager.ShowSplashingPopup(_FieldbusConnectingPopupID,
                                StringsManager.GetString("Fieldbus_Initialization"), FieldbusService.ShowMessagePopupTitle);
                searchFlag = true;
            }

            // Both init calls run on every load; the flags above only decide the splash and
            // whether the first search clears the list.
            if (!FieldbusService.FieldbusCommModuleInit(FieldbusService.SerialPortNum))
            {
                if (isPopupSplash)
                    GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
                Sound.Error();
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_InitializationFail"),
                                FieldbusService.ShowMessagePopupTitle,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                // Either failure closes the splash, beeps, shows which step failed and ends the
                // form with Cancel.
                this.DialogResult = DialogResult.Cancel;
                return;
            }

            if (!FieldbusService.FieldbusProtocolStackConfig(fieldbusType))
            {
                if (isPopupSplash)
                    GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
                Sound.Error();
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_InitializationProtocolFail"),
                                FieldbusService.ShowMessagePopupTitle,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                this.DialogResult = DialogResult.Cancel;
                return;
            }

            if (isPopupSplash)
                GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);

            // With a device still connected, no search starts and the grid keeps the cached
            // devices shown by the constructor. Example: on a later entry with both flags set and
            // nothing connected, SearchButtonClickProc(false) keeps the old rows and AddDevice
            // merges results by address.
            if (!FieldbusService.Entity.DeviceIsConnected())
            {
                SearchButtonClickProc(searchFlag);
            }
        }


        /// <summary>
        /// Inital Page
        /// </summary>
        private void InitialPageList()
        {
            // Fixed layout for a 480x800 screen: the grid fills y 120–670, between the top title
            // bar and the bottom controls.
            pageList.Visible = true;
            pageList.ItemBorder = true;
            pageList.IsRoundItem = false;
            pageList.TopMargin = 0;
            pageList.BottomMargin = 0;

            pageList.Location = new Point(0, 120);
            pageList.Size = new Size(480, 550);
            pageList.VerticalGap = 0;
            pageList.LeftMargin = 0;
            pageList.RightMargin = 0;

            // One column by eight rows makes this a single-column list of device rows.
            pageList.ColumnCount = 1;
            pageList.RowCount = 8;

            // list is normally empty at this point; AddDevice and SearchButtonClickProc keep
            // TotalItemCount in step later.
            pageList.TotalItemCount = list.Count;

            pageList.ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
            pageList.ItemActiveBackgroundColor = ThemesManager.Theme.ButtonActivedBackClr;
            pageList.BackColor = ThemesManager.Theme.ListBackClr;

            // The grid pulls rows through GetPageData and draws them through OnDrawItem; taps and
            // page changes call back into this form.
            pageList.OnItemClicked = this.PageList_OnItemClicked;
            pageList.GetPageData = this.PageList_GetPageData;
            pageList.OnDrawItem = this.PageList_OnDrawItem;
            pageList.OnPageIndexChanged = this.PageList_OnPageIndexChanged;
            pageList.Parent = this;

            // Keeps the page indicator's page count and selection in step with the grid from the
            // start.
            Indicator.TotalPageNo = pageList.TotalPageCount;
            PageList_OnPageIndexChanged(pageList.CurrentPageIndex, pageList.TotalPageCount);
        }

        /// <summary>
        /// Called from NotifyDisplayDevices, already on the UI thread. A new address appends a row
        /// and refreshes the grid; an address already listed only has its text updated by
        /// IsDeviceExist.
        /// </summary>
        private void AddDevice(byte deviceAddress, string deviceType, string manufactureName, string deviceID_IdentNumber, DeviceCategory deviceCategory)
        {
            SearchDisplayItem temp;
            try
            {
                if (!IsDeviceExist(deviceAddress, deviceType, manufactureName, deviceID_IdentNumber))
                {
                    temp = new SearchDisplayItem(deviceAddress, deviceType,
                           manufactureName, deviceID_IdentNumber, deviceCategory);
                    list.Add(temp);
                    UIHelper.UIThread(this,
                        () =>
                        {
                            pageList.TotalItemCount = list.Count;
                            Indicator.TotalPageNo = pageList.TotalPageCount;
                            pageList.UpdateCurrentPage();
                        },
                        () =>
                        {
                        });
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteError(typeof(SearchingForm), ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Matches on address alone and stops at the first hit. On a match it also overwrites the
        /// row's three text fields, but not its DeviceCategory, so it is not a pure check.
        /// </summary>
        private bool IsDeviceExist(byte deviceAddress, string deviceType, string manufactureName, string deviceID_IdentNumber)
        {
            foreach (SearchDisplayItem item in list)
            {
                if (item.DeviceAddress == deviceAddress)
                {
                    item.DeviceType = deviceType;
                    item.ManufactureName = manufactureName;
                    item.DeviceID_IdentNumber = deviceID_IdentNumber;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Item event handler.
        /// </summary>
        /// <param name="obj"></param>
        private void PageList_OnItemClicked(SearchDisplayItem obj)
        {
            // Taps are ignored while the module is offline. Otherwise any running search is
            // stopped first so the worker is not searching during the connect.
            if (!FieldbusService.Entity.FieldbusModuleIsOnline) return;
            StopSearchDevice();
            _SearchDeviceClickFlag = false;
            // Resetting the counter lets the next offline notice show its tip again.
            FieldbusService.Entity.FieldbusModuleOfflineTipCount = 0;
            DialogResult result;

            // An FF H1 device above address 247 sits at a temporary address. It cannot be
            // connected here; the user is offered to assign an address and tag instead.
            if ((fieldbusType == FieldbusType.FF_H1) && (obj.DeviceAddress > 247))
            {
                result = GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_TemporaryAddrTips"),
                      FieldbusService.ShowMessagePopupTitle,
                      MessageBoxButtons.OKCancel,
                      MessageBoxIcon.Question);
                if (result == DialogResult.OK)
                {
                    // Stays null if the address is not in dicDeviceSet, and SetAddrTagForm then
                    // gets no tag.
                    string tagName = null;
                    foreach (KeyValuePair<byte, string> kVal in dicDeviceSet)
                    {
                        if (obj.DeviceAddress == kVal.Key)
                        {
                            tagName = kVal.Value;
                            break;
                        }
                    }
                    using (SetAddrTagForm setAddr = new SetAddrTagForm(fieldbusType, obj.DeviceAddress, tagName))
                    {
                        OtherFormOpenFlag = true;
                        setAddr.ShowDialog();
                        OtherFormOpenFlag = false;
                        if (setAddr.DialogResult == DialogResult.OK)
                        {
                            // After a successful re-address, a clearing search lists the device
                            // under its new address.
                            SearchButtonClickProc(true);
                        }
                    }
                }
            }
            else
            {
                // Tapping the device already connected skips the whole connect sequence and
                // reopens its menu. Tapping another device drops the old connection first.
                if (FieldbusService.Entity.DeviceIsConnected())
                {
                    if (obj.DeviceAddress == FieldbusService.Entity.CurrentConnectDeviceAddr)
                    {
                        using (MainMenuForm mmForm = new MainMenuForm(fieldbusType, obj.DeviceAddress.ToString(), obj.DeviceType, MenuType.ProcessMenu))
                        {
                            OtherFormOpenFlag = true;
                            mmForm.ShowDialog();
                            OtherFormOpenFlag = false;
                        }

                        this.DialogResult = DialogResult.OK;
                        return;
                    }
                    else
                    {
                        FieldbusService.Entity.ClearConnectedDevices();
                    }
                }

                FieldbusDevice frmDevice = null;
                try
                {
                    // The splash stays up through the online check, connect and menu fetch. Every
                    // exit path below closes it with the same static ID.
                    GlobalPopupManager.ShowSplashingPopup(_FieldbusConnectingPopupID,
                            StringsManager.GetString("Fieldbus_Connecting"), FieldbusService.ShowMessagePopupTitle);
                    if (!FieldbusIpcApi.CheckDeviceOnline(fieldbusType, obj.DeviceAddress))
                    {
                        GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("TransmitterOffline"),
                                FieldbusService.ShowMessagePopupTitle,
                                MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Information);
                        // The popup offers OK and Cancel, but either answer just ends the tap.
                        return;
                    }

                    short rtn = 0;
                    rtn = FieldbusIpcApi.ConnectToDevice(fieldbusType, obj.DeviceAddress);
                    // A return of 0 is a full connect. HCIDLIB_DDL_PARTIAL_DATA is also accepted,
                    // since it means the device's own description is incomplete; any other code
                    // aborts.
                    if ((rtn != 0) && (rtn != (short)PROC_RESULTS.HCIDLIB_DDL_PARTIAL_DATA))
                    {
                        if (rtn == (short)HCI_ERR_CODE.HCI_ERR_DD_NOT_FOUND)
                        {
                            GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
                            Sound.Error();
                            // When no device description is found, the device is cleared on the
                            // IPC side before the user is told.
                            FieldbusIpcApi.ClearDevice(obj.DeviceAddress);
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_DDNotFound"),
                                  FieldbusService.ShowMessagePopupTitle,
                                  MessageBoxButtons.OK,
                                  MessageBoxIcon.Information);
                            return;
                        }
                        else
                        {
                            GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
                            Sound.Error();
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_ConnectFail"),
                                   FieldbusService.ShowMessagePopupTitle,
                                   MessageBoxButtons.OK,
                                   MessageBoxIcon.Information);
                            return;
                        }
                    }


                    if (rtn == (short)PROC_RESULTS.HCIDLIB_DDL_PARTIAL_DATA)
                    {
                        GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
                        DialogResult genericDDAnswer = GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("SDC_DD_Generic_Enable_Notice"),
                               FieldbusService.ShowMessagePopupTitle,
                               MessageBoxButtons.OKCancel,
                               MessageBoxIcon.Question);
                        // Any answer other than Cancel accepts the generic description.
                        // LoadDefaultDDFlag then makes SetProcessVariable pick a generic process
                        // variable name.
                        if (genericDDAnswer != DialogResult.Cancel)
                        {
                            FieldbusService.LoadDefaultDDFlag = true;
                            GlobalPopupManager.ShowSplashingPopup(_FieldbusConnectingPopupID,
                            StringsManager.GetString("Fieldbus_Connecting"), FieldbusService.ShowMessagePopupTitle);
                            // The splash is shown for half a second on this UI thread before
                            // continuing.
                            Thread.Sleep(500);
                            GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
                        }
                        else
                        {
                            // Declining the generic description clears the device on the IPC side
                            // and ends without connecting.
                            FieldbusIpcApi.ClearDevice(obj.DeviceAddress);
                            return;
                        }
                        LogHelper.WriteDebug(typeof(SearchingForm), "Load Default DD OK!");
                    }
                    else
                    {
                        FieldbusService.LoadDefaultDDFlag = false;
                        LogHelper.WriteDebug(typeof(SearchingForm), "Load Devcie DD OK!");
                    }

                    FieldbusService.Entity.CurrentConnectDeviceAddr = obj.DeviceAddress;
                    FieldbusService.Entity.ProcessItem.Clear();
                    // A tapped address that is missing from dictOnlineDevice throws here; the
                    // catch below reports it as a connection failure.
                    frmDevice = FieldbusService.Entity.dictOnlineDevice[obj.DeviceAddress];
                    frmDevice.deviceStatus = DeviceStatus.Init;
                    FieldbusService.Entity.CurrentConnectDeviceTypeName = frmDevice.deviceTypeName;

                    // PA devices get their category only at connect time, since StartSearchDevice
                    // does not set one for them. TRANS1_PARENT_CLASS "1" means pressure, "2"
                    // temperature, and any other value is looked up from the ident number.
                    if (fieldbusType == FieldbusType.PROFIBUS_PA)
                    {
                        string paramValue = string.Empty;
                        if (0 == FieldbusIpcApi.GetParamValue(fieldbusType, obj.DeviceAddress, "TRANS1_PARENT_CLASS", ref paramValue))
                        {
                            if (!string.IsNullOrEmpty(paramValue))
                            {
                                // An empty value, or a failed read, leaves the device category
                                // unchanged.
                                LogHelper.WriteDebug(typeof(SearchingForm), "PA Device TRANS1_PARENT_CLASS :" + paramValue.Trim());
                                if (paramValue.Trim() == "1")
                                {
                                    frmDevice.deviceType = DeviceCategory.Pressure;
                                    LogHelper.WriteDebug(typeof(SearchingForm), "Current Connect PA Device Type is Pressure!-----");
                                }
                                else if (paramValue.Trim() == "2")
                                {
                                    frmDevice.deviceType = DeviceCategory.Temperature;
                                    LogHelper.WriteDebug(typeof(SearchingForm), "Current Connect PA Device Type is Temperature!-----");
                                }
                                else
                                {
                                    frmDevice.deviceType = DeviceType.GetPaDeviceCategory(frmDevice.strIdentNumber);
                                    LogHelper.WriteDebug(typeof(SearchingForm), frmDevice.strIdentNumber + " PA Device Category is:" + frmDevice.deviceType.ToString());
                                }
                            }
                        }
                        else
                        {
                            LogHelper.WriteDebug(typeof(SearchingForm), "Read PA Device TRANS1_PARENT_CLASS Faield!!!---");
                        }
                    }

                    // GetDeviceMenu fills the device's menus; the updated object is stored back so
                    // later screens read the same menus.
                    if (FieldbusIpcApi.GetDeviceMenu(obj.DeviceAddress, ref frmDevice))
                    {
                        FieldbusService.Entity.dictOnlineDevice[obj.DeviceAddress] = frmDevice;
                        FieldbusService.Entity.SetProcessVariableDeviceType();
                    }
                    else
                    {
                        GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_GetMenuFailed"),
                              FieldbusService.ShowMessagePopupTitle,
                              MessageBoxButtons.OK,
                              MessageBoxIcon.Information);
                        return;
                    }

                    // Only FF H1 devices can turn on the block-schedule configuration flag.
                    if (fieldbusType == FieldbusType.FF_H1)
                    {
                        if (FieldbusIpcApi.IsDisplaySchedule(FieldbusService.Entity.CurrentConnectDeviceAddr))
                        {
                            FieldbusService.Entity.ConfigBlockScheduleFlag = true;
                        }
                    }
                    GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
                }
                catch (Exception)
                {
                    GlobalPopupManager.CloseSplashingPopup(_FieldbusConnectingPopupID);
                    Sound.Error();
                    LogHelper.WriteDebug(typeof(SearchingForm), "Connect Device Excute Faield!---");
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_ConnectFail"),
                                FieldbusService.ShowMessagePopupTitle,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                    return;
                }

                // Process menu entries become ProcessDisplayItem rows, and setup menu entries
                // become keys with empty values, both held in the shared FieldbusService entity.
                if (frmDevice != null)
                {
                    if ((frmDevice.processMenu != null) && (frmDevice.processMenu.subMenu.Count > 0))
                    {
                        foreach (FieldbusMenu fbMenu in frmDevice.processMenu.subMenu)
                        {
                            ProcessDisplayItem processItem = new ProcessDisplayItem();
                            processItem.Name = fbMenu.strName;
                            FieldbusService.Entity.ProcessItem.Add(processItem);
                        }
                    }

                    if ((frmDevice.setupMenu != null) && (frmDevice.setupMenu.subMenu.Count > 0))
                    {
                        foreach (FieldbusMenu fbMenu2 in frmDevice.setupMenu.subMenu)
                        {
                            FieldbusService.Entity.SetupMenuValue.Add(fbMenu2.strName, string.Empty);
                        }
                    }
                }
                // Chooses the process variable from the menus just loaded and notifies listeners
                // through TriggerEvent.
                SetProcessVariable(frmDevice);
                // In calibrator-menu mode the main menu is not opened here; the form just returns
                // OK with the device connected.
                if (!FieldbusService.CalibratorMenuFlag)
                {
                    using (MainMenuForm mmForm = new MainMenuForm(fieldbusType, obj.DeviceAddress.ToString(), obj.DeviceType, MenuType.ProcessMenu))
                    {
                        OtherFormOpenFlag = true;
                        mmForm.ShowDialog();
                        OtherFormOpenFlag = false;
                    }
                }
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Keeps a found device's tag on the UI thread, which reads the set, from the search thread.
        /// </summary>
        private void SetDeviceTag(byte address, string tag)
        {
            // Both the constructor rebuild and this indexer assignment key by address. A repeated
            // address overwrites its tag instead of throwing.
            UIHelper.UIThread(this,
                () =>
                {
                    dicDeviceSet[address] = tag;
                },
                () =>
                {
                });
        }

        /// <summary>
        /// Does nothing without a process menu with entries. Normally the first process submenu
        /// names the variable. With the generic description loaded and a non-pressure device, fixed
        /// names are used: AI_PV for FF H1, FUNC1_OUT_VALUE for PA. The type is read from the
        /// service-wide FieldbusService.fieldbusType, not from this form's field.
        /// </summary>
        private void SetProcessVariable(FieldbusDevice fieldbusDevice)
        {
            if ((fieldbusDevice != null) && (fieldbusDevice.processMenu != null) && (fieldbusDevice.processMenu.subMenu.Count > 0))
            {
                if (FieldbusService.LoadDefaultDDFlag && (fieldbusDevice.deviceType != DeviceCategory.Pressure))
                {
                    if (FieldbusService.fieldbusType == FieldbusType.FF_H1)
                    {
                        FieldbusService.Entity.SetProcessVariableName("AI_PV");
                    }
                    else if (FieldbusService.fieldbusType == FieldbusType.PROFIBUS_PA)
                    {
                        FieldbusService.Entity.SetProcessVariableName("FUNC1_OUT_VALUE");
                    }
                    else
                        FieldbusService.Entity.SetProcessVariableName(fieldbusDevice.processMenu.subMenu[0].strName);
                }
                else
                {
                    FieldbusService.Entity.SetProcessVariableName(fieldbusDevice.processMenu.subMenu[0].strName);
                }
                FieldbusService.Entity.TriggerEvent();
            }
        }

        private List<SearchDisplayItem> PageList_GetPageData(int pageIndex)
        {
            // Start is pageIndex times the rows per page, and the length is capped at one page and
            // floored at zero. Example with 8 rows per page and 19 devices: page 0 gives start 0
            // and count 8, and page 2 gives start 16 and count 3, so rows 16–18.
            int pageBtmIndex = pageIndex * pageList.ItemsPerPage;
            int count = list.Count - pageBtmIndex;

            return list.GetRange(pageIndex * pageList.ItemsPerPage,
                (count > pageList.ItemsPerPage ? pageList.ItemsPerPage : count < 0 ? 0 : count));
        }

        /// <summary>
        /// 画Item，所有画Item的要求都应该写在这。
        /// </summary>
        /// <param name="g"></param>
        /// <param name="obj"></param>
        /// <param name="itemRect"></param>
        /// <param name="textFont"></param>
        /// <param name="textBrush"></param>
        private void PageList_OnDrawItem(Graphics g, SearchDisplayItem obj, Rectangle itemRect,
            Font textFont, System.Drawing.Brush textBrush)
        {
            // The last argument is true unless the item is in the grid's bottom row, that is, when
            // another full item still fits below it.
            FieldbusUIHelper.DrawPollingItem(g, itemRect, obj.DeviceAddress.ToString(), obj.DeviceType,
                obj.ManufactureName, obj.DeviceID_IdentNumber, itemRect.Bottom <= pageList.Height - itemRect.Height);

            // An 18x36 arrow is drawn flush against the item's right edge and centred vertically.
            // For a 68-pixel-high item its top is itemRect.Top + 16.
            Rectangle arrowRect = new Rectangle(itemRect.Right - 18, itemRect.Top + (itemRect.Height - 36) / 2, 18, 36);
            GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.General.DetailArrow, arrowRect, Alignment.MiddleCenter);

        }

        private void PageList_OnPageIndexChanged(int currentPageIndex, int count)
        {
            // Grid-to-indicator direction of the page sync; IndicatorPageIndexChanged handles the
            // other direction.
            Indicator.SelectedPageIndex = currentPageIndex;
        }


        private void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            pageList.SetCurrentPage(pageIndex);
        }

        private void lblPage_Tapped(object sender, EventArgs e)
        {

            // The picker works in 1-based page numbers from 1 to TotalPageCount; the grid and
            // indicator use 0-based indexes. Example: entering 3 selects index 2.
            using (NewNumericBox numBox = new NewNumericBox(1, pageList.TotalPageCount, 0, null))
            {
                numBox.Title = StringsManager.GetString("PageNumber");
                numBox.Style = TextStyle.Integer;
                numBox.Value = pageList.CurrentPageIndex + 1;

                if (numBox.ShowDialog() == DialogResult.OK)
                {
                    int iNewPageIndex = (int)numBox.Value;
                    Indicator.SelectedPageIndex = iNewPageIndex - 1;
                    pageList.SetCurrentPage(iNewPageIndex - 1);
                }
            }
        }


        private void HomeBackButton_Tapped(object sender, EventArgs e)
        {
            // Leaving stops the search and empties the worker queue before the form returns OK.
            StopSearchDevice();
            FieldbusService.Entity.AsyncWorker.ClearList();
            this.DialogResult = DialogResult.OK;
        }

        private void ConfigMenuButton_Tapped(object sender, EventArgs e)
        {
            if (!FieldbusService.Entity.FieldbusModuleIsOnline) return;
            StopSearchDevice();
            // The timer is created once with an infinite due time and a 10-second period. It stays
            // idle until SearchConfigSetFinished arms it.
            if (timer == null)
                timer = new System.Threading.Timer(UpdateSearchingFormItem, null, Timeout.Infinite, 10000);
            OtherFormOpenFlag = true;
            // Each handler is removed before it is added, so reopening the menu never adds a
            // second subscription.
            menuForm.SearchConfigSetFinishedEvent -= new ConfigMenuForm.SearchConfigSetFinishedEvetHandler(SearchConfigSetFinished);
            menuForm.SearchConfigSetFinishedEvent += new ConfigMenuForm.SearchConfigSetFinishedEvetHandler(SearchConfigSetFinished);
            menuForm.AddrConfigSetFinishedEvent -= new ConfigMenuForm.AddrConfigSetFinishedEvetHandler(AddrConfigSetFinished);
            menuForm.AddrConfigSetFinishedEvent += new ConfigMenuForm.AddrConfigSetFinishedEvetHandler(AddrConfigSetFinished);
            // The menu receives the live dictionary, not a copy.
            menuForm.SetDicDeviceSet(dicDeviceSet);
            menuForm.Show(titleBar.RightButton, MenuPopupDirection.Bottom);
            OtherFormOpenFlag = false;
        }

        /// <summary>
        /// Runs on a timer thread. It first disarms the timer, so each SearchConfigSetFinished
        /// leads to one search. It then starts a clearing search on the UI thread and detaches the
        /// handler, which ConfigMenuButton_Tapped attaches again next time.
        /// </summary>
        private void UpdateSearchingFormItem(object sth)
        {
            timer.Change(Timeout.Infinite, 10000);

            // Let this control do UI thread.
            UIHelper.UIThread(this,
                () =>
                {
                    SearchButtonClickProc(true);
                },
                () =>
                {
                });

            menuForm.SearchConfigSetFinishedEvent -= new ConfigMenuForm.SearchConfigSetFinishedEvetHandler(SearchConfigSetFinished);
        }

        private void SearchConfigSetFinished()
        {
            // Fires the search 100 ms after the search configuration is finished.
            timer.Change(100, 10000);
        }

        private void AddrConfigSetFinished()
        {
            // A finished address change starts a clearing search at once.
            SearchButtonClickProc(true);
        }

        private void SetAddrTagButton_Tapped(object sender, EventArgs e)
        {
            if (!FieldbusService.Entity.FieldbusModuleIsOnline) return;
            StopSearchDevice();
            _SearchDeviceClickFlag = false;
            // With more than one device known, the multi-device dialog gets the whole set; with
            // exactly one, the single-device dialog is opened for it; with none, the tap does
            // nothing.
            if (dicDeviceSet.Count > 1)
            {
                using (SetDeviceForm device = new SetDeviceForm(fieldbusType, dicDeviceSet))
                {
                    OtherFormOpenFlag = true;
                    device.ShowDialog();
                    OtherFormOpenFlag = false;
                    // OK from either dialog means a setting changed, so a clearing search runs.
                    // Abort closes this form only if the module is really offline.
                    if (device.DialogResult == DialogResult.OK)
                    {
                        SearchButtonClickProc(true);
                    }
                    else if (device.DialogResult == DialogResult.Abort)
                    {
                        if (!FieldbusService.Entity.FieldbusModuleIsOnline)
                        {
                            FieldbusService.Entity.AsyncWorker.ClearList();
                            this.DialogResult = DialogResult.Abort;
                        }
                    }
                }
            }
            else
            {
                if (dicDeviceSet.Count == 0)
                    return;
                using (SetAddrTagForm setAddr = new SetAddrTagForm(fieldbusType, dicDeviceSet.First().Key, dicDeviceSet.First().Value))
                {
                    OtherFormOpenFlag = true;
                    setAddr.ShowDialog();
                    OtherFormOpenFlag = false;
                    if (setAddr.DialogResult == DialogResult.OK)
                    {
                        SearchButtonClickProc(true);
                    }
                    else if (setAddr.DialogResult == DialogResult.Abort)
                    {
                        if (!FieldbusService.Entity.FieldbusModuleIsOnline)
                        {
                            this.DialogResult = DialogResult.Abort;
                        }
                    }
                }
            }
        }

        private void SearchButton_Tapped(object sender, EventArgs e)
        {
            // Toggles the search: starts a clearing search or, if one is running, stops it.
            if (!FieldbusService.Entity.FieldbusModuleIsOnline) return;
            SearchButtonClickProc(true);
        }

        /// <summary>
        /// A toggle: when no search is running it starts one, otherwise it calls StopSearchDevice.
        /// clearDeviceFlag wipes the local list, the tag set and the service's devices first.
        /// Without it, old rows stay and new results are merged by address.
        /// </summary>
        private void SearchButtonClickProc(bool clearDeviceFlag)
        {
            lblNotice.Visible = false;
            if (!_IsSearchStarted)
            {
                SearchSetAddrTagBar.RightButton.Image = ImagesManager.General.SearchStop_Bottom;
                animationBox.Visible = true;
                _IsSearchStarted = true;
                FieldbusService.Entity.FieldbusModuleOfflineTipCount = 0;
                // The bottom bar is disabled while the state is reset and the search is queued,
                // then enabled again so the same button can stop the search.
                SearchSetAddrTagBar.Enabled = false;
                if (clearDeviceFlag)
                {
                    SearchSetAddrTagBar.LeftButton.Visible = false;
                    dicDeviceSet.Clear();
                    FieldbusService.Entity.ClearAllDevices();
                    _SearchDeviceClickFlag = true;
                    FieldbusService.Entity.TriggerEvent();
                    list.Clear();
                }
                pageList.TotalItemCount = list.Count;
                Indicator.TotalPageNo = pageList.TotalPageCount;
                pageList.UpdateCurrentPage();
                // The search itself runs as SearchDevicesCallBack on the service's AsyncWorker,
                // not on the UI thread.
                XAsyncCall call = new XAsyncCall(null, SearchDevicesCallBack, -1, 1, null);
                FieldbusService.Entity.AsyncWorker.Add(call);

                SearchSetAddrTagBar.Enabled = true;
            }
            else
            {
                StopSearchDevice();
            }

        }

        /// <summary>
        /// Searching Devices.
        /// </summary>
        /// <param name="call"></param>
        /// <param name="callResult"></param>
        public void SearchDevicesCallBack(XAsyncCall call, out XAsyncCallResult callResult)
        {
            int count;
            // The result stays Processing unless an exception occurs, including when nothing is
            // found and the search state is left running.
            callResult = XAsyncCallResult.Processing;
            try
            {
                // A search stopped after it was queued does nothing further.
                if (!_IsSearchStarted) return;
                count = StartSearchDevice();

                if (count > 0)
                {
                    NotifyDisplayDevices(count);
                }
                else
                {
                    // When a search finds nothing while devices are still cached, all device state
                    // is dropped on the UI thread: the tag set, the service dictionaries, the IPC
                    // device entries, the grid rows and the edit button.
                    if (_IsSearchStarted && FieldbusService.Entity.dictOnlineDevice.Count > 0)
                    {
                        UIHelper.UIThread(this,
                           () =>
                           {
                               dicDeviceSet.Clear();
                               FieldbusService.Entity.dictOnlineDevice.Clear();
                               FieldbusService.Entity.dictOnlineDeviceProcessName.Clear();
                               FieldbusIpcApi.ClearDevice(255);
                               SearchSetAddrTagBar.LeftButton.Visible = false;
                               list.Clear();
                               UIHelper.UIThread(this,
                                       () =>
                                       {
                                           pageList.TotalItemCount = list.Count;
                                           Indicator.TotalPageNo = pageList.TotalPageCount;
                                           pageList.UpdateCurrentPage();
                                       },
                                       () =>
                                       {
                                       });
                           },
                           () =>
                           {
                           });
                    }
                }
            }
            catch (Exception e)
            {
                callResult = XAsyncCallResult.Error;
                LogHelper.WriteError(typeof(SearchingForm), "\nSearchDevicesCallBack Error: " + e.Message + e.StackTrace);
            }
        }

        /// <summary>
        /// Also called by the constructor with the cached device count. A positive count empties
        /// the worker queue, which ends the search, then lists every device in dictOnlineDevice.
        /// This includes devices kept from earlier searches, not just the count found.
        /// </summary>
        public void NotifyDisplayDevices(int count)
        {
            // Let this control do UI thread.
            UIHelper.UIThread(this,
                () =>
                {
                    if (count > 0)
                    {
                        FieldbusService.Entity.AsyncWorker.ClearList();
                        foreach (byte item in FieldbusService.Entity.dictOnlineDevice.Keys)
                        {
                            // FF rows show the PD tag, manufacturer and device ID. PA rows show
                            // the device ID, manufacturer and 4-digit ident number.
                            if (fieldbusType == FieldbusType.FF_H1)
                            {
                                AddDevice(item, FieldbusService.Entity.dictOnlineDevice[item].strDevicePdTag,
                                     FieldbusService.Entity.dictOnlineDevice[item].strManufacName,
                                     FieldbusService.Entity.dictOnlineDevice[item].strDeviceId,
                                         FieldbusService.Entity.dictOnlineDevice[item].deviceType);
                            }
                            else
                            {
                                AddDevice(item, FieldbusService.Entity.dictOnlineDevice[item].strDeviceId,
                                    FieldbusService.Entity.dictOnlineDevice[item].strManufacName,
                                    FieldbusService.Entity.dictOnlineDevice[item].strIdentNumber,
                                        FieldbusService.Entity.dictOnlineDevice[item].deviceType);
                            }
                        }

                        animationBox.Visible = false;
                        // The search-start image used here is SearchStart_Bottom, while
                        // StopSearchDevice sets SearchStart.
                        SearchSetAddrTagBar.RightButton.Image = ImagesManager.General.SearchStart_Bottom;
                        _IsSearchStarted = false;
                        SearchSetAddrTagBar.LeftButton.Visible = true;
                    }
                    else if (_IsSearchStarted)
                    {
                        // A count of 0 or less during a search just stops it.
                        StopSearchDevice();
                    }
                },
                () =>
                {
                });
        }

        /// <summary>
        /// Safe to call from the worker or the UI thread, since all of its work is marshalled to
        /// the UI thread. The search state, worker queue, animation and button image are reset
        /// together.
        /// </summary>
        private void StopSearchDevice()
        {
            // Let this control do UI thread.
            UIHelper.UIThread(this,
                () =>
                {
                    _IsSearchStarted = false;
                    FieldbusService.Entity.AsyncWorker.ClearList();
                    animationBox.Visible = false;
                    SearchSetAddrTagBar.RightButton.Image = ImagesManager.General.SearchStart;
                },
                () =>
                {
                });
        }

        /// <summary>
        /// Returns the device count reported by SearchDevice, not the number of devices parsed
        /// successfully. The address buffer holds up to 31 addresses.
        /// </summary>
        private int StartSearchDevice()
        {
            byte[] temp = new byte[31];
            byte tempCount = 0;
            try
            {
                short searchRlt = FieldbusIpcApi.SearchDevice(fieldbusType, ref temp, ref tempCount);

                if (searchRlt == 0 && tempCount > 0)
                {
                    // The worker thread is paused while each found address is queried, then
                    // restarted after the loop.
                    FieldbusService.Entity.AsyncWorker.PauseThread();
                    if (fieldbusType == FieldbusType.FF_H1)
                    {
                        string deviceIdTag = null;
                        string devTag = null;
                        byte i = 0;
                        for (; i < tempCount; i++)
                        {
                            // A zero address ends the list early, even if tempCount is larger.
                            if (temp[i] == 0x00) break;
                            int searchIdentRlt = FieldbusIpcApi.GetFFDeviceIdTag(temp[i], ref deviceIdTag, ref devTag);

                            if (searchIdentRlt == 0)
                            {
                                try
                                {
                                    // The first 6 characters of the ID are the hex ident and the
                                    // next 4 the hex manufacturer type. Example: "1A2B3C0005…"
                                    // gives ident 0x1A2B3C = 1715004 and type 5. The stored device
                                    // ID is the first 10 characters.
                                    string devIdent = deviceIdTag.Substring(0, 6);
                                    string devMfrType = deviceIdTag.Substring(6, 4);
                                    uint devIdTemp = Convert.ToUInt32(devIdent, 16);
                                    UInt16 devMfrTypeTemp = Convert.ToUInt16(devMfrType, 16);
                                    DeviceType devType = DeviceType.GetHDeviceTypeById(devIdTemp, devMfrTypeTemp);
                                    string manufactName = Manufacturer.GetManufacturerName(devIdTemp);


                                    FieldbusDevice fbDevice = new FieldbusDevice();
                                    fbDevice.deviceStatus = DeviceStatus.NotInit;
                                    fbDevice.deviceType = devType.DeviceCategory;
                                    fbDevice.deviceTypeName = devType.DeviceTypeName;
                                    fbDevice.strDeviceId = deviceIdTag.Substring(0, 10);
                                    fbDevice.strDevicePdTag = devTag.Trim();
                                    fbDevice.strManufacName = manufactName;
                                    // An address already in dictOnlineDevice makes Add throw. As
                                    // with a short or non-hex ID, the device is skipped, its
                                    // earlier entry is kept and its tag is not refreshed.
                                    FieldbusService.Entity.dictOnlineDevice.Add(temp[i], fbDevice);
                                }
                                catch (Exception)
                                {
                                    continue;
                                }
                                SetDeviceTag(temp[i], devTag.Trim());
                            }
                        }
                    }
                    else
                    {
                        string deviceIdTag = null;
                        UInt16 mfrId = 0;
                        UInt16 deviceTypeId = 0;
                        byte i = 0;
                        for (; i < tempCount; i++)
                        {
                            if (temp[i] == 0x00) break;
                            int searchIdentRlt = FieldbusIpcApi.GetPADeviceIdTag(temp[i], ref deviceIdTag, ref mfrId, ref deviceTypeId);

                            if (searchIdentRlt == 0)
                            {
                                try
                                {
                                    string manufactName = Manufacturer.GetPaManufacturerName(mfrId);

                                    FieldbusDevice fbDevice = new FieldbusDevice();
                                    // The PA ident number is stored as 4 uppercase hex digits, for
                                    // example deviceTypeId 4660 becomes "1234". Both the type name
                                    // and the tag are the trimmed device ID.
                                    fbDevice.strIdentNumber = string.Format("{0:X4}", deviceTypeId);
                                    fbDevice.strDeviceId = deviceIdTag.Trim();
                                    fbDevice.deviceTypeName = fbDevice.strDeviceId;
                                    fbDevice.strManufacName = manufactName;

                                    FieldbusService.Entity.dictOnlineDevice.Add(temp[i], fbDevice);

                                    SetDeviceTag(temp[i], deviceIdTag.Trim());
                                }
                                catch (Exception)
                                {

                                }
                            }
                        }
                    }
                    FieldbusService.Entity.AsyncWorker.RestartThread();
                }
                else if (searchRlt < 0)
                {
                    // A negative result stops the search. A popup is shown only if the error code
                    // maps to a message key.
                    StopSearchDevice();
                    string errMsg = null;
                    if (0 == FieldbusService.Entity.GetParamReadWriteErrorInfo(searchRlt, ref errMsg))
                    {
                        UIHelper.UIThread(this,
                            () =>
                            {
                                Sound.Error();
                                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(errMsg),
                                    FieldbusService.ShowMessagePopupTitle,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Information);
                            },
                            () =>
                            {
                            });
                    }
                }

            }
            catch (Exception)
            {
                LogHelper.WriteDebug(typeof(SearchingForm), "StartSearchDevice Excute Faield!---");
            }

            return tempCount;
        }
        #endregion




        /// <summary>
        ///    Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only designer-created components are disposed here; menuForm is closed in OnClosing.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        //Required by the Windows Form Designer
        private Container components = null;


        /// <summary>
        ///     Required method for Designer support - do not modify 
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.SearchSetAddrTagBar = new ucTitleBar();
            this.animationBox = new ucAnimation();
            this.Indicator = new ucAutoPageIndicator();
            this.lblNotice = new ucLabel();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = SOLVIZA.UI.Components.TitleBarStyle.TitleAndHomeButton;
            this.titleBar.LeftButton.Image = ImagesManager.General.Home;

            this.titleBar.RightButton.Image = ImagesManager.Menu.More;
            this.titleBar.RightButton.ActiveImage = ImagesManager.Menu.More_Active;
            this.titleBar.LeftButton.Tapped += new System.EventHandler(this.HomeBackButton_Tapped);
            this.titleBar.RightButton.Tapped += new System.EventHandler(this.ConfigMenuButton_Tapped);
            // 
            // SearchSetAddrTagBar
            // 
            this.SearchSetAddrTagBar.Location = new System.Drawing.Point(0, 730);
            this.SearchSetAddrTagBar.Name = "SearchSetAddrTagBar";
            this.SearchSetAddrTagBar.Style = SOLVIZA.UI.Components.TitleBarStyle.TitleAndHomeButton;
            this.SearchSetAddrTagBar.LeftButton.Image = ImagesManager.General.Edit;
            this.SearchSetAddrTagBar.LeftButton.Visible = false;
            this.SearchSetAddrTagBar.RightButton.Visible = true;
            this.SearchSetAddrTagBar.RightButton.Image = ImagesManager.General.SearchStart;

            this.SearchSetAddrTagBar.LeftButton.Tapped += new System.EventHandler(this.SetAddrTagButton_Tapped);
            this.SearchSetAddrTagBar.RightButton.Tapped += new System.EventHandler(this.SearchButton_Tapped);
            this.SearchSetAddrTagBar.IsShowHome = false;
            // 
            // animationBox
            // 
            this.animationBox.BottomBorder = true;
            this.animationBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(200)))), ((int)(((byte)(200)))));
            this.animationBox.Location = new System.Drawing.Point(220, 690);
            this.animationBox.Name = "animationBox";
            this.animationBox.RightBorder = false;
            this.animationBox.Size = new System.Drawing.Size(39, 39);
            this.animationBox.TabIndex = 1;
            this.animationBox.Images = ImagesManager.Animation.Searchings;
            this.animationBox.Visible = false;
            // 
            // Indicator
            // 
            this.Indicator.Location = new System.Drawing.Point(85, 690);
            this.Indicator.Size = new System.Drawing.Size(310, 35);
            this.Indicator.OnBtnPageTapped += new EventHandler(lblPage_Tapped);
            this.Indicator.IndicatorPageChangeHander = new SOLVIZA.Windows.Forms.ucPageIndicator.OnPageIndexChangedHandler(IndicatorPageIndexChanged);
            this.Indicator.Visible = true;
            // 
            // lblNotice
            // 
            this.lblNotice.Font = new System.Drawing.Font("SimSun", 12F, System.Drawing.FontStyle.Regular);
            this.lblNotice.Location = new System.Drawing.Point(1, 640);
            this.lblNotice.Name = "lblNotice";
            this.lblNotice.Size = new System.Drawing.Size(480, 40);
            this.lblNotice.TabIndex = 16;
            this.lblNotice.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageAtLeftCenter;
            this.lblNotice.Text = StringsManager.GetString("Fieldbus_Search_Tip");
            this.lblNotice.ForeColor = ThemesManager.Theme.InfoTextClr;
            this.lblNotice.Visible = false;
            // 
            // SearchingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.SearchSetAddrTagBar);
            this.Controls.Add(this.animationBox);
            this.Controls.Add(this.Indicator);
            this.Controls.Add(this.lblNotice);
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Name = "SearchingForm";
            this.Text = "SearchingForm";
            this.ResumeLayout(false);

        }



    }
}
