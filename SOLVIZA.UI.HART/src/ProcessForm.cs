/*
 * Shows a HART device's process variables as a paged, single-column list in a modal dialog and
 * lets the user pick one of them. The constructors build the controls, then Initial collects one
 * ProccessItem per child of the given menu that the online device can resolve, wires the grid and
 * page indicator to each other, and queues device reads on the shared HartService async worker.
 * The read callbacks run off the UI thread and send HART read commands. They share the
 * _HartNoResponse counter, which turns three consecutive no-response results into an offline
 * notification, and they marshal a grid redraw back to the UI thread. The static ShowProcessForm
 * methods open the dialog with the service's current process item preselected and, in one
 * overload, return the chosen name on OK.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Module.Base;
using SOLVIZA.UI.Base;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Channels;
using XmasCE.OS.Async;
using XmasCE.OS;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.UI.Components;
using XmasCE.Application.Core;
using SOLVIZA.Resources;

#endregion

namespace SOLVIZA.UI.HART
{
    public class ProcessForm : ucForm
    {
        private System.ComponentModel.IContainer components = null;
        private ucPageIndicator ucPageIndicator;
        private ucTitleBar ucTitleBar1;

        /// <summary>
        /// Counts consecutive NoResponse results across both read callbacks. Any successful read
        /// resets it to 0, and reaching 3 treats the device as offline.
        /// </summary>
        private int _HartNoResponse = 0;

        private EMHartChannel hartChannel = ElectricityM.ChannelDic[FunctionType.HART] as EMHartChannel;
        private HartMenu _HartMenu = null;
        /// <summary>
        /// Holds every displayed item in menu order, plus LoopCurrent last when enabled. The grid
        /// never stores items itself and asks PageList_GetPageData for slices of this list.
        /// </summary>
        private List<ProccessItem> list = new List<ProccessItem>();
        private ucPageGrid<ProccessItem> pageList = new ucPageGrid<ProccessItem>();        
        
        /// <summary>
        /// The title keeps the OKCancel style set in InitializeComponent. Its text is the menu
        /// label with underscores turned into spaces. Initial runs between SuspendLayout and
        /// ResumeLayout, so adding the grid does not trigger intermediate layouts.
        /// </summary>
        public ProcessForm(HartMenu menu, bool IsInCalibratorPattern)
        {
            InitializeComponent();
            this.SuspendLayout();
            this.ucTitleBar1.Title = HartUtils.GetDDLabel(menu.Label.Replace('_', ' ').Trim());
            this._HartMenu = menu;
            this.selectEnable = true;

            Initial(menu, IsInCalibratorPattern);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Picks which HartUIHelper drawing routine PageList_OnDrawItem uses.
        /// </summary>
        private bool selectEnable = true;
        /// <summary>
        /// Same as the other constructor, except that the title bar switches to Caption style and
        /// the caller chooses selectEnable.
        /// </summary>
        public ProcessForm(HartMenu menu, bool IsInCalibratorPattern, bool selectEnable)
        {
            InitializeComponent();
            this.SuspendLayout();
            this.ucTitleBar1.Title = HartUtils.GetDDLabel(menu.Label.Replace('_', ' ').Trim());
            this.ucTitleBar1.Style = TitleBarStyle.Caption;
            this._HartMenu = menu;
            this.selectEnable = selectEnable;
            Initial(menu, IsInCalibratorPattern);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ucPageIndicator = new ucPageIndicator();
            this.ucTitleBar1 = new ucTitleBar();
            this.SuspendLayout();
            // 
            // ucPageIndicator
            // 
            this.ucPageIndicator.Font = new System.Drawing.Font("SimSun", 9F, System.Drawing.FontStyle.Regular);
            this.ucPageIndicator.Location = new System.Drawing.Point(100, 750);
            this.ucPageIndicator.Name = "ucPageIndicator";
            this.ucPageIndicator.SelectedPageIndex = 0;
            this.ucPageIndicator.Size = new System.Drawing.Size(280, 50);
            this.ucPageIndicator.TabIndex = 8;
            this.ucPageIndicator.TotalPageNo = 1;
            // 
            // ucTitleBar1
            // 
            this.ucTitleBar1.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar1.Name = "ucTitleBar1";
            this.ucTitleBar1.Style = TitleBarStyle.OKCancel;
            this.ucTitleBar1.TabIndex = 9;
            this.ucTitleBar1.Title = StringsManager.GetString("HART_Process");
            // 
            // ProcessForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucTitleBar1);
            this.Controls.Add(this.ucPageIndicator);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ProcessForm";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The worker queue is cleared first, so reads queued by an earlier form do not keep
        /// running beside this form's reads. Child menus whose name the online device cannot
        /// resolve are skipped without notice.
        /// </summary>
        private void Initial(HartMenu menu, bool IsInCalibratorPattern) {
            HartService.Entity.AsyncWorker.ClearList();
            foreach (HartMenu subMenu in menu.ChildMenuList)
            {
                if (IsInCalibratorPattern)
                {
                    // In calibrator pattern, only PV, PVAO and PercentOfRange are listed, and
                    // every other child is skipped before lookup.
                    if (subMenu.Name != "PV" && subMenu.Name != "PVAO" && subMenu.Name != "PercentOfRange") continue;
                }
                Param to_Param = HartService.Entity.HART.OnlineHartDDDevice.FindParam(subMenu.Name);
                if (to_Param != null)
                {
                    list.Add(new ProccessItem(to_Param));
                    // The six core variables get no read call of their own here. Only the
                    // remaining parameters, such as Setpoint or Travel, get a dedicated XAsyncCall
                    // bound to GetHartProcessValueEx.
                    if (subMenu.Name != "PV" && subMenu.Name != "PVAO" && 
                        subMenu.Name != "PercentOfRange" && subMenu.Name != "SV" &&
                        subMenu.Name != "TV" && subMenu.Name != "FV") {
                        XAsyncCall call = new XAsyncCall(to_Param, new XAsyncCallBack(GetHartProcessValueEx));
                        HartService.Entity.AsyncWorker.Add(call);
                    }
                }
            }

            //add LoopCurrent
            if (ElectricityM.Entity.LoopPowerEnabled)
            {
                // LoopCurrent is not a device parameter. PageList_OnDrawItem shows it from
                // hartChannel.LoopCurrentText instead of reading the param's value.
                SingleParam parm = new SingleParam("LoopCurrent", "Loop_Current", 4, StoreType.Calc);
                list.Add(new ProccessItem(parm));
            }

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
            // The page count comes from TotalItemCount, so this must be set after the list is
            // complete and before TotalPageCount is read for the indicator.
            pageList.TotalItemCount = list.Count;            
            pageList.ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
            pageList.ItemActiveBackgroundColor = ThemesManager.Theme.ButtonActivedBackClr;
            pageList.BackColor = ThemesManager.Theme.ListBackClr;
            pageList.OnItemClicked = PageList_OnItemClicked;
            pageList.GetPageData = PageList_GetPageData;            
            pageList.OnDrawItem = PageList_OnDrawItem;            
            pageList.OnPageIndexChanged = PageList_OnPageIndexChanged;
            // Setting Parent adds the grid to the form only after all its callbacks are wired.
            pageList.Parent = this;

            // The grid and indicator each set the other's page when their own page changes, which
            // keeps the two in step in both directions.
            ucPageIndicator.OnPageIndexChanged += PageIndicator_OnPageIndexChanged;
            ucPageIndicator.TotalPageNo = pageList.TotalPageCount;

            // GetHartProcessValue ignores the call's param. This call is queued after all
            // per-parameter calls and reads PV and PercentOfRange together.
            XAsyncCall call2 = new XAsyncCall(String.Empty, new XAsyncCallBack(GetHartProcessValue));
            HartService.Entity.AsyncWorker.Add(call2);
        }

        /// <summary>
        /// Only records the clicked name. The SelectItem setter redraws the page so the highlight
        /// moves.
        /// </summary>
        private void PageList_OnItemClicked(ProccessItem obj)
        {
            SelectItem = obj.HartParm.Name;
        }

        
        /// <summary>
        /// Returns the items of one page, with the count clamped to what remains. For example, with
        /// ItemsPerPage 8 and 11 items, page 1 starts at index 8 and returns 3 items. A page past
        /// the end gives a count of 0.
        /// </summary>
        private List<ProccessItem> PageList_GetPageData(int pageIndex)
        {
            return list.GetRange(pageIndex * pageList.ItemsPerPage, (list.Count - pageIndex * pageList.ItemsPerPage) > pageList.ItemsPerPage ? pageList.ItemsPerPage : (list.Count - pageIndex * pageList.ItemsPerPage) < 0 ? 0 : (list.Count - pageIndex * pageList.ItemsPerPage));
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
        /// The value shows six dashes until the parameter reports IsGood. The last drawing argument
        /// is true when another full row fits below this item within the grid's height.
        /// </summary>
        private void PageList_OnDrawItem(Graphics g, ProccessItem obj, System.Drawing.Rectangle itemRect, System.Drawing.Font textFont, System.Drawing.Brush textBrush)
        {
            string _Label = HartUtils.GetDDLabel(obj.HartParm.Label.Trim());
            string _Value = new string('-', 6);
            if (obj.HartParm.Name == "LoopCurrent")
                _Value = hartChannel.LoopCurrentText;
            else if (obj.HartParm.IsGood) {
                _Value = Format(obj.HartParm.Name, obj.HartParm.ToString());                
            }

            if (selectEnable)
            {
                HartUIHelper.DrawProcessItem(g, itemRect, _Label, string.Empty, obj.ProccessUnit.Name, _Value, obj.HartParm.Name == SelectItem, itemRect.Bottom <= pageList.Height - itemRect.Height);
            }
            else
            {
                HartUIHelper.DrawProcessItemNoSelect(g, itemRect, _Label, string.Empty, obj.ProccessUnit.Name, _Value, obj.HartParm.Name == SelectItem, itemRect.Bottom <= pageList.Height - itemRect.Height);
            }
        }

        /// <summary>
        /// Parses the raw value text and formats it. A per-variable resolution from the service
        /// dictionary takes priority over the channel's Decimals. Any parse or format failure is
        /// swallowed and leaves the six-dash placeholder.
        /// </summary>
        private String Format(String pvName, String pv)
        {
            String displayPV = new String('-', 6);
            try
            {
                double pvValue = double.Parse(pv);

                {
                    if (HartService.Entity.DictProcessVariableResolution != null && HartService.Entity.DictProcessVariableResolution.ContainsKey(pvName))
                        displayPV = SOLVIZA.Core.TextFormat.Format(pvValue, (int)HartService.Entity.DictProcessVariableResolution[pvName]);
                    else
                        displayPV = SOLVIZA.Core.TextFormat.Format(pvValue, hartChannel.Decimals);
                }

            }
            catch { }

            return displayPV;
        }

        /// <summary>
        /// Reads one parameter. Request data is sent only when the read command defines request
        /// fields. The result is OK only on success. A NoResponse error counts toward the offline
        /// limit, and any other error is only logged. In all cases the result stays Stop.
        /// </summary>
        private void GetHartProcessValueEx(XAsyncCall call, out XAsyncCallResult callResult)
        {
            Param param = (call.Param as Param);
            callResult = XAsyncCallResult.Stop;
            try
            {
                if (param != null && param.ReadCommand != null)
                {
                    HartError error = HartError.NoError;
                    if (param.ReadCommand.Request != null && param.ReadCommand.Request.Count > 0)
                    {
                        error = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand, param.ReadCommand.GetRequestData());
                    }
                    else
                    {
                        error = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand, null);
                    }

                    if (error.IsNoError)
                    {
                        _HartNoResponse = 0;
                        callResult = XAsyncCallResult.OK;
                    }
                    else if (error.ErrorCode == HartErrorCode.NoResponse)
                    {
                        _HartNoResponse++;
                        // On the third consecutive no-response, listeners are told the device type
                        // went offline. The connected devices are then dropped and the worker
                        // queue is cleared, so no further reads from this form run.
                        if (_HartNoResponse >= 3)
                        {
                            HartService.Entity.TriggerOnNotifyDeviceOfflineEventHandler(HartService.Entity.HART.OnlineHartDDDevice.DeviceType);
                            HartService.Entity.HART.ClearAllConnectedDevices();
                            HartService.Entity.AsyncWorker.ClearList();
                        }
                    }
                    else
                    {
                        XmasCE.IO.Log.LogHelper.WriteDebug(this.GetType(), param.Name + " SendCommand errorCode: " + error.Message);
                    }

                    // The redraw is posted to the UI thread after every command attempt, whatever
                    // its outcome.
                    UIHelper.UIThread(this, delegate()
                    {
                        pageList.UpdateCurrentPage();
                    }, delegate() { });
                }
            }
            catch (HartException)
            {
                callResult = XAsyncCallResult.Stop;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Sends the PV and PercentOfRange read commands back to back. The no-response counter
        /// moves only when both report NoResponse. A mixed or other error leaves the counter
        /// unchanged and the result Stop.
        /// </summary>
        private void GetHartProcessValue(XAsyncCall call, out XAsyncCallResult callResult)
        {
            callResult = XAsyncCallResult.Stop;
            try
            {
                Param PV = HartService.Entity.HART.OnlineHartDDDevice.FindParam("PV");
                Param PercentOfRange = HartService.Entity.HART.OnlineHartDDDevice.FindParam("PercentOfRange");
                
                HartError PVError = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(PV.ReadCommand, null);
                HartError PercentOfRangeError = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(PercentOfRange.ReadCommand, null);
                
                if (PVError.IsNoError && PercentOfRangeError.IsNoError)
                {
                    _HartNoResponse = 0;
                    callResult = XAsyncCallResult.OK;
                }else if( PVError.ErrorCode == HartErrorCode.NoResponse && PercentOfRangeError.ErrorCode == HartErrorCode.NoResponse){
                    _HartNoResponse++;
                    if (_HartNoResponse >= 3)
                    {
                        HartService.Entity.TriggerOnNotifyDeviceOfflineEventHandler(HartService.Entity.HART.OnlineHartDDDevice.DeviceType);
                        HartService.Entity.HART.ClearAllConnectedDevices();
                        HartService.Entity.AsyncWorker.ClearList();
                    }
                }
                UIHelper.UIThread(this, delegate()
                {
                    pageList.UpdateCurrentPage();
                }, delegate() { });
            }
            catch (HartException)
            {
                callResult = XAsyncCallResult.Stop;
            }
            finally
            {

            }
        }     

        /// <summary>
        /// Returns None without showing anything when the menu is null or no HART channel exists.
        /// processItem is set only when the dialog closes with OK, and is empty otherwise.
        /// </summary>
        public static DialogResult ShowProcessForm(HartMenu menu, bool IsInCalibratorPattern, out string processItem)
        {
            processItem = string.Empty;
            DialogResult result = DialogResult.None;
            if (menu != null && (ElectricityM.Entity.HARTChannel != null))
            {
                using (ProcessForm f = new ProcessForm(menu, IsInCalibratorPattern))
                {
                    // Preselects the service's current process item. The setter falls back to the
                    // PV child menu when this text is empty.
                    f.SelectItem = HartService.Entity.ProccessItem.ToString();
                    
                    result = f.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        processItem = f.SelectItem;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Opens the dialog without returning a selection. selectEnable only changes how items are
        /// drawn.
        /// </summary>
        public static DialogResult ShowProcessForm(HartMenu menu, bool IsInCalibratorPattern, bool selectEnable)
        {
            DialogResult result = DialogResult.None;
            if (menu != null && (ElectricityM.Entity.HARTChannel != null))
            {
                using (ProcessForm f = new ProcessForm(menu, IsInCalibratorPattern, selectEnable))
                {
                    f.SelectItem = HartService.Entity.ProccessItem.ToString();
                    
                    result = f.ShowDialog();
                }
            }
            return result;
        }


        private string _SelectItem;

        /// <summary>
        /// A null or empty value is replaced by the name of the menu's PV child. The page is
        /// redrawn only when the value matches a listed item, but the value is stored either way.
        /// </summary>
        public string SelectItem
        {
            get { return _SelectItem; }
            set {
                if (string.IsNullOrEmpty(value))
                {
                    HartMenu pv = SOLVIZA.FieldBus.HARTDD.Parser.Common.HartMenu.FindChildMenu("PV", this._HartMenu);
                    value = pv.Name;
                }
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].HartParm.Name == value)
                    {
                        pageList.UpdateCurrentPage();
                        break;
                    }
                }
                _SelectItem = value; 
            }
        }

        protected override void SetKeyboardFunctions()
        {
            pageList.SetSelectedFeatures(0, 0);
            base.SetKeyboardFunctions();
        }
        /// <summary>
        /// ProccessItem for using in generic list
        /// </summary>
        public class ProccessItem
        {
            public Param HartParm;
            public Unit ProccessUnit;

            /// <summary>
            /// Chooses the unit shown beside the value from the parameter name. PV to FV and
            /// StaticPV use units held by HartService. PVAO and LoopCurrent use mA. PercentOfRange,
            /// Setpoint and Travel use "%", and any other name gets an empty textual unit.
            /// </summary>
            public ProccessItem(Param param)
            {
                HartParm = param;
                switch (param.Name)
                {
                    case "PV":
                        ProccessUnit = HartService.Entity.PVUnit;
                        break;
                    case "SV":
                        ProccessUnit = HartService.Entity.SVUnit;
                        break;
                    case "TV":
                        ProccessUnit = HartService.Entity.TVUnit;
                        break;
                    case "FV":
                        ProccessUnit = HartService.Entity.FVUnit;
                        break; 
                    case "PVAO":
                    case "LoopCurrent":
                        ProccessUnit = ElectricUnit.mA;
                        break;
                    case "PercentOfRange":
                        ProccessUnit = new TextualUnit("%");
                        break;
                    case "Setpoint":
                    case "Travel":
                        ProccessUnit = new TextualUnit("%");
                        break;
                    case "StaticPV":
                        ProccessUnit = HartService.Entity.StaticPVUnit;
                        break;
                    default:
                        ProccessUnit = new TextualUnit("");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// HartItem for using in generic list
    /// </summary>
    public class HartItemInfo
    {
        public String Name = String.Empty;

        public String Label = String.Empty;

        public Object Tag = null;

        public Boolean IsMenu = false;
        
        public Boolean IsCanEdit = false;

        /// <summary>
        /// Menu entries are always marked editable. Other entries keep IsCanEdit false unless it is
        /// set later.
        /// </summary>
        public HartItemInfo(String name, String label, Boolean isMenu = false)
        {
            this.Name = name;
            this.Label = label;
            this.IsMenu = isMenu;
            if (this.IsMenu) this.IsCanEdit = true;
        }
    }
}
