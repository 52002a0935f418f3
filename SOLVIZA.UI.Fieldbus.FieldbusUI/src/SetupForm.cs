/*
 * Shows the sub-entries of one fieldbus setup menu in a paged grid, reads each visible entry's
 * value from the connected device in the background, and lets the user edit and write values. The
 * constructor builds the item list from the menu, lays out the grid and subscribes to the
 * service's offline events. Each page change queues read calls on the service's shared async
 * worker, whose ReadParamCallBack formats the raw reply into the item's Tag and Status and redraws
 * the grid on the UI thread. A click pauses the worker, opens the editor that matches the
 * parameter's data code, writes through the static SetParamValue, then re-reads the item and its
 * related parameters and queues the page reads again. SetParamValue runs the write on its own
 * thread and waits on a static tick counter driven by a static timer, so that state is shared by
 * every instance.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Windows.Forms;

using SOLVIZA.Core;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;

using XmasCE.OS;
using XmasCE.OS.Async;
using XmasCE.IO.Log;

using SOLVIZA.Module.Fieldbus;


namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    /// <summary>
    /// Modal setup page. Closing is driven by DialogResult: Abort when the module goes offline, OK
    /// after a reset-type write, and Ignore when the module is found offline after an edit.
    /// </summary>
    public class SetupForm : ucForm
    {
        private const byte MaxTimeCount = 30;

        private System.ComponentModel.IContainer components = null;
        private ucTitleBar titleBar;
        private ucAutoPageNewIndicator Indicator;

        /// <summary>
        /// Static, so it is shared by all instances. PrintReconnectInfo sets it after particular
        /// reset writes. The click handler clears it before each edit and reads it after the enum
        /// editor closes.
        /// </summary>
        static bool ExitFormFlag = false;
        Param currentSelectParam = null;

        /// <summary>
        /// Counts read failures whose error text could be resolved. It is reset by every successful
        /// read and by every page initialisation. Once it passes
        /// FieldbusService.ReadParamMaxRetryTimes, the worker queue is emptied.
        /// </summary>
        byte readParamFailedCnt = 0;    // param read failed counter
        /// <summary>
        /// Filled when RB_MANUFAC_ID is read and used as the key for the RB_DEV_TYPE name lookup.
        /// If RB_DEV_TYPE is read before the manufacturer ID, the lookup runs with 0.
        /// </summary>
        uint manufacID = 0;
        /// <summary>
        /// Every entry of the menu, in menu order. Page p shows the slice starting at p *
        /// ItemsPerPage. The same objects are handed to async calls, whose callbacks write Tag and
        /// Status from the worker thread.
        /// </summary>
        List<FieldbusSetupItemInfo> list = new List<FieldbusSetupItemInfo>();
        ucPageGrid<FieldbusSetupItemInfo> pageList = new ucPageGrid<FieldbusSetupItemInfo>();

        /// <summary>
        /// Chooses per-bus formatting: FOUNDATION_H1 replies carry value before status, and HART
        /// struct values are drawn with semicolons.
        /// </summary>
        FieldbusType fieldbusType;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the title bar and the bottom page indicator on a 480x800 client area. The
        /// indicator sits at y 740. The grid is placed later by InitialPageList, between the two.
        /// Tapping the indicator opens a page-number box, and its page changes move the grid.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleBar = new ucTitleBar();
            this.Indicator = new ucAutoPageNewIndicator();
            this.SuspendLayout();
            // 
            // titleBar
            // 
            this.titleBar.Location = new Point(0, 50);
            this.titleBar.Name = "titleBar";
            this.titleBar.Style = TitleBarStyle.Back;
            this.titleBar.Title = StringsManager.GetString("Setup");
            // 
            // Indicator
            // 
            this.Indicator.Location = new Point(0, 740);
            this.Indicator.Size = new Size(480, 60);
            this.Indicator.OnBtnPageTapped += new EventHandler(lblPage_Tapped);
            this.Indicator.IndicatorPageChangeHander = new ucPageIndicator.OnPageIndexChangedHandler(IndicatorPageIndexChanged);
            this.Indicator.Visible = true;
            // 
            // SetupForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = false;
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.Indicator);
            this.ClientSize = new Size(480, 800);
            this.Name = "SetupForm";
            this.Text = "SetupForm";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Ctor with MenuLayout only.
        /// </summary>
        /// <param name="setupMenu"></param>
        public SetupForm(FieldbusType fieldbusType, FieldbusMenu setupMenu)
        {
            // This has to come first, because the steps below set titleBar.Title and rely on
            // Indicator already existing.
            InitializeComponent();

            this.fieldbusType = fieldbusType;

            // With a null menu, the title keeps the generic "Setup" text and the list stays empty.
            if (setupMenu != null)
            {
                // Uses the translated label when there is one. An empty result falls back to a
                // string-resource lookup keyed by the raw menu name.
                titleBar.Title = FieldbusSetupItemInfo.GetTranslatedLabel(setupMenu.strName);
                if (string.IsNullOrEmpty(titleBar.Title))
                    titleBar.Title = StringsManager.GetString(setupMenu.strName);
            }

            // The list must be filled before InitialPageList runs, because that method sets the
            // item count from it and queues reads for the first page.
            InitSetupDisplayItem(setupMenu);

            InitialPageList();


            // Removing before adding means a handler is never attached twice. Removing one that is
            // not attached does nothing.
            FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= OnNotifyFieldbusDeviceOffline;
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
            FieldbusService.Entity.OnNotifyDeviceOfflineEvent += OnNotifyFieldbusDeviceOffline;
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent += OnNotifyFieldbusModuleOffline;


            // The timer is static and created only once. A due time of -1 keeps it stopped until
            // SetParamValue starts it with a 1000 ms period. Its callback only increments the
            // static timeCount, so the first instance's handler serves every later form.
            if (timer == null)
                timer = new System.Threading.Timer(new TimerCallback(TimeCallBackHandler), null, -1, 1000);
        }

        /// <summary>
        /// Raised by the service with the device type name, which fills the placeholder of the
        /// offline message. The work is marshalled onto the form's UI thread.
        /// </summary>
        private void OnNotifyFieldbusDeviceOffline(string deviceType)
        {
            // BeginInvoke
            XmasCE.OS.UIHelper.UIThread(this,
                () =>
                {
                    // Skipped while an edit is running, because clickDisabled stays true from just
                    // before the editor opens until the click handler's finally block.
                    if (!clickDisabled)
                    {
                        // device offline play error sound
                        Sound.Error();

                        // notify device offline
                        string strMsg = string.Format(StringsManager.GetString("Fieldbus_Device_Offline"), deviceType);
                        GlobalPopupManager.ShowMessagePopup(
                            strMsg,
                            FieldbusService.ShowMessagePopupTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information,
                            8000);
                    }
                },
                () =>
                {
                    // Fallback handed to UIThread. Instead of showing anything, it detaches this
                    // handler from the service event.
                    FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= OnNotifyFieldbusDeviceOffline;
                }
                );
        }

        /// <summary>
        /// Runs when the fieldbus module itself drops. The connected-device list is cleared even
        /// during an edit. The tip and the form close happen only when no edit is in progress.
        /// </summary>
        private void OnNotifyFieldbusModuleOffline(string notifyInfo)
        {
            try
            {
                // BeginInvoke
                XmasCE.OS.UIHelper.UIThread(this,
                    () =>
                    {
                        FieldbusService.Entity.ClearConnectedDevices();

                        if (!clickDisabled)
                        {
                            SearchingForm.ShowMessagePopupFieldbusOfflineTip(notifyInfo);

                            // On a form shown with ShowDialog, setting DialogResult ends the
                            // dialog, so the caller receives Abort.
                            this.DialogResult = System.Windows.Forms.DialogResult.Abort;
                        }
                    },
                    () =>
                    {
                        FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
                    }
                    );
            }
            catch (Exception)
            {
                // If marshalling throws, the handler detaches so later module-offline events no
                // longer reach this form.
                FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
                // Log
                Sound.Error();
                LogHelper.WriteDebug(typeof(SetupForm), "OnNotifyFieldbusModuleOffline Excute Faield!---");
            }


        }


        /// <summary>
        /// Detaches both events and empties the worker queue, so no queued ReadParamCallBack keeps
        /// updating items of a closing form.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= OnNotifyFieldbusDeviceOffline;
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
            FieldbusService.Entity.AsyncWorker.ClearList();

            base.OnClosing(e);
        }


        /// <summary>
        /// Adds one item per sub-menu, with no unit, no value and no param. The param is fetched
        /// lazily the first time the item's page is initialised.
        /// </summary>
        private void InitSetupDisplayItem(FieldbusMenu setupMenu)
        {
            if (setupMenu != null)
            {
                foreach (FieldbusMenu menu in setupMenu.subMenu)
                {
                    FieldbusSetupItemInfo item = null;

                    // MenuCode.NONE marks an entry as a menu. That flag later blocks rounding of
                    // dotted values and lets the click handler open it.
                    if (menu.emMenuCode == MenuCode.NONE)
                    {
                        item = new FieldbusSetupItemInfo(menu.strName, null, null, true);
                    }
                    else
                    {
                        item = new FieldbusSetupItemInfo(menu.strName, null, null, false);
                    }
                    list.Add(item);
                }
            }
        }

        // get current page item
        private FieldbusSetupItemInfo GetCurrentPageItem(string paramName)
        {
            // Finds an item by name on the current page only. For example, with 20 items and 8 per
            // page, page 2 starts at index 16 and covers 4 items. Related parameters on other
            // pages are re-read when their page is next shown.
            int curItemIndex = pageList.CurrentPageIndex * pageList.ItemsPerPage;
            // Clamps the item count to 0..ItemsPerPage, so the last page and an index past the end
            // need no special case.
            int curPageItemCount = list.Count - curItemIndex;
            if (curPageItemCount >= pageList.ItemsPerPage)
                curPageItemCount = pageList.ItemsPerPage;
            else if (curPageItemCount <= 0)
                curPageItemCount = 0;

            for (int i = 0; i < curPageItemCount; i++)
            {
                FieldbusSetupItemInfo check = list[curItemIndex + i];
                if (check != null && check.Name == paramName)
                {
                    return check;
                }
            }
            return null;
        }
        // init current page's async call params
        private void InitPageAsyncCalls(int currentPageIndex, bool allUpdateFlag)
        {
            // Uses the same page-window arithmetic as GetCurrentPageItem.
            int curItemIndex = currentPageIndex * pageList.ItemsPerPage;
            int curPageItemCount = list.Count - curItemIndex;
            if (curPageItemCount >= pageList.ItemsPerPage)
                curPageItemCount = pageList.ItemsPerPage;
            else if (curPageItemCount <= 0)
                curPageItemCount = 0;


            // True for page changes, so calls queued for the previous page are dropped. False
            // after an edit, so existing calls stay and only missing or dynamic values are added.
            if (allUpdateFlag)
                FieldbusService.Entity.AsyncWorker.ClearList();
            // Blocks the calling thread for 200 ms before any call is queued. On page changes and
            // clicks, that is the UI thread.
            System.Threading.Thread.Sleep(200);

            // std params, update 1-3req/cyc
            // dyn params, only update 1-1req/cyc

            List<XAsyncCall> certainCalls = new List<XAsyncCall>();
            certainCalls.Clear();

            // Standard one-shot calls are queued immediately. Dynamic calls are collected in
            // certainCalls and queued after the loop, so the page's one-shot reads come first.
            for (int i = 0; i < curPageItemCount; i++)
            {
                FieldbusSetupItemInfo check = list[curItemIndex + i];
                if (check != null && check.Name != null)
                {
                    // The IPC lookup runs only once per item. If it fails, param stays null and
                    // the lookup is tried again on the next page initialisation.
                    if (check.param == null)
                    {
                        check.param = FieldbusIpcApi.GetParam(FieldbusService.Entity.CurrentConnectDeviceAddr, check.Name);
                    }

                    if (check.param != null)
                    {
                        // Writable parameters and structs are marked editable. A read-only struct
                        // still gets the arrow and opens StructParmForm.
                        if (check.param.emAccess != FFAccessCode.ACCESS_READ_ONLY || check.param.emParmCode == FFParmCode.STRUCT)
                        {
                            check.IsCanEdit = true;
                        }


                        // An item that has never been read has a null Tag, which counts as empty
                        // here. So it is queued even when allUpdateFlag is false. A failed read
                        // leaves "----", which is not re-queued in that mode.
                        if (allUpdateFlag || string.IsNullOrEmpty((string)check.Tag))
                        {
                            // std param : update 1-3req/cyc
                            XAsyncCall call = new XAsyncCall(check, ReadParamCallBack, 1, 3, check);
                            // add call to loader
                            if (FieldbusService.Entity.DeviceIsConnected())
                                FieldbusService.Entity.AsyncWorker.Add(call);
                        }

                        // Dynamic parameters get an extra call with -1 as the third constructor
                        // argument, besides the one-shot read above. The IsDynamic flag set here
                        // also changes how ReadParamCallBack requests the value.
                        if (check.param.emStoreType == FFStoreCode.DYNAMIC)
                        {
                            // set dynamic flag
                            check.IsDynamic = true;

                            XAsyncCall call = new XAsyncCall(check, ReadParamCallBack, -1, 1, check);
                            certainCalls.Add(call);
                        }
                    }
                    else
                        LogHelper.WriteDebug(typeof(SetupForm), "IPC Get Param Failed!");
                }
            }

            // dyn param : update all params 1-1req/cyc
            if (certainCalls.Count > 0)
            {
                foreach (XAsyncCall call in certainCalls)
                {
                    // add call to loader
                    if (FieldbusService.Entity.DeviceIsConnected())
                        FieldbusService.Entity.AsyncWorker.Add(call);
                }
            }

            // A fresh page starts with a clean failure count, so earlier failures cannot trigger a
            // queue clear.
            readParamFailedCnt = 0;
        }


        /// <summary>
        /// Worker-thread callback for each queued read. call.Param is the FieldbusSetupItemInfo.
        /// callResult defaults to Failed and becomes Successed only on the paths that set it.
        /// </summary>
        public void ReadParamCallBack(XAsyncCall call, out XAsyncCallResult callResult)
        {
            // A lost device connection empties the whole queue, so the remaining calls for this
            // page are not run one by one.
            if (FieldbusService.Entity.DeviceIsConnected() == false)
            {
                FieldbusService.Entity.AsyncWorker.ClearList();
                callResult = XAsyncCallResult.Failed;
                return;
            }
            callResult = XAsyncCallResult.Failed;
            try
            {
                FieldbusSetupItemInfo item = call.Param as FieldbusSetupItemInfo;
                if (item != null && item.Name != null)
                {
                    // write only
                    if (item.param != null && item.param.emAccess == FFAccessCode.ACCESS_WRITE_ONLY)
                    {
                        // A write-only parameter has nothing to read back, so the call counts as
                        // successful and the grid shows "0".
                        callResult = XAsyncCallResult.Successed;
                        item.Tag = "0";
                        // This callback runs off the UI thread, so the redraw is posted to the
                        // form with BeginInvoke.
                        this.BeginInvoke(new UIThreadDelegate(delegate()
                        {
                            pageList.UpdateCurrentPage();
                        })
                        , null);

                        return;
                    }


                    string paramValue = string.Empty;
                    // The second argument is true for non-dynamic items. A return of 0 means the
                    // value was read. Any other value is an error code resolved further down.
                    short result = MainMenuForm.GetParamValue(item.Name, !item.IsDynamic, ref paramValue);
                    if (item.param.emParmCode == FFParmCode.VISIBLE_STRING)
                    {
                        // Visible strings come back padded, and StringTrimNul removes the NUL
                        // padding before display.
                        paramValue = FieldbusService.StringTrimNul(paramValue);
                    }
                    if (0 == result)
                    {
                        if (item.param == null)
                        {
                            // timeout? tag-empty
                            LogHelper.WriteDebug(typeof(SetupForm), string.Format("{0} param is null---------------", item.Name));

                            callResult = XAsyncCallResult.Successed;

                            item.Tag = paramValue;
                            return;
                        }

                        byte decimals = FieldbusService.Entity.Decimals;
                        // A five-byte value arrives as "status,value", on FF as "value,status" (as
                        // the process menu reads it). The status goes to Status and the value is
                        // rounded to the decimals set for that process variable, if one is listed.
                        // An empty reply shows "----".
                        if (item.param.size == 5)
                        {
                            if (!string.IsNullOrEmpty(paramValue))
                            {
                                // Worked example on FOUNDATION_H1: the reply "12.3456,128" is
                                // split and reversed to ["128","12.3456"]. Status becomes "128"
                                // and Tag becomes "12.3456" rounded to the chosen decimals. On
                                // HART the order is already status first.
                                List<string> listvalue = new List<string>(paramValue.Split(new char[] { ',' }));
                                if (fieldbusType == FieldbusType.FOUNDATION_H1) listvalue.Reverse();
                                item.Status = listvalue[0];

                                // A reply with no comma updates only Status. Tag keeps whatever it
                                // held before.
                                if (listvalue.Count > 1)
                                {
                                    if (FieldbusService.Entity.dictProcessVariableResolution.ContainsKey(item.Name))
                                    {
                                        decimals = FieldbusService.Entity.dictProcessVariableResolution[item.Name];
                                    }

                                    item.Tag = FieldbusService.ParamRound(listvalue[1], decimals, false);
                                }
                            }
                            else
                            {
                                item.Tag = "----";
                                item.Status = null;
                            }
                        }
                        else if (item.param.size == 11)
                        {
                            // Each comma-separated piece holding a decimal point after its first
                            // character is rounded and put back into the string. The pieces are
                            // then joined again with commas.
                            if (!string.IsNullOrEmpty(paramValue) && paramValue.IndexOf(',') > 0)
                            {
                                List<string> listvalue = new List<string>(paramValue.Split(new char[] { ',' }));
                                // For example, "1.23456,7,8.9" rounds the first and third pieces
                                // and leaves "7" untouched. A piece that begins with '.' has its
                                // dot at index 0 and is also left as is.
                                for (int i = 0; i < listvalue.Count; i++)
                                {
                                    // 舍掉第二位开始以后小数位数
                                    if (listvalue[i].IndexOf('.') > 0)
                                    {
                                        listvalue[i] = FieldbusService.ParamRound(listvalue[i], decimals, true);
                                    }
                                }
                                item.Tag = string.Join(",", listvalue.ToArray());
                            }
                            else
                                item.Tag = paramValue;
                        }
                        else if ("RB_MANUFAC_ID" == item.Name || "RB_DEV_TYPE" == item.Name)
                        {
                            if (!string.IsNullOrEmpty(paramValue))
                            {
                                if ("RB_MANUFAC_ID" == item.Name)
                                {
                                    // The reply is a decimal number shown as six hex digits. For
                                    // example, "38" becomes "(000026)" followed by the
                                    // manufacturer name. Non-numeric text throws, and the outer
                                    // catch turns that into a failed call.
                                    manufacID = uint.Parse(paramValue);

                                    paramValue = "(" + String.Format("{0:X6}", manufacID) + ")" + Manufacturer.GetManufacturerName(manufacID);
                                }
                                else if ("RB_DEV_TYPE" == item.Name)
                                {
                                    // The type code is shown as four hex digits followed by the
                                    // type name, but only when the (manufacturer, type) pair is
                                    // known. Otherwise the raw decimal text is kept.
                                    DeviceType deviceType = DeviceType.GetHDeviceTypeById(manufacID, ushort.Parse(paramValue));
                                    if (deviceType != null)
                                        paramValue = "(" + String.Format("{0:X4}", ushort.Parse(paramValue)) + ")" + deviceType.DeviceTypeName;
                                }
                            }
                            item.Tag = paramValue;
                        }
                        else if (!string.IsNullOrEmpty(paramValue) && item.param.size >= 4)
                        {
                            // Values of four or more bytes are trimmed before the rounding test.
                            // This and the following checks also apply in ParamValueDisplayTrim.
                            paramValue = paramValue.Trim();

                            // A value is rounded if it has no "#INF" after its first character and
                            // it is either FLOAT, or has a dot after the first character, no
                            // comma, is not a menu and is not a visible string. "1.#INF00" has
                            // "#INF" at index 2, so it is stored unrounded.
                            if (paramValue.IndexOf("#INF") <= 0 && ((item.param != null && item.param.emParmCode == FFParmCode.FLOAT) || (paramValue.IndexOf(".") > 0 && paramValue.IndexOf(",") <= 0 && !item.IsMenu && item.param.emParmCode != FFParmCode.VISIBLE_STRING)))
                            {
                                item.Tag = FieldbusService.ParamRound(paramValue, decimals, false);
                            }
                            else
                                item.Tag = paramValue;
                        }
                        else
                        {
                            // A short ENUM whose name contains "UNIT" after its first character is
                            // turned into a unit name. Other short values are stored unchanged.
                            if (item.param.emParmCode == FFParmCode.ENUM && item.param.strName.IndexOf("UNIT") > 0)
                            {
                                paramValue = FieldbusService.GetUnitName(paramValue);
                            }
                            item.Tag = paramValue;
                        }

                        readParamFailedCnt = 0;
                        callResult = XAsyncCallResult.Successed;
                    }
                    else
                    {
                        // Any failed read shows "----". The click handler treats that value as
                        // unreadable and does not open an editor for it.
                        item.Tag = "----";
                        string readErr = null;
                        // The failure counter moves, and the queue may be cleared, only when the
                        // error code can be turned into text. Otherwise the call simply stays
                        // Failed.
                        if (FieldbusService.Entity.GetParamReadWriteErrorInfo(result, ref readErr) == 0)
                        {
                            readParamFailedCnt++;
                            if (readParamFailedCnt > 0 || item.param.emStoreType == FFStoreCode.COUNTER)
                                LogHelper.WriteDebug(typeof(SetupForm), "ReadParamCallBack() " + item.Name + " read err: " + readErr);
                            callResult = XAsyncCallResult.Failed;

                            // device maybe offline, so clear the thread
                            if (readParamFailedCnt > FieldbusService.ReadParamMaxRetryTimes)
                                FieldbusService.Entity.AsyncWorker.ClearList();
                        }
                    }

                    // The redraw is posted after both success and failure, so "----" appears as
                    // soon as a read fails.
                    this.BeginInvoke(new UIThreadDelegate(delegate()
                    {
                        pageList.UpdateCurrentPage();
                    })
                    , null);
                }
            }
            catch (Exception ex)
            {
                // Parse errors and other exceptions from the formatting above end here and count
                // as a failed call.
                callResult = XAsyncCallResult.Failed;
                LogHelper.WriteError(typeof(SetupForm), "setupMenu ReadParamCallBack execute Failed:" + ex.Message + ex.StackTrace);
            }
        }


        // init pageList / add item to list
        private void InitialPageList()
        {
            // The grid fills the band between title bar and indicator: y 120, height 600, one
            // column of eight rows, no margins or gaps.
            pageList.Visible = true;

            pageList.ItemBorder = true;
            pageList.IsRoundItem = false;
            pageList.TopMargin = 0;
            pageList.BottomMargin = 0;
            pageList.Location = new Point(0, 120);
            pageList.Size = new Size(480, 600);
            pageList.VerticalGap = 0;
            pageList.LeftMargin = 0;
            pageList.RightMargin = 0;
            pageList.ColumnCount = 1;
            pageList.RowCount = 8;
            // TotalItemCount must be set before TotalPageCount is read for the indicator.
            pageList.TotalItemCount = list.Count;
            pageList.ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
            pageList.ItemActiveBackgroundColor = ThemesManager.Theme.ButtonActivedBackClr;
            pageList.BackColor = ThemesManager.Theme.ListBackClr;

            // Wires the grid's callbacks: clicks go to the edit flow, page data comes from the
            // list, items are drawn by PageList_OnDrawItem, and page changes re-queue reads.
            pageList.OnItemClicked = new ucGenericPageGrid<FieldbusSetupItemInfo, FieldbusSetupItemInfo>.OnItemClickedHandler(PageList_OnItemClicked);
            pageList.GetPageData = new ucGenericPageGrid<FieldbusSetupItemInfo, FieldbusSetupItemInfo>.GetPageDataHandler(PageList_GetPageData);
            pageList.OnDrawItem = new ucGenericPageGrid<FieldbusSetupItemInfo, FieldbusSetupItemInfo>.OnDrawItemHandler(PageList_OnDrawItem);
            pageList.OnPageIndexChanged = new ucGenericPageGrid<FieldbusSetupItemInfo, FieldbusSetupItemInfo>.OnPageIndexChangedHandler(PageList_OnPageIndexChanged);

            // Setting Parent places the grid on this form's controls.
            pageList.Parent = this;

            Indicator.TotalPageNo = pageList.TotalPageCount;
            // Calling the page-change handler directly syncs the indicator and queues the first
            // page's reads with a full queue reset.
            PageList_OnPageIndexChanged(pageList.CurrentPageIndex, pageList.TotalPageCount);
        }

        /// <summary>
        /// Appends an item, then on the UI thread recomputes the item and page counts and redraws
        /// the current page. The second delegate is an empty fallback.
        /// </summary>
        private void AddItem(string name, string unit, string value, bool isMenu)
        {
            FieldbusSetupItemInfo item = new FieldbusSetupItemInfo(name, unit, value, isMenu);
            list.Add(item);

            this.UIThread(
                delegate
                {
                    pageList.TotalItemCount = list.Count;
                    Indicator.TotalPageNo = pageList.TotalPageCount;
                    pageList.UpdateCurrentPage();
                },
                delegate
                {
                }
                );
        }


        /// <summary>
        /// Runs after an enum write has set ExitFormFlag. It empties the read queue, re-enables
        /// clicks and shows the reconnection notice. The caller then closes the form with OK.
        /// </summary>
        private void ExitFormProc()
        {
            // stop thread 
            FieldbusService.Entity.AsyncWorker.ClearList();


            pageList.Enabled = true;
            clickDisabled = false;

            GlobalPopupManager.ShowMessagePopup(
                StringsManager.GetString("Fieldbus_Device_Restarted_Need_Reconnection"),
                FieldbusService.ShowMessagePopupTitle,
                MessageBoxButtons.OK,
                MessageBoxIcon.Information,
                5000);
        }

        /// <summary>
        /// Maps a written mode parameter to a '|'-separated list of related names and hands that
        /// list to the IPC layer. For example, writing PTB_MODE_BLK passes
        /// "PTB_BLOCK_ERR|AI_MODE_BLK|AI_BLOCK_ERR". Any other name sends nothing.
        /// </summary>
        public static void RefreshRelationsParamValue(Param curParam)
        {
            string relations = null;
            if (curParam.strName == "RB_MODE_BLK")
            {
                relations = "RB_BLOCK_ERR|STB_MODE_BLK|STB_BLOCK_ERR|PTB_MODE_BLK|PTB_BLOCK_ERR|AI_MODE_BLK|AI_BLOCK_ERR";
            }
            else if (curParam.strName == "PTB_MODE_BLK")
            {
                relations = "PTB_BLOCK_ERR|AI_MODE_BLK|AI_BLOCK_ERR";
            }
            else if (curParam.strName == "STB_MODE_BLK")
            {
                relations = "STB_BLOCK_ERR|AI_MODE_BLK|AI_BLOCK_ERR";
            }
            else if (curParam.strName == "AI_MODE_BLK")
            {
                relations = "AI_BLOCK_ERR";
            }

            if (!string.IsNullOrEmpty(relations))
                FieldbusIpcApi.SetParamStatusForRelations(FieldbusService.Entity.CurrentConnectDeviceAddr, relations);
        }

        /// <summary>
        /// True from just before an editor opens until the click handler's finally block. It blocks
        /// new clicks and offline popups, and stops the module-offline handler from closing the
        /// form mid-edit.
        /// </summary>
        private bool clickDisabled = false;
        // Item Click Action
        private void PageList_OnItemClicked(FieldbusSetupItemInfo obj)
        {
            // The checks below are exclusive, and the first one that matches decides what a click
            // does.
            if (this.clickDisabled) return;

            // With the module offline, a click only plays the error sound.
            if (FieldbusService.Entity.FieldbusModuleIsOnline == false)
            {
                // device offline play error sound
                Sound.Error();
            }
            else if (MainMenuForm.NotifyFieldbusDeviceOfflineTip() == true)
            {
                // device offline play error sound
                Sound.Error();
                // notify device offline
                string strDeviceTypeName = (string.IsNullOrEmpty(FieldbusService.Entity.CurrentConnectDeviceTypeName) ? string.Empty : FieldbusService.Entity.CurrentConnectDeviceTypeName);
                string strMsg = string.Format(StringsManager.GetString("Fieldbus_Device_Offline"), strDeviceTypeName);
                // Here the module is online but the connected device is reported offline, so the
                // device type name fills the message.
                GlobalPopupManager.ShowMessagePopup(
                    strMsg,
                    FieldbusService.ShowMessagePopupTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error,
                    5000);
            }
            else if (obj.param != null && obj.param.emAccess == FFAccessCode.ACCESS_READ_ONLY && obj.param.emParmCode != FFParmCode.ENUM && obj.param.emParmCode != FFParmCode.DATE && obj.param.emParmCode != FFParmCode.STRUCT)
            {
                // Read-only scalar values cannot be edited. A value longer than 21 characters is
                // repeated above the notice so it can be read in full.
                if (obj.Tag != null && !string.IsNullOrEmpty(obj.Tag.ToString()) && obj.Tag.ToString().Length > 21)
                {
                    GlobalPopupManager.ShowMessagePopup(obj.Tag + "\n\n" + StringsManager.GetString("E_Data_Never_Writeable"), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("E_Data_Never_Writeable"), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (obj.Tag == null || obj.Tag.ToString().Equals("----") || string.IsNullOrEmpty(obj.Tag.ToString()) && obj.param != null && obj.param.emParmCode != FFParmCode.VISIBLE_STRING && obj.param.emParmCode != FFParmCode.DATE)
            {
                // By operator precedence, this branch is taken for a null Tag or "----", and for
                // an empty Tag only when param is known and is neither VISIBLE_STRING nor DATE.
                LogHelper.WriteDebug(typeof(SetupForm), obj.Name + " value err:" + obj.Tag);
            }
            else if (obj.IsMenu || obj.IsCanEdit || obj.param != null && (obj.param.emParmCode == FFParmCode.STRUCT || obj.param.emParmCode == FFParmCode.ENUM || obj.param.emParmCode == FFParmCode.DATE))
            {
                //暂停读参数线程
                FieldbusService.Entity.AsyncWorker.PauseThread();
                // The read worker is paused during the edit and restarted in finally for every
                // type except STRUCT.
                try
                {
                    // The grid is disabled while the parameter definition is fetched. Each early
                    // return re-enables it first.
                    pageList.Enabled = false;

                    if (obj.param == null)
                    {
                        obj.param = FieldbusIpcApi.GetParam(FieldbusService.Entity.CurrentConnectDeviceAddr, obj.Name);
                    }

                    if (obj.param != null)
                    {
                        // An ENUM or STRUCT with no current value cannot be shown in its editor,
                        // so the click is dropped.
                        if (string.IsNullOrEmpty((string)obj.Tag) && (obj.param.emParmCode == FFParmCode.ENUM || obj.param.emParmCode == FFParmCode.STRUCT))
                        {
                            LogHelper.WriteDebug(typeof(SetupForm), obj.Name + ":value is null !");
                            pageList.Enabled = true;

                            return;
                        }

                        // Sub-parameters, or enum entries, are fetched only when the definition
                        // has none yet. A struct needs subParam, while enums and dates need
                        // enumItem.
                        if (obj.param.emParmCode == FFParmCode.STRUCT && obj.param.subParam.Count == 0
                            || (obj.param.emParmCode == FFParmCode.ENUM || obj.param.emParmCode == FFParmCode.DATE) && obj.param.enumItem.Count == 0)
                        {
                            obj.param = FieldbusIpcApi.GetSubParam(FieldbusService.Entity.CurrentConnectDeviceAddr, obj.param);
                        }
                        currentSelectParam = obj.param;
                    }
                    else
                    {
                        LogHelper.WriteDebug(typeof(SetupForm), obj.Name + ":param is null !");
                        pageList.Enabled = true;

                        return;
                    }

                    pageList.Enabled = true;

                    // From this point clicks and offline popups are suppressed until finally, and
                    // any earlier exit request is cleared.
                    ExitFormFlag = false;
                    bool exeWriteSuccess = false;
                    clickDisabled = true;

                    switch (obj.param.emParmCode)
                    {
                        case FFParmCode.STRUCT:
                            // A five-byte struct with two members is a value/status pair, so the
                            // current Status is passed to the editor. Other structs are opened
                            // without status.
                            if (obj.param.size == 5 && obj.param.subParam.Count == 2)
                            {
                                using (StructParmForm frm = new StructParmForm(fieldbusType, obj.param, (string)obj.Tag, obj.Status))
                                {
                                    if (frm.ShowDialog() == DialogResult.OK)
                                    {
                                        // For structs, OK from the dialog counts as a successful
                                        // write. This branch makes no SetParamValue call.
                                        exeWriteSuccess = true;
                                    }
                                }
                            }
                            else
                            {
                                using (StructParmForm frm = new StructParmForm(fieldbusType, obj.param, (string)obj.Tag, null))
                                {
                                    if (frm.ShowDialog() == DialogResult.OK)
                                    {
                                        exeWriteSuccess = true;
                                    }
                                }
                            }
                            break;
                        case FFParmCode.DATE:
                        // DATE and ENUM share the enum editor. The empty-value guard applies only
                        // to ENUM, so a DATE with an empty value still opens.
                        case FFParmCode.ENUM:
                            // param value is null return
                            if (string.IsNullOrEmpty((string)obj.Tag) && obj.param.emParmCode == FFParmCode.ENUM)
                            {
                                LogHelper.WriteDebug(typeof(SetupForm), obj.Name + ":value is null !");
                                break;
                            }
                            using (EditEnumDataForm frm = new EditEnumDataForm(fieldbusType, obj.param, (string)obj.Tag))
                            {
                                if (frm.ShowDialog() == DialogResult.OK)
                                {
                                    // The dialog's chosen value is written as text. On success,
                                    // the related mode and error parameters are marked for
                                    // refresh.
                                    if (SetParamValue(obj.param, frm.WriteParamValue.ToString()))
                                    {
                                        // update relations params value
                                        RefreshRelationsParamValue(obj.param);

                                        exeWriteSuccess = true;
                                    }
                                }
                                // Exit The Form
                                if (ExitFormFlag == true)
                                {
                                    // ExitFormFlag was set by PrintReconnectInfo during the write.
                                    // The form closes with OK and the refresh steps below are
                                    // skipped, but finally still runs.
                                    ExitFormProc();
                                    this.DialogResult = DialogResult.OK;
                                    return;
                                }
                            }

                            break;
                        case FFParmCode.VISIBLE_STRING:
                            exeWriteSuccess = EditStringParam(obj.param, (string)obj.Tag);
                            break;
                        case FFParmCode.FLOAT:
                            // Device infinity text such as "1.#INF00" becomes "Infinity" or
                            // "-Infinity" so that float.Parse can read it.
                            string value = FloatIsInfinity((string)obj.Tag);
                            exeWriteSuccess = EditNumericParam(obj.param, TextStyle.Decimal, float.Parse(value), float.MinValue, float.MaxValue);
                            break;
                        case FFParmCode.INT8:
                            // Integer codes use the same numeric editor with the range of their
                            // type, for example -128..127 for INT8. A Tag that is not numeric
                            // throws and ends in the catch below.
                            exeWriteSuccess = EditNumericParam(obj.param, TextStyle.Integer, float.Parse((string)obj.Tag), -128, 127);
                            break;
                        case FFParmCode.UINT8:
                            exeWriteSuccess = EditNumericParam(obj.param, TextStyle.Integer, float.Parse((string)obj.Tag), 0, 255);
                            break;
                        case FFParmCode.UINT16:
                            exeWriteSuccess = EditNumericParam(obj.param, TextStyle.Integer, float.Parse((string)obj.Tag), 0, 65535);
                            break;
                        case FFParmCode.UINT32:
                            exeWriteSuccess = EditNumericParam(obj.param, TextStyle.Integer, float.Parse((string)obj.Tag), 0, uint.MaxValue);
                            break;
                        // These codes have no editor. exeWriteSuccess stays false, and only the
                        // page reads are re-queued.
                        case FFParmCode.OCTET_STRING:
                            break;
                        case FFParmCode.UNSIGNED:
                            break;
                        case FFParmCode.UNICODE_STRING:
                            break;
                        case FFParmCode.TIME_DIFF:
                            break;
                    }
                    if (exeWriteSuccess)
                    {
                        // set param value ok, make it read status
                        FieldbusIpcApi.SetParamStatus(FieldbusService.Entity.CurrentConnectDeviceAddr, obj.Name, ParamStatus.READING);


                        // update param value on writing screen
                        string paramValue = null;
                        // After a write, the value is read back at once and formatted in place. If
                        // that read fails, a normal queued read is added instead.
                        if (FieldbusIpcApi.GetParamValue(FieldbusService.fieldbusType, FieldbusService.Entity.CurrentConnectDeviceAddr, obj.Name, ref paramValue) == 0 && paramValue != null)
                        {
                            // trim the param value
                            ParamValueDisplayTrim(obj, paramValue);
                        }
                        else
                        {
                            // if get fail, add read tasks
                            XAsyncCall call = new XAsyncCall(obj, ReadParamCallBack, 1, 3, obj);
                            if (FieldbusService.Entity.DeviceIsConnected())
                                FieldbusService.Entity.AsyncWorker.Add(call);
                        }

                        // update relations params value
                        obj.param.Relations.Clear();
                        // Relations is cleared first so the IPC call fills it with the current
                        // related names only.
                        FieldbusIpcApi.GetParamRelations(FieldbusService.Entity.CurrentConnectDeviceAddr, obj.param, null);
                        if (obj.param.Relations.Count > 0)
                        {
                            foreach (string param in obj.param.Relations)
                            {
                                if (string.IsNullOrEmpty(param))
                                    continue;
                                // device param_index relation is none
                                if (param.ToUpper() == "ALL" && obj.param.Relations.Count == 1)
                                {
                                    // A lone "ALL" entry means there are no specific related
                                    // parameters, so the loop stops. "ALL" mixed with other names
                                    // is handled like a name.
                                    break;
                                }
                                // add the others relations param to async thread
                                if (param != null)
                                {
                                    // Each related parameter is marked as reading. It is queued
                                    // for a read only if it is shown on the current page and the
                                    // device is connected.
                                    FieldbusIpcApi.SetParamStatus(FieldbusService.Entity.CurrentConnectDeviceAddr, param, ParamStatus.READING);
                                    FieldbusSetupItemInfo item = GetCurrentPageItem(param);
                                    if (item != null && FieldbusService.Entity.DeviceIsConnected())
                                    {
                                        XAsyncCall call = new XAsyncCall(item, ReadParamCallBack, 1, 3, item);
                                        FieldbusService.Entity.AsyncWorker.Add(call);
                                    }
                                }
                            }
                            // update UNIT --> update process variable tag
                            if (obj.Name.ToUpper().IndexOf("UNIT") > 0 && FieldbusService.Entity.GetProcessVariable().Name != null)
                            {
                                // Runs only when the written name contains "UNIT" after its first
                                // character, the parameter has relations, and a process variable
                                // is set. It refreshes the process variable's unit.
                                FieldbusService.Entity.UpdateProcessVariableUnit();
                                LogHelper.WriteDebug(typeof(SetupForm), string.Format("Fieldbus UpdateProcessVariableUnit:{0}", obj.Name));
                            }
                        }
                        pageList.UpdateCurrentPage();
                    }
                    // Passing false keeps the calls already queued and adds reads for items with
                    // no value plus the dynamic ones.
                    InitPageAsyncCalls(pageList.CurrentPageIndex, false);
                }
                catch (Exception ex)
                {
                    // Exceptions from parsing the current value or from the editors are only
                    // logged, and the finally block still restores the form.
                    LogHelper.WriteDebug(typeof(SetupForm), ex.Message + ex.StackTrace);
                }
                finally
                {
                    pageList.Enabled = true;
                    clickDisabled = false;
                    // If the module went offline during the edit, the form closes with Ignore.
                    if (FieldbusService.Entity.FieldbusModuleIsOnline == false)
                    {
                        this.DialogResult = System.Windows.Forms.DialogResult.Ignore;
                    }

                    // After a STRUCT edit the worker is not restarted here.
                    if (obj.param.emParmCode != FFParmCode.STRUCT)
                        FieldbusService.Entity.AsyncWorker.RestartThread();
                }
            }
            else
            {
                // Reached for read-only entries with a known value that are neither menus,
                // editable, nor enum, date or struct parameters.
                LogHelper.WriteDebug(typeof(SetupForm), obj.Name + " can't edit :" + obj.Tag.ToString());

            }
        }

        private List<FieldbusSetupItemInfo> PageList_GetPageData(int pageIndex)
        {
            // Returns the page's slice of the list. For example, with 20 items and 8 per page,
            // page 2 gives GetRange(16, 4).
            int curItemIndex = pageIndex * pageList.ItemsPerPage;
            int curPageItemCount = list.Count - curItemIndex;
            return list.GetRange(pageIndex * pageList.ItemsPerPage, curPageItemCount > pageList.ItemsPerPage ? pageList.ItemsPerPage : curPageItemCount < 0 ? 0 : curPageItemCount);
        }

        private void PageList_OnDrawItem(
            Graphics g,
            FieldbusSetupItemInfo obj,
            Rectangle itemRect,
            Font textFont,
            Brush textBrush)
        {
            // On HART, struct values are drawn with ';' instead of ',', so "1.2,3" is drawn as
            // "1.2;3". The stored Tag is not changed.
            string tag = (string)obj.Tag;
            if (fieldbusType == FieldbusType.HART && obj.param != null)
            {
                if (obj.param.emParmCode == FFParmCode.STRUCT && !string.IsNullOrEmpty(tag) && tag.IndexOf(',') > 0)
                {
                    tag = tag.Replace(',', ';');
                }
            }
            string label = null;
            // The translated label is preferred. The raw label is passed as the second text only
            // when it differs from the one shown.
            if (!string.IsNullOrEmpty(obj.TranslatedLabel))
            {
                label = obj.TranslatedLabel;
            }
            else
                label = obj.Label;


            // The last argument is true when another full row fits below this item inside the
            // grid.
            FieldbusUIHelper.DrawNormalItem(
                    g,
                    itemRect,
                    label,
                    (label == obj.Label ? null : obj.Label),
                    obj.Unit,
                    tag,
                    obj.IsCanEdit,
                    obj.IsDynamic,
                    (itemRect.Bottom <= pageList.Height - itemRect.Height));

            // Editable items and all structs get an 18x36 arrow, right-aligned and vertically
            // centred. With a 75-pixel item that places it 19 pixels below the item top.
            if (obj.IsCanEdit || (obj.param != null && obj.param.emParmCode == FFParmCode.STRUCT))
            {
                // 内容太长，显示缩略图表示可以编辑
                Rectangle checkBitmapRect = new Rectangle(itemRect.Right - 18, itemRect.Top + (itemRect.Height - 36) / 2, 18, 36);
                GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.General.DetailArrow, checkBitmapRect, Alignment.MiddleRight);
            }
        }


        /// <summary>
        /// Active the current clicked item
        /// </summary>
        /// <param name="rowIndex">the current Row index</param>
        /// <param name="bindObj">the current object</param>
        /// <param name="active">active the current item</param>
        /// <returns></returns>
        private bool PageList_OnDrawActiveItem(int rowIndex, FieldbusSetupItemInfo bindObj, bool active)
        {
            // An item may be highlighted only when no edit is running and the item is editable.
            return !this.clickDisabled && bindObj.IsCanEdit;
        }

        private void PageList_OnPageIndexChanged(int currentPageIndex, int count)
        {
            // The grid changed pages itself, so the indicator follows and the reads are rebuilt
            // with a full queue reset.
            Indicator.SelectedPageIndex = currentPageIndex;
            InitPageAsyncCalls(currentPageIndex, true);
        }

        private void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            // The indicator changed pages, so the grid is moved and the new page's reads are
            // queued with a full reset.
            this.pageList.SetCurrentPage(pageIndex);

            InitPageAsyncCalls(pageIndex, true);
        }

        // page tapped event handler
        private void lblPage_Tapped(object sender, EventArgs e)
        {
            // The page box takes 1-based numbers from 1 to TotalPageCount. Entering 3 selects
            // index 2 on both the indicator and the grid.
            using (NewNumericBox form = new NewNumericBox(1, pageList.TotalPageCount, 0))
            {
                form.Title = StringsManager.GetString("PageNumber");
                form.Style = TextStyle.Integer;
                form.Value = pageList.CurrentPageIndex + 1;
                if (form.ShowDialog() == DialogResult.OK)
                {
                    int value = (int)form.Value;
                    Indicator.SelectedPageIndex = value - 1;
                    pageList.SetCurrentPage(value - 1);
                }
            }
        }


        /// <summary>
        /// Set by the write thread when its IPC call returns. The waiting loop in SetParamValue
        /// polls it.
        /// </summary>
        private static volatile bool SetParamValueOkFlag = false;
        /// <summary>
        /// Result code of the latest write. It is static, so it is shared by every instance and by
        /// the write thread.
        /// </summary>
        private static short result = -1;
        private static System.Threading.Timer timer = null;
        /// <summary>
        /// Ticks counted by the timer since SetParamValue last reset it. It is compared with 30 to
        /// detect a write timeout.
        /// </summary>
        private static volatile byte timeCount = 0;

        /// <summary>
        /// Timer callback. Each tick adds one to the shared counter.
        /// </summary>
        private void TimeCallBackHandler(object sth)
        {
            timeCount++;
        }


        /// <summary>
        /// After a write, this compares the written value with fixed numbers for two reset
        /// parameters: 4 for RB_RESTART on HART and 2506 for PHYS_FACTORY_RESET on FOUNDATION_H1. A
        /// match sets ExitFormFlag.
        /// </summary>
        private static void PrintReconnectInfo(string paramName, string data)
        {
            if (FieldbusService.fieldbusType == FieldbusType.HART && paramName == "RB_RESTART")
            {
                LogHelper.WriteDebug(typeof(SetupForm), "RB_RESTART Set Value Ok:" + data);
                if (ushort.Parse(data) == 4)
                {
                    ExitFormFlag = true;
                }
            }
            else if (FieldbusService.fieldbusType == FieldbusType.FOUNDATION_H1 && paramName == "PHYS_FACTORY_RESET")
            {
                LogHelper.WriteDebug(typeof(SetupForm), "PHYS_FACTORY_RESET Set Value Ok:" + data);
                if (ushort.Parse(data) == 2506)
                {
                    ExitFormFlag = true;
                }
            }
        }

        #region Param Edit Methods

        /// <summary>
        /// Writes one value and returns true only when the IPC result is 0. With the module or
        /// device offline it returns false before anything is shown.
        /// </summary>
        public static bool SetParamValue(Param param, string data)
        {
            if (FieldbusService.Entity.FieldbusModuleIsOnline == false)
                return false;

            if (MainMenuForm.NotifyFieldbusDeviceOfflineTip() == true)
            {
                return false;
            }

            Exception ex;
            result = -1;

            //show a message asking for save data...
            try
            {
                // The splash popup uses the fixed _WritingPopupID so that both closing paths below
                // close the same popup.
                GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, StringsManager.GetString("HART_Apply_Setting"), FieldbusService.ShowMessagePopupTitle);
                System.Threading.Thread.Sleep(200);
            }
            catch (Exception ex1)
            {
                ex = ex1;
            }

            try
            {
                // Resets the tick counter and starts the timer. The first tick comes after 50 ms
                // and then one every 1000 ms.
                if (timer != null)
                {
                    timeCount = 0;
                    timer.Change(50, 1000);
                }

                SetParamValueOkFlag = false;

                ThreadStart threadStart = delegate
                {
                    // A plain write by name is used unless a struct editor has a current struct
                    // and the bus is not FOUNDATION_H1. In that case the value is written by
                    // struct index and member index.
                    if (StructParmForm.currentStructParam == null || FieldbusService.fieldbusType == FieldbusType.FOUNDATION_H1)
                    {
                        result = FieldbusIpcApi.SetParamValue(FieldbusService.fieldbusType, FieldbusService.Entity.CurrentConnectDeviceAddr, param.strName, data);

                        // update fieldbus device tag & fieldbus home tag
                        if (result == 0 && param.strName.Equals("PHYS_TAG_DESC"))
                        {
                            string value = null;
                            if (FieldbusIpcApi.GetParamValue(FieldbusService.fieldbusType, FieldbusService.Entity.CurrentConnectDeviceAddr, param.strName, ref value) == 0 && value != null)
                            {
                                FieldbusService.Entity.GetProcessVariable().SetDeviceType(value);
                                // trigger fieldbus top display event
                                FieldbusService.Entity.TriggerFieldbusProcessItemChangedEvent(FieldbusService.Entity.GetProcessVariable());
                            }
                        }
                    }
                    else
                    {
                        result = FieldbusIpcApi.SetParamValue(FieldbusService.Entity.CurrentConnectDeviceAddr, StructParmForm.currentStructParam.index, (byte)param.index, data);
                    }

                    SetParamValueOkFlag = true;
                };
                Thread thread = new Thread(threadStart);
                thread.Start();

                // Waits until the write thread finishes or more than 30 ticks have passed. The
                // 31st tick arrives about 30.05 s after the timer starts.
                do
                {
                } while (timeCount <= 30 && SetParamValueOkFlag == false);
                // A due time of -1 stops the timer until the next write.
                if (timer != null)
                    timer.Change(-1, 1000);

                GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);

                // On timeout the write thread is aborted and a timeout popup is shown. result then
                // keeps whatever value it held, normally -1.
                if (timeCount > 30)
                {
                    try
                    {
                        thread.Abort();
                    }
                    catch (Exception ex2)
                    {
                        ex = ex2;
                        LogHelper.WriteDebug(typeof(SetupForm), "Thread.Abort() err:" + ex.Message);
                    }
                    LogHelper.WriteDebug(typeof(SetupForm), "SetParamValue() Timeout :" + param.strName);
                    timeCount = 0;
                    GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_Set_Param_Value_Timeout"), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Error, 5000);
                    // timeout
                }
            }
            catch (Exception ex3)
            {
                ex = ex3;
                if (timer != null)
                    timer.Change(-1, 1000);
                GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                LogHelper.WriteError(typeof(SetupForm), "---C# WriteParamValue Exception: " + param.strName + " ----\n" + ex.Message + ex.StackTrace);
            }


            // ENUM writes go through PrintReconnectInfo whether or not the result was 0.
            if (result == 0)
            {
                // for resetting device
                if (param.emParmCode == FFParmCode.ENUM)
                    PrintReconnectInfo(param.strName, data);
                return true;
            }
            else
            {
                // for resetting device
                if (param.emParmCode == FFParmCode.ENUM)
                    PrintReconnectInfo(param.strName, data);

                string readWriteError = null;
                // The error popup is shown only when the code resolves to text, and that text is
                // used as a string-resource key.
                if (FieldbusService.Entity.GetParamReadWriteErrorInfo(result, ref readWriteError) == 0)
                {
                    GlobalPopupManager.ShowMessagePopup(
                        StringsManager.GetString(readWriteError),
                            FieldbusService.ShowMessagePopupTitle,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                }
                return false;
            }


        }

        /// <summary>
        /// Opens the keypad on the trimmed current value, limited to param.size characters. After
        /// the user confirms, it writes the text. Cancel at either step returns false. value must
        /// not be null.
        /// </summary>
        public static bool EditStringParam(Param param, string value)
        {
            if (param == null || param.emAccess == FFAccessCode.ACCESS_READ_ONLY)
                return false;

            using (KeypadBox form = new KeypadBox(false, false))
            {
                string title = param.strLabel;
                form.Title = title;

                form.PadText = value.Trim();
                form.MaxLength = (int)param.size;

                if (form.ShowDialog() == DialogResult.OK)
                {
                    DialogResult dr = GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_ConfirmWriteParam"), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (dr == DialogResult.Cancel)
                        return false;

                    if (SetParamValue(param, form.PadText))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Non-float types are bounded to their range rounded to 7 places. FLOAT is bounded only by
        /// the double range. Integer style sends the value cut to a long, so 12.0 is sent as "12".
        /// </summary>
        public static bool EditNumericParam(Param param, TextStyle style, float value, float lower, float upper)
        {
            if (param == null || param.emAccess == FFAccessCode.ACCESS_READ_ONLY)
                return false;

            using (NewNumericBox form = new NewNumericBox(param.emParmCode != FFParmCode.FLOAT ? System.Math.Round((double)lower, 7) : double.MinValue, param.emParmCode != FFParmCode.FLOAT ? System.Math.Round((double)upper, 7) : double.MaxValue, 7))
            {
                form.Style = style;
                form.Value = System.Math.Round((double)value, 7);

                form.Title = param.strLabel;

                if (form.ShowDialog() == DialogResult.OK)
                {
                    string msg = form.Value.ToString();
                    if (style == TextStyle.Integer)
                    {
                        msg = ((long)form.Value).ToString();
                    }

                    DialogResult dr = GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("Fieldbus_ConfirmWriteParam"), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    if (dr == DialogResult.Cancel)
                        return false;

                    if (SetParamValue(param, msg))
                    {
                        return true;
                    }
                }
            }
            return false;
        }



        /// <summary>
        /// Fixed for the process lifetime, so every write shows and closes the same splash popup.
        /// </summary>
        static Guid _WritingPopupID = Guid.NewGuid();
        #endregion

        #region  Helper

        /// <summary>
        /// Only the exact strings "1.#INF00" and "-1.#INF00" are mapped. Any other text is returned
        /// unchanged.
        /// </summary>
        private string FloatIsInfinity(string strFloat)
        {
            if (strFloat.Equals("1.#INF00"))
            {
                return "Infinity";
            }
            else if (strFloat.Equals("-1.#INF00"))
            {
                return "-Infinity";
            }
            else
                return strFloat;
        }


        /// <summary>
        /// Formats a value read straight after a write, using the same size- and name-based rules
        /// as ReadParamCallBack. It does no NUL trimming or unit-name mapping, and it updates Tag
        /// and Status without redrawing.
        /// </summary>
        private void ParamValueDisplayTrim(FieldbusSetupItemInfo item, string paramValue)
        {
            byte decimals = FieldbusService.Entity.Decimals;

            // Worked example on FOUNDATION_H1: "5.5,128" gives Status "128" and Tag "5.5" rounded
            // to the process variable's decimals, or to the global decimals if the name is not
            // listed.
            if (item.param.size == 5)
            {
                if (!string.IsNullOrEmpty(paramValue))
                {
                    List<string> listvalue = new List<string>(paramValue.Split(new char[] { ',' }));
                    if (fieldbusType == FieldbusType.FOUNDATION_H1) listvalue.Reverse();
                    item.Status = listvalue[0];

                    if (listvalue.Count > 1)
                    {
                        if (FieldbusService.Entity.dictProcessVariableResolution.ContainsKey(item.Name))
                        {
                            decimals = FieldbusService.Entity.dictProcessVariableResolution[item.Name];
                        }

                        item.Tag = FieldbusService.ParamRound(listvalue[1], decimals, false);
                    }
                }
                else
                {
                    item.Tag = "----";
                    item.Status = null;
                }
            }
            else if (item.param.size == 11)
            {
                if (!string.IsNullOrEmpty(paramValue) && paramValue.IndexOf(',') > 0)
                {
                    List<string> listvalue = new List<string>(paramValue.Split(new char[] { ',' }));
                    foreach (string field in listvalue)
                    {
                        // 小数点个数多条件过滤
                        if (field.IndexOf('.') > 0)
                        {
                            //小数位数小于 GlobalDecimals 不添加 0
                            string newstr = FieldbusService.ParamRound(field, decimals, true);
                            // Each rounded piece is put back by text replacement on the whole
                            // string rather than by its position in the list.
                            paramValue = paramValue.Replace(field, newstr);
                        }
                    }
                    item.Tag = paramValue;
                }
                else
                    item.Tag = paramValue;
            }
            else if ("RB_MANUFAC_ID" == item.Name || "RB_DEV_TYPE" == item.Name)
            {
                if (!string.IsNullOrEmpty(paramValue))
                {
                    if ("RB_MANUFAC_ID" == item.Name)
                    {
                        // Same display rule as in ReadParamCallBack, for example "38" becomes
                        // "(000026)" followed by the name. It also refreshes manufacID for later
                        // device-type lookups.
                        manufacID = uint.Parse(paramValue);

                        paramValue = "(" + String.Format("{0:X6}", manufacID) + ")" + Manufacturer.GetManufacturerName(manufacID);
                    }
                    else if ("RB_DEV_TYPE" == item.Name)
                    {
                        DeviceType deviceType = DeviceType.GetHDeviceTypeById(manufacID, ushort.Parse(paramValue));
                        if (deviceType != null)
                            paramValue = "(" + String.Format("{0:X4}", ushort.Parse(paramValue)) + ")" + deviceType.DeviceTypeName;
                    }
                }
                item.Tag = paramValue;
            }
            else if (!string.IsNullOrEmpty(paramValue) && item.param.size >= 4)
            {
                paramValue = paramValue.Trim();

                // Same rounding test as in ReadParamCallBack. Values containing "#INF" after the
                // first character are kept as received.
                if (paramValue.IndexOf("#INF") <= 0 && ((item.param != null && item.param.emParmCode == FFParmCode.FLOAT) || (paramValue.IndexOf(".") > 0 && paramValue.IndexOf(",") <= 0 && !item.IsMenu && item.param.emParmCode != FFParmCode.VISIBLE_STRING)))
                {
                    item.Tag = FieldbusService.ParamRound(paramValue, decimals, false);
                }
                else
                    item.Tag = paramValue;
            }
            else
            {
                item.Tag = paramValue;
            }
        }

        #endregion
    }




}
