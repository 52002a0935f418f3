/*
 * Holds application settings in static fields, backed by the SystemSettings.config profile under
 * FilePath.Profiles_Config. At first use, the static constructor loads a subset of them from the
 * profile. Each setter updates its field and writes the value back through Profile.SetValue, most
 * of them only when the value changes. The backlight, power-off and sleep options are indexes into
 * fixed tables of seconds. Their setters and the constructor turn the index into a cached timeout,
 * and ParseTimeout splits such a timeout into a number and a TimeOutUnit.
 */
using System;
using XmasCE.IO.Profile;
using XmasCE.IO.Log;
using XmasCE.Application.Core;
using XmasCE.OS;
using SOLVIZA.Core.Platform;

namespace SOLVIZA.Core.Settings
{
    /// <summary>
    /// Contains the app settings and methods that load and save them in the profile file
    /// </summary>
    public class SystemSettings
    {
        #region Member Variables
        /// <summary>
        /// Created on the first access to Profile and reused afterwards.
        /// </summary>
        private static iProfile _profile = null;
        #endregion

        #region Properties
        /// <summary>
        /// Returns the Profile file object
        /// </summary>
        public static iProfile Profile
        {
            // Outside design time the static constructor is the first caller, so the profile path
            // must already resolve when SystemSettings is first touched.
            get
            {
                if (_profile == null)
                {
                    _profile = new iProfile(string.Format(@"{0}/SystemSettings.config", FilePath.Profiles_Config));
                }
                return _profile;
            }
        }
        #endregion System Setting Property

        #region General Setting
        #region private member variables
        /// <summary>
        /// Section names passed as the first key of every profile read and write below.
        /// </summary>
        private static readonly string GeneralSection = "General";
        private static readonly string ManufacturerSection = "Manufacturer";
        private static bool _isSensorTableInitialized = false;  //Factory manufacturer use only
        private static bool _MultiCPU = false;                  //CPU only one core or multi-core
        #endregion
        /// <summary>
        /// Stored in the Manufacturer section, unlike the General-section settings.
        /// </summary>
        public static bool IsSensorTableInitialized
        {
            get { return _isSensorTableInitialized; }
            set
            {
                // Comparing first keeps an unchanged assignment from writing to the profile; most
                // setters below follow the same pattern.
                if (_isSensorTableInitialized != value)
                {
                    _isSensorTableInitialized = value;
                    Profile.SetValue(ManufacturerSection, "SensorTableInitalized", _isSensorTableInitialized);
                }
            }
        }
        /// <summary>
        /// The field starts false, but at run time a missing MultiCPU key loads as true.
        /// </summary>
        public static bool MultiCPU
        {
            get { return _MultiCPU; }
            set
            {
                if (_MultiCPU != value)
                {
                    _MultiCPU = value;
                    Profile.SetValue(GeneralSection, "MultiCPU", value);
                }
            }
        }
        #endregion

        #region Sensor Setting

        #region private member variables
        private static readonly string SensorSection = "Sensor";

        private static SensorDisplay _rtdDisplay = SensorDisplay.Name;
        private static SensorDisplay _sprtDisplay = SensorDisplay.Name;
        private static SensorDisplay _cvdDisplay = SensorDisplay.Name;
        private static SensorDisplay _thermistorDisplay = SensorDisplay.Name;
        private static SensorDisplay _smartDisplay = SensorDisplay.Name;
        private static SensorDisplay _tcDisplay = SensorDisplay.Name;
        /// <summary>
        /// The static constructor overrides this with the stored TempUnitID, or 1001 when the key
        /// is missing.
        /// </summary>
        private static int _tempUnitID = TemperatureUnit.C.Id;
        #endregion
        /// <summary>
        /// The six display properties share the Sensor section and each stores its enum as an int
        /// under its own key.
        /// </summary>
        public static SensorDisplay RTDDisplay
        {
            get { return _rtdDisplay; }
            set
            {
                if (_rtdDisplay != value)
                {
                    _rtdDisplay = value;
                    Profile.SetValue(SensorSection, "RtdDisplay", (int)_rtdDisplay);
                }
            }
        }

