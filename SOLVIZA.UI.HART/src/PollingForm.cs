/*
 * Shows a modal list of HART devices found by polling a range of addresses, and connects to the
 * one the user taps. ShowBox creates the form and stores it in the static entity. Load then calls
 * SearchDevice(false), which queues one polling call per address on the shared HartService
 * AsyncWorker. PollingHartDevcieCallBack polls each address off the UI thread and marshals results
 * to the UI thread, where AddDevice fills the paged grid. The _IsSearchStarted flag is shared
 * between the UI and the callbacks, and clearing it stops further polling. The static StartPolling
 * and ConnetToDevice let other code drive whichever form is currently shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.FieldBus.HARTDD;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.Module.ExternalModules;
using SOLVIZA.Resources;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.Windows.Forms;
using XmasCE.OS;
using XmasCE.OS.Async;

namespace SOLVIZA.UI.HART
{
    /// <summary>
    /// 该窗体用于搜索HART设备
    /// </summary>
    public class PollingForm : ucForm
    {
        /// <summary>
        /// Each polling call tries its address this many times, both in the loop inside the
        /// callback and as the retry count handed to XAsyncCall.
        /// </summary>
        private const int retryTimes = 1;
        #region 实体类
        /// <summary>
        /// Static ID for the "connecting" splash popup, shared by every instance, so
        /// ConnectToDevice, t_Tick and OnClosed all refer to the same popup.
        /// </summary>
        private static Guid _ConnectingID = Guid.NewGuid();

        ///<summary>
        /// hart实体
        ///</summary>
        public SOLVIZA.FieldBus.HART.Hart HART
        {
            get
            {
                // The form keeps no HART object of its own and always returns the one owned by the
                // HartService singleton.
                return HartService.Entity.HART;
            }
        }

        /// <summary>
        /// 实体对象
        /// </summary>
        private static volatile PollingForm entity = null;
        /// <summary>
        /// 实体属性
        /// </summary>
        public static PollingForm Entity
        {
            get
            {
                // Set only by ShowBox and cleared by ShowBox or CloseBox. It is null whenever no
                // polling form is open, and the static helpers check for that.
                return PollingForm.entity;
            }
        }

        /// <summary>
        /// 设备Item
        /// </summary>
        public class PollingItem
        {
            /// <summary>
            /// One grid row. Device is dereferenced by IsDeviceExist and PageList_OnDrawItem, and
            /// AddDevice only builds items with a non-null device.
            /// </summary>
            public string DeviceType = string.Empty;
            public string Tag = string.Empty;
            public HartUniversalDevice Device = null;

            public PollingItem(string deviceType, string tag, HartUniversalDevice device)
            {
                this.DeviceType = deviceType;
                this.Tag = tag;
                this.Device = device;
            }

        }

        #endregion

        #region 变量
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// The constructor overwrites these defaults. A start address of 0 means only address 0 is
        /// queued first; see SearchDevice.
        /// </summary>
        private byte startAddress = 0;  //轮询开始地址;
        private byte endAddress = 15;   //轮询结束地址;
        private bool _IsSearchStarted = false;//搜索状态标识;
        /// <summary>
        /// Milliseconds to sleep before polling address 0, applied only when greater than zero; set
        /// by ShowBox.
        /// </summary>
        private int delayTime = 0;
        private SOLVIZA.Module.ElectricM.ElectricityM _Electricity = ElectricityM.Entity; //用于电力模块下site弹出设备时对电池的判断;
        /// <summary>
        /// 搜索HART设备列表;
        /// </summary>
        private List<PollingItem> list = new List<PollingItem>();

        /// <summary>
        /// 轮询设备列表
        /// </summary>
        private ucPageGrid<PollingItem> pageList = new ucPageGrid<PollingItem>();
        /// <summary>
        /// ConnectToDevice does nothing while this is non-null. Dispose releases it.
        /// </summary>
        private Timer t = null;
        /// <summary>
        /// Attempt counter for t_Tick's read loop.
        /// </summary>
        private int callBackCount = 0;
        /// <summary>
        /// Written by ConnectToDevice and read by listItem_Click straight after the call, because
        /// the connect call runs synchronously.
        /// </summary>
        private bool connectSucceeded = false;
        #endregion

        #region 释放资源
        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            // The timer is released whether or not disposing is true.
            if (this.t != null)
            {
                this.t.Dispose();
                this.t = null;
            }
            base.Dispose(disposing);

        }
        #endregion

        #region 初始化窗体数据
        //------------------------------
        // Windows 窗体设计器生成的代码
        //------------------------------
        #region 窗体代码
        private SOLVIZA.UI.Components.ucTitleBar ucTitleBar1;
        private SOLVIZA.Windows.Forms.ucAnimation animationBox;
        private ucLabel lblAddress;
        private ucPageIndicator ucPageIndicator;
        /// <summary>
        /// True once ConnetToDevice has been called from outside; failure message popups are then
        /// suppressed for the rest of this form's life.
        /// </summary>
        private bool remoteOperation = false;
        private void InitializeComponent()
        {
            this.ucTitleBar1 = new SOLVIZA.UI.Components.ucTitleBar();
            this.animationBox = new SOLVIZA.Windows.Forms.ucAnimation();
            this.lblAddress = new SOLVIZA.Windows.Forms.ucLabel();
            this.ucPageIndicator = new SOLVIZA.Windows.Forms.ucPageIndicator();
            this.SuspendLayout();
            // 
            // ucTitleBar1
            // 
            this.ucTitleBar1.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar1.Style = SOLVIZA.UI.Components.TitleBarStyle.RightAndLeftButtons;
            // 
            // animationBox
            // 
            this.animationBox.BottomBorder = true;
            this.animationBox.ForeColor = Color.FromArgb(200, 200, 200);
            this.animationBox.Location = new System.Drawing.Point(200, 700);
            this.animationBox.Name = "animationBox";
            this.animationBox.RightBorder = false;
            this.animationBox.Size = new System.Drawing.Size(39, 39);
            this.animationBox.TabIndex = 1;
            this.animationBox.Visible = false;
            // 
            // lblAddress
            // 
            this.lblAddress.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.lblAddress.Location = new System.Drawing.Point(140, 700);
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.Size = new System.Drawing.Size(55, 35);
            this.lblAddress.TabIndex = 3;
            this.lblAddress.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.ImageToText;
            this.lblAddress.Visible = false;
            // 
            // ucPageIndicator
            // 
            this.ucPageIndicator.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.ucPageIndicator.Location = new System.Drawing.Point(100, 750);
            this.ucPageIndicator.Name = "ucPageIndicator";
            this.ucPageIndicator.SelectedPageIndex = 0;
            this.ucPageIndicator.Size = new System.Drawing.Size(280, 50);
            this.ucPageIndicator.TabIndex = 7;
            this.ucPageIndicator.TotalPageNo = 1;
            // 
            // PollingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucPageIndicator);
            this.Controls.Add(this.ucTitleBar1);
            this.Controls.Add(this.lblAddress);
            this.Controls.Add(this.animationBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "PollingForm";
            this.Text = "PollingForm";
            this.Load += new System.EventHandler(this.PollingForm_Load);
            this.Closed += new System.EventHandler(this.OnClosed);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        private PollingForm()
        {
            // The designer layout is adjusted here: the title bar shows only the right button,
            // which toggles between stopping and restarting the search.
            this.InitializeComponent();
            this.Disposed += new EventHandler(PollingForm_Disposed);
            this.SuspendLayout();
            this.ucTitleBar1.Title = StringsManager.GetString(StringsManager.Keys.HART_Device); 
            this.ucTitleBar1.Style = TitleBarStyle.OnlyRightButton;
            this.ucTitleBar1.RightButton.Visible = true;
            // Starts as the stop image because Load begins a scan at once.
            this.ucTitleBar1.RightButton.Image = ImagesManager.General.SearchStop;
            this.ucTitleBar1.RightButton.Tapped += new EventHandler(this.RightButton_Click);
            //图片加载早加载
            this.animationBox.Images = ImagesManager.Animation.Searchings;
            this.animationBox.Visible = false; ;
            //标示当前属于搜索状态;
            this._IsSearchStarted = false;

            this.pageList.ItemBorder = true;
            this.pageList.IsRoundItem = false;
            this.pageList.TopMargin = 0;
            this.pageList.BottomMargin = 0;
            this.pageList.Location = new Point(0, 120);
            this.pageList.Size = new Size(480, 601);
            this.pageList.VerticalGap = 0;
            this.pageList.LeftMargin = 0;
            this.pageList.RightMargin = 0;
            this.pageList.ColumnCount = 1;
            // One column of eight rows per page, each row one found device.
            this.pageList.RowCount = 8;
            this.pageList.TotalItemCount = list.Count;
            this.pageList.ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
            this.pageList.ItemActiveBackgroundColor = ThemesManager.Theme.ButtonActivedBackClr;
            this.pageList.BackColor = ThemesManager.Theme.ListBackClr;
            // The grid holds no data of its own; it pulls pages from list through
            // PageList_GetPageData and draws each row through PageList_OnDrawItem.
            this.pageList.OnItemClicked = new ucGenericPageGrid<PollingItem, PollingItem>.OnItemClickedHandler(this.PageList_OnItemClicked);
            this.pageList.GetPageData = new ucGenericPageGrid<PollingItem, PollingItem>.GetPageDataHandler(this.PageList_GetPageData);
            this.pageList.OnDrawItem = new ucGenericPageGrid<PollingItem, PollingItem>.OnDrawItemHandler(this.PageList_OnDrawItem);
            this.pageList.OnPageIndexChanged = new ucGenericPageGrid<PollingItem, PollingItem>.OnPageIndexChangedHandler(this.PageList_OnPageIndexChanged);
            this.pageList.Parent = this;
            // Grid and page indicator follow each other: a page change in the grid moves the
            // indicator, and a tap on the indicator moves the grid.
            this.ucPageIndicator.OnPageIndexChanged += new ucPageIndicator.OnPageIndexChangedHandler(this.PageIndicator_OnPageIndexChanged);

            this.lblAddress.Font = new Font("Lucida Sans Unicode", 16);

            this.ResumeLayout(false);
        }

        private void PollingForm_Disposed(object sender, EventArgs e)
        {
            // Drops any queued polling calls so none of them runs against a disposed form.
            HartService.Entity.AsyncWorker.ClearList();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="start">开始的地址</param>
        /// <param name="end">最大的地址</param>
        private PollingForm(byte start, byte end) : this()
        {
            startAddress = start;
            endAddress = end;
        }

        private void PollingForm_Load(object sender, EventArgs e)
        {
            //获取当前连接的HART设备;
            HartService.Entity.PollingDisaEnable = true;
            // Clears leftover queued calls and previously connected devices before the new scan,
            // so the list reflects only this search.
            HartService.Entity.AsyncWorker.ClearList();
            HartService.Entity.HART.ClearAllConnectedDevices();
            HartService.Entity.HART.Devices.Clear();
            // False means "no search running", which makes SearchDevice start a new scan.
            this.SearchDevice(false);
        }

        /// <summary>
        /// 增加轮询HART的设备
        /// </summary>
        /// <param name="deviceType">deviceType</param>
        /// <param name="tag">tag</param>
        /// <param name="hartDevice">device</param>
        private void AddDevice(HartUniversalDevice hartDevice, string deviceType, string tag)
        {
            // A null device is ignored, and so is a second device with a polling address already
            // listed.
            if (hartDevice != null)
            {
                if (!IsDeviceExist(hartDevice))
                {
                    PollingItem item = new PollingItem(deviceType, tag, hartDevice);
                    list.Add(item);
                    // The page count is rounded up. With 8 items per page, 9 items give (9-1)/8+1
                    // = 2 pages and 8 items give 7/8+1 = 1 page.
                    this.ucPageIndicator.TotalPageNo = (list.Count - 1) / pageList.ItemsPerPage + 1;
                    this.pageList.TotalItemCount = list.Count;
                    this.pageList.UpdateCurrentPage();
                }
            }
        }

        /// <summary>
        /// 判断设备是否已经添加到设备列表中
        /// </summary>
        /// <param name="hartDevice">Device对象</param>
        /// <returns>添加了返回true，否则返回false</returns>
        private bool IsDeviceExist(HartUniversalDevice hartDevice)
        {
            // Linear scan comparing only PollingAddress, so two different device objects at the
            // same address count as one.
            foreach (PollingItem item in list)
            {
                if (item.Device.PollingAddress == hartDevice.PollingAddress)
                    return true;
            }
            return false;
        }

        #region 设备列表展示时相关操作
        private void PageList_OnItemClicked(PollingItem obj)
        {
            this.listItem_Click(obj);
        }

        private List<PollingItem> PageList_GetPageData(int pageIndex)
        {

            // Returns the slice of list for the page. With 8 per page and 10 items, page 1 gives
            // start 8, leftNum 2, dataLength 2, so GetRange(8, 2).
            int startIndex = pageIndex * pageList.ItemsPerPage;
            int leftNum = this.list.Count - startIndex;
            int dataLength = leftNum > pageList.ItemsPerPage ? pageList.ItemsPerPage : leftNum < 0 ? 0 : leftNum;
            return this.list.GetRange(pageIndex * pageList.ItemsPerPage, dataLength);
        }
        private void PageList_OnDrawItem(Graphics g, PollingItem obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            string address = obj.Device.PollingAddress.ToString();
            // The last argument is true when at least one more full row fits below this item
            // inside the grid.
            HartUIHelper.DrawPollingItem(g, itemRect, address, obj.DeviceType, obj.Device.Manufacturer, obj.Tag, (itemRect.Bottom <= pageList.Height - itemRect.Height));
            // The detail arrow is an 18×36 box at the row's right edge, centred vertically. For a
            // 75-pixel row its top is the row top plus (75-36)/2 = 19.
            Rectangle arrowRect = new Rectangle(itemRect.Right - 18, itemRect.Top + (itemRect.Height - 36) / 2, 18, 36);
            SOLVIZA.Windows.Forms.GraphicsHelper.DrawImageWithDefaultColorKey(
                g,
                ImagesManager.General.DetailArrow,
                arrowRect,
                Alignment.MiddleRight);
        }
        private void PageList_OnPageIndexChanged(int currentPageIndex, int count)
        {
            ucPageIndicator.SelectedPageIndex = currentPageIndex;
        }


        private void PageIndicator_OnPageIndexChanged(int currentPageIndex, int count)
        {
            pageList.SetCurrentPage(currentPageIndex);
        }

        private void btnPre_Tapped(object sender, EventArgs e)
        {
            // Steps the grid one page back; the next handler steps one page forward.
            this.pageList.SetCurrentPage(pageList.CurrentPageIndex - 1);
        }

        private void btnNext_Tapped(object sender, EventArgs e)
        {
            this.pageList.SetCurrentPage(pageList.CurrentPageIndex + 1);
        }
        #endregion 设备列表展示时相关操作
        /// <summary>
        /// 重新搜索和立刻停止搜索
        /// </summary>
        private void RightButton_Click(object sender, EventArgs e)
        {
            // Passes the current state: tapping while a scan runs stops it, and tapping while idle
            // starts a new one.
            this.SearchDevice(this._IsSearchStarted);
        }

        /// <summary>
        /// List中的item的点击事件,主要用于跳转到对应的设备菜单界面
        /// </summary>
        /// <param name="obj">Item对象</param>
        private void listItem_Click(PollingItem obj)
        {
            // On success, setting DialogResult to OK ends ShowDialog in ShowBox.
            this.ConnectToDevice(obj.Device);
            if (this.connectSucceeded)
                this.DialogResult = DialogResult.OK;
        }

        #region 操作函数
        /// <summary>
        /// 搜索HART所有的设备--存在多线程问题;
        /// </summary>   
        private void SearchDevice(byte start, byte end, bool isSearchStarted)
        {
            // Stores the new address range before delegating, so the scan and the callbacks use
            // it.
            this.startAddress = start;
            this.endAddress = end;
            this.SearchDevice(isSearchStarted);
        }

        /// <summary>
        /// 搜索HART所有的设备--存在多线程问题;
        /// </summary>
        private void SearchDevice(bool isSearchStarted)
        {
            // The argument describes the current state, not the request: false starts a scan and
            // true stops one.
            this._IsSearchStarted = isSearchStarted;

            // Runs in both branches. Starting drops stale calls, and stopping drops queued
            // addresses so at most the call already running completes. That call checks the flag
            // before polling.
            HartService.Entity.AsyncWorker.ClearList();

            if (!this._IsSearchStarted)
            {
                this.ucTitleBar1.RightButton.Image = ImagesManager.General.SearchStop;
                //在开始搜索的时候才清空list
                list.Clear();
                this.pageList.TotalItemCount = list.Count;
                this.pageList.UpdateCurrentPage();
                this._IsSearchStarted = true;
                // With start address 0, only address 0 is queued. The callback queues
                // 1..endAddress later if nothing answers there. Otherwise every address from start
                // to end is queued at once; for example, 1 to 15 gives 15 calls.
                if (this.startAddress == 0)
                    HartService.Entity.AsyncWorker.Add(new XAsyncCall((byte)0, this.PollingHartDevcieCallBack, 1, retryTimes, null)); //地址0为入网模式
                else
                {
                    for (byte add = this.startAddress; add <= this.endAddress; add++)
                        HartService.Entity.AsyncWorker.Add(new XAsyncCall(add, this.PollingHartDevcieCallBack, 1, retryTimes, null));
                }
            }
            else
            {
                //已经搜索功能已经执行,则停止搜索工作;
                this._IsSearchStarted = false;
                // Hides the progress label and animation and shows the start image, so the next
                // tap restarts the scan.
                this.lblAddress.Visible = false;
                this.animationBox.Visible = false;
                this.ucTitleBar1.RightButton.Image = ImagesManager.General.SearchStart;
            }
        }

        /// <summary>
        /// 连接到设备
        /// </summary>
        /// <param name="device">Hart设备</param>
        private void ConnectToDevice(HartUniversalDevice device)
        {
            // Reset before any early return, so a caller never reads the result of an earlier
            // attempt.
            this.connectSucceeded = false;
            if (device == null || t != null)
                return;

            // The connection target is built from the polled device's identifier info on the
            // shared HART object.
            HartDDDevice targetDevice = new HartDDDevice(this.HART, device.IdentifierInfo);
            string path = targetDevice.FindDDfilePath();

            if (!HartService.Entity.ConnectToHartDevice(targetDevice, false))
            {
                //当device connected失败时，需要显示错误信息
                if (!remoteOperation)
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(StringsManager.Keys.HART_ConnecttingFailed),
                        StringsManager.GetString(StringsManager.Keys.HART), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            else
            {
                //连接成功之后,停止搜索
                this.connectSucceeded = true;
                // Passing true stops the scan and clears the polling calls still queued.
                if (_IsSearchStarted)
                    SearchDevice(true);
                // The splash stays open until CloseSplashingPopup is called with the same ID,
                // which t_Tick and OnClosed do.
                GlobalPopupManager.ShowSplashingPopup(_ConnectingID, StringsManager.GetString(StringsManager.Keys.HART_Connectting), StringsManager.GetString(StringsManager.Keys.HART));
                return;
            }
        }

        private void t_Tick(object sender, EventArgs e)
        {
            // Calls GetHartDeviceInfo up to four times (counter 0 to 3), stopping at the first
            // Success. It then closes the splash and disables the timer, so the handler does its
            // work once.
            this.callBackCount = 0;
            XAsyncCallResult result = XAsyncCallResult.Faliure;
            while (this.callBackCount <= 3)
            {
                result = GetHartDeviceInfo();
                if (result == XAsyncCallResult.Success)
                {
                    break;
                }
                this.callBackCount++;
            }
            GlobalPopupManager.CloseSplashingPopup(_ConnectingID);
            t.Enabled = false;
            //如果连接到设备信息是成功的,则关闭当前窗口并返回DialogBox.OK的结果
            if (result == XAsyncCallResult.Success)
                this.DialogResult = DialogResult.OK;
            else
            {
                if (!remoteOperation)
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString(StringsManager.Keys.HART_ConnecttingFailed),
                        StringsManager.GetString(StringsManager.Keys.HART), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        /// <summary>
        /// 搜索设备线程回调
        /// 采取全扫描共同规则来判断是否已经搜索到设备信息(原因是:对于非标准的设备会出现报警的问题)
        /// </summary>
        /// <param name="call">XAsyncCall</param>
        private void PollingHartDevcieCallBack(XAsyncCall call, out XAsyncCallResult callResult)
        {
            // Stays Failure unless a device answers at this address.
            callResult = XAsyncCallResult.Faliure;
            // The address was boxed as a byte when the XAsyncCall was created.
            byte pollingAddress = (byte)call.Param;
            // Shows which address is being polled, but only while a scan is still running.
            UIHelper.UIThreadSafe(this, delegate
            {
                if (_IsSearchStarted)
                {
                    if (!animationBox.Visible)
                    {
                        animationBox.Visible = true;
                        lblAddress.Visible = true;
                    }
                    lblAddress.Text = pollingAddress.ToString();
                }
            });
            try
            {
                HartUniversalDevice device = null;
                // The loop also ends as soon as a stop clears the flag, so a cancelled scan skips
                // the bus request.
                for (int i = 0; i < retryTimes && this._IsSearchStarted; i++)
                {
                    if (pollingAddress == 0)
                    {
                        // The delay applies only before polling address 0.
                        if (delayTime > 0)
                            System.Threading.Thread.Sleep(delayTime);
                        device = HartService.Entity.StartToPollDevice(pollingAddress);
                        if (device != null)
                        {
                            callResult = XAsyncCallResult.Success;
                            string tag = string.Empty;
                            string deviceType = string.Empty;
                            try
                            {
                                // DeviceType and Tag are read through public property getters on
                                // the device's runtime type. If either is missing or null, the
                                // exception is swallowed and the value stays empty; deviceType can
                                // be set while tag stays empty.
                                deviceType = device.GetType().GetProperty("DeviceType").GetGetMethod().Invoke(device, null).ToString();
                                tag = device.GetType().GetProperty("Tag").GetGetMethod().Invoke(device, null).ToString();
                            }
                            catch
                            {
                            }
                            // A device at address 0 ends the scan. The other addresses are queued
                            // only when address 0 finds nothing.
                            UIHelper.UIThreadInvoke(this, delegate
                            {
                                AddDevice(device, deviceType, tag);
                                if (_IsSearchStarted)
                                    SearchDevice(true);
                            },
                            delegate { });
                            break;
                        }
                    }
                    else
                    {
                        device = HartService.Entity.StartToPollDevice(pollingAddress);
                        if (device != null)
                        {
                            callResult = XAsyncCallResult.Success;
                            string tag = string.Empty;
                            string deviceType = string.Empty;
                            try
                            {
                                deviceType = device.GetType().GetProperty("DeviceType").GetGetMethod().Invoke(device, null).ToString();
                                tag = device.GetType().GetProperty("Tag").GetGetMethod().Invoke(device, null).ToString();
                            }
                            catch
                            {
                            }
                            // At other addresses the device is only added, and the scan goes on
                            // with the next queued call.
                            UIHelper.UIThread(this, delegate { AddDevice(device, deviceType, tag); }, delegate { });
                            break;
                        }
                    }
                }
                //如果0地址没有搜索到设备，继续搜索1到结束地址的设备。
                if (device == null)
                {
                    // Nothing answered at address 0, so addresses 1..endAddress are queued on the
                    // UI thread if the scan is still running. With endAddress 15 that is 15 calls.
                    if (pollingAddress == 0)
                    {
                        UIHelper.UIThreadInvoke(this, delegate
                        {
                            if (_IsSearchStarted)
                            {
                                for (byte i = 1; i <= this.endAddress; i++)
                                    HartService.Entity.AsyncWorker.Add(new XAsyncCall(i, this.PollingHartDevcieCallBack, 1, retryTimes, null));
                            }
                        }, delegate { });
                    }
                }

                // Finishing the call for endAddress stops the scan. With endAddress 0, the queuing
                // loop above adds nothing and this line ends the scan at once.
                if (pollingAddress == endAddress)
                {
                    UIHelper.UIThreadInvoke(this, delegate
                    {
                        if (_IsSearchStarted)
                            SearchDevice(true);
                    }, delegate { });

                }
            }
            catch
            {
                // On an exception the same continuation applies: from address 0 the rest of the
                // range is queued (unless 0 is also the end), and at endAddress the scan stops.
                // Failures of the UI invoke itself are swallowed.
                try
                {
                    UIHelper.UIThreadInvoke(this, delegate
                    {
                        if (_IsSearchStarted)
                        {
                            if (pollingAddress == 0 && pollingAddress != this.endAddress)
                            {
                                for (byte i = 1; i <= this.endAddress; i++)
                                    HartService.Entity.AsyncWorker.Add(new XAsyncCall(i, this.PollingHartDevcieCallBack, 1, retryTimes, null));
                            }
                            else if (pollingAddress == this.endAddress)
                                SearchDevice(true);
                        }
                    }, delegate { });
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 获取搜索设备信息
        /// </summary>
        /// <returns></returns>
        private XAsyncCallResult GetHartDeviceInfo()
        {
            // Makes sure the online DD device holds good values for Tag, the range values and the
            // sensor limits. For each group not yet good it sends one read command. Any HART error
            // or HartException yields Failure; only a full pass yields Success.
            XAsyncCallResult result = XAsyncCallResult.Faliure;
            try
            {
                Param paramTag = this.HART.OnlineHartDDDevice.FindParam("Tag");
                if (!paramTag.IsGood)
                {
                    HartError err = this.HART.OnlineHartDDDevice.SendCommand(paramTag.ReadCommand);
                    if (!err.IsNoError)
                    {
                        return result;
                    }
                }
                Param paramLower = this.HART.OnlineHartDDDevice.FindParam("LRV");
                Param paramUpper = this.HART.OnlineHartDDDevice.FindParam("URV");
                if (!paramLower.IsGood || !paramUpper.IsGood)
                {
                    HartError err = this.HART.OnlineHartDDDevice.SendCommand(paramLower.ReadCommand);
                    if (!err.IsNoError)
                    {
                        return result;
                    }
                }
                // 对于intelmint设备，sensorLowerLimit和sensorUpperLimit没有在cmd14,cmd15中返回，所以要再次发送cmd12的command
                Param paramSensorLowerLimit = this.HART.OnlineHartDDDevice.FindParam("SensorLowerLimit");
                Param paramSensorUpperLimit = this.HART.OnlineHartDDDevice.FindParam("SensorUpperLimit");
                if (!paramSensorLowerLimit.IsGood || !paramSensorUpperLimit.IsGood)
                {
                    HartError err = this.HART.OnlineHartDDDevice.SendCommand(paramSensorLowerLimit.ReadCommand);
                    if (!err.IsNoError)
                    {
                        return result;
                    }
                }
                result = XAsyncCallResult.Success;
            }
            catch (HartException)
            {
                result = XAsyncCallResult.Faliure;
            }
            return result;
        }
        #endregion

        #region 供外界的接口函数
        /// <summary>
        /// 复位的接口
        /// </summary>
        /// <param name="search">搜索为true</param>
        public static bool StartPolling(bool search)
        {
            try
            {
                // Returns false when no form is open or the call throws.
                if (entity == null)
                    return false;
                // The flag is inverted for SearchDevice: search true starts a fresh scan, false
                // stops the current one.
                entity.SearchDevice(!search);
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 连接到指定的HART设备
        /// </summary>
        /// <param name="device">HART设备对象</param>
        public static bool ConnetToDevice(HartUniversalDevice device)
        {
            if (entity == null || device == null)
                return false;
            // The flag is set before connecting so failures stay silent. The return value reports
            // only that a form and a device were present, not whether the connection succeeded.
            entity.remoteOperation = true;
            entity.ConnectToDevice(device);
            return true;
        }

        /// <summary>
        /// 显示窗体
        /// </summary>
        /// <returns>当前窗体的对话框结果</returns>
        public static DialogResult ShowBox()
        {
            // Polls the full range given by the Hart constants, with no delay before address 0.
            return ShowBox(Hart.POLLING_ADDRESS_MIN, Hart.POLLING_ADDRESS_MAX, 0);
        }

        /// <summary>
        /// 显示窗体
        /// </summary>
        ///  <param name="delayTime">轮询时延时delayTime时间</param>
        /// <returns>当前窗体的对话框结果</returns>
        public static DialogResult ShowBox(int delayTime)
        {
            return ShowBox(Hart.POLLING_ADDRESS_MIN, Hart.POLLING_ADDRESS_MAX, delayTime);
        }

        /// <summary>
        /// 显示窗体
        /// </summary>
        /// <param name="startAddress">起始地址</param>
        /// <param name="endAddress">结束地址</param>
        /// <param name="delayTime">轮询时延时delayTime时间</param>
        /// <returns>当前窗体的对话框结果</returns>
        public static DialogResult ShowBox(byte startAddress, byte endAddress, int delayTime)
        {
            // Closes any form still open, so at most one instance is held in entity.
            CloseBox();
            PollingForm form = new PollingForm(startAddress, endAddress);
            entity = form;
            form.delayTime = delayTime;
            // Blocks until the dialog closes, then disposes the form. entity is cleared only if it
            // still refers to this form, because CloseBox or a later ShowBox may already have
            // replaced it.
            DialogResult result = form.ShowDialog();
            form.Dispose();
            if (entity == form)
                entity = null;
            return result;
        }

        /// <summary>
        /// 关闭窗体
        /// </summary>
        public static void CloseBox()
        {
            try
            {
                if (entity != null)
                {
                    // Close and Dispose errors are ignored, and entity is reset.
                    entity.Close();
                    entity.Dispose();
                    entity = null;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// 窗体的关闭事件
        /// </summary>
        /// <param name="e">EventArgs</param>
        private void OnClosed(object sender, EventArgs e)
        {
            // Closes any connecting splash still shown and drops queued polling calls, so no
            // callback outlives the dialog.
            HartService.Entity.PollingDisaEnable = false;
            if (GlobalPopupManager.PopupDic.ContainsKey(_ConnectingID))//关闭可能存在的弹窗
            {
                GlobalPopupManager.CloseSplashingPopup(_ConnectingID);
            }
            HartService.Entity.AsyncWorker.ClearList();
        }

        protected override void SetKeyboardFunctions()
        {
            this.pageList.SetSelectedFeatures(0, 0);
            base.SetKeyboardFunctions();
        }
        #endregion
    }
}
