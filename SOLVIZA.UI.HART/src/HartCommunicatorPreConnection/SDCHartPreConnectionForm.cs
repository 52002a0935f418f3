/*
 * Presents a two-stage HART connection dialog: the user first picks a loop wiring mode, then the
 * form scans polling addresses for HART devices and connects to one the user picks from a paged
 * list. A wiring button tap stores the button's Tag in _SelectedHartChannel and runs
 * BottomButton_Tapped, which prepares the channels and loads the HART channel for that wiring. On
 * success, setting HartChannelConfiged swaps the layout to the device list and starts
 * SearchDevice. Polling runs through HartService.Entity.AsyncWorker callbacks, which marshal
 * results back to the UI thread. A click on a found device connects it, and the
 * OnHartDeviceConnected event then closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.FieldBus.HARTDD;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Resources;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;
using XmasCE.OS.Async;

namespace SOLVIZA.UI.HART.HartCommunicatorPreConnection
{
    public partial class SDCHartPreConnectionForm : ucThreadForm
    {
        private const float VALVE_VALUE = 3.6f;
        /// <summary>
        /// Number of poll attempts per address inside PollingHartDevcieCallBack; with 1, each
        /// address is polled once per search.
        /// </summary>
        private const int retryTimes = 1;

        private ElectricityM _Electricity = ElectricityM.Entity;
        /// <summary>
        /// The single EMHartChannel instance that BottomButton_Tapped configures and loads for each
        /// wiring choice.
        /// </summary>
        private EMHartChannel hartChannel = ElectricityM.Entity.HARTChannel;
        /// <summary>
        /// Holds the Tag of the last tapped wiring button: 12, 15, 16 or 17, matching the cases in
        /// BottomButton_Tapped. The default 12 matches btnIPIR.
        /// </summary>
        private int _SelectedHartChannel = 12;
        /// <summary>
        /// Gate for RadioButton_Tapped: true while the wiring page is active, and set false by the
        /// HartChannelConfiged setter once a channel is loaded, so wiring taps are ignored during
        /// device search.
        /// </summary>
        private bool _EnableWiringButtons = true;
        /// <summary>
        /// When true, a successful wiring load ends the dialog with OK, and the HartChannelConfiged
        /// setter skips Relayout, so no device search is started.
        /// </summary>
        private bool _onlyChangeWiring = false;

        #region member
        private bool _HartChannelConfiged = false;
        /// <summary>
        /// Switches the form between wiring selection (false) and device search (true). Side
        /// effects run only on an actual change of value.
        /// </summary>
        public bool HartChannelConfiged
        {
            get
            {
                return _HartChannelConfiged;
            }
            set
            {
                if (_HartChannelConfiged != value)
                {
                    // The handler is detached first and reattached only on the true branch, so it
                    // is subscribed at most once and never while the wiring page shows.
                    HartService.Entity.OnHartDeviceConnected -= Entity_OnHartDeviceConnected;
                    _HartChannelConfiged = value;

                    if (!value)
                    {
                        _EnableWiringButtons = true;
                        // Going back to wiring selection stops a running scan, because
                        // SearchDevice(true) takes the stop branch.
                        if (this._IsSearchStarted)
                            SearchDevice(true);
                    }
                    else
                    {
                        _EnableWiringButtons = false;
                        HartService.Entity.OnHartDeviceConnected += Entity_OnHartDeviceConnected;                     
                    }

                    if (!_onlyChangeWiring)
                    {
                        // Relayout with the new value either restores the wiring page or shows the
                        // list and starts a fresh scan through LoadPollingForm.
                        Relayout();
                    }
                }
            }
        }

        /// <summary>
        /// Polling range for a scan. With startAddress 0, a scan polls address 0 first and only
        /// queues 1 to endAddress if address 0 gives no device. Reaching endAddress ends the scan.
        /// </summary>
        byte startAddress = 0;
        byte endAddress = 15;

        /// <summary>
        /// True while a scan is running. It is read from polling callbacks to abandon work after a
        /// stop, and passed to SearchDevice, which treats true as a request to stop.
        /// </summary>
        private bool _IsSearchStarted = false;
        /// <summary>
        /// Static, so every instance of this form shows and closes the same splash popup by this
        /// ID.
        /// </summary>
        private static Guid _HARTConnectingPopupID = Guid.NewGuid();
        #endregion

        /// <summary>
        /// Milliseconds to sleep before polling address 0; at 0 no sleep happens.
        /// </summary>
        int delayTime = 0;
        /// <summary>
        /// Backing store of found devices, one item per polling address. pageList reads pages of it
        /// through PageList_GetPageData.
        /// </summary>
        List<PollingForm.PollingItem> list = new List<PollingForm.PollingItem>();
        ucPageGrid<PollingForm.PollingItem> pageList = new ucPageGrid<PollingForm.PollingItem>();

        /// <summary>
        /// Held while the HART connected-device and device collections are cleared in
        /// LoadPollingForm.
        /// </summary>
        object deviceLocker = new object();

        public SOLVIZA.FieldBus.HART.Hart HART
        {
            get
            {
                return HartService.Entity.HART;
            }
        }

        /// <summary>
        /// The backHome argument is not used; this behaves like the parameterless constructor.
        /// </summary>
        public SDCHartPreConnectionForm(bool backHome) : this() { }
        public SDCHartPreConnectionForm(bool backHome, bool OnlySelectWiring) : this()
        {
            // Set after this() has already run Relayout with HartChannelConfiged false, so the
            // wiring page is shown either way. The flag only affects later wiring loads.
            _onlyChangeWiring = OnlySelectWiring;
        }

        public SDCHartPreConnectionForm()
        {
            InitializeComponent();

            titleBar.Title = StringsManager.GetString("HART_ConnectMode");
            titleBar.LeftButton.Image = SOLVIZA.Resources.ImagesManager.General.Back;

            this.btnIPIR.Image = ImagesManager.Wiring.HART_IPIR;
            this.btnIPIR.ActiveImage = ImagesManager.Wiring.HART_IPIR_Actived;
            this.btnValve.Image = ImagesManager.Wiring.HART_Valve;
            this.btnValve.ActiveImage = ImagesManager.Wiring.HART_Valve_Actived;
            this.btnEPERTwo.Image = ImagesManager.Wiring.HART_EPER_Two;
            this.btnEPERTwo.ActiveImage = ImagesManager.Wiring.HART_EPER_Two_Actived;
            this.btnExtPIntR.Image = ImagesManager.Wiring.ExtPIntR;
            this.btnExtPIntR.ActiveImage = ImagesManager.Wiring.ExtPIntR;
          
            this.btnIPIR.IsImageTransparent = this.btnValve.IsImageTransparent = this.btnEPERTwo.IsImageTransparent= this.btnExtPIntR.IsImageTransparent = true;
     
            this.animationBox.Images = ImagesManager.Animation.Searchings;

            #region init

            // The device list is created in code rather than by the designer. It stays hidden
            // until Relayout enters the device-search state and is placed over the same area as
            // _flipTabControl.
            pageList.Visible = false;
            pageList.ItemBorder = true;
            pageList.IsRoundItem = false;
            pageList.TopMargin = 0;
            pageList.BottomMargin = 0;
            pageList.Location = new System.Drawing.Point(0, 120);
            pageList.Size = new System.Drawing.Size(480, 601);
            pageList.VerticalGap = 0;
            pageList.LeftMargin = 0;
            pageList.RightMargin = 0;
            pageList.ColumnCount = 1;
            pageList.RowCount = 8;

            pageList.TotalItemCount = 1;
            pageList.ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
            pageList.ItemActiveBackgroundColor = ThemesManager.Theme.ButtonActivedBackClr;
            pageList.BackColor = ThemesManager.Theme.ListBackClr;

            // pageList pulls its page contents, drawing and click handling from the delegates
            // below, all of them working on the list field.
            pageList.OnItemClicked = PageList_OnItemClicked;
            pageList.GetPageData = PageList_GetPageData;
            pageList.OnDrawItem = PageList_OnDrawItem;
            pageList.OnPageIndexChanged = PageList_OnPageIndexChanged;
            pageList.Parent = this;
            // Paired with pageList.OnPageIndexChanged, this keeps the indicator and the list on
            // the same page whichever one the user moves.
            ucPageIndicator.OnPageIndexChanged += PageIndicator_OnPageIndexChanged;

            titleBar.RightButton.Image = _IsSearchStarted ? ImagesManager.General.SearchStop : ImagesManager.General.SearchStart;
            lblAddress.Font = new System.Drawing.Font("Lucida Sans Unicode", 16F);
            #endregion
            // HartChannelConfiged is false here, so the form opens on the wiring page with the
            // button matching the stored profile selected.
            Relayout();
        }

        

        private void Relayout()
        {          
            this.SuspendLayout();

            #region show frm

            if (!HartChannelConfiged)
            {
                this.titleBar.RightButton.Visible = false;
                titleBar.Title = StringsManager.GetString("HART_ConnectMode");

                this.ucPageIndicator.Visible = pageList.Visible = lblAddress.Visible = this.animationBox.Visible = false;

                // Marks as selected the button matching the wiring type last saved in
                // EMChannelProfile and clears the other three. A value outside these four cases
                // leaves the selection unchanged.
                switch (EMChannelProfile.HARTLoopPowerType)
                {
                    case HartConnectWiringType.LoopPowerIPIR:
                        this.btnIPIR.Selected = true;
                        this.btnValve.Selected = this.btnExtPIntR.Selected = this.btnEPERTwo.Selected = false;
                        break;
                    case HartConnectWiringType.ValveMode:
                        this.btnValve.Selected = true;
                        this.btnIPIR.Selected = this.btnExtPIntR.Selected = this.btnEPERTwo.Selected = false;
                        break;
                    case HartConnectWiringType.LoopPowerEPER2:
                        this.btnEPERTwo.Selected = true;
                        this.btnValve.Selected = this.btnIPIR.Selected = this.btnExtPIntR.Selected = false;
                        break;
                    case HartConnectWiringType.LoopPowerEPIR:
                        this.btnExtPIntR.Selected = true;
                        this.btnEPERTwo.Selected = this.btnValve.Selected = this.btnIPIR.Selected = false;
                        break;
                }
                _flipTabControl.Visible = true;
            }
            else
            {
                titleBar.Title = StringsManager.GetString("HART_Device");
                this.titleBar.RightButton.Visible = true;
                this.titleBar.RightButton.Image = ImagesManager.General.SearchStop;

                this._flipTabControl.Visible = false;
               
                this.animationBox.Visible = true;
                this.lblAddress.Visible = true;
                this.ucPageIndicator.Visible = true;
                // Reset so that LoadPollingForm's SearchDevice(false) takes the start branch.
                _IsSearchStarted = false;

                pageList.Visible = true;
                LoadPollingForm();
            }
            #endregion
            this.ResumeLayout();
        }

        /// <summary>
        /// Back navigation: from the device list it returns to the wiring page, and from the wiring
        /// page it cancels the dialog.
        /// </summary>
        private void TopButton_Tapped(object sender, EventArgs e)
        {
            if (this.HartChannelConfiged)
            {
                this.HartChannelConfiged = false;
                // Only btnIPIR and btnEPERTwo have Active cleared here.
                btnIPIR.Active = btnEPERTwo.Active = false;
            }
            else
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Toggles the scan. The stop icon is set before starting, and SearchDevice itself sets the
        /// start icon when stopping.
        /// </summary>
        private void RightButton_Tapped(object sender, EventArgs e)
        {
            if (!this._IsSearchStarted)
            {
                this.titleBar.RightButton.Image = ImagesManager.General.SearchStop;
            }
            SearchDevice(_IsSearchStarted);
        }

        /// <summary>
        /// Applies the wiring stored in _SelectedHartChannel while on the wiring page. On the
        /// device page it instead toggles the scan, as the right title button does.
        /// </summary>
        private void BottomButton_Tapped(object sender, EventArgs e)
        {
            if (!HartChannelConfiged)
            {
                // Outputs of the channel at index 1 of CurrentChannels are stopped if it is
                // online, for every wiring except valve mode (15).
                if (_SelectedHartChannel != 15)
                {
                    #region demand to stop s channel
                    IOutputable scOutput = ChannelManager.Entity.CurrentChannels[1] as IOutputable;
                    if (scOutput != null)
                    {
                        if (ChannelManager.Entity.CurrentChannels[1].IsOnline)
                            scOutput.StopAllOutputs();
                    }
                    #endregion
                }
                // When that channel is in MeasureA, the MeasureA channel is reloaded and the
                // ElectricityS current channel is put in Measure mode before the HART channel
                // loads.
                if (ChannelManager.Entity.CurrentChannels[1].FunctionType == FunctionType.MeasureA)
                {
                    ChannelManager.Entity.LoadChannel(FunctionType.MeasureA, null);
                    (ElectricityS.Entity.CurrentChannel as ESCurrentChannel).Mode = CurrentMode.Measure;
                }
                // Each case records the wiring on both the channel and the saved profile before
                // loading, so Relayout can reselect it later. Only a successful Load sets
                // HartChannelConfiged. Cases 12 and 17 play Sound.Error on failure, while 15 and
                // 16 leave the form as it is.
                switch (this._SelectedHartChannel)
                {
                    #region
                    case 12:
                        hartChannel.ConnectWiringType = HartConnectWiringType.LoopPowerIPIR;
                        EMChannelProfile.HARTLoopPowerType = HartConnectWiringType.LoopPowerIPIR;

                        if (hartChannel.Load(false, new EMmAConfig(true)))
                        {
                            if (_onlyChangeWiring)
                            {
                                DialogResult = System.Windows.Forms.DialogResult.OK;
                            }
                            HartChannelConfiged = true;
                        }
                        else
                        {
                            Sound.Error();
                        }
                        break;
                    case 16:
                        hartChannel.ConnectWiringType = HartConnectWiringType.LoopPowerEPER2;
                        EMChannelProfile.HARTLoopPowerType = HartConnectWiringType.LoopPowerEPER2;
                        if (hartChannel.Load(false, new EMmAConfig(false)))
                        {
                            if (_onlyChangeWiring)
                            {
                                DialogResult = System.Windows.Forms.DialogResult.OK;
                            }
                            HartChannelConfiged = true;
                        }
                        break;
                    case 15:
                        hartChannel.ConnectWiringType = HartConnectWiringType.ValveMode;
                        EMChannelProfile.HARTLoopPowerType = HartConnectWiringType.ValveMode;
                        if (hartChannel.Load(false, new EMmAConfig(false)))
                        {
                            // Valve mode then loads the MeasureA channel and sets the ElectricityS
                            // MeasureA channel to Source mode.
                            ChannelManager.Entity.LoadChannel(FunctionType.MeasureA, null);
                            (ElectricityS.ChannelDic[FunctionType.MeasureA] as ESCurrentChannel).Mode = CurrentMode.Source;
                            if (_onlyChangeWiring)
                            {
                                DialogResult = System.Windows.Forms.DialogResult.OK;
                            }
                            HartChannelConfiged = true;
                        }
                        break;
                    case 17:
                        hartChannel.ConnectWiringType = HartConnectWiringType.LoopPowerEPIR;
                        EMChannelProfile.HARTLoopPowerType = HartConnectWiringType.LoopPowerEPIR;
                        if (hartChannel.Load(false, new EMmAConfig(false)))
                        {
                            if (_onlyChangeWiring)
                            {
                                DialogResult = System.Windows.Forms.DialogResult.OK;
                            }
                            HartChannelConfiged = true;
                        }
                        else
                        {
                            Sound.Error();
                        }
                        break;
                    #endregion
                }
            }
            else
            {
                SearchDevice(_IsSearchStarted);
            }
        }

        /// <summary>
        /// Starts each device page with no known devices: the HART device collections are emptied
        /// under deviceLocker, then a new scan is started.
        /// </summary>
        private void LoadPollingForm()
        {
            lock (deviceLocker)
            {
                HartService.Entity.HART.ClearAllConnectedDevices();
                HartService.Entity.HART.Devices.Clear();
            }
            SearchDevice(false);
        }

        /// <summary>
        /// Adds a found device unless one with the same polling address is already listed; in that
        /// case IsDeviceExist updates it in place. Page count and indicator are refreshed, and the
        /// current page is redrawn in both cases.
        /// </summary>
        private void AddDevice(HartUniversalDevice hartDevice, string deviceType,string tag)
        {
            if (hartDevice != null)
            {
                if (IsDeviceExist(hartDevice, deviceType, tag) == false)
                {
                    PollingForm.PollingItem item = new PollingForm.PollingItem(deviceType,tag, hartDevice);
                    list.Add(item);
                    // Ceiling division of item count by page size. For example, with 8 items per
                    // page and 9 items, (9 - 1) / 8 + 1 = 2 pages.
                    ucPageIndicator.TotalPageNo = (list.Count - 1) / pageList.ItemsPerPage + 1;
                    pageList.TotalItemCount = list.Count;
                    ucPageIndicator.SelectedPageIndex = 0;
                }
            }

            pageList.UpdateCurrentPage();
        }

        /// <summary>
        /// Matches on polling address only. On a match it overwrites the stored type, tag and
        /// device object with the new values before returning true.
        /// </summary>
        private bool IsDeviceExist(HartUniversalDevice hartDevice, string deviceType,string tag)
        {
            foreach (PollingForm.PollingItem item in list)
            {
                if (item.Device.PollingAddress == hartDevice.PollingAddress)
                {
                    item.DeviceType = deviceType;
                    item.Tag = tag;
                    item.Device = hartDevice;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A successful connect call only starts the connection. The splash stays up until
        /// Entity_OnHartDeviceConnected reports the outcome and either closes the dialog or closes
        /// the splash.
        /// </summary>
        private void PageList_OnItemClicked(PollingForm.PollingItem obj)
        {
            if (this.ConnectToDevice(obj.Device))
            {
                GlobalPopupManager.ShowSplashingPopup(_HARTConnectingPopupID, StringsManager.GetString("HART_Connectting"), StringsManager.GetString("HART"));
                HartService.Entity.StartToReadHart();
            }
            else
            {
                Sound.Error();
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("HART_ConnecttingFailed"), StringsManager.GetString("HART"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
                
        }
        /// <summary>
        /// Returns the slice of list for one page, with the length clamped to between 0 and
        /// ItemsPerPage. For example, 10 items at 8 per page give page 1 a rest of 2, so
        /// GetRange(8, 2).
        /// </summary>
        private List<PollingForm.PollingItem> PageList_GetPageData(int pageIndex)
        {
            int rest = list.Count - pageIndex * pageList.ItemsPerPage;

            return list.GetRange(pageIndex * pageList.ItemsPerPage, rest > pageList.ItemsPerPage ? pageList.ItemsPerPage : (rest < 0 ? 0 : rest));
        }
        private void PageList_OnDrawItem(System.Drawing.Graphics g, PollingForm.PollingItem obj, System.Drawing.Rectangle itemRect, System.Drawing.Font textFont, System.Drawing.Brush textBrush)
        {
            string address = obj.Device.PollingAddress.ToString();
 
            // The last argument is true only when another full item height fits below this item
            // inside pageList.
            HartUIHelper.DrawPollingItem(g, itemRect,address, obj.DeviceType, obj.Device.Manufacturer,obj.Tag, itemRect.Bottom <= pageList.Height - itemRect.Height);

            // An 18x36 arrow flush with the item's right edge, centred vertically. For a 75-pixel
            // item at top 0, its top is (75 - 36) / 2 = 19.
            System.Drawing.Rectangle arrowRect = new System.Drawing.Rectangle(itemRect.Right - 18, itemRect.Top + (itemRect.Height - 36) / 2, 18, 36);
            
            GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.General.DetailArrow, arrowRect, Alignment.MiddleCenter);
        }
        private void PageList_OnPageIndexChanged(int currentPageIndex, int count)
        {
            ucPageIndicator.SelectedPageIndex = currentPageIndex;
        }

        private void PageIndicator_OnPageIndexChanged(int currentPageIndex, int count)
        {
            pageList.SetCurrentPage(currentPageIndex);
        }

        /// <summary>
        /// Move the list one page back or forward from its current page.
        /// </summary>
        private void btnPre_Tapped(object sender, EventArgs e)
        {
            pageList.SetCurrentPage(pageList.CurrentPageIndex - 1);
        }

        private void btnNext_Tapped(object sender, EventArgs e)
        {
            pageList.SetCurrentPage(pageList.CurrentPageIndex + 1);
        }

        /// <summary>
        /// The argument is the current running state, and the method flips it: false starts a new
        /// scan and true stops the scan. The worker queue is emptied first either way, so no queued
        /// polls survive a restart or stop.
        /// </summary>
        private void SearchDevice(bool isSearchStarted)
        {
            _IsSearchStarted = isSearchStarted;

            HartService.Entity.AsyncWorker.ClearList();
            try
            {
                // Any exception from starting the worker is ignored, and the method goes on to
                // queue or stop.
                HartService.Entity.AsyncWorker.Start();
            }
            catch { }
            if (!_IsSearchStarted)
            {
                // A new scan clears previously found devices from the list and the display.
                list.Clear();
                pageList.TotalItemCount = list.Count;
                pageList.UpdateCurrentPage();

                _IsSearchStarted = true;

                if (startAddress == 0)
                    HartService.Entity.AsyncWorker.Add(new XAsyncCall((byte)0, new XAsyncCallBack(PollingHartDevcieCallBack), retryTimes, 1, null));
                else
                {
                    for (byte i = startAddress; i <= endAddress; i++)
                        HartService.Entity.AsyncWorker.Add(new XAsyncCall(i, new XAsyncCallBack(PollingHartDevcieCallBack), retryTimes, 1, null));
                }
            }
            else
            {
                _IsSearchStarted = false;
                this.lblAddress.Visible = false;
                this.animationBox.Visible = false;

                // The stop branch only changes state and UI. A callback already running sees
                // _IsSearchStarted false and skips further polling and queuing.
                titleBar.RightButton.Image = ImagesManager.General.SearchStart;
            }
        }
        /// <summary>
        /// Returns false for a null device or a failed connect. On success it also stops any
        /// running scan before returning true.
        /// </summary>
        private bool ConnectToDevice(HartUniversalDevice device)
        {
            bool New = false;

            if (device == null)
                return New;

            //Get the DD Device to get the device path
            HartDDDevice ddDevice = new HartDDDevice(HartService.Entity.HART, device.IdentifierInfo);

            //Implement to find the DD File
            string deviceDDPath = ddDevice.FindDDfilePath();

            //Connect Device
            if (!HartService.Entity.ConnectToHartDevice(ddDevice, false))
            {
                return New;
            }
            if (_IsSearchStarted)
                this.SearchDevice(true);
            return true;
        }
        /// <summary>
        /// Runs once per queued polling address. The address arrives as the call's Param, and UI
        /// updates are marshalled through the UIHelper calls. Exceptions from polling are
        /// swallowed, leaving the result as Error.
        /// </summary>
        private void PollingHartDevcieCallBack(XAsyncCall call, out XAsyncCallResult callResult)
        {
            // Stays Error unless a device answers at this address.
            callResult = XAsyncCallResult.Error;
            byte pollingAddress = (byte)call.Param;

            // Shows the search animation and the address being polled, but only while a scan is
            // running.
            UIHelper.UIThreadSafe(this, () =>
            {
                if (_IsSearchStarted)
                {
                    if (!this.animationBox.Visible)
                    {
                        this.animationBox.Visible = true;
                        this.lblAddress.Visible = true;
                    }
                    this.lblAddress.Text = pollingAddress.ToString();

                }
            });

            try
            {
                HartUniversalDevice device = null;

                int retryCounter = 0;
                // Also exits as soon as the scan is stopped, so stopped scans do no further
                // polling.
                while (retryCounter < retryTimes && _IsSearchStarted)
                {
                    retryCounter++;


                    //Search for Device
                    if (pollingAddress == 0)
                    {
                        if (delayTime > 0) Thread.Sleep(delayTime);

                        device = HartService.Entity.StartToPollDevice(pollingAddress);

                        //if found device
                        if (device != null)
                        {
                            callResult = XAsyncCallResult.OK;
                            string tag = string.Empty;
                            string deviceType = string.Empty;
                            try
                            {
                                // Reads DeviceType and Tag from the runtime type's public
                                // properties by reflection. If a property is missing or returns
                                // null, the chain throws, the exception is caught, and the
                                // still-unset value stays an empty string.
                                deviceType = device.GetType().GetProperty("DeviceType").GetGetMethod().Invoke(device, null).ToString();
                                tag = device.GetType().GetProperty("Tag").GetGetMethod().Invoke(device, null).ToString();
                            }
                            catch { }
                            UIHelper.UIThreadInvoke(this, () =>
                            {
                                this.AddDevice(device,deviceType,tag);
                                // A device answering at address 0 ends the scan immediately, so
                                // addresses 1 to endAddress are not polled.
                                if (_IsSearchStarted)
                                    SearchDevice(true);
                            }, () => { });

                            break;
                        }
                    }
                    else
                    {
                        device = HartService.Entity.StartToPollDevice(pollingAddress);

                        if (device != null)
                        {
                            callResult = XAsyncCallResult.OK;
                            string tag = string.Empty;
                            string deviceType = string.Empty;
                            try
                            {
                                deviceType = device.GetType().GetProperty("DeviceType").GetGetMethod().Invoke(device, null).ToString();
                                tag = device.GetType().GetProperty("Tag").GetGetMethod().Invoke(device, null).ToString();
                            }
                            catch { }
                            UIHelper.UIThread(this, () =>
                            {
                                this.AddDevice(device,deviceType,tag);
                            }, () => { });

                            break;
                        }
                    }
                }
                // No answer at address 0 expands the scan. If it is still running, addresses 1 to
                // endAddress (15) are queued as separate calls.
                if (device == null)
                {
                    if (pollingAddress == 0)
                    {
                        UIHelper.UIThreadInvoke(this, () =>
                        {
                            if (_IsSearchStarted)
                            {
                                for (byte i = 1; i <= endAddress; i++)
                                    HartService.Entity.AsyncWorker.Add(new XAsyncCall(i, new XAsyncCallBack(PollingHartDevcieCallBack), retryTimes, 1, null));
                            }
                        }, () => { });
                    }
                }
                // The callback for the last address stops the scan and switches the icon back to
                // start. For example, with no device at 0, polls of 1 to 15 run, and the one for
                // 15 calls SearchDevice(true).
                if (pollingAddress == endAddress)
                {
                    UIHelper.UIThreadInvoke(this, () =>
                    {
                        if (_IsSearchStarted)
                            SearchDevice(true);
                    }, () => { });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Drops any queued polls left from elsewhere and sets PollingDisaEnable while this form is
        /// shown; OnClosing clears it again.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            HartService.Entity.AsyncWorker.ClearList();
            HartService.Entity.PollingDisaEnable = true;

            base.OnLoad(e);
        }

        /// <summary>
        /// Undoes OnLoad and the event subscription, clears queued polls and closes the connecting
        /// splash so it does not outlive the form.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            HartService.Entity.AsyncWorker.ClearList();
            HartService.Entity.OnHartDeviceConnected -= Entity_OnHartDeviceConnected;
            HartService.Entity.PollingDisaEnable = false;
            GlobalPopupManager.CloseSplashingPopup(_HARTConnectingPopupID);
            base.OnClosing(e);
        }

        /// <summary>
        /// Result of a connect started from PageList_OnItemClicked: success closes the dialog with
        /// OK, and failure removes the splash so the list can be used again. The second delegate
        /// detaches this handler.
        /// </summary>
        void Entity_OnHartDeviceConnected(HartUniversalDevice sender, bool connected)
        {
            UIHelper.UIThread(this, () =>
            {
                if (connected)
                {
                    DialogResult = System.Windows.Forms.DialogResult.OK;
                }
                else
                {
                    GlobalPopupManager.CloseSplashingPopup(_HARTConnectingPopupID);
                }
            }, () =>
            {
                HartService.Entity.OnHartDeviceConnected -= Entity_OnHartDeviceConnected;
            });
        }

        /// <summary>
        /// Passes btnIPIR, btnValve and pageList to SetSelectedFeatures with 0, 1 and 2 as the
        /// first argument before the base keyboard setup runs.
        /// </summary>
        protected override void SetKeyboardFunctions()
        {
            btnIPIR.SetSelectedFeatures(0, 0);
            btnValve.SetSelectedFeatures(1, 0);
            pageList.SetSelectedFeatures(2, 0);

            base.SetKeyboardFunctions();
        }
        /// <summary>
        /// Enter acts only on the device page, where BottomButton_Tapped toggles the scan.
        /// </summary>
        protected override void FormEnterTapped()
        {
            if (this.HartChannelConfiged) BottomButton_Tapped(null, null);
        }
        protected override void FormEscapeTapped()
        {
            TopButton_Tapped(null, null);
        }

        /// <summary>
        /// Tag holds a boxed int (12, 15, 16 or 17) set in the designer, which is unboxed into
        /// _SelectedHartChannel before the wiring is applied.
        /// </summary>
        private void RadioButton_Tapped(object sender, EventArgs e)
        {
            if (this._EnableWiringButtons)
            {
                ucBaseControl radioButton = sender as ucBaseControl;
                this._SelectedHartChannel = (int)radioButton.Tag;
                this.BottomButton_Tapped(null, null);
            }
        }
    }
}