        public static SensorDisplay SPRTDisplay
        {
            get { return _sprtDisplay; }
            set
            {
                if (_sprtDisplay != value)
                {
                    _sprtDisplay = value;
                    Profile.SetValue(SensorSection, "SprtDisplay", (int)_sprtDisplay);
                }
            }
        }

        public static SensorDisplay CVDDisplay
        {
            get { return _cvdDisplay; }
            set
            {
                if (_cvdDisplay != value)
                {
                    _cvdDisplay = value;
                    Profile.SetValue(SensorSection, "CvdDisplay", (int)_cvdDisplay);
                }
            }
        }

        public static SensorDisplay ThermistroDisplay
        {
            get { return _thermistorDisplay; }
            set
            {
                if (_thermistorDisplay != value)
                {
                    _thermistorDisplay = value;
                    Profile.SetValue(SensorSection, "ThermistroDisplay", (int)_thermistorDisplay);
                }
            }
        }

        public static SensorDisplay SmartDisplay
        {
            get { return _smartDisplay; }
            set
            {
                if (_smartDisplay != value)
                {
                    _smartDisplay = value;
                    Profile.SetValue(SensorSection, "SmartDisplay", (int)_smartDisplay);
                }
            }
        }

        public static SensorDisplay TCDisplay
        {
            get { return _tcDisplay; }
            set
            {
                if (_tcDisplay != value)
                {
                    _tcDisplay = value;
                    Profile.SetValue(SensorSection, "TCDisplay", (int)_tcDisplay);
                }
            }
        }

        /// <summary>
        /// Unlike most setters, this writes to the profile even when the value is unchanged.
        /// </summary>
        public static int TempUnitID
        {
            get { return _tempUnitID; }
            set
            {
                _tempUnitID = value;
                Profile.SetValue(GeneralSection, "TempUnitID", _tempUnitID);
            }
        }

        #endregion

        #region Display Setting

        #region private member variables
        private static readonly string DisplaySection = "Display";
        private static byte _doubleDisplayFormat = (byte)0;
        private static string _SelectedThemeName = "Dark";
        #endregion

        public static byte DoubleDisplayFormat
        {
            get { return _doubleDisplayFormat; }
            set
            {
                // Only 0 and 1 are accepted; a byte is never negative, so any value above 1 is
                // silently ignored and the stored format stays.
                if (_doubleDisplayFormat != value && value >= 0 && value <= 1)
                {
                    _doubleDisplayFormat = value;
                    Profile.SetValue(DisplaySection, "DoubleDisplayFormat", value);
                }
            }
        }

        /// <summary>
        /// Stored under General/Theme, which the static constructor reads back with Dark as the
        /// default.
        /// </summary>
        public static string SelectedThemeName
        {
            get { return _SelectedThemeName; }
            set
            {
                if (_SelectedThemeName != value)
                {
                    _SelectedThemeName = value;
                    Profile.SetValue(GeneralSection, "Theme", value);
                }
            }
        }
        #endregion

        #region Sound Setting

        #region private member variables
        /// <summary>
        /// These initializers hold only at design time or when the constructor stops early; at run
        /// time each flag is loaded from the profile, and a missing key gives true for all five.
        /// </summary>
        private static bool _TouchBeepEnable = false;
        private static bool _PromptBeepEnable = true;
        private static bool _StableBeepEnable = true;
        private static bool _OverRangeBeepEnable = false;
        private static bool _cameraBeepEnable = true;
        #endregion

        public static bool TouchBeepEnable
        {
            get { return _TouchBeepEnable; }
            set
            {
                if (_TouchBeepEnable != value)
                {
                    _TouchBeepEnable = value;
                    Profile.SetValue(GeneralSection, "TouchBeep", _TouchBeepEnable);
                }
            }
        }

        public static bool PromptBeepEnable
        {
            get { return _PromptBeepEnable; }
            set
            {
                if (_PromptBeepEnable != value)
                {
                    _PromptBeepEnable = value;
                    Profile.SetValue(GeneralSection, "PromptBeep", _PromptBeepEnable);
                }
            }
        }

        public static bool StableBeepEnable
        {
            get { return _StableBeepEnable; }
            set
            {
                if (_StableBeepEnable != value)
                {
                    _StableBeepEnable = value;
                    Profile.SetValue(GeneralSection, "StableBeepEnable", _StableBeepEnable);
                }
            }
        }

