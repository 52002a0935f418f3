/*
 * Keeps the singleton ChannelManager's working mode and the list of channels active in that mode.
 * Setting Mode under _SyncObject first runs the old mode's exit step, then the new mode's
 * Initialize, which rebuilds _CurrentChannels. The public LoadChannel, StartOutput and
 * GetChannelList calls hold the same lock and dispatch to the per-mode method for the current
 * _Mode. All of those paths end in the private LoadChannel, which maps a FunctionType to the
 * module that owns it. Meter, ChannelCalibration and the multi-channel controller have their own
 * simpler slot rules defined here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XmasCE.Application.Core;
using XmasCE.IO.Log;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Testing;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Pressure;
using SOLVIZA.Core;
using SOLVIZA.Module.ElectricM;
using SOLVIZA.Module.ElectricM.Channels;
using SOLVIZA.Module.ElectricS.Channels;
using SOLVIZA.Module.ElectricS;
using SOLVIZA.Module.Fieldbus;
using System.Runtime.CompilerServices;

namespace SOLVIZA.UI.Base
{
    public partial class ChannelManager
    {
        #region Mode

        #region Properites
        /// <summary>
        /// Starts in Home, which has no Initialize step and leaves _CurrentChannels empty.
        /// </summary>
        protected ManagerMode _Mode = ManagerMode.Home;

        /// <summary>
        /// Holds the mode that was active before the latest change, or Home if none.
        /// </summary>
        public ManagerMode preMode = ManagerMode.Home;
        /// <summary>
        /// 当前模式
        /// </summary>
        public ManagerMode Mode
        {
            get
            {
                return _Mode;
            }
            // Assigning the same mode again does nothing; the current mode is not re-initialized.
            set
            {
                lock (_SyncObject)
                {
                    if (_Mode != value)
                    {
                        // 清理之前模式
                        switch (_Mode)
                        {
                            // All calibrator-style modes share one exit step that stops the source
                            // and then the measure channel.
                            case ManagerMode.Calibrator:
                            case ManagerMode.HARTCommunicator:
                            case ManagerMode.PACommunicator:
                            case ManagerMode.FFCommunicator:
                            case ManagerMode.AnologTransmitter:
                            case ManagerMode.CalDD:
                                this.ExitCalibrator();
                                break;
                            case ManagerMode.ChannelCalibration:
                                this.ExitChannelCalibration();
                                break;
                            // Meter, MutilChannelController, Home, Task and AirTightness have no
                            // exit step here.
                            case ManagerMode.DataLogger:
                                this.DataLoggerClearChannels();
                                break;
                                
                        }
                        // Recorded after the old mode's cleanup and before the new mode starts.
                        preMode = _Mode;
                        // Home, AnologTransmitter, AirTightness and the fieldbus communicators
                        // assign _Mode here. Every other mode relies on its Initialize method to
                        // assign it. Task initialises nothing.
                        switch (value)
                        {
                            case ManagerMode.Home:
                                this._Mode = ManagerMode.Home;
                                break;
                            case ManagerMode.AnologTransmitter:
                                this._Mode = ManagerMode.AnologTransmitter;
                                this.InitializeAnologTransmitter();
                                break;
                            case ManagerMode.Calibrator:
                                this.InitializeCalibrator();
                                break;
                            case ManagerMode.Meter:
                                this.InitializeMeter();
                                break;
                            case ManagerMode.DataLogger:
                                this.InitializeDataLogger();
                                break;
                            case ManagerMode.MutilChannelController:
                                this.InitializeMultiChannelController();
                                break;
                            // Task leaves _Mode and the channel list unchanged.
                            case ManagerMode.Task:
                                break;
                            case ManagerMode.ChannelCalibration:
                                this.InitializeChannelCalibration();
                                break;
                            case ManagerMode.PACommunicator:
                            case ManagerMode.FFCommunicator:
                                // its Initialize picks the bus by the mode it enters
                                this._Mode = value;
                                this.InitializeFieldbusCommunicator();
                                break;
                            case ManagerMode.HARTCommunicator:
                                this.InitializeHARTCommunicator();
                                break;
                            case ManagerMode.AirTightness:
                                this._Mode = ManagerMode.AirTightness;
                                break;
                            case ManagerMode.CalDD:
                                this.InitializeCalDD();
                                break;
                        }
                    }
               }

            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Enters HART communicator mode. If slot 0 already holds HART on HART wiring, the existing
        /// pair is kept untouched.
        /// </summary>
        protected void InitializeHARTCommunicator()
        {
            lock (_SyncObject)
            {
                // _Mode is set before the early return, so the mode changes even when the channels
                // are kept.
                _Mode = ManagerMode.HARTCommunicator;
                //如果存在正确的HART配置，就不做任何初始化
                //实际上，已经使用HART接线的时候，就不做任何处理
                if (this._CurrentChannels.Count > 0)
                {
                    // The Count check keeps the index safe when coming from Home, whose list is
                    // empty.
                    if (this._CurrentChannels[0].FunctionType == FunctionType.HART)
                        if (EMChannelProfile.HARTLoopPowerType == HartConnectWiringType.HartWiring)
                        {
                            return;
                        }
                }

            
                // Otherwise both slots are rebuilt with the EM HART channel as the measure.
                this._CurrentChannels = new List<BaseChannel>() { 
                    ElectricityM.Entity.HARTChannel, //idx 0
                    ElectricityS.Entity.CurrentChannel //idx 1
                };

                // If the HART load fails, the EM HART channel is still placed in slot 0.
                if (!this.HARTCommunicatorLoadChannel(FunctionType.HART, true, null))
                {
                    this.CalibratorOnStartUsingMeasureChannel(ElectricityM.Entity.HARTChannel);
                }

                // Restores the saved source type through the HART loader, or falls back to the ES
                // current channel.
                if (!this.HARTCommunicatorLoadChannel(CalibratorChannelSettings.SChannelType, true, null))
                {
                    this.CalibratorOnStartUsingSourceChannel(ElectricityS.Entity.CurrentChannel);
                }
            }
        }

        /// <summary>
        /// Unforced overload, so the Fg input/output pair check below applies.
        /// </summary>
        protected bool HARTCommunicatorLoadChannel(FunctionType type, ChannelConfig config)
        {
            return this.HARTCommunicatorLoadChannel(type, false, config);
        }
        /// <summary>
        /// Channel switch for the HART, PA and FF communicator modes. It accepts HART, Fg, external
        /// and ES source types and refuses the other EM analog types.
        /// </summary>
        protected bool HARTCommunicatorLoadChannel(FunctionType type, bool forceLoad, ChannelConfig config)
        {
            // Without forcing, an Fg input is refused while the source slot holds the matching Fg
            // output, and the other way round. Example: FgMInput returns false while slot 1 is
            // FgMOutput.
            if (!forceLoad)
            {
                switch (type)
                {
                    case FunctionType.FgMInput:
                        if (_CurrentChannels[1].FunctionType == FunctionType.FgMOutput)
                            return false;
                        forceLoad = true;
                        break;
                    case FunctionType.FgPInput:
                        if (_CurrentChannels[1].FunctionType == FunctionType.FgPOutput)
                            return false;
                        forceLoad = true;
                        break;
                    case FunctionType.FgMOutput:
                        if (_CurrentChannels[0].FunctionType == FunctionType.FgMInput)
                            return false;
                        forceLoad = true;
                        break;
                    case FunctionType.FgPOutput:
                        if (_CurrentChannels[0].FunctionType == FunctionType.FgPInput)
                            return false;
                        forceLoad = true;
                        break;
                }
            }

            // Source types stop the current source first. EXTADC48 and the COA/COB aliases are not
            // in this list, so for them the current source is not stopped first.
            if (type == FunctionType.ESCSourceIn || type == FunctionType.ESCSourceEx
                || type == FunctionType.ESCSinkEx || type == FunctionType.ESCSinkIn
                || type == FunctionType.ESMPOR || type == FunctionType.ESMPI || type == FunctionType.ESMPOA
                || type == FunctionType.FgMOutput || type == FunctionType.FgPOutput
                || type == FunctionType.EXTADC10A || type == FunctionType.EXTADC10B)
            {
                if (!CalibratorOnStopUsingSourceChannel())
                    return false;
            }

            // These EM analog types and GSWITCH are refused, so slot 0 keeps its HART or other
            // measure.
            if (type == FunctionType.EPMADC || type == FunctionType.EPMAIEE || type == FunctionType.EPMAIMP
                || type == FunctionType.EPMAOIA || type == FunctionType.EPMAOIEE || type == FunctionType.GSWITCH)
                return false;

            BaseChannel targetChannel;
            // The load passes isOriginal false and noSave false, with forceLoad as adjusted above.
            bool isCanLoad = LoadChannel(type, false, false, forceLoad, config, out targetChannel);
            if (isCanLoad)
            {
                // After the refusal above, only HART, the Fg inputs, EXTPA, EXTPB and BJT510_P
                // from this list get here.
                if (type == FunctionType.EPMADC || type == FunctionType.EPMAIEE || type == FunctionType.EPMAIMP
                    || type == FunctionType.EPMAOIA || type == FunctionType.EPMAOIEE || type == FunctionType.GSWITCH
                    || type == FunctionType.HART || type == FunctionType.FgPInput || type == FunctionType.FgMInput
                    || type == FunctionType.EXTPA || type == FunctionType.EXTPB || type == FunctionType.BJT510_P)
                {
                    this.CalibratorOnStopUsingMeasureChannel();
                }
                // The same slot placement as the calibrator switch, without the switch-channel
                // linking or the ESCSourceIn mode changes.
                switch (type)
                {
                    case FunctionType.HART:
                    case FunctionType.FgPInput:
                    case FunctionType.FgMInput:
                        this.CalibratorOnStartUsingMeasureChannel(targetChannel);
                        break;
                    case FunctionType.ESCSourceIn:
                    case FunctionType.ESCSourceEx:
                    case FunctionType.ESCSinkEx:
                    case FunctionType.ESCSinkIn:
                    case FunctionType.FgPOutput:
                    case FunctionType.FgMOutput:
                        this.CalibratorOnStartUsingSourceChannel(targetChannel);
                        break;
                    case FunctionType.EXTPA:
                        this.CalibratorOnStartUsingMeasureChannel(targetChannel);
                        if (this._OnEPMAMChanged != null)
                            this._OnEPMAMChanged(ExternalModules.Entity.ExtPA);
                        break;
                    case FunctionType.EXTPB:
                        this.CalibratorOnStartUsingMeasureChannel(targetChannel);
                        if (this._OnEPMBMChanged != null)
                            this._OnEPMBMChanged(ExternalModules.Entity.ExtPB);
                        break;
                    case FunctionType.EXTCCA:
                        this.CalibratorOnStartUsingMeasureChannel(targetChannel);
                        if (this._OnEXTAMChanged != null)
                            this._OnEXTAMChanged(ExternalModules.Entity.ExtCCA);
                        break;
                    case FunctionType.EXTCCB:
                        this.CalibratorOnStartUsingMeasureChannel(targetChannel);
                        if (this._OnEXTBMChanged != null)
                            this._OnEXTBMChanged(ExternalModules.Entity.ExtCCB);
                        break;
                    case FunctionType.EXTADC34:
                        this.CalibratorOnStartUsingMeasureChannel(targetChannel);
                        if (this._OnEPMDIFFChanged != null)
                            this._OnEPMDIFFChanged(ExternalModules.Entity.ExtDiff);
                        break;
                    case FunctionType.EXTADC10A:
                        this.CalibratorOnStartUsingSourceChannel(targetChannel);
                        if (this._OnEPMASChanged != null)
                            this._OnEPMASChanged(ExternalModules.Entity.ExtPA);
                        break;
                    case FunctionType.EXTADC10B:
                        this.CalibratorOnStartUsingSourceChannel(targetChannel);
                        if (this._OnEPMBSChanged != null)
                            this._OnEPMBSChanged(ExternalModules.Entity.ExtPB);
                        break;
                    case FunctionType.EXTADC48:
                        this.CalibratorOnStartUsingSourceChannel(targetChannel);
                        if (this._OnEPMDIFFSChanged != null)
                            this._OnEPMDIFFSChanged(ExternalModules.Entity.ExtDiff);
                        break;
                    case FunctionType.EXTADCCOA:
                        this.CalibratorOnStartUsingSourceChannel(targetChannel);
                        if (this._OnEXTASChanged != null)
                            this._OnEXTASChanged(ExternalModules.Entity.ExtCOA);
                        break;
                    case FunctionType.EXTADCCOB:
                        this.CalibratorOnStartUsingSourceChannel(targetChannel);
                        if (this._OnEXTBSChanged != null)
                            this._OnEXTBSChanged(ExternalModules.Entity.ExtCOB);
                        break;

                }
            }
            return isCanLoad;
        }
        #endregion

        #endregion

        #region Channel Manager
        #region Public
        #region Properites

        /// <summary>
        /// 单例管理者
        /// </summary>
        public static ChannelManager Entity
        {
            // Lazy creation with a check before and after taking _SyncObject, so that only one
            // instance is built.
            get
            {
                if (_Entity == null)
                {
                    lock (_SyncObject)
                    {
                        if (_Entity == null)
                        {
                            _Entity = new ChannelManager();
                            // Both placeholder channels start with NaN process values.
                            _Entity.NullMeasureChannel.SetProcessValues(double.NaN);
                            _Entity.NullSourceChannel.SetProcessValues(double.NaN);
                        }
                    }
                }

                return _Entity;
            }
        }

        /// <summary>
        /// Slot meaning depends on the mode: two fixed slots in calibrator-style modes, one in
        /// Meter and ChannelCalibration, and a variable-length list in the multi-channel
        /// controller.
        /// </summary>
        protected List<BaseChannel> _CurrentChannels = new List<BaseChannel>();
        /// <summary>
        /// 当前通道列表
        /// 1.Calibrator 模式：idx 0为当前的测量通道，idx 1为当前源通道
        /// </summary>
        public List<BaseChannel> CurrentChannels
        {
            get
            {
                // Returns a new list on each call, so callers cannot change the manager's slots
                // through it. The elements are the same channel objects, so reference comparisons
                // still work.
                return new List<BaseChannel>(this._CurrentChannels);
            }
        }
        #endregion


        #region Methods
        /// <summary>
        /// Maps a FunctionType to the module that owns it and asks that module to switch. On
        /// success it returns the module's resulting channel; on failure it returns false with
        /// targetChannel null.
        /// </summary>
        protected bool LoadChannel(FunctionType type, bool isOriginal, bool noSave, bool forceLoad, ChannelConfig config, out BaseChannel targetChannel)
        {
            targetChannel = null;

            switch (type)
            {
                // EM types pass only noSave and config to the module; isOriginal is not passed on.
                case FunctionType.EPMADC:
                case FunctionType.EPMAIEE:
                case FunctionType.EPMAOIEE:
                case FunctionType.EPMAOIA:
                case FunctionType.EPMAIMP:
                case FunctionType.GSWITCH:
                case FunctionType.HART:
                    {
                        if (ElectricityM.Entity.LoadChannel(type, noSave, config))
                        {
                            targetChannel = ElectricityM.Entity.CurrentChannel;
                            return true;
                        }
                    }
                    break;
                case FunctionType.ESCSourceIn:
                case FunctionType.ESCSourceEx:
                case FunctionType.ESMPOA:
                case FunctionType.ESMPOR:
                case FunctionType.ESMPI:
                case FunctionType.ESCSinkEx:
                case FunctionType.ESCSinkIn:
                    {
                        if (ElectricityS.Entity.LoadChannel(type, isOriginal, noSave, config))
                        {
                            targetChannel = ElectricityS.Entity.CurrentChannel;
                            return true;
                        }
                    }
                    break;
                // ESPW returns the ES clock channel, not the ES current channel.
                case FunctionType.ESPW:
                    {
                        if (ElectricityS.Entity.LoadChannel(type, isOriginal, noSave, config))
                        {
                            targetChannel = ElectricityS.Entity.ClockChannel;
                            return true;
                        }
                    }
                    break;
                // Bus A is tried first and bus B only when A is offline or refuses the type.
                case FunctionType.PA:
                case FunctionType.FF:
                    {
                        if (ExternalModules.Entity.ExtBusA.IsOnline && ExternalModules.Entity.ExtBusA.LoadChannel(type))
                        {
                            targetChannel = ExternalModules.Entity.ExtBusA.CurrentChannel;
                            return true;
                        }

                        if (ExternalModules.Entity.ExtBusB.IsOnline && ExternalModules.Entity.ExtBusB.LoadChannel(type))
                        {
                            targetChannel = ExternalModules.Entity.ExtBusB.CurrentChannel;
                            return true;
                        }
                    }
                    break;
                // The pressure modules are returned as they are, with no online check, so these
                // cases always succeed.
                case FunctionType.EXTPA:
                case FunctionType.EXTADC10A:
                    targetChannel = ExternalModules.Entity.ExtPA;
                    return true;
                case FunctionType.EXTPB:
                case FunctionType.EXTADC10B:
                    targetChannel = ExternalModules.Entity.ExtPB;
                    return true;
                // The differential module depends on a configuration switch, not on an IsOnline
                // check.
                case FunctionType.EXTADC34:
                case FunctionType.EXTADC48:
                    if (Core.Settings.DifferentialPressureModuleConfig.Enable)
                    {
                        targetChannel = ExternalModules.Entity.ExtDiff;
                        return true;
                    }
                    break;
                // The remaining external modules and BMP need to be online.
                case FunctionType.EXTADCCOA:
                    if (ExternalModules.Entity.ExtCOA.IsOnline)
                    {
                        targetChannel = ExternalModules.Entity.ExtCOA;
                        return true;
                    }
                    break;
                case FunctionType.EXTADCCOB:
                    if (ExternalModules.Entity.ExtCOB.IsOnline)
                    {
                        targetChannel = ExternalModules.Entity.ExtCOB;
                        return true;
                    }
                    break;
                case FunctionType.EXTCCA:
                    if (ExternalModules.Entity.ExtCCA.IsOnline)
                    {
                        targetChannel = ExternalModules.Entity.ExtCCA;
                        return true;
                    }
                    break;
                case FunctionType.EXTCCB:
                    if (ExternalModules.Entity.ExtCCB.IsOnline)
                    {
                        targetChannel = ExternalModules.Entity.ExtCCB;
                        return true;
                    }
                    break;
                case FunctionType.BMP:
                    if (BMP.Entity.IsOnline)
                    {
                        targetChannel = BMP.Entity;
                        return true;
                    }
                    break;
            }


            // Any type without a case here, such as EXTADC48 when the differential module is
            // disabled, returns false.
            return false;
        }

        /// <summary>
        /// Load Channel
        /// </summary>
        /// <param name="type"></param>
        /// <param name="config">设定的参数，为null的情况下表示使用默认参数，
        /// 其他请按照参考各个类，比如ElectricS.ESConfigs</param>
        /// <param name="changeIfSame">当通道已处于当前模式，若为true，则会重新载入配置否则不会修改任何配置</param>
        /// <returns></returns>
        public bool LoadChannel(FunctionType type, ChannelConfig config, bool changeIfSame)
        {
            // With changeIfSame false, a type already present in any slot returns true without
            // reloading. The check compares reported types, so EXTADC10A is not matched by ExtPA,
            // which reports EXTPA.
            if (!changeIfSame)
            {
                if (CurrentChannels.Select(i => i.FunctionType).Contains(type))
                {
                    return true;
                }
            }
            return LoadChannel(type, config);
        }
        /// <summary>
        /// Public entry for switching channels. It holds _SyncObject and routes to the current
        /// mode's loader; modes without a case, such as Task, return false.
        /// </summary>
        public bool LoadChannel(FunctionType type, ChannelConfig config = null)
        {
            lock (_SyncObject)
            {

                bool result = false;
                switch (_Mode)
                {
                    // In Home the module is switched with noSave true, and the channel is not
                    // added to _CurrentChannels.
                    case ManagerMode.Home:
                        {
                            BaseChannel targetChannel;
                            result = LoadChannel(type, false, true, true, config, out targetChannel);
                        }
                        break;
                    case ManagerMode.AnologTransmitter:
                        {
                            // Analog transmitter loads are always forced. _Mode is then set again
                            // to AnologTransmitter.
                            result = this.CalibratorLoadChannel(type, true, config);
                            this._Mode = ManagerMode.AnologTransmitter;
                        }
                        break;
                    case ManagerMode.CalDD:
                    // CalDD and Calibrator use the unforced overload, but the three-argument
                    // version forces the load anyway.
                    case ManagerMode.Calibrator:
                        {
                            
                            result = this.CalibratorLoadChannel(type, config);
                        }
                        break;
                    case ManagerMode.Meter:
                        {
                            result = this.MeterLoadChannel(type, config);
                        }
                        break;
                    case ManagerMode.DataLogger:
                        {
                            result = this.DataLoggerLoadChannel(type, config);
                        }
                        break;
                    case ManagerMode.MutilChannelController:
                        {
                            result = this.MultiChannelControllerLoadChannel(type, config);
                        }
                        break;
                    case ManagerMode.Task:
                        break;
                    case ManagerMode.ChannelCalibration:
                        {
                            result = this.ChannelCalibrationLoadChannel(type, config);
                        }
                        break;
                    case ManagerMode.PACommunicator:
                    case ManagerMode.FFCommunicator:
                    // All three communicator modes go through the HART loader, unforced, so the Fg
                    // pair check applies.
                    case ManagerMode.HARTCommunicator:
                        {
                            result = this.HARTCommunicatorLoadChannel(type, config);
                        }
                        break;
                    case ManagerMode.AirTightness:
                        {
                            result = this.AirTightnessLoadChannel(type, config);
                        }
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Starts output with no config, unit or dwell time.
        /// </summary>
        public bool StartOutput(int channelNo, double target)
        {
            return this.StartOutput(channelNo, target, null);
        }

        /// <summary>
        /// Passes a null unit, a delay of -1 and no arrival callback.
        /// </summary>
        public bool StartOutput(int channelNo, double target, ChannelConfig config)
        {
            return StartOutput(channelNo, target, null, -1, config, null);
        }

        /// <summary>
        /// Takes value, unit, dwell time and arrival callback from the test point. A null test
        /// point returns false.
        /// </summary>
        public bool StartOutput(int channelNo, TestingPoint testPoint)
        {
            if (testPoint != null)
            {
                return StartOutput(channelNo, (double)testPoint.Point, testPoint.PointUnit, testPoint.DwellTimeSeconds, null, testPoint.TargetDelayArrivedTick);
            }
            else
                return false;
        }

        /// <summary>
        /// Holds _SyncObject and routes to the mode's output method. Home, Meter, DataLogger, Task
        /// and any mode without a case return false.
        /// </summary>
        public bool StartOutput(int channelNo, double targetValue, Unit unit, int delaySec, ChannelConfig config, OnTargetArrivalChangedEventHandler targetDelayArrivedTick)
        {
            lock (_SyncObject)
            {
                bool result = false;
                switch (_Mode)
                {
                    case ManagerMode.Home:
                        break;
                    case ManagerMode.CalDD:
                    case ManagerMode.Calibrator:
                    case ManagerMode.HARTCommunicator:
                    case ManagerMode.PACommunicator:
                    case ManagerMode.FFCommunicator:
                    case ManagerMode.AnologTransmitter:
                        {
                            // In these modes only channel 1, the source slot, can output.
                            result = this.CalibratorStartOutput(channelNo, targetValue, unit, delaySec, config, targetDelayArrivedTick);
                        }
                        break;
                    case ManagerMode.Meter:
                        break;
                    case ManagerMode.DataLogger:
                        break;
                    case ManagerMode.Task:
                        break;
                    case ManagerMode.ChannelCalibration:
                        {
                            // Only value and channel are passed; unit, delay, config and callback
                            // are dropped.
                            result = this.ChannelCalibrationStartOutput(channelNo, targetValue);
                        }
                        break;
                }
                return result;
            }
        }

        public List<BaseChannel> GetChannelList(int channelNo)
        {
            List<BaseChannel> result = null;

            // 当前街通道添加进去
            // 并且更新channel显示下拉菜单
            lock (_SyncObject)
            {
                // Routes to the mode's candidate list. Home, Meter, Task and ChannelCalibration
                // return null.
                switch (_Mode)
                {
                    case ManagerMode.Home:
                        break;
                    case ManagerMode.AnologTransmitter:
                        result = AnologTransmitterGetChannelList(channelNo);
                        break;
                    case ManagerMode.CalDD:
                    case ManagerMode.Calibrator:
                    case ManagerMode.HARTCommunicator:
                    case ManagerMode.PACommunicator:
                    case ManagerMode.FFCommunicator:
                        result = CalibratorGetChannelList(channelNo);
                        break;
                    case ManagerMode.Meter:
                        break;
                    case ManagerMode.MutilChannelController:
                        result = this.MutliChannelTestGetChannelList(channelNo);
                        break;
                    case ManagerMode.DataLogger:
                        result = this.DataLoggerGetChannelList(channelNo);
                        break;
                    case ManagerMode.Task:
                        break;
                    case ManagerMode.ChannelCalibration:
                        break;
                    case ManagerMode.AirTightness:
                        result = this.AirTightnessGetChannelList(channelNo);
                        break;
                }
                return result;
            }
        }


        #region 1.MultiChannelController
        /// <summary>
        /// Sets _Mode to Meter, not Task, and empties the list.
        /// </summary>
        protected void InitializeTask()
        {
            lock (_SyncObject)
            {
                _Mode = ManagerMode.Meter;
                this._CurrentChannels = new List<BaseChannel>();
            }
        }

        /// <summary>
        /// Adds or replaces a channel in the multi-channel list so that each module type appears in
        /// one slot, except that ESPW is always added.
        /// </summary>
        protected bool MultiChannelControllerLoadChannel(FunctionType type, ChannelConfig config)
        {
            ModuleType moduleType = GetModuleType(type);

            // A type that maps to no module (value 0) is refused before any load.
            if (moduleType == 0)
                return false;

            int removeIndex = -1;

            if (this._CurrentChannels.Count > 0)
            {
                int index = 0;
                // Finds the first slot whose channel belongs to the same module. Example: loading
                // HART when slot 0 holds EPMADC gives removeIndex 0, since both map to IEE.
                foreach (BaseChannel currentChannel in this._CurrentChannels)
                {
                    if (moduleType == GetModuleType(currentChannel.FunctionType))
                    {
                        removeIndex = index;
                        break;
                    }
                    index++;
                }
            }

            BaseChannel targetChannel;
            // Forced load with noSave false.
            bool result = this.LoadChannel(type, false, false, true, config, out targetChannel);

            if (result && targetChannel != null)
            {
                // A new module type, or any ESPW load, adds a slot instead of replacing one.
                if (removeIndex == -1 || targetChannel.FunctionType == FunctionType.ESPW)
                //加载mpo的时候，直接放在最后两位，这是一个临时的修改方式
                {
                    bool existFg = false;
                    foreach (BaseChannel item in _CurrentChannels)
                    {
                        if (item.FunctionType == FunctionType.ESPW)
                        {
                            existFg = true;
                            break;
                        }
                    }

                    // When an ESPW channel is already present and there are more than two slots,
                    // the new channel goes before the last two. Example: with [A, B, C], where one
                    // of them is ESPW, it is inserted at index 1, giving [A, new, B, C].
                    if (existFg && _CurrentChannels.Count > 2)
                    {
                        this._CurrentChannels.Insert(this._CurrentChannels.Count - 2, targetChannel);
                    }
                    else
                    {
                        this._CurrentChannels.Add(targetChannel);
                    }
                }
                else
                {
                    // Replacing a slot releases the old channel's alarm first.
                    this.MutilChannelControllerOnStopUsingChannel(this._CurrentChannels[removeIndex]);
                    this._CurrentChannels[removeIndex] = targetChannel;
                }

                // Every channel placed here gets its over-range alarm enabled.
                this.MutilChannelControllerOnStartUsingChannel(targetChannel);
            }

            return result;
        }

        /// <summary>
        /// Enters the multi-channel controller with an empty list; channels are added later through
        /// LoadChannel.
        /// </summary>
        protected void InitializeMultiChannelController()
        {
            lock (_SyncObject)
            {
                _Mode = ManagerMode.MutilChannelController;
                this._CurrentChannels = new List<BaseChannel>();
            }
        }

        /// <summary>
        /// Builds the picker for the multi-channel controller. -1 offers modules not yet in the
        /// list, an existing slot index offers that slot's module, -2 offers every allowed module,
        /// and other numbers give null.
        /// </summary>
        protected List<BaseChannel> MutliChannelTestGetChannelList(int channelNo)
        {
            List<BaseChannel> result = null;

            // Modules that can appear in the multi-channel list. Fg and BMP are not offered.
            List<ModuleType> allowModules = new List<ModuleType>
                {
                    ModuleType.IEE, 
                    ModuleType.EXTPA,
                    ModuleType.EXTPB,
                    ModuleType.EXTDiff,
                    ModuleType.ExtCCA,
                    ModuleType.ExtCCB,
                    ModuleType.ExtCOA,
                    ModuleType.ExtCOB,
                    ModuleType.ES
                };

            // For -1, each module already present is removed from the allowed list, so the result
            // is null once all nine are in use.
            ModuleType addonType;
            // 当前街通道添加进去
            // 并且更新channel显示下拉菜单
            if (channelNo == -1)
            {
                //去除当前已经存在的模块类型
                if (this._CurrentChannels.Count > 0)
                {
                    foreach (BaseChannel channel in this._CurrentChannels)
                    {
                        addonType = GetModuleType(channel.FunctionType);
                        if (allowModules.Contains(addonType))
                            allowModules.Remove(addonType);
                    }
                }

                if (allowModules.Count > 0)
                {
                    result = new List<BaseChannel>();
                    foreach (ModuleType item in allowModules)
                    {
                        MutilChannelTestGetChannelList(item, result);
                    }
                }
            }
            else if (channelNo >= 0 && channelNo < _CurrentChannels.Count)
            {
                // For an existing slot, only channels of that slot's module are offered. A module
                // outside the switch below, such as FgA, gives an empty list.
                result = new List<BaseChannel>();
                MutilChannelTestGetChannelList(GetModuleType(CurrentChannels[channelNo].FunctionType), result);
            }
            else if (channelNo == -2)
            {
                if (allowModules.Count > 0)
                {
                    result = new List<BaseChannel>();
                    foreach (ModuleType item in allowModules)
                    {
                        MutilChannelTestGetChannelList(item, result);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Adds the channels of one module to channelList when that module is available. Unknown
        /// modules add nothing.
        /// </summary>
        protected void MutilChannelTestGetChannelList(ModuleType moduleType, List<BaseChannel> channelList)
        {
            switch (moduleType)
            {
                case ModuleType.IEE:
                    if (ElectricityM.Entity.IsOnline)
                    {
                        // The HART setting only decides whether HART is copied in; the next lines
                        // then remove GSWITCH and HART in both cases.
                        if (Core.Settings.SOLVIZAHost.HARTEnable)
                            channelList.AddRange(ElectricityM.ChannelDic.Values.ToArray());
                        else
                            channelList.AddRange(ElectricityM.ChannelDic.Where(i => i.Key != FunctionType.HART).Select(i => i.Value).ToArray());

                        channelList.Remove(ElectricityM.ChannelDic[FunctionType.GSWITCH]);
                        channelList.Remove(ElectricityM.ChannelDic[FunctionType.HART]);
                    }
                    break;
                case ModuleType.ES:
                    if (ElectricityS.Entity.IsOnline)
                    {
                        channelList.AddRange(ElectricityS.ChannelDic.Values.ToArray());
                    }
                    break;
                case ModuleType.EXTPA:
                    if (ExternalModules.Entity.ExtPA.IsOnline)
                    {
                        channelList.Add(ExternalModules.Entity.ExtPA);
                    }
                    break;
                case ModuleType.EXTPB:
                    if (ExternalModules.Entity.ExtPB.IsOnline)
                    {
                        channelList.Add(ExternalModules.Entity.ExtPB);
                    }
                    break;
                // The differential module follows the configuration switch, as in LoadChannel.
                case ModuleType.EXTDiff:
                    if (Core.Settings.DifferentialPressureModuleConfig.Enable)
                    {
                        channelList.Add(ExternalModules.Entity.ExtDiff);
                    }
                    break;
                case ModuleType.ExtCCA:
                    if (ExternalModules.Entity.ExtCCA.IsOnline)
                    {
                        channelList.Add(ExternalModules.Entity.ExtCCA);
                    }
                    break;

                case ModuleType.ExtCCB:
                    if (ExternalModules.Entity.ExtCCB.IsOnline)
                    {
                        channelList.Add(ExternalModules.Entity.ExtCCB);
                    }
                    break;
                case ModuleType.ExtCOA:
                    if (ExternalModules.Entity.ExtCOA.IsOnline)
                    {
                        channelList.Add(ExternalModules.Entity.ExtCOA);
                    }
                    break;
                case ModuleType.ExtCOB:
                    if (ExternalModules.Entity.ExtCOB.IsOnline)
                    {
                        channelList.Add(ExternalModules.Entity.ExtCOB);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Empties the list only in multi-channel mode, releasing each channel's alarm first.
        /// Returns true in that mode even when the list was already empty, and false in any other
        /// mode.
        /// </summary>
        public bool MutilChannelControllerClearChannels()
        {
            bool result = false;
            lock (_SyncObject)
            {
                if (this._Mode == ManagerMode.MutilChannelController)
                {
                    if (this._CurrentChannels.Count > 0)
                    {
                        foreach (BaseChannel channel in this._CurrentChannels)
                        {
                            this.MutilChannelControllerOnStopUsingChannel(channel);
                        }

                        this._CurrentChannels.Clear();
                    }
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Removes one slot in multi-channel mode. Returns false for another mode or an index out
        /// of range.
        /// </summary>
        public bool MutilChannelControllerRemoveChannel(int channelIndex)
        {
            bool result = false;
            lock (_SyncObject)
            {
                // Reads the Mode property; its getter takes no lock, so this does not block inside
                // the lock already held.
                if (this.Mode == ManagerMode.MutilChannelController)
                {
                    if (channelIndex >= 0)
                    {
                        if (this._CurrentChannels.Count > channelIndex)
                        {
                            this.MutilChannelControllerOnStopUsingChannel(this._CurrentChannels[channelIndex]);
                            this._CurrentChannels.RemoveAt(channelIndex);
                            result = true;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Pressure channels keep their alarm when removed. Always returns true.
        /// </summary>
        protected bool MutilChannelControllerOnStopUsingChannel(BaseChannel targetChannel)
        {
            if (!(targetChannel is PressureChannel))
                targetChannel.OverRangeAlarmEnabled = false;


            return true;

        }

        protected bool MutilChannelControllerOnStartUsingChannel(BaseChannel targetChannel)
        {
            targetChannel.OverRangeAlarmEnabled = true;
            return true;
        }
        #endregion

        /// <summary>
        /// Meter uses one slot, seeded with the EM current channel.
        /// </summary>
        protected void InitializeMeter()
        {
            lock (_SyncObject)
            {
                _Mode = ManagerMode.Meter;
                this._CurrentChannels = new List<BaseChannel>() { 
                    ElectricityM.Entity.CurrentChannel
                };
            }
        }

        /// <summary>
        /// Loads a channel for Meter mode and puts measure, HART and ES current types or the
        /// pressure/differential modules into the single slot. Other types are loaded but not
        /// placed.
        /// </summary>
        protected bool MeterLoadChannel(FunctionType type, ChannelConfig config)
        {
            BaseChannel targetChannel;
            bool result = this.LoadChannel(type, false, false, true, config, out targetChannel);
            if (result)
            {
                switch (type)
                {
                    case FunctionType.EPMADC:
                    case FunctionType.EPMAIEE:
                    case FunctionType.EPMAIMP:
                    case FunctionType.EPMAOIA:
                    case FunctionType.EPMAOIEE:
                    case FunctionType.GSWITCH:
                    case FunctionType.HART:
                    case FunctionType.ESCSourceIn:
                    case FunctionType.ESCSourceEx:
                    case FunctionType.ESCSinkEx:
                    case FunctionType.ESCSinkIn:
                    case FunctionType.FgPInput:
                    case FunctionType.FgMInput:
                        // Slots are replaced directly here, with no alarm changes.
                        _CurrentChannels[0] = targetChannel;
                        break;
                    case FunctionType.EXTPA:
                        _CurrentChannels[0] = ExternalModules.Entity.ExtPA;
                        if (this._OnEPMAMChanged != null)
                            this._OnEPMAMChanged(ExternalModules.Entity.ExtPA);
                        break;
                    case FunctionType.EXTPB:
                        _CurrentChannels[0] = ExternalModules.Entity.ExtPB;
                        if (this._OnEPMBMChanged != null)
                            this._OnEPMBMChanged(ExternalModules.Entity.ExtPB);
                        break;
                    case FunctionType.EXTADC34:
                        _CurrentChannels[0] = ExternalModules.Entity.ExtDiff;
                        if (this._OnEPMDIFFChanged != null)
                            this._OnEPMDIFFChanged(ExternalModules.Entity.ExtDiff);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// ChannelCalibration uses one slot, seeded with the EM current channel.
        /// </summary>
        protected void InitializeChannelCalibration()
        {
            lock (_SyncObject)
            {
                _Mode = ManagerMode.ChannelCalibration;
                this._CurrentChannels = new List<BaseChannel>() { 
                    ElectricityM.Entity.CurrentChannel
                };
            }
        }
        /// <summary>
        /// Leaving channel calibration turns off the alarm of a non-pressure channel in the single
        /// slot.
        /// </summary>
        protected void ExitChannelCalibration()
        {
            if (!(_CurrentChannels[0] is PressureChannel))
                _CurrentChannels[0].OverRangeAlarmEnabled = false;
        }
        /// <summary>
        /// Puts any loaded measure, output or external channel into the single slot. Only measure
        /// types get the alarm enabled.
        /// </summary>
        protected bool ChannelCalibrationLoadChannel(FunctionType type, ChannelConfig config)
        {
            BaseChannel targetChannel;
            // Loads with isOriginal true and noSave true, unlike the other modes.
            bool result = this.LoadChannel(type, true, true, true, config, out targetChannel);
            if (result)
            {
                switch (type)
                {
                    case FunctionType.EPMADC:
                    case FunctionType.EPMAIEE:
                    case FunctionType.EPMAIMP:
                    case FunctionType.EPMAOIA:
                    case FunctionType.EPMAOIEE:
                    case FunctionType.GSWITCH:
                    case FunctionType.HART:
                    case FunctionType.FgPInput:
                    case FunctionType.FgMInput:
                        _CurrentChannels[0] = targetChannel;
                        _CurrentChannels[0].OverRangeAlarmEnabled = true;
                        break;
                    case FunctionType.ESCSourceEx:
                    case FunctionType.ESCSinkEx:
                    case FunctionType.ESCSinkIn:
                    case FunctionType.ESMPOR:
                    case FunctionType.ESMPI:
                    case FunctionType.ESMPOA:
                    case FunctionType.FgPOutput:
                    case FunctionType.FgMOutput:
                        _CurrentChannels[0] = targetChannel;
                        break;
                    // ESCSourceIn is always put into Internal mode here.
                    case FunctionType.ESCSourceIn:
                        _CurrentChannels[0] = targetChannel;
                        var ch = _CurrentChannels[0] as ESCurrentChannel;
                        ch.Mode = CurrentMode.Internal;
                        break;
                    case FunctionType.EXTPA:
                        _CurrentChannels[0] = ExternalModules.Entity.ExtPA;
                        if (this._OnEPMAMChanged != null)
                            this._OnEPMAMChanged(ExternalModules.Entity.ExtPA);
                        break;

                    case FunctionType.EXTPB:
                        _CurrentChannels[0] = ExternalModules.Entity.ExtPB;
                        if (this._OnEPMBMChanged != null)
                            this._OnEPMBMChanged(ExternalModules.Entity.ExtPB);
                        break;
                    case FunctionType.EXTADC34:
                        _CurrentChannels[0] = ExternalModules.Entity.ExtDiff;
                        if (this._OnEPMDIFFChanged != null)
                            this._OnEPMDIFFChanged(ExternalModules.Entity.ExtDiff);
                        break;
                    case FunctionType.EXTCCA:
                        _CurrentChannels[0] = ExternalModules.Entity.ExtCCA;
                        if (this._OnEXTAMChanged != null)
                            this._OnEXTAMChanged(ExternalModules.Entity.ExtCCA);
                        break;
                    case FunctionType.EXTCCB:
                        _CurrentChannels[0] = ExternalModules.Entity.ExtCCB;
                        if (this._OnEXTBMChanged != null)
                            this._OnEXTBMChanged(ExternalModules.Entity.ExtCCB);
                        break;
                    case FunctionType.EXTADCCOA:
                        _CurrentChannels[0] = ExternalModules.Entity.ExtCOA;
                        if (this._OnEXTASChanged != null)
                            this._OnEXTASChanged(ExternalModules.Entity.ExtCOA);
                        break;

                    case FunctionType.EXTADCCOB:
                        _CurrentChannels[0] = ExternalModules.Entity.ExtCOB;
                        if (this._OnEXTBSChanged != null)
                            this._OnEXTBSChanged(ExternalModules.Entity.ExtCOB);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Only slot 0 can output in this mode; other channel numbers return false.
        /// </summary>
        protected bool ChannelCalibrationStartOutput(int channelNo, double targetValue)
        {
            if (channelNo == 0)
            {

                bool result = false;
                IOutputable output = _CurrentChannels[0] as IOutputable;
                if (output != null)
                {
                    // A non-outputable channel in slot 0 gives false.
                    result = output.StartOutput(targetValue, true, null, false);
                }

                return result;
            }
            return false;
        }
        #endregion

        #region Private
        /// <summary>
        /// Static lock shared by singleton creation and every mode, load and output call.
        /// </summary>
        protected static object _SyncObject = new object();
        /// <summary>
        /// Created on first read of Entity.
        /// </summary>
        protected static ChannelManager _Entity = null;
        #endregion
        #endregion
        #endregion
    }
}
