/*
 * Drives one external current clamp over a serial CPPI link and presents it as a measuring
 * channel. DoInitialize moves the device and the host port to the running baud rate and reads the
 * device identity. DoConnect then picks burst auto-upload or polling and starts stabilization.
 * DoOnlineWork runs once per cycle: it fetches a reading and pushes it through range check,
 * filter, tare, optional scaling and statistics in SetProcessValues. A background thread samples
 * the tared value, stored in stabilizingPoint, for stability detection, and DoOfflineWork stops
 * that thread and returns the host port to 4800. The display slot properties rearrange Max, Min
 * and Average depending on whether a transfer function is active.
 */
using SOLVIZA.Core;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.ExternalModules.CurrentClamp;
using SOLVIZA.Module.Functions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using XmasCE.IO.Log;
using XmasCE.Protocols;
using XmasCE.Protocols.Cppi;
using XmasCE.Comm.Dispatcher;

using XmasCE.Comm.Core;
using SOLVIZA.Module.Base;
using System.Reflection;

namespace SOLVIZA.Module.CurrentClamp
{
    /// <summary>
    /// 電流卡連線通道物件
    /// </summary>
    public class CurrentClampModule : CurrentClampChannel, IExternalChannel, IModule
    {
        /// <summary>
        /// Rate used for both the device and the host port while running. DoInitialize switches to
        /// it, and DoOfflineWork sets the host side back to 4800.
        /// </summary>
        public const int RunningBaudRate = 9600;
        /// <summary>
        /// Device address handed to CClampModuleCommands in the constructor for every command it
        /// sends.
        /// </summary>
        public const byte Address = 0x01;     //Address
        /// <summary>
        /// Set by DoConnect to 100 ms when the device accepts auto-upload, and to 330 ms when it
        /// falls back to polling.
        /// </summary>
        private int _runnigPollingInterval;
        /// <summary>
        /// Exposed as MaxFailerCount. It is 35 in burst mode and 3 in polling mode, matching the
        /// interval chosen in DoConnect.
        /// </summary>
        private int _retryCount;
        private StabilzingTask _StabilizingTask;
        /// <summary>
        /// The sampling thread loops only while this field still refers to it. Stop sets the field
        /// to null, which ends the old loop even if Start later creates a new thread.
        /// </summary>
        private Thread _stabilizingUpdateTask;
        private bool stabilizeUpdateThreadRunning;//更新Stabilize取點
        /// <summary>
        /// The sleep period of UpdateSamplePoint. It is also passed as the sample interval to
        /// UpdateMeasureSamples, so stability timing and sampling agree.
        /// </summary>
        private int updateStabilizeInterval;
        /// <summary>
        /// Written by SetProcessValues on the polling side and read by the sampling thread. It
        /// holds the latest in-range tared value and stays NaN until the first such reading.
        /// </summary>
        private float stabilizingPoint;
        /// <summary>
        /// Non-null exactly while scaling is enabled. It is set only by the Scale case of the
        /// feature handler and decides Unit, ItemText and the layout of the display slots.
        /// </summary>
        protected TXferFunction _tXferFunction;
        /// <summary>
        /// Created on first access of ChannelSettings and reused afterwards.
        /// </summary>
        private CurrentClampChannelSettings _channelSettings;

        public int MaxFailerCount
        {
            get { return _retryCount; }
        }

        public int RunningPollingInterval
        {
            get { return _runnigPollingInterval; }
        }

        public void SetModuleStatus(ModuleStatus status)
        {
            this.ModuleStatus = status;

        }

        public bool DoHandShake()
        {
            return true;
        }

        /// <summary>
        /// The order matters: the baud rate is changed first, so that StopBurst and the identity
        /// reads in Initialize travel at the running rate. StopBurst's result is not checked.
        /// </summary>
        public bool DoInitialize()
        {
            this.ChangeBaudRate(RunningBaudRate);
            this.StopBurst();
            return this.Initialize();
        }

        /// <summary>
        /// IsBurst is set before asking the device to auto-upload every 100 ms. If the device
        /// refuses, the channel reverts to polling with a 330 ms interval and 3 retries.
        /// </summary>
        public bool DoConnect()
        {
            this._retryCount = 35;
            this._runnigPollingInterval = 100;
            this.IsBurst = true;
            if (!this.CClampCommands.SetAutoUpload(true, true, false, this._runnigPollingInterval))
            {
                this.IsBurst = false;
                this._retryCount = 3;
                this._runnigPollingInterval = 330;
            }
            // When auto-upload was accepted, GetLiveData reads the last burst telegram rather than
            // sending a live-data request.
            this.Start();
            // Applies the profile configuration; its result is not checked and DoConnect reports
            // success regardless.
            this.SetConfig(this.ProfileConfig);

            return true;
        }