        public static bool OverRangeBeepEnable
        {
            get { return _OverRangeBeepEnable; }
            set
            {
                if (_OverRangeBeepEnable != value)
                {
                    _OverRangeBeepEnable = value;
                    Profile.SetValue(GeneralSection, "OverRangeBeep", _OverRangeBeepEnable);
                }
            }
        }

        public static bool CameraBeepEnable
        {
            get { return _cameraBeepEnable; }
            set
            {
                if (_cameraBeepEnable != value)
                {
                    _cameraBeepEnable = value;
                    Profile.SetValue(GeneralSection, "CameraBeepEnable", _cameraBeepEnable);
                }
            }
        }

        #endregion

        #region Light Setting

        #region private member variables
        private static uint _brightness = 50;
        /// <summary>
        /// Entry i is the backlight timeout in seconds for option i; option 0 holds -1, the never
        /// entry. The getter returns this same array instance.
        /// </summary>
        private static readonly int[] backlightOffTimeoutOptions = { -1, 30, 60, 300, 900, 1800 };  // in seconds
        /// <summary>
        /// Cached seconds for the current backlight option, kept in step by AutoBacklightOffOption
        /// and the static constructor.
        /// </summary>
        private static int _standByTimeout = -1;

        private static int _autoBacklightOffOption = 0;     // default never
        #endregion

        public static uint Brightness
        {
            get { return _brightness; }
            set
            {
                if (_brightness != value)
                {
                    _brightness = value;
                    Profile.SetValue(GeneralSection, "Brightness", value);
                }
            }
        }

        /// <summary>
        /// Array of backlight timeout options
        /// </summary>
        public static int[] BacklightOffTimeoutOptions
        {
            get { return backlightOffTimeoutOptions; }
        }

        /// <summary>
        /// Read-only; it changes only through AutoBacklightOffOption or at load.
        /// </summary>
        public static int StandByTimeout
        {
            get { return _standByTimeout; }
        }

        /// <summary>
        /// Timeout after backlight will be automatically turned off
        /// ( 0 - never, 1 - 30s, 2 - 1min, 3 - 5min, 4 - 15min, 5 - 30min)
        /// </summary>
        public static int AutoBacklightOffOption
        {
            get { return _autoBacklightOffOption; }
            set
            {
                // Values outside 0..6 become 0. Option 6 passes this check but lies past the
                // six-entry table, so GetBacklightOffTimeout gives -1; option 3, for example,
                // gives 300 seconds.
                if (value < 0 || value > 6)
                    value = 0;
                _autoBacklightOffOption = value;
                _standByTimeout = GetBacklightOffTimeout(_autoBacklightOffOption);
                Profile.SetValue(GeneralSection, "AutoBacklightOffOption", _autoBacklightOffOption);
            }
        }

        #endregion

        #region Power Off Setting

        #region private member properties
        /// <summary>
        /// Seconds per power-off option: option 0 is never (-1), then 5 min, 15 min, 30 min, 1 h
        /// and 2 h.
        /// </summary>
        private static readonly int[] powerOffTimeoutOptions = { -1, 5 * 60, 15 * 60, 30 * 60, 60 * 60, 2 * 60 * 60 };    // in seconds
        private static int _powerOffTimeout = -1;

        // settings in UI
        private static int _powerOffOption = 0; // default never
        #endregion

        /// <summary>
        /// Array of power off timeout options
        /// </summary>
        public static int[] PowerOffTimeoutOptions
        {
            get { return powerOffTimeoutOptions; }
        }

        /// <summary>
        /// PowerOffTimeout
        /// </summary>
        public static int PowerOffTimeout { get { return _powerOffTimeout; } }

        public static int PowerOffOption
        {
            get { return _powerOffOption; }
            set
            {
                // The 0..5 range matches the six-entry table, so every accepted option maps to a
                // real entry; option 4 gives 3600 seconds.
                if (value < 0 || value > 5)
                    value = 0;
                _powerOffOption = value;
                _powerOffTimeout = GetPowerOffTimeout(_powerOffOption);
                // Saved under PowerOffAfterBacklightOffOption, the same key the static constructor
                // reads.
                Profile.SetValue(GeneralSection, "PowerOffAfterBacklightOffOption", _powerOffOption);
            }
        }

