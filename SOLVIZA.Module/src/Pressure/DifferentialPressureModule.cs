/*
 * A differential pressure channel computes its reading from two external pressure inputs, A and B,
 * instead of from its own sensor. DoOnlineWork converts both inputs to kPa and passes them to
 * SetProcessValues. That method takes the difference in the configured direction, subtracts the
 * stored zero offset, then runs filtering, over-range checks, tare and statistics in that order,
 * and publishes the tared value. Settings are loaded lazily on first access and changed through
 * SetConfig, which can persist them. Start registers a stabilization check and launches a thread
 * that samples the filtered value every 330 ms; Stop ends both. ModuleStatus drives IsOnline and
 * the channel name, and clears the range when the module goes offline or shuts down.
 */
namespace SOLVIZA.Module.Pressure
{
    using SOLVIZA.Communication;
    using SOLVIZA.Core;
    using Settings = SOLVIZA.Core.Settings;
    using SOLVIZA.Module;
    using SOLVIZA.Module.BaseChannels;
    using SOLVIZA.Module.Base;
    using SOLVIZA.Module.ChannelConfigs;
    using SOLVIZA.Module.Common;
    using SOLVIZA.Module.ExternalModules;
    using SOLVIZA.Module.Functions;
    using XmasCE.Application.Core;
    using XmasCE.Comm.Dispatcher;
    using XmasCE.Conversion;
    using XmasCE.IO.Log;
    using System;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Threading;

    public class DifferentialPressureModule : PressureChannel, IGetSourceValue, IModule
    {
        #region private variables
        /// <summary>
        /// Cache filled on the first read of ChannelSettings; every later access and every save
        /// goes through this same object.
        /// </summary>
        private PressureChannelSettings _channelSettings = null;
        /// <summary>
        /// The over-range limits stay NaN until SetOverrangeLimits succeeds for a DIFF range. Any
        /// comparison with NaN is false, so while they are NaN neither over-range flag can become
        /// true.
        /// </summary>
        private double _OverRangeHighLimitInkPaD = System.Double.NaN;
        private double _OverRangeHighHighLimitInkPaD = System.Double.NaN;
        private double _OverRangeLowLimitInkPaD = System.Double.NaN;
        private double _OverRangeLowLowLimitInkPaD = System.Double.NaN;
        /// <summary>
        /// Stabilization check registered with StabilizationManager in Start and removed in Stop.
        /// </summary>
        private StabilzingTask _StabilizingTask = null;
        /// <summary>
        /// Sampler thread created by Start. Stop sets this to null, and UpdateSamplePoint compares
        /// it with the current thread, so an older sampler exits after its next sleep.
        /// </summary>
        private Thread _stabilizingUpdateTask = null;
        private bool stabilizeUpdateThreadRunning = false;
        /// <summary>
        /// Serves both as the sampler's sleep time and as the sample interval passed to
        /// UpdateMeasureSamples, so both stay in step.
        /// </summary>
        private int updateStabilizeInterval = 330; //in milliseconds
        /// <summary>
        /// Filtered, untared difference in kPa, written by SetProcessValues and read by the sampler
        /// thread.
        /// </summary>
        private float stabilizingPoint = System.Single.NaN;
        /// <summary>
        /// Last A and B inputs converted to the display range unit, shown as SV and TV.
        /// </summary>
        private double _extA = 0;
        private double _extB = 0;

        public override string ItemText
        {
            get { return (InnerRange != null) ? InnerRange.RangeText : string.Empty; }
        }

