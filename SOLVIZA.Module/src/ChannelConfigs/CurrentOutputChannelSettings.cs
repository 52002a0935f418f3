/*
 * Keeps step, slope, scale and manual-step settings and stores them as indented JSON under
 * ChannelSettings/CurrentOutput, with one file per serial number passed in. GetElectricChSettings
 * calls LoadProfile. LoadProfile starts from defaults derived from the channel's support flags.
 * For a new serial number it writes those defaults; otherwise it deserializes the file and runs
 * Check, which adds missing parts and resaves. Assigning a new non-null value notifies
 * OnChannelFeatureSettingsChanged for step, slope and scale, but not for ManualStepConfig.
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
    /// 电流输出
    /// </summary>
    public class CurrentOutputChannelSettings : ChannelSettings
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
                // Stores a new non-null value without raising any change notification, unlike the
                // other features of this type.
                if (value != null && _ManualStepConfig != value)
                {
                    _ManualStepConfig = value;
                }
            }
        }
        #endregion


        #region Constructor
        /// <summary>
        /// Used by JSON deserialization. Features start null and Digits starts at 0 until Check
        /// fills them.
        /// </summary>
        public CurrentOutputChannelSettings()
        {

        }

        /// <summary>
        /// ManualStepConfig is not created here, so defaults written for a new serial number lack
        /// it until a later load runs Check.
        /// </summary>
        public CurrentOutputChannelSettings(BaseChannel channel) : base(channel.Digits)
        {
            if (channel.StepSupport)
                this.StepConfig = new StepConfig(channel.Range);
            if (channel.SlopeSupport)
                this.SlopeConfig = new SlopeConfig(channel.Range);
            if (channel.ScaleSupport)
                this.ScaleConfig = new ScaleConfig(false, XferFunType.Linear, channel.InnerRange, new TRange(7, 0, 100, new TextualUnit("UNIT")));
        }
        #endregion

        //检查无效项
        private bool Check(BaseChannel channel, string sn)
        {
            // Each repair clears res. A false result means the profile was incomplete and has been
            // rewritten under sn.
            bool res = true;
            // Zero digits counts as missing. Example: channel.Digits 4 turns a stored 0 into 4 and
            // triggers a save.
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
            if (channel.ScaleSupport && ScaleConfig == null)
            {
                ScaleConfig = new ScaleConfig(false, XferFunType.Linear, channel.InnerRange, new TRange(7, 0, 100, new TextualUnit("UNIT")));
                res = false;
            }
            // Created whatever the channel's support flags are; this is the only place here that
            // gives ManualStepConfig a default.
            if (ManualStepConfig == null)
            {
                ManualStepConfig = new ManualStepConfig(channel.Range);
                res = false;
            }

            if (!res)
            {
                // Saves under the same serial number the profile was loaded with.
                SaveProfile(sn, this);
            }
            return res;
        }

        //加载配置文件
        protected static bool LoadProfile(BaseChannel channel, string sn, out CurrentOutputChannelSettings config)
        {
            // The file is keyed by serial number, not function type, so each distinct sn value
            // gets its own file.
            string FilePath = string.Format("{0}/ChannelSettings/CurrentOutput/{1}.config", SOLVIZA.Core.FilePath.Profiles_Config, sn);
            // Defaults are built before the try, so config is usable when the file is missing or
            // reading or parsing throws.
            config = new CurrentOutputChannelSettings(channel);
            try
            {
                // For a new serial number, creates the folder and an empty file, writes the
                // defaults and reports success without running Check.
                if (!File.Exists(FilePath))
                {
                    string directroy = Path.GetDirectoryName(FilePath);
                    if (!Directory.Exists(directroy)) { Directory.CreateDirectory(directroy); }
                    File.Create(FilePath).Close();
                    SaveProfile(sn, config);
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
                config = JsonConvert.DeserializeObject(jsonstr, typeof(CurrentOutputChannelSettings), settins) as CurrentOutputChannelSettings;
                if (config != null)
                    config.Check(channel, sn);
                else
                    config = new CurrentOutputChannelSettings(channel);
                // config is non-null on both branches, so this is true whenever nothing threw.
                return config != null ? true : false;
            }
            catch (Exception ex)
            {
                // The full exception is logged. The caller still receives the defaults.
                LogHelper.WriteDebug(typeof(CurrentOutputChannelSettings), ex.ToString());

                // Returns false after logging. config still holds the defaults unless
                // deserialization had already completed.
                return false;
            }
        }

        //保存配置文件
        public static bool SaveProfile(string sn, CurrentOutputChannelSettings config)
        {
            // Uses the same path formula as LoadProfile, so a save is found by the next load with
            // the same sn.
            string FilePath = string.Format("{0}/ChannelSettings/CurrentOutput/{1}.config", SOLVIZA.Core.FilePath.Profiles_Config, sn);

            if (!File.Exists(FilePath))
            {
                File.Create(FilePath).Close();
            }

            try
            {
                // append is false, so the old content is replaced, not extended.
                StreamWriter sw = new StreamWriter(FilePath, false, Encoding.UTF8);
                var settins = new JsonSerializerSettings();
                // Writes $type entries, matching what the loader expects.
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
        public static CurrentOutputChannelSettings GetElectricChSettings(BaseChannel channel, string sn)
        {
            // The success flag is discarded. The result is the loaded or default configuration and
            // is not null.
            CurrentOutputChannelSettings config = null;
            LoadProfile(channel, sn, out config);
            return config;
        }
    }
}