        #endregion

        #region Sleep Setting

        #region private member properties
        /// <summary>
        /// Five entries: option 0 is never (-1), and options 1 to 4 are 1, 5, 15 and 30 minutes.
        /// </summary>
        private static readonly int[] autoSleepOptions = { -1, 60, 5 * 60, 15 * 60, 30 * 60 };   // in seconds
        private static int _sleepTimeout = -1;
        private static int _autoSleepOption = 0;        // default never
        #endregion

        /// <summary>
        /// Array of sleep timeout options
        /// </summary>
        public static int[] AutoSleepOptions
        {
            get { return autoSleepOptions; }
        }

        /// <summary>
        /// Read-only; it changes only through AutoSleepOption or at load.
        /// </summary>
        public static int SleepTimeout { get { return _sleepTimeout; } }

        public static int AutoSleepOption
        {
            get { return _autoSleepOption; }
            set
            {
                // Options 5 to 8 pass this check but lie past the five-entry table, so they are
                // stored as given while SleepTimeout becomes -1.
                if (value < 0 || value > 8)
                    value = 0;
                _autoSleepOption = value;
                _sleepTimeout = GetSleepTimeout(_autoSleepOption);
                Profile.SetValue(GeneralSection, "AutoSleepOption", _autoSleepOption);
            }
        }

        #endregion

        #region Security Setting

        #region private member properties
        private static bool _EnabledDataSecurity = false;
        private static bool _EnabledTaskDataSecurity = false;
        private static bool _EnabledSensorDataSecurity = false;
        private static bool _EnabledBlockDataSecurity = false;
        /// <summary>
        /// Set when the type loads, before the constructor body runs, to the value GetPasswordMD5
        /// returns for UserAdminPassword.
        /// </summary>
        private static string _DataPassword = AuthorityManager.GetPasswordMD5(AuthorityManager.UserAdminPassword);
        #endregion

        public static bool EnabledDataSecurity
        {
            get { return _EnabledDataSecurity; }
            set
            {
                if (_EnabledDataSecurity != value)
                {
                    _EnabledDataSecurity = value;
                    Profile.SetValue(GeneralSection, "EnabledDataSecurity", value);
                }
            }
        }

        public static bool EnabledTaskDataSecurity
        {
            get { return _EnabledTaskDataSecurity; }
            set
            {
                if (_EnabledTaskDataSecurity != value)
                {
                    _EnabledTaskDataSecurity = value;
                    Profile.SetValue(GeneralSection, "EnabledTaskDataSecurity", value);
                }
            }
        }

        public static bool EnabledSensorDataSecurity
        {
            get { return _EnabledSensorDataSecurity; }
            set
            {
                if (_EnabledSensorDataSecurity != value)
                {
                    _EnabledSensorDataSecurity = value;
                    Profile.SetValue(GeneralSection, "EnabledSensorDataSecurity", value);
                }
            }
        }

        public static bool EnabledBlockDataSecurity
        {
            get { return _EnabledBlockDataSecurity; }
            set
            {
                if (_EnabledBlockDataSecurity != value)
                {
                    _EnabledBlockDataSecurity = value;
                    Profile.SetValue(GeneralSection, "EnabledBlockDataSecurity", value);
                }
            }
        }

        public static string DataPassword
        {
            get { return _DataPassword; }
            set
            {
                if (_DataPassword != value)
                {
                    _DataPassword = value;
                    Profile.SetValue(GeneralSection, "DataPassword", value);
                }
            }
        }

        #endregion

        #region CSV with BOM Setting

        #region private member variables
        private static bool _CSVWithBOM = true;
        #endregion

        public static bool CSVWithBOM
        {
            get { return _CSVWithBOM; }
            set
            {
                if (_CSVWithBOM != value)
                {
                    _CSVWithBOM = value;
                    Profile.SetValue(GeneralSection, "CSVWithBOM", value);
                }
            }
        }

        #endregion

        #region FW 2.5 Loop Power Setting

        #region private member variables
        private static bool _LoopPowerEnable = false;
        #endregion

