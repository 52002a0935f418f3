/*
 * Keeps one channel family's filter, tare, statistics and scale settings and stores them as
 * indented JSON under ChannelSettings/ACM in the profile folder, with one file per function type.
 * GetACMChSettings calls LoadProfile. LoadProfile first builds defaults from the channel's support
 * flags. If the file is new, it writes those defaults. If the file exists, it deserializes it and
 * runs Check, which adds any supported feature that is missing and saves the result. Setting any
 * feature property to a new non-null value calls OnChannelFeatureSettingsChanged with that
 * feature's FeatureType.
 */
using SOLVIZA.Module.Base;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using SOLVIZA.Module.BaseChannels;
using XmasCE.Application.Core;
using xValueBase = System.Double;
using XmasCE.IO.Log;

namespace SOLVIZA.Module.ChannelConfigs
{
    /// <summary>
    /// 交流电量M
    /// </summary>
    public class ACMChannelSettings : ChannelSettings
    {
        #region 滤波相应值
        /// <summary>
        /// Stays null when the channel reports no filter support, because neither the constructor
        /// nor Check creates it then.
        /// </summary>
        private FilterConfig _filterConfig;
        /// <summary> 
        /// 获取或设置滤波配置。
        /// </summary>
        public override FilterConfig FilterConfig
        {
            get => _filterConfig;
            set
            {
                // A null value is ignored, so a feature cannot be cleared through this property. A
                // value that compares equal to the current one is also ignored and raises no
                // notification.
                if (value != null && _filterConfig != value)
                {
                    _filterConfig = value;
                    // Listeners are told which feature changed but not the new value, so they read
                    // it back from this property.
                    this.OnChannelFeatureSettingsChanged?.Invoke(FeatureType.Filtering);
                }
            }
        }
        #endregion

        #region 去皮相应值
        private TareConfig _tareConfig;
        /// <summary> 
        /// 获取或设置去皮配置。
        /// </summary>
        public override TareConfig TareConfig
        {
            get => _tareConfig;
            set
            {
                // Same rule as FilterConfig: only a non-null, different value is stored and
                // announced as FeatureType.Tare.
                if (value != null && value != _tareConfig)
                {
                    _tareConfig = value;
                    this.OnChannelFeatureSettingsChanged?.Invoke(FeatureType.Tare);
                }
            }
        }
        #endregion

        #region 统计数据相应值
        private DataStatisticsConfig _dataStatisticsConfig;
        /// <summary>
        ///  获取或设置统计数据配置。
        /// </summary> 
        public override DataStatisticsConfig DataStatisticsConfig
        {
            get => _dataStatisticsConfig;
            set
            {
                // Only a non-null, different value is stored and announced as
                // FeatureType.Statistic.
                if (value != null && value != _dataStatisticsConfig)
                {
                    _dataStatisticsConfig = value;
                    this.OnChannelFeatureSettingsChanged?.Invoke(FeatureType.Statistic);
                }
            }
        }
        #endregion

