/*
 * Shows one HART device under test during a sensor trim: its live measured value, its unit, the
 * allowed trim range and the loop current of the current electrical channel. The constructor
 * builds the labels and lays them out for the default style. InitializeControl then picks a
 * pressure, flow or other (temperature) path from the online device. That path queues read tasks
 * on the shared HartService AsyncWorker; each task runs GetProcessValueText, which sends the
 * parameter's read command and writes the result into the label passed as user data. A
 * process-value event from ElectricityM's current channel refreshes the loop-current label, and
 * the Disposed handler undoes that subscription and clears the worker queue.
 */
namespace SOLVIZA.UI.HART.Components
{
    using System;
    using SOLVIZA.Core;
    using SOLVIZA.Windows.Forms;
    using XmasCE.IO.Log;
    using System.Drawing;
    using XmasCE.OS;
    using XmasCE.OS.Async;
    using SOLVIZA.Resources;
    using SOLVIZA.FieldBus.HART;
    using SOLVIZA.FieldBus.HARTDD.Parser.Common;
    using SOLVIZA.Module.ElectricM;
    using SOLVIZA.Module.ElectricM.Hart;
    using XmasCE.Application.Core;
    using SOLVIZA.Module.BaseChannels;
    using SOLVIZA.Module.Base;
    using SOLVIZA.FieldBus.HART.Device;
    using SOLVIZA.UI.HART.Service;

    /// <summary>
    /// DUT通道控件：显示传感器调整时被测设备的测量值、单位、调整范围及回路电流
    /// </summary>
    public class ucSensorTrimDUTChannelControl : ucUserControl
    {
        #region 控件定义
        protected ucLabel lblChOptions;
        public ucNumericLabel lblValue;
        protected ucLabel lblUnit;
        protected ucLabel lblLoopCurrentValue;
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region 字段定义
        /// <summary>
        /// Used only by the temperature path to choose between the SensorValue01 and SensorValue02
        /// parameters.
        /// </summary>
        protected TrimType trimType;
        protected string limitUnitString;
        /// <summary>
        /// Counts consecutive NO_RESPONSE_FRAME replies in GetProcessValueText; any good reply
        /// resets it to 0.
        /// </summary>
        private int _HartNoResponse = 0;
        /// <summary>
        /// RelayOut reads this value in the constructor, so a new control starts in the ZeroScreen
        /// layout.
        /// </summary>
        private DUTChannelStyle _Style = DUTChannelStyle.ZeroScreen;
        private Module.ElectricM.Channels.EMHartChannel hartChannel = null;
        private FieldBus.HART.Hart _hart = null;
        /// <summary>
        /// Decimal places for lblValue; while it is below zero, GetProcessValueText shows "-----"
        /// instead of a number.
        /// </summary>
        private int _Decimal = -1;

        /// <summary>
        /// When set, the unit label shows this unit's name, the range text gets it as a suffix, and
        /// no unit read task is queued.
        /// </summary>
        private Unit conformTrimUnit = null;
        /// <summary>
        /// Taken from the HART service's online device whenever HartChannel is assigned; every
        /// InitializeControl branch depends on it.
        /// </summary>
        protected FieldBus.HARTDD.HartDDDevice targetDevice = null;
        #endregion

        #region 接口属性
        public DUTChannelStyle Style
        {
            get { return _Style; }
            // Changing the style re-applies the matching layout at once.
            set
            {
                _Style = value;
                RelayOut();
            }
        }

        internal Module.ElectricM.Channels.EMHartChannel HartChannel
        {
            get { return hartChannel; }
            // The assigned channel is only stored; the Hart instance and target device always come
            // from HartService.Entity, replacing any value set through the Hart property.
            set
            {
                hartChannel = value;
                _hart = Module.ElectricM.Hart.HartService.Entity.HART;
                targetDevice = _hart.OnlineHartDDDevice;
            }
        }

        public FieldBus.HART.Hart Hart
        {
            get { return _hart; }
            set { _hart = value; }
        }