        public override ChannelSettings ChannelSettings
        {
            get
            {
                // Only the first access loads settings. The field is assigned before the feature
                // callbacks replay, so when the callback reads ChannelSettings it gets the cached
                // object instead of re-entering this branch. Replaying all four feature types
                // makes filter, tare, stable and statistic state match the loaded settings.
                if (_channelSettings == null)
                {
                    _channelSettings = PressureChannelSettings.GetPressureChSettings(this, SN);
                    _channelSettings.OnChannelFeatureSettingsChanged = ChannelSetting_OnChFuncItemConfigChanged;
                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.Filter);
                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.Tare);
                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.Stable);
                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.Statistic);
                }

                return _channelSettings;
            }
        }

        /// <summary>
        /// Cast view of ChannelSettings; it relies on GetPressureChSettings returning a
        /// PressureChannelSettings.
        /// </summary>
        public PressureChannelSettings PMChannelSettings
        {
            get { return (PressureChannelSettings)ChannelSettings; }
        }

        /// <summary>
        /// A new PressureConfig is built on every read, so callers can change the returned object
        /// without touching settings until they pass it to SetConfig.
        /// </summary>
        public override ChannelConfig CurrentConfig
        {
            get
            {
                return new PressureConfig(
                          ChannelSettings.Digits,
                          PMChannelSettings.UnitID,
                          false,
                          PMChannelSettings.PMReadingRate,
                          PMChannelSettings.PType,
                          ChannelSettings.FilterConfig,
                          ChannelSettings.TareConfig,
                          ChannelSettings.StableConfig,
                          ChannelSettings.DataStatisticsConfig);
            }
        }

        public override ChannelConfig ProfileConfig
        {
            get
            {
                // Fetched again on each call instead of using the _channelSettings cache.
                PressureChannelSettings channelSettings = PressureChannelSettings.GetPressureChSettings(this, SN);
                return new PressureConfig(
                          channelSettings.Digits,
                          channelSettings.UnitID,
                          false,
                          channelSettings.PMReadingRate,
                          channelSettings.PType,
                          channelSettings.FilterConfig,
                          channelSettings.TareConfig,
                          channelSettings.StableConfig,
                          channelSettings.DataStatisticsConfig);
            }
        }

        /// <summary>
        /// Applies a PressureConfig to settings, range and variables, raises the config-changed
        /// event, and saves. It returns false without doing anything when config is not a
        /// PressureConfig. Unit, range digits and variable units are reapplied on every call, even
        /// when nothing changed.
        /// </summary>
        public override bool SetConfig(ChannelConfig config)
        {
            bool success = false;
            bool primitiveConfigChanged = false;
            PressureConfig pressureConfig = config as PressureConfig;
            PressureChannelSettings settings = (PressureChannelSettings)ChannelSettings;

            // Set when the unit, the pressure type or the tare config changes. Statistics
            // collected under the old setting would then mix incompatible values, so they are
            // reset.
            bool clearTaredData = false;

            if (pressureConfig != null)
            {
                if (settings.UnitID != pressureConfig.UnitID)
                {
                    settings.UnitID = pressureConfig.UnitID;
                    clearTaredData = true;
                }

                if (settings.PType != pressureConfig.PType)
                {
                    settings.PType = pressureConfig.PType;
                    clearTaredData = true;
                }

                //set resolution
                settings.Digits = pressureConfig.Digits;

                // The range must take the new unit and type before the filter and tared variables
                // copy its unit, digits and decimals.
                TPressureRange.SetPUnitAndPType(PRange, (PressureUnit)Units.GetUnitById(settings.UnitID), settings.PType, InnerRange);
                TRange.SetDigits(PRange, settings.Digits);

                TVar.SetUnit(FilterVar, PRange.Unit, PRange.Digits, PRange.Decimals);
                TVar.SetUnit(TaredVar, PRange.Unit, PRange.Digits, PRange.Decimals);

                // Used when no GetAtmosphere provider is set, so the pressure type conversion
                // always gets a value.
                double atmosphere = 100;  //default value
                if (null != GetAtmosphere)
                {
                    atmosphere = GetAtmosphere();
                }

                TPressureVar.SetPType(FilterVar as TPressureVar, PRange.PType, atmosphere);
                TPressureVar.SetPType(TaredVar as TPressureVar, PRange.PType, atmosphere);

                // Any feature config change marks primitiveConfigChanged, so the advanced config
                // is saved together with the general one.
                if (settings.DataStatisticsConfig != pressureConfig.DataStatisticsConfig)
                {
                    primitiveConfigChanged = true;
                    settings.DataStatisticsConfig = pressureConfig.DataStatisticsConfig;
                }

                if (settings.FilterConfig != pressureConfig.FilterConfig)
                {
                    primitiveConfigChanged = true;
                    settings.FilterConfig = pressureConfig.FilterConfig;
                }

                if (settings.TareConfig != pressureConfig.TareConfig)
                {
                    clearTaredData = true;
                    primitiveConfigChanged = true;
                    settings.TareConfig = pressureConfig.TareConfig;
                }

                if (settings.StableConfig != pressureConfig.StableConfig)
                {
                    primitiveConfigChanged = true;
                    settings.StableConfig = pressureConfig.StableConfig;
                }

                if (clearTaredData)
                {
                    this.DataStatisticFunc.Reset();
                }

                // Raised before saving, so listeners see the new config even if saving then runs
                // into trouble.
                TriggerOnChannelConfigChanged(CurrentConfig);

                SaveChannelSettings(primitiveConfigChanged);

                success = true;
            }

            return success;
        }
        #endregion

        #region sanity check
        public double OverRangeHighLimitInkPaD
        {
            get { return this._OverRangeHighLimitInkPaD; }
            protected set { this._OverRangeHighLimitInkPaD = value; }
        }

        public double OverRangeHighHighLimitInkPaD
        {
            get { return this._OverRangeHighHighLimitInkPaD; }
            protected set { this._OverRangeHighHighLimitInkPaD = value; }
        }

        public double OverRangeLowLimitInkPaD
        {
            get { return this._OverRangeLowLimitInkPaD; }
            protected set { this._OverRangeLowLimitInkPaD = value; }
        }

        public double OverRangeLowLowLimitInkPaD
        {
            get { return this._OverRangeLowLowLimitInkPaD; }
            protected set { this._OverRangeLowLowLimitInkPaD = value; }
        }

        /// <summary>
        /// Derives the four kPa limits from the range span. It works only for DIFF ranges; for any
        /// other type it returns false and leaves the previous limits unchanged. Example: LRV -10
        /// kPa, URV 10 kPa, PLowLimit 0.1 gives a margin of 20 × 0.1 = 2, so the limits are -12 and
        /// 12. A PLowLowLimit of 0.2 gives -14 and 14.
        /// </summary>
        protected bool SetOverrangeLimits(TPressureRange innerRange)
        {
            bool success = false;
            if (innerRange != null)
            {
                if (innerRange.PType == PressureType.DIFF)
                {
                    // The margin is computed in the range unit and converted to kPa only
                    // afterwards, so the span and the margin are scaled the same way.
                    double pressureD1 = System.Math.Abs(innerRange.URV - innerRange.LRV) * Settings.OverRangeProfile.PLowLimit;

                    pressureD1 = PressureUnit.ConverttoKPa(pressureD1, innerRange.PUnit);
                    double pressureLowd1 = PressureUnit.ConverttoKPa(innerRange.LRV, innerRange.PUnit);
                    double pressureHighd1 = PressureUnit.ConverttoKPa(innerRange.URV, innerRange.PUnit);

                    this.OverRangeLowLimitInkPaD = pressureLowd1 - pressureD1;
                    this.OverRangeHighLimitInkPaD = pressureHighd1 + pressureD1;

                    // The outer (alarm) limits use the same LRV and URV in kPa but a separate
                    // factor from the over-range profile.
                    pressureD1 = System.Math.Abs(innerRange.URV - innerRange.LRV) * Settings.OverRangeProfile.PLowLowLimit;
                    pressureD1 = PressureUnit.ConverttoKPa(pressureD1, innerRange.PUnit);

                    this.OverRangeLowLowLimitInkPaD = pressureLowd1 - pressureD1;
                    this.OverRangeHighHighLimitInkPaD = pressureHighd1 + pressureD1;

                    success = true;
                }
            }
            return success;
        }
        #endregion

        #region new member variable override

        public override bool SVVisible
        {
            get { return true; }
        }

        public override string SVItemText
        {
            get
            {
                return ("ExtA");
            }
        }

        /// <summary>
        /// Shows input A converted to the range unit by DoOnlineWork, formatted with the channel
        /// decimals.
        /// </summary>
        public override string SVText
        {
            get
            {
                return TextFormat.Format(_extA, Decimals);
            }
        }

        public override bool TVVisible
        {
            get { return true; }
        }

        public override string TVItemText
        {
            get
            {
                return ("ExtB");
            }
        }

        public override string TVText
        {
            get
            {
                return TextFormat.Format(_extB, Decimals);
            }
        }


        #region 4th variable Max value
        /// <summary>
        /// The max, min and average rows appear only while statistics run; otherwise their texts
        /// are empty.
        /// </summary>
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
                    return DataStatistics.MAX_ITEMTEXT;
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
                    return TextFormat.Format(this.DataStatisticFunc.Max, Decimals);
                }
                return string.Empty;
            }
        }
        #endregion
        #region 5th variable Min value
        public override bool FifthVVisible
        {
            get
            {
                return this.DataStatisticFunc.IsRunning;
            }
        }

        public override string FifthVItemText
        {
            get
            {
                if (this.DataStatisticFunc.IsRunning)
                {
                    return DataStatistics.MIN_ITEMTEXT;
                }
                return string.Empty;
            }
        }

        public override string FifthVText
        {
            get
            {
                if (this.DataStatisticFunc.IsRunning)
                {
                    return TextFormat.Format(this.DataStatisticFunc.Min, Decimals);
                }
                return string.Empty;
            }
        }
        #endregion
        #region 6th variable Average value
        public override bool SixthVVisible
        {
            get
            {
                return this.DataStatisticFunc.IsRunning;
            }
        }

        public override string SixthVItemText
        {
            get
            {
                if (this.DataStatisticFunc.IsRunning)
                {
                    return DataStatistics.AVG_ITEMTEXT;
                }
                return string.Empty;
            }
        }

        public override string SixthVText
        {
            get
            {
                if (this.DataStatisticFunc.IsRunning)
                {
                    return TextFormat.Format(this.DataStatisticFunc.Average, Decimals);
                }
                return string.Empty;
            }
        }
        #endregion

        #endregion

        #region constructor/destructor/miscellaneous

        /// <summary>
        /// Creates placeholder DIFF variables in kPa with zero digits and decimals; Initialize
        /// later rebuilds them from the configured range. PV, SV, FV and TV all point to one shared
        /// TaredVar object, not to copies.
        /// </summary>
        public DifferentialPressureModule(System.Guid id, string name, FunctionType funcType, Image normal, Image active)
            : base(id, name, funcType, normal, active)
        {
            base.SensorRawVar = new TPressureVar(PressureType.DIFF, PressureUnit.kPa, 0, 0);
            base.SensorTrimmedVar = new TPressureVar(PressureType.DIFF, PressureUnit.kPa, 0, 0);

            base.FilterVar = new TPressureVar(PressureType.DIFF, PressureUnit.kPa, 0, 0);
            base.TaredVar = new TPressureVar(PressureType.DIFF, PressureUnit.kPa, 0, 0);
            base.ScaledVar = new TVar(PressureUnit.kPa, 0, 0);

            //Initialize PV & SV
            base.SV = base.TaredVar;
            base.PV = base.SV;
            //Initialize FV & TV
            base.FV = base.TV = base.SV;

            //set support
            base.FilterSupport = true;
            base.StableSupport = true;
            base.TareSupport = true;
            base.StatisticSupport = true;
            base.ScaleSupport = false;
            base.StepSupport = false;
            base.SlopeSupport = false;
        }

        /// <summary>
        /// Accepts only a PressureUnit that is listed and enabled in UnitOptions. It changes a
        /// fresh CurrentConfig and routes it through SetConfig, so tared data is cleared and
        /// settings are saved like any other unit change.
        /// </summary>
        public override bool SetUnit(Unit targetUnit)
        {
            PressureUnit pUnit = targetUnit as PressureUnit;
            if (pUnit != null
                && UnitOptions.ContainsKey(pUnit)
                && UnitOptions[pUnit])
            {
                PressureConfig config = CurrentConfig as PressureConfig;
                config.UnitID = targetUnit.Id;
                SetConfig(config);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Pushes one feature's stored config into the matching function object and reports that
        /// feature's running state. Feature types not listed here are ignored.
        /// </summary>
        private void ChannelSetting_OnChFuncItemConfigChanged(FeatureType item)
        {
            switch (item)
            {
                case Module.Base.FeatureType.Filter:
                    {
                        this.Filter.Config = ChannelSettings.FilterConfig;
                        TriggerOnChannelFeatureStateChanged(item, this.Filter.IsRunning);
                        break;
                    }

                case Module.Base.FeatureType.Tare:
                    {
                        TareFunc.TareConfig = ChannelSettings.TareConfig;
                        TriggerOnChannelFeatureStateChanged(item, this.TareFunc.IsRunning);
                        break;
                    }

                case Module.Base.FeatureType.Stable:
                    {
                        // Sample settings are refreshed only while stability checking runs. The
                        // tolerance is treated as a percentage of the span in kPa: a tolerance of
                        // 0.5 on a 200 kPa span gives 0.5 × 0.01 × 200 = 1 kPa for both bounds.
                        if (base.IsStableRunning)
                        {
                            base.UpdateMeasureSamples(updateStabilizeInterval,
                                                      ChannelSettings.StableConfig.StableTimeSeconds,
                                                      ChannelSettings.StableConfig.StableTolerance * 0.01 * PressureUnit.ConverttoKPa(base.InnerRange.Span, base.InnerRange.PUnit),
                                                      ChannelSettings.StableConfig.StableTolerance * 0.01 * PressureUnit.ConverttoKPa(base.InnerRange.Span, base.InnerRange.PUnit));
                            // Old samples were gathered under the previous tolerance or time, so
                            // they are cleared.
                            base.ClearMeasureSampleData();
                        }

                        TriggerOnChannelFeatureStateChanged(item, IsStableRunning);
                        break;
                    }

                case Module.Base.FeatureType.Statistic:
                    {
                        this.DataStatisticFunc.DataStatisticConfig = ChannelSettings.DataStatisticsConfig;

                        TriggerOnChannelFeatureStateChanged(item, this.DataStatisticFunc.IsRunning);
                        break;
                    }
            }
        }

        public override void SaveChannelSettings()
        {
            PressureChannelSettings.SaveGeneralConfig(SN, PMChannelSettings);
            PressureChannelSettings.SaveAdvancedConfig(SN, PMChannelSettings);
        }

        /// <summary>
        /// True saves both general and advanced config; false saves only the general part.
        /// SetConfig passes true only when a feature config changed.
        /// </summary>
        public void SaveChannelSettings(bool SaveAdvanceConfig)
        {
            if (SaveAdvanceConfig)
            {
                SaveChannelSettings();
            }
            else
            {
                PressureChannelSettings.SaveGeneralConfig(SN, PMChannelSettings);
            }
        }
        #endregion

        #region Zero/Scale/Span calibration
        /// <summary>
        /// Stores the current raw A/B difference, in kPa, as the zero offset that SetProcessValues
        /// subtracts from later readings. Example: a raw difference of 0.3 kPa makes a later 5.3
        /// kPa read as 5.0. It fails when no raw value is present yet (NaN) and resets statistics
        /// when it succeeds.
        /// </summary>
        public override bool Zero()
        {
            if (!double.IsNaN(base.SensorRawVar.Value))
            {
                double rawp = Unit.Convert(base.SensorRawVar.Value, base.SensorRawVar.Unit, PressureUnit.kPa);
                Settings.DifferentialPressureModuleConfig.ZeroOffset = rawp;
                this.DataStatisticFunc.Reset();
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Clearing the offset to zero makes later readings use the plain raw difference again; it
        /// always succeeds.
        /// </summary>
        public override bool CancelZero()
        {
            Settings.DifferentialPressureModuleConfig.ZeroOffset = 0.0;
            return true;
        }
        
        #endregion

        #region IGetSourceValue
        /// <summary>
        /// Exposes the processed PV with its decimals and unit, and always reports it as not
        /// absolute.
        /// </summary>
        public void GetSourceValue(out TValue outputValue, out Unit outputUnit, out bool isAbsolutePressure)
        {
            outputValue = new TValue(
                PV.Value,
                PV.Decimals);
            outputUnit = PV.Unit;
            isAbsolutePressure = false;             
        }

        #endregion
        #region IBasicWorkFlow
        /// <summary>
        /// Entry point for each new pair of inputs; it always returns true. Inputs A and B go to
        /// SetProcessValues as indices 0/1 and 2/3, in kPa, and BMP's PV in kPa as index 4, before
        /// the process-value event is raised.
        /// </summary>
        public bool DoOnlineWork(TVar extPAValue, TVar extPBValue)
        {
            _extA = Unit.Convert(extPAValue.Value, extPAValue.Unit, PRange.Unit);
            _extB = Unit.Convert(extPBValue.Value, extPBValue.Unit, PRange.Unit);

            double paInkPa, pbInkPa;

            paInkPa = Unit.Convert(extPAValue.Value, extPAValue.Unit, PressureUnit.kPa);
            pbInkPa = Unit.Convert(extPBValue.Value, extPBValue.Unit, PressureUnit.kPa);
            
            SetProcessValues(PType, paInkPa, paInkPa, pbInkPa, pbInkPa, Unit.Convert(BMP.Entity.PV.Value, BMP.Entity.PV.Unit, PressureUnit.kPa));
            TriggerOnProcessValueChanged();

            return true;
        }

        #region Realization of controller tool
        /// <summary>
        /// Each call makes a new task and a new thread. A thread from an earlier Start stops
        /// looping once _stabilizingUpdateTask no longer refers to it.
        /// </summary>
        public void Start()
        {
            _StabilizingTask = new StabilzingTask(null, ControllerStabilizingTask);
            StabilizationManager.Entity.Add(_StabilizingTask);

            stabilizeUpdateThreadRunning = true;
            _stabilizingUpdateTask = new Thread(UpdateSamplePoint);
            Helper.SetThreadAffinity(_stabilizingUpdateTask);
            _stabilizingUpdateTask.Start();
        }

        /// <summary>
        /// Clearing the flag and the thread reference ends the sampler loop after its current
        /// sleep; Stop does not wait for the thread to finish.
        /// </summary>
        public void Stop()
        {
            this.Reset();
            stabilizeUpdateThreadRunning = false;
            StabilizationManager.Entity.Remove(_StabilizingTask);
            _stabilizingUpdateTask = null;
        }
        #endregion
        #endregion

        #region PV|SV Update
        /// <summary>
        /// Requires at least five values. Index 0 and index 2 are the two raw pressures in kPa, and
        /// index 4 is cast to float and passed as the digit hint. Steps run in a fixed order:
        /// difference, zero offset, filter, over-range checks, tare, then statistics. Statistics
        /// therefore see the tared value.
        /// </summary>
        public override bool SetProcessValues(PressureType dataPType, params double[] processValues)
        {
            // Out-of-range access throws if fewer than five values are passed.
            float digitHint = (float)processValues[4];

            //Update SensorRaw Variable
            double sensorRawP = processValues[0];
            double secondaryRawP = processValues[2];
            PressureUnit PUnit = (PressureUnit)PRange.Unit;

            // the offset is calculated as the initial difference
            // to get 0 based value: (sensor values - offset)
            double calOffsetPrevPoint = Settings.DifferentialPressureModuleConfig.ZeroOffset;

            double diffP = 0.0;
            // IsATOB picks the sign: A=120, B=100 gives +20 when true and -20 when false. The same
            // flag sets the channel name PA-PB or PB-PA.
            if (Settings.DifferentialPressureModuleConfig.IsATOB)
            {
                diffP = sensorRawP - secondaryRawP;                
            }
            else
            {
                diffP = secondaryRawP - sensorRawP;
            }

            // The raw variable keeps the difference before the zero offset, which is the value
            // Zero captures.
            if (SensorRawVar != null) TVar.SetValue(SensorRawVar, diffP, PressureUnit.kPa);

            diffP -= calOffsetPrevPoint;
            TVar.SetValue(SensorTrimmedVar, diffP, PressureUnit.kPa);

            #region Filter
            // The filter receives the span in kPa along with the value.
            if (Filter.IsRunning)
            {
                diffP = Filter.GetFilterResult(diffP, PressureUnit.ConverttoKPa(InnerRange.Span, InnerRange.PUnit));
            }

            TPressureVar.SetTypeAndValue(this.FilterVar as TPressureVar, 
                                         diffP, 
                                         PressureUnit.kPa, 
                                         InnerRange.PType, 
                                         digitHint);

            // Over-range flags are only updated for DIFF ranges; for other types they keep their
            // last state.
            if(InnerRange.PType == PressureType.DIFF)
            {
                double filteredpointvaluekpad = Unit.Convert(this.FilterVar.Value, this.FilterVar.Unit, PressureUnit.kPa);

                // Uses the inner limits. The alarm flag below uses the wider outer limits and is
                // forced false while the alarm is disabled.
                if ((filteredpointvaluekpad < OverRangeLowLimitInkPaD) ||
                   (filteredpointvaluekpad > OverRangeHighLimitInkPaD))
                {
                    this.IsOverRange = true;
                }
                else
                {
                    this.IsOverRange = false;
                }

                if (this.OverRangeAlarmEnabled)
                {
                    if ((filteredpointvaluekpad < OverRangeLowLowLimitInkPaD) ||
                        (filteredpointvaluekpad > OverRangeHighHighLimitInkPaD))
                    {
                        this.IsOverRangeAlarm = true;
                    }
                    else
                    {
                        this.IsOverRangeAlarm = false;
                    }
                }
                else
                {
                    this.IsOverRangeAlarm = false;
                }
            }
            // Sampled before tare, so stability is judged on the filtered pressure and does not
            // jump when a tare is applied.
            stabilizingPoint = (float)diffP;
            #endregion

            #region Tare
            if (TareFunc.IsRunning)
            {
                diffP = TareFunc.GetTaredValue(diffP, PressureUnit.kPa);
            }

            TPressureVar.SetTypeAndValue(this.TaredVar as TPressureVar, 
                                         diffP, 
                                         PressureUnit.kPa,
                                         InnerRange.PType,
                                         digitHint);

            TVar.SetValue(TaredVar as TPressureVar, diffP, PressureUnit.kPa);
            TriggerOnTaredVarChanged(this.TaredVar);
            #endregion

            // Statistics collect the tared value in kPa, so a change of tare invalidates them;
            // SetConfig resets them in that case.
            if (this.DataStatisticFunc.IsRunning)
                this.DataStatisticFunc.AddNewValue(this.TaredVar.Value);
            return true;
        }

        /// <summary>
        /// Run by StabilizationManager. Stabled is updated only while the channel is online; when
        /// offline the last value stays.
        /// </summary>
        private void ControllerStabilizingTask()
        {
            DifferentialPressureModule channel = this;
            
            if (channel.IsOnline)
            {
                if (channel.IsStableRunning)
                {
                    channel.Stabled = channel.MeasureFuncSample.Statistics.StatisticInfo.IsStabled();
                }
                else
                {
                    channel.Stabled = false;
                }
            }
        }

        /// <summary>
        /// Adds the latest filtered point every interval while stability checking runs. It exits
        /// when stopped or when a newer Start has replaced this thread.
        /// </summary>
        private void UpdateSamplePoint()
        {
            while (stabilizeUpdateThreadRunning && Thread.CurrentThread == _stabilizingUpdateTask)
            {
                if (IsStableRunning)
                    AddMeasureSampleData(stabilizingPoint);
                Thread.Sleep(updateStabilizeInterval);
            }
        }
        #endregion

        #region IModule implementation

        public event global::SOLVIZA.Module.Base.OnModuleStatusChangedEventHandler OnModuleStatusChanged;

        public override ModuleType ModuleType
        {
            get
            {
                return ModuleType.BPM;
            }
        }

        /// <summary>
        /// Key used to load and save this channel's settings.
        /// </summary>
        public string SN
        {
            get
            {
                return this.sn;
            }

            protected set
            {
                this.sn = value;
            }
        }

        private string sn = "diff123456";

        /// <summary>
        /// The setter refreshes Name on every assignment, even when the status does not change.
        /// Going to Shutdown or Offline empties InnerRange. The change event is raised inside the
        /// lock, so handlers run while syncObject is held.
        /// </summary>
        public virtual ModuleStatus ModuleStatus
        {
            get
            {
                return moduleStatus;
            }

            protected set
            {
                this.Name = Settings.DifferentialPressureModuleConfig.IsATOB ? "PA-PB" : "PB-PA";
                lock (syncObject)
                {
                    if (moduleStatus != value)
                    {
                        moduleStatus = value;
                        // Emptying the range on Shutdown or Offline means ItemText turns empty
                        // until Initialize sets a range again.
                        if (moduleStatus == global::SOLVIZA.Module.Base.ModuleStatus.Shutdown || moduleStatus == global::SOLVIZA.Module.Base.ModuleStatus.Offline)
                        {
                            InnerRange = TPressureRange.Empty;
                        }

                        if (null != OnModuleStatusChanged) OnModuleStatusChanged(this, value);
                    }
                }
            }
        }

        private object syncObject = new object();

        /// <summary>
        /// Starts as Error, so IsOnline is false until a status is set.
        /// </summary>
        private ModuleStatus moduleStatus = ModuleStatus.Error;

        public IChannel Channel
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Returns a new one-element array holding this channel on each read.
        /// </summary>
        public virtual IChannel[] Channels
        {
            get
            {
                return new IChannel[] { this };
            }
        }

        public virtual XmasCE.Application.Core.iVersion SWVersion
        {
            get;
            protected set;
        }

        public virtual XmasCE.Application.Core.iVersion HWVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// No dispatcher is used; callers get null.
        /// </summary>
        public IDispatcher Dispatcher
        {
            get { return null; }
        }

        /// <summary>
        /// Online maps to true. Setting false always means Offline, never Shutdown or Error.
        /// </summary>
        public override bool IsOnline
        {
            get
            {
                return (this.ModuleStatus == ModuleStatus.Online);
            }
            protected set
            {
                this.ModuleStatus = (value ? ModuleStatus.Online : ModuleStatus.Offline);
            }
        }

        /// <summary>
        /// Builds the inner range from the module config, sets the name and over-range limits, then
        /// copies the range into PRange and rebuilds the variables from it. Over-range limits
        /// depend on InnerRange, so they must be set before PRange is derived.
        /// </summary>
        public virtual bool Initialize()
        {
            PressureType initType = PressureType.DIFF;
            PressureUnit initunit = Units.GetUnitById(global::SOLVIZA.Core.Settings.DifferentialPressureModuleConfig.UnitID) as PressureUnit;
            // The wider outer bounds are the configured limits times Range_Limit_Ratio; the
            // displayed LRV and URV are the configured values rounded to Decs places.
            double lrv = global::SOLVIZA.Core.Settings.DifferentialPressureModuleConfig.LRV * Range_Limit_Ratio;
            double urv = global::SOLVIZA.Core.Settings.DifferentialPressureModuleConfig.URV * Range_Limit_Ratio;
            int IBits = TextConverter.Integerbits((long)Math.Max(Math.Abs(global::SOLVIZA.Core.Settings.DifferentialPressureModuleConfig.LRV), Math.Abs(global::SOLVIZA.Core.Settings.DifferentialPressureModuleConfig.URV)));
            // Decimals are whatever the resolution leaves after the integer digits of the larger
            // absolute limit, and never negative. If Integerbits returns 3 for a limit of 150 and
            // Resolution is 5, Decs is 2.
            int Decs = ((IBits < global::SOLVIZA.Core.Settings.DifferentialPressureModuleConfig.Resolution) ? (global::SOLVIZA.Core.Settings.DifferentialPressureModuleConfig.Resolution - IBits) : 0);
            this.InnerRange = new TPressureRange(string.Empty, 
                                                 global::SOLVIZA.Core.Settings.DifferentialPressureModuleConfig.Resolution, 
                                                 Math.Round(global::SOLVIZA.Core.Settings.DifferentialPressureModuleConfig.LRV, Decs), 
                                                 Math.Round(global::SOLVIZA.Core.Settings.DifferentialPressureModuleConfig.URV, Decs), 
                                                 initunit, 
                                                 string.Empty, lrv, urv,
                                                 7, 
                                                 initType);
            this.Name = Settings.DifferentialPressureModuleConfig.IsATOB ? "PA-PB" : "PB-PA";
            this.SetOverrangeLimits(this.InnerRange);

            // PRange is a separate range built from InnerRange, and most variables are built from
            // it. SensorRawVar uses InnerRange directly.
            this.PRange = new TPressureRange(this.InnerRange);
            this.SensorRawVar = new TPressureVar(this.InnerRange);
            this.SensorTrimmedVar = new TPressureVar(this.PRange);
            this.FilterVar = new TPressureVar(this.PRange);
            this.TaredVar = new TPressureVar(this.PRange);
            this.ScaledVar = new TVar(this.PRange);

            //Initialize PV & SV
            this.PV = this.SV = this.TaredVar;

            return true;
        }

        /// <summary>
        /// Takes the lock before the setter takes it again. C# locks are reentrant, so the same
        /// thread does not block itself.
        /// </summary>
        public void SetModuleStatus(ModuleStatus status)
        {
            lock (syncObject)
            {
                ModuleStatus = status;
            }
        }
        #endregion
    }
}
