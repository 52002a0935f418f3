/*
 * Shows the sub-parameters of one structured fieldbus parameter as a paged, one-column list and
 * lets the user edit the writable ones. The constructor splits the comma-separated value string
 * into one row per sub-parameter. Rows of dynamic parameters are queued on the shared async
 * worker, whose ReadParamCallBack re-reads the device value and redraws the page. A click pauses
 * the worker, opens an editor, writes the value and re-reads the whole structure to rebuild the
 * rows, then restarts the worker. The static currentStructParam is set while rows are built and
 * cleared on closing, and the dialog result reports whether any write succeeded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SOLVIZA.Core;
using SOLVIZA.Module.Fieldbus;
using SOLVIZA.Resources;
using SOLVIZA.UI.Components;
using SOLVIZA.Windows.Forms;
using SOLVIZA.UI.Components.PopupForms;
using XmasCE.IO.Log;
using XmasCE.OS;
using XmasCE.OS.Async;

namespace SOLVIZA.UI.Fieldbus.FieldbusUI
{
    public partial class StructParmForm : ucForm
    {
        private FieldbusType fieldbusType;
        /// <summary>
        /// Set only after a write succeeds and the structure is re-read; OnClosing turns it into
        /// DialogResult.OK, otherwise Cancel.
        /// </summary>
        bool paramChangeFlag = false;
        /// <summary>
        /// Consecutive failed device reads in ReadParamCallBack. It is reset to zero by any
        /// callback that gets past the read, and once it exceeds ReadParamMaxRetryTimes the
        /// worker's queue is cleared.
        /// </summary>
        byte readParamFailedCnt = 0;
        /// <summary>
        /// Position within one device read that the queued row reads are sharing. Only a callback
        /// that finds it at zero reads from the device; every other callback reuses paramValue.
        /// With three fields it goes 0 (read) → 1 → 2 → 3, which wraps back to 0, so one read
        /// serves three rows.
        /// </summary>
        int updateCount = 0;
        /// <summary>
        /// Last comma-separated structure value read from the device, shared by ReadParamCallBack
        /// and the edit handler; the constructor argument of the same name is not stored here.
        /// </summary>
        string paramValue = null;
        /// <summary>
        /// Rows backing the grid, one per sub-parameter, in sub-parameter order; each
        /// InitSetupDisplayItem call clears and refills it.
        /// </summary>
        List<FieldbusSetupItemInfo> list = new List<FieldbusSetupItemInfo>();
        /// <summary>
        /// Static, so it is shared by every instance; ReadParamCallBack does nothing while it is
        /// null, and OnClosing nulls it so late queued reads stop touching the device.
        /// </summary>
        public static SOLVIZA.Module.Fieldbus.Param currentStructParam = null;
        ucPageGrid<FieldbusSetupItemInfo> pageList = new ucPageGrid<FieldbusSetupItemInfo>();
        /// <summary>
        /// True while an edit dialog is open; it suppresses the offline popups and the Abort close
        /// so they cannot interrupt the edit.
        /// </summary>
        bool clickDisabled = false;

        /// <summary>
        /// A non-empty status selects the three-argument overload, which treats every row as
        /// dynamic; otherwise rows come from splitting paramValue. With a null param no rows are
        /// built and the designer's "Setup" title stays.
        /// </summary>
        public StructParmForm(FieldbusType fieldbusType, SOLVIZA.Module.Fieldbus.Param param, string paramValue, string status)
        {
            InitializeComponent();
            this.fieldbusType = fieldbusType;
            //Get the title, use translated string in label file first
            if (param != null)
            {
                // The translated label wins; the string resource is used only when the translation
                // is empty.
                titleBar.Title = FieldbusSetupItemInfo.GetTranslatedLabel(param.strLabel);
                if (string.IsNullOrEmpty(titleBar.Title))
                    titleBar.Title = StringsManager.GetString(param.strLabel);
            }
            if (string.IsNullOrEmpty(status))
            {
                InitSetupDisplayItem(param, paramValue);
            }
            else
                InitSetupDisplayItem(param, paramValue, status);

            // Must follow InitSetupDisplayItem because the grid's item count is taken from
            // list.Count here.
            InitialPageList();

            // Removing each handler before adding it leaves exactly one subscription per handler;
            // OnClosing removes them again.
            FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= OnNotifyFieldbusDeviceOffline;
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
            FieldbusService.Entity.OnNotifyDeviceOfflineEvent += OnNotifyFieldbusDeviceOffline;
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent += OnNotifyFieldbusModuleOffline;
        }

        private void OnNotifyFieldbusDeviceOffline(string deviceType)
        {
            // Marshals to the UI thread; while an edit is open the offline notice is skipped.
            UIHelper.UIThread(this, () =>
            {
                if (!clickDisabled)
                {
                    Sound.Error();
                    string msgInfo = string.Format(StringsManager.GetString("Fieldbus_Device_Offline"), deviceType);
                    GlobalPopupManager.ShowMessagePopup(msgInfo, FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Information, 8000);
                }
            }, () => { });
        }

        private void OnNotifyFieldbusModuleOffline(string notifyInfo)
        {
            try
            {
                // On the UI thread the connected devices are cleared every time. Unless an edit is
                // open, the tip is shown and DialogResult is set to Abort, which closes the modal
                // form and is kept by OnClosing.
                UIHelper.UIThread(this, () =>
                 {
                     FieldbusService.Entity.ClearConnectedDevices();
                     if (!clickDisabled)
                     {
                         SearchingForm.ShowMessagePopupFieldbusOfflineTip(notifyInfo);
                         DialogResult = System.Windows.Forms.DialogResult.Abort;
                     }
                 }, () =>
                 {
                     // In this second delegate and in the catch block the handler unsubscribes
                     // itself, so this form gets no further module-offline calls.
                     FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
                 });
            }
            catch (Exception e)
            {
                FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
                Sound.Error();
                LogHelper.WriteDebug(typeof(StructParmForm), "OnNotifyFieldbusModuleOffline Excute Faield!---");
            }
        }
        #region override

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Unsubscribes first so no offline notice reaches a form that is closing.
            FieldbusService.Entity.OnNotifyDeviceOfflineEvent -= OnNotifyFieldbusDeviceOffline;
            FieldbusService.Entity.OnNotifyFieldbusModuleOfflineEvent -= OnNotifyFieldbusModuleOffline;
            if (currentStructParam != null)
            {
                // For dynamic structures, pending reads queued by this form are dropped before the
                // static parameter is cleared.
                if (currentStructParam.emStoreType == FFStoreCode.DYN)
                {

                    FieldbusService.Entity.AsyncWorker.ClearList();
                }
            }
            currentStructParam = null;
            // Abort comes from the module-offline path and Retry from an edit that ended with the
            // module offline; both are kept, and any other result is replaced by OK or Cancel.
            if (DialogResult != DialogResult.Abort && DialogResult != DialogResult.Retry)
            {
                if (paramChangeFlag)
                    DialogResult = DialogResult.OK;
                else
                    DialogResult = DialogResult.Cancel;
            }

            base.OnClosing(e);
        }
        #endregion


        /// <summary>
        /// Field i of the comma-split value goes to sub-parameter i, and sub-parameters beyond the
        /// field count get a null value. Example: "12.3456,7" gives row 1 "12.3456", rounded if it
        /// is a float part, and row 2 "7". Nothing is built for a null param or an empty value, and
        /// the old rows are kept.
        /// </summary>
        private void InitSetupDisplayItem(SOLVIZA.Module.Fieldbus.Param param, string paramValue)
        {
            if (param != null && !string.IsNullOrEmpty(paramValue))
            {
                // Drops reads queued for the previous rows, since this also runs after each edit.
                if (param.emStoreType == FFStoreCode.DYN)
                {
                    FieldbusService.Entity.AsyncWorker.ClearList();
                }
                currentStructParam = param;
                List<string> splitValueList = new List<string>(paramValue.Split(new char[] { ',' }));
                int index = 0;
                SOLVIZA.UI.Fieldbus.FieldbusUI.FieldbusSetupItemInfo fieldbusItemTemp = null;
                list.Clear();
                // Starts at the global decimals; for size-5 structures it is replaced by the
                // per-name resolution, and the replacement holds for the remaining sub-parameters
                // of the loop.
                byte decimals = FieldbusService.Entity.Decimals;
                foreach (var subParam in param.subParam)
                {
                    index++;
                    if (splitValueList.Count >= index)
                    {
                        string value = splitValueList[index - 1];
                        // IndexOf(".") > 0 needs the dot after the first character, so ".5" counts
                        // as having no decimal point. Size 11 passes true to ParamRound and the
                        // other sizes do not.
                        if (subParam.emParmCode == FFParmCode.E_FLOAT && value.IndexOf(".") > 0)
                        {
                            if (param.size == 5)
                            {
                                if (FieldbusService.Entity.dictProcessVariableResolution.ContainsKey(param.strName))
                                {
                                    decimals = FieldbusService.Entity.dictProcessVariableResolution[param.strName];
                                }
                                value = FieldbusService.ParamRound(value, decimals);
                            }
                            else if (param.size == 11)
                            {
                                value = FieldbusService.ParamRound(value, decimals, true);
                            }
                            else
                                value = FieldbusService.ParamRound(value, decimals);
                        }
                        else if (subParam.emParmCode != FFParmCode.E_FLOAT && value.IndexOf(".") > 0)
                        {
                            // A non-float part whose text holds a decimal point gets a null value
                            // instead.
                            value = null;
                        }
                        fieldbusItemTemp = new FieldbusSetupItemInfo(subParam.strName, null, value, false);
                    }
                    else
                        fieldbusItemTemp = new FieldbusSetupItemInfo(subParam.strName, null, null, false);

                    // Stores the 1-based position on the shared sub-parameter object itself.
                    subParam.index = (ushort)index;
                    fieldbusItemTemp.param = subParam;
                    // Any access code other than R makes the row editable.
                    if (subParam.emAccess != FFAccessCode.R)
                    {
                        fieldbusItemTemp.IsCanEdit = true;
                    }

                    if (param.emStoreType == FFStoreCode.DYN)
                    {
                        fieldbusItemTemp.IsDynamic = true;
                        // One queued read per row; the rows share one device read through
                        // updateCount.
                        XAsyncCall preCall = new XAsyncCall(fieldbusItemTemp, ReadParamCallBack);
                        FieldbusService.Entity.AsyncWorker.Add(preCall);
                    }
                    list.Add(fieldbusItemTemp);
                }
            }
        }


        /// <summary>
        /// Every row takes its value from the whole paramValue rather than a split field. Float
        /// parts get paramValue rounded to the per-name resolution (only when it has a dot after
        /// the first character), E_DFUNC parts get status, and the rest get an empty string. Every
        /// row is queued as dynamic, whatever the store type.
        /// </summary>
        private void InitSetupDisplayItem(SOLVIZA.Module.Fieldbus.Param param, string paramValue, string status)
        {
            if (param != null && !string.IsNullOrEmpty(paramValue))
            {
                // Cleared unconditionally, since every row here is queued.
                FieldbusService.Entity.AsyncWorker.ClearList();
                currentStructParam = param;
                SOLVIZA.UI.Fieldbus.FieldbusUI.FieldbusSetupItemInfo fieldbusItemTemp = null;
                list.Clear();
                byte decimals = FieldbusService.Entity.Decimals;
                foreach (var subParam in param.subParam)
                {
                    string value = string.Empty;
                    if (subParam.emParmCode == FFParmCode.E_FLOAT && paramValue.IndexOf(".") > 0)
                    {
                        value = paramValue;
                        if (FieldbusService.Entity.dictProcessVariableResolution.ContainsKey(param.strName))
                        {
                            decimals = FieldbusService.Entity.dictProcessVariableResolution[param.strName];
                        }
                        value = FieldbusService.ParamRound(value, decimals);
                    }
                    else if (subParam.emParmCode == FFParmCode.E_DFUNC)//Process Variable Status
                    {
                        value = status;
                    }
                    fieldbusItemTemp = new FieldbusSetupItemInfo(subParam.strName, null, value, false);
                    fieldbusItemTemp.param = subParam;
                    if (subParam.emAccess != FFAccessCode.R)
                    {
                        fieldbusItemTemp.IsCanEdit = true;
                    }
                    fieldbusItemTemp.IsDynamic = true;
                    XAsyncCall preCall = new XAsyncCall(fieldbusItemTemp, ReadParamCallBack);
                    FieldbusService.Entity.AsyncWorker.Add(preCall);
                    list.Add(fieldbusItemTemp);
                }
            }
        }

        /// <summary>
        /// Runs on the async worker for one queued row. If the device is disconnected, the whole
        /// queue is cleared and Error is returned. Otherwise it reads the structure only when
        /// updateCount is zero. resault starts at 0, so a callback that reuses the cached string
        /// takes the success path.
        /// </summary>
        public void ReadParamCallBack(XAsyncCall call, out XAsyncCallResult callResult)
        {
            if (!FieldbusService.Entity.DeviceIsConnected())
            {
                FieldbusService.Entity.AsyncWorker.ClearList();
                callResult = XAsyncCallResult.Error;
                return;
            }
            callResult = XAsyncCallResult.None;
            try
            {
                FieldbusSetupItemInfo item = call.Param as FieldbusSetupItemInfo;
                // Returns None without updating when the row is missing or the form has closed and
                // cleared currentStructParam.
                if (item != null && item.Name != null && currentStructParam != null)
                {
                    short resault = 0;
                    if (updateCount == 0)
                    {
                        paramValue = string.Empty;
                        resault = FieldbusIpcApi.GetParamValue(fieldbusType, FieldbusService.Entity.CurrentConnectDeviceAddr, currentStructParam.strName, ref paramValue);
                    }
                    if (0 == resault)
                    {
                        // An empty read leaves the tag unchanged and does not advance updateCount,
                        // but the call still ends as OK and redraws.
                        if (!string.IsNullOrEmpty(paramValue))
                        {
                            List<string> splitValueList = new List<string>(paramValue.Split(new char[] { ',' }));
                            byte decimals = FieldbusService.Entity.Decimals;
                            // Dynamic size-5 values are read as two fields, "status,value" (on FF
                            // "value,status"). The status goes to non-float parts, and the value,
                            // rounded to the per-parameter resolution, goes to float parts. A reply
                            // with fewer than two fields shows "--".
                            if (item.IsDynamic && currentStructParam.size == 5)
                            {
                                if (fieldbusType == FieldbusType.FOUNDATION_H1) splitValueList.Reverse();
                                if (splitValueList.Count > 1)
                                {
                                    if (item.param.emParmCode != FFParmCode.E_FLOAT)
                                    {
                                        item.Tag = splitValueList[0];
                                    }
                                    else
                                    {
                                        if (FieldbusService.Entity.dictProcessVariableResolution.ContainsKey(currentStructParam.strName))
                                        {
                                            decimals = FieldbusService.Entity.dictProcessVariableResolution[currentStructParam.strName];
                                        }
                                        item.Tag = FieldbusService.ParamRound(splitValueList[1], decimals);
                                    }
                                }
                                else
                                {
                                    item.Tag = "--";
                                    item.Status = null;
                                }
                            }
                            else
                            {
                                // Finds the row's position by matching its name against the
                                // sub-parameter names and uses the field at that position; a
                                // missing field shows "--".
                                int index = 0;
                                foreach (var subParam in currentStructParam.subParam)
                                {
                                    if (item.Name == subParam.strName)
                                    {
                                        if (splitValueList.Count > index)
                                        {
                                            // Float parts, and any field whose text has a dot
                                            // after the first character, are rounded with the
                                            // global decimals and the true flag, not the per-name
                                            // resolution.
                                            if ((item.param != null && item.param.emParmCode == FFParmCode.E_FLOAT) || splitValueList[index].Trim().IndexOf(".") > 0)
                                            {
                                                item.Tag = FieldbusService.ParamRound(splitValueList[index].Trim(), decimals, true);
                                            }
                                            else
                                            {
                                                //Unit display translation
                                                string resultTemp = splitValueList[index].Trim();
                                                // Only ENUM parts with "UNIT" after the first
                                                // character of the name are mapped to a unit name; a
                                                // name that begins with "UNIT" is not mapped.
                                                if (subParam.emParmCode == FFParmCode.ENUM && subParam.strName.IndexOf("UNIT") > 0)
                                                {
                                                    resultTemp = FieldbusService.GetUnitName(resultTemp);
                                                }
                                                item.Tag = resultTemp;
                                            }
                                        }
                                        else
                                            item.Tag = "--";
                                        break;
                                    }
                                    index++;
                                }
                            }
                            updateCount++;
                            // Wraps once as many rows as fields have been served, so the next
                            // callback reads the device again.
                            if (updateCount >= splitValueList.Count)
                            {
                                updateCount = 0;
                            }
                        }
                    }
                    else
                    {
                        // A failed read shows "----", which the click handler refuses to edit.
                        item.Tag = "----";
                        string strAlertInfo = null;
                        // When GetParamReadWriteErrorInfo returns 0, the call is an Error that
                        // counts toward the retry limit. Any other return falls through and is
                        // reported OK with the counter reset.
                        if (FieldbusService.Entity.GetParamReadWriteErrorInfo(resault, ref strAlertInfo) == 0)
                        {
                            callResult = XAsyncCallResult.Error;
                            readParamFailedCnt++;
                            if (readParamFailedCnt > FieldbusService.ReadParamMaxRetryTimes)
                                FieldbusService.Entity.AsyncWorker.ClearList();
                            return;
                        }
                    }
                    readParamFailedCnt = 0;
                    callResult = XAsyncCallResult.OK;
                    //Update UI
                    UIHelper.UIThread(this, () =>
                    {
                        // The grid is redrawn on the UI thread because this callback runs on the
                        // worker.
                        pageList.UpdateCurrentPage();
                    }, () =>
                    {
                    });
                }
            }
            catch
            {
                // Any exception during parsing or rounding marks only this call as an Error,
                // without counting toward the retry limit.
                callResult = XAsyncCallResult.Error;
            }
        }

        /// <summary>
        /// Places the grid below the title bar, with 8 single-column rows in 480×600 pixels. The
        /// item count is set once here; later rebuilds keep the same count because they come from
        /// the same sub-parameters.
        /// </summary>
        void InitialPageList()
        {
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
            pageList.TotalItemCount = list.Count;
            pageList.ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
            pageList.ItemActiveBackgroundColor = ThemesManager.Theme.ButtonActivedBackClr;
            pageList.BackColor = ThemesManager.Theme.ListBackClr;
            pageList.OnItemClicked = new ucGenericPageGrid<FieldbusSetupItemInfo, FieldbusSetupItemInfo>.OnItemClickedHandler(PageList_OnItemClicked);
            pageList.GetPageData = new ucGenericPageGrid<FieldbusSetupItemInfo, FieldbusSetupItemInfo>.GetPageDataHandler(PageList_GetPageData);
            pageList.OnDrawItem = new ucGenericPageGrid<FieldbusSetupItemInfo, FieldbusSetupItemInfo>.OnDrawItemHandler(PageList_OnDrawItem);
            pageList.OnPageIndexChanged = new ucGenericPageGrid<FieldbusSetupItemInfo, FieldbusSetupItemInfo>.OnPageIndexChangedHandler(PageList_OnPageIndexChanged);

            // Attaching the grid to the form is what makes it show.
            pageList.Parent = this;

            Indicator.TotalPageNo = pageList.TotalPageCount;

            // Pushes the starting page index to the indicator once, since no page-change event has
            // fired yet.
            PageList_OnPageIndexChanged(pageList.CurrentPageIndex, pageList.TotalPageCount);
        }

        /// <summary>
        /// A click is refused when the module is offline, when the device-offline tip is shown, or
        /// when the row shows a "--" or "----" placeholder. Editable rows and V_POLVAL rows open an
        /// editor; any other row gets the never-writable popup.
        /// </summary>
        private void PageList_OnItemClicked(FieldbusSetupItemInfo obj)
        {
            if (!FieldbusService.Entity.FieldbusModuleIsOnline)
                return;
            if (MainMenuForm.NotifyFieldbusDeviceOfflineTip())
            {
                return;
            }
            if (!string.IsNullOrEmpty((string)obj.Tag) && ((string)obj.Tag).IndexOf("--") >= 0)
            {
                LogHelper.WriteDebug(typeof(StructParmForm), obj.Name + " can not edit: " + obj.Tag);
                return;
            }
            if (obj.IsCanEdit || (obj.param != null && obj.param.emParmCode == FFParmCode.V_POLVAL))
            {
                // Pausing the worker keeps queued reads from running against the device while the
                // edit dialog is open; finally always restarts it.
                FieldbusService.Entity.AsyncWorker.PauseThread();
                bool isChanged = false;
                clickDisabled = true;
                pageList.Enabled = false;
                try
                {
                    switch (obj.param.emParmCode)
                    {
                        case FFParmCode.V_POLVAL:
                        case FFParmCode.ENUM:
                            // An enum editor needs the current value to start from, so an empty
                            // tag skips the edit.
                            if (string.IsNullOrEmpty((string)obj.Tag))
                            {
                                LogHelper.WriteDebug(typeof(StructParmForm), obj.Name + ":value is null !");
                                break;
                            }
                            // The enum form returns the chosen value, which SetupForm writes; on
                            // success related parameters are refreshed too.
                            using (EditEnumDataForm frm = new EditEnumDataForm(fieldbusType, obj.param, (string)obj.Tag))
                            {
                                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                {
                                    if (SetupForm.SetParamValue(obj.param, frm.WriteParamValue.ToString()))
                                    {
                                        SetupForm.RefreshRelationsParamValue(obj.param);
                                        isChanged = true;
                                    }
                                }
                            }
                            break;
                        case FFParmCode.ASCII:
                            isChanged = SetupForm.EditStringParam(obj.param, (string)obj.Tag);
                            break;
                        case FFParmCode.E_FLOAT:
                            // Each numeric editor starts from float.Parse of the shown text and is
                            // bounded by its type's range. A text that does not parse throws, and
                            // the catch below logs it.
                            isChanged = SetupForm.EditNumericParam(obj.param, TextStyle.Decimal, float.Parse((string)obj.Tag), float.MinValue, float.MaxValue);
                            break;
                        case FFParmCode.E_I8:
                            isChanged = SetupForm.EditNumericParam(obj.param, TextStyle.Integer, float.Parse((string)obj.Tag), sbyte.MinValue, sbyte.MaxValue);
                            break;
                        case FFParmCode.E_U8:
                            isChanged = SetupForm.EditNumericParam(obj.param, TextStyle.Integer, float.Parse((string)obj.Tag), byte.MinValue, byte.MaxValue);
                            break;
                        case FFParmCode.E_U16:
                            isChanged = SetupForm.EditNumericParam(obj.param, TextStyle.Integer, float.Parse((string)obj.Tag), ushort.MinValue, ushort.MaxValue);
                            break;
                        case FFParmCode.E_U32:
                            isChanged = SetupForm.EditNumericParam(obj.param, TextStyle.Integer, float.Parse((string)obj.Tag), uint.MinValue, uint.MaxValue);
                            break;
                    }
                    if (isChanged)
                    {
                        // Re-reads the whole structure into the shared field and rebuilds every
                        // row with the two-argument overload, even if the form was opened with a
                        // status. For dynamic structures this queues fresh reads that run once the
                        // worker restarts.
                        short resault = FieldbusIpcApi.GetParamValue(fieldbusType, FieldbusService.Entity.CurrentConnectDeviceAddr, currentStructParam.strName, ref paramValue);
                        if (0 == resault)
                        {
                            this.InitSetupDisplayItem(currentStructParam, paramValue);
                            paramChangeFlag = true;
                            // A changed unit sub-parameter also updates the process variable's
                            // unit, but only when a process variable with a name exists.
                            if (obj.Name.ToUpper().IndexOf("UNIT") > 0 && FieldbusService.Entity.GetProcessVariable().Name != null)
                            {
                                FieldbusService.Entity.UpdateProcessVariableUnit();
                                LogHelper.WriteDebug(typeof(StructParmForm), "Fieldbus UpdateProcessVariableUnit:" + obj.Name);
                            }
                        }
                        else
                        {
                            obj.Tag = "----";
                        }
                        pageList.UpdateCurrentPage();
                    }
                }
                catch (Exception e)
                {
                    LogHelper.WriteDebug(typeof(StructParmForm), e.Message + e.StackTrace);
                }
                finally
                {
                    clickDisabled = false;
                    pageList.Enabled = true;
                    // If the module went offline during the edit, Retry closes the form, and
                    // OnClosing keeps that result.
                    if (!FieldbusService.Entity.FieldbusModuleIsOnline)
                    {
                        this.DialogResult = DialogResult.Retry;
                    }
                    FieldbusService.Entity.AsyncWorker.RestartThread();
                }
            }
            else
            {
                GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("E_Data_Never_Writeable"), FieldbusService.ShowMessagePopupTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Returns one page of rows. Example with 10 rows and 8 per page: page 0 takes rows 0–7,
        /// and page 1 starts at 8 with margin 2, so it takes rows 8–9. The count is capped at
        /// ItemsPerPage and never below 0.
        /// </summary>
        private List<FieldbusSetupItemInfo> PageList_GetPageData(int pageIndex)
        {
            int range = (pageIndex * pageList.ItemsPerPage);
            int margin = list.Count - range;
            return list.GetRange(pageIndex * pageList.ItemsPerPage, (margin > pageList.ItemsPerPage) ? pageList.ItemsPerPage : ((margin < 0) ? 0 : margin));
        }

        void PageList_OnDrawItem(Graphics g, FieldbusSetupItemInfo obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            string resultTemp = (string)obj.Tag;
            // The second label is drawn only when the translation differs from the label. The last
            // argument is true unless the row's bottom is within one row height of the grid's
            // bottom.
            FieldbusUIHelper.DrawNormalItem(g, itemRect, obj.Label, obj.Label == obj.TranslatedLabel ? null : obj.TranslatedLabel, obj.Unit, resultTemp, obj.IsCanEdit, obj.IsDynamic, itemRect.Bottom <= pageList.Height - itemRect.Height);
            if (obj.IsCanEdit)
            {
                //Draw Arrow
                Rectangle arrowRect = new Rectangle(itemRect.Right - 18, itemRect.Top + (itemRect.Height - 36) / 2, 18, 36);
                GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.General.DetailArrow, arrowRect, Alignment.MiddleCenter);
            }
        }

        /// <summary>
        /// Keeps the indicator on the grid's page when the grid pages itself.
        /// </summary>
        void PageList_OnPageIndexChanged(int currentPageIndex, int count)
        {
            Indicator.SelectedPageIndex = currentPageIndex;
        }

        /// <summary>
        /// Indicator page number changed,update fieldbuslist setup page.
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="count"></param>
        void IndicatorPageIndexChanged(int pageIndex, int count)
        {
            // The reverse direction: the indicator drives the grid.
            pageList.SetCurrentPage(pageIndex);
        }

        #region Events
        /// <summary>
        /// Lets the user type a page number from 1 to TotalPageCount, starting at the current page
        /// shown 1-based. The typed number is turned back into a 0-based index for both the
        /// indicator and the grid.
        /// </summary>
        private void lblPage_Tapped(object sender, EventArgs e)
        {
            using (NewNumericBox frm = new NewNumericBox(1, pageList.TotalPageCount, 0))
            {
                frm.Title = StringsManager.GetString("PageNumber");
                frm.Style = TextStyle.Integer;
                frm.Value = pageList.CurrentPageIndex + 1;
                if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    int pageNo = (int)frm.Value;
                    Indicator.SelectedPageIndex = pageNo - 1;
                    pageList.SetCurrentPage(pageNo - 1);
                }
            }
        }
        #endregion
    }
}
