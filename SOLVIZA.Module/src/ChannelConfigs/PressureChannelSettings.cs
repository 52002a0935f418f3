/*
 * Combines a pressure channel's general settings (unit, digits, pressure type, reading rate) and
 * advanced feature configs (filter, stabilization, tare, statistics) into one ChannelSettings
 * object. GetPressureChSettings loads both stored profiles for a serial number, merges them over
 * channel defaults, then fills zero or missing values through Check. SaveGeneralConfig and
 * SaveAdvancedConfig split the object back into the two profile types to write them. The feature
 * config setters ignore null and unchanged values and raise OnChannelFeatureSettingsChanged with
 * the matching FeatureType only when a config is actually replaced.
 */
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using XmasCE.Application.Core;
using SOLVIZA.Module.Functions;
using System;
using SOLVIZA.Core;
using Newtonsoft.Json;

namespace SOLVIZA.Module.ChannelConfigs
{
    public class PressureChannelSettings : ChannelSettings
    {
        private int _unitID;
        /// <summary>
        /// Starts as Gauge. Because the setter rejects Un_Defined, the type can never become
        /// Un_Defined through the property.
        /// </summary>
        private PressureType _pType = PressureType.Gauge;
        private bool _canSetReadRate;
        private int _PMReadingRate;
        private FilterConfig _filterConfig;
        private StableConfig _stableConfig;
        private TareConfig _tareConfig;
        private DataStatisticsConfig _dataStatisticsConfig;

        public int UnitID
        {
            get { return _unitID; }
            set { _unitID = value; }
        }

        public PressureType PType
        {
            get { return _pType; }
            set
            {
                // Assigning Un_Defined or the current value leaves the type as it was.
                if (value != PressureType.Un_Defined && value != _pType)
                {
                    _pType = value;
                }
            }
        }

        public bool CanSetReadRate { get { return this._canSetReadRate; } set { this._canSetReadRate = value; } }

        public int PMReadingRate
        {
            get { return _PMReadingRate; }
            set { _PMReadingRate = value; }
        }

        public override FilterConfig FilterConfig
        {
            get { return _filterConfig; }
            set
            {
                // Null is ignored, so once set, the filter config cannot be cleared through this
                // property. The change event fires only after a replacement.
                if (value != null && _filterConfig != value)
                {
                    _filterConfig = value;

                    if (OnChannelFeatureSettingsChanged != null)
                        OnChannelFeatureSettingsChanged(FeatureType.Filtering);
                }
            }
        }
        public override StableConfig StableConfig
        {
            get { return _stableConfig; }
            set
            {
                // As with the filter, a null stabilization config is ignored and the Stabilize
                // notification follows only a replacement.
                if (value != null && _stableConfig != value)
                {
                    _stableConfig = value;

                    if (OnChannelFeatureSettingsChanged != null)
                        OnChannelFeatureSettingsChanged(FeatureType.Stabilize);
                }
            }
        }

        public override TareConfig TareConfig
        {
            get { return _tareConfig; }
            set
            {
                // A null tare config is ignored, so a channel whose profile lacks a tare config
                // keeps whatever this field already holds.
                if (value != null && value != _tareConfig)
                {
                    _tareConfig = value;

                    if (OnChannelFeatureSettingsChanged != null)
                        OnChannelFeatureSettingsChanged(FeatureType.Tare);
                }
            }
        }

        public override DataStatisticsConfig DataStatisticsConfig
        {
            get { return _dataStatisticsConfig; }
            set
            {
                // DataStatisticsConfig's != operator compares only Enable. Assigning a different
                // instance with the same Enable therefore keeps the old instance and raises no
                // event.
                if (value != null && value != _dataStatisticsConfig)
                {
                    _dataStatisticsConfig = value;

                    if (OnChannelFeatureSettingsChanged != null)
                        OnChannelFeatureSettingsChanged(FeatureType.Statistic);
                }
            }
        }

        public PressureChannelSettings() { }

        /// <summary>
        /// The channel's digits go to the base constructor; the unit and pressure type come from
        /// the channel, the rate is Rate_10Hz, and each supported feature gets a default config
        /// through the notifying setters.
        /// </summary>
        public PressureChannelSettings( PressureChannel channel)
            : base(channel.Digits)
        {
            this.UnitID = channel.PUnit.Id;
            this.PType = channel.PType;
            PMReadingRate = (int)SOLVIZA.Module.Common.PMReadingRate.Rate_10Hz;

            if (channel.FilterSupport)
                FilterConfig = new FilterConfig(FilterType.Average);
            if (channel.TareSupport)
                TareConfig = new TareConfig(false, 0.1f, channel.PRange.Unit.Id);
            if (channel.StableSupport)
                StableConfig = new StableConfig(false, PressureUnit.kPa.Id, 5, 0.005);
            if (channel.StatisticSupport)
                DataStatisticsConfig = new DataStatisticsConfig(false);
        }

