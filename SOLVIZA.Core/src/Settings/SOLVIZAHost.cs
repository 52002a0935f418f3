/*
 * Loads device identity strings, language settings, feature switches and a card hardware state
 * from the SOLVIZA.Host profile, once, in the static constructor, and then serves them from static
 * fields. General holds the identity and language keys, Function holds the enable flags, and Card
 * holds the TMS hardware entries. One lazily created iProfile is shared by every getter, setter
 * and the constructor. The HART and Fieldbus setters also write Visible entries in
 * Applications.setting.
 */
using System;
using System.Text;
using XmasCE.IO.Profile;
using XmasCE.OS;

namespace SOLVIZA.Core.Settings
{
	/// <summary>
	/// Static device identity and feature flags backed by the SOLVIZA.Host profile. Each setter writes
	/// the profile first and changes the cached value only when SetValue reports success, so the
	/// cache matches what was stored.
	/// </summary>
	public class SOLVIZAHost
    {
        /// <summary>
        /// Created on first access through Profile and reused afterwards, so every read and write
        /// goes to the same SOLVIZA.Host profile object.
        /// </summary>
        private static iProfile _profile = null;

        private static iProfile Profile
        {
            get
            {
                if (_profile == null)
                    _profile = new iProfile(string.Format(@"{0}/SOLVIZA.Host", FilePath.Profiles));

                return _profile;
            }
        }

        private static readonly string GeneralSection = "General";

        /// <summary>
        /// The "?" placeholder stays when the profile is never read (design time), and it is also
        /// the read default when the key is missing.
        /// </summary>
        private static string _Tag = "?";

        public static string Tag
        {
            get { return _Tag; }
            set
            {
                if (Profile.SetValue(GeneralSection, "Tag", value))
                {
                    _Tag = value;
                }
            }
        }

        private static string _Name = "?";

        public static string Name
        {
            get { return _Name; }
            set
            {
                if (Profile.SetValue(GeneralSection, "Name", value))
                {
                    _Name = value;
                }
            }
        }

        private static string _Guid = "?";

        public static string Guid
        {
            get { return _Guid; }
            set
            {
                if (Profile.SetValue(GeneralSection, "Guid", value))
                {
                    _Guid = value;
                }
            }
        }

        private static string _SerialNumber = "?";

        public static string SerialNumber
        {
            get { return _SerialNumber; }
            set
            {
                if (Profile.SetValue(GeneralSection, "SerialNumber", value))
                {
                    _SerialNumber = value;
                }
            }
        }

        private static string _Model = "?";

        public static string Model
        {
            get { return _Model; }
            set
            {
                if (Profile.SetValue(GeneralSection, "Model", value))
                {
                    _Model = value;
                }
            }
        }

        private static string productionDate = "?";

        public static string ProductionDate
        {
            get { return productionDate; }
            set
            {
                if (Profile.SetValue(GeneralSection, "ProductionDate", value))
                {
                    productionDate = value;
                }
            }
        }

        private static string manufacDate = "?";

        public static string ManufacDate
        {
            get { return manufacDate; }
            set
            {
                if (Profile.SetValue(GeneralSection, "ManufacDate", value))
                {
                    manufacDate = value;
                }
            }
        }

        /// <summary>
        /// Has no setter. The constructor fills it from the product version of the executable;
        /// otherwise it stays 0.0.0.
        /// </summary>
        private static Version _AppVersion = new Version("0.0.0");

        public static Version AppVersion
        {
            get { return _AppVersion; }
        }

        /// <summary>
        /// A comma-separated list of culture names. The same list is the read default, so a missing
        /// key gives this value.
        /// </summary>
        private static string _Language = "en-US,zh-CN,de-DE,it-IT,ja-JP,sk-SK,cs-CZ";

        public static string Language
        {
            get { return _Language; }
            set
            {
                if (Profile.SetValue(GeneralSection, "Language", value))
                {
                    _Language = value;
                }
            }
        }