        /// <summary>
        /// One polling cycle. On success it keeps the reading in Livedata, which GetDiagnosisCode
        /// and GetExceptionCode read, and passes RawValue and Value as the raw and trimmed inputs
        /// of SetProcessValues. On failure Livedata keeps the previous reading.
        /// </summary>
        bool IExternalChannel.DoOnlineWork()
        {
            CClampLiveData liveData = new CClampLiveData();

            if (this.GetLiveData(out liveData))
            {
                this.Livedata = liveData;
                this.SetProcessValues(liveData.RawValue, liveData.Value);

                this.TriggerOnProcessValueChanged();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stops stabilization and changes only the host port rate to 4800. No baud rate command is
        /// sent to the device here.
        /// </summary>
        public bool DoOfflineWork()
        {
            this.Stop();

            this.SetCommClientBaudRate(this.CClampCommands.Dispatcher, 4800);
            return true;
        }

        private int _runMode;
        private CClampModuleCommands _cclampCommands;
        private CClampLiveData _liveData;
        private bool _isBurst;

        /// <summary>
        /// GetLiveData passes RunMode == 0 to ReadLastBurstData when reading burst telegrams.
        /// </summary>
        public int RunMode
        {
            get { return _runMode; }
            set { _runMode = value; }
        }

        /// <summary>
        /// Registers the stability check with StabilizationManager and launches the sample thread;
        /// Stop undoes both. Calling Start twice without Stop registers a second task and a second
        /// thread.
        /// </summary>
        public void Start()
        {
            this._StabilizingTask =
                new StabilzingTask(null, new Action(ControllerStabilizingTask));
            StabilizationManager.Entity.Add(this._StabilizingTask);
            stabilizeUpdateThreadRunning = true;
            _stabilizingUpdateTask = new Thread(new ThreadStart(UpdateSamplePoint));
            SOLVIZA.Core.Helper.SetThreadAffinity(_stabilizingUpdateTask);
            _stabilizingUpdateTask.Start();
        }

        /// <summary>
        /// Clearing the flag and the thread field lets UpdateSamplePoint exit after its current
        /// sleep. Stabled is forced false because stability no longer updates.
        /// </summary>
        public void Stop()
        {
            this.Reset();
            this.stabilizeUpdateThreadRunning = false;
            this.Stabled = false;
            StabilizationManager.Entity.Remove(this._StabilizingTask);
            this._stabilizingUpdateTask = null;
        }

        /// <summary>
        /// Invoked by StabilizationManager. Stabled is recomputed from the measure statistics only
        /// while online; when offline it keeps its last value until Stop clears it.
        /// </summary>
        private void ControllerStabilizingTask()
        {
            CurrentClampModule controller = this;
            if (controller.IsOnline)
            {
                if (controller.IsStableRunning)
                {
                    controller.Stabled = controller.MeasureFuncSample.Statistics.StatisticInfo.IsStabled();
                }
                else
                {
                    controller.Stabled = false;
                }
            }
        }

        /// <summary>
        /// Expects at least two values: index 0 is the raw sensor value and index 1 the trimmed
        /// value. An out-of-range trimmed value skips filter, tare, stabilizingPoint and
        /// statistics, and writes only an infinity to the tared and scaled variables.
        /// </summary>
        public override bool SetProcessValues(params double[] processValues)
        {
            if (base.SensorRawVar != null)
                Common.TVar.SetValue(base.SensorRawVar, processValues[0], this.InnerRange.Unit);

            if (base.SensorTrimmedVar != null)
                Common.TVar.SetValue(base.SensorTrimmedVar, processValues[1], this.InnerRange.Unit);

            double value = processValues[1];

            // The range check reads the trimmed variable after it was just set, against Range
            // rather than InnerRange. For example, a trimmed reading above UrvLimit becomes
            // PositiveInfinity and sets IsOverRange.
            if (base.SensorTrimmedVar.Value < this.Range.LrvLimit ||
                base.SensorTrimmedVar.Value > this.Range.UrvLimit)
            {
                value = base.SensorTrimmedVar.Value < this.Range.LrvLimit ?
                    double.NegativeInfinity : double.PositiveInfinity;
                base.IsOverRange = true;
                Common.TVar.SetValue(base.TaredVar, value, this.Range.Unit);
                Common.TVar.SetValue(base.ScaledVar, value, this.Range.Unit);
            }
            else
            {
                base.IsOverRange = false;

                // The filter result depends on InnerRange.Span as well as the value, so filter
                // behaviour follows the inner range of the module.
                if (base.Filter.IsRunning)
                    value = base.Filter.GetFilterResult(value, this.InnerRange.Span);

                Common.TVar.SetValue(base.FilterVar, value, this.InnerRange.Unit);

                if (base.TareFunc.IsRunning)
                    value = base.TareFunc.GetTaredValue(value, this.InnerRange.Unit);

                Common.TVar.SetValue(base.TaredVar, value, this.InnerRange.Unit);
                // The stability point is taken after tare and before scaling, so stability is
                // judged in inner units. This matches the tolerance that the Stable feature
                // derives from InnerRange.Span.
                this.stabilizingPoint = (float)value;

                // Read once into a local, so the whole step uses one function even if the Scale
                // handler replaces the field meanwhile.
                TXferFunction txfer = this.TxferFunc;
                if (txfer != null)
                {
                    value = txfer.GetNominalOutput(value);
                    // The scaled variable keeps the unit set by the Scale handler rather than the
                    // inner unit.
                    Common.TVar.SetValue(base.ScaledVar, value, base.ScaledVar.Unit);
                }
                else
                {
                    Common.TVar.SetValue(base.ScaledVar, value, this.InnerRange.Unit);
                }

                // Statistics are fed the displayed value, which is the scaled value while a
                // transfer function is active, so Max, Min and Average are in displayed units.
                if (this.DataStatisticFunc.IsRunning)
                    this.DataStatisticFunc.AddNewValue(value);
            }

            // Both branches raise these events, so listeners also see over-range infinities.
            base.TriggerOnTaredVarChanged(TaredVar);
            this.TriggerOnProcessValueChanged();

            return true;
        }

        /// <summary>
        /// In burst mode this reads the most recent telegram cached by the asynchronous dispatcher
        /// instead of sending a request. A telegram whose status is not OK falls through to an
        /// empty reading and false. In polling mode a live-data request is sent each call.
        /// </summary>
        public bool GetLiveData(out CClampLiveData liveData)
        {
            if (this.IsBurst)
            {
                iCppiV2Telegram iCppiV2Telegram = (this.CClampCommands.Dispatcher as AsyncICppiV2Dispatcher).ReadLastBurstData((this.RunMode == 0));
                if (iCppiV2Telegram.IsStatusOk(iCppiV2Telegram))
                {
                    return CClampLiveData.Parse(iCppiV2Telegram.Block, out liveData);
                }
            }
            else
            {
                return this.CClampCommands.GetLiveData(true, true, out liveData);
            }
            liveData = new CClampLiveData();
            return false;
        }

        /// <summary>
        /// Drops the first two characters and trims the rest. It then collects the leading run of
        /// digits, '-' and '.' as the number, and takes the first space-separated word after it as
        /// the unit. For example, "xx 12.5 mA V" gives "12.5" to parse and unitText "mA".
        /// </summary>
        private void AnalizeStr(string temp, out float pv, out string unitText)
        {
            pv = float.NaN;
            unitText = string.Empty;
            string s = temp.Substring(2).Trim();
            StringBuilder builder = new StringBuilder();
            int length = s.Length;
            char ch;
            for (int i = 0; i < length; i++)
            {
                ch = s[i];
                if (((ch != '-') && (ch != '.')) && ((ch < '0') || (ch > '9')))
                {
                    unitText = s.Substring(i).Trim().Split(new char[] { ' ' })[0];
                    break;
                }
                builder.Append(ch);
            }
            TextConverter.TryParse(builder.ToString(), out pv);
        }

        /// <summary>
        /// Adds the current stabilizingPoint every updateStabilizeInterval while stability is
        /// running. The pace is therefore set by time, not by arriving readings, and an unchanged
        /// point is added repeatedly.
        /// </summary>
        private void UpdateSamplePoint()
        {

            while (stabilizeUpdateThreadRunning && Thread.CurrentThread == _stabilizingUpdateTask)
            {
                if (this.IsStableRunning)
                    this.AddMeasureSampleData(this.stabilizingPoint);
                Thread.Sleep(updateStabilizeInterval);
            }
        }

        /// <summary>
        /// Sends the zero command with argument false. Statistics are reset only when the device
        /// accepts it, so Max, Min and Average do not mix pre-zero and post-zero readings.
        /// </summary>
        public override bool Zero()
        {
            if (this.CClampCommands.Zero(false))
            {
                if (this.DataStatisticFunc != null)
                {
                    this.DataStatisticFunc.Reset();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same device command as Zero with argument true. It leaves statistics untouched.
        /// </summary>
        public override bool CancelZero()
        {
            return this.CClampCommands.Zero(true);
        }

        public override TXferFunction TxferFunc
        {
            get
            {
                return this._tXferFunction;
            }
        }

        /// <summary>
        /// Device range code sent by SetRange: 0, 1 or 2, set from RangeModule.
        /// </summary>
        private byte _CurrentRange;

        public byte CurrentRange
        {
            get { return _CurrentRange; }
        }

        private CurrentClampRangeModule _RangeModule = CurrentClampRangeModule.Range25;

        /// <summary>
        /// Maps the enum to a device code and, only if the device accepts it, picks the matching
        /// RangeList entry. Auto uses the ±100 mA entry because RangeList has no index 2. The new
        /// enum value is stored whether or not the device accepted it, and statistics are reset
        /// because old values belong to the previous range.
        /// </summary>
        public CurrentClampRangeModule RangeModule
        {
            get
            {
                return this._RangeModule;
            }
            set
            {
                if (this._RangeModule != value)
                {
                    switch (value)
                    {
                        case CurrentClampRangeModule.Range25:
                            this._CurrentRange = 0;
                            break;
                        case CurrentClampRangeModule.Range100:
                            this._CurrentRange = 1;
                            break;
                        case CurrentClampRangeModule.Auto:
                            this._CurrentRange = 2;
                            break;
                    }
                    if (this.CClampCommands.SetRange(_CurrentRange))
                    {

                        if (value == CurrentClampRangeModule.Auto)
                        {
                            this.Range = RangeList[1];
                        }
                        else
                        {
                            this.Range = RangeList[_CurrentRange];
                        }

                    }

                    this._RangeModule = value;

                    if (this.DataStatisticFunc.IsRunning)
                    {
                        this.DataStatisticFunc.Reset();
                    }

                    // The channel name follows the range text, so it changes with every accepted
                    // or rejected switch.
                    this.Name = this.Range.RangeText;

                    base.TriggerOnChannelConfigChanged(this.CurrentConfig);
                }
            }
        }

        public CClampModuleCommands CClampCommands { get => _cclampCommands; private set => _cclampCommands = value; }
        public CClampLiveData Livedata { get => _liveData; private set => _liveData = value; }

        /// <summary>
        /// Indexed by _CurrentRange for the two fixed ranges: index 0 is ±25 mA and index 1 is ±100
        /// mA. Range is assigned these shared instances directly.
        /// </summary>
        public static Common.TRange[] RangeList = new Common.TRange[]
        {
            new Common.TRange("", 4, 2, -25, 25, ElectricUnit.mA, ""),
            new Common.TRange("", 4, 2, -100, 100, ElectricUnit.mA, "")
        };

        /// <summary>
        /// While scaling is active the channel reports the unit chosen in ScaleConfig, so consumers
        /// see the same unit as the ScaledVar values.
        /// </summary>
        public override Unit Unit
        {
            get
            {
                if (this._tXferFunction != null)
                    return this.ScaledVar.Unit;
                else
                    return base.Unit;
            }
        }

        public bool IsBurst { get => _isBurst; private set => _isBurst = value; }

        public override bool IsCanMeasure
        {
            get
            {
                return true;
            }
        }

        public override bool IsCanSource
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// With scaling, the text is the output range and unit name from ScaleConfig. Otherwise it
        /// is the range text, or "Auto" when the range is automatic.
        /// </summary>
        public override string ItemText
        {
            get
            {
                if (this._tXferFunction != null)
                {
                    return TextConverter.FormatRange(
                        (float)this.ChannelSettings.ScaleConfig.OutputLrv,
                        (float)this.ChannelSettings.ScaleConfig.OutputUrv,
                     this.ChannelSettings.ScaleConfig.OutputDecimals) + this.ChannelSettings.ScaleConfig.OutputUnitName;
                }
                else
                {
                    if (this._RangeModule != CurrentClampRangeModule.Auto)
                    {
                        return this.Range.RangeText;
                    }
                    else
                    {
                        return "Auto";
                    }

                }

            }
        }

        /// <summary>
        /// Defaults mirror the burst-mode values of DoConnect. The mA variables built here are
        /// placeholders that Initialize replaces from the real ranges. TV, PV, FV and SV all point
        /// to TaredVar until Initialize repoints them at ScaledVar.
        /// </summary>
        public CurrentClampModule(Guid id, string name, FunctionType funcType, Image normal,
            Image active, iSerialCommClient client)
            : base(
                id, name, funcType,
                normal,
                active)
        {
            this._runnigPollingInterval = 100;
            this._retryCount = 35;

            this._StabilizingTask = null;
            this._stabilizingUpdateTask = null;
            stabilizeUpdateThreadRunning = false;
            updateStabilizeInterval = 330;
            this.stabilizingPoint = float.NaN;
            this._tXferFunction = null;
            this._CurrentRange = 0;
            this._RangeModule = CurrentClampRangeModule.Range25;
            this._channelSettings = null;
            this.mfrDate = DateTime.MinValue;
            this.sn = string.Empty;
            this.deviceType = string.Empty;
            this.swVersion = iVersion.Default;
            this.hwVersion = iVersion.Default;
            this.moduleStatus = ModuleStatus.Disconnect;
            // All device traffic goes through this command object, and its Dispatcher is also what
            // the baud rate helpers and burst reads cast and use.
            this.CClampCommands = new CClampModuleCommands(client, Address);
            this.SensorRawVar = new Common.TVar(ElectricUnit.mA, 4, 2);
            this.SensorTrimmedVar = new Common.TVar(ElectricUnit.mA, 4, 2);
            this.FilterVar = new Common.TVar(ElectricUnit.mA, 4, 2);
            this.TaredVar = new Common.TVar(ElectricUnit.mA, 4, 2);
            this.ScaledVar = new Common.TVar(Unit.Empty, 0, 0);
            this.TV = this.PV = this.FV = this.SV = this.TaredVar;
            this.FilterSupport = true;
            this.StableSupport = true;
            this.TareSupport = true;
            this.StatisticSupport = true;
            this.ScaleSupport = true;
            this.StepSupport = false;
            this.SlopeSupport = false;
        }


        /// <summary>
        /// IsBurst is cleared first, so a refused request leaves the channel in polling mode. The
        /// 100 ms period is fixed, and the polling interval and retry count are not touched here.
        /// </summary>
        public bool StartBurst()
        {
            this.IsBurst = false;
            if (this.CClampCommands.SetAutoUpload(true, true, false, 100))
            {
                this.IsBurst = true;
                return true;
            }
            return false;
        }
        /// <summary>
        /// IsBurst is cleared only when the device confirms. A refused stop leaves it unchanged.
        /// </summary>
        public bool StopBurst()
        {
            if (this.CClampCommands.SetAutoUpload(false, true, false, 100))
            {
                this.IsBurst = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Changes only the host side of the link. For the asynchronous dispatcher, buffered bytes
        /// are cleared first so data received at the old rate is not parsed at the new one. It
        /// returns false when the dispatcher is neither type or its client is not serial.
        /// </summary>
        protected bool SetCommClientBaudRate(IDispatcher dispacther, int baudRate)
        {
            iSerialCommClient client = null;
            if (dispacther is iCppiV2Dispatcher)
            {
                var iCppiV2Dispatcher = dispacther as iCppiV2Dispatcher;
                client = iCppiV2Dispatcher.Client as iSerialCommClient;
            }
            else if (dispacther is AsyncICppiV2Dispatcher)
            {
                var AsyncICppiV2Dispatcher = dispacther as AsyncICppiV2Dispatcher;
                AsyncICppiV2Dispatcher.ClearReceived();
                client = AsyncICppiV2Dispatcher.Client as iSerialCommClient;
            }

            if (client != null)
            {
                client.Client.BaudRate = baudRate;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens the port if needed, sends the new rate with two stop bits at the current rate,
        /// waits 300 ms for the device to switch, and only then switches the host. Reversing these
        /// steps would send the command at a rate the device is not yet using. The device's reply
        /// is not checked and the method returns true.
        /// </summary>
        public bool ChangeBaudRate(int baudrate)
        {
            if (!(this.CClampCommands.Dispatcher as XmasCE.Protocols.Cppi.AsyncICppiV2Dispatcher).Client.IsOpen)
            {
                (this.CClampCommands.Dispatcher as XmasCE.Protocols.Cppi.AsyncICppiV2Dispatcher).Client.Connect();
            }
            this.CClampCommands.SetBaudrate(baudrate, StopBits.Two);
            Thread.Sleep(300);
            this.SetCommClientBaudRate(this.CClampCommands.Dispatcher, baudrate);
            return true;
        }

        /// <summary>
        /// Settings are looked up by SN, so the first access should come after Initialize has read
        /// the serial number; before that SN is empty. On creation it wires the change handler and
        /// replays Filter, Scale and DataStatistics, but not Stable.
        /// </summary>
        public override ChannelSettings ChannelSettings
        {
            get
            {
                if (_channelSettings == null)
                {
                    this._channelSettings =
                        CurrentClampChannelSettings.GetCurrentClampChSettings(this, SN);

                    this._channelSettings.OnChannelFeatureSettingsChanged =
                        new OnChannelFeatureSettingsChangedEventHandler(ChannelSetting_OnChFuncItemConfigChanged);

                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.Filter);
                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.Scale);
                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.DataStatistics);
                }

                return _channelSettings;
            }
        }


        /// <summary>
        /// Only a CurrentClampConfig is applied; anything else, or any exception, returns false.
        /// Each config is copied only when it differs by !=. Statistics are reset only when the
        /// statistics config itself changed.
        /// </summary>
        public override bool SetConfig(ChannelConfig config)
        {
            try
            {
                bool result = false;
                var cConfig = config as CurrentClampConfig;
                var chSetting = this.ChannelSettings as CurrentClampChannelSettings;

                bool hasChangedChSettingConfig = false, hasChangedStatisticsConfig = false;

                if (cConfig != null)
                {
                    chSetting.Digits = cConfig.Digits;
                    Common.TRange.SetDigits(this.Range, chSetting.Digits);

                    if (chSetting.DataStatisticsConfig != cConfig.DataStatisticsConfig)
                    {
                        hasChangedStatisticsConfig = true;
                        chSetting.DataStatisticsConfig = cConfig.DataStatisticsConfig;
                    }
                    if (chSetting.FilterConfig != cConfig.FilterConfig)
                    {
                        hasChangedChSettingConfig = true;
                        chSetting.FilterConfig = cConfig.FilterConfig;
                    }
                    if (chSetting.StableConfig != cConfig.StableConfig)
                    {
                        hasChangedChSettingConfig = true;
                        chSetting.StableConfig = cConfig.StableConfig;
                    }

                    if (hasChangedStatisticsConfig)
                        this.DataStatisticFunc.Reset();

                    base.TriggerOnChannelConfigChanged(this.CurrentConfig);

                    result = true;
                }

                return result;
            }
            catch (Exception e)
            {
                return false;
            }

        }


        /// <summary>
        /// Pushes one feature's settings from ChannelSettings into the live function objects and
        /// tells listeners the feature's new state.
        /// </summary>
        private void ChannelSetting_OnChFuncItemConfigChanged(FeatureType item)
        {
            switch (item)
            {
                case FeatureType.Filter:
                    this.Filter.Config = this.ChannelSettings.FilterConfig;
                    base.TriggerOnChannelFeatureStateChanged(item, base.Filter.IsRunning);
                    break;
                case FeatureType.Stable:
                    if (base.IsStableRunning)
                    {
                        // The tolerance is a percent of InnerRange.Span and is used for both
                        // bounds. For example, with a span of 50 mA a StableTolerance of 0.5 gives
                        // 0.25 mA; old samples are then cleared so they are not judged against the
                        // new limits.
                        base.UpdateMeasureSamples(updateStabilizeInterval, this.ChannelSettings.StableConfig.StableTimeSeconds,
                        this.ChannelSettings.StableConfig.StableTolerance * 0.01 * base.InnerRange.Span,
                        this.ChannelSettings.StableConfig.StableTolerance * 0.01 * base.InnerRange.Span);
                        base.ClearMeasureSampleData();
                    }
                    base.TriggerOnChannelFeatureStateChanged(item, base.IsStableRunning);
                    break;
                case FeatureType.Scale:
                    ScaleConfig scaleConfig = this.ChannelSettings.ScaleConfig;
                    if ((scaleConfig != null) && scaleConfig.ScaleEnable)
                    {
                        // A new transfer function is built from ScaleConfig each time. A textual
                        // unit takes its display name from OutputUnitName.
                        this._tXferFunction = new TStandardXferFunction(scaleConfig);

                        Unit unit = Units.GetUnitById(scaleConfig.OutputUnitID);
                        if (unit is TextualUnit)
                            unit.Name = scaleConfig.OutputUnitName;

                        Common.TVar.SetUnit(this.ScaledVar, unit, scaleConfig.OutputDigits, scaleConfig.OutputDecimals);
                        // Statistics are reset in both branches because the values they hold
                        // switch between scaled and inner units.
                        this.DataStatisticFunc.Reset();
                    }
                    else
                    {
                        this._tXferFunction = null;
                        // Without scaling, ScaledVar copies the tared unit and precision, so it
                        // shows the tared value unchanged.
                        Common.TVar.SetUnit(this.ScaledVar, this.TaredVar.Unit, this.TaredVar.Digits, this.TaredVar.Decimals);
                        this.DataStatisticFunc.Reset();
                    }

                    LogHelper.WriteInfo(typeof(CurrentClampModule), string.Format("unit{0}", this.ScaledVar.Unit.Name));

                    base.TriggerOnChannelUnitChanged(this.ScaledVar.Unit);
                    base.TriggerOnChannelFeatureStateChanged(item, this._tXferFunction != null);
                    break;

                case FeatureType.DataStatistics:
                    this.DataStatisticFunc.DataStatisticConfig = this.ChannelSettings.DataStatisticsConfig;
                    base.TriggerOnChannelFeatureStateChanged(item, this.DataStatisticFunc.IsRunning);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The display slots shift with scaling. Without a transfer function, SV shows Max, TV
        /// shows Min and FV shows Average, and the fifth slot is hidden. With one, SV shows the
        /// tared value, TV Max, FV Min and the fifth slot Average.
        /// </summary>
        public override bool SVVisible
        {
            get
            {
                return (this._tXferFunction != null) ||
                    this.DataStatisticFunc.IsRunning;
            }
        }

        public override string SVItemText
        {
            get
            {
                if (this._tXferFunction != null)
                {
                    return this.TaredVar.UnitName;
                }
                else if (this.DataStatisticFunc.IsRunning)
                {
                    return DataStatistics.MAX_ITEMTEXT;
                }

                return string.Empty;
            }
        }

        public override string SVText
        {
            get
            {
                if (this._tXferFunction != null)
                {
                    return this.TaredVar.ValueText;
                }
                else if (this.DataStatisticFunc.IsRunning)
                {
                    // Unscaled statistics are formatted with the channel's Decimals; the scaled
                    // slots use ScaledVar.Decimals.
                    return TextFormat.Format(this.DataStatisticFunc.Max, this.Decimals);
                }

                return string.Empty;
            }
        }

        public override bool TVVisible
        {
            get
            {
                return this.DataStatisticFunc.IsRunning;
            }
        }

        public override string TVItemText
        {
            get
            {
                if (this.DataStatisticFunc.IsRunning)
                {
                    if (this._tXferFunction != null)
                    {
                        return DataStatistics.MAX_ITEMTEXT;
                    }
                    return DataStatistics.MIN_ITEMTEXT;
                }

                return string.Empty;
            }
        }

        public override string TVText
        {
            get
            {
                if (this.DataStatisticFunc.IsRunning)
                {
                    if (this._tXferFunction != null)
                    {
                        return TextFormat.Format(this.DataStatisticFunc.Max, this.ScaledVar.Decimals);
                    }

                    return TextFormat.Format(this.DataStatisticFunc.Min, this.Decimals);
                }

                return string.Empty;
            }
        }

        public override bool FVVisible
        {
            get
            {
                return this.DataStatisticFunc.IsRunning;
            }
        }

        public override string FVItemText
        {
            get
            {
                if (this.DataStatisticFunc.IsRunning)
                {
                    if (this._tXferFunction != null)
                    {
                        return DataStatistics.MIN_ITEMTEXT;
                    }

                    return DataStatistics.AVG_ITEMTEXT;
                }
                return string.Empty;
            }
        }

        public override string FVText
        {
            get
            {
                if (this.DataStatisticFunc.IsRunning)
                {
                    if (this._tXferFunction != null)
                    {
                        return TextFormat.Format(this.DataStatisticFunc.Min, this.ScaledVar.Decimals);
                    }

                    return TextFormat.Format(this.DataStatisticFunc.Average, this.Decimals);
                }
                return string.Empty;
            }
        }

        public override bool FifthVVisible
        {
            get
            {
                return (this._tXferFunction != null) && this.DataStatisticFunc.IsRunning;
            }
        }

        public override string FifthVItemText
        {
            get
            {
                if (
                     (this._tXferFunction != null)
                    && this.DataStatisticFunc.IsRunning)
                {
                    return DataStatistics.AVG_ITEMTEXT;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public override string FifthVText
        {
            get
            {
                if ((this._tXferFunction != null) &&
                    this.DataStatisticFunc.IsRunning)
                {
                    return TextFormat.Format(this.DataStatisticFunc.Average, this.ScaledVar.Decimals);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Builds "flag,codes" from the last live reading's diagnosis bits, with the flag 1 when
        /// any bit is set. For example, AD_PWR_ERR and AD1_TMP_ERR give "1,203,206", and no bits
        /// give "0" after trimming the trailing commas.
        /// </summary>
        public string GetDiagnosisCode()
        {
            StringBuilder sbCode = new StringBuilder();
            string isError = "0";
            if (this.Livedata.DiagnosisData.D_3V_ERR)
            {
                isError = "1";
                sbCode.Append("201,");
            }
            if (this.Livedata.DiagnosisData.AD_PWR_ERR)
            {
                isError = "1";
                sbCode.Append("203,");
            }
            if (this.Livedata.DiagnosisData.AD_REF_ERR)
            {
                isError = "1";
                sbCode.Append("204,");
            }
            if (this.Livedata.DiagnosisData.AD1_REF_DET_ERR)
            {
                isError = "1";
                sbCode.Append("205,");
            }
            if (this.Livedata.DiagnosisData.AD1_TMP_ERR)
            {
                isError = "1";
                sbCode.Append("206,");
            }
            if (this.Livedata.DiagnosisData.AD1_DLDO_PSM_ERR)
            {
                isError = "1";
                sbCode.Append("208,");
            }
            if (this.Livedata.DiagnosisData.AD1_ALDO_PSM_ERR)
            {
                isError = "1";
                sbCode.Append("209,");
            }

            var code = isError + ',' + sbCode.ToString();

            return code.Trim(',');
        }

        /// <summary>
        /// Same format as GetDiagnosisCode for the two error flags: both set gives "1,301,302" and
        /// neither gives "0".
        /// </summary>
        public string GetExceptionCode()
        {
            StringBuilder sbCode = new StringBuilder();
            string isError = "0";
            if (this.Livedata.ADError)
            {
                isError = "1";
                sbCode.Append("301,");
            }
            if (this.Livedata.STM32Error)
            {
                isError = "1";
                sbCode.Append("302,");
            }

            var code = isError + ',' + sbCode.ToString();

            return code.Trim(',');
        }

        /// <summary>
        /// Maps the function type to a module type. Any other function type yields ModuleType.None.
        /// </summary>
        public override ModuleType ModuleType
        {
            get
            {
                ModuleType result = ModuleType.None;
                switch (base.FunctionType)
                {
                    case FunctionType.CurrentClamp25:
                        result = ModuleType.CurrentACT;
                        break;
                    case FunctionType.CurrentClamp100:
                        result = ModuleType.CurrentClamp100;
                        break;
                    default:
                        break;
                }

                return result;
            }
        }

        private DateTime mfrDate;
        public DateTime MFRDate
        {
            get
            {
                return this.mfrDate;
            }
            protected set
            {
                this.mfrDate = value;
            }
        }

        public IDispatcher Dispatcher
        {
            get { return this.CClampCommands.Dispatcher; }
        }

        private string sn;
        public string SN
        {
            get
            {
                return this.sn;
            }
            set
            {
                this.sn = value;
            }
        }

        private string deviceType;
        public string DeviceType
        {
            get
            {
                return this.deviceType;
            }
            set
            {
                this.deviceType = value;
            }
        }

        private iVersion swVersion;
        public virtual iVersion SWVersion
        {

            get
            {
                return this.swVersion;
            }
            set
            {
                this.swVersion = value;
            }
        }
        private iVersion hwVersion;
        public virtual iVersion HWVersion
        {
            get
            {
                return this.hwVersion;
            }
            private set
            {
                this.hwVersion = value;
            }
        }

        private ModuleStatus moduleStatus;
        /// <summary>
        /// Acts only on an actual change. Going offline or disconnected clears InnerRange, and
        /// OnModuleStatusChanged fires with the new status.
        /// </summary>
        public ModuleStatus ModuleStatus
        {
            get
            {
                return this.moduleStatus;
            }
            protected set
            {
                if (this.moduleStatus != value)
                {
                    this.moduleStatus = value;
                    if (this.moduleStatus == ModuleStatus.Offline || this.moduleStatus == ModuleStatus.Disconnect)
                        this.InnerRange = Common.TPressureRange.Empty;
                    if (this.OnModuleStatusChanged != null)
                        this.OnModuleStatusChanged(this, value);
                }
            }
        }

        /// <summary>
        /// The module exposes itself as its single channel, and a new array is created on each
        /// read.
        /// </summary>
        public IChannel[] Channels
        {
            get { return new IChannel[] { this }; }
        }

        /// <summary>
        /// Only ModuleStatus.Online counts as online; setting false maps to Offline, not
        /// Disconnect.
        /// </summary>
        public override bool IsOnline
        {
            get
            {
                return this.ModuleStatus == ModuleStatus.Online;
            }
            protected set
            {
                this.ModuleStatus = value ? ModuleStatus.Online : ModuleStatus.Offline;
            }
        }

        public event OnModuleStatusChangedEventHandler OnModuleStatusChanged;

        /// <summary>
        /// 初始化取
        /// </summary>
        public bool Initialize()
        {
            // The loop body runs once: every path inside it returns.
            int count = 0;
            while (1 == 1)
            {
                // 1. 讀出fw版本
                if (!this.CClampCommands.GetFirmwareVersion(out this.swVersion))
                {
                    LogHelper.WriteDebug(typeof(CurrentClampModule), "GetFirmwareVersion false");
                    return false;
                }

                if (!this.CClampCommands.GetHardwareVersion(out this.hwVersion))
                {
                    return false;
                }

                if (!this.CClampCommands.GetSerialNumber(out this.sn))
                    return false;

                // The device type result is not checked, unlike the three reads above that abort
                // initialization.
                this.CClampCommands.GetDeviceType(out this.deviceType);

                // Initialization always starts in the ±25 mA range. _RangeModule is written
                // directly, so the RangeModule setter's statistics reset and config event do not
                // run, and the SetRange reply is not checked.
                this.InnerRange = new Common.TRange("", 4, -25, 25, ElectricUnit.mA, string.Empty, 4);
                this._RangeModule = CurrentClampRangeModule.Range25;
                this.CClampCommands.SetRange(0);
                this.Range = new Common.TRange(this.InnerRange);

                this.SensorRawVar = new Common.TVar(this.InnerRange);
                this.SensorTrimmedVar = new Common.TVar(this.Range);
                this.FilterVar = new Common.TVar(this.Range);
                this.TaredVar = new Common.TVar(this.Range);
                this.ScaledVar = new Common.TVar(this.Range);
                this.Name = this.Range.RangeText;
                // From here on all four display variables show the scaled value, replacing the
                // constructor's link to TaredVar.
                this.TV = this.PV = this.FV = this.SV = this.ScaledVar;

                return true;
            }
        }
    }
}