        /// <summary>
        /// Merges the loaded profiles. A null general profile falls back to channel values, with
        /// CanSetReadRate left false. A null advanced profile falls back to default configs for
        /// supported features. When an advanced profile exists, the setters skip its null configs,
        /// leaving those null until Check fills them for supported features.
        /// </summary>
        private PressureChannelSettings(PressureChannel channel, PressureChannelSettingGeneral generalSetting,
                    PressureChannelSettingAdvanced advancedSetting)
        {
            if (generalSetting == null)
            {
                UnitID = channel.PUnit.Id;
                PType = channel.PType;
                Digits = channel.Digits;
                PMReadingRate = (int)SOLVIZA.Module.Common.PMReadingRate.Rate_10Hz;
            }
            else
            {
                UnitID = generalSetting.UnitID;
                PType = generalSetting.PType;
                Digits = generalSetting.Digits;
                PMReadingRate = generalSetting.PMReadingRate;
                CanSetReadRate = generalSetting.canSetReadRate;
            }

            if (advancedSetting == null)
            {
                if (channel.FilterSupport)
                    FilterConfig = new FilterConfig(FilterType.Average);
                if (channel.TareSupport)
                    TareConfig = new TareConfig(false, 0.1f, channel.PRange.Unit.Id);
                if (channel.StableSupport)
                    StableConfig = new StableConfig(false, PressureUnit.kPa.Id, 5, 0.005);
                if (channel.StatisticSupport)
                    DataStatisticsConfig = new DataStatisticsConfig(false);
            }
            else
            {
                FilterConfig = advancedSetting.FilterConfig;
                TareConfig = advancedSetting.TareConfig;
                StableConfig = advancedSetting.StableConfig;
                DataStatisticsConfig = advancedSetting.DataStatisticsConfig;
            }
        }

        /// <summary>
        /// Fills values that came back as zero or null: Digits, UnitID or PMReadingRate equal to 0,
        /// and missing configs for features the channel supports. Returns true only when nothing
        /// needed filling. For example, a profile with PMReadingRate 0 gets Rate_10Hz and the
        /// method returns false.
        /// </summary>
        private bool Check(PressureChannel channel, string sn)
        {
            bool checkRlt = true;
            if (this.Digits == 0)
            {
                this.Digits = channel.Digits;
                checkRlt = false;
            }

            if (this.UnitID == 0)
            {
                this.UnitID = channel.PUnit.Id;
                checkRlt = false;
            }

            if (this.PMReadingRate == 0)
            {
                this.PMReadingRate = (int)SOLVIZA.Module.Common.PMReadingRate.Rate_10Hz;
                checkRlt = false;
            }

            if (channel.FilterSupport && this.FilterConfig == null)
            {
                this.FilterConfig = new FilterConfig(FilterType.Average);
                checkRlt = false;
            }

            if (channel.StableSupport && this.StableConfig == null)
            {
                this.StableConfig = new StableConfig(PressureUnit.kPa.Id, 5, 0.005);
                checkRlt = false;
            }

            if (channel.TareSupport && TareConfig == null)
            {
                TareConfig = new TareConfig(false, 0.1f, channel.Range.Unit.Id);
                checkRlt = false;
            }

            if (channel.StatisticSupport && DataStatisticsConfig == null)
            {
                DataStatisticsConfig = new DataStatisticsConfig(false);
                checkRlt = false;
            }

            return checkRlt;
        }

        /// <summary>
        /// Each sub-profile's success flag is ignored. Whatever lands in its out parameter
        /// (defaults, file contents or null) goes into the merging constructor. Loading a serial
        /// number with no files therefore also creates both files holding the defaults.
        /// </summary>
        private static bool LoadProfile(PressureChannel channel, string sn, out PressureChannelSettings config)
        {
            // These initial defaults are what the caller gets if anything throws before the merged
            // object is assigned.
            config = new PressureChannelSettings( channel);
            try
            {
                PressureChannelSettingGeneral generalSetting;
                PressureChannelSettingGeneral.LoadProfile(channel, sn, out generalSetting);
                PressureChannelSettingAdvanced advancedSetting;
                PressureChannelSettingAdvanced.LoadProfile(channel, sn, out advancedSetting);

                config = new PressureChannelSettings( channel, generalSetting, advancedSetting);
                if (config != null)
                    config.Check(channel, sn);
                else
                    config = new PressureChannelSettings( channel);

                return !(config == null);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes only the general values to the .generalconfig file; feature configs are written
        /// separately by SaveAdvancedConfig.
        /// </summary>
        public static bool SaveGeneralConfig(string sn, PressureChannelSettings config)
        {
            try
            {
                PressureChannelSettingGeneral PCSG = new PressureChannelSettingGeneral(config);
                return PressureChannelSettingGeneral.SaveProfile(sn, PCSG);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the feature config references to the .Advancedconfig file; any exception from
        /// building or saving turns into false.
        /// </summary>
        public static bool SaveAdvancedConfig(string sn, PressureChannelSettings config)
        {
            try
            {
                PressureChannelSettingAdvanced PCSA = new PressureChannelSettingAdvanced(config);
                return PressureChannelSettingAdvanced.SaveProfile(sn, PCSA);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the settings without the success flag. Because LoadProfile assigns an instance
        /// before its try, the result is non-null whenever this call returns.
        /// </summary>
        public static PressureChannelSettings GetPressureChSettings(PressureChannel channel, string sn)
        {
            PressureChannelSettings config = null;
            LoadProfile(channel, sn, out config);
            return config;
        }
    }
}
