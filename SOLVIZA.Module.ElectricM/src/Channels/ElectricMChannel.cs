/*
 * Models one measuring channel of the electric-meter module. SetProcessValues takes a raw and a
 * trimmed reading and applies the cut-off and the inner-range limits. In-range values then pass
 * through filter, tare and optional scaling and are fed to statistics, and the stages land in
 * FilterVar, TaredVar and ScaledVar. Settings load lazily on the first ChannelSettings read, which
 * hooks a feature-change callback and applies the filter, scale, statistic and tare configs. The
 * SV, TV, FV, fifth and sixth display slots shift their content according to three conditions:
 * scaling on, a non-zero cut-off, and statistics running.
 */
using System;
using System.Drawing;

using SOLVIZA.Module;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.ChannelConfigs;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;

using XmasCE.Application.Core;

using TextConvert = XmasCE.Conversion.TextConverter;
using SOLVIZA.Core;
namespace SOLVIZA.Module.ElectricM.Channels
{
    /// <summary>
    /// Implement ElectricM channel that contains functions of it
    /// </summary>
    public class ElectricMChannel : BaseChannel
    {
        /// <summary>
        /// Created lazily by Filter, TareFunc and DataStatisticFunc and reconfigured by
        /// ChannelSetting_OnChFuncItemConfigChanged; code here reads them through those properties
        /// so they exist before use.
        /// </summary>
        protected DataFilter _dataFilter;
        protected TareFunction _tareFunction;
        protected DataStatistics _dataStatisticFunc;
        /// <summary>
        /// Null means scaling is off. The FT_SCALE branch of the feature callback sets or clears
        /// it, and Unit, the display slots and SetProcessValues branch on whether it is null.
        /// </summary>
        protected TXferFunction _tXferFunction;

        //Chanel configs
        private ElectricMChannelSettings _channelSettins;

        /// <summary>
        /// Set once by the constructor through the private ItemCode setter; nothing in this class
        /// changes it afterwards.
        /// </summary>
        private byte _itemCode;
        private bool _isEM2;

        /// <summary>
        /// Gets or sets the filter signal (cut off)
        /// </summary>
        public double FilterSignal
        {
            get
            {
                // Reading this goes through ChannelSettings, so it loads the settings if needed;
                // SetProcessValues uses the value as the cut-off threshold.
                return (ChannelSettings as ElectricMChannelSettings).FilterSignal;
            }
            set
            {
                (ChannelSettings as ElectricMChannelSettings).FilterSignal = value;
                // The value is persisted at once and listeners are told, so a new cut-off takes
                // effect on the next SetProcessValues call and in the display slots.
                SaveChannelSettings();
                TriggerOnChannelConfigChanged(CurrentConfig);
            }
        }
        #region BaseChannel members

        /// <summary>
        /// Gets whether channel is online or not
        /// </summary>
        public override bool IsOnline
        {
            get
            {
                // Online needs both the device entity to be online and its current channel to have
                // this channel's function type, so only the active channel of the device reports
                // online.
                return ElectricityM.Entity.IsOnline && (ElectricityM.Entity.CurrentChannel.FunctionType == this.FunctionType);
            }
        }

        /// <summary>
        /// Gets channel unit
        /// </summary>
        public override Unit Unit
        {
            get
            {
                // With scaling active ScaledVar carries the output unit set from ScaleConfig in
                // the FT_SCALE branch; otherwise the base unit applies.
                if(_tXferFunction != null)
                    return ScaledVar.Unit;
                return base.Unit;
            }
        }
        
        /// <summary>
        /// Gets the display text of channel unit
        /// </summary>
        public override string UnitName
        {
            get
            {
                return Unit.Name;
            }
        }

        #region Modul

        /// <summary>
        /// Gets channel type
        /// </summary>
        public override ModuleType ModuleType
        {
            get
            {
                return ModuleType.MT_ELECTRIC_M;
            }
        }

        #endregion

        #region SV

