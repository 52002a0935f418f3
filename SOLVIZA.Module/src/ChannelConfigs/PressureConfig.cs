/*
 * Carries the settings of a pressure channel: digits, unit id, pressure type, read-rate support
 * and rate, plus filter, tare, stability and statistics settings. Instances come from defaults,
 * from explicit values, from a PressureChannelSettings object, or as a copy of another
 * PressureConfig. The last three copy member values one by one without checking them.
 */
namespace SOLVIZA.Module.ChannelConfigs
{
    using SOLVIZA.Module.Functions;
    using XmasCE.Application.Core;
    public class PressureConfig : ChannelConfig
    {
        private int _digits;
        private int _unitID;
        /// <summary>
        /// This is a public field, not a property like the others. The parameterless constructor
        /// leaves it false and PMReadingRate at 0.
        /// </summary>
        public bool IsSupportReadRateChange;
        private int _pmReadingRate;
        private PressureType _pType;
        private FilterConfig _filterConfig;
        private TareConfig _tareConfig;
        private StableConfig _stableConfig;
        private DataStatisticsConfig _dataStatisticsConfig;
        public int Digits
        {
            get => _digits;
            set => _digits = value;
        }
        public int UnitID
        {
            get => _unitID;
            set => _unitID = value;
        }
        public int PMReadingRate
        {
            get => _pmReadingRate;
            set => _pmReadingRate = value;
        }
        public PressureType PType
        {
            get => _pType;
            set => _pType = value;
        }
        public FilterConfig FilterConfig
        {
            get => _filterConfig;
            set => _filterConfig = value;
        }
        public TareConfig TareConfig
        {
            get => _tareConfig;
            set => _tareConfig = value;
        }
        public StableConfig StableConfig
        {
            get => _stableConfig;
            set => _stableConfig = value;
        }
        public DataStatisticsConfig DataStatisticsConfig
        {
            get => _dataStatisticsConfig;
            set => _dataStatisticsConfig = value;
        }
        public PressureConfig()
        {
            // Defaults are 6 digits in kPa with the Gauge type and a disabled Average filter with
            // window 100. Tare is on with 0.03 in kPa, stability is on with 2 and 0.003, and
            // statistics are on.
            this.Digits = 6;
            this.UnitID = PressureUnit.kPa.Id;
            this.PType = PressureType.Gauge;
            this.FilterConfig = new FilterConfig();
            this.TareConfig = new TareConfig(true, 0.03f, PressureUnit.kPa.Id);
            // Reads this.UnitID, so it must stay after the UnitID assignment. If moved above it,
            // the stability unit would be 0 instead of the kPa id.
            this.StableConfig = new StableConfig(true, this.UnitID, 2, 0.003);
            this.DataStatisticsConfig = new DataStatisticsConfig(true);
        }
        public PressureConfig(int digits, int unitID, bool isSupportReadRateChange, int pmReadingRate, PressureType pType, FilterConfig filterConfig, TareConfig tareConfig, StableConfig stableConfig, DataStatisticsConfig dataStatisticsConfig)
        {
            this.Digits = digits;
            this.UnitID = unitID;
            this.IsSupportReadRateChange = isSupportReadRateChange;
            this.PMReadingRate = pmReadingRate;
            this.PType = pType;
            this.FilterConfig = filterConfig;
            this.TareConfig = tareConfig;
            this.StableConfig = stableConfig;
            this.DataStatisticsConfig = dataStatisticsConfig;
        }
        public PressureConfig(PressureChannelSettings chSettings)
        {
            Digits = chSettings.Digits;
            UnitID = chSettings.UnitID;
            // The settings object's CanSetReadRate maps to IsSupportReadRateChange.
            IsSupportReadRateChange = chSettings.CanSetReadRate;
            PMReadingRate = chSettings.PMReadingRate;
            PType = chSettings.PType;
            FilterConfig = chSettings.FilterConfig;
            TareConfig = chSettings.TareConfig;
            StableConfig = chSettings.StableConfig;
            DataStatisticsConfig = chSettings.DataStatisticsConfig;
        }
        public PressureConfig(PressureConfig config)
        {
            this.Digits = config.Digits;
            this.UnitID = config.UnitID;
            this.IsSupportReadRateChange = config.IsSupportReadRateChange;
            this.PMReadingRate = config.PMReadingRate;
            this.PType = config.PType;
            // FilterConfig is a class, so this copy shares the source's FilterConfig instance, and
            // edits through either config show in both. Use new FilterConfig(config.FilterConfig)
            // where an independent filter is needed.
            this.FilterConfig = config.FilterConfig;
            this.TareConfig = config.TareConfig;
            this.StableConfig = config.StableConfig;
            this.DataStatisticsConfig = config.DataStatisticsConfig;
        }
    }
}