        public static bool LoopPowerEnable
        {
            get { return _LoopPowerEnable; }
            set
            {
                if (_LoopPowerEnable != value)
                {
                    _LoopPowerEnable = value;
                    Profile.SetValue(GeneralSection, "LoopPower", _LoopPowerEnable);
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Static constructor
        /// </summary>
        static SystemSettings()
        {
            // At design time nothing is read, so every field initializer stands.
            if (!XmasCE.OS.Utility.IsDesignTime)
            {
                // Any parse or profile error is swallowed; fields read before the failure keep
                // their loaded values, and the rest keep their initializers.
                try
                {
                    // General Setting/////////////////////////
                    _MultiCPU = bool.Parse(Profile.GetValue(GeneralSection, "MultiCPU", "true"));
                    _tempUnitID = int.Parse(Profile.GetValue(GeneralSection, "TempUnitID", "1001"));
                    _SelectedThemeName = Profile.GetValue(GeneralSection, "Theme", "Dark");
                    _TouchBeepEnable = bool.Parse(Profile.GetValue(GeneralSection, "TouchBeep", "true"));
                    _PromptBeepEnable = bool.Parse(Profile.GetValue(GeneralSection, "PromptBeep", "true"));
                    _StableBeepEnable = bool.Parse(Profile.GetValue(GeneralSection, "StableBeepEnable", "true"));
                    _OverRangeBeepEnable = bool.Parse(Profile.GetValue(GeneralSection, "OverRangeBeep", "true"));
                    _cameraBeepEnable = bool.Parse(Profile.GetValue(GeneralSection, "CameraBeepEnable", "true"));
                    _brightness = uint.Parse(Profile.GetValue(GeneralSection, "Brightness", "50"));

                    // A missing key gives option 5, which is 1800 seconds. Only negative values
                    // are clamped here, so a stored option past the table keeps its index and gets
                    // a -1 timeout.
                    _autoBacklightOffOption = int.Parse(Profile.GetValue(GeneralSection, "AutoBacklightOffOption", "5"));
                    if (_autoBacklightOffOption < 0)
                        _autoBacklightOffOption = 0;
                    _standByTimeout = GetBacklightOffTimeout(_autoBacklightOffOption);

                    // The default 0 means the device never powers off.
                    _powerOffOption = int.Parse(Profile.GetValue(GeneralSection, "PowerOffAfterBacklightOffOption", "0"));
                    if (_powerOffOption < 0)
                        _powerOffOption = 0;
                    _powerOffTimeout = GetPowerOffTimeout(_powerOffOption);

                    // The default option 4 maps to 1800 seconds, the last entry of the sleep
                    // table.
                    _autoSleepOption = int.Parse(Profile.GetValue(GeneralSection, "AutoSleepOption", "4"));
                    if (_autoSleepOption < 0)
                        _autoSleepOption = 0;
                    _sleepTimeout = GetSleepTimeout(_autoSleepOption);

                    _EnabledDataSecurity = bool.Parse(Profile.GetValue(GeneralSection, "EnabledDataSecurity", "False"));
                    _EnabledSensorDataSecurity = bool.Parse(Profile.GetValue(GeneralSection, "EnabledSensorDataSecurity", "False"));
                    _EnabledBlockDataSecurity = bool.Parse(Profile.GetValue(GeneralSection, "EnabledBlockDataSecurity", "False"));
                    _EnabledTaskDataSecurity = bool.Parse(Profile.GetValue(GeneralSection, "EnabledTaskDataSecurity", "False"));
                    // When no password is stored, the admin password is used in the same
                    // transformed form as the field initializer.
                    _DataPassword = Profile.GetValue(GeneralSection, "DataPassword", AuthorityManager.GetPasswordMD5(AuthorityManager.UserAdminPassword));
                    // A stored value equal to the plain admin password is replaced through the
                    // DataPassword setter, which writes the transformed form back because it
                    // differs.
                    if (_DataPassword.Equals(AuthorityManager.UserAdminPassword))
                        DataPassword = AuthorityManager.GetPasswordMD5(AuthorityManager.UserAdminPassword);

                    _CSVWithBOM = bool.Parse(Profile.GetValue(GeneralSection, "CSVWithBOM", "true"));
                    _LoopPowerEnable = bool.Parse(Profile.GetValue(GeneralSection, "LoopPower", "false"));
                }
                catch { }
            }
        }

        #endregion Constructors

        #region Backlight turn-off
        /// <summary>
        /// Maps an option index to seconds; any index outside the table gives -1, the same value as
        /// the never entry.
        /// </summary>
        private static int GetBacklightOffTimeout(int option)
        {
            if (option >= 0 && option < backlightOffTimeoutOptions.Length)
                return backlightOffTimeoutOptions[option];
            else
                return -1;
        }

        /// <summary>
        /// Gets actual backlight offset value and time unit
        /// </summary>
        /// <param name="value">time value in system time unit</param>
        /// <param name="timeOutUnit">time unit</param>
        public static void GetBacklightOffTimeout(out int value, out TimeOutUnit timeOutUnit)
        {
            value = -1;
            timeOutUnit = TimeOutUnit.Never;
            // Looks the option up again instead of reading StandByTimeout; both give the same
            // seconds, because the setter and the constructor recompute the cache on every change
            // of the option.
            ParseTimeout(GetBacklightOffTimeout(AutoBacklightOffOption), out value, out timeOutUnit);
        }
        #endregion

        #region PowerOff
        private static int GetPowerOffTimeout(int option)
        {
            if (option >= 0 && option < powerOffTimeoutOptions.Length)
                return powerOffTimeoutOptions[option];
            else
                return -1;
        }

        public static void GetPowerOffTimeout(out int value, out TimeOutUnit timeOutUnit)
        {
            value = -1;
            timeOutUnit = TimeOutUnit.Never;
            // Same pattern for power-off: option 2, which is 900 seconds, comes out as 15 with
            // Minutes.
            ParseTimeout(GetPowerOffTimeout(PowerOffOption), out value, out timeOutUnit);
        }

        #endregion

        #region AutoSleep

        private static int GetSleepTimeout(int option)
        {
            if (option >= 0 && option < autoSleepOptions.Length)
                return autoSleepOptions[option];
            else
                return -1;
        }

        public static void GetSleepTimeout(out int value, out TimeOutUnit timeOutUnit)
        {
            value = -1;
            timeOutUnit = TimeOutUnit.Never;
            // Same pattern for sleep: option 1, which is 60 seconds, comes out as 1 with Minute.
            ParseTimeout(GetSleepTimeout(AutoSleepOption), out value, out timeOutUnit);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Parse timeout value to value and units 
        /// </summary>
        /// <param name="timeOut">timeout in seconds</param>
        /// <param name="value">value (formatted timeout)</param>
        /// <param name="timeOutUnit">units</param>
        public static void ParseTimeout(int timeOut, out int value, out TimeOutUnit timeOutUnit)
        {
            // The unit is chosen by range, and value is integer-divided into that unit, so 300
            // becomes 5 Minutes, 3600 becomes 1 Hour and 7200 becomes 2 Hours; only an exact
            // single unit gets the singular form.
            value = timeOut;
            // Never covers -1, 0 and anything from 216000 seconds up, and in those cases value
            // keeps the raw timeout.
            timeOutUnit = TimeOutUnit.Never;

            if (timeOut == 1)
            {
                timeOutUnit = TimeOutUnit.Second;
            }
            else if (timeOut > 0 && timeOut < 60)
            {
                timeOutUnit = TimeOutUnit.Seconds;
            }
            else if (timeOut == 60)
            {
                value = value / 60;
                timeOutUnit = TimeOutUnit.Minute;
            }
            else if (timeOut > 60 && timeOut < 3600)
            {
                // Division truncates: 90 seconds gives 1 with Minutes, and 3599 gives 59.
                value = value / 60;
                timeOutUnit = TimeOutUnit.Minutes;
            }
            else if (timeOut == 3600)
            {
                value = value / 3600;
                timeOutUnit = TimeOutUnit.Hour;
            }
            else if (timeOut > 3600 && timeOut < 216000)   // < 60 hours
            {
                // Truncation applies here too: 5400 seconds gives 1 with Hours.
                value = value / 3600;
                timeOutUnit = TimeOutUnit.Hours;
            }
        }
        #endregion
    }
}