        /// <summary>
        /// Stays empty only until the constructor runs. If the profile has no value, it takes the
        /// resolved current language instead.
        /// </summary>
        private static string _HARTCommunicatorLanguage = string.Empty;
        public static string HARTCommunicatorLanguage
        {
            get { return _HARTCommunicatorLanguage; }
            set
            {
                if (Profile.SetValue(GeneralSection, "HartCommunicatorLanguage", value))
                {
                    _HARTCommunicatorLanguage = value;
                }
            }
        }

        /// <summary>
        /// Written through its setter by the constructor, so the value resolved at start-up is
        /// persisted on every launch.
        /// </summary>
        private static string _CurrentLanguage = string.Empty;
        public static string CurrentLanguage
        {
            get { return _CurrentLanguage; }
            set
            {
                if (Profile.SetValue(GeneralSection, "CurrentLanguage", value))
                {
                    _CurrentLanguage = value;
                }
            }
        }

        /// <summary>
        /// The Function section holds the feature switches. Each is stored as a bool and read back
        /// through bool.Parse of its string form.
        /// </summary>
        private static readonly string FuncSection = "Function";

        private static bool _ElectricEnable = true;

        public static bool ElectricEnable
        {
            get { return _ElectricEnable; }
            set
            {
                if (Profile.SetValue(FuncSection, "Electric", value))
                {
                    _ElectricEnable = value;
                }
            }
        }

        private static bool _HARTEnable = true;

        public static bool HARTEnable
        {
            get { return _HARTEnable; }
            set
            {
                if (Profile.SetValue(FuncSection, "HART", value))
                {
                    _HARTEnable = value;
                    // Also writes the flag as "True" or "False" to the Visible entry of
                    // SOLVIZA.App.HARTCommunicator in Applications.setting. The result of that write
                    // is not checked.
                    iProfile p = new iProfile(string.Format(@"{0}/Applications.setting", FilePath.Profiles));
                    p.SetValue("SOLVIZA.App.HARTCommunicator", "Visible", value.ToString());
                }
            }
        }

        private static bool _ACMEnable = false;

        public static bool ACMEnable
        {
            get { return _ACMEnable; }
            set
            {
                if (Profile.SetValue(FuncSection, "ACM", value))
                {
                    _ACMEnable = value;
                }
            }
        }

        /// <summary>
        /// The read default for a missing WLAN key is "True". This false therefore applies only at
        /// design time, or when a parse earlier in the constructor's try block throws.
        /// </summary>
        private static bool _WLANEnable = false;

        public static bool WLANEnable
        {
            get { return _WLANEnable; }
            set
            {
                if (Profile.SetValue(FuncSection, "WLAN", value))
                {
                    _WLANEnable = value;
                }
            }
        }

        private static bool _BTEnable = true;

        public static bool BTEnable
        {
            get { return _BTEnable; }
            set
            {
                if (Profile.SetValue(FuncSection, "BT", value))
                {
                    _BTEnable = value;
                }
            }
        }

        private static bool _IsSupportPTypeChange = false;

        public static bool IsSupportPTypeChange
        {
            get { return _IsSupportPTypeChange; }
            set
            {
                if (Profile.SetValue(FuncSection, "IsSupportPTypeChange", value))
                {
                    _IsSupportPTypeChange = value;
                }
            }
        }

        private static bool _HumidityEnable = false;

        public static bool HumidityEnable
        {
            get { return _HumidityEnable; }
            set
            {
                if (Profile.SetValue(FuncSection, "HumidityEnable", value))
                {
                    _HumidityEnable = value;

                }
            }
        }

        private static bool _SelmetraEnable = true;

        public static bool SelmetraEnable
        {
            get { return _SelmetraEnable; }
            set
            {
                if (Profile.SetValue(FuncSection, "SelmetraEnable", value))
                {
                    _SelmetraEnable = value;
                }
            }
        }


        private static bool _CurrentClampEnable = false;
        public static bool CurrentClampEnable
        {
            get { return _CurrentClampEnable; }
            set
            {
                if (Profile.SetValue(FuncSection, "CurrentClampEnable", value))
                {
                    _CurrentClampEnable = value;
                }
            }
        }

