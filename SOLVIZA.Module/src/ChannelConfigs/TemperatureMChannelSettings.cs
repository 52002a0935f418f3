/*
 * Holds the filter, tare, statistics and scale settings of a channel and keeps them in a JSON
 * profile for each function type under ChannelSettings/TM. GetElectricChSettings calls
 * LoadProfile. When the file is missing, LoadProfile builds defaults from the channel's support
 * flags and writes them out. A profile that was read goes through Check, which fills in any
 * setting the channel supports but the file lacks, and saves the profile again if anything was
 * filled. Each setter raises OnChannelFeatureSettingsChanged only for a non-null value that
 * differs, under !=, from the value held.
 */
using System;
using System.IO;
using System.Text;
using SOLVIZA.Core;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Functions;
using Newtonsoft.Json;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using XmasCE.Comm;
using XmasCE.IO;

namespace SOLVIZA.Module.ChannelConfigs
{
    /// <summary>
    /// 热电阻通道配置
    /// </summary>
    public class TemperatureMChannelSettings : ChannelSettings
    {
        /// <summary>
        /// 滤除配置
        /// </summary>
        private FilterConfig _filterConfig;
        /// <summary>
        /// 滤除
        /// </summary>
        public override FilterConfig FilterConfig
        {
            get { return _filterConfig; }
            set
            {
                // Null is ignored, so this setter never clears a setting, and a value equal to the
                // current one raises no event.
                if (value != null && _filterConfig != value)
                {
                    _filterConfig = value;
                    // Filtering is an alias of Filter, so handlers receive FeatureType.Filter.
                    if (OnChannelFeatureSettingsChanged != null)
                        OnChannelFeatureSettingsChanged(FeatureType.Filtering);
                }
            }
        }

        /// <summary>
        /// 批皮设置
        /// </summary>
        private TareConfig _tareConfig;
        /// <summary>
        /// 批皮配置
        /// </summary>
        public override TareConfig TareConfig
        {
            get { return _tareConfig; }
            set
            {
                if (value != null && value != _tareConfig)
                {
                    _tareConfig = value;
                    if (OnChannelFeatureSettingsChanged != null)
                        OnChannelFeatureSettingsChanged(FeatureType.Tare);
                }
            }
        }

        private DataStatisticsConfig _dataStatisticsConfig;
        /// <summary>
        /// 数据统计配置
        /// </summary>
        public override DataStatisticsConfig DataStatisticsConfig
        {
            get
            {
                return _dataStatisticsConfig;
            }
            set
            {
                if (value != null && value != _dataStatisticsConfig)
                {
                    _dataStatisticsConfig = value;
                    if (OnChannelFeatureSettingsChanged != null)
                        OnChannelFeatureSettingsChanged(FeatureType.Statistic);
                }
            }
        }


        private ScaleConfig _scaleConfig;
        /// <summary>
        /// 刻度运算
        /// </summary>
        public override ScaleConfig ScaleConfig
        {
            get
            {
                return _scaleConfig;
            }
            set
            {
                if (value != null && _scaleConfig != value)
                {
                    _scaleConfig = value;
                    if (OnChannelFeatureSettingsChanged != null)
                        OnChannelFeatureSettingsChanged(FeatureType.Scale);
                }
            }
        }


 
        /// <summary>
        /// Json.NET can use this public parameterless constructor when reading a profile. Any
        /// setting that is absent from the file then stays null until Check fills it in.
        /// </summary>
        public TemperatureMChannelSettings()
        {

        }
        public TemperatureMChannelSettings(SOLVIZA.Module.BaseChannels.BaseChannel channel)
            : base(channel.Digits)
        {
            // Only features whose support flag is on get a default; the others stay null. Every
            // default starts switched off, except the filter, which has no such flag.
            if (channel.FilterSupport)
                FilterConfig = new SOLVIZA.Module.Functions.FilterConfig(FilterType.Average);
            // The tare default takes the unit id of the channel's range, so a channel whose Range
            // or Range.Unit is null throws here.
            if (channel.TareSupport)
                TareConfig = new TareConfig(false, 0.1f, channel.Range.Unit.Id);
            if (channel.StatisticSupport)
                DataStatisticsConfig = new DataStatisticsConfig(false);
            if (channel.ScaleSupport)
                ScaleConfig = new ScaleConfig(false, Common.XferFunType.Linear, channel.InnerRange, new TRange(7, 0, 100, new TextualUnit("UNIT"), ""));

        }