        #region 标度相应值
        /// <summary> 
        /// 获取或设置标度配置。
        /// </summary>
        private ScaleConfig _scaleConfig;
        public override ScaleConfig ScaleConfig
        {
            get => _scaleConfig;
            set
            {
                if (value != null && _scaleConfig != value)
                {
                    _scaleConfig = value;
                    OnChannelFeatureSettingsChanged?.Invoke(FeatureType.Scale);
                }
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// JSON deserialization builds objects through this constructor, so every feature starts
        /// null and Digits starts at 0. Check later treats both as missing.
        /// </summary>
        public ACMChannelSettings()
        {

        }

        /// <summary>
        /// Builds the defaults. Digits comes from the channel, and each feature is created only
        /// when the channel supports it. The event field is still null here, so these assignments
        /// notify no one.
        /// </summary>
        public ACMChannelSettings(BaseChannel channel) : base(channel.Digits)
        {
            if (channel.FilterSupport) this.FilterConfig = new FilterConfig(FilterType.Average);
            if (channel.TareSupport) this.TareConfig = new TareConfig(false, 0.1f, channel.Range.Unit.Id);
            if (channel.StatisticSupport) this.DataStatisticsConfig = new DataStatisticsConfig(false);
            // The default scale takes the channel's InnerRange plus a fixed TRange(7, 0, 100) in
            // the textual unit "UNIT". Check repeats the same values.
            if (channel.ScaleSupport) this.ScaleConfig = new ScaleConfig(false, XferFunType.Linear, channel.InnerRange, new TRange(7, 0, 100, new TextualUnit("UNIT")));
        }
        #endregion

        //检查无效项
        private bool Check(BaseChannel channel)
        {
            // res stays true only when nothing needed repair. Example: a file with Digits 0 on a
            // channel whose Digits is 3 ends with Digits 3, res false, and the file rewritten.
            bool res = true;
            // Zero counts as "not set", so a stored zero is replaced by the channel's value on
            // every load.
            if (this.Digits == 0)
            {
                this.Digits = channel.Digits;
                res = false;
            }
            // Only features the channel supports are repaired. An unsupported feature stays null.
            if (channel.FilterSupport && FilterConfig == null)
            {
                FilterConfig = new FilterConfig(FilterType.Average);
                res = false;
            }
            if (channel.ScaleSupport && ScaleConfig == null)
            {
                ScaleConfig = new ScaleConfig(false, XferFunType.Linear, channel.InnerRange, new TRange(7, 0, 100, new TextualUnit("UNIT")));
                res = false;
            }
            if (channel.TareSupport && TareConfig == null)
            {
                TareConfig = new TareConfig(false, 0.1f, channel.Range.Unit.Id);
                res = false;
            }
            if (channel.StatisticSupport && DataStatisticsConfig == null)
            {
                DataStatisticsConfig = new DataStatisticsConfig(false);
                res = false;
            }

            if (!res)
            {
                // Writes the repaired settings back so the next load finds them complete. The
                // save's own result is not examined.
                SaveProfile(channel.FunctionType, this);
            }
            return res;
        }

        //加载配置文件
        protected static bool LoadProfile(BaseChannel channel, out ACMChannelSettings config)
        {
            // The file is named after the FunctionType, so all channels with the same function
            // type share these settings.
            string FilePath = string.Format("{0}/ChannelSettings/ACM/{1}.config", SOLVIZA.Core.FilePath.Profiles_Config, channel.FunctionType.ToString());
            // Defaults are built before the try, so config holds a usable value when the file is
            // missing or when reading or parsing throws.
            config = new ACMChannelSettings(channel);
            try
            {

                // First use creates the folder and an empty file, overwrites it with the defaults
                // and reports success without running Check.
                if (!File.Exists(FilePath))
                {
                    string directroy = Path.GetDirectoryName(FilePath);
                    if (!Directory.Exists(directroy)) { Directory.CreateDirectory(directroy); }
                    File.Create(FilePath).Close();
                    SaveProfile(channel.FunctionType, config);
                    return true;
                }

                // Type names written as $type entries are resolved through ProfileTypeBinder on
                // reading.
                var settins = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.All,
                    SerializationBinder = new ProfileTypeBinder()
                };

                StreamReader sr = new StreamReader(FilePath, Encoding.UTF8);
                string jsonstr = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();

                // If the JSON yields null or another type, the as cast gives null and the channel
                // defaults are used instead.
                config = JsonConvert.DeserializeObject(jsonstr, typeof(ACMChannelSettings), settins) as ACMChannelSettings;
                if (config != null)
                    config.Check(channel);
                else
                    config = new ACMChannelSettings(channel);
                // Both branches leave config non-null, so this returns true whenever nothing
                // threw.
                return config != null ? true : false;
            }
            catch (Exception)
            {
                // The exception is dropped without logging. config keeps the defaults unless
                // deserialization had already succeeded.
                return false;
            }
        }

        //保存配置文件
        public static bool SaveProfile(SOLVIZA.Module.Base.FunctionType funcType, ACMChannelSettings config)
        {
            // Must build the same path as LoadProfile, or saved settings would not be read back.
            string FilePath = string.Format("{0}/ChannelSettings/ACM/{1}.config", SOLVIZA.Core.FilePath.Profiles_Config, funcType.ToString());

            if (!File.Exists(FilePath))
            {
                File.Create(FilePath).Close();
            }

            try
            {
                // append is false, so the file is truncated and holds only the latest JSON
                // document.
                StreamWriter sw = new StreamWriter(FilePath, false, Encoding.UTF8);
                var settins = new JsonSerializerSettings();
                // Writes $type entries for the object and its nested configs, matching the
                // TypeNameHandling the loader uses.
                settins.TypeNameHandling = TypeNameHandling.All;

                string jsonstr = JsonConvert.SerializeObject(config, Newtonsoft.Json.Formatting.Indented, settins);

                sw.Write(jsonstr);
                sw.Flush();
                sw.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }

        //获取配置
        public static ACMChannelSettings GetACMChSettings(BaseChannel channel)
        {
            // LoadProfile's success flag is discarded. The caller always gets a non-null
            // configuration, loaded or default, and cannot tell which.
            ACMChannelSettings config = null;
            LoadProfile(channel, out config);
            return config;
        }


    }
}