        private static bool _CurrentOutputEnable = true;
        public static bool CurrentOutputEnable
        {
            get { return _CurrentOutputEnable; }
            set
            {
                if (Profile.SetValue(FuncSection, "CurrentOutputEnable", value))
                {
                    _CurrentOutputEnable = value;
                }
            }
        }

        private static bool _FieldbusEnable = true;
        public static bool FieldbusEnable
        {
            get { return _FieldbusEnable; }
            set
            {
                if (Profile.SetValue(FuncSection, "FieldbusEnable", value))
                {
                    _FieldbusEnable = value;

                    // Writes the same visibility to both SOLVIZA.App.FF and SOLVIZA.App.ProfibusPA.
                    iProfile p = new iProfile(string.Format(@"{0}/Applications.setting", FilePath.Profiles));

                    p.SetValue(@"SOLVIZA.App.FF", "Visible", value.ToString());
                    p.SetValue(@"SOLVIZA.App.ProfibusPA", "Visible", value.ToString());
                }
            }
        }

        private static bool _pressureEnable = true;
        public static bool PressureEnable
        {
            get { return _pressureEnable; }
            set
            {
                if (Profile.SetValue(FuncSection, "PressureEnable", value))
                {
                    _pressureEnable = value;
                }
            }
        }

        private static bool _temperatureEnable = false;
        public static bool TemperatureEnable
        {
            get { return _temperatureEnable; }
            set
            {
                if (Profile.SetValue(FuncSection, "TemperatureEnable", value))
                {
                    _temperatureEnable = value;
                }
            }
        }

        /// <summary>
        /// The Card section is addressed by a literal here rather than through a section field.
        /// </summary>
        private static bool tmsHardwareVersionIsError = false;

        public static bool TmsHardwareVersionIsError
        {
            get
            {
                return SOLVIZAHost.tmsHardwareVersionIsError;
            }
            set
            {
                if (SOLVIZAHost.Profile.SetValue("Card", "TMSHWState", value))
                {
                    SOLVIZAHost.tmsHardwareVersionIsError = value;
                }
            }
        }

        /// <summary>
        /// Has no initializer, so it is null at design time, or if a parse in the constructor
        /// throws before it is read.
        /// </summary>
        private static string tmsHardwareVersion;

        /// <summary>
        /// Persisted under the key TMSHW in the Card section.
        /// </summary>
        public static string TmsHarewareVersion
        {
            get { return SOLVIZAHost.tmsHardwareVersion; }
            set
            {
                if (SOLVIZAHost.Profile.SetValue("Card", "TMSHW", value))
                {
                    SOLVIZAHost.tmsHardwareVersion = value;
                }
            }
        }

