/*
 * Drives one output function of the electrical source module. It sends targets to the module
 * through ElectricityS.Commands.SetSourceItem, tracks arrival with a lazily created
 * TargetArrivalTimer and reports output status through events. SetProcessValues copies a reading
 * unchanged into the raw, trimmed, filtered and tared variables. Only the optional scale transfer
 * function changes it on the way into ScaledVar, which PV, SV, TV and FV all reference. The scale
 * function is rebuilt on every Scale settings change, including once on the first read of
 * ChannelSettings. Output calls hold OutputLocker, a new target is refused while a slope is
 * running, and slope control is passed to module commands.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Text;
using System.Threading;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using SOLVIZA.Module.Output;
using SOLVIZA.Module.Testing;
using XmasCE.Application.Core;
using XmasCE.Conversion;
using XmasCE.Protocols;

namespace SOLVIZA.Module.ElectricS.Channels
{
    public class ElectricSChannel : BaseChannel, IOutputable, IGetSourceValue
    {
        #region //事件
        
        /// <summary>
        /// 目标值改变
        /// </summary>
        public event OnTargetChangedEventHandler OnTargetChanged;

        #endregion 
        #region //成员变量

        /// <summary>
        /// Starts unsignalled and is handed out as is through BoardSlopeStateFresh_ResetEvent.
        /// </summary>
        private AutoResetEvent _BoardSlopeStateFresh_ResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Created on the first read of ChannelSettings and kept for the life of the channel.
        /// </summary>
        private volatile ElectricSChannelSettings _channelSettins = null;

        /// <summary>
        /// Non-null only while scaling is enabled in the settings; set or cleared by
        /// ChannelSetting_OnChFuncItemConfigChanged. Unit, UnitName, SetProcessValues, the Unit
        /// overload of StartOutput and GetSourceValue all branch on it.
        /// </summary>
        protected TXferFunction _tXferFunction = null;

        #endregion

        #region //已经实现的接口/抽象的函数

        public AutoResetEvent BoardSlopeStateFresh_ResetEvent
        {
            get { return _BoardSlopeStateFresh_ResetEvent; }
        }

        /// <summary>
        /// 当前输出单位
        /// </summary>
        public override Unit Unit
        {
            get
            {
                // With a scale on, ScaledVar carries the scale's output unit, which the Scale
                // change handler assigned.
                if (_tXferFunction != null)
                    return ScaledVar.Unit;

                return base.Unit;
            }
        }

        public override string UnitName
        {
            get
            {
                if (_tXferFunction != null)
                    return ScaledVar.Unit.Name;

                return base.UnitName;
            }
        }

        /// <summary>
        /// 通道是否在线
        /// </summary>
        public override bool IsOnline
        {
            // The module is shared between function types, so this channel counts as online only
            // while the module is online and its current channel has this channel's FunctionType.
            get { return (ElectricityS.Entity.IsOnline && ElectricityS.Entity.CurrentChannel.FunctionType == FunctionType); }
        }

        /// <summary>
        ///  通道类型
        /// </summary>
        public override ChannelType ChannelType
        {
            get { return ChannelType.OutputChannel; }
        }

        /// <summary>
        /// 模块类型
        /// </summary>
        public override ModuleType ModuleType
        {
            get { return ModuleType.ElectricS; }
        }

        /// <summary>
        /// 是否支持Source操作
        /// </summary>
        public override bool IsCanSource
        {
            get { return true; }
        }

        /// <summary>
        /// 是否支持自动Source序列
        /// </summary>
        public override bool IsCanAutoSource
        {
            get { return true; }
        }

        /// <summary>
        /// 电通道ItemCode
        /// 与HART通信的参数
        /// </summary>
        public byte ItemCode { get; protected set; }

        /// <summary>
        /// Source模式
        /// </summary>
        public byte SourceMode { get; protected set; }

        public override ChannelSettings ChannelSettings
        {
            get
            {
                // The field is assigned before the handler is hooked and called. The handler reads
                // ChannelSettings again, and the non-null field stops that read from creating a
                // second instance. The first call also saves the settings to the profile.
                if (_channelSettins == null)
                {
                    _channelSettins = ElectricSChannelSettings.GetElectricChSettings(this);
                    _channelSettins.OnChannelFeatureSettingsChanged = ChannelSetting_OnChFuncItemConfigChanged;
                    // Runs the Scale branch once, so _tXferFunction and ScaledVar's unit match the
                    // loaded configuration before any value flows.
                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.Scale);
                }
                return _channelSettins;
            }
        }

        public ElectricSChannelSettings ESChannelSettings
        {
            // Returns the same object as ChannelSettings under its concrete type, so it also
            // triggers the lazy creation.
            get { return (ElectricSChannelSettings)ChannelSettings; }
        }

        public ElectricSChannel(Guid id, String name, FunctionType funcType, Byte itemCode, TRange range, Image normal, Image active)
            : base(id, name, funcType, normal, active)
        {
            ItemCode = itemCode;
            
            // Range must be set before the TVar objects below, because each one is built from it.
            Range = range;

            SourceMode = 0;

            // 上位机
            SensorRawVar = new TVar(Range);
            SensorTrimmedVar = new TVar(Range);
            FilterVar = new TVar(Range);
            TaredVar = new TVar(Range);
            ScaledVar = new TVar(Range);
            // All four process-value views reference the one ScaledVar object. A value written to
            // ScaledVar is therefore seen through PV, SV, TV and FV alike.
            FV = TV = SV = PV = ScaledVar;

            // 电模块无Filter/Stable/Tare/Statistic功能，支持Scale、Step和Slope
            FilterSupport = false;
            StableSupport = false;
            TareSupport = false;
            StatisticSupport = false;
            ScaleSupport = true;
            StepSupport = true;
            SlopeSupport = true;

            // This goes through the IsExitAutoStep setter, so a ValveCurrent channel in Valve mode
            // also copies PV into Output_mA_Value here.
            this.IsExitAutoStep = this.IsExitSlope = false;
            // The output manager is given this channel. StopAllOutputs and StopSlope later cast it
            // back to OutputManagerWithSlope.
            _OutputManagerEntity = new OutputManagerWithSlope(this);
        }

        public bool isES2 { get; private set; }

        internal virtual void RefreshItemCode(bool isEs2)
        {
            // The base version only records the flag; the method is virtual so derived channels
            // can add to it.
            isES2 = isEs2;
        }

        /// <summary>
        /// 电模块Source操作
        /// </summary>
        /// <returns></returns>
        public bool Load()
        {
            // Uses the SourceMode from the last successful Load, which is 0 after construction. It
            // saves to the profile and passes no config.
            return Load(SourceMode, false, null);
        }

        /// <summary>
        /// 电模块Source操作
        /// </summary>
        /// <param name="sourceMode"> 输出模式 Source/Sink </param>
        /// <param name="noSave">是否不保存输出配置和Profile </param>
        /// <param name="config"> 输出配置 </param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public virtual bool Load(byte sourceMode, bool noSave, ChannelConfig config)
        {
            // Mode 1 sends a zero target with the raw flag set, which becomes bit 0 of the
            // parameter byte. Other modes send a zero target without it. SWModuleSource in a mode
            // other than 1 sends no command and still counts as success.
            bool flag = false;

            if (sourceMode == 1)
                flag = StartOutput(0, true, config, noSave);
            //SW模块、电模块 Source操作
            else if (FunctionType == FunctionType.SWModuleSource)
            {
                flag = true;
            }
            else
                flag = StartOutput(0, false, config, noSave);

            if (flag)
            {
                // SourceMode is recorded only on success. CloseOutput later passes it as the
                // parameter byte.
                SourceMode = sourceMode;

                if (!noSave)   // 更新Profile 中通道信息
                {
                    // Maps ItemCode to the profile's channel type. Codes 8 and any unlisted code
                    // make Load return false, even though the output command has already been
                    // sent. Code 13 keeps true and leaves the profile as it is.
                    switch (ItemCode)
                    {
                        case 1:
                            ESChannelProfile.ChannelType = FunctionType.ValveCurrent;
                            break;

                        case 2:
                            ESChannelProfile.ChannelType = FunctionType.ValveDCVoltage;
                            break;
                        case 5:
                            ESChannelProfile.ChannelType = FunctionType.IP;
                            break;
                        case 6:
                            ESChannelProfile.ChannelType = FunctionType.PWM;
                            break;
                        case 7:
                            ESChannelProfile.ChannelType = FunctionType.VCO;
                            break;

                        case 8: flag = false; break;
                        case 3:
                        case 9:
                        case 11:
                            ESChannelProfile.ChannelType = FunctionType.E1VoltDC;
                            break;

                        case 4:
                        case 10:
                        case 12:
                            ESChannelProfile.ChannelType = FunctionType.E2VoltDC;
                            break;

                        case 13: break;

                        default: flag = false; break;
                    }
                }
            }

            return flag;
        }

        /// <summary>
        /// Only processValues[0] is read, so an empty array throws. The same value, in the range's
        /// unit, fills the raw, trimmed, filtered and tared variables; only Scale changes it.
        /// </summary>
        public virtual bool SetProcessValues(params double[] processValues)
        {
            // The raw and trimmed variables are null-checked, while FilterVar and TaredVar are
            // written directly.
            if (SensorRawVar != null)
                TVar.SetValue(SensorRawVar, processValues[0], Range.Unit);

            if (SensorTrimmedVar != null)
                TVar.SetValue(SensorTrimmedVar, processValues[0], Range.Unit);

            double result = processValues[0];
            TVar.SetValue(FilterVar, result, Range.Unit);

            TVar.SetValue(TaredVar, result, Range.Unit);

            // TxferFunc is read once into a local, so the null check and the call use the same
            // instance even if the Scale handler replaces the field meanwhile.
            var xFunc = TxferFunc;
            if (xFunc != null)
            {
                // With a scale on, the tared value passes through GetNominalOutput and is stored
                // in the scale's output unit. For example, a reading of 12.0 becomes
                // GetNominalOutput(12.0).
                result = xFunc.GetNominalOutput(result);
                TVar.SetValue(ScaledVar, result, ScaledVar.Unit);
            }
            else
                TVar.SetValue(ScaledVar, result, InnerRange.Unit);

            // Both events fire only after every variable holds the new value, so listeners never
            // see a partly updated set.
            TriggerOnTaredVarChanged(TaredVar);
            TriggerOnProcessValueChanged();

            return true;
        }

        public override TXferFunction TxferFunc
        {
            get { return _tXferFunction; }
        }

        #endregion

        #region //自己扩展的属性/公共方法

        /// <summary>
        /// Scale参数改变通知函数。
        /// 配置设置更新后需要保存到Profile
        /// </summary>
        /// <param name="item"></param>
        private void ChannelSetting_OnChFuncItemConfigChanged(FeatureType item)
        {
            // Only FeatureType.Scale changes state here, but every feature change falls through to
            // SaveChannelSettings.
            switch (item)
            {
                case FeatureType.Scale:
                    var scaleConfig = ChannelSettings.ScaleConfig;
                    // Scaling needs both a ScaleConfig and ScaleEnable. A missing config counts as
                    // disabled.
                    if (scaleConfig != null && scaleConfig.ScaleEnable)
                    {
                        _tXferFunction = new TStandardXferFunction(scaleConfig);
                        var unit = Units.GetUnitById(scaleConfig.OutputUnitID);
                        // A TextualUnit takes its display name from the scale config and not from
                        // the unit table.
                        if (unit is TextualUnit)
                            unit.Name = scaleConfig.OutputUnitName;

                        TVar.SetUnit(ScaledVar, unit, scaleConfig.OutputDigits, scaleConfig.OutputDecimals);
                    }
                    else
                    {
                        _tXferFunction = null;
                        // With scaling off, ScaledVar copies TaredVar's unit, digits and decimals.
                        // Scaled and tared values then match in both number and format.
                        TVar.SetUnit(ScaledVar, TaredVar.Unit, TaredVar.Digits, TaredVar.Decimals);
                    }
                    TriggerOnChannelUnitChanged(ScaledVar.Unit);
                    // The state passed on is true exactly when a transfer function now exists.
                    TriggerOnChannelFeatureStateChanged(item, _tXferFunction != null);
                    break;

                default: break;
            }

            SaveChannelSettings();             // 更新配置到Profile
        }

        /// <summary>
        /// 保存通道设置到Profile中去
        /// </summary>
        public override void SaveChannelSettings()
        {
            // Settings are stored under this channel's FunctionType.
            ElectricSChannelSettings.SaveProfile(FunctionType, ESChannelSettings);
        }

        #endregion

        #region //IOutputable, ISlopeable接口与扩展


        /// <summary>
        /// 输出状态改变时发生，设置OutputManager的输出状态
        /// </summary>
        public event SOLVIZA.Module.Base.OnProcessOutputStatusChangedEventHandler OnProcessOutputStatusChanged;

        /// <summary>
        /// 输出流程到达通知事件
        /// </summary>
        public event OnTargetArrivalChangedEventHandler OnTargetArrivalChanged;

        /// <summary>
        /// 长阀发生变量改变
        /// </summary>
        public event OnSlopeStatusChangedEventHandler OnSlopeStatusChanged;

        /// <summary>
        /// 触发OnProcessOutputStatusChanged
        /// </summary>
        public void TriggerOnProcessOutputStatusChanged(IOutputable output, OnTargetArrivalChangedEventHandler preAction, OnTargetArrivalChangedEventHandler currentAction)
        {
            // Listeners are told only when the arrival callback differs before and after the call.
            // The flag passed with it comes from OutputManagerEntity.IsAutoStepOutput.
            if (OnProcessOutputStatusChanged != null)
            {
                if (currentAction != preAction)
                    OnProcessOutputStatusChanged(output, OutputManagerEntity.IsAutoStepOutput);
            }
        }

        public void TriggerOnTargetArrivalChanged(bool isArrived, ref bool isStop)
        {
            if (OnTargetArrivalChanged != null)
                OnTargetArrivalChanged(this, isArrived, ref isStop);
        }

        /// <summary>
        /// 触发OnSlopeStatusChanged事件
        /// </summary>
        /// <param name="outputType"></param>
        /// <param name="slopeStage"></param>
        /// <param name="slopeState"></param>
        /// <param name="cycleCount"></param>
        public void TriggerOnSlopeStatusChanged(SourceType outputType, byte slopeStage, byte slopeState, uint cycleCount)
        {
            if (OnSlopeStatusChanged != null)
                OnSlopeStatusChanged(FunctionType, outputType, slopeStage, slopeState, cycleCount);
        }

        #region //[输出] 相关接口实现及扩展 IOutputable, ISlopeable

        // 输出Lock
        private object _OutputLocker = new object();
        /// <summary>
        /// One lock guards target changes, stop and close calls, and the timer's lazy creation.
        /// Monitor locks are re-entrant, so StopAllOutputs can call CloseOutput while it holds the
        /// lock.
        /// </summary>
        public object OutputLocker { get { return _OutputLocker; } }

        // 输出管理 Entity
        private OutputManagerWithSlope _OutputManagerEntity = null;
        public OutputManager OutputManagerEntity { get { return _OutputManagerEntity; } }

        /// <summary>
        /// 目标到达计时器
        /// </summary>
        private TargetArrivalTimer _TargetArrivalTmr = null;

        protected TargetArrivalTimer TargetArrivalTmr
        {
            get
            {
                // Created on first use under OutputLocker. The second null check stops two threads
                // that both saw null from building two timers.
                if (_TargetArrivalTmr == null)
                {
                    lock (_OutputLocker)
                    {
                        if (_TargetArrivalTmr == null)
                            _TargetArrivalTmr = new TargetArrivalTimer(this);
                    }
                }
                return _TargetArrivalTmr;
            }
        }

        private bool _TargetArrived = false;

        /// <summary>
        /// 目标到达
        /// </summary>
        public bool TargetArrived
        {
            get
            {
                return _TargetArrived;
            }
            protected set
            {
                // Acts only on a real change. The event fires before the timer is started on
                // arrival or stopped on departure.
                if (_TargetArrived != value)
                {
                    _TargetArrived = value;
                    bool isStop = false;
                    if (OnTargetArrivalChanged != null)
                        OnTargetArrivalChanged(this, _TargetArrived, ref isStop);

                    if (_TargetArrived)
                        TargetArrivalTmr.Start();
                    else
                        TargetArrivalTmr.Stop();
                }
            }
        }

        private double _target = 0; //当前目标值

        /// <summary>
        /// 目标值
        /// </summary>
        public double Target
        {
            get { return _target; }
            protected set
            {
                // Exact double comparison: OnTargetChanged fires only when the stored target
                // actually differs.
                if (_target != value)
                {
                    _target = value;
                    if (OnTargetChanged != null)
                        OnTargetChanged(this, value);
                }
            }
        }

        /// <summary>
        /// Holds the value as the caller passed it, before CalculateOutputValue.
        /// StartOutput(TestingPoint) re-sends it for illegal points, and GetSourceValue reports it.
        /// </summary>
        private double _targetInDisplayUnit;

        /// <summary>
        /// 目标值
        /// </summary>
        public double TargetInDisplayUnit
        {
            get { return _targetInDisplayUnit; }
            protected set
            {
                if (_targetInDisplayUnit != value)
                {
                    _targetInDisplayUnit = value;
                }
            }
        }

        private bool isExitAutoStep = true;

        /// <summary>
        /// 是否退出主菜单之外栏目。
        /// </summary>
        public bool IsExitAutoStep
        {
            get { return isExitAutoStep; }
            set
            {
                isExitAutoStep = value;
                // The cast relies on every ValveCurrent channel being an ESCurrentChannel. In
                // Valve mode the current PV is written as the mA output whenever the flag is set.
                if (FunctionType == FunctionType.ValveCurrent && ((ESCurrentChannel)this).Mode == CurrentMode.Valve)
                {
                    ((ESCurrentChannel)this).Output_mA_Value = PV.Value;
                }
            }
        }

        public bool IsExitSlope { get; set; }

        /// <summary>
        /// 开启当前通道的输出功能, 目标值 tartgetValue
        /// </summary>
        /// <param name="tartgetValue"></param>
        /// <returns></returns>
        public bool StartOutput(double tartgetValue)
        {
            // Resolves to the (double, ChannelConfig, bool) overload with no config and saving on,
            // which leads to a delay of -1.
            return StartOutput(tartgetValue, null, false);
        }

        public bool StartOutput(double tartgetValue, int delaySec, OnTargetArrivalChangedEventHandler targetDelayArrivedTick)
        {
            return StartOutput(tartgetValue, delaySec, targetDelayArrivedTick, null, false);
        }

        public bool StartOutput(double targetValue, Unit unit, int delaySec, OnTargetArrivalChangedEventHandler targetDelayArrivedTick)
        {
            return StartOutput(targetValue, unit, delaySec, targetDelayArrivedTick, null, false);
        }

        /// <summary>
        /// 开启当前通道的输出功能，目标值tartgetValue
        /// </summary>
        /// <param name="tartgetValue"> 当前目标值 </param>
        /// <returns></returns>
        public bool StartOutput(double tartgetValue, bool isRawValue)
        {
            return StartOutput(tartgetValue, isRawValue, null, false);
        }

        /// <summary>
        /// 开启当前通道的输出功能，目标值targetValue
        /// </summary>
        /// <param name="targetValue"></param>
        /// <param name="config"></param>
        /// <param name="noSave"></param>
        public bool StartOutput(double targetValue, ChannelConfig config, bool noSave)
        {
            // A delay of -1 is the same value the stop paths pass to TargetArrivalTmr.Reset.
            return StartOutput(targetValue, -1, null, config, noSave);
        }

        public bool StartOutput(double targetValue, int delaySec, OnTargetArrivalChangedEventHandler targetDelayArrivedTick,
            ChannelConfig config, bool noSave)
        {
            // The value goes to the module as given. Unlike the Unit overload, this path never
            // applies the scale's inverse or any unit conversion.
            return InternalSetTargetValue(targetValue, delaySec, false, targetDelayArrivedTick, config, noSave);
        }

        public bool StartOutput(double targetValue, Unit unit, int delaySec, OnTargetArrivalChangedEventHandler targetDelayArrivedTick,
            ChannelConfig config, bool noSave)
        {
            double outVal = 0;
            // A value in the scale's unit (or with no unit) is mapped back to a nominal input,
            // which is already in Range.Unit. A value in another unit, such as an auto step's
            // point in its settings' unit, is converted from that unit to Range.Unit. If that
            // conversion fails, nothing is sent and the method returns false.
            if (_tXferFunction != null && (unit == null || unit == ScaledVar.Unit))
            {
                targetValue = _tXferFunction.GetNominalInput(targetValue);
                unit = null;
            }
            if (unit == null)
            {
                return InternalSetTargetValue(targetValue, delaySec, false, targetDelayArrivedTick, config, noSave);
            }
            else if (unit.Convert(targetValue, Range.Unit, out outVal))
            {
                return InternalSetTargetValue(outVal, delaySec, false, targetDelayArrivedTick, config, noSave);
            }
            else return false;
        }

        /// <summary>
        /// 开启当前通道的输出功能，目标值targetValue
        /// </summary>
        /// <param name="targetValue"></param>
        /// <param name="config"></param>
        /// <param name="noSave"></param>
        public bool StartOutput(double targetValue, Boolean isRawValue, ChannelConfig config, bool noSave)
        {
            return InternalSetTargetValue(targetValue, -1, isRawValue, null, config, noSave);
        }

        /// <summary>
        /// 首先设置测试点，然后使用设置的测试点作为目标值开始输出
        /// </summary>
        /// <param name="testPoints"> 包括：目标值， 目标值的单位等 </param>
        /// <returns>开启输出是否成功 </returns>
        public bool StartOutput(TestingPoint testPoints)
        {
            // A null test point starts nothing and returns false.
            if (testPoints != null)
            {
                // A test point with an illegal value repeats the last target as it was sent, already
                // in Range.Unit, so neither the scale nor the point's unit applies to it again.
                return testPoints.Point.IsIllegalValue
                    ? StartOutput(TargetInDisplayUnit, testPoints.DwellTimeSeconds, testPoints.TargetDelayArrivedTick, null, false)
                    : StartOutput((double)testPoints.Point,
                    testPoints.PointUnit, testPoints.DwellTimeSeconds, testPoints.TargetDelayArrivedTick, null, false);
            }
            else
                return false;
        }

        virtual public double CalculateOutputValue(double outputValueInDisplayUnit, ChannelConfig config,
            out double amptitude, out double frequency, out double dutyCycle)
        {
            // The base version sends the value unchanged with zero amplitude, frequency and duty
            // cycle. Derived channels override it to derive waveform values.
            dutyCycle = frequency = amptitude = 0;
            return outputValueInDisplayUnit;
        }

        /// <summary>
        /// 命令输出值已提交
        /// </summary>
        /// <param name="value"></param>
        protected virtual bool InternalSetTargetValue(double value, int delaySec, Boolean isRawValue, OnTargetArrivalChangedEventHandler targetDelayArrivedTick,
            ChannelConfig config, bool noSave)
        {
            lock (OutputLocker)
            {
                // A new target is refused while a slope runs, so the slope is not overwritten.
                if (OutputManagerEntity.IsSlopeOutput)
                {
                    return false;
                }

                // The previous arrival callback is kept so the status event can tell whether it
                // changed.
                OnTargetArrivalChangedEventHandler preAction = TargetArrivalTmr.TargetArrivalTick;
                // The timer is cleared and stopped before the new command, so the old target's
                // callback no longer applies.
                TargetArrivalTmr.Reset(-1, null);
                TargetArrivalTmr.Stop();

                double amptitude, frequency, dutyCycle;
                double viewValue = CalculateOutputValue(value, config, out amptitude, out frequency, out dutyCycle);

                // Bit 0 of the parameter byte marks a raw value.
                byte paraByte = isRawValue ? (byte)1 : (byte)0;
                if (FunctionType == FunctionType.E2VoltDC && ((ESPulseChannel)this).Wave == ESWaveShape.Square)
                {
                    // For an E2VoltDC square wave, bit 7 is set when IsRisingEdge is false; a raw
                    // falling-edge target gives 0x81. The cast relies on E2VoltDC channels being
                    // ESPulseChannel.
                    paraByte = (byte)(paraByte | (((ESPulseChannel)this).IsRisingEdge ? 0 : 0x80));
                }

                if (ElectricityS.Commands.SetSourceItem(ItemCode, paraByte, NumericConverter.ConvertToFloat(viewValue),
                    NumericConverter.ConvertToFloat(amptitude), NumericConverter.ConvertToFloat(frequency), NumericConverter.ConvertToFloat(dutyCycle)))
                {
                    // The field is cleared without going through the setter. TargetArrived = true
                    // below is then always a change, so the arrival event fires and the timer
                    // starts.
                    _TargetArrived = false;
                    // Config is applied, and saved unless noSave, only after the module accepted
                    // the command.
                    if (config != null)
                        OnConfigChanged(config, noSave);

                    // Target keeps the value actually sent, after CalculateOutputValue.
                    // TargetInDisplayUnit keeps the caller's value.
                    Target = viewValue;
                    TargetInDisplayUnit = value;
                    TargetArrivalTmr.Reset(delaySec, targetDelayArrivedTick);
                    TargetArrived = true;
                    TriggerOnProcessOutputStatusChanged(this, preAction, TargetArrivalTmr.TargetArrivalTick);
                    return true;
                }
                else
                {
                    // On failure the timer stays cleared, and the status event fires if the
                    // requested callback differs from the previous one.
                    TriggerOnProcessOutputStatusChanged(this, preAction, targetDelayArrivedTick);
                    return false;
                }
            }
        }

        /// <summary>
        /// 停止输出
        /// </summary>
        public bool StopOutput()
        {
            lock (OutputLocker)
            {
                // Clears the arrival timer and reports the output as stopped without sending a
                // module command. It always returns true.
                TargetArrivalTmr.Reset(-1, null);
                if (OnProcessOutputStatusChanged != null)
                {
                    OnProcessOutputStatusChanged(this, false);
                }
            }

            return true;
        }

        /// <summary>
        /// 关闭当前通道输出
        /// </summary>
        public virtual bool CloseOutput()
        {
            lock (OutputLocker)            
            {
                TargetArrivalTmr.Reset(-1, null);
                // Target is reset first, so OnTargetChanged fires even on the Valve-mode early
                // return below.
                Target = 0;

                if (FunctionType == FunctionType.ValveCurrent)
                {
                    // In Valve mode the method returns true without sending a module command.
                    if (((ESCurrentChannel)this).Mode == CurrentMode.Valve)
                        return true;
                }

                // Sends SourceMode as the parameter byte with zero value, amplitude and frequency,
                // and 50 in the duty-cycle position. The stopped status is reported only if the
                // module accepts.
                bool result = ElectricityS.Commands.SetSourceItem(ItemCode, SourceMode, 0f, 0f, 0f, 50f);
                if (result)
                {
                    if (OnProcessOutputStatusChanged != null)
                    {
                        OnProcessOutputStatusChanged(this, false);
                    }
                }
                return result;
            }
        }

        public bool PauseProcessOutput()
        {
            lock (OutputLocker)
            {
                // Only clears the arrival timer; the module keeps its current output. It always
                // returns true.
                TargetArrivalTmr.Reset(-1, null);
            }
            return true;
        }

        public bool StopAllOutputs()
        {
            bool flag = true;
            lock (OutputLocker)
            {
                // Before anything stops, a ValveCurrent channel in Valve mode saves PV as its mA
                // output.
                if (FunctionType == FunctionType.ValveCurrent && ((ESCurrentChannel)this).Mode == CurrentMode.Valve)
                {
                    ((ESCurrentChannel)this).Output_mA_Value = PV.Value;
                }

                // The stop path depends on what the output manager is running: pulse types stop
                // the slope, None closes the output, and any other type stops the auto step.
                switch (OutputManagerEntity.Type)
                {
                    case OutputType.E1Pulse:
                    case OutputType.E2Pulse:
                    {
                        var entity = (OutputManagerWithSlope)OutputManagerEntity;

                        // The slope status is reset to Unknown and the manager's type cleared only
                        // when StopSlope succeeds, so a failed stop leaves the type as it was.
                        flag = entity.StopSlope();
                        if (flag)
                        {
                            entity.OnModuleSlopeStatusChanged(SourceType.Unknown, 0, 0, 0);
                            entity.Type = OutputType.None;
                        }
                    }
                        break;
                    // CloseOutput takes OutputLocker again, which works because the lock is
                    // re-entrant.
                    case OutputType.None: flag = CloseOutput(); break;
                    default: flag = OutputManagerEntity.StopAutoStep(); break;
                }
            }

            return flag;
        }
        #endregion

        #region //SlopeConfig

        /// <summary>
        /// 开始输出长阀
        /// </summary>
        /// <param name="slopeConfig"></param>
        public virtual bool StartSlope(SlopeConfig slopeConfig)
        {
            // The slope config is passed to the module unchanged.
            return ElectricityS.Commands.StartSlope(slopeConfig);
        }

        public bool PauseSlope()
        {
            return ElectricityS.Commands.SetSlopeState(1);
        }

        public bool ContinueSlope()
        {
            // When the module reports no active source, so there is no slope left to resume, the
            // slope is restarted from the saved SlopeConfig.
            if (ElectricityS.Entity.LiveData.SourceType == SourceType.Unknown)
                return StartSlope(ChannelSettings.SlopeConfig);
            else
                return ElectricityS.Commands.SetSlopeState(2);
        }

        public bool StopSlope()
        {
            // With nothing running on the module, only the local slope status is reset to Unknown
            // and no command is sent.
            if (ElectricityS.Entity.LiveData.SourceType == SourceType.Unknown)
            {
                var entity = (OutputManagerWithSlope)OutputManagerEntity;
                if (entity != null)
                {
                    entity.OnModuleSlopeStatusChanged(SourceType.Unknown, 0, 0, 0);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // A ValveCurrent channel in Valve mode sets its mA output to 3.8 before the stop
                // command is sent.
                if (FunctionType == FunctionType.ValveCurrent)
                {
                    var esCurrentChannel = ((ESCurrentChannel)this);
                    if (esCurrentChannel.Mode == CurrentMode.Valve)
                    {
                        ((ESCurrentChannel)this).Output_mA_Value = 3.8;
                    }
                }
                // State 3 stops the slope; PauseSlope uses 1 and ContinueSlope uses 2.
                return ElectricityS.Commands.SetSlopeState(3);
            }
        }
        #endregion

        #region // IGetSourceValue 接口实现

        public void GetSourceValue(out TValue outputValue, out Unit outputUnit, out bool isAbsolutePressure)
        {
            // During a slope, and always for E2VoltDC, the live value is reported; otherwise the
            // requested target is, mapped through the scale when one is on. The unit is always
            // PV's unit.
            if (OutputManagerEntity.IsSlopeOutput || FunctionType == FunctionType.E2VoltDC)
            {
                outputValue = new TValue(PV.Value, PV.Decimals);
            }
            else
            {
                outputValue = new TValue(_tXferFunction != null ? _tXferFunction.GetNominalOutput(TargetInDisplayUnit) : TargetInDisplayUnit, PV.Decimals);
            }
            outputUnit = PV.Unit;
            // Always reported as not absolute.
            isAbsolutePressure = false;
        }

        #endregion

        #endregion
    }


}