        /// <summary>
        /// Gets whether the SV info.
        /// </summary>
        public override bool SVVisible
        {
            get
            {
                // Visible when any of the three conditions holds. The first slot shows the first
                // one that holds, in the order scaling, cut-off, statistics.
                return _tXferFunction != null || DataStatisticFunc.IsRunning || TextConvert.Compare(FilterSignal, 0) != 0;
            }
        }
        /// <summary>
        /// Gets the SV item text.
        /// </summary>
        public override string SVItemText
        {
            get
            {
                // With scaling on, the first slot shows the tared value before scaling, in its own
                // unit, while ScaledVar holds the scaled one.
                if (_tXferFunction != null)
                {
                    return TaredVar.UnitName;
                }
                if (TextConvert.Compare(FilterSignal, 0) != 0)
                {   
                    return "CutOff";
                }
                if (DataStatisticFunc.IsRunning)
                {
                    return DataStatistics.MAX_ITEMTEXT;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the SV text.
        /// </summary>
        public override string SVText
        {
            get
            {
                if (_tXferFunction != null)
                {
                    return TaredVar.ValueText;
                }
                if (TextConvert.Compare(FilterSignal, 0) != 0)
                {
                    // Shows the raw FilterSignal number followed by the range unit name, for
                    // example "0.5 V" if the range unit name is V.
                    return string.Format("{0} {1}", FilterSignal, Range.UnitName);
                }
                if (DataStatisticFunc.IsRunning)
                {
                    return TextFormat.Format(DataStatisticFunc.Max, Decimals);
                }
                return string.Empty;
            }
        }

        #endregion

        #region TV

        /// <summary>
        /// Gets whether the TV info.
        /// </summary>
        public override bool TVVisible
        {
            get
            {
                // The second slot holds the cut-off only when both scaling and cut-off are on;
                // otherwise it holds the first statistic entry.
                return (_tXferFunction != null && TextConvert.Compare(FilterSignal, 0) != 0) || DataStatisticFunc.IsRunning;
            }
        }

        /// <summary>
        /// Gets the TV item text.
        /// </summary>
        public override string TVItemText
        {
            get
            {
                if (_tXferFunction != null && TextConvert.Compare(FilterSignal, 0) != 0)
                {
                    return "CutOff";
                }
                // Statistics fill the slots left after scaling and cut-off take theirs. With
                // neither of them, this slot shows Min after Max in the first slot; with one of
                // them, Max lands here.
                if (DataStatisticFunc.IsRunning)
                {
                    if(_tXferFunction != null || TextConvert.Compare(FilterSignal, 0) != 0)
                    {
                        return DataStatistics.MAX_ITEMTEXT;
                    } 
                    return DataStatistics.MIN_ITEMTEXT;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the TV text.
        /// </summary>
        public override string TVText
        {
            get
            {
                if (_tXferFunction != null && TextConvert.Compare(FilterSignal, 0) != 0)
                {
                    return string.Format("{0} {1}", FilterSignal, Range.UnitName);
                }
                if (DataStatisticFunc.IsRunning)
                {
                    if (_tXferFunction != null || TextConvert.Compare(FilterSignal, 0) != 0)
                    {
                        return TextFormat.Format(DataStatisticFunc.Max, ScaledVar.Decimals);
                    }
                    return TextFormat.Format(DataStatisticFunc.Min, Decimals);
                }
                return string.Empty;
            }
        }

        #endregion

        #region FV

        /// <summary>
        /// Gets whether the FV info.
        /// </summary>
        public override bool FVVisible
        {
            get
            {
                return DataStatisticFunc.IsRunning;
            }
        }

        /// <summary>
        /// Gets the FV item text.
        /// </summary>
        public override string FVItemText
        {
            get
            {
                if (DataStatisticFunc.IsRunning)
                {
                    // The third slot shows Max when scaling and cut-off are both on, Min when
                    // exactly one is on, and Average when neither is on.
                    if (_tXferFunction != null && TextConvert.Compare(FilterSignal, 0) != 0)
                    {
                        return DataStatistics.MAX_ITEMTEXT;
                    }
                    if (_tXferFunction != null || TextConvert.Compare(FilterSignal, 0) != 0)
                    {
                        return DataStatistics.MIN_ITEMTEXT;
                    }
                    return DataStatistics.AVG_ITEMTEXT;
                } 
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the FV text.
        /// </summary>
        public override string FVText
        {
            get
            {
                if (DataStatisticFunc.IsRunning)
                {
                    if (_tXferFunction != null && TextConvert.Compare(FilterSignal, 0) != 0)
                    {
                        return TextFormat.Format(DataStatisticFunc.Max, ScaledVar.Decimals);
                    }
                    if (_tXferFunction != null || TextConvert.Compare(FilterSignal, 0) != 0)
                    {
                        return TextFormat.Format(DataStatisticFunc.Min, ScaledVar.Decimals);
                    }
                    return TextFormat.Format(DataStatisticFunc.Average, Decimals);
                }
                return string.Empty;
            }
        }

        #endregion

        #region FifthV

        /// <summary>
        /// Gets whether the AV info.
        /// </summary>
        public override bool FifthVVisible
        {
            get
            {
                // The fifth slot is needed only when statistics run and at least one of scaling or
                // cut-off pushes the three statistic entries down a slot.
                return DataStatisticFunc.IsRunning && (_tXferFunction != null || TextConvert.Compare(FilterSignal, 0) != 0);
            }
        }

        /// <summary>
        /// Gets the AV item text.
        /// </summary>
        public override string FifthVItemText
        {
            get
            {
                if (DataStatisticFunc.IsRunning)
                {
                    // Both conditions on puts Min here and Average in the sixth slot. Only one on
                    // puts Average here.
                    if (_tXferFunction != null && TextConvert.Compare(FilterSignal, 0) != 0)
                    {
                        return DataStatistics.MIN_ITEMTEXT;
                    }
                    if (_tXferFunction != null || TextConvert.Compare(FilterSignal, 0) != 0)
                    {
                        return DataStatistics.AVG_ITEMTEXT;
                    }
                    return string.Empty;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the AV text.
        /// </summary>
        public override string FifthVText
        {
            get
            {
                if (DataStatisticFunc.IsRunning)
                {
                    if (_tXferFunction != null && TextConvert.Compare(FilterSignal, 0) != 0)
                    {
                        return TextFormat.Format(DataStatisticFunc.Min, ScaledVar.Decimals);
                    }
                    if (_tXferFunction != null || TextConvert.Compare(FilterSignal, 0) != 0)
                    {
                        return TextFormat.Format(DataStatisticFunc.Average, ScaledVar.Decimals);
                    }
                    return string.Empty;
                }
                return string.Empty;
            }
        }

        #endregion

        #region SixthV

        /// <summary>
        /// Gets whether the 6V is visible
        /// </summary>
        public override bool SixthVVisible
        {
            get
            {
                // The sixth slot is used only when all three conditions hold. For example, with
                // scaling, a cut-off of 0.5 and statistics on, the slots read tared value, CutOff,
                // Max, Min, Average.
                return _tXferFunction != null && DataStatisticFunc.IsRunning && TextConvert.Compare(FilterSignal, 0) != 0;
            }
        }

        /// <summary>
        /// Gets the 6V item text.
        /// </summary>
        public override string SixthVItemText
        {
            get
            {
                // Returned regardless of state; callers rely on SixthVVisible to decide whether to
                // show it.
                return DataStatistics.AVG_ITEMTEXT;
            }
        }

        /// <summary>
        /// Gets the 6V text.
        /// </summary>
        public override string SixthVText
        {
            get
            {
                return TextFormat.Format(DataStatisticFunc.Average, ScaledVar.Decimals);
            }
        }

        #endregion

        #endregion

        #region ElectricM properties

        /// <summary>
        /// Gets channel type
        /// </summary>
        public override ChannelType ChannelType
        {
            get
            {
                return ChannelType.CT_MEASURE;
            }
        }

        public override bool IsCanMeasure
        {
            get
            {
                return true;
            }
        }

        public byte ItemCode
        {
            get => _itemCode;
            private set => _itemCode = value;
        }

        public bool isEM2
        {
            get => _isEM2;
            private set => _isEM2 = value;
        }

        /// <summary>
        /// Here only the EM2 flag is recorded, and ItemCode is left as it is.
        /// </summary>
        internal virtual void RefreshItemCode(bool isEm2)
        {
            isEM2 = isEm2;
        }
        #endregion

        #region Channel Functions

        /// <summary>
        /// Gets the Filter function.
        /// </summary>
        public virtual DataFilter Filter
        {
            get
            {
                // Built with the support flag and config current at first access; later config
                // changes replace Filter.Config through the feature callback, not by rebuilding.
                if (_dataFilter == null)
                    _dataFilter = new DataFilter(FilterSupport, ChannelSettings.FilterConfig);
                return _dataFilter;
            }
        }

        /// <summary>
        /// Gets the Tare function.
        /// </summary>
        public virtual TareFunction TareFunc
        {
            get
            {
                if (_tareFunction == null)
                    _tareFunction = new TareFunction(TareSupport, ChannelSettings.TareConfig);
                return _tareFunction;
            }
        }

        /// <summary>
        /// Gets the DataStatistics function.
        /// </summary>
        public override DataStatistics DataStatisticFunc
        {
            get
            {
                if (_dataStatisticFunc == null)
                    _dataStatisticFunc = new DataStatistics(StatisticSupport, ChannelSettings.DataStatisticsConfig);
                return _dataStatisticFunc;
            }
        }

        /// <summary>
        /// Gets the transfer function.
        /// </summary>
        public override TXferFunction TxferFunc
        {
            get
            {
                // Not lazy: stays null until the FT_SCALE callback finds ScaleConfig present and
                // enabled.
                return _tXferFunction;
            }
        }

        /// <summary>
        /// Gets the channel settings
        /// </summary>
        public override ChannelSettings ChannelSettings
        {
            get
            {
                if (_channelSettins == null)
                {
                    // The field is assigned before the callbacks below run, because each callback
                    // reads ChannelSettings and SaveChannelSettings again. Assigning later would
                    // re-enter this branch and reload the settings.
                    _channelSettins = ElectricMChannelSettings.GetElectricChSettings(this);
                    _channelSettins.OnChannelFeatureSettingsChanged = ChannelSetting_OnChFuncItemConfigChanged;
                    // Applying every feature config once builds the filter, transfer function,
                    // statistics and tare objects from the stored settings, and each call saves
                    // the profile.
                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.FT_FILTER);
                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.FT_SCALE);
                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.FT_STATISTIC);
                    ChannelSetting_OnChFuncItemConfigChanged(FeatureType.FT_TARE);
                }
                return _channelSettins;
            }
        }

        public override int Decimals
        {
            get
            {
                return base.Decimals;
            }
            set
            {
                // For these three function types the resolution is stored in the channel settings
                // and pushed into the range and the intermediate variables; other types use the
                // base behaviour.
                switch (FunctionType)
                {
                    case FunctionType.FT_ACT:
                    case FunctionType.FT_RESISTANCE:
                    case FunctionType.FT_VOLTAGE:
                        _channelSettins.Decimals = value;
                        TRange.SetDigits(Range, Range.Digits, value);
                        TVar.SetDigits(FilterVar, Digits, Decimals);
                        TVar.SetDigits(TaredVar, Digits, Decimals);
                        // When scaling is active ScaledVar keeps the output digits and decimals
                        // from ScaleConfig, so it is only resynced when no transfer function
                        // exists.
                        if (TxferFunc == null)
                        {
                            TVar.SetDigits(ScaledVar, Digits, Decimals);
                        }
                        SaveChannelSettings();
                        // Listeners receive the range's digits and decimals after TRange.SetDigits
                        // has updated them.
                        TriggerOnResolutionChanged(this.Range.Digits, this.Range.Decimals);
                        break;
                    default:
                        base.Decimals = value;
                        break;
                }
            }
        }

        public override int Digits
        {
            get
            {
                return base.Digits;
            }
            set
            {
                // For the three measuring function types only the stored settings value changes,
                // and no variable or range is updated here.
                switch (FunctionType)
                {
                    case FunctionType.FT_ACT:
                    case FunctionType.FT_RESISTANCE:
                    case FunctionType.FT_VOLTAGE:
                        _channelSettins.Digits = value;
                        break;
                    default:
                        base.Digits = value;
                        break;
                }
            }
        }
        public ElectricMChannelSettings EMChannelSettings
        {
            get
            {
                // The cast holds because ChannelSettings always yields the object built by
                // ElectricMChannelSettings.GetElectricChSettings.
                return (ElectricMChannelSettings)this.ChannelSettings;
            }
        }
        #endregion

        /// <summary>
        /// Constructor of ElectricM channel.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="funcType"></param>
        /// <param name="itemCode"></param>
        /// <param name="innerRange"></param>
        /// <param name="range"></param>
        /// <param name="normal"></param>
        /// <param name="active"></param>
        public ElectricMChannel(Guid id, string name, FunctionType funcType, byte itemCode,
            TRange innerRange, TRange range, Image normal, Image active)
            : base(id, name, funcType, normal, active)
        {
            _dataFilter = null;
            _tareFunction = null;
            _dataStatisticFunc = null;
            _tXferFunction = null;
            _channelSettins = null;

            // Goes through the private setter, which is the only place the item code is assigned.
            ItemCode = itemCode;

            this.Range = range;
            this.InnerRange = innerRange;
            // Every stage variable starts on the same range and unit. The FT_SCALE callback later
            // gives ScaledVar its own unit.
            this.SensorRawVar = new TVar(this.Range);
            this.SensorTrimmedVar = new TVar(this.Range);
            this.FilterVar = new TVar(this.Range);
            this.TaredVar = new TVar(this.Range);
            this.ScaledVar = new TVar(this.Range);
            // The TV, FV, SV and PV slots all refer to the single ScaledVar object, so they all
            // follow its value and unit.
            this.TV = this.FV = this.SV = this.PV = this.ScaledVar;
            // Support flags must be set before the ChannelSettings read below, because that read
            // creates the filter and statistics objects with these flags.
            FilterSupport = true;
            StableSupport = false;
            TareSupport = false;
            StatisticSupport = true;
            ScaleSupport = true;
            StepSupport = false;
            SlopeSupport = false;
            // This first read of ChannelSettings loads the stored settings and runs every feature
            // callback before the channel is used.
            Digits = ChannelSettings.Digits;
        }

        /// <summary>
        /// Runs when one feature's settings change, and once per feature during the settings load.
        /// It pushes the new config into the matching function object, notifies listeners of its
        /// running state, then saves the profile.
        /// </summary>
        private void ChannelSetting_OnChFuncItemConfigChanged(FeatureType item)
        {
            switch (item)
            {
                case FeatureType.FT_FILTER:
                    Filter.Config = ChannelSettings.FilterConfig;
                    TriggerOnChannelFeatureStateChanged(item, Filter.IsRunning);
                    break;
                case FeatureType.FT_TARE:
                    TareFunc.TareConfig = ChannelSettings.TareConfig;
                    TriggerOnChannelFeatureStateChanged(item, TareFunc.IsRunning);
                    break;
                case FeatureType.FT_SCALE:
                    ScaleConfig conf = ChannelSettings.ScaleConfig;
                    // Scaling counts as active only with a non-null ScaleConfig whose ScaleEnable
                    // is true; otherwise the transfer function is dropped.
                    if ((conf != null) && (conf.ScaleEnable))
                    {
                        _tXferFunction = new TStandardXferFunction(conf);
                        Unit unit = Units.GetUnitById(conf.OutputUnitID);
                        // For a textual unit the configured output unit name replaces the unit's
                        // name before ScaledVar takes it.
                        if (unit is TextualUnit) unit.Name = conf.OutputUnitName;
                        TVar.SetUnit(this.ScaledVar, unit, conf.OutputDigits, conf.OutputDecimals);
                        // Statistics gathered in the previous unit would mix with scaled values,
                        // so they are reset whenever scaling is switched on or reconfigured.
                        DataStatisticFunc.Reset();
                    }
                    else
                    {
                        _tXferFunction = null;
                        // Without scaling, ScaledVar takes back the tared variable's unit and
                        // resolution, so both show the same numbers.
                        TVar.SetUnit(this.ScaledVar, this.TaredVar.Unit, TaredVar.Digits, TaredVar.Decimals);
                        DataStatisticFunc.Reset();
                    }
                    // The unit-changed event fires in both branches, so displays update even when
                    // scaling is turned off.
                    TriggerOnChannelUnitChanged(ScaledVar.Unit);
                    TriggerOnChannelFeatureStateChanged(item, (_tXferFunction != null));
                    break;
                case FeatureType.FT_STATISTIC:
                    DataStatisticFunc.DataStatisticConfig = ChannelSettings.DataStatisticsConfig;
                    TriggerOnChannelFeatureStateChanged(item, DataStatisticFunc.IsRunning);
                    break;
            }
            // Every feature change, including the initial ones during settings load, is written
            // straight back to the profile.
            SaveChannelSettings();
        }
        public override void SaveChannelSettings()
        {
            ElectricMChannelSettings.SaveProfile(this.FunctionType, this.EMChannelSettings);
        }
        public bool Load()
        {
            // Convenience overload that loads with saving allowed and no explicit config.
            return this.Load(false, null);
        }
        /// <summary>
        /// Loads this channel from profile.
        /// </summary>
        /// <param name="noSave">true if after loaded, saving profile disabled; otherwise false</param>
        /// <param name="config"></param>
        /// <returns></returns>
        public virtual bool Load(bool noSave, ChannelConfig config)
        {
            // In this class loading always reports false; being virtual, derived channels can
            // supply their own loading.
            return false;
        }
        #region Process Value

        /// <summary>
        /// Sets the process variable with new process values.
        /// Scale. Tare. Filter functions are processed in this function.
        /// </summary>
        /// <param name="processValues"></param>
        /// <returns>Wether has been set the process values</returns>
        public virtual bool SetProcessValues(params double[] processValues)
        {
            //Cut-off for val
            if (((FunctionType == FunctionType.FT_ACT) || (FunctionType == FunctionType.FT_VOLTAGE) || (FunctionType == FunctionType.FT_RESISTANCE))
                && (TextConvert.Compare(Math.Abs(processValues[1]), Math.Abs(_channelSettins.FilterSignal)) <= 0))
            {
                // The array needs at least two entries: [0] raw and [1] trimmed. Both are zeroed
                // in place, so a caller's array changes too. For example, with cut-off 0.5 a
                // trimmed reading of -0.3 has magnitude 0.3, at most 0.5, and becomes 0.
                processValues[0] = 0; processValues[1] = 0;
            }
            // The raw and trimmed values are stored in the inner range's unit before any limit
            // check.
            if (SensorRawVar != null)
                TVar.SetValue(this.SensorRawVar, processValues[0], this.InnerRange.Unit);
            if (SensorTrimmedVar != null)
                TVar.SetValue(this.SensorTrimmedVar, processValues[1], this.InnerRange.Unit);
            double piValue = processValues[1];
            // The limit check uses the stored trimmed value, which after the cut-off may already
            // be 0.
            if ((this.SensorTrimmedVar.Value < this.InnerRange.LrvLimit) ||
                (this.SensorTrimmedVar.Value > this.InnerRange.UrvLimit))
            {
                // Out-of-range readings become negative or positive infinity. The filter, the
                // transfer function and statistics are skipped for them, and FilterVar keeps its
                // last value.
                piValue = this.SensorTrimmedVar.Value < this.InnerRange.LrvLimit ? Double.NegativeInfinity : Double.PositiveInfinity;
                // Tare still applies to the infinite value, and the result is written to both
                // TaredVar and ScaledVar in the inner unit.
                if (TareFunc.IsRunning)
                    piValue = TareFunc.GetTaredValue(piValue, this.InnerRange.Unit);
                TVar.SetValue(this.TaredVar, piValue, this.InnerRange.Unit);            
                TVar.SetValue(this.ScaledVar, piValue, this.InnerRange.Unit);
            }
            else
            {
                //Filter
                if (Filter.IsRunning)
                    piValue = Filter.GetFilterResult(piValue, InnerRange.Span);
                // FilterVar stores the value after the filter, or the plain trimmed value when the
                // filter is off.
                TVar.SetValue(this.FilterVar, piValue, this.InnerRange.Unit);

                //Tare
                if (TareFunc.IsRunning)
                    piValue = TareFunc.GetTaredValue(piValue, this.InnerRange.Unit);
                // TaredVar stores the value after tare and before scaling; SV shows it when
                // scaling is on.
                TVar.SetValue(this.TaredVar, piValue, this.InnerRange.Unit);

                //then Scale
                TXferFunction tXferFunction = TxferFunc;
                // The transfer function is read once into a local, so this step uses one instance
                // even if the scale config changes meanwhile.
                if (tXferFunction != null)
                {
                    piValue = tXferFunction.GetNominalOutput(piValue);
                    // The scaled value is stored in ScaledVar's own unit, the output unit set by
                    // the FT_SCALE callback, not in the inner unit.
                    TVar.SetValue(this.ScaledVar, piValue,  this.ScaledVar.Unit);
                }
                else
                    TVar.SetValue(this.ScaledVar, piValue, this.InnerRange.Unit);

                //Statistic
                if (DataStatisticFunc.IsRunning)
                    DataStatisticFunc.AddNewValue(ScaledVar.Value);
            }

            // Both events fire for in-range and out-of-range values, after all stage variables are
            // updated.
            TriggerOnTaredVarChanged(this.TaredVar);
            TriggerOnProcessValueChanged();
            // Always returns true once the values are processed.
            return true;
        }
        #endregion
        /// <summary>
        /// Static, so a single handler is shared by every channel instance; it starts null until
        /// something assigns it.
        /// </summary>
        public static OnGetLoopPowerEnabledEventHandler OnGetLoopPowerEnabled = null;
    }
}
