/*
 * Shows one level of a HART device menu as a paged, single-column list. Each child menu becomes a
 * row that opens a nested ItemList, or a sensor settings form for the sensor menu of a temperature
 * device. Each child parameter becomes a row that shows its value, and values that are not yet
 * good are queued as read calls on the shared HartService worker, whose callbacks redraw the
 * current page on the UI thread. Tapping a writable parameter clones it, opens an editor chosen by
 * its runtime type name, writes the clone to the device and then queues re-reads of dependent
 * parameters. A no-response counter, shared by writes and reads, decides when the device is
 * reported offline.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.UI.Base;
using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.Components;
using SOLVIZA.Resources;
using SOLVIZA.Resources.Themes;
using SOLVIZA.Module.ElectricM.Hart;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;
using SOLVIZA.UI.HART.Settings;
using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.Common;
using SOLVIZA.Core;
using XmasCE.IO.Log;
using XmasCE.OS.Async;
using XmasCE.OS;
using XmasCE.Application.Core;
using XmasCE.Conversion;

namespace SOLVIZA.UI.HART
{
    public partial class ItemList : ucForm
    {
        private System.ComponentModel.IContainer components = null;
        private ucTitleBar ucTitleBar1;
        private ucPageIndicator ucPageIndicator;
        private ucButton btnPagePre;
        private ucButton btnPageNext;
        private ucLabel lblPageNo;

        /// <summary>
        /// Counts no-response results. A failed write in SetParamValue raises it, and so does a
        /// failed read in GetProcessValueTextNew when the communication test also fails. It is
        /// reset to 0 when a write succeeds, when a read leaves the parameter good, or when the
        /// communication test passes. ParmItem_Click reports the device offline while it is above
        /// zero; a read raises the same notice only at the moment it reaches exactly 2.
        /// </summary>
        private int _HartNoResponse = 0;
        /// <summary>
        /// Its HARTChannel is handed to the temperature sensor settings form in MenuItem_Click.
        /// </summary>
        private ElectricityM _Electricity = ElectricityM.Entity;
        /// <summary>
        /// Rows of this menu in the order of menu.ChildMenuList. Tag holds the child HartMenu for a
        /// menu row and the Param for a parameter row, and the grid reads its pages from this list
        /// by index.
        /// </summary>
        private List<HartItemInfo> list = new List<HartItemInfo>();
        /// <summary>
        /// Pulls rows page by page through GetPageData and draws them through OnDrawItem;
        /// InitialForm configures it.
        /// </summary>
        private ucPageGrid<HartItemInfo> pageList = new ucPageGrid<HartItemInfo>();
        /// <summary>
        /// True for the whole of a parameter edit in ParmItem_Click, so taps are ignored until the
        /// editor, the write and the refresh have finished.
        /// </summary>
        private bool clickDisabled = false;

        /// <summary>
        /// The row layout and the worker queue are set up in InitialForm inside a suspended layout,
        /// after the title has been taken from the menu label.
        /// </summary>
        public ItemList(HartMenu menu)
        {
            InitializeComponent();
            SuspendLayout();

            this.ucTitleBar1.Title = HartUtils.GetDDLabel(menu.Label.Trim());

            this.lblPageNo.Font = new Font("Lucida Sans Unicode", 14, FontStyle.Bold);
            this.lblPageNo.ForeColor = ThemesManager.Theme.LabelForeClr;
            this.btnPageNext.Image = ImagesManager.General.NextPage;
            this.btnPagePre.Image = ImagesManager.General.PrevPage;
            
            InitialForm(menu);
            ResumeLayout(false);
        }

        /// <summary>
        /// Empties the shared worker queue, which holds the read calls this list queued, before the
        /// form closes.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            HartService.Entity.AsyncWorker.ClearList();
            base.OnClosed(e);
        }

        private void InitialForm(HartMenu menu)
        { 
            // Drops any calls queued by an earlier list before this menu's reads are added.
            HartService.Entity.AsyncWorker.ClearList();

            foreach (HartMenu childMenu in menu.ChildMenuList)
            {
                // A child of type Menu becomes a navigable row. Every other type is treated as a
                // parameter whose Param sits in Tag, and a child with no Param gets no row.
                if (childMenu.MenuType == MenuType.Menu)
                {
                    HartItemInfo info = new HartItemInfo(childMenu.Name, childMenu.Label, true);
                    info.Tag = childMenu;
                    list.Add(info);                    
                }
                else
                {
                    Param param = (Param)childMenu.Tag;
                    if (param == null) continue;

                    HartItemInfo info = new HartItemInfo(childMenu.Name, childMenu.Label, false);
                    info.Tag = param;
                    info.IsCanEdit = param.IsCanWrite;
                    list.Add(info);

                    // For these two names the value is copied from the online device object into
                    // the parameter before it is displayed. The casts assume an EnumParam and a
                    // UInt8Param respectively.
                    if (childMenu.Name == "BurstModeCode")
                    {
                        EnumParam output = (EnumParam)param;
                        output.Value = (uint)HartService.Entity.HART.OnlineHartDDDevice.BurstModeCode;
                    }
                    else if (childMenu.Name == "BurstCommand")
                    {
                        UInt8Param output = (UInt8Param)param;
                        output.Value = HartService.Entity.HART.OnlineHartDDDevice.iBurst_Command.Value;
                    }

                    // Only values that are not good are read. The call is keyed by the parameter
                    // name, which GetProcessValueTextNew looks up again. The last argument is -1
                    // for parameters stored as StoreType.None and 1 otherwise.
                    if (!param.IsGood)
                    {
                        XAsyncCall call = new XAsyncCall(param.Name, GetProcessValueTextNew, param.Storeage == StoreType.None ? -1 : 1);
                        HartService.Entity.AsyncWorker.Add(call);
                    }
                }
            }

            // One column of eight rows, with no margins or gaps, fills y 120 to 721, above the
            // page controls that sit at y 750.
            this.pageList.ItemBorder = true;
            this.pageList.IsRoundItem = false;
            this.pageList.TopMargin = 0;
            this.pageList.BottomMargin = 0;
            this.pageList.Location = new Point(0, 120);
            this.pageList.Size = new System.Drawing.Size(480, 601);
            this.pageList.VerticalGap = 0;
            this.pageList.LeftMargin = 0;
            this.pageList.RightMargin = 0;
            this.pageList.ColumnCount = 1;
            this.pageList.RowCount = 8;
            this.pageList.ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
            this.pageList.ItemActiveBackgroundColor = ThemesManager.Theme.ButtonActivedBackClr;

            // The row count decides TotalPageCount, which in turn picks the navigation controls
            // below.
            this.pageList.TotalItemCount = list.Count;
            this.pageList.BackColor = ThemesManager.Theme.ListBackClr;
            this.pageList.OnItemClicked = PageList_OnItemClicked;
            this.pageList.GetPageData = PageList_GetPageData;
            this.pageList.OnDrawItem = PageList_OnDrawItem;
            this.pageList.OnPageIndexChanged = PageList_OnPageIndexChanged;

            this.pageList.Parent = this;
            // With more than five pages, the previous/next buttons and the tappable page label are
            // shown; with five or fewer, the dot indicator is shown instead.
            this.lblPageNo.Visible = this.btnPageNext.Visible = this.btnPagePre.Visible = pageList.TotalPageCount > 5;

            this.ucPageIndicator.OnPageIndexChanged += PageIndicater_OnPageIndexChanged;
            this.ucPageIndicator.Visible = this.pageList.TotalPageCount <= 5; 
            this.ucPageIndicator.TotalPageNo = this.pageList.TotalPageCount;
            this.ucPageIndicator.SelectedPageIndex = 0;
            // Called directly so the indicator and the label show the starting page, for example
            // "1/3" on the first of three pages.
            PageList_OnPageIndexChanged(this.pageList.CurrentPageIndex, this.pageList.TotalPageCount);
        }

        /// <summary>
        /// A menu row opens its submenu and a parameter row starts an edit; nothing happens while
        /// an edit is running.
        /// </summary>
        private void PageList_OnItemClicked(HartItemInfo obj)
        {
            if (clickDisabled) return;

            if (obj.IsMenu)
                MenuItem_Click(obj);
            else
                ParmItem_Click(obj);
        }

        /// <summary>
        /// Returns the slice of list for one page. It starts at pageIndex × ItemsPerPage, and its
        /// length is capped at ItemsPerPage and kept from going below 0.
        /// </summary>
        private List<HartItemInfo> PageList_GetPageData(int pageIndex)
        {
            // Example with ItemsPerPage 8 and 19 rows: page 0 gives count 19, which is capped to
            // 8; page 2 starts at 16 and gives count 3, so 3 rows are returned.
            int count = list.Count - pageIndex * pageList.ItemsPerPage;
            return list.GetRange(pageIndex * pageList.ItemsPerPage, count > pageList.ItemsPerPage ? pageList.ItemsPerPage : (count < 0 ? 0 : count));
        }

        /// <summary>
        /// A row shows the item's label and, for a parameter, its value (six dashes while it is
        /// not good); the rows that can be tapped are drawn as editable.
        /// </summary>
        private void PageList_OnDrawItem(Graphics g, HartItemInfo obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            Param param = obj.Tag as Param;
            // Menu rows have no Param, so they get a null value and show only their label.
            string value = param == null ? null : param.IsGood ? param.ToString() : new string('-', 6);
            // The final flag is true for every row whose bottom leaves room for another whole row
            // within the grid height, so it is false for the lowest row.
            HartUIHelper.DrawNormalItem(g, itemRect, HartUtils.GetDDLabel(obj.Label.Trim()), null, null, value,
                obj.IsCanEdit, false, itemRect.Bottom <= pageList.Height - itemRect.Height);
        }

        /// <summary>
        /// A row counts as active only when no edit is running and the item is editable.
        /// </summary>
        private bool PageList_OnDrawActiveItem(int rowIndex, HartItemInfo bindObj, bool active)
        {
            return !clickDisabled && bindObj.IsCanEdit;
        }

        /// <summary>
        /// Keeps the indicator and the label in step with the grid. The label is 1-based, so index
        /// 2 of 5 shows "3/5".
        /// </summary>
        private void PageList_OnPageIndexChanged(int currentPageIndex, int count)
        {
            this.ucPageIndicator.SelectedPageIndex = currentPageIndex;
            lblPageNo.Text = string.Format("{0}/{1}", currentPageIndex + 1, count);
        }

        /// <summary>
        /// Drives the grid from a tap on the indicator and updates the label in the same 1-based
        /// form.
        /// </summary>
        private void PageIndicater_OnPageIndexChanged(int currentPageIndex, int count)
        {
            this.pageList.SetCurrentPage(currentPageIndex);
            lblPageNo.Text = string.Format("{0}/{1}", currentPageIndex + 1, count);
        }

        /// <summary>
        /// For a temperature HART device, SensorMenu (in any case) first re-polls the device at its
        /// polling address and compares its identity with the online device. If there is no answer
        /// or the identity differs, an error sound and a reconnect message follow, device polling
        /// is restarted, and nothing opens. Every other menu opens a nested ItemList modally; that
        /// list empties the shared worker queue when it is built and again when it closes, so reads
        /// still pending for this list are dropped.
        /// </summary>
        private void MenuItem_Click(HartItemInfo sender)
        {
            HartMenu itemMenu = (HartMenu)sender.Tag;
            if (itemMenu != null)
            {
                if (HartService.Entity.HART.OnlineHartDDDevice.IsTemperatureHart && itemMenu.Name.Equals("SensorMenu", StringComparison.OrdinalIgnoreCase))
                {
                    HartUniversalDevice deviceIdentifier = HartService.Entity.HART.StartPolling(HartService.Entity.HART.OnlineHartDDDevice.PollingAddress);
                    if (deviceIdentifier == null || !deviceIdentifier.IdentifierInfo.IsEqual(HartService.Entity.HART.OnlineHartDDDevice.IdentifierInfo))
                    {
                        Sound.Error();
                        GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("SDC_Device_Reconnect_Message"), StringsManager.GetString("SDC_Device_Reconnect_Title"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        HartService.Entity.StartToPollDevice();
                        return;
                    }

                    DialogResult result;
                    using (TemperatureSensorSettingsForm tssf = new TemperatureSensorSettingsForm(itemMenu, _Electricity.HARTChannel))
                    {
                        // The waiting box runs tssf.InitialForm through the delegate and yields OK
                        // only if it returns true. The settings form is shown only then; otherwise
                        // a read-failed message appears.
                        result = IWaitingMessageBox.Show(StringsManager.GetString("HART_Reading_SensorsInfo"), StringsManager.GetString("HART"),
                            delegate(IWaitingMessageBox msgbox)
                            {
                                DialogResult d = DialogResult.Cancel;
                                if (tssf.InitialForm())
                                {
                                    d = DialogResult.OK;
                                }

                                return d;
                            });

                        if (result == DialogResult.OK)
                        {
                            tssf.ShowDialog();
                        }
                        else
                        {
                            GlobalPopupManager.ShowMessagePopup(StringsManager.GetString("HART_Reading_Failed"), StringsManager.GetString("HART"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }
                }
                else
                {
                    using (ItemList itemList = new ItemList(itemMenu))
                    {
                        itemList.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Static, so every ItemList opens and closes the same "applying setting" splash popup.
        /// </summary>
        private static Guid _SetParamPopupID = Guid.NewGuid();
        /// <summary>
        /// SetParamValue sets it when it shows the splash; ParmItem_Click clears it once the page
        /// has been refreshed, or when an exception is caught.
        /// </summary>
        private bool _showSplashingPopupFlag = false; //Use to close the HART Splashing Popup

        /// <summary>
        /// Edits work on a clone of the row's parameter, and only the clone is passed to the
        /// editors and written. clickDisabled is cleared after the try/catch, so it is reset on
        /// both the normal path and the exception path.
        /// </summary>
        private void ParmItem_Click(HartItemInfo sender)
        {
            try
            {
                Param param = (Param)sender.Tag;
                if (param == null || param.IsCanWrite == false)
                {
                    return;
                }

                bool isSuccess = false;
                clickDisabled = true;

                Param tempParam = param.Clone();
                // The editor is chosen by runtime type name, and a type not listed leaves
                // isSuccess false so only the page refresh runs. The numeric bounds are fallbacks
                // that EditNumericParam uses only when the parameter has no usable limit: Int8
                // -127..127, Int16 -32767..32767, UInt8 0..255, UInt16 0..65535, UInt24
                // 0..16777215 (2^24 − 1). The current value is read with float.Parse on the
                // parameter text, and text that does not parse throws into the catch below.
                switch (tempParam.GetType().Name)
                {
                    case "AsciiParam":
                    case "PAsciiParam":
                        isSuccess = EditStringParam(tempParam);
                        break;
                    case "BitEnumParam":
                    case "EnumParam":
                        isSuccess = EditEnumParam(tempParam);
                        break;
                    case "UnitEnumParam":
                        isSuccess = EditEnumParam(tempParam);
                        break;
                    case "SingleParam":
                        isSuccess = EditNumericParam(tempParam, TextStyle.Float, float.Parse(tempParam.ToString()), float.MinValue, float.MaxValue);
                        break;
                    case "DoubleParam":
                        isSuccess = EditNumericParam(tempParam, TextStyle.Float, float.Parse(tempParam.ToString()), float.MinValue, float.MaxValue);
                        break;
                    case "Int8Param":
                        isSuccess = EditNumericParam(tempParam, TextStyle.Integer, float.Parse(tempParam.ToString()), -127, 127);
                        break;
                    case "Int16Param":
                        isSuccess = EditNumericParam(tempParam, TextStyle.Integer, float.Parse(tempParam.ToString()), -32767, 32767);
                        break;
                    case "UInt8Param":
                        isSuccess = EditNumericParam(tempParam, TextStyle.Integer, float.Parse(tempParam.ToString()), 0, 255);
                        break;
                    case "UInt16Param":
                        isSuccess = EditNumericParam(tempParam, TextStyle.Integer, float.Parse(tempParam.ToString()), 0, 65535);
                        break;
                    case "UInt24Param":
                        isSuccess = EditNumericParam(tempParam, TextStyle.Integer, float.Parse(tempParam.ToString()), 0, 16777215);
                        break;
                    case "DateParam":
                        isSuccess = EditDateParam(tempParam);
                        break;
                    case "TimeParam":
                        isSuccess = EditTimeParam(tempParam);
                        break;
                    case "PropertyParam":
                        isSuccess = EditPropertyParam(tempParam);
                        break;
                    case "PropertyEnumParam":
                        isSuccess = EditPropertyEnumParam(tempParam);
                        break;
                }

                if (_showSplashingPopupFlag) System.Windows.Forms.Application.DoEvents(); // Avoid to Delay Close "Setting..." Splashing Popup too Long Time

                // Dependent parameters are re-read only after a write the device accepted.
                if (isSuccess) FreshRelatedItem(tempParam);

                //刷新当前页面的数据
                this.pageList.UpdateCurrentPage();

                // The splash stays up through the page refresh and is closed here.
                if (_showSplashingPopupFlag)
                {
                    _showSplashingPopupFlag = false;
                    GlobalPopupManager.CloseSplashingPopup(_SetParamPopupID);
                }

                // Any no-response count still above zero after the edit raises the offline notice.
                // A write that got no answer has already made the count at least 1.
                if(_HartNoResponse > 0)
                    HartService.Entity.TriggerOnNotifyDeviceOfflineEventHandler(HartService.Entity.HART.OnlineHartDDDevice.DeviceType);
            }
            catch (Exception ex)
            {
                // On an exception the page is not refreshed. The splash is closed and the error is
                // logged.
                _showSplashingPopupFlag = false;
                LogHelper.WriteDebug(GetType(), " ParmItem_Click() err:" + ex.Message);
                GlobalPopupManager.CloseSplashingPopup(_SetParamPopupID);
            }

            clickDisabled = false;
        }

        /// <summary>
        /// Parses the parameter text as a double and formats it with TextConverter.Format(value, 4,
        /// false). EditNumericParam counts the decimals of this text to preset its box.
        /// </summary>
        private string GetFloatString(Param param)
        {
            double value = Double.Parse(param.ToString());
            return TextConverter.Format(value, 4, false);
        }

        /// <summary>
        /// Runs after a successful write, with the edited clone. Each not-good parameter in
        /// RefreshRelatedParams that is shown as a row of this list (matched by reference) gets a
        /// GetProcessValueTextNew read, one per matching row. Each not-good parameter in
        /// UnitRelatedParams gets a GetRelatedParamFresh read, whether or not it has a row. Related
        /// parameters that are still good are not read.
        /// </summary>
        private void FreshRelatedItem(Param param)
        {
            if (param.RefreshRelatedParams != null && param.RefreshRelatedParams.Count > 0)
            {
                if (param.RefreshRelatedParams != null)
                {
                    foreach (Param p in param.RefreshRelatedParams)
                    {
                        if (!p.IsGood)
                        {
                            foreach (HartItemInfo info in list)
                            {
                                if (info.IsMenu || info.Tag == null) continue;

                                if (info.Tag == p)
                                {
                                    XAsyncCall call = new XAsyncCall(p.Name, GetProcessValueTextNew, 1);
                                    HartService.Entity.AsyncWorker.Add(call);
                                }
                            }
                        }
                    }
                }
            }

            if (param.UnitRelatedParams != null && param.UnitRelatedParams.Count > 0)
            {
                if (param.UnitRelatedParams != null)
                {
                    foreach (Param p in param.UnitRelatedParams)
                    {
                        if (!p.IsGood)
                        {
                            XAsyncCall call = new XAsyncCall(p.Name, GetRelatedParamFresh, 1);
                            HartService.Entity.AsyncWorker.Add(call);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens a keypad preset with the trimmed current text and limited to param.Size
        /// characters. It returns true only when the user confirms and SetParamValue succeeds.
        /// </summary>
        private bool EditStringParam(Param param)
        {
            using (KeypadBox kbox = new KeypadBox(false, false))
            {
                string title = HartUtils.GetDDLabel(param.Label.Replace('_', ' '));
                kbox.Title = title;
                // A null text starts the keypad empty.
                if (param.ToString() != null)
                    kbox.PadText = param.ToString().Trim();
                else
                    kbox.PadText = string.Empty;

                kbox.MaxLength = param.Size;
                if (kbox.ShowDialog() == DialogResult.OK)
                {
                    if (SetParamValue(param, kbox.PadText))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds display labels plus a map from list position to enum key, then writes the key of
        /// the chosen position. A parameter that is not an EnumParam, or one with no table entries,
        /// returns false and shows nothing.
        /// </summary>
        private bool EditEnumParam(Param param)
        {
            // 单参数/位组合
            EnumParam pe = param as EnumParam;
            if (pe == null)
            {
                return false;
            }

            List<string> strList = new List<string>();
            Dictionary<int, uint> intList = new Dictionary<int, uint>();
            int count = 0;
            int selectIndex = -1;
            if (pe.Tables != null && pe.Tables.Count != 0)
            {
                // PVUnit lists and the selected index come from a helper that takes the online
                // device into account.
                if (param.Name.Equals("PVUnit", StringComparison.OrdinalIgnoreCase))
                {
                    HartUtils.GetHartPVUnitDisplayTables(HartService.Entity.HART.OnlineHartDDDevice, pe, ref strList, ref intList, ref selectIndex);
                }
                else
                {
                    // Entries keep the table order. Example: table {0:"mA", 2:"V"} with value 2
                    // gives labels ["mA", "V"], the map {0→0, 1→2} and selectIndex 1. If no key
                    // matches the value, selectIndex stays -1.
                    foreach (KeyValuePair<uint, string> peValue in pe.Tables)
                    {
                        strList.Add(HartUtils.GetDDLabel(pe.Tables[peValue.Key]));
                        intList.Add(count, peValue.Key);
                        if (peValue.Key == pe.Value)
                        {
                            selectIndex = count;
                        }
                        count++;
                    }
                }
               
                if (strList != null && strList.Count > 0)
                {
                    // Type4 devices use the unit radio list form and all others the plain radio
                    // list. Both map the chosen position back to the enum key through intList.
                    if (HartService.Entity.HART.OnlineHartDDDevice.DeviceCategory == HDeviceCategory.Type4)
                    {
                        using (ucUnitRadioListForm list = new ucUnitRadioListForm(HartUtils.GetDDLabel(param.Label), strList.ToArray(), selectIndex))
                        {
                            if (list.ShowDialog() == DialogResult.OK)
                            {
                                if (SetParamValue(param, intList[list.SelectedIndex]))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    else
                    {
                        using (RadioListForm list = new RadioListForm(HartUtils.GetDDLabel(param.Label), strList.ToArray(), selectIndex))
                        {
                            if (list.ShowDialog() == DialogResult.OK)
                            {
                                if (SetParamValue(param, intList[list.SelectedIndex]))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Presets the box with the current value and, on OK, writes the box value as text. Float
        /// style rounds to the number of decimals shown by GetFloatString, and integer style rounds
        /// to 7 places. A cancelled box or a failed write returns false.
        /// </summary>
        private bool EditNumericParam(Param param, TextStyle style, float value, float lower, float upper)
        {
            // Parameter limits apply only when HasLimit is set and the bound is not NaN, rounded
            // to 7 places; otherwise that side falls back to the lower or upper argument.
            using (NewNumericBox nbox = new NewNumericBox(param.HasLimit && !Double.IsNaN(param.Lower) ? Math.Round(param.Lower, 7) : lower
                                                , param.HasLimit && !Double.IsNaN(param.Upper) ? Math.Round(param.Upper, 7) : upper, 7))
            {
                nbox.Style = style;
                if (style == TextStyle.Float)
                {
                    string text = GetFloatString(param);
                    // Example: a text of "12.3400" has '.' at index 2 and length 7, so 7 − 2 − 1 =
                    // 4 decimals are kept; a text with no point rounds to a whole number.
                    if (text.Contains("."))
                    {
                        int index = text.IndexOf('.');
                        nbox.Value = Math.Round(value, text.Length - index - 1);

                    }
                    else
                        nbox.Value = Math.Round(value, 0);
                }
                else
                    nbox.Value = Math.Round(value, 7);

                nbox.Title = HartUtils.GetDDLabel(param.Label.Trim());
                if (nbox.ShowDialog() == DialogResult.OK)
                {
                    string strInput = nbox.Value.ToString();
                    // The int cast drops the fraction toward zero, so 12.9 is written as "12".
                    if (style == TextStyle.Integer)
                    {
                        strInput = ((int)nbox.Value).ToString();
                    }

                    if (SetParamValue(param, strInput))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The form is preset from the parameter's date, and only the date part of the chosen value
        /// is written.
        /// </summary>
        private bool EditDateParam(Param param)
        {
            DateParam dateParam = param as DateParam;
            if (dateParam == null)
                return false;

            using (DateEditForm dateBox = new DateEditForm(false, new DateTimeEx(dateParam.Date)))
            {
                string title = HartUtils.GetDDLabel(dateParam.Label.Replace('_', ' '));
                dateBox.Title = title;
                if (dateBox.ShowDialog() == DialogResult.OK)
                {
                    if (SetParamValue(param, dateBox.CurrentDate.Date))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The form is preset with the parameter's milliseconds as a TimeSpan, and the chosen
        /// TimeSpan is written as it is.
        /// </summary>
        private bool EditTimeParam(Param param)
        {
            TimeParam timeParam = param as TimeParam;
            if (timeParam == null)
                return false;

            using (TimeSpanEditForm timeBox = new TimeSpanEditForm(TimeSpan.FromMilliseconds(timeParam.Millisecond)))
            {
                string title = HartUtils.GetDDLabel(param.Label.Replace('_', ' '));
                timeBox.Title = title;
                if (timeBox.ShowDialog() == DialogResult.OK)
                {
                    if (SetParamValue(param, timeBox.TimeSpan))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Editing is offered only when the parameter has no unit-related parameters; otherwise it
        /// returns false and shows nothing. The chosen value is written as a byte.
        /// </summary>
        private bool EditPropertyEnumParam(Param param)
        {
            PropertyEnumParam propertyEnumParam = param as PropertyEnumParam;
            if (propertyEnumParam == null)
                return false;

            if (propertyEnumParam.UnitRelatedParams == null || propertyEnumParam.UnitRelatedParams.Count == 0) //Just show Wide-Range Primary Variable for Temperatue Hart
            {
                using (EnumEditForm editForm = new EnumEditForm(propertyEnumParam.Tables))
                {
                    string title = HartUtils.GetDDLabel(param.Label.Replace('_', ' '));
                    editForm.Title = title;
                    editForm.SelectValue = Convert.ToUInt32(propertyEnumParam.Value);
                    if (editForm.ShowDialog() == DialogResult.OK)
                    {
                        if (SetParamValue(param, (byte)editForm.SelectValue))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Only a parameter whose Value is a byte can be edited. The box uses the parameter limits
        /// when HasLimit is set, else 0..255, and the result is written as a byte.
        /// </summary>
        private bool EditPropertyParam(Param param)
        {
            PropertyParam propertyParam = param as PropertyParam;
            if (propertyParam == null)
                return false;

            if (propertyParam.Value.GetType() == typeof(byte))
            {
                using (NewNumericBox nbox = new NewNumericBox(param.HasLimit ? param.Lower : 0, param.HasLimit ? param.Upper : 255, 7))
                {
                    nbox.Style = TextStyle.Integer;
                    nbox.Value = Convert.ToDouble(propertyParam.Value);
                    string title = HartUtils.GetDDLabel(param.Label.Replace('_', ' '));
                    nbox.Title = title;
                    if (nbox.ShowDialog() == DialogResult.OK)
                    { 
                        byte realValue = (byte)nbox.Value;
                        if (SetParamValue(param, realValue))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false without sending when there is no parameter or no write command. The
        /// request is built from the parameter after SetValue has stored the new data, and it is
        /// sent synchronously while the splash is shown.
        /// </summary>
        private bool SetParamValue(Param param, object data)
        {
            if (param == null || param.WriteCommand == null)
            {
                return false;
            }

            // A result of -1 means the value was refused; in that case nothing is sent and no
            // splash is shown.
            bool isSetValue = param.SetValue(data) != -1;
            if (!isSetValue)
            {
                return false;
            }
            // The flag tells ParmItem_Click to close this splash. After a no-response failure the
            // splash stays open for the caller to close.
            GlobalPopupManager.ShowSplashingPopup(_SetParamPopupID, StringsManager.GetString("HART_Apply_Setting"), StringsManager.GetString("HART"));
            _showSplashingPopupFlag = true;
            HartError hartError = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.WriteCommand, param.WriteCommand.GetRequestData());
            if (hartError.IsNoError)
            {
                _HartNoResponse = 0;
                return true;
            }
            else
            {
                // No response only raises the counter and shows no message, leaving the offline
                // decision to ParmItem_Click.
                if (hartError.ErrorCode == HartErrorCode.NoResponse)
                {
                    _HartNoResponse++;
                }
                else
                {
                    // For other errors the splash is closed before the device error message
                    // appears. A response code of the Warning class gets the Information icon, and
                    // any other code gets the Warning icon.
                    ResponseCode resCode = HartService.Entity.HART.OnlineHartDDDevice.GetResponseCode(hartError, param.WriteCommand);
                    string errMsg = HartUtils.GetErrorMessage(HartService.Entity.HART.OnlineHartDDDevice, hartError, param.WriteCommand);

                    SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.CloseSplashingPopup(_SetParamPopupID);
                    SOLVIZA.UI.Components.PopupForms.GlobalPopupManager.ShowMessagePopup(errMsg, StringsManager.GetString("HART"), MessageBoxButtons.OK,
                        resCode.CodeType == ResponseCodeClass.Warning ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
                }

                return false;
            }
        }

        /// <summary>
        /// Worker callback for one queued read. The call parameter is the parameter name. An
        /// already good value returns Ok without sending anything. Otherwise the read command is
        /// sent, with request data only when its request has fields, and the result is Ok only if
        /// the value became good. A parameter with no read command ends as Error. The page is
        /// redrawn on the UI thread in the finally block, even after an exception. Only
        /// HartException is caught here.
        /// </summary>
        public void GetProcessValueTextNew(XAsyncCall call, out XAsyncCallResult callResult)
        {
            String name = (String)call.Param;
            Param param;

            callResult = XAsyncCallResult.Error;

            try
            {
                param = HartService.Entity.HART.OnlineHartDDDevice.FindParam(name);
                if (param.IsGood)
                {
                    callResult = XAsyncCallResult.Ok;
                }
                else
                {
                    if (param.ReadCommand != null)
                    {
                        HartError hartError = HartError.NoError;
                        if (param.ReadCommand.Request.Count > 0)
                        {
                            hartError = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand, param.ReadCommand.GetRequestData());
                        }
                        else
                        {
                            hartError = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand, null);
                        }
                        if (hartError.IsNoError)
                        {
                            if (param.IsGood)
                            {
                                _HartNoResponse = 0;
                                callResult = XAsyncCallResult.Ok;
                            }
                        }
                        else if (hartError.ErrorCode == HartErrorCode.NoResponse)
                        {
                            // After no response, a passing communication test resets the counter
                            // and returns Ok even though the value is still not good. A failing
                            // test raises the counter.
                            if (!HartService.Entity.HartCommunicationTest())
                            {
                                _HartNoResponse++;
                                 // Because the check is for equality, the notice fires once, when
                                 // the counter reaches 2, and not again at 3 or more until the
                                 // counter is reset.
                                 if(_HartNoResponse == 2)
                                     HartService.Entity.TriggerOnNotifyDeviceOfflineEventHandler(HartService.Entity.HART.OnlineHartDDDevice.DeviceType);
                            }
                            else 
                            {
                                _HartNoResponse = 0;
                                callResult = XAsyncCallResult.Ok;
                            }
                        }
                    }
                }
            }
            catch(HartException ex)
            {                
                callResult = XAsyncCallResult.Error;
                LogHelper.WriteDebug(GetType(), " GetProcessValueTextNew() err:" + ex.Message);
            }
            finally
            {
                UIHelper.UIThread(this, delegate()
                {
                    this.pageList.UpdateCurrentPage();
                }, delegate() { });
            }
        }

        /// <summary>
        /// Worker callback for unit-related parameters queued by FreshRelatedItem. The read is
        /// always sent with no request data, and the no-response counter and the communication test
        /// are not used. The page is redrawn once for each row whose name matches; this happens
        /// outside any finally block, so an exception skips it.
        /// </summary>
        public void GetRelatedParamFresh(XAsyncCall call, out XAsyncCallResult callResult)
        {
            String name = (String)call.Param;
            Param param;

            callResult = XAsyncCallResult.Error;
            try
            {
                param = HartService.Entity.HART.OnlineHartDDDevice.FindParam(name);
                if (param.IsGood)
                {
                    callResult = XAsyncCallResult.Ok;
                }
                else
                {
                    if (param.ReadCommand != null)
                    {
                        HartError hartError = HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand, null);
                        if (hartError.IsNoError)
                        {
                            if (param.IsGood)
                            {
                                callResult = XAsyncCallResult.Ok;
                            }
                        }
                    }
                }

                foreach (HartItemInfo info in list)
                {
                    if (info.IsMenu || info.Tag == null) continue;
                    if (info.Name == param.Name)
                    {
                        UIHelper.UIThread(this, delegate() {
                                this.pageList.UpdateCurrentPage();
                        });
                    }
                }
            }
            catch (HartException ex)
            {                
                callResult = XAsyncCallResult.Error;
                LogHelper.WriteDebug(GetType(), " GetRelatedParamFresh() err:" + ex.Message);
            }
        }

        /// <summary>
        /// Opens the list modally only when a menu is given and ElectricityM has a HART channel,
        /// and disposes it when the list closes.
        /// </summary>
        public static void ShowSetupForm(HartMenu menu)
        {
            if (menu != null && ElectricityM.Entity.HARTChannel != null)
            {
                using (ItemList itemList = new ItemList(menu))
                {
                    itemList.ShowDialog();
                }
            }
        }

        /// <summary>
        /// The box accepts 1..TotalPageCount and is preset to the 1-based current page. The entry
        /// is converted back to 0-based, so entering 4 selects page index 3.
        /// </summary>
        private void lblPageNo_Tapped(object sender, EventArgs e)
        {
            using (NewNumericBox nbox = new NewNumericBox(1, this.pageList.TotalPageCount, 1))
            {
                nbox.Style = TextStyle.Integer;
                nbox.Value = this.pageList.CurrentPageIndex + 1;
                nbox.Title = StringsManager.GetString("PageNumber");
                if (nbox.ShowDialog() == DialogResult.OK)
                {
                    this.pageList.SetCurrentPage(int.Parse(nbox.ValueText) - 1);
                }
            }
        }

        private void btnPagePre_Tapped(object sender, EventArgs e)
        {
            this.pageList.SetCurrentPage(this.pageList.CurrentPageIndex - 1);
        }

        private void btnPageNext_Tapped(object sender, EventArgs e)
        {
            this.pageList.SetCurrentPage(this.pageList.CurrentPageIndex + 1);
        }

        /// <summary>
        /// The grid is registered at (0, 0), and the previous button, the page label and the next
        /// button at (1, 0), (1, 1) and (1, 2), before the base class runs.
        /// </summary>
        protected override void SetKeyboardFunctions()
        {
            pageList.SetSelectedFeatures(0, 0);

            btnPagePre.SetSelectedFeatures(1, 0);
            lblPageNo.SetSelectedFeatures(1, 1);
            btnPageNext.SetSelectedFeatures(1, 2);

            base.SetKeyboardFunctions();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls on a 480×800 client area: the title bar at y 50, and along y 750
        /// the previous and next buttons at x 0 and 50, the indicator from x 100 and the page label
        /// at x 380. The buttons and the label start hidden, and InitialForm chooses what is
        /// visible. The constructor replaces the title set here with the menu label.
        /// </summary>
        private void InitializeComponent()
        {
            this.ucTitleBar1 = new ucTitleBar();
            this.ucPageIndicator = new ucPageIndicator();
            this.btnPagePre = new ucButton();
            this.btnPageNext = new ucButton();
            this.lblPageNo = new ucLabel();
            this.SuspendLayout();
            // 
            // ucTitleBar1
            // 
            this.ucTitleBar1.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar1.Name = "ucTitleBar1";
            this.ucTitleBar1.Style = TitleBarStyle.Normal;
            this.ucTitleBar1.TabIndex = 7;
            this.ucTitleBar1.Title = StringsManager.GetString("HART_Setup");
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
            // btnPagePre
            // 
            this.btnPagePre.Location = new System.Drawing.Point(0, 750);
            this.btnPagePre.Name = "btnPagePre";
            this.btnPagePre.Size = new System.Drawing.Size(50, 50);
            this.btnPagePre.TabIndex = 9;
            this.btnPagePre.TextHeight = 50;
            this.btnPagePre.TransParent = true;
            this.btnPagePre.Visible = false;
            this.btnPagePre.Tapped += new System.EventHandler(this.btnPagePre_Tapped);
            // 
            // btnPageNext
            // 
            this.btnPageNext.Location = new System.Drawing.Point(50, 750);
            this.btnPageNext.Name = "btnPageNext";
            this.btnPageNext.Size = new System.Drawing.Size(50, 50);
            this.btnPageNext.TabIndex = 10;
            this.btnPageNext.TextHeight = 50;
            this.btnPageNext.TransParent = true;
            this.btnPageNext.Visible = false;
            this.btnPageNext.Tapped += new System.EventHandler(this.btnPageNext_Tapped);
            // 
            // lblPageNo
            // 
            this.lblPageNo.Location = new System.Drawing.Point(380, 750);
            this.lblPageNo.Name = "lblPageNo";
            this.lblPageNo.Size = new System.Drawing.Size(90, 50);
            this.lblPageNo.TabIndex = 11;
            this.lblPageNo.TextImageRelationStyle = TextImageRelationStyle.Overlay;
            this.lblPageNo.Visible = false;
            this.lblPageNo.Tapped += new System.EventHandler(this.lblPageNo_Tapped);
            // 
            // ItemList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.lblPageNo);
            this.Controls.Add(this.btnPagePre);
            this.Controls.Add(this.ucTitleBar1);
            this.Controls.Add(this.ucPageIndicator);
            this.Controls.Add(this.btnPageNext);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ItemList";
            this.ResumeLayout(false);
        }
    }
}
