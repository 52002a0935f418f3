/*
 * Defines the abstract base for measurement channels: identity, range, a chain of value variables
 * (raw, trimmed, filtered, tared, scaled and the displayed PV/SV/TV/FV slots), feature flags,
 * over-range state and change events. Most capability members are virtual and return false, null
 * or empty text here, so a subclass opts in by overriding them and filling the protected setters.
 * The resolution setters write into the Range and push the new digits and decimals into the
 * dependent variables. They then call SaveChannelSettings and raise OnResolutionChanged. The
 * over-range alarm state and its enable flag share one lock and drive both the alarm sound and
 * OnOverrangeAlarmChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using XmasCE.Application.Core;
using SOLVIZA.Module.Common;
using SOLVIZA.Core;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Functions;

namespace SOLVIZA.Module.BaseChannels
{
    public abstract class BaseChannel : IChannel, IComparable<BaseChannel>
    {
        #region Contructors
        /// <summary>
        /// Stores only identity and the two images; Range, the value variables and the feature
        /// flags stay null or false until a subclass constructor assigns them, so members that read
        /// Range (LRV, Digits and so on) need that done first.
        /// </summary>
        public BaseChannel(Guid id, string name, FunctionType functionType, Image image, Image active)
        {
            this.Id             = id;
            this.Name           = name;
            this.FunctionType   = functionType;
            this.Image          = image;
            this.ActiveImage    = active;
        }
        #endregion
        #region Channel Base Features
        /// <summary>Id.</summary>
        public Guid Id { get; protected set; }
        /// <summary>Name.</summary>
        public string Name { get; protected set; }
        /// <summary>Name used for task function.</summary>
        public string TaskName { get; protected set; }
        public virtual bool IsOnline { get; protected set; }
        public virtual ChannelType ChannelType { get { return ChannelType.None; } }
        public virtual ModuleType ModuleType { get { return ModuleType.Unknown; } }
        public Image Image { get; protected set; }
        public Image ActiveImage { get; protected set; }
        public string Accuracy { get; protected set; }
        public virtual string ItemText { get; protected set; }
        public virtual TRange InnerRange { get; protected set; }
        public virtual TRange Range { get; protected set; }
        public DateTime? CalDate { get; protected set; }
        /// <summary>
        /// Capability flags default to false; a subclass overrides the getter to advertise a
        /// feature.
        /// </summary>
        public virtual bool IsCanMeasure { get { return false; } }
        public virtual bool IsCanSource { get { return false; } }
        public virtual bool IsCanAutoSource { get { return false; } }
        public virtual bool IsIndication { get { return false; } }
        public virtual bool ZeroEnable { get { return false; } }
        /// <summary>
        /// Null here means the channel offers no unit choices.
        /// </summary>
        public virtual Dictionary<Unit, bool> UnitOptions { get { return null; } }

        /// <summary>
        /// Value slots read by the text properties below; a subclass may point several slots at one
        /// TVar instance, as the indication channels do with TaredVar.
        /// </summary>
        public TVar PV { get; protected set; }
        public TVar SV { get; protected set; }
        public TVar FV { get; protected set; }
        public TVar TV { get; protected set; }
        public TVar FifthV { get; protected set; }
        public TVar SixthV { get; protected set; }
        /// <summary>
        /// Intermediate variables whose resolution follows the Digits and Decimals setters; the
        /// Digits setter leaves ScaledVar alone when a transfer function is present.
        /// </summary>
        public TVar ScaledVar { get; protected set; }
        public TVar TaredVar { get; protected set; }
        public TVar FilterVar { get; protected set; }
        public TVar SensorTrimmedVar { get; protected set; }
        public TVar SensorRawVar { get; protected set; }
        public bool FilterSupport { get; protected set; }
        public bool StableSupport { get; protected set; }
        public bool TareSupport { get; protected set; }
        public bool StatisticSupport { get; protected set; }
        public bool ScaleSupport { get; protected set; }
        public bool StepSupport { get; protected set; }
        public bool SlopeSupport { get; protected set; }
        public virtual DataStatistics DataStatisticFunc { get { return null; } } 
        public virtual TXferFunction TxferFunc { get { return null; } }
        public virtual bool SVVisible { get { return false; } }
        public virtual bool TVVisible { get { return false; } }
        public virtual bool FVVisible { get { return false; } }
        public virtual bool FifthVVisible { get { return false; } }
        public virtual bool SixthVVisible { get { return false; } }
        public FunctionType FunctionType { get; protected set; }
        /// <summary>
        /// Backing field for IsOverRange, written through the setter so the change event fires.
        /// </summary>
        private bool _isOverRange;    
        /// <summary>
        /// The setter raises OnOverrangeChanged only on an actual change, so setting true twice
        /// notifies once.
        /// </summary>
        public bool IsOverRange
        { 
            get 
            { 
                return _isOverRange; 
            } 
            protected set
            {
                if (_isOverRange != value)
                {
                    _isOverRange = value;
                    TriggerOnOverrangeChanged(value);
                }
            }
        }
        private bool _isOverRangeAlarm;
        /// <summary>
        /// Double-checked under _OverRangeAlarmLocker: the outer test skips the lock when nothing
        /// changes, the inner one stops two threads from both toggling. The sound starts or stops
        /// only when OverRangeAlarmEnabled is true, but the event fires on every change regardless.
        /// </summary>
        public bool IsOverRangeAlarm
        {
            get
            {
                return _isOverRangeAlarm;
            }
            protected set
            {
                if (_isOverRangeAlarm != value)
                {
                    lock (_OverRangeAlarmLocker)
                    {
                        if (_isOverRangeAlarm != value)
                        {
                            _isOverRangeAlarm = value;
                            if (this.OverRangeAlarmEnabled)
                            {
                                if (value)
                                    Sound.StartOverRangeAlarm();
                                else
                                    Sound.StopOverRangeAlarm();
                            }
                            TriggerOnOverrangeAlarmChanged(value);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shared by IsOverRangeAlarm and OverRangeAlarmEnabled so the alarm state, its enable flag
        /// and the sound change together.
        /// </summary>
        private object _OverRangeAlarmLocker = new object();
        protected bool _OverRangeAlarmEnabled = false;
        /// <summary>
        /// Switching off while an alarm is active clears the alarm field directly, without going
        /// through the IsOverRangeAlarm setter, stops the sound and raises the alarm event.
        /// Switching on keeps the alarm state and only restarts the sound if an alarm is already
        /// active; no event is raised then.
        /// </summary>
        public virtual bool OverRangeAlarmEnabled
        {
            get { return _OverRangeAlarmEnabled; }
            set
            {
                if (_OverRangeAlarmEnabled != value)
                {
                    lock (_OverRangeAlarmLocker)
                    {
                        if (_OverRangeAlarmEnabled != value)
                        {
                            if (_OverRangeAlarmEnabled)         // Enabled, but want to Disable it.
                            {
                                _OverRangeAlarmEnabled = value;

                                if (IsOverRangeAlarm)
                                {
                                    _isOverRangeAlarm = false;
                                    Sound.StopOverRangeAlarm();
                                    // value is false on this branch, so listeners are told the
                                    // alarm ended.
                                    TriggerOnOverrangeAlarmChanged(value);
                                }
                            }
                            else                                // Not Enabled, want to Enable it.
                            {
                                // Equal to value here, since this branch only runs when the flag
                                // changes from false.
                                _OverRangeAlarmEnabled = true;

                                if (IsOverRangeAlarm)
                                {
                                    Sound.StartOverRangeAlarm();
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Each text falls back to an empty string when its slot is null.
        /// </summary>
        public virtual string PVText { get { return PV != null ? PV.ValueText : string.Empty; } }
        public virtual string SVText { get { return SV != null ? SV.ValueText : string.Empty; } }
        public virtual string TVText { get { return TV != null ? TV.ValueText : string.Empty; } }
        public virtual string FVText { get { return FV != null ? FV.ValueText : string.Empty; } }
        public virtual string FifthVText { get { return FifthV != null ? FifthV.ValueText : string.Empty; } }
        public virtual string SixthVText { get { return SixthV != null ? SixthV.ValueText : string.Empty; } }
        public virtual string SVItemText { get { return string.Empty; } }
        public virtual string TVItemText { get { return string.Empty; } }
        public virtual string FVItemText { get { return string.Empty; } }
        public virtual string FifthVItemText { get { return string.Empty; } }
        public virtual string SixthVItemText { get { return string.Empty; } }
        /// <summary>
        /// Shows "???" when no Range or no unit is set, instead of reading through a null Range.
        /// </summary>
        public virtual string UnitName
        {
            get
            {
                if (Range == null || Range.Unit == null)
                    return "???";
                else
                    return Range.UnitName;
            }
        }
        /// <summary>
        /// Placeholder dashes stand in for the range bounds and unit while Range is null.
        /// </summary>
        public virtual string RangeText
        {
            get
            {
                if (Range == null)
                    return "(---~---)---";
                else
                    return Range.RangeText;
            }
        }
        public virtual string RangeTextWithoutUnit
        {
            get
            {
                if (Range == null)
                    return "(---~---)";
                else
                    return Range.RangeTextWithoutUnit;
            }
        }
        /// <summary>
        /// Unlike the text properties, these read Range with no null check, so a Range must have
        /// been assigned.
        /// </summary>
        public virtual double LRV { get { return Range.LRV; } }
        public virtual double URV { get { return Range.URV; } }
        public virtual Unit Unit { get { return Range.Unit; } }
        public virtual double LRVLimit { get { return Range.LrvLimit; } }
        public virtual double URVLimit { get { return Range.UrvLimit; } }
        /// <summary>
        /// Compares against the current Range.Digits. On a change it writes the new digit count
        /// into Range, then re-reads Digits and Decimals from Range to update FilterVar and
        /// TaredVar, and ScaledVar when there is no transfer function. Last it saves and raises
        /// OnResolutionChanged with the values as stored in Range.
        /// </summary>
        public virtual int Digits
        {
            get { return Range.Digits; }
            set
            {
                if (Digits != value)
                {
                    TRange.SetDigits(Range, value);
                    TVar.SetDigits(FilterVar, Digits, Decimals);
                    TVar.SetDigits(TaredVar, Digits, Decimals);
                    // A scaled variable keeps the output resolution of its scale config.
                    if (TxferFunc == null)
                        TVar.SetDigits(ScaledVar, Digits, Decimals);
                    // The save runs before listeners are notified.
                    SaveChannelSettings();
                    TriggerOnResolutionChanged(Range.Digits, Range.Decimals);
                }
            }
        }
        /// <summary>
        /// Keeps the current digit count and changes only the decimals through the three-argument
        /// SetDigits; unlike Digits it updates ScaledVar whatever TxferFunc is.
        /// </summary>
        public virtual int Decimals
        {
            get { return Range.Decimals; }
            set
            {
                if (Range.Decimals != value)
                {
                    TRange.SetDigits(Range, Range.Digits, value);
                    TVar.SetDigits(FilterVar, Digits, Decimals);
                    TVar.SetDigits(TaredVar, Digits, Decimals);
                    TVar.SetDigits(ScaledVar, Digits, Decimals);
                    SaveChannelSettings();
                    TriggerOnResolutionChanged(Range.Digits, Range.Decimals);
                }
            }
        }
        #endregion
        #region Trigger/Process Events
        /// <summary>
        /// Each event has an explicit backing delegate, and its accessors are marked Synchronized,
        /// which locks on the channel instance while handlers are added or removed.
        /// </summary>
        private OnResolutionChangedEventHandler _resolutionChanged = null;
        public event OnResolutionChangedEventHandler OnResolutionChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _resolutionChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _resolutionChanged -= value; }
        }
        private OnStabledStatusChangedEventHandler _stabledStatusChanged = null;
        public event OnStabledStatusChangedEventHandler OnStabledStatusChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _stabledStatusChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _stabledStatusChanged -= value; }
        }
        private OnOverrangeChangedEventHandler _overrangeChanged = null;
        public event OnOverrangeChangedEventHandler OnOverrangeChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _overrangeChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _overrangeChanged -= value; }
        }
        private OnOverrangeAlarmChangedEventHandler _overrangeAlarmChanged = null;
        public event OnOverrangeAlarmChangedEventHandler OnOverrangeAlarmChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _overrangeAlarmChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _overrangeAlarmChanged -= value; }
        }
        private OnProcessValueChangedEventHandler _processValueChanged = null;
        public event OnProcessValueChangedEventHandler OnProcessValueChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _processValueChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _processValueChanged -= value; }
        }
        private OnTaredVarChangedEventHandler _taredVarChanged = null;
        public event OnTaredVarChangedEventHandler OnTaredVarChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _taredVarChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _taredVarChanged -= value; }
        }
        private OnChannelFeatureStateChangedEventHandler _channelFeatureStateChanged = null;
        public event OnChannelFeatureStateChangedEventHandler OnChannelFeatureStateChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _channelFeatureStateChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _channelFeatureStateChanged -= value; }
        }
        private OnConfigChangedEventHandler _channelConfigChanged = null;
        public event OnConfigChangedEventHandler OnChannelConfigChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _channelConfigChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _channelConfigChanged -= value; }
        }
        private OnUnitChangedEventHandler _channelUnitChanged = null;
        public event OnUnitChangedEventHandler OnChannelUnitChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _channelUnitChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _channelUnitChanged -= value; }
        }
        
        /// <summary>
        /// Each trigger invokes its delegate only when a handler is attached; handlers run
        /// synchronously on the caller's thread in subscription order.
        /// </summary>
        protected void TriggerOnResolutionChanged(int digits, int decimals)
        {
            if (_resolutionChanged != null)
                _resolutionChanged(this, digits, decimals);
        }
        protected void TriggerOnStabledStatusChanged(bool isStable)
        {
            if (_stabledStatusChanged != null)
                _stabledStatusChanged(this, isStable);
        }
        protected void TriggerOnOverrangeChanged(bool isOverRange)
        {
            if (_overrangeChanged != null)
                _overrangeChanged(this, isOverRange);
        }
        protected void TriggerOnOverrangeAlarmChanged(bool isOverRangeAlarm)
        {
            if (_overrangeAlarmChanged != null)
                _overrangeAlarmChanged(this, isOverRangeAlarm);
        }

        protected void TriggerOnProcessValueChanged()
        {
            if (_processValueChanged != null)
                _processValueChanged(this);
        }
        protected void TriggerOnTaredVarChanged(TVar taredVar)
        {
            if (_taredVarChanged != null)
                _taredVarChanged(this, taredVar);
        }
        protected void TriggerOnChannelFeatureStateChanged(FeatureType item, bool isRunning)
        {
            if (_channelFeatureStateChanged != null)
                _channelFeatureStateChanged(this, item, isRunning);
        }
        protected void TriggerOnChannelUnitChanged(Unit unit)
        {
            if (_channelUnitChanged != null)
                _channelUnitChanged(this, unit);
        }
        protected void TriggerOnChannelConfigChanged(ChannelConfig config)
        {
            if (_channelConfigChanged != null)
                _channelConfigChanged(this, config);
        }
        #endregion
        #region Config Methods
        /// <summary>
        /// Config and settings accessors return null here; subclasses that keep a configuration
        /// override them.
        /// </summary>
        public virtual ChannelConfig CurrentConfig { get { return null; } }
        public virtual ChannelConfig ProfileConfig { get { return null; } }
        public virtual ChannelSettings ChannelSettings { get { return null; } }
        /// <summary>
        /// Empty here; Digits and Decimals call it, so an override persists resolution changes.
        /// </summary>
        public virtual void SaveChannelSettings()
        {
        }
        /// <summary>
        /// False means the base channel does not act on the request; SetConfig, Zero, CancelZero
        /// and SetUnit follow the same pattern.
        /// </summary>
        public virtual bool SetTarget(double target)
        {
            return false;
        }
        /// <summary>
        /// Writes NaN into PV, SV, TV, FV and both sensor variables, each with its own unit, so all
        /// six must be non-null. Slots aliased to another variable, such as TaredVar, reset that
        /// shared variable too.
        /// </summary>
        public virtual void Reset()
        {
            // C# assigns right to left, so IsOverRangeAlarm is cleared first, stopping the sound
            // if enabled, then IsOverRange; each setter raises its event only if the flag was set.
            IsOverRange = IsOverRangeAlarm = false;
            double val = double.NaN;
            TVar.SetValue(this.PV, val, this.PV.Unit);
            TVar.SetValue(this.SV, val, this.SV.Unit);
            TVar.SetValue(this.TV, val, this.TV.Unit);
            TVar.SetValue(this.FV, val, this.FV.Unit);
            TVar.SetValue(this.SensorRawVar, val, this.SensorRawVar.Unit);
            TVar.SetValue(this.SensorTrimmedVar, val, this.SensorTrimmedVar.Unit);
        }
        public virtual bool SetConfig(ChannelConfig config)
        {
            return false;
        }
        public virtual bool Zero()
        {
            return false;
        }
        public virtual bool CancelZero()
        {
            return false;
        }
        /// <summary>
        /// The base only forwards to OnChannelConfigChanged; noSave is unused here and left to
        /// overrides.
        /// </summary>
        protected virtual void OnConfigChanged(ChannelConfig newConfig, bool noSave)
        {
            TriggerOnChannelConfigChanged(newConfig);
        }
        #endregion
        #region Unit Methods
        public virtual bool SetUnit(Unit targetUnit)
        {
            return false;
        }
        #endregion
        /// <summary>
        /// Returns 0 when both channels share a FunctionType and -1 otherwise, including for null;
        /// it never returns a positive value. Example: two channels with FunctionType.Unknown
        /// compare as 0 whatever their names.
        /// </summary>
        public int CompareTo(BaseChannel other)
        {
            if (other == null)
            {
                return -1;
            }
            return FunctionType == other.FunctionType ? 0 : -1; 
        }
    }
}
