/*
 * Wireless network settings kept as static properties backed by the WLAN section of
 * WLANSettings.Config. The static constructor loads each value once, and every setter writes to
 * the profile only when the value changes, so getters never read the file after start-up.
 */
using XmasCE.IO.Profile;

namespace SOLVIZA.Core.Settings.Configs
{
    public class WLANSettings
    {
        #region Profile

        /// <summary>
        /// Created on first access to Profile, which happens in the static constructor.
        /// </summary>
        private static iProfile _profile = null;

        private static iProfile Profile
        {
            get
            {
                if (_profile == null)
                {
                    _profile = new iProfile(string.Format("{0}/WLANSettings.Config", FilePath.Profiles_Config));
                }
                return _profile;
            }
        }

        #endregion

        #region WLAN

        private static readonly string Section = "WLAN";

        private static bool _isOpened = false;

        public static bool IsOpened
        {
            get { return _isOpened; }
            set
            {
                // Unchanged assignments are skipped, so the profile is not rewritten for them.
                if (_isOpened != value)
                {
                    _isOpened = value;
                    Profile.SetValue(Section, "IsOpened", value);
                }
            }
        }

        private static string _lastSSIDName;
        public static string LastSSIDName
        {
            get { return _lastSSIDName; }
            set
            {
                // Null or empty input is ignored, so the saved SSID cannot be cleared through this
                // property.
                if (!string.IsNullOrEmpty(value) && (_lastSSIDName != value))
                {
                    _lastSSIDName = value;
                    Profile.SetValue(Section, "LastSSIDName", value);
                }
            }
        }

        private static string _lastPassword;

        public static string LastPassword
        {
            get { return _lastPassword; }
            set
            {
                // As with LastSSIDName, null or empty input leaves the stored password unchanged.
                if (!string.IsNullOrEmpty(value) && (_lastPassword != value))
                {
                    _lastPassword = value;
                    Profile.SetValue(Section, "LastPassword", value);
                }
            }
        }

        /// <summary>
        /// The initializer keeps DHCP on if loading fails before its key is read.
        /// </summary>
        private static bool _DHCP = true;
        public static bool DHCP
        {
            get { return _DHCP; }
            set
            {
                if (_DHCP != value)
                {
                    _DHCP = value;
                    Profile.SetValue(Section, "DHCP", value);
                }
            }
        }

        private static string _defaultStaticIP;
        public static string DefaultStaticIP
        {
            get { return _defaultStaticIP; }
            set
            {
                if (_defaultStaticIP != value)
                {
                    _defaultStaticIP = value;
                    Profile.SetValue(Section, "DefaultStaticIP", value);
                }
            }
        }

        private static string _defaultStaticGateway;
        public static string DefaultStaticGateway
        {
            get { return _defaultStaticGateway; }
            set
            {
                if (_defaultStaticGateway != value)
                {
                    _defaultStaticGateway = value;
                    Profile.SetValue(Section, "DefaultStaticGateway", value);
                }
            }
        }

        private static string _defaultStaticNetmask;
        public static string DefaultStaticNetmask
        {
            get { return _defaultStaticNetmask; }
            set
            {
                if (_defaultStaticNetmask != value)
                {
                    _defaultStaticNetmask = value;
                    Profile.SetValue(Section, "DefaultStaticNetmask", value);
                }
            }
        }
        
        #endregion

        /// <summary>
        /// Each key is read with a default for when it is absent. bool.Parse accepts only true or
        /// false text, ignoring case; other text throws, the catch ends loading there, and later
        /// fields keep their initial values, so a bad IsOpened leaves SSID, password and addresses
        /// null and DHCP true.
        /// </summary>
        static WLANSettings()
        {
            try
            {
                _isOpened = bool.Parse(Profile.GetValue(Section, "IsOpened", "false"));

                _lastSSIDName = Profile.GetValue(Section, "LastSSIDName", "");

                _lastPassword = Profile.GetValue(Section, "LastPassword", "");

                _DHCP = bool.Parse(Profile.GetValue(Section, "DHCP", "true"));

                _defaultStaticIP = Profile.GetValue(Section, "DefaultStaticIP", "0.0.0.0");
                _defaultStaticGateway = Profile.GetValue(Section, "DefaultStaticGateway", "0.0.0.0");
                _defaultStaticNetmask = Profile.GetValue(Section, "DefaultStaticNetmask", "0.0.0.0");
            }
            catch
            { }
        }
    }
}
