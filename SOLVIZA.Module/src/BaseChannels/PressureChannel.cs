/*
 * A pressure channel that can both measure and source, and whose range, unit, pressure type,
 * digits and decimals are all read from the current PRange. The unit, type and digits setters
 * never change PRange themselves. When the channel is online and the value differs, each builds a
 * full PressureConfig from the current channel settings with just that one item replaced and
 * passes it to SetConfig. The filter, tare and statistics helpers are created lazily from
 * ChannelSettings on first access and then reused. The class also tracks a stable state with its
 * start time, and keeps a sample buffer whose statistics window is sized from dwell time and
 * update period. The virtual members for multi-range text and process values return empty or false
 * here.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using SOLVIZA.Module.Base;
using XmasCE.Application.Core;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.ChannelConfigs;
using XmasCE.Protocols;
using SOLVIZA.Module.Functions;
using SOLVIZA.Core;
using SOLVIZA.Core.Stability;
using SOLVIZA.Core.Settings;

namespace SOLVIZA.Module.BaseChannels
{
    public class PressureChannel : BaseChannel
    {
        public const double Range_Limit_Ratio = 1.05f;

        //StabledTimeText显示的最大小时数（超出显示为 +OL）
        private const int Max_Stabled_Hours = 100;


        /// <summary>
        /// These events fire only through the Trigger methods below. Handlers receive this channel
        /// plus the new unit, type or range manager.
        /// </summary>
        public event OnPressureUnitChangedEventHnadler OnPressureUnitChanged = null;
        public event OnPressureTypeChangedEventHandler OnPressureTypeChanged = null;
        public event OnAutoPressureRangeChangedEventHandler OnAutoPressureRangeChanged = null;

        /// <summary>
        /// A public delegate field that is null by default and is assigned directly by callers.
        /// </summary>
        public GetAtmosphereHandler GetAtmosphere = null;

        /// <summary>
        /// Changed only through the Stabled setter, so every change also raises the stable-status
        /// event.
        /// </summary>
        private bool _stabled = false;

        #region Attributes

        private PressureModelCategory model = PressureModelCategory.Unkown;

        private bool isFactoryCalibrationEnable = false;

        private bool isQuartzSensor = false;

        private string mfrDate = string.Empty;

        private bool _isSupportPressureTypeChange;

        /// <summary>
        /// Set to TPressureRange.Empty in the constructor. The range overrides below read PRange,
        /// not this field.
        /// </summary>
        private TPressureRange _innerRange;

        private TPressureRange _pRange;

        private PressureMultiRangeManager _autoRangeManager;

        /// <summary>
        /// A null array is what makes IsMultiRangeModule false.
        /// </summary>
        private TPressureRange[] _rawAutoRanges;

        #endregion

        #region Overrides
        public override ChannelType ChannelType
        {
            get { return ChannelType.Pressure; }
        }

        public override bool IsCanMeasure
        {
            get { return true; }
        }

        public override bool IsCanSource
        {
            get { return true; }
        }

        /// <summary>
        /// Zeroing is offered for every pressure type except Absolute.
        /// </summary>
        public override bool ZeroEnable
        {
            get { return (this.PType != PressureType.Absolute); }
        }

        public override string UnitName
        {
            get
            {
                // Shows --- when offline or when no unit is known. Absolute readings get a .a
                // suffix appended to the unit name.
                if (this.PUnit == null || !IsOnline)
                    return "---";
                else
                    return string.Format("{0}{1}", this.PUnit.Name, this.PType == PressureType.Absolute ? ".a" : "");
            }
        }

        public override TRange Range
        {
            get { return this.PRange; }
        }
        
        public override string RangeText
        {
            get { return this.PRange.RangeText; }
        }
        public override string RangeTextWithoutUnit
        {
            get { return this.PRange.RangeTextWithoutUnit; }
        }
        public override double LRV
        {
            get { return this.PRange.LRV; }
        }
        public override double URV
        {
            get { return this.PRange.URV; }
        }
        public override Unit Unit
        {
            get { return this.PRange.Unit; }
        }
        /// <summary>
        /// Recomputed on every read from the current unit, range ends and digit limit, so it
        /// follows range changes without any cache.
        /// </summary>
        public override Dictionary<Unit, bool> UnitOptions { get { return UnitSelectHelp.GetAValidPressureUnits(this.PRange.PUnit, this.PRange.LRV, this.PRange.URV, this.PRange.DigitsLimit); } }
        public override double LRVLimit { get { return this.PRange.LrvLimit; } }
        public override double URVLimit { get { return this.PRange.UrvLimit; } }


        public override int Digits
        {
            get { return this.PRange.Digits; }
            // Offline channels and unchanged values are ignored without error. This setter does
            // not touch PRange, so the getter reflects the new digits only once PRange itself is
            // replaced.
            set
            {
                if (IsOnline)
                {
                    if (this.PRange.Digits != value)
                    {
                        // ChannelSettings is cast to PressureChannelSettings for the read-rate
                        // fields. The cast throws InvalidCastException if the settings object is
                        // of another type.
                        PressureConfig config = new PressureConfig(value, this.PUnit.Id,
                            ((PressureChannelSettings)this.ChannelSettings).CanSetReadRate, ((PressureChannelSettings)this.ChannelSettings).PMReadingRate,
                            this.PType, this.ChannelSettings.FilterConfig, this.ChannelSettings.TareConfig,
                            this.ChannelSettings.StableConfig, this.ChannelSettings.DataStatisticsConfig);
                        this.SetConfig(config);
                    }
                }
            }
        }
        public override int Decimals
        {
            get { return this.PRange.Decimals; }
        }
        #endregion

        public bool IsSupportPressureTypeChange
        {
            get { return this._isSupportPressureTypeChange; }
            protected set { this._isSupportPressureTypeChange = value; }
        }
        public bool IsAbsolute { get { return this.PRange.IsAbsolute; } }

        public TPressureRange InnerRange
        {
            get { return this._innerRange; }
            protected set { this._innerRange = value; }
        }

        public TPressureRange PRange
        {
            get { return this._pRange; }
            protected set { this._pRange = value; }
        }

        public PressureUnit PUnit
        {
            get { return this.PRange.PUnit; }
            set
            {
                // A null unit, an offline channel or the same unit as in PRange leaves everything
                // unchanged. Only the unit Id goes into the config; digits and type stay at their
                // current values.
                if (IsOnline && value != null && this.PRange.PUnit != value)
                {
                    PressureConfig config = new PressureConfig(this.Digits, value.Id,
                        ((PressureChannelSettings)this.ChannelSettings).CanSetReadRate, ((PressureChannelSettings)this.ChannelSettings).PMReadingRate,
                        this.PType, this.ChannelSettings.FilterConfig, this.ChannelSettings.TareConfig,
                        this.ChannelSettings.StableConfig, this.ChannelSettings.DataStatisticsConfig);
                    this.SetConfig(config);
                }
            }
        }

        public PressureType PType
        {
            get { return this.PRange.PType; }
            set
            {
                // Type changes also need IsSupportPressureTypeChange, whose setter is protected,
                // so only this class or a derived one can enable it.
                if (IsOnline && this.PRange.PType != value && IsSupportPressureTypeChange)
                {
                    PressureConfig config = new PressureConfig(this.Digits, this.PUnit.Id,
                        ((PressureChannelSettings)this.ChannelSettings).CanSetReadRate, ((PressureChannelSettings)this.ChannelSettings).PMReadingRate,
                        value, this.ChannelSettings.FilterConfig, this.ChannelSettings.TareConfig,
                        this.ChannelSettings.StableConfig, this.ChannelSettings.DataStatisticsConfig);
                    this.SetConfig(config);
                }
            }
        }

        public PressureModelCategory Model
        {
            get { return model; }
            protected set { model = value; }
        }

        public bool IsFactoryCalibrationEnable
        {
            get { return isFactoryCalibrationEnable; }
            protected set { isFactoryCalibrationEnable = value; }
        }

        public bool IsQuartzSensor
        {
            get { return isQuartzSensor; }
            protected set { isQuartzSensor = value; }
        }        

        public string MFRDate
        {
            get { return mfrDate; }
            protected set { mfrDate = value; }
        }

        protected DataFilter _dataFilter = null;
        public virtual DataFilter Filter
        {
            get
            {
                // Built on first read from the FilterConfig current at that time; the getter never
                // rebuilds it afterwards.
                if (_dataFilter == null)
                    _dataFilter = new DataFilter(FilterSupport, ChannelSettings.FilterConfig);
                return _dataFilter;
            }
        }

        protected TareFunction _tareFunction = null;
        public virtual TareFunction TareFunc
        {
            get
            {
                if (_tareFunction == null)
                    _tareFunction = new TareFunction(TareSupport, ChannelSettings.TareConfig);
                return _tareFunction;
            }
        }

        protected DataStatistics _dataStatisticFunc = null;
        public override DataStatistics DataStatisticFunc
        {
            get
            {
                if (_dataStatisticFunc == null)
                    _dataStatisticFunc = new DataStatistics(StatisticSupport, ChannelSettings.DataStatisticsConfig);
                return _dataStatisticFunc;

            }

        }

        private SampledData measureFuncSample = new SampledData(600);
        private IStatistics measureFuncStatistics = SampledData.EmptyStatistics;
        public SampledData MeasureFuncSample { get { return measureFuncSample; } }
        public bool IsStableRunning
        {
            get
            {
                // True only if the channel supports stability checking and the stable config is
                // enabled.
                return this.StableSupport && this.ChannelSettings.StableConfig.Enable;
            }
        }

        public void UpdateMeasureSamples(int updateMillSeconds, int dwellSeconds, double stability, double targetDeviation)
        {
            // Window length in samples. Example: a 30 s dwell at 500 ms updates gives 30*1000/500
            // = 60. Integer division truncates, and an updateMillSeconds of 0 throws
            // DivideByZeroException.
            int Count = dwellSeconds * 1000 / updateMillSeconds;
            if (Count != measureFuncSample.Count)
            {
                // New statistics are created only when the computed count differs from the
                // buffer's Count. Otherwise the existing statistics object is kept and only
                // updated with the new stability and target deviation.
                measureFuncStatistics = SampledData.CreateStatistics(measureFuncSample, Count);
                measureFuncSample.Statistics = measureFuncStatistics;
            }
            MeasureFuncSample.Statistics.UpdateStatisticInfo(stability, targetDeviation);
        }
        public void AddMeasureSampleData(double measureValue)
        {
            measureFuncSample.Add(measureValue);
        }
        public void ClearMeasureSampleData()
        {
            measureFuncSample.Clear();
        }
        


        private long stableStartTicks = 0;
        public bool Stabled
        {
            get { return _stabled; }
            set
            {
                // Only a real transition acts; setting the same value again does nothing. Entering
                // stable records the start ticks and may beep, and both directions raise the
                // status event once.
                if (_stabled != value)
                {
                    _stabled = value;
                    if (_stabled)
                    {
                        stableStartTicks = DateTime.Now.Ticks;

                        if (SystemSettings.StableBeepEnable)
                            Sound.Prompt(); 
                        
                    }
                    TriggerOnStabledStatusChanged(value);
                }
            }
        }
        public long StabledTicks
        {
            // Measured from the last stable start even while not stable. Before any start it
            // counts from tick zero.
            get { return DateTime.Now.Ticks - stableStartTicks; }
        }
        public string StabledTimeText
        {
            get
            {
                if (_stabled)
                {
                    long sec = this.StabledTicks;
                    string negative = "+";
                    // From here on, sec holds whole seconds, although it first held ticks.
                    sec = (int)(sec / TimeSpan.TicksPerSecond);
                    int hours = (int)(sec / (60 * 60));

                    // Hours up to and including 100 are still shown, so the text runs up to
                    // 100:59:59; from 101 hours on it becomes +OL.
                    if (hours <= Max_Stabled_Hours)
                    {
                        // Example: 3725 s gives hours 1, mins (3725-3600)/60 = 2 and seconds 3725
                        // % 60 = 5, shown as +1:02:05. Minutes and seconds are padded to two
                        // digits, but hours are not.
                        int mins = (int)((sec - 3600 * hours) / 60);
                        int seconds = (int)(sec % 60);

                        return string.Format("{3}{0}:{1}:{2}", hours.ToString(), (mins < 10 ? "0" + mins.ToString() : mins.ToString()), (seconds < 10 ? "0" + seconds.ToString() : seconds.ToString()), negative);
                    }
                    else
                    { 
                        return string.Format("{0}","+OL");
                    }
                }
                else
                    return string.Empty;
            }
        }
        

        #region AutoRange
        public bool IsMultiRangeModule { get { return this.RawAutoRanges != null; } }
        public PressureMultiRangeManager AutoRangeManager
        {
            get { return this._autoRangeManager; }
            protected set { this._autoRangeManager = value; }
        }

        public TPressureRange[] RawAutoRanges
        {
            get { return this._rawAutoRanges; }
            protected set { this._rawAutoRanges = value; }
        }

        protected void TriggerOnAutoPressureRangeChanged()
        {
            // Does nothing when no handler is attached or no range manager exists, so handlers
            // always get a non-null manager.
            if (OnAutoPressureRangeChanged != null && this.AutoRangeManager != null)
                OnAutoPressureRangeChanged(this, this.AutoRangeManager);
        }

        public virtual string GetPressureModuleDisplayRangeTextSupportMultiRange(bool supportExtendVacuum)
        {
            return string.Empty;
        }

        #endregion

        public PressureChannel
            (
                Guid id,
                string name,
                FunctionType funcType,
                Image normal,
                Image active
            )
            : base(id, name, funcType, normal, active)
        {
            // Turns on the base class's over-range alarm flag for every new pressure channel.
            this._OverRangeAlarmEnabled = true;

            // Both ranges start as TPressureRange.Empty rather than null, so range-derived
            // properties can be read before a real range is set.
            this.InnerRange = TPressureRange.Empty;
            this.PRange = TPressureRange.Empty;
        }

        public void TriggerOnPressureTypeChanged(PressureType type)
        {
            if (OnPressureTypeChanged != null) OnPressureTypeChanged(this, type);
        }

        public void TriggerOnPressureUnitChanged(PressureUnit unit)
        {
            if (OnPressureUnitChanged != null) OnPressureUnitChanged(this, unit);
        }

        /// <summary>
        /// The default rejects any process values by returning false.
        /// </summary>
        public virtual bool SetProcessValues(PressureType controllerPType, params double[] processValues)
        {
            return false;
        }
    }
}