        public int Decimal
        {
            get { return _Decimal; }
            set { _Decimal = value; }
        }

        public Unit ConformTrimUnit
        {
            get { return conformTrimUnit; }
            // A null assignment is ignored, so once set, the unit and lblUnit text cannot be
            // cleared through this property.
            set
            {
                if (value != null)
                {
                    conformTrimUnit = value;
                    lblUnit.Text = conformTrimUnit.Name;
                }
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// Fonts set here for lblValue and lblUnit are later replaced by RelayOut; for example,
        /// lblValue goes from Arial 51 to Arial 70.
        /// </summary>
        public ucSensorTrimDUTChannelControl()
        {
            this.InitializeComponent();

            this.Border = false;
            this.BottomBorder = true;
            lblUnit.FormatTextAsPUnit = true;
            lblChOptions.FormatTextAsRange = true;

            lblUnit.Font = new Font("Arial", 22);
            lblChOptions.Font = new Font("Arial", 16);
            lblValue.Font = new Font("Arial", 51);
            lblLoopCurrentValue.Font = ThemesManager.Theme.SVVerySmallFont;

            // This runs after InitializeComponent has set the size to 480x280, because RelayOut
            // derives label positions from Height.
            RelayOut();

            // The handler has to detach from the electrical channel event; if it did not, the
            // event would keep calling into a disposed control.
            this.Disposed += new EventHandler(ucSensorTrimDUTChannelControl_Disposed);
        }
        /// <summary>
        /// Unsubscribes from whichever channel is current at dispose time. The worker queue, filled
        /// by the Initial...MainParam methods, is cleared only when a HART channel was assigned.
        /// </summary>
        void ucSensorTrimDUTChannelControl_Disposed(object sender, EventArgs e)
        {
            Module.ElectricM.ElectricityM.Entity.CurrentChannel.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(MeasurementChannel_OnProcessValueChanged);
            if (HartChannel != null)
            {
                HartService.Entity.AsyncWorker.ClearList();
            }
        }
        /// <summary>
        /// HartChannel is assigned first so that _hart and targetDevice exist. ConformTrimUnit
        /// comes last, and a non-null unit overwrites lblUnit's design text.
        /// </summary>
        public ucSensorTrimDUTChannelControl(Service.TrimType type, Module.ElectricM.Channels.EMHartChannel channel, Unit trimUnit)
            : this()
        {
            this.HartChannel = channel;
            trimType = type;
            ConformTrimUnit = trimUnit;
        }

        #endregion

        #region 设计器生成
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
            this.lblChOptions = new ucLabel();
            this.lblValue = new ucNumericLabel();
            this.lblUnit = new ucLabel();
            this.lblLoopCurrentValue = new ucLabel();
            this.SuspendLayout();
            // 
            // lblChOptions
            // 
            this.lblChOptions.Alignment = Alignment.TopLeft;
            this.lblChOptions.Location = new Point(3, 3);
            this.lblChOptions.Name = "lblChOptions";
            this.lblChOptions.Size = new Size(300, 50);
            this.lblChOptions.TabIndex = 2;
            this.lblChOptions.TextImageRelationStyle = TextImageRelationStyle.ImageBeforeText;
            // 
            // lblValue
            // 
            this.lblValue.Alignment = Alignment.CenterLeft;
            this.lblValue.Location = new Point(180, 99);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new Size(300, 130);
            this.lblValue.TabIndex = 6;
            this.lblValue.Text = "0.0000";
            this.lblValue.TextImageRelationStyle = TextImageRelationStyle.Overlay;
            // 
            // lblUnit
            // 
            this.lblUnit.Alignment = Alignment.TopLeft;
            this.lblUnit.Location = new Point(287, 2);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new Size(180, 50);
            this.lblUnit.TabIndex = 5;
            this.lblUnit.Text = "Unit";
            this.lblUnit.TextImageRelationStyle = TextImageRelationStyle.ImageBeforeText;
            // 
            // lblLoopCurrentValue
            // 
            this.lblLoopCurrentValue.Alignment = Alignment.CenterLeft;
            this.lblLoopCurrentValue.Location = new Point(10, 229);
            this.lblLoopCurrentValue.Name = "lblLoopCurrentValue";
            this.lblLoopCurrentValue.Size = new Size(155, 50);
            this.lblLoopCurrentValue.TabIndex = 18;
            this.lblLoopCurrentValue.Text = "000.0000 mA";
            this.lblLoopCurrentValue.TextImageRelationStyle = TextImageRelationStyle.Overlay;
            // 
            // ucSensorTrimDUTChannelControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.lblChOptions);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.lblLoopCurrentValue);
            this.Name = "ucSensorTrimDUTChannelControl";
            this.Size = new Size(480, 280);
            this.ResumeLayout(false);
        }
        #endregion

        #region 方法
        /// <summary>
        /// Returns false, leaving Decimal at 4, when no channel or online device is present.
        /// Otherwise it returns the chosen branch's result and (re)subscribes to the loop-current
        /// event.
        /// </summary>
        public bool InitializeControl(string[] trimInfo)
        {
            bool result = false;
            // 4 is the fallback; it is replaced by the channel's decimals when a channel and
            // device are present.
            Decimal = 4;
            if ((HartChannel != null) && (targetDevice != null))
            {
                Decimal = HartChannel.Decimals;
                lblChOptions.Image = ImagesManager.Channel.Hart_Active;
                // A device counts as pressure when its category is Pressure or the service's PV
                // unit is a PressureUnit. A Flow-category device then goes to the flow branch, and
                // every other device goes to the sensor-value branch.
                if (targetDevice.DeviceCategory == FieldBus.HART.Common.HDeviceCategory.Pressure || HartService.Entity.PVUnit is PressureUnit)
                {
                    result = InitialPressureDeviceMainParam(trimInfo);
                }
                else
                    if (targetDevice.DeviceCategory == FieldBus.HART.Common.HDeviceCategory.Flow)
                    {
                        result = InitialFlowDeviceMainParam(trimInfo);
                    }
                    else
                    {
                        result = InitialTemperatureDeviceMainParam(trimInfo);   //其它类型
                    }
                // Removing before adding keeps the handler attached once, so calling
                // InitializeControl again does not make one event refresh the label twice.
                ElectricityM.Entity.CurrentChannel.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(MeasurementChannel_OnProcessValueChanged);
                ElectricityM.Entity.CurrentChannel.OnProcessValueChanged += new OnProcessValueChangedEventHandler(MeasurementChannel_OnProcessValueChanged);
            }

            return result;
        }

        /// <summary>
        /// Event callbacks are marshalled through UIHelper.UIThread; the second delegate passed to
        /// it removes this handler from the current channel.
        /// </summary>
        private void MeasurementChannel_OnProcessValueChanged(IChannel sender)//主通道刷新Loop电流
        {
            UIHelper.UIThread(this,
                delegate()
                {
                    // The label reads the current channel again instead of using sender; if that
                    // channel is not an EMHartChannel, it shows "------".
                    Module.ElectricM.Channels.ElectricMChannel ch = Module.ElectricM.ElectricityM.Entity.CurrentChannel;//直接调主刷新电气源值
                    if (ch is Module.ElectricM.Channels.EMHartChannel)
                    {
                        Module.ElectricM.Channels.EMHartChannel hartch = (ch as Module.ElectricM.Channels.EMHartChannel);
                        lblLoopCurrentValue.Text = hartch.LoopCurrentText + " " + ElectricUnit.mA.ToString();
                    }
                    else
                        lblLoopCurrentValue.Text = "------";
                },
                delegate() { Module.ElectricM.ElectricityM.Entity.CurrentChannel.OnProcessValueChanged -= new OnProcessValueChangedEventHandler(MeasurementChannel_OnProcessValueChanged); }
                );
        }
        /// <summary>
        /// Only the two listed styles change the layout; any other value just suspends and resumes
        /// layout.
        /// </summary>
        private void RelayOut()
        {
            this.SuspendLayout();
            switch (Style)
            {
                case DUTChannelStyle.ZeroScreen:
                    {
                        this.Width = 480;
                        lblChOptions.Visible = true;

                        lblValue.Alignment = Alignment.CenterLeft; lblValue.Size = new Size(420, 130);
                        // With the 280-pixel height, lblValue's top is 140 - 45 = 95. The unit
                        // label then sits at x = 480 - 200 - 40 = 240 and y = (95 + 3) / 2 = 49.
                        lblValue.Location = new Point(0, (this.Height / 2) - (45));
                        lblValue.Font = new Font("Arial", 70);

                        lblUnit.Alignment = Alignment.CenterLeft;
                        // With the 155x50 loop label this gives (315, 220), its bottom-right
                        // corner inset by 10 pixels.
                        lblLoopCurrentValue.Location = new Point(this.Width - lblLoopCurrentValue.Width - 10, this.Height - lblLoopCurrentValue.Height - 10);
                        lblLoopCurrentValue.Alignment = Alignment.CenterLeft;
                        lblUnit.Size = new Size(200, 50); lblUnit.Location = new Point(this.Width - lblUnit.Width - 40, (lblValue.Top + lblChOptions.Top) / 2);
                        lblUnit.Font = new Font("Arial", 22);
                        this.BottomBorder = true;
                    }
                    break;

                case DUTChannelStyle.withoutRefChannel:
                    {
                        this.Width = 480;
                        lblChOptions.Location = new Point(2, 2); lblChOptions.Visible = true;
                        lblValue.Alignment = Alignment.CenterLeft; lblValue.Size = new Size(420, 130);
                        // Here lblValue's top is 140 - 40 = 100. With lblChOptions at y = 2, the
                        // unit label lands at y = 51 and x = 480 - 220 - 40 = 220; the loop label
                        // lands at (305, 210).
                        lblValue.Location = new Point(0, (this.Height / 2) - (40));
                        lblValue.Font = new Font("Arial", 70);
                        lblUnit.Alignment = Alignment.CenterLeft;
                        lblUnit.Font = new Font("Arial", 22);
                        lblUnit.Size = new Size(220, 50); lblUnit.Location = new Point(this.Width - lblUnit.Width - 40, (lblValue.Top + lblChOptions.Top) / 2);
                        lblLoopCurrentValue.Location = new Point(this.Width - lblLoopCurrentValue.Width - 20, this.Height - lblLoopCurrentValue.Height - 20);
                        lblLoopCurrentValue.Alignment = Alignment.CenterLeft;

                        // This style turns off the bottom border and its image, unlike ZeroScreen,
                        // which turns the border on.
                        this.BottomBorder = false;
                        this.BottomLineImage = null;
                    }
                    break;
            }
            this.ResumeLayout();
        }

        /// <summary>
        /// 初始化压力类型设备主变量
        /// </summary>
        protected bool InitialPressureDeviceMainParam(string[] trimInfo)
        {
            const int pvIndex = -1;
            const int unitIndex = 1;
            bool result = true;
            // Old read tasks are removed first so that only this control's tasks are queued.
            HartService.Entity.AsyncWorker.ClearList();
            // The range text is built before the PV lookup, so it still shows when the method
            // later returns false.
            ManageTrimInfo(trimInfo);

            Param param = SOLVIZA.FieldBus.HARTDD.Parser.Common.Param.Find(_hart.OnlineHartDDDevice.ParamList, "PV");
            if (param == null) return false;
            // The index values (-1 here and 1 for the unit) go to XAsyncCall unchanged. The
            // lblValue user data is what lets GetProcessValueText parse and format the reading.
            XAsyncCall pvTask = new XAsyncCall(param, GetProcessValueText, pvIndex, lblValue);
            HartService.Entity.AsyncWorker.Add(pvTask);//测量值任务添加到队列启动

            // The unit is read from the device only when no trim unit was supplied and the PV has
            // no constant unit; a constant unit is shown trimmed.
            if (ConformTrimUnit == null)
            {
                //判断是不是恒定单位
                if (string.IsNullOrEmpty(param.ConstantUnit))
                {
                    // A missing PVUnit parameter returns false, but the PV task already queued
                    // stays in the worker list.
                    Param unitParam = SOLVIZA.FieldBus.HARTDD.Parser.Common.Param.Find(_hart.OnlineHartDDDevice.ParamList, "PVUnit");
                    if (unitParam == null) return false;
                    XAsyncCall unitTask = new XAsyncCall(unitParam, GetProcessValueText, unitIndex, lblUnit);
                    HartService.Entity.AsyncWorker.Add(unitTask);//单位任务添加到队列启动
                }
                else
                {
                    lblUnit.Text = param.ConstantUnit.Trim();
                }
            }
            return result;
        }

        /// <summary>
        /// 初始化流量类型设备主变量
        /// </summary>
        protected bool InitialFlowDeviceMainParam(string[] trimInfo)
        {
            bool result = true;
            // Flow devices never call ManageTrimInfo, so lblChOptions keeps its existing text.
            HartService.Entity.AsyncWorker.ClearList();

            Param param = SOLVIZA.FieldBus.HARTDD.Parser.Common.Param.Find(_hart.OnlineHartDDDevice.ParamList, "PV");
            Param unitParam = SOLVIZA.FieldBus.HARTDD.Parser.Common.Param.Find(_hart.OnlineHartDDDevice.ParamList, "PVUnit");
            // PV and PVUnit are the defaults; the service's ProccessItem switches both to the SV,
            // TV or FV pair. For example, FV reads "FV" with unit "FVUnit".
            if (HartService.Entity.ProccessItem == HartProcessItem.SV)
            {
                param = SOLVIZA.FieldBus.HARTDD.Parser.Common.Param.Find(_hart.OnlineHartDDDevice.ParamList, "SV");
                unitParam = SOLVIZA.FieldBus.HARTDD.Parser.Common.Param.Find(_hart.OnlineHartDDDevice.ParamList, "SVUnit");
            }
            else if (HartService.Entity.ProccessItem == HartProcessItem.TV)
            {
                param = SOLVIZA.FieldBus.HARTDD.Parser.Common.Param.Find(_hart.OnlineHartDDDevice.ParamList, "TV");
                unitParam = SOLVIZA.FieldBus.HARTDD.Parser.Common.Param.Find(_hart.OnlineHartDDDevice.ParamList, "TVUnit");
            }
            else if (HartService.Entity.ProccessItem == HartProcessItem.FV)
            {
                param = SOLVIZA.FieldBus.HARTDD.Parser.Common.Param.Find(_hart.OnlineHartDDDevice.ParamList, "FV");
                unitParam = SOLVIZA.FieldBus.HARTDD.Parser.Common.Param.Find(_hart.OnlineHartDDDevice.ParamList, "FVUnit");
            }

            // Only the value parameter is required; a missing unit parameter matters only when the
            // unit must be read.
            if (param == null) return false;
            XAsyncCall pvTask = new XAsyncCall(param, GetProcessValueText, -1, lblValue);
            HartService.Entity.AsyncWorker.Add(pvTask);//测量值任务添加到队列启动

            if (ConformTrimUnit == null)
            {
                //判断是不是恒定单位
                if (string.IsNullOrEmpty(param.ConstantUnit))
                {
                    if (unitParam == null) return false;
                    XAsyncCall unitTask = new XAsyncCall(unitParam, GetProcessValueText, 1, lblUnit);
                    HartService.Entity.AsyncWorker.Add(unitTask);//单位任务添加到队列启动
                }
                else
                {
                    lblUnit.Text = param.ConstantUnit.Trim();
                }
            }
            return result;
        }

        /// <summary>
        /// 初始化温度类型设备主变量
        /// </summary>
        protected bool InitialTemperatureDeviceMainParam(string[] trimInfo)
        {
            bool result = false;
            string identifier = string.Empty;
            // Any trim type not listed leaves the identifier empty, and the method then returns
            // true only if Find still yields a parameter.
            switch (trimType)
            {
                case TrimType.Low_Trim:
                case TrimType.High_Trim:
                case TrimType.SinglePoint_Sensor01:
                    identifier = "SensorValue01";
                    break;

                case TrimType.Low_Sensor02Trim:
                case TrimType.High_Sensor02Trim:
                case TrimType.SinglePoint_Sensor02:
                    identifier = "SensorValue02";
                    break;
            }
            // The queue is cleared before the lookup, so a failed lookup leaves no read task
            // running for this control.
            HartService.Entity.AsyncWorker.ClearList();
            Param param = SOLVIZA.FieldBus.HARTDD.Parser.Common.Param.Find(_hart.OnlineHartDDDevice.ParamList, identifier);
            if (param != null)
            {
                XAsyncCall pvTask = new XAsyncCall(param, GetProcessValueText, -1, lblValue);
                HartService.Entity.AsyncWorker.Add(pvTask);//测量值任务添加到队列启动

                // Unlike the pressure path, range text is set only after the sensor parameter is
                // found.
                ManageTrimInfo(trimInfo);
                result = true;
            }
            return result;
        }
       
        /// <summary>
        /// 管理辅助调整信息
        /// </summary>
        /// <param name="trimInfo"></param>
        private void ManageTrimInfo(string[] trimInfo)
        {
            // A null array shows the localized failure text whatever the device type is.
            if (trimInfo == null)
            {
                lblChOptions.Text = StringsManager.GetString("HART_Sensor_Trim_Info_Failed");
            }
            else
            {
                // Temperature transmitters pick the range format from their trim-info mode; a mode
                // that matches no case leaves the label unchanged.
                HartTemperatureTransmitterDevice temperature = targetDevice as HartTemperatureTransmitterDevice;
                if (temperature != null)//温度类型
                {
                    switch (temperature.DeviceTrimInfoMode)
                    {
                        case TrimInfoMode.Unknown:
                            lblChOptions.Text = StringsManager.GetString("HART_Sensor_Trim_Info_Failed");
                            break;
                        case TrimInfoMode.TwoPointRangeTrim:
                            ManageTwoPointRangeTrimInfo(trimInfo);
                            break;
                        case TrimInfoMode.FourPointRangeTrim:
                            ManageFourPointRangeTrimInfo(trimInfo);
                            break;
                    }
                }
                else if (targetDevice.DeviceCategory == FieldBus.HART.Common.HDeviceCategory.Flow)
                {
                    //无信息
                }
                else
                {
                    // Any device that is neither a temperature transmitter nor a Flow device uses
                    // the two-point format.
                    ManageTwoPointRangeTrimInfo(trimInfo);

                }
            }
        }
        /// <summary>
        /// 管理四点辅助调整信息
        /// </summary>
        /// <param name="trimInfo"></param>
        private void ManageFourPointRangeTrimInfo(string[] trimInfo)
        {
            // Only 4 or 5 entries are accepted, the fifth being an optional extra value; any other
            // length leaves lblChOptions unchanged.
            if (trimInfo.Length == 5 || trimInfo.Length == 4)
            {
                bool isInverse = trimInfo.Length == 5 ? true : false;
                try
                {
                    string maxScaleLow = trimInfo[0];
                    string maxScaleHigh = trimInfo[1];
                    string scaleLow = trimInfo[2];
                    string scaleHigh = trimInfo[3];
                    string tempInverse = string.Empty;
                    if (isInverse)
                    {
                        tempInverse = trimInfo[4];
                    }
                    // Uses entries 0 and 3, so {"-200","850","0","100"} shows "(-200~100)"
                    // followed by the trim unit name, if there is one.
                    string options = string.Format("({0}~{1})", maxScaleLow, scaleHigh);
                    if (ConformTrimUnit != null) options += ConformTrimUnit.Name;
                    lblChOptions.Text = @options;
                }
                catch (Exception)
                {
                    lblChOptions.Text = StringsManager.GetString("HART_Sensor_Trim_Info_Failed");
                }
            }
        }

        /// <summary>
        /// 管理两点辅助调整信息
        /// </summary>
        /// <param name="trimInfo"></param>
        private void ManageTwoPointRangeTrimInfo(string[] trimInfo)
        {
            // 2 or 3 entries are accepted; any other length shows the failure text.
            if (trimInfo.Length == 2 || trimInfo.Length == 3)
            {
                bool isInverse = trimInfo.Length == 3 ? true : false;
                try
                {
                    string maxScaleLow = trimInfo[0];
                    string maxScaleHigh = trimInfo[1];
                    string tempInverse = string.Empty;
                    if (isInverse)
                    {
                        tempInverse = trimInfo[2];
                    }
                    // The second entry comes first, so {"0","100"} shows "(100~0)" plus the trim
                    // unit name.
                    string options = string.Format("({0}~{1})", maxScaleHigh, maxScaleLow);
                    if (ConformTrimUnit != null) options += ConformTrimUnit.Name;
                    lblChOptions.Text = @options;
                }
                catch (Exception)
                {
                    lblChOptions.Text = StringsManager.GetString("HART_Sensor_Trim_Info_Failed");
                }
            }
            else
            {
                lblChOptions.Text = StringsManager.GetString("HART_Sensor_Trim_Info_Failed");
            }
        }
        /// <summary>
        /// 获取测量值显示文本，如果失败显示"----"
        /// </summary>
        public void GetProcessValueText(XAsyncCall call, out XAsyncCallResult callResult)
        {
            // Runs on the AsyncWorker for each queued task. The label to update comes from the
            // call's user data, and it gets "----" whenever no good reply arrives.
            const string NAValue = "----";
            ucLabel control = call.UserData as ucLabel;
            string valueText = NAValue;
            // The result starts as FAULT and becomes OK only after a value for lblValue parses, so
            // a successful unit read still reports FAULT.
            callResult = XAsyncCallResult.FAULT;
            double processValue = 0;
            try
            {
                Param param = (Param)call.Param;
                if (param.ReadCommand != null)
                {
                    HartError error = _hart.OnlineHartDDDevice.SendCommand(param.ReadCommand);
                    // A reply counts only when the command returned no error and the parameter
                    // itself is marked good.
                    if (error.IsNoError && param.IsGood)
                    {
                        _HartNoResponse = 0;
                        valueText = param.ToString().Trim();
                        // Only the value label is parsed and formatted; the unit label gets the
                        // parameter's trimmed text as it is.
                        if (control == lblValue)
                        {
                            processValue = double.Parse(valueText);
                            callResult = XAsyncCallResult.OK;
                            // For example, with Decimal 2 a reading of "12.3456" is passed to
                            // TextFormat.Format(12.3456, 2), while a negative Decimal shows
                            // "-----".
                            if (this._Decimal < 0)
                            {
                                valueText = "-----";
                            }
                            else
                            {
                                valueText = TextFormat.Format(processValue, Decimal);
                            }
                        }
                    }
                    else if (error.ErrorCode == FieldBus.HART.HartErrorCode.NO_RESPONSE_FRAME)
                    {
                        // Other error codes leave the counter unchanged, so only unbroken runs of
                        // missing replies are counted.
                        this._HartNoResponse++;
                        // The offline notification fires exactly when the third consecutive miss
                        // occurs; the fourth and later misses do not fire it again until a good
                        // reply resets the count.
                        if (this._HartNoResponse == 3) Module.ElectricM.Hart.HartService.Entity.TriggerOnNotifyDeviceOfflineEventHandler(Module.ElectricM.Hart.HartService.Entity.HART.OnlineHartDDDevice.DeviceType);
                    }
                }
            }
            catch (HartException)
            {
                callResult = XAsyncCallResult.FAULT;
            }
            finally
            {
                // Runs in finally so the label is updated on every path, including a
                // HartException, and it is marshalled to the UI thread because this method runs on
                // the worker.
                UIHelper.UIThread(this, delegate() { control.Text = valueText; }, delegate() { });
            }
        }
        #endregion
    }
}
