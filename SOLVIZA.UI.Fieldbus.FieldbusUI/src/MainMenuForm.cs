/*
 * Shows one connected fieldbus device's process, setup or service menu as a paged one-column list,
 * lets the user switch between the three menus, and opens detail, setup or method forms for a
 * tapped item. Each menu switch clears the shared asynchronous worker queue, then InitDisplayItem
 * refills the list field and queues read calls. ReadProcessCallBack and ReadParamCallBack run on
 * that worker, write results into the item and into shared FieldbusService caches, and ask the UI
 * thread to repaint the current page. The page grid pulls rows from the list through
 * PageList_GetPageData and draws them with PageList_OnDrawItem, while the indicator and the grid
 * keep each other's page index in step. Device and module offline events are subscribed in the
 * constructor and removed in OnClosing, and OtherFormOpenFlag silences them while a child dialog
 * opened from here is showing.
 */
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.UI.Fieldbus.FieldbusUI.MethodUI;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using XmasCE.IO.Log;
using SOLVIZA.Resources;
using XmasCE.OS;
using XmasCE.OS.Async;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    /// <summary>
    /// Used as a modal dialog whose DialogResult tells the caller how it ended: OK from the
    /// calibrator OK path, Cancel after a disconnect or when the module is found offline while
    /// building items, and Abort when the fieldbus module goes offline.
    /// </summary>
    public class MainMenuForm : ucForm
    {
        /// <summary>
        /// This constant shouldn't be changed to another value,
        /// because an adaption work will be needed for following composite methods
        /// private void PageList_OnItemClicked(FieldbusSetupItemInfo obj)
        /// private void InitDisplayItem(FieldbusDevice device)
        /// </summary>
        private const string writeBlockScheduleDisplayLabel = "Write IO Block Schedule";

        #region IDispose

        /// <summary>
        /// Disposes the designer container only on an explicit Dispose and not from a finalizer,
        /// then lets the base form release its own controls and handles.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            titleBar = new SOLVIZA.UI.Components.ucTitleBar();
            Indicator = new ucAutoPageIndicator();
            pnl = new ucPanel();
            btnSetup = new ucButton();
            btnService = new ucButton();
            btnProcess = new ucButton();
            pnl.SuspendLayout();
            this.SuspendLayout();
            //
            //pnl
            //
            pnl.AutoScroll = true;
            pnl.Controls.Add(this.btnSetup);
            pnl.Controls.Add(this.btnService);
            pnl.Controls.Add(this.btnProcess);
            pnl.Location = new System.Drawing.Point(0, 720);
            pnl.Name = "pnl";
            pnl.Size = new System.Drawing.Size((int)((double)(480)), (int)((double)(80)));
            //
            //btnProcess
            //
            this.btnProcess.LocalizableTextKeyword = "HART_Process";
            this.btnProcess.Location = new System.Drawing.Point(5, 0);
            this.btnProcess.Name = "btnProcess";
            this.btnProcess.Size = new System.Drawing.Size((int)((double)(155)), (int)((double)(80)));
            this.btnProcess.TabIndex = 2;
            this.btnProcess.Text = "Process";
            this.btnProcess.TextHeight = 80;
            this.btnProcess.TransParent = false;
            this.btnProcess.BackColor = SOLVIZA.Resources.ThemesManager.Theme.ButtonBackColor;
            this.btnProcess.Tapped += new System.EventHandler(this.btnProcess_Tapped);
            //
            //btnSetup
            //
            this.btnSetup.LocalizableTextKeyword = "Setup";
            this.btnSetup.Location = new System.Drawing.Point(165, 0);
            this.btnSetup.Name = "btnSetup";
            this.btnSetup.Size = new System.Drawing.Size((int)((double)(150)), (int)((double)(80)));
            this.btnSetup.TabIndex = 0;
            this.btnSetup.Text = "Setup";
            this.btnSetup.TextHeight = 80;
            this.btnSetup.BackColor = SOLVIZA.Resources.ThemesManager.Theme.ButtonBackColor;
            this.btnSetup.TransParent = false;
            this.btnSetup.Tapped += new System.EventHandler(this.btnSetup_Tapped);
            //
            //btnService
            //
            this.btnService.LocalizableTextKeyword = "Fieldbus_Service";
            this.btnService.Location = new System.Drawing.Point(320, 0);
            this.btnService.Name = "btnService";
            this.btnService.Size = new System.Drawing.Size(155, 80);
            this.btnService.TabIndex = 1;
            this.btnService.Text = "Service";
            this.btnService.TextHeight = 80;
            this.btnService.BackColor = SOLVIZA.Resources.ThemesManager.Theme.ButtonBackColor;
            this.btnService.TransParent = false;
            this.btnService.Tapped += new System.EventHandler(this.btnService_Tapped);
            //
            //titleBar
            //
            this.titleBar.Location = new System.Drawing.Point(0, 50);
            this.titleBar.Name = "titleBar";
            titleBar.Style = TitleBarStyle.BackDisconnect;
            titleBar.RightButton.Image = SOLVIZA.Resources.ImagesManager.General.Disconnect;
            titleBar.RightButton.Tapped += new EventHandler(this.DisConnectButton_Tapped);
            //
            //Indicator
            //
            this.Indicator.Location = new System.Drawing.Point(85, 680);
            this.Indicator.Size = new System.Drawing.Size(310, 35);
            this.Indicator.OnBtnPageTapped += new System.EventHandler(this.lblPage_Tapped);
            this.Indicator.IndicatorPageChangeHander = new ucPageIndicator.OnPageIndexChangedHandler(this.IndicatorPageIndexChanged);
            this.Indicator.Visible = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.Indicator);
            this.Controls.Add(this.pnl);
            this.ClientSize = new System.Drawing.Size((int)((double)(480)), (int)((double)(800)));
            this.Name = "MainMenuForm";
            this.Text = "MainMenuForm";
            pnl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        /// <summary>
        /// Its right button is wired to DisConnectButton_Tapped in InitializeComponent. In
        /// calibrator process mode the constructor turns it into an OK button.
        /// </summary>
        private SOLVIZA.UI.Components.ucTitleBar titleBar;
        /// <summary>
        /// Protocol passed in by the caller. It decides which comma-separated field of a reply
        /// holds the value, status or unit, how far setup blocks are trimmed, and whether the
        /// write-schedule item appears.
        /// </summary>
        private FieldbusType fieldbusType = FieldbusType.Hart;

        #region 需要新增的变量

        /// <summary>
        /// The menu now shown. InitDisplayItem, PageList_OnItemClicked and PageList_OnDrawItem all
        /// branch on it, and the three tab handlers change it before rebuilding the list.
        /// </summary>
        private MenuType menuType = MenuType.ProcessMenu;

        /// <summary>
        /// Looked up in dictOnlineDevice by the current address in the constructor. It stays null
        /// when that address is 0 or is not a key of the dictionary.
        /// </summary>
        private FieldbusDevice CurrentConnectDevice = null;

        /// <summary>
        /// Name of the process item marked as selected in calibrator mode. InitDisplayItem or a tap
        /// sets it, and DisConnectButton_Tapped writes it back as the process variable.
        /// </summary>
        private string _SelectItem = null;

        /// <summary>
        /// Label of the tapped process item. When it is non-null, DisConnectButton_Tapped passes it
        /// together with the name to SetProcessVariableName.
        /// </summary>
        private string _SelectItemLabel = null;

        /// <summary>
        /// True when a sensor device has more than one STB or AI block, or an FF device has more
        /// than one FB block. InitDisplayItem then builds matching process items with the
        /// constructor that receives the menu name twice.
        /// </summary>
        private bool doubleBlockFlag = false;

        /// <summary>
        /// Manufacturer id parsed from the RB_MANUFAC_ID read. The RB_DEV_TYPE read uses it for the
        /// device type lookup, so it is still 0 if that read ran first.
        /// </summary>
        private uint manufacID = 0;

        /// <summary>
        /// Counts consecutive read failures shared by both read callbacks. Any successful read
        /// resets it, and so does InitDisplayItem. Once it exceeds
        /// FieldbusService.ReadParamMaxRetryTimes, the whole worker queue is cleared.
        /// </summary>
        private byte readParamFailedCnt = 0;
        #endregion
        #region Members

        /// <summary>
        /// Backing store for every row of the current menu. The grid only asks PageList_GetPageData
        /// for slices, so after each change TotalItemCount must be reset and the page redrawn.
        /// </summary>
        private List<FieldbusSetupItemInfo> list = new List<FieldbusSetupItemInfo>();
        /// <summary>
        /// InitialPageList configures it with one column and eight rows, which gives eight items
        /// per page.
        /// </summary>
        private ucPageGrid<FieldbusSetupItemInfo> pageList = new ucPageGrid<FieldbusSetupItemInfo>();
        /// <summary>
        /// Bottom strip at y 720 that holds the three menu tab buttons.
        /// </summary>
        private ucPanel pnl;
        private ucButton btnSetup;
        private ucButton btnService;
        private ucButton btnProcess;

        #endregion

        /// <summary>
        /// Fix A_Ok + B_Ok “back” bug of indication in A OK window
        /// </summary>
        private bool OtherFormOpenFlag = false; /// 这个用作标示判断是否有子窗体打开，主要是针对子窗体间弹Modbus离线出现的bug进行修正

        /// <summary>
        /// Page indicator under the grid. Its page changes go to IndicatorPageIndexChanged, and
        /// tapping it opens the page-number box in lblPage_Tapped.
        /// </summary>
        private SOLVIZA.Windows.Forms.ucAutoPageIndicator Indicator;

        /// <summary>
        /// addr and tag only build the title. The menu content comes from the device stored under
        /// FieldbusService.Entity.CurrentConnectDeviceAddr.
        /// </summary>
        public MainMenuForm(FieldbusType fieldbusType, string addr,string tag, MenuType menuType)
        {
            //
            // This call is required by the Windows Form Designer.
            //
            InitializeComponent();

            this.fieldbusType = fieldbusType;

            this.menuType = menuType;

            // Layout stays suspended while buttons are rearranged and items are built. It resumes
            // once InitialPageList has placed the grid.
            this.SuspendLayout();

            // The combined address and tag text is passed through the string lookup as a key
            // before it becomes the title.
            titleBar.Title = StringsManager.GetString( addr + " : " + tag);

            // In calibrator mode all three tabs are hidden, so the form shows only the menu it was
            // opened with. For the process menu the title buttons become Cancel and OK, and
            // tapping the right one accepts the selection in DisConnectButton_Tapped.
            if (FieldbusService.CalibratorMenuFlag)
            {
                btnProcess.Visible = false;
                btnSetup.Visible = false;
                btnService.Visible = false;
                if (this.menuType == MenuType.ProcessMenu)
                {
                    titleBar.LeftButton.Image = SOLVIZA.Resources.ImagesManager.General.Cancel;
                    titleBar.RightButton.Image = SOLVIZA.Resources.ImagesManager.General.Ok;
                }
            }
            else
            {
                // Outside calibrator mode the left title button shows the Home image and the home
                // marker is hidden.
                titleBar.LeftButton.Image = SOLVIZA.Resources.ImagesManager.General.Home;
                titleBar.IsShowHome = false;

                // With the default DD loaded and a device that is not an instrument, Service is
                // hidden and the other two tabs widen to 210 pixels: Process spans 20–230 and
                // Setup 250–460 of the 480-pixel strip. The dictionary indexer requires the
                // current address to be a key.
                if (FieldbusService.LoadDefaultDDFlag && FieldbusService.Entity.dictOnlineDevice[ FieldbusService.Entity.CurrentConnectDeviceAddr].deviceType != DeviceCategory.Instrument)
                {
                    btnService.Visible = false;
                    btnProcess.Location = new Point(20, 0);
                    btnProcess.Size = new Size(210, 80);
                    btnSetup.Location = new Point(250, 0);
                    btnSetup.Size = new Size(210, 80);
                }
            }

            // Highlights the starting tab in blue. The tab handlers repeat this pattern when the
            // user switches menus.
            if (menuType == MenuType.ProcessMenu)
            {
                btnProcess.BackColor = Color.Blue;
            }
            else if (menuType == MenuType.SetupMenu)
            {
                btnSetup.BackColor = Color.Blue;
            }
            else if (menuType == MenuType.ServiceMenu)
            {
                btnService.BackColor = Color.Blue;
            }

            if (FieldbusService.Entity.CurrentConnectDeviceAddr != 0 && FieldbusService.Entity.dictOnlineDevice.ContainsKey( FieldbusService.Entity.CurrentConnectDeviceAddr))
            {
                CurrentConnectDevice = FieldbusService.Entity.dictOnlineDevice[FieldbusService.Entity.CurrentConnectDeviceAddr];
            }

            #region 处理有两个sensor block的情况
            // GetSensorBlockNum matches names by substring. So a sensor with blocks named STB1 and
            // STB2 gives a count of 2 and sets the flag.
            doubleBlockFlag = false;

            if (CurrentConnectDevice.deviceType == DeviceCategory.Sensor && (GetSensorBlockNum(CurrentConnectDevice.setupMenu, "STB") > 1 || GetSensorBlockNum(CurrentConnectDevice.setupMenu, "AI") > 1))
            {
                doubleBlockFlag = true;
            }

            // For FF devices, more than one block whose name contains FB also sets the flag,
            // whatever the device category.
            if (fieldbusType == FieldbusType.FF && GetSensorBlockNum(CurrentConnectDevice.setupMenu, "FB") > 1)
            {
                doubleBlockFlag = true;
            }
            #endregion
            // Items are built before InitialPageList so that the grid's first TotalItemCount
            // already includes them.
            InitDisplayItem(CurrentConnectDevice);

            this.InitialPageList();

            this.ResumeLayout();

            // Removing each handler before adding it keeps at most one subscription from this
            // instance. Delegates built from the same method and target compare equal, so removal
            // with a new delegate instance works.
            FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= new FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);

            FieldbusService.Entity.OnNotifyDeviceOfflineEvent += new FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent += new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
        }

        /// <summary>
        /// Returns true when FieldbusService reports the device as not connected. It shows no
        /// message itself.
        /// </summary>
        public static bool NotifyFieldbusDeviceOfflineTip()
        {
            bool isDeviceOffline = !FieldbusService.Entity.DeviceIsConnected();

            if (isDeviceOffline)
            {
                return true;
            }
            return false;
        }

        #region 离线事件处理
        /// <summary>
        /// 离线事件处理
        /// </summary>
        /// <param name="deviceType"></param>
        private void OnNotifyFieldbusDeviceOffline(string deviceType)
        {
            // The notice is run through UIHelper.UIThread. The second delegate given to it
            // unsubscribes this handler from the device offline event.
            UIHelper.UIThread(this, () =>
            {
                // While a child dialog opened from this form is showing, no sound or popup is
                // produced. The event is dropped, not queued for later.
                if (!OtherFormOpenFlag)
                {
                    LogHelper.WriteInfo(typeof(MainMenuForm), "OnNotifyFieldbusDeviceOffline() Excute-----");
                    Core.Sound.Error();
                    string strDesc = string.Format(StringsManager.GetString("Fieldbus_Device_Offline"), deviceType.Trim());
                    // Only a message is shown, which disappears after 8000 ms. This form stays
                    // open and its list is left as it is.
                    GlobalPopupManager.ShowMessagePopup(strDesc, FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information, 8000);
                }
            }, () =>
            {
                FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= new FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);
            });
        }
        private void OnNotifyFieldbusModuleOffline(string notifyInfo)
        {
            try
            {
                // The module offline path is wrapped in try/catch, so an exception from
                // marshalling is handled here instead of reaching the code that raised the event.
                UIHelper.UIThread(this, () =>
                {
                    // Connected devices are cleared even while a child dialog is open. So the
                    // service state is reset whatever OtherFormOpenFlag says.
                    FieldbusService.Entity.ClearConnectedDevices();

                    if (!OtherFormOpenFlag)
                    {
                        LogHelper.WriteInfo(typeof(MainMenuForm), "OnNotifyFieldbusModuleOffline() Excute-----");

                        SearchingForm.ShowMessagePopupFieldbusOfflineTip(notifyInfo);//popup info tip

                        // Setting DialogResult on a modal form closes it, and the caller receives
                        // Abort.
                        DialogResult = DialogResult.Abort;
                    }
                }, () =>
                {
                    FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
                });
            }
            catch (Exception)
            {
                // On failure the handler is unsubscribed, an error sound plays and the failure is
                // logged. No exception escapes.
                FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);
                Core.Sound.Error();
                LogHelper.WriteDebug(typeof(MainMenuForm), "OnNotifyFieldbusModuleOffline Excute Faield!---");
            }
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            // Pending reads are dropped before closing because queued callbacks write into this
            // form's list and grid. Both offline handlers are removed so the service no longer
            // calls into the closed form.
            FieldbusService.Entity.AsyncWorker.ClearList();  //candel all the Async works 

            FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= new FieldbusService.OnNotifyDeviceOfflineEvetHandler(OnNotifyFieldbusDeviceOffline);
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= new FieldbusService.OnNotifyFieldbusModuleOfflineEvetHandler(OnNotifyFieldbusModuleOffline);

            base.OnClosing(e);
        }
        #endregion
        /// <summary>
        /// 返回连接状态
        /// </summary>
        private void HomeBackButton_Tapped(object sender, EventArgs e)
        {
            // Clears queued reads and blocks the UI thread for 200 ms before closing with OK.
            FieldbusService.Entity.AsyncWorker.ClearList();  //candel all the Async works

            Thread.Sleep( 200);
 
            this.DialogResult = DialogResult.OK;
        }
        /// <summary>
        /// 断开连接按键
        /// </summary>
        private void DisConnectButton_Tapped(object sender, EventArgs e)
        {
            // The right title button acts as OK in calibrator process mode and as Disconnect in
            // every other case.
            if (FieldbusService.CalibratorMenuFlag && menuType == MenuType.ProcessMenu)
            {
                FieldbusService.Entity.AsyncWorker.ClearList();  //candel all the Async works

                Thread.Sleep(200);
                // The selection is written back only when one exists and it differs from the
                // current process variable name. When a label was captured, the two-argument
                // overload is used.
                if (_SelectItem != null&&_SelectItem!=FieldbusService.Entity.GetProcessVariable().Name)
                {
                    if (_SelectItemLabel == null)
                    {
                        FieldbusService.Entity.SetProcessVariableName(_SelectItem);
                    }
                    else
                    { FieldbusService.Entity.SetProcessVariableName(_SelectItem,_SelectItemLabel); }
                }
                
                this.DialogResult = DialogResult.OK;//当数据正常退出时在这里需要改变选择变量
            }
            else
            {
                // Disconnect path: connected devices are cleared, the service event is raised, and
                // a SearchingForm for the same protocol is shown modally. After that this form
                // closes with Cancel.
                FieldbusService.Entity.ClearConnectedDevices();

                FieldbusService.Entity.TriggerEvent();

                using (SearchingForm form = new SearchingForm( fieldbusType))
                {
                    // The flag is set around the modal search so that offline events during it
                    // neither show popups here nor close this form with Abort.
                    OtherFormOpenFlag = true;
                    form.ShowDialog();
                    OtherFormOpenFlag = false;
                }

                this.DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// 读取Process到界面显示 20150504
        /// </summary>
        public void ReadProcessCallBack(XAsyncCall call, out XAsyncCallResult callResult)
        {
            // If the device is no longer connected, every queued call is discarded and this call
            // reports Failed.
            if (!FieldbusService.Entity.DeviceIsConnected()) 
            { 
                FieldbusService.Entity.AsyncWorker.ClearList();
                callResult = XAsyncCallResult.Failed;
                return; 
            }

            // Abort is the result left in place when the parameter is not an item or has no name.
            callResult = XAsyncCallResult.Abort;
            try
            {
                FieldbusSetupItemInfo info = call.Param as FieldbusSetupItemInfo;
                if (info == null || info.Name == null)
                {
                    return; 
                }

                string value = null;
                string unitValue = null;
                string values = null;

                // readBufferFlag false skips the INIT buffer check in GetParamValue, so every
                // process read goes to the device.
                short paramCommResult = GetParamValue(info.Name, false, ref value); //never read in cache

                // A nonzero code counts as a failure only when GetParamReadWriteErrorInfo returns
                // 0. For any other code, processing continues with whatever the value holds.
                if (paramCommResult != 0)
                {
                    string errorInfo = null;
                    byte result = 0;
                    if ((result = FieldbusService.Entity.GetParamReadWriteErrorInfo(paramCommResult, ref errorInfo)) == 0)
                    {
                        info.Tag = "------";
                        // Logs only from the second consecutive failure on, because the counter is
                        // checked before it is incremented.
                        if (readParamFailedCnt > 0) LogHelper.WriteDebug(typeof(MainMenuForm), "ReadProcessCallBack() " + info.Name + " read err: " + errorInfo);
                        callResult = XAsyncCallResult.Failed; // Retry
                        readParamFailedCnt++;
                        // With ReadParamMaxRetryTimes at 3, the fourth consecutive failure raises
                        // the counter to 4 and clears the whole queue. That stops reads for every
                        // item, not only this one.
                        if (readParamFailedCnt > FieldbusService.ReadParamMaxRetryTimes) FieldbusService.Entity.AsyncWorker.ClearList();
                        return;
                    }
                }
                // A successful or tolerated read resets the shared counter, so failures must be
                // consecutive across all items to clear the queue.
                readParamFailedCnt = 0;

                // An empty value leaves the item untouched and ends with Failed through the else
                // branch below.
                if (!string.IsNullOrEmpty(value))
                {
                    paramCommResult = FieldbusIpcApi.GetParamUnit(fieldbusType, FieldbusService.Entity.CurrentConnectDeviceAddr, info.Name, ref unitValue);
                    if (paramCommResult != 0)
                    {
                        // The unit is blanked before the error check, so a failed unit read also
                        // clears any unit shown earlier.
                        info.Unit = string.Empty;
                        string errorInfo = null;
                        if (FieldbusService.Entity.GetParamReadWriteErrorInfo(paramCommResult, ref errorInfo) == 0)
                        {
                            callResult = XAsyncCallResult.Failed; // Retry
                            readParamFailedCnt++;
                            if (readParamFailedCnt > FieldbusService.ReadParamMaxRetryTimes) FieldbusService.Entity.AsyncWorker.ClearList();
                            return;
                        }
                    }
                    List<string> value2List = new List<string>();
                    List<string> unit = new List<string>();

                    // Replies are comma-separated. For FF, field 0 is the value and an optional
                    // field 1 is a numeric status; for HART, field 0 is the status text and field
                    // 1 the value. Units follow the same position per protocol.
                    value2List = new List<string>(value.Split(','));
                    if (!string.IsNullOrEmpty(unitValue))
                    {
                        unit = new List<string>(unitValue.Split(','));
                    }

                    // Starts from the configured Decimals. A per-variable entry in
                    // dictProcessVariableResolution replaces it, and InitDisplayItem seeds one
                    // such entry for each shown process name.
                    byte result = FieldbusService.Entity.Decimals;       //Select the Decimals setting in App.config

                    if (fieldbusType == FieldbusType.FF)
                    {
                        if (FieldbusService.Entity.dictProcessVariableResolution.ContainsKey(info.Name))
                        {
                            result = FieldbusService.Entity.dictProcessVariableResolution[info.Name];
                        }

                        // ParamRound receives the value field together with the chosen decimals
                        // count, and its result becomes the displayed Tag.
                        info.Tag = FieldbusService.ParamRound(value2List[0], result);

                        if (!string.IsNullOrEmpty(unitValue))
                        {
                            string name = unit[0].Trim();

                            name = FieldbusService.GetUnitName(name);

                            info.Unit = name;
                        }

                        if (value2List.Count > 1)
                        {
                            values = value2List[1];

                            if (!string.IsNullOrEmpty(values))
                            {
                                // byte.Parse throws for text outside 0–255 or that is not numeric.
                                // The outer catch then turns the call into Failed.
                                byte status = byte.Parse(values);

                                info.Status = FieldbusService.GetValueStatus(status);
                            }
                        }
                    }
                    else
                    {
                        if (FieldbusService.Entity.dictProcessVariableResolution.ContainsKey(info.Name))
                        {
                            result = FieldbusService.Entity.dictProcessVariableResolution[info.Name];
                        }
                        // Indexing field 1 needs at least two fields. With a single field the
                        // index throws, and the call ends Failed through the catch.
                        info.Tag = FieldbusService.ParamRound(value2List[1], result);

                        if (unit.Count > 1)
                        {
                            string name = unit[1].Trim();

                            name = FieldbusService.GetUnitName(name);

                            info.Unit = name;
                        }
                        info.Status = value2List[0];

                        // The HART status text Good(Not Cascade) is displayed as Bad.
                        if (info.Status.Equals("Good(Not Cascade)")) ///add for HART 
                        {
                            info.Status = "Bad";
                        }
                    }

                    // The shared ProcessItem cache receives the new unit and value.
                    // InitDisplayItem copies them into fresh items the next time the process menu
                    // is built.
                    foreach (ProcessDisplayItem proItem in FieldbusService.Entity.ProcessItem)
                    {
                        if (proItem.Name == info.Name)
                        {
                            proItem.Unit = info.Unit;
                            proItem.Value = (string)info.Tag;
                        }
                    }

                    callResult = XAsyncCallResult.OK;

                    // List counts and the repaint are handled on the UI thread. The grid then
                    // pulls the current page again through PageList_GetPageData.
                    this.UIThread(() =>
                    {
                        pageList.TotalItemCount = list.Count;
                        Indicator.TotalPageNo = pageList.TotalPageCount;
                        pageList.UpdateCurrentPage();

                    }, () =>
                    {
                    });
                }
                else
                {
                    callResult = XAsyncCallResult.Failed;
                }
            }
            catch
            {
                // Any exception, such as a bad index or parse, makes the call report Failed
                // without updating the grid.
                callResult = XAsyncCallResult.Failed;
            }
        }

        /// <summary>
        /// Walks a block's submenus and reads each one whose name is in the fixed list of mode
        /// parameters. It returns the text left after the last such read, taking field 0 for FF and
        /// field 1 for HART. A field that is empty or "-" leaves the whole raw reply.
        /// </summary>
        private string GetBlockRunMode(FieldbusMenu fieldbusMenu)
        {
            // Starts as null, so a block without any listed mode parameter returns null.
            var value = (string)null;
            foreach (var menu in fieldbusMenu.subMenu)
            {
                if (menu.strName == "RB_MODE_BLK" ||
                    menu.strName == "STB_MODE_BLK" ||
                    menu.strName == "STB2_MODE_BLK" || menu.strName == "STB1_MODE_BLK" ||
                    menu.strName == "AI1_MODE_BLK" || menu.strName == "AI2_MODE_BLK" || menu.strName == "AI_MODE_BLK" ||
                    menu.strName == "PTB_MODE_BLK" ||
                    menu.strName == "PHYS_ACTUAL_MODE" || menu.strName == "TRANS1_ACTUAL_MODE" || menu.strName == "FUNC1_ACTUAL_MODE" || menu.strName == "FUNC2_ACTUAL_MODE"
                    )
                {
                    // Reads bypass the INIT buffer (false). The same variable carries over between
                    // iterations, so each read overwrites the previous result.
                    short result = GetParamValue(menu.strName, false, ref value);
                    if (result != 0)
                    {
                        string errorInfo = null;
                        byte eResult = 0;
                        if ((eResult = FieldbusService.Entity.GetParamReadWriteErrorInfo(result, ref errorInfo)) == 0)
                        {
                            // The first read error that GetParamReadWriteErrorInfo reports with 0
                            // ends the scan at once with dashes.
                            return "----";
                        }
                    }
                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }
                    List<string> value2List = new List<string>(value.Split(','));
                    if (fieldbusType == FieldbusType.FF)
                    {
                        // For FF, a reply "X,Y" yields "X". For HART, the same reply yields "Y".
                        if (!string.IsNullOrEmpty(value2List[0]) && value2List[0] != "-") value = value2List[0];
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(value2List[1]) && value2List[1] != "-") value = value2List[1];
                    }
                }
            }
            return value;
        }
        /// <summary>
        /// 读取setupmenu Param异步任务
        /// </summary>
        public void ReadParamCallBack(XAsyncCall call, out XAsyncCallResult callResult)
        {
            // Same disconnect guard as ReadProcessCallBack: the whole queue is dropped and this
            // call fails.
            if (!FieldbusService.Entity.DeviceIsConnected())
            {
                FieldbusService.Entity.AsyncWorker.ClearList();
                callResult = XAsyncCallResult.Failed;
                return;
            }

            callResult = XAsyncCallResult.Abort;
            try
            {
                FieldbusSetupItemInfo info = call.Param as FieldbusSetupItemInfo;
                if (info != null && info.Name != null)
                {
                    #region 读block变量
                    // Block items show their running mode instead of a value. The block is found
                    // by matching the item name against the device's setup submenus, and if none
                    // matches, Tag keeps its old content.
                    if (info.IsMenu)
                    {
                        foreach (FieldbusMenu menu in CurrentConnectDevice.setupMenu.subMenu)
                        {
                            if (menu.strName == info.Name)
                            {
                                info.Tag = GetBlockRunMode(menu);
                                break;
                            }
                        }
                    }
                    #endregion
                    #region 单参数
                    else
                    {
                        string value = string.Empty;

                        // readBufferFlag true lets GetParamValue use the buffered value first when
                        // the parameter status is INIT.
                        short result = GetParamValue(info.Name, true, ref value);

                        if (result != 0)
                        {
                            string errorInfo = null;
                            byte eResult = 0;
                            if ((eResult = FieldbusService.Entity.GetParamReadWriteErrorInfo(result, ref errorInfo)) == 0)
                            {
                                // Failures here are always logged, unlike the process callback,
                                // and share the same retry counter and queue-clearing limit.
                                info.Tag = "----";
                                LogHelper.WriteDebug(typeof(MainMenuForm), "ReadParamCallBack() " + info.Name + " read err: " + errorInfo);
                                callResult = XAsyncCallResult.Failed; // Retry
                                readParamFailedCnt++;
                                if (readParamFailedCnt > FieldbusService.ReadParamMaxRetryTimes) FieldbusService.Entity.AsyncWorker.ClearList();
                                return;
                            }
                        }
                        readParamFailedCnt = 0;

                        if (!string.IsNullOrEmpty(value))
                        {
                            if (info.Name == "RB_MANUFAC_ID")
                            {
                                // The id is parsed as decimal and shown as six hex digits in
                                // parentheses followed by the name. For example, 26 becomes
                                // (00001A) and then the manufacturer name.
                                manufacID = uint.Parse(value);
                                value = "(" + string.Format("{0:X6}", manufacID) + ")" + Manufacturer.GetManufacturerName(manufacID);
                            }
                            else if (info.Name == "RB_DEV_TYPE")
                            {
                                // The type id is shown as four hex digits plus the type name, for
                                // example 10 becomes (000A). If no type matches the id, the raw
                                // text stays.
                                DeviceType type = DeviceType.GetHDeviceTypeById(manufacID, ushort.Parse(value));
                                if (type != null) value = "(" + string.Format("{0:X4}", ushort.Parse(value)) + ")" + type.DeviceTypeName;
                            }
                        }

                        info.Tag = value;
                    }
                    #endregion
                    // Only names already present in SetupMenuValue are updated. InitDisplayItem
                    // uses those cached values to skip reading non-block items on later visits.
                    if (FieldbusService.Entity.SetupMenuValue.ContainsKey(info.Name))
                    {
                        FieldbusService.Entity.SetupMenuValue[info.Name] = (string)info.Tag;
                    }

                    callResult = XAsyncCallResult.OK;

                    this.UIThread(() =>
                    {
                        pageList.TotalItemCount = list.Count;
                        Indicator.TotalPageNo = pageList.TotalPageCount;
                        pageList.UpdateCurrentPage();

                    }, () =>
                    {
                    });
                }
            }
            catch
            {
                callResult = XAsyncCallResult.Failed;
            }
        }
        //重载的GetParamValue（）方法，从config中获取单个参数的值，内部调用FieldbusIpcApi的GetParamValue方法 20150504
        public static short GetParamValue(string paramName, bool readBufferFlag, ref string paramValue)
        {
            // Stays -1 if the first API call throws. Otherwise it holds the code of the last call
            // made.
            short returnCode = -1;
            try
            {
                if (readBufferFlag)
                {
                    // With readBufferFlag, a parameter whose status is INIT is first taken from
                    // the buffer. Any nonzero code falls through to a device read.
                    if (ParamStatus.INIT == FieldbusIpcApi.GetParamStatus(FieldbusService.Entity.CurrentConnectDeviceAddr,paramName))
                    {
                        returnCode = FieldbusIpcApi.ParamGetValue(FieldbusService.Entity.CurrentConnectDeviceAddr, paramName, ref paramValue);
                        if (0 == returnCode)
                        {
                            return 0;
                        }
                    }
                }
                // Uses the service-wide FieldbusService.fieldbusType, not any form's field, since
                // the method is static.
                returnCode = FieldbusIpcApi.GetParamValue(FieldbusService.fieldbusType, FieldbusService.Entity.CurrentConnectDeviceAddr, paramName, ref paramValue);

                if (0 == returnCode)
                {
                    // A successful device read marks the parameter INIT, which lets later buffered
                    // reads use it.
                    FieldbusIpcApi.SetParamStatus(FieldbusService.Entity.CurrentConnectDeviceAddr, paramName, ParamStatus.INIT);
                    return 0;
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteError(typeof(MainMenuForm), "setupMenu ReadParam execute Failed:" + ex.Message);
            }
            return returnCode;
        }

        /// <summary>
        /// 获取Sensor类型的Block数量（适用于FF和HART模块） 20150504
        /// </summary>
        /// <returns></returns>
        private byte GetSensorBlockNum(FieldbusMenu setupMenu,string blockName)
        {
            // Counts Block-coded submenus whose name contains blockName anywhere. So "AI" matches
            // every block with AI inside its name, and "FB" every block containing FB.
            byte sensorBlockNum = 0;
            //计算sensor类型的Block数量
            foreach (FieldbusMenu menu in setupMenu.subMenu)
            {
                if (menu.emMenuCode == MenuCode.Block)
                {
                    if (!(menu.strName.IndexOf(blockName) < 0))
                        ++sensorBlockNum;
                }
            }

            return sensorBlockNum;
        }
        /// <summary>
        /// Setupmenu 属性移除
        /// </summary>
        private bool SetupMenuBlockParamRemove(FieldbusMenu setupMenu)
        {
            // Truncates the menu's own subMenu list in place. FF keeps the first 8 entries and
            // HART the first 6; for example, 11 FF entries lose indices 8–10. The shortened list
            // stays on the device object for later visits.
            if (setupMenu == null || setupMenu.subMenu.Count == 0) return false;

            if (fieldbusType == FieldbusType.FF && setupMenu.subMenu.Count > 8)
            {
                setupMenu.subMenu.RemoveRange(8, setupMenu.subMenu.Count - 8);
            }
            else if (fieldbusType == FieldbusType.Hart && setupMenu.subMenu.Count > 6)
            {
                setupMenu.subMenu.RemoveRange(6, setupMenu.subMenu.Count - 6);
            }

            return true;
        }
        /// <summary>
        /// 显示Menulist 页面显示 ―20150504
        /// </summary>
        /// <param name="device"></param>
        private void InitDisplayItem(FieldbusDevice device)
        {
            //当模块掉线后不能进行任何操作显示掉线信息 20150515
            if (!FieldbusService.Entity.FieldbusModuleIsOnline)
            {
                // An offline module sets Cancel, which closes the modal form once control returns
                // to the message loop. The rest of this method still runs.
                base.DialogResult = DialogResult.Cancel;
            }

            // When the device is not connected, nothing is queued and the list keeps whatever it
            // holds.
            if (NotifyFieldbusDeviceOfflineTip()) return; //点击行设备离线时返回并退出当前FORM界面

            // The counter reset and queue clear keep reads from the previous menu from counting
            // toward retries or updating items no longer listed.
            readParamFailedCnt = 0;
            FieldbusService.Entity.AsyncWorker.ClearList();
            #region 显示为Process模式
            if (menuType == MenuType.ProcessMenu)
            {
                if (device.processMenu != null)
                {
                    foreach (FieldbusMenu menu in device.processMenu.subMenu)
                    {
                        // 当第一次进入Procee菜单的选择条目
                        if (_SelectItem == null && FieldbusService.Entity.GetProcessVariable().Name == null)
                        {
                            // On first entry with no process variable chosen yet, the first
                            // submenu becomes the selection. Later iterations then fall to the
                            // else branch.
                            _SelectItem = menu.strName;
                        }
                        else
                        {
                            // Otherwise the entry whose name equals the current process variable
                            // becomes the selection.
                            if(FieldbusService.Entity.GetProcessVariable().Name == menu.strName)  _SelectItem = menu.strName;
                        }

                        string unit = string.Empty;

                        string value = string.Empty;

                        // Cached unit and value from earlier process reads are shown immediately,
                        // before the queued read returns.
                        foreach (ProcessDisplayItem proItem in FieldbusService.Entity.ProcessItem)
                        {
                            if (proItem.Name == menu.strName)
                            {
                                unit = proItem.Unit;

                                value = proItem.Value;
                            }
                        }
                        FieldbusSetupItemInfo info = null;

                        //如果有双Block则使用Label来替代Name，因为双Block的含义毫无区别  ---!!!关键语句!!!---不能改变
                        if (doubleBlockFlag && (menu.strName.IndexOf("STB") >= 0 && GetSensorBlockNum(CurrentConnectDevice.setupMenu, "STB") > 1 || menu.strName.IndexOf("AI") >= 0 && GetSensorBlockNum(CurrentConnectDevice.setupMenu, "AI") > 1 || menu.strName.IndexOf("FUNC") >= 0 && GetSensorBlockNum(CurrentConnectDevice.setupMenu, "FB") > 1))
                        {
                            // Uses the five-argument constructor only for STB, AI or FUNC names
                            // when more than one block of that kind exists. Each name test is
                            // paired with its own block count.
                            info = new FieldbusSetupItemInfo(menu.strName, menu.strName, unit, value, false);
                        }
                        else info = new FieldbusSetupItemInfo(menu.strName, unit, value, false);

                        if (FieldbusService.LoadDefaultDDFlag && CurrentConnectDevice.deviceType != DeviceCategory.Instrument && (menu.strName.IndexOf("PTB") >= 0 || menu.strName.IndexOf("TRANS1") >= 0))
                        {
                            // With the default DD on a device that is not an instrument, items
                            // whose names contain PTB or TRANS1 are left out of the list.
                            info = null;
                        }

                        if (info != null)
                        {
                            list.Add(info);
                            // Seeds a resolution entry with the configured Decimals, which
                            // ReadProcessCallBack then uses for rounding.
                            if (!FieldbusService.Entity.dictProcessVariableResolution.ContainsKey(menu.strName))
                            {
                                FieldbusService.Entity.dictProcessVariableResolution.Add(menu.strName, FieldbusService.Entity.Decimals);
                            }
                            XAsyncCall call = new XAsyncCall(info, ReadProcessCallBack, -1, 1);
                            // One read call per listed process item goes onto the shared worker.
                            // Those calls are removed again by the next ClearList.
                            FieldbusService.Entity.AsyncWorker.Add(call);
                        }
                    }
                }
            }
            #endregion
            #region 显示为SetupMenu模式
            else if (menuType == MenuType.SetupMenu)
            {
                if (device.setupMenu != null)
                {
                    foreach (FieldbusMenu setupMenuItem in device.setupMenu.subMenu)
                    {
                        string value = string.Empty;

                        if (FieldbusService.Entity.SetupMenuValue.ContainsKey(setupMenuItem.strName))
                        {
                            // A value cached by ReadParamCallBack on an earlier visit is shown at
                            // once.
                            value = FieldbusService.Entity.SetupMenuValue[setupMenuItem.strName];
                        }

                        FieldbusSetupItemInfo info = null;
                        if (setupMenuItem.emMenuCode == MenuCode.Block)
                        {
                            // The TB substring also matches PTB and STB names. So with the default
                            // DD on a device that is not an instrument, every such block's submenu
                            // list is trimmed in place.
                            if (FieldbusService.LoadDefaultDDFlag && CurrentConnectDevice.deviceType != DeviceCategory.Instrument && (setupMenuItem.strName.IndexOf("PTB") >= 0 || setupMenuItem.strName.IndexOf("TB") >= 0))
                            {
                                SetupMenuBlockParamRemove(setupMenuItem);
                            }
                            info = new FieldbusSetupItemInfo(setupMenuItem.strName, null, value, true);
                        }
                        else
                        {
                            info = new FieldbusSetupItemInfo(setupMenuItem.strName, null, value, false);
                        }

                        if (info != null)
                        {
                            list.Add(info);
                        }

                        // Blocks are always re-read to refresh their mode. Other items are read
                        // only when no cached value exists.
                        if (info != null && (string.IsNullOrEmpty(value) || setupMenuItem.emMenuCode == MenuCode.Block))
                        {
                            XAsyncCall call = new XAsyncCall(info, ReadParamCallBack, 1, 3);
                            FieldbusService.Entity.AsyncWorker.Add(call);
                        }
                    }

                    if (fieldbusType == FieldbusType.Hart)
                    {
                        if (FieldbusService.Entity.ConfigBlockScheduleFlag)
                        {
                            // For HART with ConfigBlockScheduleFlag set, an extra menu row with
                            // the fixed label is added. PageList_OnItemClicked recognises it by
                            // that label, and no read is queued for it.
                            list.Add(new FieldbusSetupItemInfo(writeBlockScheduleDisplayLabel, null, null, true));
                        }
                    }

                    this.UIThread(() =>
                    {
                        pageList.TotalItemCount = list.Count;
                        Indicator.TotalPageNo = pageList.TotalPageCount;
                        pageList.UpdateCurrentPage();

                    }, () =>
                    {
                    });
                }
            }
            #endregion
            #region ServiceMenu
            else if (menuType == MenuType.ServiceMenu)
            {
                // Calibration items are requested synchronously on the calling thread.
                T_CaliServiceReq caliServiceReq = new T_CaliServiceReq(FieldbusService.Entity.CurrentConnectDeviceAddr, 0xFF, fieldbusType);//单次查询设备设置菜单
                List<T_CalibrationItem> listT_Cal = new List<T_CalibrationItem>();

                FieldbusIpcMethod.GetCalibrationItems(ref caliServiceReq, listT_Cal);

                for (int i = 0; i < listT_Cal.Count; i++)
                {
                    // Every calibration item except Static Pressure Trim is added through the
                    // T_CalibrationItem overload of AddItem. That overload refreshes the grid
                    // after each item.
                    if (listT_Cal[i].ToString() != "Static Pressure Trim")
                    {
                        AddItem(listT_Cal[i].ToString(), null, listT_Cal[i], true);
                    }
                }

            }
            #endregion
        }
        /// <summary>
        /// The three tab handlers share one sequence: clear queued reads, highlight the chosen tab,
        /// empty the list and redraw an empty grid. Only while the module is online is the list
        /// rebuilt for the new menu.
        /// </summary>
        private void btnProcess_Tapped(object sender, EventArgs e)
        {
            FieldbusService.Entity.AsyncWorker.ClearList();  //candel all the Async works

            btnProcess.BackColor = Color.Blue;
            btnSetup.BackColor = ThemesManager.Theme.ButtonBackColor;
            btnService.BackColor = ThemesManager.Theme.ButtonBackColor;

            menuType = MenuType.ProcessMenu;
            list.Clear();
            pageList.TotalItemCount = list.Count;
            Indicator.TotalPageNo = pageList.TotalPageCount;
            pageList.UpdateCurrentPage();
            if (!FieldbusService.Entity.FieldbusModuleIsOnline) return;
            InitDisplayItem(CurrentConnectDevice);
        }
        /// <summary>
        /// Setup tab: same sequence as the Process tab with the setup menu type.
        /// </summary>
        private void btnSetup_Tapped(object sender, EventArgs e)
        {
            FieldbusService.Entity.AsyncWorker.ClearList();  //candel all the Async works

            btnProcess.BackColor = ThemesManager.Theme.ButtonBackColor;
            btnSetup.BackColor = Color.Blue;
            btnService.BackColor = ThemesManager.Theme.ButtonBackColor;

            menuType = MenuType.SetupMenu;
            list.Clear();
            pageList.TotalItemCount = list.Count;
            Indicator.TotalPageNo = pageList.TotalPageCount;
            pageList.UpdateCurrentPage();
            if (!FieldbusService.Entity.FieldbusModuleIsOnline) { return; }
            InitDisplayItem(CurrentConnectDevice);
        }
        /// <summary>
        /// Service tab: same sequence, leading to a synchronous calibration item query in
        /// InitDisplayItem.
        /// </summary>
        private void btnService_Tapped(object sender, EventArgs e)
        {
            FieldbusService.Entity.AsyncWorker.ClearList();  //candel all the Async works

            btnProcess.BackColor = ThemesManager.Theme.ButtonBackColor;
            btnSetup.BackColor = ThemesManager.Theme.ButtonBackColor;
            btnService.BackColor = Color.Blue;

            menuType = MenuType.ServiceMenu;
            list.Clear();
            pageList.TotalItemCount = list.Count;
            Indicator.TotalPageNo = pageList.TotalPageCount;
            pageList.UpdateCurrentPage();
            if (!FieldbusService.Entity.FieldbusModuleIsOnline) return;
            InitDisplayItem(CurrentConnectDevice);
        }
        #region Methods

        private void InitialPageList()
        {
            pageList.Visible = true;

            pageList.ItemBorder = true;
            pageList.IsRoundItem = false;
            pageList.TopMargin = 0;
            pageList.BottomMargin = 0;
            // The grid fills y 120 to 680, between the title bar and the indicator at y 680,
            // across the full 480-pixel width.
            pageList.Location = new Point(0, 120);

            pageList.Size = new Size(480, 560);

            pageList.VerticalGap = 0;
            pageList.LeftMargin = 0;
            pageList.RightMargin = 0;
            pageList.ColumnCount = 1;
            pageList.RowCount = 8;
            pageList.TotalItemCount = list.Count;
            pageList.ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
            pageList.ItemActiveBackgroundColor = ThemesManager.Theme.ButtonActivedBackClr;
            pageList.BackColor = ThemesManager.Theme.ListBackClr;
            // The grid calls back into this form for clicks, page data, item drawing and page
            // changes.
            pageList.OnItemClicked = new ucGenericPageGrid<FieldbusSetupItemInfo, FieldbusSetupItemInfo>.OnItemClickedHandler(PageList_OnItemClicked);
            pageList.GetPageData = new ucGenericPageGrid<FieldbusSetupItemInfo, FieldbusSetupItemInfo>.GetPageDataHandler(PageList_GetPageData);
            pageList.OnDrawItem = new ucGenericPageGrid<FieldbusSetupItemInfo, FieldbusSetupItemInfo>.OnDrawItemHandler(PageList_OnDrawItem);
            pageList.OnPageIndexChanged = new ucGenericPageGrid<FieldbusSetupItemInfo, FieldbusSetupItemInfo>.OnPageIndexChangedHandler(PageList_OnPageIndexChanged);
            pageList.Parent = this;

            Indicator.TotalPageNo = pageList.TotalPageCount;
            // Pushes the grid's starting page into the indicator so both begin in step.
            PageList_OnPageIndexChanged(pageList.CurrentPageIndex, pageList.TotalPageCount);//Update the Indicator 20150512
        }
        //显示在界面上
        private void AddItem(string name, string unit, string value, bool isMenu)
        {
            // Adds one row and refreshes counts and the current page on the UI thread.
            FieldbusSetupItemInfo info = new FieldbusSetupItemInfo(name, unit, value, isMenu);

            list.Add(info);

            this.UIThread(() =>
            {
                pageList.TotalItemCount = list.Count;
                Indicator.TotalPageNo = pageList.TotalPageCount;
                pageList.UpdateCurrentPage();

            }, () =>
            {
            });
        }

        private void AddItem(string label, string unit, T_CalibrationItem value, bool isMenu)
        {
            // Service rows are built here with the calibration item itself, which
            // PageList_OnItemClicked later casts back from Tag.
            FieldbusSetupItemInfo info = new FieldbusSetupItemInfo(label, unit, value, isMenu);

            list.Add(info);

            this.UIThread(() =>
            {
                pageList.TotalItemCount = list.Count;
                Indicator.TotalPageNo = pageList.TotalPageCount;
                pageList.UpdateCurrentPage();

            }, () =>
            {
            });
        }

        private void CallMethod(FieldbusType fieldtype,T_CalibrationItem Method)
        {
            // The flag covers the whole method, so offline events while any method dialog is open
            // produce no popup or Abort here.
            OtherFormOpenFlag = true;
            // Only the three span-trim codes, zero trim and reset open a form. Any other code
            // falls through and does nothing.
            switch (Method.GetMethodCode())
            {
                case MethodType.SensorSpanTrimAsFoundLRV:
                case MethodType.SensorSpanTrimAsLeftLRV:
                case MethodType.SensorSpanTrimTempOffset:
                    using (SensorSpanTrimForm form = new SensorSpanTrimForm(fieldbusType, Method))
                    {
                        // SensorSpanTrimForm is shown only if it did not already set Cancel during
                        // construction.
                        if (form.DialogResult != DialogResult.Cancel)
                        {
                            form.ShowDialog();
                        }
                        // An Abort from the child closes this form with Abort only when the module
                        // is also offline. Otherwise this form stays open.
                        if (form.DialogResult == DialogResult.Abort && !FieldbusService.Entity.FieldbusModuleIsOnline)
                        {
                            FieldbusService.Entity.AsyncWorker.ClearList();
                            this.DialogResult = DialogResult.Abort;
                            LogHelper.WriteInfo(typeof(MainMenuForm), "SensorSpanTrimForm DialogResult.Abort-----");
                        }
                    }
                    break;
                case MethodType.SensorZeroTrimAsFoundPressure:
                    using (SensorZeroTrimForm form = new SensorZeroTrimForm(fieldbusType, Method))
                    {
                        form.ShowDialog();
                        if (form.DialogResult == DialogResult.Abort && !FieldbusService.Entity.FieldbusModuleIsOnline)
                        {
                            FieldbusService.Entity.AsyncWorker.ClearList();
                            this.DialogResult = DialogResult.Abort;
                            LogHelper.WriteInfo(typeof(MainMenuForm), "SensorZeroTrimForm DialogResult.Abort-----");
                        }
                    }
                    break;
                case MethodType.SensorReset:
                    using (SensorResetForm form = new SensorResetForm(fieldbusType, Method))
                    {
                        form.ShowDialog();
                        if (form.DialogResult == DialogResult.Abort && !FieldbusService.Entity.FieldbusModuleIsOnline)
                        {
                            FieldbusService.Entity.AsyncWorker.ClearList();
                            this.DialogResult = DialogResult.Abort;
                            LogHelper.WriteInfo(typeof(MainMenuForm), "SensorResetForm DialogResult.Abort-----");
                        }
                    }
                    break;
                default:
                    break;
            }
            OtherFormOpenFlag = false;
        }

        private void InitPageAsyncCalls(int currentPageIndex)
        {
            // For page index 1, with 8 items per page and 11 items, index is 8 and itemCount is 3, so
            // items 8 to 10 are queued.
            int index = currentPageIndex * pageList.ItemsPerPage;

            int itemCount = list.Count - index;

            // Clamps the count to the range 0 to ItemsPerPage. A page index beyond the end yields
            // 0 queued calls.
            if (itemCount >= pageList.ItemsPerPage) itemCount = pageList.ItemsPerPage;
            else if (itemCount <= 0) itemCount = 0;

            for (int k = 0; k < itemCount; k++)
            {
                FieldbusSetupItemInfo info = list[index + k];
                if (info != null && info.Name != null)
                {
                    // Always queues process reads, with the same arguments InitDisplayItem uses
                    // for process items.
                    XAsyncCall call = new XAsyncCall(info, ReadProcessCallBack, -1, 1);
                    FieldbusService.Entity.AsyncWorker.Add(call);
                }
            }
        }
        private void PageList_OnItemClicked(FieldbusSetupItemInfo obj)
        {
            // Taps do nothing while the module is offline or the device is not connected.
            if (!FieldbusService.Entity.FieldbusModuleIsOnline) return;
            if (!FieldbusService.Entity.DeviceIsConnected()) return;
            #region Process Menu
            if (menuType == MenuType.ProcessMenu)
            {
                if (FieldbusService.CalibratorMenuFlag)
                {
                    // In calibrator mode a tap only records the selection. It is applied when the
                    // OK button is tapped.
                    _SelectItem = obj.Name;
                    _SelectItemLabel = obj.Label;
                }
                else
                {
                    // Rows still showing dashes from failed reads open nothing.
                    if (obj.Tag.ToString().IndexOf("----") >= 0) return;

                    using (ProcessForm form = new ProcessForm( fieldbusType, obj))
                    {
                        OtherFormOpenFlag = true;
                        form.ShowDialog();
                        OtherFormOpenFlag = false;

                        // After the detail form closes normally, the current page's reads are
                        // queued again to refresh its values.
                        if (form.DialogResult != DialogResult.Abort)
                        {
                            InitPageAsyncCalls(pageList.CurrentPageIndex);
                        }
                        else if (form.DialogResult == DialogResult.Abort && !FieldbusService.Entity.FieldbusModuleIsOnline)
                        {
                            FieldbusService.Entity.AsyncWorker.ClearList();
                            this.DialogResult = DialogResult.Abort;
                        }
                    }
                }
            }
            #endregion
            #region Setup Menu
            else if (menuType == MenuType.SetupMenu)
            {
                #region hanle write blockschedule
                // The write-schedule row is matched by the constant label. That is why the
                // constant's text must match the check here and the row added in InitDisplayItem.
                if (writeBlockScheduleDisplayLabel == obj.Label && obj.IsMenu)
                {
                    DialogResult dr = GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_Confirm Write IO Block Schedule"), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (dr == DialogResult.Cancel) return;

                    Guid splashingPopupGuid = Guid.NewGuid();
                    GlobalPopupManager.ShowSplashingPopup(splashingPopupGuid, StringsManager.GetString("Fieldbus_Write IO Block Schedule"), FieldbusService.ShowMessagePopupTitle);//add the Popup 

                    short result = FieldbusIpcApi.SetSchedule(FieldbusService.Entity.CurrentConnectDeviceAddr, "32000", "10");//32000ms

                    // The splash popup is closed before the result is examined, whether or not the
                    // write succeeded.
                    GlobalPopupManager.CloseSplashingPopup(splashingPopupGuid);//cancel the Popup

                    if (result == 0)
                    {
                        // On success the flag is cleared so the row is not added again, the row is
                        // removed, and every menu item is queued for a read so the block modes
                        // refresh.
                        FieldbusService.Entity.ConfigBlockScheduleFlag = false;
                        list.Remove(obj);//remove the menu

                        this.UIThread(() =>
                        {
                            pageList.TotalItemCount = list.Count;
                            Indicator.TotalPageNo = pageList.TotalPageCount;
                            pageList.UpdateCurrentPage();

                        }, () =>
                        {
                        });

                        foreach (FieldbusSetupItemInfo infoItem in list)
                        {
                            if (infoItem.IsMenu)
                            {
                                XAsyncCall call = new XAsyncCall(infoItem, ReadParamCallBack, 1, 3);
                                FieldbusService.Entity.AsyncWorker.Add(call);
                            }
                        }
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Write IO block schedule OK!"), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Failed to write IO block schedule"), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                }
                #endregion
                else
                {
                    FieldbusMenu selectMenu = null;
                    foreach (FieldbusMenu menu in CurrentConnectDevice.setupMenu.subMenu)
                    {
                        // A setup row opens SetupForm only when its label equals the name of a
                        // Block-coded submenu. Non-block rows go to the not-writeable message.
                        if (menu.strName == obj.Label && menu.emMenuCode == MenuCode.Block)
                        {
                            selectMenu = menu;
                            break;
                        }
                    }

                    if (selectMenu != null)
                    {
                        using (SetupForm form = new SetupForm( fieldbusType, selectMenu))
                        {
                            OtherFormOpenFlag = true;
                            form.ShowDialog();
                            OtherFormOpenFlag = false;

                            if (form.DialogResult != DialogResult.Abort)
                            {
                                {
                                    // After editing, the tapped block is read again, along with
                                    // every row whose Tag is empty.
                                    XAsyncCall call = new XAsyncCall(obj, ReadParamCallBack, 1, 3);
                                    FieldbusService.Entity.AsyncWorker.Add(call);

                                    foreach (FieldbusSetupItemInfo infoItem in list)
                                    {
                                        if (string.IsNullOrEmpty((string)infoItem.Tag))
                                        {
                                            XAsyncCall calls = new XAsyncCall(infoItem, ReadParamCallBack, 1, 3);
                                            FieldbusService.Entity.AsyncWorker.Add(calls);
                                        }
                                    }
                                }
                            }
                            else if (form.DialogResult == DialogResult.Abort && !FieldbusService.Entity.FieldbusModuleIsOnline)
                            {
                                FieldbusService.Entity.AsyncWorker.ClearList();
                                this.DialogResult = DialogResult.Abort;
                            }
                        }
                    }
                    else
                    {
                        // Tags longer than 21 characters are shown above the not-writeable
                        // message. Shorter tags are left out.
                        if (obj.Tag.ToString().Length > 21)
                        {
                            GlobalPopupManager.ShowMessagePopup(obj.Tag + "\n\n" + StringsManager.GetString("E_Data_Never_Writeable"), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("E_Data_Never_Writeable"), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
            #endregion
            #region Service Menu
            else if (menuType == MenuType.ServiceMenu)
            {
                // Casts Tag back to T_CalibrationItem. A Tag of any other type throws
                // InvalidCastException.
                CallMethod(fieldbusType, (T_CalibrationItem)obj.Tag);
            }
            #endregion
        }

        private List<FieldbusSetupItemInfo> PageList_GetPageData(int pageIndex)
        {
            int index = pageIndex * pageList.ItemsPerPage;

            int remaining = list.Count - index;

            // With 11 items and 8 per page, page 0 returns GetRange(0, 8) and page 1 returns
            // GetRange(8, 3). A negative remainder is clamped to 0.
            return list.GetRange(pageIndex * pageList.ItemsPerPage, (remaining <= pageList.ItemsPerPage) ? ((remaining >= 0) ? remaining : 0) : pageList.ItemsPerPage);
        }

        private void PageList_OnDrawItem(Graphics g, FieldbusSetupItemInfo obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            // The display text comes from the item's Tag or Value. Service rows ignore it and pass
            // null instead.
            string value = obj.GetTagOrValueString();

            if (menuType == MenuType.ProcessMenu)
            {
                string lab = null; ;

                // Process rows prefer the translated label. The raw label is passed as the extra
                // label argument only when the two differ.
                if (!string.IsNullOrEmpty(obj.TranslatedLabel))
                {
                    lab = obj.TranslatedLabel;
                }
                else lab = obj.Label;

                if (FieldbusService.CalibratorMenuFlag)
                {
                    // In calibrator mode the raw Tag is drawn with a flag that is true for the
                    // selected row. The last argument is true when a full row still fits below:
                    // with 560 pixels and 70-pixel rows, row 7 ends at 490 (true) and row 8 at 560
                    // (false).
                    FieldbusUIHelper.DrawProcessItem(g, itemRect, lab, obj.Label == lab ? null : obj.Label, obj.Unit, (string)obj.Tag, obj.Name == _SelectItem, itemRect.Bottom <= pageList.Height - itemRect.Height);
                }
                else
                {
                    FieldbusUIHelper.DrawNormalItem(g, itemRect, lab, obj.Label == lab ? null : obj.Label, obj.Unit, value, true, true, itemRect.Bottom <= pageList.Height - itemRect.Height);
                    // 画右边的xiang提示图片
                    Rectangle imgRect = new Rectangle(itemRect.Right - 18, itemRect.Top + (itemRect.Height - 36) / 2, 18, 36);
                    // The 18×36 arrow sits at the right edge, vertically centred. For a 70-pixel
                    // row its top is (70 - 36) / 2 = 17 pixels down.
                    GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.General.DetailArrow, imgRect, SOLVIZA.Windows.Forms.Alignment.TopRight);

                }
            }
            else if (menuType == MenuType.SetupMenu)
            {
                // Setup rows pass the translated label only when it differs from the raw one, and
                // draw the arrow only for editable items.
                FieldbusUIHelper.DrawNormalItem(g, itemRect, obj.Label == obj.TranslatedLabel ? null : obj.TranslatedLabel, obj.Label, obj.Unit, value, obj.IsCanEdit, false, itemRect.Bottom <= pageList.Height - itemRect.Height);
                {
                    if (obj.IsCanEdit)
                    {
                        // 画右边的xiang提示图片
                        Rectangle imgRect = new Rectangle(itemRect.Right - 18, itemRect.Top + (itemRect.Height - 36) / 2, 18, 36);
                        GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.General.DetailArrow, imgRect, SOLVIZA.Windows.Forms.Alignment.TopRight);
                    }
                }
            }
            else//service
            {
                // Service rows show no value text, only labels, unit and the editable arrow.
                FieldbusUIHelper.DrawNormalItem(g, itemRect, obj.Label == obj.TranslatedLabel ? null : obj.TranslatedLabel, obj.Label, obj.Unit, null, obj.IsCanEdit, false, itemRect.Bottom <= pageList.Height - itemRect.Height);
                {
                    if (obj.IsCanEdit)
                    {
                        // 画右边的xiang提示图片
                        Rectangle imgRect = new Rectangle(itemRect.Right - 18, itemRect.Top + (itemRect.Height - 36) / 2, 18, 36);
                        GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.General.DetailArrow, imgRect, SOLVIZA.Windows.Forms.Alignment.TopRight);
                    }
                }
            }
        }

        private void PageList_OnPageIndexChanged(int currentPageIndex, int count)
        {
            // Grid and indicator keep each other in step. This handler sets only the indicator,
            // and IndicatorPageIndexChanged sets only the grid.
            Indicator.SelectedPageIndex = currentPageIndex;
        }

        private void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            pageList.SetCurrentPage(pageIndex);
        }
        /// <summary>
        /// 点击select页面选择框
        /// </summary>
        private void lblPage_Tapped(object sender, EventArgs e)
        {
            // The box accepts whole pages from 1 to TotalPageCount and starts at the current page
            // shown as 1-based.
            using (NewNumericBox numbericBox = new NewNumericBox(1, (double)pageList.TotalPageCount, 0, null))
            {
                numbericBox.Title = StringsManager.GetString("PageNumber");
                numbericBox.Style = TextStyle.Integer;
                numbericBox.Value = pageList.CurrentPageIndex + 1;

                if (numbericBox.ShowDialog() == DialogResult.OK)
                {
                    int pageNumber = (int)numbericBox.Value;
                    // Converts the 1-based entry to the 0-based index used by both controls. For
                    // example, page 3 selects index 2.
                    Indicator.SelectedPageIndex = pageNumber - 1;
                    pageList.SetCurrentPage(pageNumber - 1);
                }
            }
        }
        #endregion

    }
}