        private bool Check(SOLVIZA.Module.BaseChannels.BaseChannel channel)
        {
            bool ret = true;
            // ret turns false on any repair. A Digits of 0 counts as missing and is taken from the
            // channel.
            if (Digits == 0)
            {
                Digits = channel.Digits;
                ret = false;
            }

            if (channel.FilterSupport && FilterConfig == null)
            {
                FilterConfig = new SOLVIZA.Module.Functions.FilterConfig(FilterType.Average);
                ret = false;
            }

            if (channel.ScaleSupport && ScaleConfig == null)
            {
                ScaleConfig = new ScaleConfig(false, Common.XferFunType.Linear, channel.InnerRange, new TRange(7, 0, 100, new TextualUnit("UNIT"), ""));
                ret = false;
            }

            if (channel.TareSupport && TareConfig == null)
            {
                TareConfig = new TareConfig(false, 0.1f, channel.Range.Unit.Id);
                ret = false;
            }

            if (channel.StatisticSupport && DataStatisticsConfig == null)
            {
                DataStatisticsConfig = new DataStatisticsConfig(false);
                ret = false;
            }

            // A repaired profile is written back at once so that the next load finds it complete.
            // The result of the save is ignored.
            if (!ret)
            {
                SaveProfile(channel.FunctionType, this);
            }
            return ret;
        }

        #region 配置文件

        protected static bool LoadProfile(SOLVIZA.Module.BaseChannels.BaseChannel channel, out TemperatureMChannelSettings config)
        {
            // For example, a channel whose function type is X maps to
            // {Profiles_Config}/ChannelSettings/TM/X.config.
            string path = string.Format("{0}/ChannelSettings/TM/{1}.config", FilePath.Profiles_Config, channel.FunctionType.ToString());
            // Defaults are built before the try, so if reading fails, config still holds these
            // defaults, or the deserialized object if Check threw, while the method returns false.
            config = new TemperatureMChannelSettings(channel);
            try
            {
                if (!File.Exists(path))
                {
                    string fileDir = Path.GetDirectoryName(path);
                    if (!Directory.Exists(fileDir))
                        Directory.CreateDirectory(fileDir);
                    // The empty file is created here because SaveProfile creates a missing file
                    // but not a missing directory.
                    File.Create(path).Close();
                    SaveProfile(channel.FunctionType, config);
                    return true;
                }


                // Type names embedded in the file are resolved through ProfileTypeBinder. A $type
                // outside the allowed set throws, lands in the catch, and leaves the defaults from
                // above in config.
                JsonSerializerSettings jsonSettings = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.All, SerializationBinder = new ProfileTypeBinder() };

                StreamReader sr = new StreamReader(path, Encoding.UTF8);
                string jsonStr = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                config = JsonConvert.DeserializeObject(jsonStr, typeof(TemperatureMChannelSettings), jsonSettings) as TemperatureMChannelSettings;
                if (config != null)
                    config.Check(channel);
                else
                    config = new TemperatureMChannelSettings(channel);

                // config is non-null on both branches above, so this path always returns true.
                return config != null;

            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool SaveProfile(FunctionType funcType, TemperatureMChannelSettings config)
        {
            string path = string.Format("{0}/ChannelSettings/TM/{1}.config", FilePath.Profiles_Config, funcType.ToString());

            // This call sits outside the try, so an exception from File.Create, for instance when
            // the directory is missing, reaches the caller instead of producing false.
            if (!File.Exists(path))
                File.Create(path).Close();

            try
            {
                // Passing append as false truncates the file, so the whole profile is replaced.
                StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8);
                // Writing embeds type names for every object. The binder is applied only on
                // reading.
                JsonSerializerSettings jsonSettings = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.All };
                string jsonStr = JsonConvert.SerializeObject(config, Formatting.Indented, jsonSettings);

                sw.Write(jsonStr);
                sw.Flush();
                sw.Close();
                return true;
            }
            catch
            {
                return false;

            }
        }

        #endregion

        /// <summary>
        /// 热电阻通道配置文件
        /// </summary>
        /// <param name="channel">通道</param>
        /// <returns>返回热电阻通道配置</returns>
        public static TemperatureMChannelSettings GetElectricChSettings(SOLVIZA.Module.BaseChannels.BaseChannel channel)
        {
            TemperatureMChannelSettings settings = null;

            // The bool result is ignored, and settings is whatever LoadProfile left in it, which
            // is non-null unless the constructor throws.
            LoadProfile(channel, out settings);
            return settings;
        }
    }
}
