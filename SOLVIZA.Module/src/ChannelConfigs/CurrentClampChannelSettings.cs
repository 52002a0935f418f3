/*
 * Keeps the filter, stability, statistics and scaling settings of a current clamp channel and
 * stores them per serial number as a JSON profile. CurrentClampChannelSettings is the live object,
 * and its setters raise OnChannelFeatureSettingsChanged with the feature that changed.
 * CurrentClampChannelSettingsAdvanced is the plain copy that is written to and read from disk.
 * Loading runs from GetCurrentClampChSettings through LoadProfile, the advanced LoadProfile and
 * the private constructor that copies the loaded configs, then Check fills any supported config
 * the file lacked. Saving copies the live configs into an advanced object and serialises it.
 */
using System.IO;
using System.Linq;
using System.Text;
using SOLVIZA.Core;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Common;
using SOLVIZA.Module.Functions;
using Newtonsoft.Json;
using XmasCE.Application.Core;
using XmasCE.IO.Log;
namespace SOLVIZA.Module.ChannelConfigs
{
    public class CurrentClampChannelSettings : ChannelSettings
    {
        private FilterConfig _filterConfig;
        public override FilterConfig FilterConfig
        {
            get
            {
                return _filterConfig;
            }
            set
            {
                // Null is ignored and the same instance is not reassigned, so the change event
                // fires only for a new, non-null config; the other three setters follow the same
                // rule.
                if (value != null && _filterConfig != value)
                {
                    _filterConfig = value;
                    if (this.OnChannelFeatureSettingsChanged != null)
                    {
                        this.OnChannelFeatureSettingsChanged(Base.FeatureType.Filtering);
                    }
                }
            }
        }

