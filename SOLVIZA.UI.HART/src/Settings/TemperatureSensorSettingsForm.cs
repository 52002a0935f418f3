/*
 * Shows the parameters under one HART menu of a temperature transmitter as a paged one-column
 * list, hides rows that do not apply to the current class of sensor 1 or sensor 2, and lets the
 * user edit writable values. The constructor picks the online device. InitialForm then reads the
 * key parameters synchronously and hooks the write-completion event, and OnLoad builds the rows
 * and queues background reads for values that are stale or volatile. Each edit writes a cloned
 * parameter on a new thread, re-reads related parameters, and raises SensorSettingWritten, which
 * refreshes the list on the UI thread and reports any error. The sensor classes, the no-response
 * counter and the pending write exception are shared between the UI thread and worker threads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using XmasCE.OS;
using XmasCE.OS.Async;
using XmasCE.Formulae;
using XmasCE.Conversion;
using XmasCE.Application.Core;
using XmasCE.IO.Log;

using SOLVIZA.Core;
using SOLVIZA.Windows;
using SOLVIZA.Windows.Forms;
using SOLVIZA.Resources;

using SOLVIZA.UI.Components;
using SOLVIZA.UI.Components.PopupForms;
using SOLVIZA.UI.Components.Components;

using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricM.Hart;

using SOLVIZA.FieldBus.HART;
using SOLVIZA.FieldBus.HART.Common;
using SOLVIZA.FieldBus.HART.Device;
using SOLVIZA.FieldBus.HARTDD;
using SOLVIZA.FieldBus.HARTDD.Parser.Common;

using HartUtils = SOLVIZA.Module.ElectricM.Hart.HartUtils;
using GraphicsHelper = SOLVIZA.Windows.Forms.GraphicsHelper;



namespace SOLVIZA.UI.HART.Settings
{
	/// <summary>
	/// Call InitialForm before the form loads, because it is the only place that assigns
	/// SensorSettingWritten, and every edit invokes that event from its worker thread.
	/// </summary>
	public class TemperatureSensorSettingsForm : ucForm
	{
        /// <summary>The HART service, under the name this form gives it.</summary>
        private static HartService HartHelper { get { return HartService.Entity; } }
        /// <summary>
        /// Shows "current/total" and, when tapped, opens a page-number prompt; it replaces the page
        /// indicator once there are more than five pages.
        /// </summary>
        ucLabel lblPageNo;
        ucButton btnPagePre;
        ucPageIndicator ucPageIndicator;
        ucButton btnPageNext;
        /// <summary>
        /// Counts failed reads where the device did not respond. A successful async or
        /// error-recovery read resets it to 0, and the async read path raises the offline
        /// notification when it reaches exactly 3.
        /// </summary>
        private int _HartNoResponse = 0;
        ucTitleBar ucTitleBar1;
        /// <summary>
        /// Signature of the write-completion callback; it receives the cloned parameter that was
        /// written, not the live one.
        /// </summary>
        private delegate void SensorSettingFinishedEventHandler(Param param);
        private delegate void MethodInvoker();

        /// <summary>
        /// Disposes the designer container when it exists, then lets the base form release its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        #region InitializeComponent

        /// <summary>
        /// Lays out the 480x800 borderless form. The title bar sits at y=50, and a navigation row
        /// at y=750 holds the previous button, the page label and the next button over the page
        /// indicator. The three navigation controls start hidden so that UpdatePageControls decides
        /// whether they or the indicator are visible.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblPageNo = new SOLVIZA.Windows.Forms.ucLabel();
            this.btnPagePre = new SOLVIZA.Windows.Forms.ucButton();
            this.ucPageIndicator = new SOLVIZA.Windows.Forms.ucPageIndicator();
            this.btnPageNext = new SOLVIZA.Windows.Forms.ucButton();
            this.ucTitleBar1 = new SOLVIZA.UI.Components.ucTitleBar();
            this.SuspendLayout();

            // 
            // lblPageNo
            // 
            this.lblPageNo.Location = new System.Drawing.Point(155, 750);
            this.lblPageNo.Name = "lblPageNo";
            this.lblPageNo.Size = new System.Drawing.Size(90, 50);
            this.lblPageNo.TabIndex = 15;
            this.lblPageNo.TextImageRelationStyle = SOLVIZA.Windows.Forms.TextImageRelationStyle.Overlay;
            this.lblPageNo.Visible = false;
            this.lblPageNo.Tapped += new System.EventHandler(this.lblPageNo_Tapped);

            // 
            // btnPagePre
            // 
            this.btnPagePre.Location = new System.Drawing.Point(105, 750);
            this.btnPagePre.Name = "btnPagePre";
            this.btnPagePre.Size = new System.Drawing.Size(50, 50);
            this.btnPagePre.TabIndex = 13;
            this.btnPagePre.TextHeight = 50;
            this.btnPagePre.TransParent = true;
            this.btnPagePre.Visible = false;
            this.btnPagePre.Tapped += new System.EventHandler(this.btnPagePre_Tapped);

            // 
            // ucPageIndicator
            // 
            this.ucPageIndicator.Font = new System.Drawing.Font("SimSun", 9F);
            this.ucPageIndicator.Location = new System.Drawing.Point(100, 750);
            this.ucPageIndicator.Name = "ucPageIndicator";
            this.ucPageIndicator.SelectedPageIndex = 0;
            this.ucPageIndicator.Size = new System.Drawing.Size(280, 50);
            this.ucPageIndicator.TabIndex = 12;
            this.ucPageIndicator.TotalPageNo = 1;

            // 
            // btnPageNext
            // 
            this.btnPageNext.Location = new System.Drawing.Point(245, 750);
            this.btnPageNext.Name = "btnPageNext";
            this.btnPageNext.Size = new System.Drawing.Size(50, 50);
            this.btnPageNext.TabIndex = 14;
            this.btnPageNext.TextHeight = 50;
            this.btnPageNext.TransParent = true;
            this.btnPageNext.Visible = false;
            this.btnPageNext.Tapped += new System.EventHandler(this.btnPageNext_Tapped);

            // 
            // ucTitleBar1
            // 
            this.ucTitleBar1.Location = new System.Drawing.Point(0, 50);
            this.ucTitleBar1.Name = "ucTitleBar1";
            this.ucTitleBar1.Style = SOLVIZA.UI.Components.TitleBarStyle.Secondary;
            this.ucTitleBar1.TabIndex = 16;

            // 
            // TemperatureSensorSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(480, 800);
            this.Controls.Add(this.ucTitleBar1);
            this.Controls.Add(this.lblPageNo);
            this.Controls.Add(this.btnPagePre);
            this.Controls.Add(this.ucPageIndicator);
            this.Controls.Add(this.btnPageNext);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "TemperatureSensorSettingsForm";
            this.Text = "TemperatureSensorSettings";
            this.ResumeLayout(false);
        }
        #endregion

        #region SensorSettingWritten_Event

        /// <summary>
        /// Assigned, not added to, in InitialForm, so it holds at most one handler. Each edit's
        /// worker thread raises it once, whether the write succeeded, failed or was rejected.
        /// </summary>
        private event SensorSettingFinishedEventHandler SensorSettingWritten = null;

        #endregion

        private IContainer components = null;
        /// <summary>
        /// Static, so every instance shows and closes the "applying setting" splash popup under the
        /// same id, and any instance can close it.
        /// </summary>
        private static Guid _WritingPopupID = Guid.NewGuid();
        private EMHartChannel hartChannel = null;
        /// <summary>
        /// Every row built from the menu, in menu order and unfiltered; the ilist property derives
        /// the visible subset from it on each read.
        /// </summary>
        private List<HartItemInfo> list = new List<HartItemInfo>();

        /// <summary>
        /// Holds the result of the most recent ilist evaluation.
        /// </summary>
        private List<HartItemInfo> _ilist = new List<HartItemInfo>();
        /// <summary>
        /// The grid pulls the rows for each page through PageList_GetPageData, so its
        /// TotalItemCount must be reset from ilist whenever the filter inputs change.
        /// </summary>
        private ucPageGrid<HartItemInfo> pageList = new ucPageGrid<HartItemInfo>();
        /// <summary>
        /// True from the start of an edit until SensorSettingFinished has handled its completion on
        /// the UI thread.
        /// </summary>
        private bool isWriting = false;
        /// <summary>
        /// Set on the worker thread by a write and read on the UI thread by SensorSettingFinished.
        /// Each write clears it first, so it only ever describes the latest write.
        /// </summary>
        private Exception writeSensorSettingException = null;

        /// <summary>
        /// Starts at a fixed cast value and is replaced with the device's sensor class by
        /// InitialCriticalParams and whenever SensorType01 is read or written; the row filter and
        /// the unit and wire choices depend on it.
        /// </summary>
        private SensorClass sensorClass01 = (SensorClass)251;
        private SensorClass sensorClass02 = (SensorClass)251;
        /// <summary>
        /// Null when the online device is not a temperature transmitter, in which case InitialForm
        /// returns false.
        /// </summary>
        private HartTemperatureTransmitterDevice hTempDevice = null;
        private HartMenu imenu = null;
        /// <summary>
        /// Set to 0 when an edit starts, and to 1 or 2 after a successful write of SensorType01 or
        /// SensorType02. SetSensorTo2WireProc acts only when this matches the sensor of the Wires
        /// parameter it is given.
        /// </summary>
        private byte sensorSettingFinishedFlag = 0;
        /// <summary>
        /// Tracks whether the splash popup is open so that OnClosing can close it if the form is
        /// closed during a write.
        /// </summary>
        private bool _showSplashingPopup = false;

        /// <summary>
        /// Holds the state of one click, which the UI thread and that edit's worker lambda share;
        /// param is the live device parameter found by the row name.
        /// </summary>
        private sealed class EditContext
        {
            public bool editFlag = false;
            public Param param;
        }

        /// <summary>
        /// Rebuilds the visible rows on every read. A row passes when its parameter's Tag is empty,
        /// or when its '|'-separated entries contain sensor 1's class string, or sensor 2's class
        /// string followed by "02". For example, with sensor 1 as TC and sensor 2 as Ohm, the tag
        /// "RTD|Ohm02" passes through its "Ohm02" entry. The name-specific gates below can still
        /// drop it.
        /// </summary>
        private List<HartItemInfo> ilist
        {
            get
            {
                List<HartItemInfo> result = new List<HartItemInfo>();
                foreach (HartItemInfo item in list)
                {
                    // String.Split on an empty tag yields one empty element, and that is the case
                    // the next test treats as untagged, so the row always passes this stage.
                    String[] strValues = (item.Tag as Param).Tag.Split('|');
                    if (strValues == null || strValues.Length == 0 || (strValues.Length == 1 && String.IsNullOrEmpty(strValues[0])) || strValues.Contains(GetSensorClassStr(sensorClass01)) || strValues.Contains(String.Format("{0}02", GetSensorClassStr(sensorClass02))))
                    {
                        // The cold-junction fixed value for sensor 1 is shown only for a
                        // thermocouple with the fixed value enabled on the device; CJCUnit01 below
                        // uses the same rule.
                        if (item.Name.Equals("CJCFixedValue01", StringComparison.OrdinalIgnoreCase))
                        {
                            if (!(sensorClass01 == SensorClass.TC && hTempDevice.IsCJCFixedValueEnable01))
                            {
                                continue;
                            }

                        }
                        else if (item.Name.Equals("CJCType01", StringComparison.OrdinalIgnoreCase))
                        {
                            // The cold-junction type applies only when sensor 1 is a thermocouple.
                            if (!(sensorClass01 == SensorClass.TC))
                            {
                                continue;
                            }
                        }
                        else if (item.Name.Equals("CJCUnit01", StringComparison.OrdinalIgnoreCase))
                        {
                            if (!(sensorClass01 == SensorClass.TC && hTempDevice.IsCJCFixedValueEnable01))
                            {
                                continue;
                            }
                        }
                        else if (item.Name.Equals("Sensor2WireOffset01", StringComparison.OrdinalIgnoreCase))
                        {
                            // The 2-wire offset is shown only for resistance or RTD sensors with
                            // the offset enabled on the device.
                            if (!((sensorClass01 == SensorClass.Ohm || sensorClass01 == SensorClass.RTD) && hTempDevice.IsSensor2WireOffsetEnabled01))
                            {
                                continue;
                            }
                        }
                        else if (item.Name.Contains("02"))
                        {
                            if (hTempDevice.IsSecondSensorEnable)
                            {
                                if (item.Name.Equals("CJCFixedValue02", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (!(sensorClass02 == SensorClass.TC && hTempDevice.IsCJCFixedValueEnable02))
                                    {
                                        continue;
                                    }
                                }
                                else if (item.Name.Equals("CJCType02", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (!(sensorClass02 == SensorClass.TC))
                                    {
                                        continue;
                                    }
                                }
                                else if (item.Name.Equals("CJCUnit02", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (!(sensorClass02 == SensorClass.TC && hTempDevice.IsCJCFixedValueEnable02))
                                    {
                                        continue;
                                    }
                                }
                                else if (item.Name.Equals("Sensor2WireOffset02", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (!((sensorClass02 == SensorClass.Ohm || sensorClass02 == SensorClass.RTD) && hTempDevice.IsSensor2WireOffsetEnabled02))
                                    {
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }

                        result.Add(item);
                    }
                }

                // Each read allocates a new list, so callers work on a snapshot, and a later read
                // does not change a list they already hold.
                this._ilist = result;
                return this._ilist;
            }
        }


        /// <summary>
        /// Clears the shared async worker's queue before this form queues its own reads, so reads
        /// left over from an earlier screen do not run against this one.
        /// </summary>
        public TemperatureSensorSettingsForm(HartMenu menu, EMHartChannel channel)
        {
            this.InitializeComponent();
            imenu = menu;
            hartChannel = channel;
            HartHelper.AsyncWorker.ClearList();
            hTempDevice = HartHelper.HART.OnlineHartDDDevice as HartTemperatureTransmitterDevice;
        }



        /// <summary>
        /// Returns true only when the menu, a temperature device and the channel are all present
        /// and no read went unanswered during InitialCriticalParams. For example, if the first
        /// critical read returns NoResponse, the counter becomes 1 and the result is false.
        /// </summary>
        public bool InitialForm()
        {
            bool result = false;
            if (imenu != null && hTempDevice != null && hartChannel != null)
            {
                InitialCriticalParams(imenu);
                SensorSettingWritten = new SensorSettingFinishedEventHandler(SensorSettingFinished);

                result = _HartNoResponse <= 0;
            }
            return result;
        }

        #region 初始化页面

        /// <summary>
        /// Sets the title from the menu's DD label and builds the pages with layout suspended, so
        /// the grid is added and sized in one pass.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            this.SuspendLayout();
            this.ucTitleBar1.Title = SOLVIZA.Module.ElectricM.Hart.HartUtils.GetDDLabel(this.imenu.Label);
            InitializePages(imenu);
            this.ResumeLayout(false);
            base.OnLoad(e);
        }

        /// <summary>
        /// Reads each child parameter that has a read command, one after another on the calling
        /// thread. Sensor-2 parameters are skipped while the second sensor is disabled. The first
        /// NoResponse, whether returned or thrown, counts once and returns at once, leaving both
        /// sensor classes at their starting values. Other HART exceptions skip to the next
        /// parameter; other error codes are ignored.
        /// </summary>
        private void InitialCriticalParams(HartMenu menu)
        {
            foreach (HartMenu childmenu in menu.ChildMenuList)
            {
                Param param = childmenu.Tag as Param;
                if (param == null) continue;

                if (param.ReadCommand != null && (!param.Name.Contains("02") || hTempDevice.IsSecondSensorEnable)) //根据sensor判断
                {
                    try
                    {
                        HartError error = hTempDevice.SendCommand(param.ReadCommand, param.ReadCommand.GetRequestData());

                        if (error.ErrorCode == HartErrorCode.NoResponse)
                        {
                            _HartNoResponse++;
                            return;
                        }
                    }
                    catch (HartException x)
                    {
                        if (x.Error.ErrorCode == HartErrorCode.NoResponse)
                        {
                            _HartNoResponse++;
                            return;
                        }
                        else
                            continue;                       
                    }
                }
            }

            // The classes are taken after the reads, so they come from the device's freshly read
            // sensor types.
            sensorClass01 = hTempDevice.SensorClassType01;
            sensorClass02 = hTempDevice.SensorClassType02;
        }
        /// <summary>
        /// Builds one row for each child whose Tag is a Param, with editability taken from the
        /// parameter. It queues an async read for each value that is not good or is volatile, then
        /// configures the grid and the paging controls.
        /// </summary>
        private void InitializePages(HartMenu menu)
        {
            foreach (HartMenu childmenu in menu.ChildMenuList)
            {
                Param param = (Param)childmenu.Tag;
                if (param == null) continue;



                HartItemInfo info = new HartItemInfo(childmenu.Name, childmenu.Label, false);

                info.Tag = param;
                info.IsCanEdit = param.IsCanWrite;
                // Measured values, status and sensor limits are shown read-only even when the
                // parameter itself is writable.
                if (param.Name.Equals("SensorValue01", StringComparison.OrdinalIgnoreCase) || param.Name.Equals("SensorValue02", StringComparison.OrdinalIgnoreCase) || param.Name.Equals("SensorStatus01", StringComparison.OrdinalIgnoreCase) || param.Name.Equals("SensorStatus02", StringComparison.OrdinalIgnoreCase) || param.Name.Equals("SensorLowerLimit01", StringComparison.OrdinalIgnoreCase) || param.Name.Equals("SensorLowerLimit02", StringComparison.OrdinalIgnoreCase) || param.Name.Equals("SensorMinSpan01", StringComparison.OrdinalIgnoreCase) || param.Name.Equals("SensorMinSpan02", StringComparison.OrdinalIgnoreCase) || param.Name.Equals("SensorUpperLimit01", StringComparison.OrdinalIgnoreCase) || param.Name.Equals("SensorUpperLimit02", StringComparison.OrdinalIgnoreCase))
                {
                    info.IsCanEdit = false;
                }
                list.Add(info);

                if (!param.IsGood || param.Storeage == StoreType.Volatile)
                {
                    // The call carries the parameter name, which GetProcessValueTextNew reads
                    // back; the third argument is -1 for volatile parameters and 1 for the rest.
                    XAsyncCall call = new XAsyncCall(param.Name, GetProcessValueTextNew, param.Storeage == StoreType.Volatile ? -1 : 1, null);

                    HartHelper.AsyncWorker.Add(call);
                }
            }

            pageList.ItemBorder = true;
            pageList.IsRoundItem = false;
            pageList.TopMargin = 0;
            pageList.BottomMargin = 0;
            pageList.Location = new Point(0, 120);
            pageList.Size = new Size(480, 601);
            pageList.VerticalGap = 0;
            pageList.LeftMargin = 0;
            pageList.RightMargin = 0;
            pageList.ColumnCount = 1;
            pageList.RowCount = 8;
            // Starts from the filtered count, as later refreshes do.
            pageList.TotalItemCount = ilist.Count;
            pageList.ItemBackgroundColor = ThemesManager.Theme.ListBackClr;
            pageList.ItemActiveBackgroundColor = ThemesManager.Theme.ButtonActivedBackClr;
            pageList.BackColor = ThemesManager.Theme.ListBackClr;
            // The grid calls these delegates to fetch each page, draw each row, handle taps and
            // report page changes.
            pageList.OnItemClicked = PageList_OnItemClicked;
            pageList.GetPageData = PageList_GetPageData;
            pageList.OnDrawItem = PageList_OnDrawItem;
            pageList.OnPageIndexChanged = PageList_OnPageIndexChanged;
            pageList.Parent = this;

            // The indicator drives the grid here, and PageList_OnPageIndexChanged drives the
            // indicator back, so both stay on the same page.
            ucPageIndicator.OnPageIndexChanged += PageIndicator_OnPageIndexChanged;
            ucPageIndicator.SelectedPageIndex = 0;
            UpdatePageControls();
        }

        /// <summary>
        /// Runs on the async worker for each queued parameter. A value that is good and not
        /// volatile succeeds without any device traffic; otherwise the read command is sent with
        /// null request data. A good read resets the no-response counter and updates the sensor
        /// class when the parameter is a sensor type. NoResponse increments the counter, and any
        /// exception makes the result Failure.
        /// </summary>
        public void GetProcessValueTextNew(XAsyncCall call, out XAsyncCallResult callResult)
        {
            String paramName = (string)call.Param;
            callResult = XAsyncCallResult.Failure;
            try
            {
                Param param = SOLVIZA.Module.ElectricM.Hart.HartService.Entity.HART.OnlineHartDDDevice.FindParam(paramName);
                if (param.IsGood && param.Storeage != StoreType.Volatile)
                {
                    callResult = XAsyncCallResult.Success;
                }
                else
                {
                    if (param.ReadCommand != null)
                    {
                        HartError error = SOLVIZA.Module.ElectricM.Hart.HartService.Entity.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand, null);
                        if (error.IsNoError && param.IsGood)
                        {
                            _HartNoResponse = 0;
                            if (paramName.Equals("SensorType01", StringComparison.OrdinalIgnoreCase))
                            {
                                sensorClass01 = hTempDevice.SensorClassType01;
                            }
                            if (paramName.Equals("SensorType02", StringComparison.OrdinalIgnoreCase))
                            {
                                sensorClass02 = hTempDevice.SensorClassType02;
                            }

                            callResult = XAsyncCallResult.Success;
                        }
                        else if (error.ErrorCode == HartErrorCode.NoResponse)
                        {
                            _HartNoResponse++;
                            // Uses == rather than >=, so the offline notification fires once as
                            // the count reaches 3; it fires again only after a good read has reset
                            // the counter.
                            if (_HartNoResponse == 3)
                                SOLVIZA.Module.ElectricM.Hart.HartService.Entity.TriggerOnNotifyDeviceOfflineEventHandler(SOLVIZA.Module.ElectricM.Hart.HartService.Entity.HART.OnlineHartDDDevice.DeviceType);
                        }
                    }
                }
            }
            catch (Exception x)
            {
                callResult = XAsyncCallResult.Failure;
            }
            finally
            {
                // Runs whatever the outcome. A new sensor class can change which rows pass the
                // filter, so the grid count is recomputed on the UI thread, through UIHelper with
                // an empty second delegate.
                XmasCE.OS.UIThreadDelegate refreshDelegate = () =>
                {
                    pageList.TotalItemCount = ilist.Count;
                    UpdatePageControls();
                };
                XmasCE.OS.UIHelper.UIThread(this, refreshDelegate,
                () =>
                {

                }
                 );
            }
        }

        #endregion

        #region 翻页事件

        /// <summary>
        /// Keeps the indicator and the label in step with the grid; a zero-based index of 2 out of
        /// 7 pages shows "3/7".
        /// </summary>
        private void PageList_OnPageIndexChanged(int currentPageIndex, int count)
        {
            this.ucPageIndicator.SelectedPageIndex = currentPageIndex;
            lblPageNo.Text = string.Format("{0}/{1}", currentPageIndex + 1, count);
        }

        /// <summary>
        /// Moves the grid to the page chosen on the indicator and updates the label in the same
        /// 1-based form.
        /// </summary>
        private void PageIndicator_OnPageIndexChanged(int currentPageIndex, int count)
        {
            pageList.SetCurrentPage(currentPageIndex);

            lblPageNo.Text = string.Format("{0}/{1}", currentPageIndex + 1, count);
        }

        #endregion

        #region ItemClick事件

        /// <summary>
        /// Acts only on editable rows whose device parameter is a PropertyParam with a value.
        /// Damping, CJC fixed values and 2-wire offsets open a float numeric box, serial numbers
        /// open an integer box, and every other name opens a radio list of named codes. Each
        /// confirmed choice shows the splash popup and writes on a new thread.
        /// </summary>
        private void PageList_OnItemClicked(HartItemInfo obj)
        {
            if (obj != null)
            {
                if (obj.IsCanEdit)
                {
                    this.sensorSettingFinishedFlag = 0;
                    isWriting = true;

                    EditContext ss = new EditContext();
                    ss.param = HartHelper.HART.OnlineHartDDDevice.FindParam(obj.Name);

                    if (ss.param as PropertyParam != null && (ss.param as PropertyParam).Value != null)
                    {
                        if (obj.Name.Equals("CJCFixedValue01", StringComparison.OrdinalIgnoreCase) || obj.Name.Equals("CJCFixedValue02", StringComparison.OrdinalIgnoreCase) || obj.Name.Equals("Sensor2WireOffset01", StringComparison.OrdinalIgnoreCase) || obj.Name.Equals("Sensor2WireOffset02", StringComparison.OrdinalIgnoreCase) || obj.Name.Equals("SensorDamping01", StringComparison.OrdinalIgnoreCase) || obj.Name.Equals("SensorDamping02", StringComparison.OrdinalIgnoreCase))
                        {
                            ThreadStart startFun = null;
                            using (NewNumericBox nb = new NewNumericBox(3))
                            {
                                nb.Title = HartUtils.GetDDLabel(obj.Label);
                                // The boxed value is unboxed as float, so this path expects the
                                // parameter to hold a float.
                                nb.Value = (float)(ss.param as PropertyParam).Value;

                                if (nb.ShowDialog() == DialogResult.OK)
                                {
                                    // The popup opens before the worker starts, and only
                                    // SensorSettingFinished or OnClosing closes it.
                                    GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, StringsManager.GetString("HART_Apply_Setting"), StringsManager.GetString("HART"));
                                    _showSplashingPopup = true;


                                    if (startFun == null)
                                        startFun = () =>
                                        {
                                            writeSensorSettingException = null;
                                            // Writes through a clone, so a value rejected by
                                            // SetValue never touches the live parameter. A return
                                            // of -1 means rejected; it is reported as an
                                            // ArgumentOutOfRangeException, and nothing is sent.
                                            Param cloneParam = ss.param.Clone();

                                            if (cloneParam.SetValue(nb.ValueF) == -1)
                                            {
                                                writeSensorSettingException = new ArgumentOutOfRangeException(cloneParam.Name);
                                                SensorSettingWritten.Invoke(cloneParam);
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    // Related parameters are refreshed even when the
                                                    // device returned an error. Only then is the error
                                                    // raised as a HartException, so that the catch
                                                    // records it and the finally still raises the
                                                    // completion event.
                                                    HartError error = HartHelper.HART.OnlineHartDDDevice.SendCommand(cloneParam.WriteCommand, cloneParam.WriteCommand.GetRequestData());

                                                    ss.editFlag = true;

                                                    if (ss.editFlag)
                                                    {
                                                        FreshRelatedItem(cloneParam);
                                                    }

                                                    if (!error.IsNoError)
                                                    {
                                                        throw new HartException(error);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    writeSensorSettingException = ex;
                                                }
                                                finally
                                                {
                                                    SensorSettingWritten.Invoke(cloneParam);
                                                }
                                            }
                                        };


                                    // Each confirmed edit runs on its own new thread; completion
                                    // returns to the UI only through SensorSettingWritten.
                                    Thread thread = new Thread(startFun);

                                    thread.Start();
                                }
                            }
                        }
                        else if (obj.Name.Equals("SensorSN01", StringComparison.OrdinalIgnoreCase) || obj.Name.Equals("SensorSN02", StringComparison.OrdinalIgnoreCase))
                        {
                            ThreadStart startFun = null;
                            using (NewNumericBox nb = new NewNumericBox())
                            {
                                nb.Title = HartUtils.GetDDLabel(obj.Label);
                                // Serial numbers are unboxed as uint and edited with the numeric
                                // text style.
                                nb.Value = (uint)(ss.param as PropertyParam).Value;
                                nb.Style = Windows.Forms.TextStyle.Numeric;

                                if (nb.ShowDialog() == DialogResult.OK)
                                {
                                    GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, StringsManager.GetString("HART_Apply_Setting"), StringsManager.GetString("HART"));
                                    _showSplashingPopup = true;

                                    if (startFun == null)
                                        startFun = () =>
                                        {
                                            writeSensorSettingException = null;
                                            Param cloneParam = ss.param.Clone();
                                            if (cloneParam.SetValue((uint)nb.Value) == -1)
                                            {
                                                writeSensorSettingException = new ArgumentOutOfRangeException(cloneParam.Name);
                                                SensorSettingWritten.Invoke(cloneParam);
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    HartError error = HartHelper.HART.OnlineHartDDDevice.SendCommand(cloneParam.WriteCommand, cloneParam.WriteCommand.GetRequestData());

                                                    ss.editFlag = true;

                                                    if (ss.editFlag)
                                                    {
                                                        FreshRelatedItem(cloneParam);
                                                    }

                                                    if (!error.IsNoError)
                                                    {
                                                        throw new HartException(error);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    writeSensorSettingException = ex;
                                                }
                                                finally
                                                {
                                                    SensorSettingWritten.Invoke(cloneParam);
                                                }
                                            }
                                        };


                                    Thread thread = new Thread(startFun);

                                    thread.Start();
                                }
                            }
                        }
                        else
                        {
                            // Builds the display labels and a map from list position to device
                            // code. For example, if the options are 10 "A" and 20 "B" and the
                            // current value is 20, the labels are ["A","B"], the map is {0:10,
                            // 1:20} and the preselected position is 1. When no code matches, the
                            // preselection stays 0.
                            List<String> values = new List<string>();
                            Dictionary<Int32, Byte> iParams = new Dictionary<int, byte>();


                            int iIndex = 0;
                            Dictionary<Byte, String> KVs = new Dictionary<Byte, string>();

                            // A thermocouple or mV sensor 1 is offered only the 2-wire choices;
                            // other classes get the full wiring list. Wires02 uses the same rule
                            // with a sensor-2 list.
                            if (obj.Name.Equals("Wires01", StringComparison.OrdinalIgnoreCase))
                            {
                                if (sensorClass01 == SensorClass.TC || sensorClass01 == SensorClass.mV)
                                {
                                    KVs = hTempDevice.Get2WireName();
                                }
                                else
                                    KVs = hTempDevice.GetWiresNames();
                            }
                            else if (obj.Name.Equals("CJCType01", StringComparison.OrdinalIgnoreCase))
                            {
                                KVs = hTempDevice.GetCJCTypeNames(1);
                            }
                            else if (obj.Name.Equals("CJCType02", StringComparison.OrdinalIgnoreCase))
                            {
                                KVs = hTempDevice.GetCJCTypeNames(2);
                            }
                            else if (obj.Name.Equals("CJCUnit01", StringComparison.OrdinalIgnoreCase) || obj.Name.Equals("CJCUnit02", StringComparison.OrdinalIgnoreCase))
                            {
                                KVs = hTempDevice.GetCJCUnitNames();
                            }
                            else if (obj.Name.Equals("SensorType01", StringComparison.OrdinalIgnoreCase))
                            {
                                KVs = hTempDevice.GetSensorNames(1);
                            }
                            else if (obj.Name.Equals("SensorType02", StringComparison.OrdinalIgnoreCase))
                            {
                                KVs = hTempDevice.GetSensorNames(2);
                            }
                            else if (obj.Name.Equals("SensorUnit01", StringComparison.OrdinalIgnoreCase))
                            {
                                // The unit list depends on sensor 1's class. A class other than
                                // these four leaves KVs empty, so the radio list opens with no
                                // options.
                                if (sensorClass01 == SOLVIZA.FieldBus.HART.SensorClass.TC)
                                {
                                    KVs = hTempDevice.GetSensorTCUnitNames();
                                }
                                else if (sensorClass01 == SOLVIZA.FieldBus.HART.SensorClass.Ohm)
                                {
                                    KVs = hTempDevice.GetSensorResistanceUnitNames();
                                }
                                else if (sensorClass01 == SOLVIZA.FieldBus.HART.SensorClass.mV)
                                {
                                    KVs = hTempDevice.GetSensorElectricUnitNames();
                                }
                                else if (sensorClass01 == SOLVIZA.FieldBus.HART.SensorClass.RTD)
                                {
                                    KVs = hTempDevice.GetSensorRTDUnitNames();
                                }
                            }
                            else if (obj.Name.Equals("SensorUnit02", StringComparison.OrdinalIgnoreCase))
                            {
                                if (sensorClass02 == SOLVIZA.FieldBus.HART.SensorClass.TC)
                                {
                                    KVs = hTempDevice.GetSensorTCUnitNames();
                                }
                                else if (sensorClass02 == SOLVIZA.FieldBus.HART.SensorClass.Ohm)
                                {
                                    KVs = hTempDevice.GetSensorResistanceUnitNames();
                                }
                                else if (sensorClass02 == SOLVIZA.FieldBus.HART.SensorClass.mV)
                                {
                                    KVs = hTempDevice.GetSensorElectricUnitNames();
                                }
                                else if (sensorClass02 == SOLVIZA.FieldBus.HART.SensorClass.RTD)
                                {
                                    KVs = hTempDevice.GetSensorRTDUnitNames();
                                }
                            }
                            else if (obj.Name.Equals("Wires02", StringComparison.OrdinalIgnoreCase))
                            {
                                if (sensorClass02 == SensorClass.TC || sensorClass02 == SensorClass.mV)
                                {
                                    KVs = hTempDevice.Get2WireName();
                                }
                                else
                                    KVs = hTempDevice.GetSensor02WiresNames();
                            }

                            PropertyParam pparam = ss.param as PropertyParam;
                            int curIndex = 0;
                            foreach (KeyValuePair<Byte, String> kv in KVs)
                            {
                                values.Add(kv.Value);
                                iParams.Add(iIndex, kv.Key);

                                if (pparam != null)
                                {
                                    // Unboxes the current value as a byte so it can be compared
                                    // with the option codes.
                                    if (kv.Key == (byte)pparam.Value)
                                    {
                                        curIndex = iIndex;
                                    }
                                }

                                iIndex++;
                            }

                            ThreadStart startFun = null;
                            using (SOLVIZA.UI.Components.Components.RadioListForm rlf = new UI.Components.Components.RadioListForm(HartUtils.GetDDLabel(obj.Label), values.ToArray(), curIndex))
                            {
                                if (rlf.ShowDialog() == DialogResult.OK)
                                {
                                    GlobalPopupManager.ShowSplashingPopup(_WritingPopupID, StringsManager.GetString("HART_Apply_Setting"), StringsManager.GetString("HART"));
                                    _showSplashingPopup = true;

                                    if (startFun == null)
                                        startFun = () =>
                                        {
                                            writeSensorSettingException = null;
                                            Param cloneParam = ss.param.Clone();

                                            // Converts the chosen list position back to the device
                                            // code through the map built above.
                                            if (cloneParam.SetValue(iParams[rlf.SelectedIndex]) == -1)
                                            {
                                                writeSensorSettingException = new ArgumentOutOfRangeException(cloneParam.Name);
                                                SensorSettingWritten.Invoke(cloneParam);
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    HartError error = HartHelper.HART.OnlineHartDDDevice.SendCommand(cloneParam.WriteCommand, cloneParam.WriteCommand.GetRequestData());
                                                    // Records which sensor type was written
                                                    // successfully, so that FreshRelatedItem's call to
                                                    // SetSensorTo2WireProc can adjust that sensor's
                                                    // wiring.
                                                    if (error.IsNoError && cloneParam.IsGood)
                                                    {
                                                        if (cloneParam.Name.Equals("SensorType01", StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            sensorSettingFinishedFlag = 1;
                                                        }
                                                        else if (cloneParam.Name.Equals("SensorType02", StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            sensorSettingFinishedFlag = 2;
                                                        }
                                                    }

                                                    ss.editFlag = true;

                                                    if (ss.editFlag)
                                                    {
                                                        FreshRelatedItem(cloneParam);
                                                    }

                                                    if (!error.IsNoError)
                                                    {
                                                        throw new HartException(error);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    writeSensorSettingException = ex;
                                                }
                                                finally
                                                {
                                                    SensorSettingWritten.Invoke(cloneParam);
                                                }
                                            }
                                        };

                                    Thread thread = new Thread(startFun);

                                    thread.Start();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only for Wires01 or Wires02, and only when that sensor's type was just written and
        /// its class is now TC. If the wiring does not already display "2", it writes the first
        /// 2-wire code offered by the device, or 2 when the device offers none. A write error is
        /// thrown as a HartException, which FreshRelatedItem catches and handles by queueing an
        /// async read.
        /// </summary>
        private void SetSensorTo2WireProc(Param param)
        {
            if ((param.Name.Equals("Wires01", StringComparison.OrdinalIgnoreCase) && sensorSettingFinishedFlag == 1 && sensorClass01 == SensorClass.TC) || (param.Name.Equals("Wires02", StringComparison.OrdinalIgnoreCase) && sensorSettingFinishedFlag == 2 && sensorClass02 == SensorClass.TC))
            {
                if (!param.ToString().Equals("2", StringComparison.OrdinalIgnoreCase))
                {
                    Byte[] value = new Byte[1];
                    if (hTempDevice.Get2WireName() != null && hTempDevice.Get2WireName().Count > 0)
                    {
                        value[0] = hTempDevice.Get2WireName().First<KeyValuePair<byte, String>>().Key;
                    }
                    else
                        value[0] = 2;

                    // The clone is written, so a rejected SetValue (-1) leaves the live parameter
                    // unchanged and sends nothing.
                    Param par = param.Clone();
                    if (par.SetValue(value[0]) != -1)
                    {
                        if (par.WriteCommand != null)
                        {
                            HartError error = HartHelper.HART.OnlineHartDDDevice.SendCommand(par.WriteCommand, par.WriteCommand.GetRequestData());

                            if (!error.IsNoError)
                            {
                                throw new HartException(error);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called on a write's worker thread, after the write command has been sent. It first
        /// resets the status of related parameters, and after a sensor-type write it reloads that
        /// sensor's class and sets the status of the matching Wires parameter. It then reads
        /// synchronously each refresh-related and unit-related parameter that is not good and has a
        /// read command. A failed or throwing read falls back to a queued async read.
        /// </summary>
        private void FreshRelatedItem(Param param)
        {
            if (param as PropertyParam != null)
            {
                param.ResetRelatedParamsStatus();
            }

            if (param.Name.Equals("SensorType01", StringComparison.OrdinalIgnoreCase))
            {
                // The class is updated before the related-parameter loop, so that
                // SetSensorTo2WireProc and later filtering see the new sensor type.
                sensorClass01 = hTempDevice.SensorClassType01;
                Param par = HartHelper.HART.OnlineHartDDDevice.FindParam("Wires01");
                if (par != null)
                {
                    // Sets Wires to BadIfHartError after a sensor-type change, because the valid
                    // wiring choices depend on the new type.
                    par.Status = ParamStatus.BadIfHartError;
                }
            }

            if (param.Name.Equals("SensorType02", StringComparison.OrdinalIgnoreCase))
            {
                sensorClass02 = hTempDevice.SensorClassType02;
                Param par = HartHelper.HART.OnlineHartDDDevice.FindParam("Wires02");
                if (par != null)
                {
                    par.Status = ParamStatus.BadIfHartError;
                }
            }

            if (param.RefreshRelatedParams != null && param.RefreshRelatedParams.Count > 0)
            {
                if (param.RefreshRelatedParams != null)
                {
                    foreach (Param p in param.RefreshRelatedParams)
                    {
                        if (!p.IsGood && p.ReadCommand != null)
                        {
                            try
                            {
                                HartError error = HartHelper.HART.OnlineHartDDDevice.SendCommand(p.ReadCommand, p.ReadCommand.GetRequestData());
                                if (error.IsNoError && p.IsGood)
                                {
                                    if (p.Name.Equals("SensorType01", StringComparison.OrdinalIgnoreCase))
                                    {
                                        sensorClass01 = hTempDevice.SensorClassType01;
                                    }
                                    if (p.Name.Equals("SensorType02", StringComparison.OrdinalIgnoreCase))
                                    {
                                        sensorClass02 = hTempDevice.SensorClassType02;
                                    }

                                    // Only refresh-related parameters go through the 2-wire
                                    // adjustment; the unit-related pass below re-reads values
                                    // only.
                                    SetSensorTo2WireProc(p);
                                }
                                else
                                {
                                    BackUpAsyncRead(p);
                                }
                            }
                            catch (HartException hException)
                            {
                                BackUpAsyncRead(p);
                            }
                        }
                    }
                }
            }

            // Same read-or-queue handling as above, for parameters whose units follow the written
            // one.
            if (param.UnitRelatedParams != null && param.UnitRelatedParams.Count > 0)
            {
                if (param.UnitRelatedParams != null)
                {
                    foreach (Param p in param.UnitRelatedParams)
                    {
                        if (!p.IsGood && p.ReadCommand != null)
                        {
                            try
                            {
                                HartError error = HartHelper.HART.OnlineHartDDDevice.SendCommand(p.ReadCommand, p.ReadCommand.GetRequestData());
                                if (error.IsNoError && p.IsGood)
                                {
                                    if (p.Name.Equals("SensorType01", StringComparison.OrdinalIgnoreCase))
                                    {
                                        sensorClass01 = hTempDevice.SensorClassType01;
                                    }
                                    if (p.Name.Equals("SensorType02", StringComparison.OrdinalIgnoreCase))
                                    {
                                        sensorClass02 = hTempDevice.SensorClassType02;
                                    }
                                }
                                else
                                {
                                    BackUpAsyncRead(p);
                                }
                            }
                            catch (HartException hException)
                            {
                                BackUpAsyncRead(p);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region 内容过滤

        /// <summary>
        /// Returns one page of the filtered rows, or null when the page starts at or past the end.
        /// With 8 items per page and 19 rows, page 2 starts at index 16 and holds 3 rows; page 3
        /// starts at 24, gives a negative count and returns null.
        /// </summary>
        private List<HartItemInfo> PageList_GetPageData(int pageIndex)
        {
            List<HartItemInfo> result = null;
            List<HartItemInfo> curRange = ilist;
            int itemIndex = pageIndex * pageList.ItemsPerPage;
            int recordN = curRange.Count;

            int count = ((itemIndex + pageList.ItemsPerPage) > recordN) ? (recordN - itemIndex) : pageList.ItemsPerPage;

            if (itemIndex < curRange.Count && count > 0)
            {
                result = curRange.GetRange(itemIndex, count);
            }

            return result;
        }

        /// <summary>
        /// Maps the four known classes to the names used in parameter tags; any other class gives
        /// an empty string.
        /// </summary>
        private static String GetSensorClassStr(SensorClass type)
        {
            String result = String.Empty;
            switch (type)
            {
                case SensorClass.Ohm:
                    result = "Ohm";
                    break;
                case SensorClass.RTD:
                    result = "RTD";
                    break;
                case SensorClass.mV:
                    result = "mV";
                    break;
                case SensorClass.TC:
                    result = "TC";
                    break;
            }


            return result;
        }

        #endregion

        #region OnDrawItem

        /// <summary>
        /// Draws one row as its DD label plus a value text chosen by parameter type. Enumerations
        /// are translated, dates reformatted, floats and doubles formatted to 6, and the
        /// temperature property values turned into names through the device. Values that fail to
        /// parse are shown unchanged. Rows with no parameter, or marked as menus, get only a label
        /// and an arrow.
        /// </summary>
        private void PageList_OnDrawItem(Graphics g, HartItemInfo obj, Rectangle itemRect, Font textFont, Brush textBrush)
        {
            String label = HartUtils.GetDDLabel(obj.Label.Trim());
            String strValue = String.Empty;
            if (!obj.IsMenu && obj.Tag != null)
            {
                Param param = (Param)obj.Tag;
                strValue = param.ToString();
                if (strValue == null) strValue = String.Empty;
                strValue = strValue.TrimEnd();

                if (param is EnumParam || param is PropertyEnumParam)
                {
                    strValue = HartUtils.GetDDLabel(strValue);
                }
                else if (param as DateParam != null)
                {
                    try
                    {
                        strValue = new DateTimeEx(DateTime.Parse(strValue)).ToDateString();
                    }
                    catch
                    { }
                }
                else if (param is SingleParam || param is DoubleParam)
                {
                    try
                    {
                        double Value = double.Parse(param.ToString());
                        strValue = TextFormat.Format(Value,6);
                    }
                    catch { }
                }
                else if (param is PropertyParam)
                {
                    if ((param as PropertyParam).Value != null)
                    {
                        if (param.Name.Equals("SensorType01", StringComparison.OrdinalIgnoreCase))
                        {
                            strValue = hTempDevice.GetSensorName(1, (byte)(param as PropertyParam).Value);
           
                        }
                        else if (param.Name.Equals("SensorType02", StringComparison.OrdinalIgnoreCase))
                        {
                            strValue = hTempDevice.GetSensorName(2, (byte)(param as PropertyParam).Value);
                   
                        }
                        else if (param.Name.Equals("Wires01", StringComparison.OrdinalIgnoreCase) || param.Name.Equals("Wires02", StringComparison.OrdinalIgnoreCase))
                        {
                            strValue = hTempDevice.GetWiresName((byte)(param as PropertyParam).Value);   
                        }
                        else if (param.Name.Equals("CJCType01", StringComparison.OrdinalIgnoreCase))
                        {
                            strValue = hTempDevice.GetCJCTypeName(1, (byte)(param as PropertyParam).Value); 
                        }
                        else if (param.Name.Equals("CJCType02", StringComparison.OrdinalIgnoreCase))
                        {
                            strValue = hTempDevice.GetCJCTypeName(2, (byte)(param as PropertyParam).Value);                           
                        }
                        else if (param.Name.Equals("CJCUnit01", StringComparison.OrdinalIgnoreCase) || param.Name.Equals("CJCUnit02", StringComparison.OrdinalIgnoreCase))
                        {
                            strValue = hTempDevice.GetCJCUnitName((byte)(param as PropertyParam).Value); 
                        }
                        else if (param.Name.Equals("SensorUnit01", StringComparison.OrdinalIgnoreCase) || param.Name.Equals("SensorUnit02", StringComparison.OrdinalIgnoreCase))
                        {
                            // When the device has no name for the unit code, the code is parsed
                            // from the parameter's text and looked up in the system unit table
                            // instead.
                            strValue = hTempDevice.GetSensorUnitName((byte)(param as PropertyParam).Value);
                            if (String.IsNullOrEmpty(strValue))
                            {
                                strValue = HUnitMaps.GetSystemUnitId(ushort.Parse(param.ToString())).Name;
                            }                           
                        }
                        else if (param.Name.Equals("SensorStatus01", StringComparison.OrdinalIgnoreCase) || param.Name.Equals("SensorStatus02", StringComparison.OrdinalIgnoreCase))
                        {
                            strValue = hTempDevice.GetSensorStatusName((byte)(param as PropertyParam).Value); 
                        }
                    }
                }

                // The last argument is true when a whole further row still fits below this one
                // inside the grid.
                HartUIHelper.DrawNormalItem(g, itemRect, label, String.Empty, String.Empty, strValue, obj.IsCanEdit, param.Storeage == StoreType.Volatile, itemRect.Bottom <= (pageList.Height - itemRect.Height));

                if (obj.IsCanEdit)
                {
                    // An 18x36 arrow at the right edge, centred vertically. For a 75-pixel row at
                    // top 120, the top is 120 + (75-36)/2 = 139, using integer division.
                    Rectangle arrowRectangle = new Rectangle(itemRect.Right - 18, itemRect.Top + (itemRect.Height - 36) / 2, 18, 36);
                    GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.General.DetailArrow, arrowRectangle, SOLVIZA.Windows.Forms.Alignment.Middle | Alignment.Right);
                }
            }
            else
            {
                HartUIHelper.DrawNormalItem(g, itemRect, label, null, null, null, true, false, itemRect.Bottom <= (pageList.Height - itemRect.Height));
                Rectangle arrowRectangle = new Rectangle(itemRect.Right - 18, itemRect.Top + (itemRect.Height - 36) / 2, 18, 36);
                GraphicsHelper.DrawImageWithDefaultColorKey(g, ImagesManager.General.DetailArrow, arrowRectangle, SOLVIZA.Windows.Forms.Alignment.Middle | Alignment.Right);
            }
        }
        #endregion

        /// <summary>
        /// After a failed write, re-reads the parameter synchronously so the list shows the
        /// device's actual value, queueing an async read when that read fails. It then shows the
        /// error. An error without a message is described from the write command's response code,
        /// with the Asterisk icon for error codes and Warning otherwise. An error with a message
        /// uses the mapped text or the raw message, with its own warning flag choosing the icon.
        /// </summary>
        private void ManageWritingError(HartError error, Param param)
        {
            if (param != null && param.ReadCommand != null)
            {
                HartError newError = null;
                try
                {
                    // A HartException here leaves newError null, which sends the parameter to the
                    // async read below.
                    newError = HartHelper.HART.OnlineHartDDDevice.SendCommand(param.ReadCommand, null);
                }
                catch (HartException)
                {
                }
                if (newError != null && newError.IsNoError && param.IsGood)
                {
                    _HartNoResponse = 0;
                    if (param.Name.Equals("SensorType01", StringComparison.OrdinalIgnoreCase))
                    {
                        sensorClass01 = hTempDevice.SensorClassType01;
                    }
                    if (param.Name.Equals("SensorType02", StringComparison.OrdinalIgnoreCase))
                    {
                        sensorClass02 = hTempDevice.SensorClassType02;
                    }
                }
                else
                {
                    BackUpAsyncRead(param);
                }
            }

            if (error != null)
            {
                if (String.IsNullOrEmpty(error.Message))
                {
                    ResponseCode responseCode = HartHelper.HART.OnlineHartDDDevice.GetResponseCode(error, param.WriteCommand);
                    string message = HartUtils.GetErrorMessage(HartHelper.HART.OnlineHartDDDevice, error, param.WriteCommand);

                    GlobalPopupManager.ShowMessagePopup(string.IsNullOrEmpty(message) ? responseCode.Description : message, StringsManager.GetString("HART"), MessageBoxButtons.OK, responseCode.CodeType == ResponseCodeClass.Error ? MessageBoxIcon.Asterisk : MessageBoxIcon.Warning);
                }
                else
                {
                    string message = HartUtils.GetErrorMessage(error);
                    GlobalPopupManager.ShowMessagePopup(string.IsNullOrEmpty(message) ? error.Message : message, StringsManager.GetString("HART"), MessageBoxButtons.OK, error.IsWarning ? MessageBoxIcon.Warning : MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// Queues a background read of the parameter on the shared worker, with the same arguments
        /// that InitializePages uses. Parameters without a read command are ignored.
        /// </summary>
        protected void BackUpAsyncRead(Param p)
        {
            if (p != null && p.ReadCommand != null)
            {
                XAsyncCall call = new XAsyncCall(p.Name, GetProcessValueTextNew, p.Storeage == StoreType.Volatile ? -1 : 1, null);
                SOLVIZA.Module.ElectricM.Hart.HartService.Entity.AsyncWorker.Add(call);
            }
        }

        /// <summary>
        /// Raised on the worker thread, so all of its work is marshalled to the UI thread. It
        /// recounts the rows, because a sensor type or its related parameters may have changed,
        /// closes the splash popup, and reports the recorded exception. A HartException, whether
        /// direct or wrapped as the inner exception, goes through ManageWritingError; any other
        /// exception is shown with its type name as the title.
        /// </summary>
        private void SensorSettingFinished(Param param)
        {
            XmasCE.OS.UIHelper.UIThread(this, () =>
                {
                    pageList.TotalItemCount = ilist.Count;
                    UpdatePageControls();

                    GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
                    _showSplashingPopup = false;

                    if (writeSensorSettingException != null)
                    {
                        if (writeSensorSettingException is HartException)
                        {
                            HartError error = (writeSensorSettingException as HartException).Error;
                            ManageWritingError(error, param);
                        }
                        else if (writeSensorSettingException.InnerException != null && writeSensorSettingException.InnerException is HartException)
                        {
                            HartError error = (writeSensorSettingException.InnerException as HartException).Error;
                            ManageWritingError(error, param);
                        }
                        else
                        {
                            GlobalPopupManager.ShowMessagePopup(writeSensorSettingException.Message, writeSensorSettingException.GetType().ToString(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }

                    // Cleared last, after the error popup call.
                    isWriting = false;
                });
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Recounts the rows and, if a write is still in progress, closes the splash popup so
            // it does not outlive the form.
            pageList.TotalItemCount = ilist.Count;
            UpdatePageControls();
            if (this._showSplashingPopup)
            {
                GlobalPopupManager.CloseSplashingPopup(_WritingPopupID);
            }

            base.OnClosing(e);
        }

        private void lblPageNo_Tapped(object sender, EventArgs e)
        {
            // The prompt is limited to 1 through the page count and is shown 1-based; the chosen
            // number is converted back to a zero-based index.
            using (NewNumericBox input = new NewNumericBox(1, pageList.TotalPageCount, 1, null))
            {
                input.Style = TextStyle.Numeric;
                input.Value = pageList.CurrentPageIndex + 1;
                input.Title = StringsManager.GetString("PageNumber");

                if (input.ShowDialog() == DialogResult.OK)
                {
                    pageList.SetCurrentPage(int.Parse(input.ValueText) - 1);
                }
            }
        }

        private void btnPagePre_Tapped(object sender, EventArgs e)
        {
            pageList.SetCurrentPage(pageList.CurrentPageIndex - 1);
        }

        private void btnPageNext_Tapped(object sender, EventArgs e)
        {
            pageList.SetCurrentPage(pageList.CurrentPageIndex + 1);
        }

        /// <summary>
        /// With more than five pages, the page label and the arrow buttons replace the indicator.
        /// For example, 6 pages show "x/6" with arrows, and 5 show five indicator marks. The
        /// current page is then reloaded, so a changed row count is drawn at once.
        /// </summary>
        private void UpdatePageControls()
        {
            ucButton btnPre = this.btnPagePre;
            ucButton btnNext = this.btnPageNext;

            this.lblPageNo.Visible = pageList.TotalPageCount > 5;
            btnNext.Visible = this.lblPageNo.Visible;
            btnPre.Visible = this.lblPageNo.Visible;

            this.ucPageIndicator.Visible = pageList.TotalPageCount <= 5;
            this.ucPageIndicator.TotalPageNo = pageList.TotalPageCount;

            pageList.UpdateCurrentPage();
        }

        /// <summary>
        /// Places the grid alone in keyboard row 0, and the previous button, page label and next
        /// button in columns 0 to 2 of row 1.
        /// </summary>
        protected override void SetKeyboardFunctions()
        {
            this.pageList.SetSelectedFeatures(0, 0);
            
            this.btnPagePre.SetSelectedFeatures(1, 0);
            this.lblPageNo.SetSelectedFeatures(1, 1);
            this.btnPageNext.SetSelectedFeatures(1, 2);

            base.SetKeyboardFunctions();
        }
    }
}
