/*
 * Holds the per-channel settings for the Step, Slope, ManualStep and Scale features of
 * current-type channels, and stores them as indented JSON with one file per channel function type.
 * GetElectricChSettings is the entry point. LoadProfile builds defaults from the channel, then
 * either writes them to a new file or reads the existing file and lets Check fill in and save any
 * item the file lacks. Whether Step, Slope or Scale gets a config depends on the channel's support
 * flags, while ManualStep is always created. The setters for Step, Slope and Scale raise
 * OnChannelFeatureSettingsChanged with the matching FeatureType.
 */
using System;
using System.IO;
using System.Text;
using XmasCE.Application.Core;
using SOLVIZA.Core;
using SOLVIZA.Module.Base;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Functions;
using Newtonsoft.Json;
using XmasCE.IO.Log;

namespace SOLVIZA.Module.ChannelConfigs
{
    /// <summary>
    /// 管理电流类型通道功能的配置
    /// 各通道使用前需要先调用Check方法验证有关参数是否存在，如果不存在，此方法会生成默认值。
    /// </summary>
    public class ElectricSChannelSettings : ChannelSettings
    {
        private StepConfig _stepConfig;
        public override StepConfig StepConfig
        {
            get { return _stepConfig; }
            // Null is ignored, and the event fires only when a different instance is assigned, so
            // assigning the same object again raises nothing.
            set
            {
                if (value != null && _stepConfig != value)
                {
                    _stepConfig = value;
                    if (OnChannelFeatureSettingsChanged != null)
                        OnChannelFeatureSettingsChanged(FeatureType.Step);
                }
            }
        }

        private SlopeConfig _slopeConfig;
        public override SlopeConfig SlopeConfig
        {
            get { return _slopeConfig; }
            set
            {
                if (value != null && _slopeConfig != value)
                {
                    _slopeConfig = value;
                    if (OnChannelFeatureSettingsChanged != null)
                        OnChannelFeatureSettingsChanged(FeatureType.Slope);
                }
            }
        }

        private ManualStepConfig _ManualStepConfig;
        public override ManualStepConfig ManualStepConfig
        {
            get { return _ManualStepConfig; }
            // Unlike the Step, Slope and Scale setters, replacing this config raises no change
            // event.
            set
            {
                if (value != null && _ManualStepConfig != value)
                {
                    _ManualStepConfig = value;
                }
            }
        }