        private StableConfig _stableConfig;
        public override StableConfig StableConfig
        {
            get
            {
                return _stableConfig;
            }
            set
            {
                if (value != null && _stableConfig != value)
                {
                    _stableConfig = value;
                    if (this.OnChannelFeatureSettingsChanged != null)
                    {
                        this.OnChannelFeatureSettingsChanged(Base.FeatureType.Stabilize);
                    }
                }
            }
        }
        private DataStatisticsConfig _dataStatisticsConfig;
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
                    if (this.OnChannelFeatureSettingsChanged != null)
                    {
                        this.OnChannelFeatureSettingsChanged(Base.FeatureType.Statistic);
                    }
                }
            }
        }

        private ScaleConfig _scaleConfig;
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
                    if (this.OnChannelFeatureSettingsChanged != null)
                    {
                        this.OnChannelFeatureSettingsChanged(Base.FeatureType.Scale);
                    }
                }
            }
        }
        public CurrentClampChannelSettings() { }
        /// <summary>
        /// Builds defaults for the features the channel supports but leaves ScaleConfig null even
        /// when scaling is supported; Check adds it when the profile path is used.
        /// </summary>
        public CurrentClampChannelSettings(CurrentClampChannel channel)
            : base(channel.Digits)
        {
            if (channel.FilterSupport)
                this.FilterConfig = new FilterConfig(FilterType.Average);
            if (channel.StableSupport)
                this.StableConfig = new StableConfig(false, GeneralUnit.Percent.Id, 5, 0.005);
            if (channel.StatisticSupport)
                this.DataStatisticsConfig = new DataStatisticsConfig(false);
        }
        /// <summary>
        /// Uses the parameterless base constructor, so Digits is not taken from the channel here;
        /// Check fills it in afterwards while it is still 0.
        /// </summary>
        private CurrentClampChannelSettings(CurrentClampChannel channel, CurrentClampChannelSettingsAdvanced setting)
        {
            // A null setting, as produced when the stored file deserialises to nothing, gets the
            // same defaults as a fresh channel, here also a disabled linear scaling from the
            // channel's inner range to 0 to 100 in the textual unit UNIT.
            if (setting == null)
            {
                if (channel.FilterSupport)
                    this.FilterConfig = new FilterConfig(FilterType.Average);
                if (channel.StableSupport)
                    this.StableConfig = new StableConfig(false, GeneralUnit.Percent.Id, 5, 0.005);
                if (channel.StatisticSupport)
                    this.DataStatisticsConfig = new DataStatisticsConfig(false);
                if (channel.ScaleSupport)
                    this.ScaleConfig = new ScaleConfig(false, XferFunType.Linear, channel.InnerRange, new TRange(7, 0, 100, new TextualUnit("UNIT"), ""));
            }
            else
            {
                // Configs missing from the file arrive as null, and the setters ignore null, so
                // those fields stay null until Check.
                this.FilterConfig = setting.FilterConfig;
                this.StableConfig = setting.StableConfig;
                this.DataStatisticsConfig = setting.DataStatisticsConfig;
                this.ScaleConfig = setting.ScaleConfig;
               
            }
        }
        /// <summary>
        /// Returns true only when nothing needed filling; each default it adds sets the result to
        /// false. Its stability default is built with the mA unit constructor, unlike the
        /// percent-based defaults in the constructors.
        /// </summary>
        private bool Check(CurrentClampChannel channel, string sn)
        {
            bool dirty = true;
            if (this.Digits == 0)
            {
                this.Digits = channel.Digits;
                dirty = false;
            }
            if (channel.FilterSupport && this.FilterConfig == null)
            {
                this.FilterConfig = new FilterConfig(FilterType.Average);
                dirty = false;
            }
            if (channel.ScaleSupport && this.ScaleConfig == null)
            {
                this.ScaleConfig = new ScaleConfig(false, XferFunType.Linear, channel.InnerRange, new TRange(7, 0, 100, new TextualUnit("UNIT"), ""));
                dirty = false;
            }
            if (channel.StableSupport && this.StableConfig == null)
            {
                this.StableConfig = new StableConfig(ElectricUnit.mA.Id, 5, 0.005);
                dirty = false;
            }
            if (channel.StatisticSupport && this.DataStatisticsConfig == null)
            {
                this.DataStatisticsConfig = new DataStatisticsConfig(false);
                dirty = false;
            }

            return dirty;
        }
        /// <summary>
        /// config ends up non-null on every path: it starts as channel defaults, and if loading
        /// throws part way it keeps the last instance assigned while false is returned.
        /// </summary>
        private static bool LoadProfile(CurrentClampChannel channel, string sn, out CurrentClampChannelSettings config)
        {
            config = new CurrentClampChannelSettings(channel);
            try
            {
                CurrentClampChannelSettingsAdvanced settings;
                // The settings object is used whatever this call returns, because the constructor
                // below copes with both loaded and null settings.
                CurrentClampChannelSettingsAdvanced.LoadProfile(channel, sn, out settings);
                config = new CurrentClampChannelSettings(channel, settings);
                // Check's result is discarded, so defaults filled in here are not written back to
                // disk.
                if (config != null)
                    config.Check(channel, sn);
                else
                    config = new CurrentClampChannelSettings(channel);

                if (config == null)
                {
                    return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the four config references into an advanced object and writes it; any exception,
        /// including one from the copy, gives false.
        /// </summary>
        public static bool SaveProfile(string sn, CurrentClampChannelSettings config)
        {
            try
            {
                CurrentClampChannelSettingsAdvanced settings = new CurrentClampChannelSettingsAdvanced(config);
                return CurrentClampChannelSettingsAdvanced.SaveProfile(sn, settings);
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// The success flag from LoadProfile is dropped, so the caller always receives a settings
        /// object, possibly just defaults.
        /// </summary>
        public static CurrentClampChannelSettings GetCurrentClampChSettings(CurrentClampChannel channel, string sn)
        {
            CurrentClampChannelSettings ret = null;
            CurrentClampChannelSettings.LoadProfile(channel, sn, out ret);
            return ret;
        }

    }
    /// <summary>
    /// Serialisable mirror of the four feature configs; the public properties and public
    /// parameterless constructor let Json.NET create and fill it.
    /// </summary>
    public class CurrentClampChannelSettingsAdvanced
    {
        private FilterConfig _filterConfig;
        public FilterConfig FilterConfig
        {
            get { return _filterConfig; }
            set { _filterConfig = value; }
        }
        private StableConfig _stableConfig;
        public StableConfig StableConfig
        {
            get { return _stableConfig; }
            set { _stableConfig = value; }
        }
        private ScaleConfig _scaleConfig;
        public ScaleConfig ScaleConfig
        {
            get { return _scaleConfig; }
            set { _scaleConfig = value; }
        }
        private DataStatisticsConfig _dataStatisticsConfig;
        public DataStatisticsConfig DataStatisticsConfig
        {
            get { return _dataStatisticsConfig; }
            set { _dataStatisticsConfig = value; }
        }
        public CurrentClampChannelSettingsAdvanced() { }
        /// <summary>
        /// These defaults are what a newly created profile file contains for the channel's
        /// supported features.
        /// </summary>
        internal CurrentClampChannelSettingsAdvanced(CurrentClampChannel channel)
        {
            if (channel.FilterSupport)
                this.FilterConfig = new FilterConfig(FilterType.Average);
            if (channel.StableSupport)
                this.StableConfig = new StableConfig(false, GeneralUnit.Percent.Id, 5, 0.05);
            if (channel.StatisticSupport)
                this.DataStatisticsConfig = new DataStatisticsConfig(false);
            if (channel.ScaleSupport)
            {
                this.ScaleConfig = new ScaleConfig(false, XferFunType.Linear, channel.InnerRange, new TRange(7, 0, 100, new TextualUnit("UNIT"), ""));
            }
        }
        /// <summary>
        /// Shares the live settings' config objects rather than cloning them.
        /// </summary>
        internal CurrentClampChannelSettingsAdvanced(CurrentClampChannelSettings settings)
        {
            DataStatisticsConfig = settings.DataStatisticsConfig;
            FilterConfig = settings.FilterConfig;
            StableConfig = settings.StableConfig;
            ScaleConfig = settings.ScaleConfig;
        }
        internal static bool LoadProfile(CurrentClampChannel channel, string sn, out CurrentClampChannelSettingsAdvanced config)
        {
            // One file per serial number; SaveProfile builds the same path, so the two format
            // strings must change together.
            string filepath = string.Format("{0}/ChannelSettings/CurrentClamp/{1}.Advancedconfig", FilePath.Profiles_Config, sn);
            // Assigned before the try so that an exception while reading or parsing still leaves
            // config holding channel defaults, although false is returned.
            config = new CurrentClampChannelSettingsAdvanced(channel);
            try
            {
                // First use for this serial number: the directory and an empty file are created,
                // then the defaults are written, so later loads find a full profile. True is
                // returned whatever SaveProfile reports.
                if (!File.Exists(filepath))
                {
                    string dir = Path.GetDirectoryName(filepath);
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);
                    File.Create(filepath).Close();
                    SaveProfile(sn, config);
                    return true;
                }
                JsonSerializerSettings _settings = new JsonSerializerSettings();
                // TypeNameHandling.All lets the $type entries written by SaveProfile choose the
                // concrete config types, with names resolved through ProfileTypeBinder.
                _settings.TypeNameHandling = TypeNameHandling.All;
                _settings.SerializationBinder = new ProfileTypeBinder();
                StreamReader sr = new StreamReader(filepath, Encoding.UTF8);
                string data = sr.ReadToEnd();
                sr.Close();
                sr.Dispose();
                // The as cast gives null when the file content deserialises to nothing, and that
                // case returns false with config null.
                config = JsonConvert.DeserializeObject(data, typeof(CurrentClampChannelSettingsAdvanced), _settings) as CurrentClampChannelSettingsAdvanced;

                if (config == null) return false;
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Does not create the directory: if it is missing, File.Create throws and false is
        /// returned. LoadProfile creates it on first load. The file is overwritten in full as
        /// indented UTF-8 JSON.
        /// </summary>
        internal static bool SaveProfile(string sn, CurrentClampChannelSettingsAdvanced config)
        {
            string filepath = string.Format("{0}/ChannelSettings/CurrentClamp/{1}.Advancedconfig", FilePath.Profiles_Config, sn);
            try
            {
                if (!File.Exists(filepath))
                    File.Create(filepath).Close();
                StreamWriter sw = new StreamWriter(filepath, false, Encoding.UTF8);
                JsonSerializerSettings _settings = new JsonSerializerSettings();
                // Must stay TypeNameHandling.All to match the reader, which depends on the $type
                // entries.
                _settings.TypeNameHandling = TypeNameHandling.All;
                string data = JsonConvert.SerializeObject(config, Formatting.Indented, _settings);
                sw.Write(data);
                sw.Flush();
                sw.Close();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
