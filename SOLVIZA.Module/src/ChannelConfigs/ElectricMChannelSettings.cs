/*
 * Keeps filter, tare, statistics and scale settings, plus two plain values (FilterSignal and
 * Decimals), and stores them as indented JSON under ChannelSettings/EM, with one file per function
 * type. GetElectricChSettings calls LoadProfile. LoadProfile starts from defaults chosen by the
 * channel's support flags. It writes those defaults when the file is new; otherwise it
 * deserializes the file and runs Check, which fills missing supported features and saves again.
 * Feature properties notify OnChannelFeatureSettingsChanged on a new non-null value. Load failures
 * are written to the debug log.
 */
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using Newtonsoft.Json;
using System.IO;
using System.Text;
using System;
using XmasCE.Application.Core;
using xValueBase = System.Double;
using XmasCE.IO.Log;

namespace SOLVIZA.Module.ChannelConfigs
{
    /// <summary>
    /// 电量M
    /// </summary>
    public class ElectricMChannelSettings : ChannelSettings
    {
        #region 滤波相应值
        /// <summary>
        /// Null when the channel has no filter support.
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
                // Null and equal values are ignored, so the feature cannot be cleared here and no
                // redundant notification is sent.
                if (value != null && _filterConfig != value)
                {
                    _filterConfig = value;
                    // Listeners are told only which feature changed and read the new value back
                    // from the property.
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
                // Only a non-null, different value is stored and announced as FeatureType.Tare.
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
                // Only a non-null, different value is stored and announced as FeatureType.Scale.
                if (value != null && _scaleConfig != value)
                {
                    _scaleConfig = value;
                    OnChannelFeatureSettingsChanged?.Invoke(FeatureType.Scale);
                }
            }
        }
        #endregion

        #region 滤波值
        /// <summary>
        /// A plain stored value, 0 by default, saved and loaded with the profile. Setting it raises
        /// no notification, and Check does not touch it.
        /// </summary>
        private double filterSignal = 0;

        public double FilterSignal
        {
            get => filterSignal;
            set => filterSignal = value;
        }
        #endregion

        #region 精度
        /// <summary>
        /// Starts at 3 and is separate from the base Digits. Deserialization goes through the
        /// parameterless constructor, so a file without this value still loads with 3.
        /// </summary>
        private int decimals = 3;

        public int Decimals
        {
            get => decimals;
            set => decimals = value;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Used by JSON deserialization. Features start null and Digits starts at 0, and Check then
        /// treats these as missing.
        /// </summary>
        public ElectricMChannelSettings()
        {

        }

        /// <summary>
        /// Builds the defaults. Digits comes from the channel and each feature is created only if
        /// supported. No handler is attached yet, so nothing is notified.
        /// </summary>
        public ElectricMChannelSettings(BaseChannel channel) : base(channel.Digits)
        {
            if (channel.FilterSupport) this.FilterConfig = new FilterConfig(FilterType.Average);
            if (channel.TareSupport) this.TareConfig = new TareConfig(false, 0.1f, channel.Range.Unit.Id);
            if (channel.StatisticSupport) this.DataStatisticsConfig = new DataStatisticsConfig(false);
            // The default scale takes the channel's InnerRange plus a fixed TRange(7, 0, 100) in
            // the textual unit "UNIT".
            if (channel.ScaleSupport) this.ScaleConfig = new ScaleConfig(false, XferFunType.Linear, channel.InnerRange, new TRange(7, 0, 100, new TextualUnit("UNIT")));
        }
        #endregion

        //检查无效项
        private bool Check(BaseChannel channel)
        {
            // res stays true only when nothing was repaired. Example: a file missing FilterConfig
            // on a filter-capable channel gets the Average filter, res becomes false, and the file
            // is rewritten.
            bool res = true;
            // Zero counts as "not set", so a stored zero is replaced by channel.Digits on every
            // load.
            if (this.Digits == 0)
            {
                this.Digits = channel.Digits;
                res = false;
            }
            // Only supported features are repaired. Unsupported ones stay null.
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
                // Saves the repaired settings so the next load finds them complete. The save's
                // result is not examined.
                SaveProfile(channel.FunctionType, this);
            }
            return res;
        }

        //加载配置文件
        protected static bool LoadProfile(BaseChannel channel, out ElectricMChannelSettings config)
        {
            // The file is named after the FunctionType, so channels with the same function type
            // share one EM profile.
            string FilePath = string.Format("{0}/ChannelSettings/EM/{1}.config", SOLVIZA.Core.FilePath.Profiles_Config, channel.FunctionType.ToString());
            // Defaults are built before the try, so config is usable when the file is missing or
            // reading or parsing throws.
            config = new ElectricMChannelSettings(channel);
            try
            {

                // First use creates the folder and an empty file, writes the defaults and returns
                // true without running Check.
                if (!File.Exists(FilePath))
                {
                    string directroy = Path.GetDirectoryName(FilePath);
                    if (!Directory.Exists(directroy)) { Directory.CreateDirectory(directroy); }
                    File.Create(FilePath).Close();
                    SaveProfile(channel.FunctionType, config);
                    return true;
                }

                // $type entries are resolved through ProfileTypeBinder on reading.
                var settins = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.All,
                    SerializationBinder = new ProfileTypeBinder()
                };

                StreamReader sr = new StreamReader(FilePath, Encoding.UTF8);
                string jsonstr = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();

                // A null or mistyped result falls back to the channel defaults.
                config = JsonConvert.DeserializeObject(jsonstr, typeof(ElectricMChannelSettings), settins) as ElectricMChannelSettings;
                if (config != null)
                    config.Check(channel);
                else
                    config = new ElectricMChannelSettings(channel);
                // config is non-null on both branches, so this is true whenever nothing threw.
                return config != null ? true : false;
            }
            catch (Exception ex)
            {
                // Logs the full exception text and returns false. config keeps the defaults unless
                // deserialization had already completed.
                LogHelper.WriteDebug(typeof(ElectricMChannelSettings), ex.ToString());
                return false;
            }
        }

        //保存配置文件
        public static bool SaveProfile(SOLVIZA.Module.Base.FunctionType funcType, ElectricMChannelSettings config)
        {
            // Uses the same path formula as LoadProfile, so a save is found by the next load for
            // that function type.
            string FilePath = string.Format("{0}/ChannelSettings/EM/{1}.config", SOLVIZA.Core.FilePath.Profiles_Config, funcType.ToString());

            if (!File.Exists(FilePath))
            {
                File.Create(FilePath).Close();
            }

            try
            {
                // append is false, so the file is overwritten with a single JSON document.
                StreamWriter sw = new StreamWriter(FilePath, false, Encoding.UTF8);
                var settins = new JsonSerializerSettings();
                // Writes $type entries, matching the loader's TypeNameHandling.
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
        public static ElectricMChannelSettings GetElectricChSettings(BaseChannel channel)
        {
            // The success flag is discarded. The caller always receives a non-null configuration,
            // loaded or default.
            ElectricMChannelSettings config = null;
            LoadProfile(channel, out config);
            return config;
        }


    }
}
