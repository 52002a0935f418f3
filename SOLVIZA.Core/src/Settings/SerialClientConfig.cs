/*
 * Static serial-port settings kept in the "General" section of SerialClientConfig.config. Every
 * setter updates its field and then writes the profile, ignoring whether the write worked. The
 * static constructor reads each key with a default string, parses it and assigns it through the
 * setter, so loading also writes every value back to the file. A parse failure throws, and the
 * catch leaves that key and every later key at its initializer.
 */
using System;
using System.IO.Ports;
using XmasCE.Comm.Core;
using XmasCE.Comm.Serial;
using XmasCE.IO.Profile;
using XmasCE.OS;
using IsOk = System.Boolean;

namespace SOLVIZA.Core.Settings
{
    public class SerialClientConfig
    {
        private static readonly string GeneralSection = "General";

        private static bool enable = false;//默认通讯器不可用
        private static int baudRate = 9600;
        private static Parity parity = Parity.None;
        private static int dataBits = 8;
        private static StopBits stopBits = StopBits.One;
        private static bool isA = true;//默认串口为调试串口 //使用标志管理端的默认值(true)，因为eviukit默认值是false，想与管理端统一，通过修改代码产生新的eviukit太麻烦，故在此修改默认值

        /// <summary>
        /// Guards the one-time creation of _profile.
        /// </summary>
        private static object syncObject = new Object();
        private static iProfile _profile = null;

        public static iProfile Profile
        {
            get
            {
                // Checked again inside the lock, so concurrent first calls create a single
                // profile.
                if (_profile == null)
                {
                    lock (syncObject)
                    {
                        if (_profile == null)
                        {
                            _profile = new iProfile(string.Format("{0}/{1}", FilePath.Profiles_Config, "SerialClientConfig.config"));
                        }
                    }
                }
                return _profile;
            }
        }

        public static bool Enable
        {
            get
            {
                return enable;
            }
            set
            {
                enable = value;
                // The field changes even when SetValue fails, unlike the setters in
                // ChannelOverRangeLimitConfig.
                Profile.SetValue(GeneralSection, "Enable", enable);
            }
        }

        public static int BaudRate
        {
            get
            {
                return baudRate;
            }
            set
            {
                baudRate = value;
                Profile.SetValue(GeneralSection, "BaudRate", baudRate);
            }
        }

        public static Parity Parity
        {
            get
            {
                return parity;
            }
            set
            {
                parity = value;
                // Stored as the enum's number; Parity.None is 0.
                Profile.SetValue(GeneralSection, "Parity", (int)parity);
            }
        }

        public static int DataBits
        {
            get
            {
                return dataBits;
            }
            set
            {
                dataBits = value;
                Profile.SetValue(GeneralSection, "DataBits", dataBits);
            }
        }

        public static StopBits StopBits
        {
            get
            {
                return stopBits;
            }
            set
            {
                stopBits = value;
                // Stored as the enum's number; StopBits.One is 1.
                Profile.SetValue(GeneralSection, "StopBits", (int)stopBits);
            }
        }

        public static bool IsA
        {
            get
            {
                return isA;
            }
            set
            {
                isA = value;
                Profile.SetValue(GeneralSection, "IsA", isA);
            }
        }

        static SerialClientConfig()
        {
            if (!Utility.IsDesignTime)
            {
                try
                {
                    // bool.Parse accepts only "true" or "false", ignoring case; other text throws
                    // and ends the load here.
                    Enable = bool.Parse(Profile.GetValue(GeneralSection, "Enable", "false"));
                    BaudRate = int.Parse(Profile.GetValue(GeneralSection, "BaudRate", "9600"));
                    // The cast does not check the number, so an undefined value such as 7 is
                    // stored as it is.
                    Parity = (Parity)int.Parse(Profile.GetValue(GeneralSection, "Parity", "0"));
                    DataBits = int.Parse(Profile.GetValue(GeneralSection, "DataBits", "8"));
                    StopBits = (StopBits)int.Parse(Profile.GetValue(GeneralSection, "StopBits", "1"));
                    IsA = bool.Parse(Profile.GetValue(GeneralSection, "IsA", "true"));
                }
                catch (Exception) { }
            }
        }
    }
}