        private ScaleConfig _scaleConfig;
        public override ScaleConfig ScaleConfig
        {
            get { return _scaleConfig; }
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
        /// 支持JSON反序列化
        /// </summary>
        public ElectricSChannelSettings()
        {
        }

        /// <summary>
        /// Digits goes to the base constructor; a feature the channel does not support keeps a null
        /// config, and Check leaves that null alone as well.
        /// </summary>
        public ElectricSChannelSettings(BaseChannel channel)
            : base(channel.Digits)
        {
            if (channel.StepSupport)
                StepConfig = new StepConfig(channel.Range);
            if (channel.SlopeSupport)
                SlopeConfig = new SlopeConfig(channel.Range);
            ManualStepConfig = new ManualStepConfig(channel.Range);
            // The scale default is disabled and linear, with the channel's InnerRange as input and
            // a fixed output range whose unit is the text "UNIT".
            if (channel.ScaleSupport)
                ScaleConfig = new ScaleConfig(false,//功能在显示界面初始化
                                              Common.XferFunType.Linear,
                                              channel.InnerRange,
                                              new Common.TRange(7, 0,100,new TextualUnit("UNIT"), ""));
        }

        /// <summary>
        /// 检查是否有配置文件以及配置文件中是否缺少相关项目
        /// 如果缺少，则生成新的项目，并保存
        /// </summary>
        /// <param name="channel">通道对象</param>
        /// <returns>通道检查是否通过</returns>
        private bool Check(BaseChannel channel)
        {
            bool result = true;
            // A Digits of zero is taken to mean the value was not stored, so the channel's value
            // is used instead.
            if (Digits == 0)
            {
                Digits = channel.Digits;
                result = false;
            }

            // Each missing item is replaced with the same default the channel constructor would
            // build, and result is set to false.
            if (channel.StepSupport && StepConfig == null)
            {
                StepConfig = new StepConfig(channel.Range);
                result = false;
            }

            if (channel.SlopeSupport && SlopeConfig == null)
            {
                SlopeConfig = new SlopeConfig(channel.Range);
                result = false;
            }

            if (ManualStepConfig == null)
            {
                ManualStepConfig = new ManualStepConfig(channel.Range);
                result = false;
            }

            // When the channel supports scaling and no scale config was stored, the default is
            // filled in and the file is saved again.
            if (channel.ScaleSupport && ScaleConfig == null)
            {
                ScaleConfig = new ScaleConfig(false,//功能在显示界面初始化
                                              Common.XferFunType.Linear,
                                              channel.InnerRange,
                                              new Common.TRange(7, 0, 100, new TextualUnit("UNIT"), ""));
                result = false;
            }

            // The file is rewritten only when at least one item had to be filled in, so a complete
            // file is not saved again on every load.
            if (!result)
            {
                SaveProfile(channel.FunctionType, this);
            }
            return result;
        }

        /// <summary>
        /// 读取通道设置配置文件，如果文件存在，且文件中存在此通道的配置则返回成功，否判断文件内相应配置项是否完整，如果项目不存在则在调用保存方法。
        /// 如果文件不存在，则新建文件，然后新建相应配置项，保存，返回成功。
        /// </summary>
        /// <param name="channel">通道对象</param>
        /// <param name="config">返回配置信息</param>
        /// <returns>配置文件读取成功返回TRUE，否则返回FALSE</returns>
        protected static bool LoadProfile(BaseChannel channel, out ElectricSChannelSettings config)
        {
            // The file name depends only on the function type, so all channels with the same
            // FunctionType read and write one shared file.
            string strPath = string.Format("{0}/ChannelSettings/ES/{1}.config", FilePath.Profiles_Config, channel.FunctionType);
            // Defaults are built before the try, so config is already set on every path, including
            // the catch.
            config = new ElectricSChannelSettings(channel);
            try
            {
                // SaveProfile does not create the directory, so the directory and an empty file
                // are made here before the defaults are written into it.
                if (!File.Exists(strPath))
                {
                    string dir = Path.GetDirectoryName(strPath);
                    if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

                    File.Create(strPath).Close();
                    SaveProfile(channel.FunctionType, config);
                    return true;
                }

                JsonSerializerSettings setting = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None };
                StreamReader sr = new StreamReader(strPath, Encoding.UTF8);
                string jsonStr = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();

                // The target type is passed explicitly, and type names are not requested on read,
                // even though SaveProfile writes them.
                config = JsonConvert.DeserializeObject(jsonStr, typeof(ElectricSChannelSettings), setting) as ElectricSChannelSettings;
                // The result of Check is not used, so a file that needed repair still leads to a
                // true return.
                if (config != null)
                    config.Check(channel); //旧有配置文件未进行更新之前，只有Step配置，不保存则会是计算量增加，默认反初始化多执行几次.
                else
                    config = new ElectricSChannelSettings(channel); //上方反序列化结果有问题.
                return config != null;
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged. If the read or the parse threw, config still
                // holds the defaults built from the channel.
                LogHelper.WriteDebug(typeof(ElectricSChannelSettings), ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 保存通道功能配置
        /// </summary>
        /// <param name="funcType">通道功能类型</param>
        /// <param name="config">配置对象</param>
        /// <returns>保存成功返回TRUE，否则返回FALSE</returns>
        public static bool SaveProfile(FunctionType funcType, ElectricSChannelSettings config)
        {
            string strPath = string.Format("{0}/ChannelSettings/ES/{1}.config", FilePath.Profiles_Config, funcType);
            // Creating the file here only works if the ES directory already exists.
            if (!File.Exists(strPath))
                File.Create(strPath).Close();
            try
            {
                // Passing false for append makes each save replace the whole file.
                StreamWriter sw = new StreamWriter(strPath, false, Encoding.UTF8);
                // TypeNameHandling.All writes a type entry for every object, including the nested
                // feature configs.
                JsonSerializerSettings setting = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
                string strContent = JsonConvert.SerializeObject(config, Formatting.Indented, setting);
                sw.Write(strContent);
                sw.Flush(); sw.Close(); 
                return true;
            }
            catch
            {
                // Any failure to write or serialize returns false without logging.
                return false;
            }
        }

        public static ElectricSChannelSettings GetElectricChSettings(BaseChannel channel)
        {
            ElectricSChannelSettings config = null;
            // The bool result is ignored. The caller gets whatever config holds, which after a
            // failed read is the default set.
            ElectricSChannelSettings.LoadProfile(channel, out config);
            return config;
        }
    }
}
