/*
 * Carries the settings of a current-clamp channel: a digit count plus filter, stability and
 * statistics settings. An instance is built from defaults, from explicit values, or from a
 * CurrentClampChannelSettings object.
 */
namespace SOLVIZA.Module.ChannelConfigs
{
    using SOLVIZA.Module.Functions;
    using XmasCE.Application.Core;

    public class CurrentClampConfig : ChannelConfig
    {
        private int _digits;
        private FilterConfig _filterConfig;
        private StableConfig _stableConfig;
        private DataStatisticsConfig _dataStatisticsConfig;
        public int Digits
        {
            get => _digits;
            set => _digits = value;
        }
        public FilterConfig FilterConfig
        {
            get => _filterConfig;
            set => _filterConfig = value;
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
        public CurrentClampConfig()
        {
            // Defaults are 6 digits and a disabled Average filter with window 100. The
            // StableConfig is enabled with GeneralUnit.Percent and the arguments 2 and 0.003, and
            // statistics are on.
            this.Digits = 6;
            this.FilterConfig = new FilterConfig();
            this.StableConfig = new StableConfig(true, GeneralUnit.Percent.Id, 2, 0.003);
            this.DataStatisticsConfig = new DataStatisticsConfig(true);
        }
        public CurrentClampConfig(int digits, FilterConfig filterConfig, StableConfig stableConfig, DataStatisticsConfig dataStatisticsConfig)
        {
            this.Digits = digits;
            this.FilterConfig = filterConfig;
            this.StableConfig = stableConfig;
            this.DataStatisticsConfig = dataStatisticsConfig;
        }
        public CurrentClampConfig(CurrentClampChannelSettings chSettings)
        {
            // The settings object's FilterConfig reference is taken as is. This config and the
            // settings therefore share one FilterConfig instance, and changes through either show
            // in both.
            Digits = chSettings.Digits;
            FilterConfig = chSettings.FilterConfig;
            StableConfig = chSettings.StableConfig;
            DataStatisticsConfig = chSettings.DataStatisticsConfig;
        }
    }
}
