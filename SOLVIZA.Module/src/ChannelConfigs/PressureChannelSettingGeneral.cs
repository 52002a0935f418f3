/*
 * Stores a pressure channel's unit id, digit count, pressure type, reading rate and read-rate flag
 * as indented JSON in a per-serial-number file beside the advanced settings file. Loading and
 * saving follow the same steps as the advanced settings. The object starts from channel defaults.
 * A new file is seeded with those defaults when none exists; otherwise the file's deserialized
 * contents are used. PressureChannelSettings merges this object with the advanced one.
 */
using SOLVIZA.Core;
using Newtonsoft.Json;
using SOLVIZA.Module.BaseChannels;
using System.IO;
using System.Text;
using XmasCE.Application.Core;

namespace SOLVIZA.Module.ChannelConfigs
{
    public class PressureChannelSettingGeneral
    {
        private int unitID;
        private int digits;
        private PressureType pType;
        private int pmReadingRate;
        /// <summary>
        /// Backs the canSetReadRate property; Json.NET writes public properties, so the JSON key is
        /// the property name, not this field name.
        /// </summary>
        private bool canSetMode;

        public int UnitID { get { return this.unitID; } set { this.unitID = value; } }
        public int Digits { get { return this.digits; } set { this.digits = value; } }
        public PressureType PType { get { return this.pType; } set { this.pType = value; } }

        public int PMReadingRate { get { return this.pmReadingRate; } set { this.pmReadingRate = value; } }
        public bool canSetReadRate { get { return this.canSetMode; } set { this.canSetMode = value; } }

        public PressureChannelSettingGeneral() {}

        /// <summary>
        /// Defaults are the channel's current unit, digits and pressure type, the Rate_10Hz reading
        /// rate stored as its integer enum value, and canSetReadRate false.
        /// </summary>
        internal PressureChannelSettingGeneral(PressureChannel channel)
        {
            this.UnitID = channel.PUnit.Id;
            this.Digits = channel.Digits;
            this.PType = channel.PType;
            this.PMReadingRate = (int)SOLVIZA.Module.Common.PMReadingRate.Rate_10Hz;
            this.canSetReadRate = false;
        }

        /// <summary>
        /// Projects the merged settings back into the stored shape; SaveGeneralConfig calls this
        /// before writing.
        /// </summary>
        internal PressureChannelSettingGeneral(PressureChannelSettings settings)
        {
            this.UnitID = settings.UnitID;
            this.Digits = settings.Digits;
            this.PType = settings.PType;
            this.PMReadingRate = settings.PMReadingRate;
            this.canSetReadRate = settings.CanSetReadRate;
        }

        internal static bool LoadProfile(PressureChannel channel, string sn, out PressureChannelSettingGeneral config)
        {
            string confFileName = string.Format("{0}/ChannelSettings/Pressure/{1}.generalconfig", FilePath.Profiles_Config, sn);
            // Set before the try, so an exception while reading or parsing leaves these defaults
            // in place while false is returned.
            config = new PressureChannelSettingGeneral(channel);
            try
            {
                if (!File.Exists(confFileName))   //没有此文件则用默认的构建
                {
                    string dir = Path.GetDirectoryName(confFileName);
                    if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

                    //创造一个新的配置文件
                    File.Create(confFileName).Close();
                    // The save result is ignored; the method reports true with the defaults either
                    // way.
                    PressureChannelSettingGeneral.SaveProfile(sn, config);
                    return true;
                }
                else
                {
                    JsonSerializerSettings jss = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.None };
                    StreamReader sr = new StreamReader(confFileName, Encoding.UTF8);
                    string json = sr.ReadToEnd();
                    sr.Close();
                    sr.Dispose();

                    // A null deserializer result becomes a null config and a false return; the
                    // merging constructor then uses channel values for all general fields.
                    config = JsonConvert.DeserializeObject(json, typeof(PressureChannelSettingGeneral), jss) as PressureChannelSettingGeneral;

                    return !(config == null);
                }
            }
            catch
            {
                return false;
            }
        }

        internal static bool SaveProfile(string sn, PressureChannelSettingGeneral config)
        {
            string confFilePath = string.Format("{0}/ChannelSettings/Pressure/{1}.generalconfig", FilePath.Profiles_Config, sn);
            try
            {
                // Only the file is created here. If the Pressure folder is missing, File.Create
                // throws and the method returns false, which is why LoadProfile creates the folder
                // first.
                if (!File.Exists(confFilePath))
                    File.Create(confFilePath).Close();

                // The writer overwrites rather than appends, so each save fully replaces the
                // previous JSON.
                StreamWriter sw = new StreamWriter(confFilePath, false, Encoding.UTF8);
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
