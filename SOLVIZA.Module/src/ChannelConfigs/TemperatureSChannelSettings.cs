/*
 * Keeps step, slope, manual-step and scale settings and stores them as indented JSON under
 * ChannelSettings/TS, with one file per function type. GetElectricChSettings calls LoadProfile.
 * LoadProfile builds defaults from the channel and writes them when the file is new; otherwise it
 * deserializes the file and runs Check to add missing parts and save again. Unlike the other types
 * with scale settings, this one bases its default scale on channel.Range. ManualStepConfig is
 * always present after construction or Check, and setting it raises no change notification.
 */
using SOLVIZA.Core;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;
using XmasCE.Application.Core;
using XmasCE.IO.Log;

namespace SOLVIZA.Module.ChannelConfigs
{
    /// <summary>
    /// 温度S
    /// </summary>
    public class TemperatureSChannelSettings : ChannelSettings
    {
        #region 步骤相应值
        /// <summary>
        /// Null when the channel lacks step support.
        /// </summary>
        private StepConfig _stepConfig;

        /// <summary>
        /// 获取或设置步骤配置。
        /// </summary>
        public override StepConfig StepConfig
        {
            get => _stepConfig;
            set
            {
                // Null and equal values are ignored. Only a real change is stored and announced as
                // FeatureType.Step.
                if (value != null && _stepConfig != value)
                {
                    _stepConfig = value;
                    OnChannelFeatureSettingsChanged?.Invoke(FeatureType.Step);
                }
            }
        }
        #endregion

        #region 斜率相应值
        private SlopeConfig _slopeConfig;
        /// <summary> 
        /// 获取或设置斜率配置。
        /// </summary>
        public override SlopeConfig SlopeConfig
        {
            get => _slopeConfig;
            set
            {
                // Only a non-null, different value is stored and announced as FeatureType.Slope.
                if (value != null && _slopeConfig != value)
                {
                    _slopeConfig = value;
                    OnChannelFeatureSettingsChanged?.Invoke(FeatureType.Slope);
                }
            }
        }
        #endregion

        #region 手动阶跃相应值
        private ManualStepConfig _ManualStepConfig;
        /// <summary>
        /// 获取或设置 手动阶跃配置。
        /// </summary>
        public override ManualStepConfig ManualStepConfig
        {
            get => _ManualStepConfig;
            set
            {
                // Stores a new non-null value without notifying OnChannelFeatureSettingsChanged.
                if (value != null && _ManualStepConfig != value)
                {
                    _ManualStepConfig = value;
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

        #region Constructor
        /// <summary>
        /// Used by JSON deserialization. Features start null and Digits starts at 0 until Check
        /// fills them.
        /// </summary>
        public TemperatureSChannelSettings()
        {

        }

        /// <summary>
        /// Builds the defaults. Step and slope depend on support flags, while ManualStepConfig is
        /// created unconditionally. No handler is attached yet, so nothing is notified.
        /// </summary>
        public TemperatureSChannelSettings(BaseChannel channel) : base(channel.Digits)
        {
            if (channel.StepSupport)
                this.StepConfig = new StepConfig(channel.Range);
            if (channel.SlopeSupport)
                this.SlopeConfig = new SlopeConfig(channel.Range);
            this.ManualStepConfig = new ManualStepConfig(channel.Range);
            if (channel.ScaleSupport)
                this.ScaleConfig = new ScaleConfig(false, XferFunType.Linear, channel.Range, new TRange(7, 0, 100, new TextualUnit("UNIT")));
        }
        #endregion

        //检查无效项
        private bool Check(BaseChannel channel)
        {
            // Each repair clears res. A false result means the file was incomplete and has been
            // saved again.
            bool res = true;
            // Zero counts as missing. Example: channel.Digits 2 turns a stored 0 into 2 and forces
            // a save.
            if (this.Digits == 0)
            {
                this.Digits = channel.Digits;
                res = false;
            }
            if (channel.StepSupport && StepConfig == null)
            {
                StepConfig = new StepConfig(channel.Range);
                res = false;
            }
            if ((channel.SlopeSupport && SlopeConfig == null))
            {
                SlopeConfig = new SlopeConfig(channel.Range);
                res = false;
            }
            // Repaired whatever the support flags are, matching the constructor, which always
            // creates it.
            if (ManualStepConfig == null)
            {
                ManualStepConfig = new ManualStepConfig(channel.Range);
                res = false;
            }
            if (channel.ScaleSupport && ScaleConfig == null)
            {
                ScaleConfig = new ScaleConfig(false, XferFunType.Linear, channel.Range, new TRange(7, 0, 100, new TextualUnit("UNIT")));
                res = false;
            }
            if (!res)
            {
                // Writes the repaired settings back under the channel's function type. The save's
                // result is not examined.
                SaveProfile(channel.FunctionType, this);
            }

            return res;
        }

        //加载配置文件
        protected static bool LoadProfile(BaseChannel channel, out TemperatureSChannelSettings config)
        {
            // The file is named after the FunctionType, so channels with the same function type
            // share one TS profile.
            string FilePath = string.Format("{0}/ChannelSettings/TS/{1}.config", SOLVIZA.Core.FilePath.Profiles_Config, channel.FunctionType.ToString());
            // Defaults are built before the try, so config is usable when the file is missing or
            // reading or parsing throws.
            config = new TemperatureSChannelSettings(channel);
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
                config = JsonConvert.DeserializeObject(jsonstr, typeof(TemperatureSChannelSettings), settins) as TemperatureSChannelSettings;
                if (config != null)
                    config.Check(channel);
                else
                    config = new TemperatureSChannelSettings(channel);
                // config is non-null on both branches, so this is true whenever nothing threw.
                return config != null ? true : false;
            }
            catch (Exception)
            {
                // The exception is dropped without logging. config keeps the defaults unless
                // deserialization had already completed.
                return false;
            }
        }

        //保存配置文件
        public static bool SaveProfile(SOLVIZA.Module.Base.FunctionType funcType, TemperatureSChannelSettings config)
        {
            // Uses the same path formula as LoadProfile, so a save is found by the next load.
            string FilePath = string.Format("{0}/ChannelSettings/TS/{1}.config", SOLVIZA.Core.FilePath.Profiles_Config, funcType.ToString());

            if (!File.Exists(FilePath))
            {
                File.Create(FilePath).Close();
            }

            try
            {
                // append is false, so the previous JSON is replaced entirely.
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
        public static TemperatureSChannelSettings GetElectricChSettings(BaseChannel channel)
        {
            // The success flag is discarded. The caller always gets a non-null configuration and
            // cannot tell whether it came from the file.
            TemperatureSChannelSettings config = null;
            LoadProfile(channel, out config);
            return config;
        }
    }
}