        /// <summary>
        /// Runs once, before first use of any member. It fills the cache from the profile in a
        /// fixed order. Some members are assigned through their setters rather than their fields,
        /// and those also write back to the profile.
        /// </summary>
        static SOLVIZAHost()
        {
            // At design time nothing is read and every member keeps its initializer.
            if (!Utility.IsDesignTime)
            {
                _SerialNumber = Profile.GetValue(GeneralSection, "SerialNumber", "?");

                // The read-only version comes from SOLVIZA.exe in the startup folder.
                _AppVersion = Native.GetProductVersionCe(string.Format(@"{0}/SOLVIZA.exe", Utility.StartupPath));

                _Model = Profile.GetValue(GeneralSection, "Model", "?");

                _Tag = Profile.GetValue(GeneralSection, "Tag", "?");

                _Name = Profile.GetValue(GeneralSection, "Name", "?");

                _Guid = Profile.GetValue(GeneralSection, "Guid", "?");

                _Language = Profile.GetValue(GeneralSection, "Language", "en-US,zh-CN,de-DE,it-IT,ja-JP,sk-SK,cs-CZ");

                // A missing or empty HART communicator language is left empty here. It is filled
                // from the current language further down.
                string strHARTCommunicatorLanguage = Profile.GetValue(GeneralSection, "HartCommunicatorLanguage");

                if (!string.IsNullOrEmpty(strHARTCommunicatorLanguage))
                {
                    _HARTCommunicatorLanguage = strHARTCommunicatorLanguage;
                }

                string strCurrentLanguage = Profile.GetValue(GeneralSection, "CurrentLanguage");

                // With no stored current language, the user default locale name is read into a
                // 16-character buffer. After a positive result, the user default LCID is then set
                // to 1033. A zero result yields an empty language.
                if (string.IsNullOrEmpty(strCurrentLanguage))
                {
                    int cchData = 16;
                    StringBuilder lpLCData = new StringBuilder(cchData);
                    if (Native.GetUserDefaultLocaleName(lpLCData, cchData) > 0)
                    {
                        strCurrentLanguage = lpLCData.ToString();
                        Native.SetUserDefaultLCID(1033);
                    }
                    else
                        strCurrentLanguage = string.Empty;
                }

                // The setter caches the value only if SetValue succeeds. If the write fails,
                // CurrentLanguage stays empty, while the HART communicator language below still
                // receives strCurrentLanguage.
                CurrentLanguage = strCurrentLanguage;

                // Falls back to the resolved current language. For example, with no stored HART
                // value and a locale of de-DE, both end up de-DE.
                if (string.IsNullOrEmpty(_HARTCommunicatorLanguage))
                {
                    _HARTCommunicatorLanguage = strCurrentLanguage;
                }

                productionDate = Profile.GetValue(GeneralSection, "ProductionDate", "?");

                manufacDate = Profile.GetValue(GeneralSection, "ManufacDate", "?");

                // One try block covers every flag. The first value that bool.Parse rejects, such
                // as "yes", skips all later assignments, leaving their initializers or earlier
                // values, and the exception is discarded.
                try
                {
                    _ElectricEnable = bool.Parse(Profile.GetValue(FuncSection, "Electric", Boolean.TrueString));
                    _HARTEnable = bool.Parse(Profile.GetValue(FuncSection, "HART", Boolean.TrueString));
                    _WLANEnable = bool.Parse(Profile.GetValue(FuncSection, "WLAN", Boolean.TrueString));
                    _BTEnable = bool.Parse(Profile.GetValue(FuncSection, "BT", Boolean.TrueString));
                    _ACMEnable = bool.Parse(Profile.GetValue(FuncSection, "ACM", Boolean.FalseString));
                    _IsSupportPTypeChange = bool.Parse(Profile.GetValue(FuncSection, "IsSupportPTypeChange", Boolean.FalseString));

                    // These two Card entries are assigned straight to their fields, so nothing is
                    // written back.
                    SOLVIZAHost.tmsHardwareVersionIsError = bool.Parse(Profile.GetValue("Card", "TMSHWState", Boolean.FalseString));
                    SOLVIZAHost.tmsHardwareVersion = Profile.GetValue("Card", "TMSHW");
                    // These five go through their setters. A missing key is therefore written back
                    // with its default on each start, and each cache changes only if that write
                    // succeeds.
                    HumidityEnable = bool.Parse(Profile.GetValue(FuncSection, "HumidityEnable", Boolean.FalseString));
                    CurrentClampEnable = bool.Parse(Profile.GetValue(FuncSection, "CurrentClampEnable", Boolean.TrueString));
                    CurrentOutputEnable = bool.Parse(Profile.GetValue(FuncSection, "CurrentOutputEnable", Boolean.TrueString));
                    SelmetraEnable = bool.Parse(Profile.GetValue(FuncSection, "SelmetraEnable", Boolean.TrueString));

                    // Through the setter, this start-up read also rewrites both Visible entries in
                    // Applications.setting.
                    FieldbusEnable = bool.Parse(Profile.GetValue(FuncSection, "FieldbusEnable", Boolean.TrueString));

                    // Pressure and temperature are assigned to their fields, so missing keys are
                    // not written back.
                    _pressureEnable = bool.Parse(Profile.GetValue(FuncSection, "PressureEnable", Boolean.TrueString));

                    _temperatureEnable = bool.Parse(Profile.GetValue(FuncSection, "TemperatureEnable", Boolean.FalseString));
                }
                catch
                {

                }
            }
        }
    }
}
