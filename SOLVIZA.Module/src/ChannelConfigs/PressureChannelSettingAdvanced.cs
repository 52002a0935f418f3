/*
 * Holds a pressure channel's filter, stabilization, tare and statistics configs and stores them as
 * indented JSON in a per-serial-number file under the profiles config folder. LoadProfile first
 * builds channel-derived defaults. If no file exists, it writes those defaults to a new file.
 * Otherwise it replaces them with the deserialized file contents. SaveProfile overwrites the file.
 * PressureChannelSettings builds this object from its own feature configs before saving and reads
 * it back when loading.
 */
using SOLVIZA.Core;
using SOLVIZA.Module.BaseChannels;
using SOLVIZA.Module.Functions;
using Newtonsoft.Json;
using System.IO;
using System.Text;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.ChannelConfigs
{
    public class PressureChannelSettingAdvanced
    {
        private FilterConfig filterConfig;
        private StableConfig stableConfig;
        private TareConfig tareConfig;
        private DataStatisticsConfig statisticConfig;

        public FilterConfig FilterConfig { get { return this.filterConfig; } set { this.filterConfig = value; } }
        public StableConfig StableConfig { get { return this.stableConfig; } set { this.stableConfig = value; } }
        public TareConfig TareConfig { get { return this.tareConfig; } set { this.tareConfig = value; } }
        public DataStatisticsConfig DataStatisticsConfig { get { return this.statisticConfig; } set { this.statisticConfig = value; } }

        public PressureChannelSettingAdvanced() { }

        /// <summary>
        /// Builds defaults only for features the channel reports as supported, so an unsupported
        /// feature's config stays null. The tare default takes its unit id from the channel's
        /// PRange.
        /// </summary>
        internal PressureChannelSettingAdvanced(PressureChannel channel)
        {
            if (channel.FilterSupport)
                this.FilterConfig = new FilterConfig(FilterType.Average);
            if (channel.TareSupport)
                this.TareConfig = new TareConfig(false, 0.1f, channel.PRange.Unit.Id);
            if (channel.StableSupport)
                this.StableConfig = new StableConfig(false, PressureUnit.kPa.Id, 5, 0.005);
            if (channel.StatisticSupport)
                this.DataStatisticsConfig = new DataStatisticsConfig(false);
        }

        /// <summary>
        /// Copies the four config references from the merged settings, so both objects refer to the
        /// same config instances.
        /// </summary>
        internal PressureChannelSettingAdvanced(PressureChannelSettings settings)
        {
            this.DataStatisticsConfig = settings.DataStatisticsConfig;
            this.FilterConfig = settings.FilterConfig;
            this.StableConfig = settings.StableConfig;
            this.TareConfig = settings.TareConfig;
        }

        internal static bool LoadProfile(PressureChannel channel, string sn, out PressureChannelSettingAdvanced config)
        {
            string confFileName = string.Format("{0}/ChannelSettings/Pressure/{1}.Advancedconfig", FilePath.Profiles_Config, sn);
            // Defaults are assigned before the try. If reading or parsing throws, the caller still
            // receives the channel defaults together with a false result.
            config = new PressureChannelSettingAdvanced(channel);
            try
            {
                if (!File.Exists(confFileName))   //没有此文件则用默认的构建
                {
                    // The folder is created here because SaveProfile creates only the file and not
                    // its directory.
                    string dir = Path.GetDirectoryName(confFileName);
                    if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

                    //创造一个新的配置文件
                    File.Create(confFileName).Close();
                    // True is returned with the defaults whether or not this save succeeds, since
                    // its result is not checked.
                    PressureChannelSettingAdvanced.SaveProfile(sn, config);
                    return true;
                }
                else
                {
                    JsonSerializerSettings jss = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.None };
                    StreamReader sr = new StreamReader(confFileName, Encoding.UTF8);
                    string json = sr.ReadToEnd();
                    sr.Close();
                    sr.Dispose();

                    // If the deserializer yields null, config becomes null and the method returns
                    // false; PressureChannelSettings then falls back to channel defaults.
                    config = JsonConvert.DeserializeObject(json, typeof(PressureChannelSettingAdvanced), jss) as PressureChannelSettingAdvanced;

                    return !(config == null);
                }
            }
            catch
            {
                return false;
            }
        }

        internal static bool SaveProfile(string sn, PressureChannelSettingAdvanced config)
        {
            string confFilePath = string.Format("{0}/ChannelSettings/Pressure/{1}.Advancedconfig", FilePath.Profiles_Config, sn);
            try
            {
                if (!File.Exists(confFilePath))
                    File.Create(confFilePath).Close();

                // Append is false, so the previous file contents are replaced entirely by the new
                // JSON.
                StreamWriter sw = new StreamWriter(confFilePath, false, Encoding.UTF8);
                // TypeNameHandling.All writes $type metadata into the JSON for the root object and
                // its nested configs.
                JsonSerializerSettings jss = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.All };
                string json = JsonConvert.SerializeObject(config, Formatting.Indented, jss);
                sw.Write(json);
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
