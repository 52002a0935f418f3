/*
 * Holds static lower and upper limit pairs for voltage, millivolt, milliamp, frequency, pulse, TC
 * and RTD channels, stored under "GeneralSection" of ChannelOverRangeLimit.Config. The static
 * constructor loads each pair lower first, then upper, through private setters. Each setter
 * accepts a value only between its hard bound and its partner limit, and it changes the field only
 * when the profile write reports success. Because a setter checks against the partner's current
 * value, the load order decides which stored values survive. A missing or unparseable key falls
 * back to the default, which the setter also writes back to the file.
 */
using System;
using XmasCE.IO.Profile;
using XmasCE.OS;
using XmasCE.Conversion;

namespace SOLVIZA.Core.Settings
{
    public class ChannelOverRangeLimitConfig
    {
        /// <summary>
        /// Section holding every key in this file.
        /// </summary>
        private static readonly string GeneralSection = "GeneralSection";

        /// <summary>
        /// Each initializer equals the hard bound that its setter enforces and the fallback that
        /// the static constructor uses.
        /// </summary>
        private static double _EM_V_LRV = -31D;//电压通道标准量程的最低限制(下限)
        private static double _EM_V_URV = 31D;//电压通道标准量程的最高限制(上限)
        private static double _EM_mV_LRV = -310D;
        private static double _EM_mV_URV = 310D;
        private static double _EM_mA_LRV = -31D;
        private static double _EM_mA_URV = 31D;
        private static double _EM_Hz_LRV = 0D;
        private static double _EM_Hz_URV = 50050D;
        private static double _EM_Pulse_LRV = 0D;
        private static double _EM_Pulse_URV = 9999999D;
        private static double _TM_TC_LRV = -15D;
        private static double _TM_TC_URV = 80D;
        private static double _TM_RTD_LRV = -1D;
        private static double _TM_RTD400_URV = 410D;
        private static double _TM_RTD4K_URV = 4100D;

        /// <summary>
        /// Created on first use of Profile, which the static constructor triggers.
        /// </summary>
        private static iProfile _profile = null;

        private static iProfile Profile
        {
            get
            {
                if (_profile == null)
                    _profile = new iProfile(string.Format("{0}/{1}", FilePath.Profiles_Config, "ChannelOverRangeLimit.Config"));

                return _profile;
            }
        }

        /// <summary>
        /// 电压通道标准量程的最低限制(下限)
        /// </summary>
        public static double EM_V_LRV
        {
            get
            {
                return _EM_V_LRV;
            }
            private set
            {
                // Accepts -31 up to the current upper value. For example, with the upper value at
                // 31, -40 is rejected and 5 is accepted.
                if (value >= -31D && value <= _EM_V_URV)
                {
                    // A failed profile write leaves the old value in memory, so memory and file
                    // stay in step.
                    if (Profile.SetValue(GeneralSection, "EM_V_LRV", value))
                    {
                        _EM_V_LRV = value;
                    }
                }
            }
        }

        /// <summary>
        /// 电压通道标准量程的最高限制(上限)
        /// </summary>
        public static double EM_V_URV
        {
            get
            {
                return _EM_V_URV;
            }
            private set
            {
                // Accepts from the current lower value up to 31. For example, with the lower value
                // at -31, 20 is accepted and 40 is rejected.
                if (value >= EM_V_LRV && value <= 31D)
                {
                    if (Profile.SetValue(GeneralSection, "EM_V_URV", value))
                    {
                        _EM_V_URV = value;
                    }
                }
            }
        }

        public static double EM_mV_LRV
        {
            get
            {
                return _EM_mV_LRV;
            }
            private set
            {
                // Same shape with bounds ten times wider: -310 is accepted and -310.5 is rejected.
                if (value >= -310D && value <= EM_mV_URV)
                {
                    if (Profile.SetValue(GeneralSection, "EM_mV_LRV", value))
                    {
                        _EM_mV_LRV = value;
                    }
                }
            }
        }

        public static double EM_mV_URV
        {
            get
            {
                return _EM_mV_URV;
            }
            private set
            {
                // An upper value below the current millivolt lower value is refused and keeps the
                // previous upper value.
                if (value >= EM_mV_LRV && value <= 310D)
                {
                    if (Profile.SetValue(GeneralSection, "EM_mV_URV", value))
                    {
                        _EM_mV_URV = value;
                    }
                }
            }
        }

        public static double EM_mA_LRV
        {
            get
            {
                return _EM_mA_LRV;
            }
            private set
            {
                // The bounds are the same as the voltage pair but stored under their own key.
                if (value >= -31D && value <= EM_mA_URV)
                {
                    if (Profile.SetValue(GeneralSection, "EM_mA_LRV", value))
                    {
                        _EM_mA_LRV = value;
                    }
                }
            }
        }

        public static double EM_mA_URV
        {
            get
            {
                return _EM_mA_URV;
            }
            private set
            {
                if (value >= EM_mA_LRV && value <= 31D)
                {
                    if (Profile.SetValue(GeneralSection, "EM_mA_URV", value))
                    {
                        _EM_mA_URV = value;
                    }
                }
            }
        }

        public static double EM_Hz_LRV
        {
            get
            {
                return _EM_Hz_LRV;
            }
            private set
            {
                // Negative frequencies are refused; 0 is the floor.
                if (value >= 0D && value <= EM_Hz_URV)
                {
                    if (Profile.SetValue(GeneralSection, "EM_Hz_LRV", value))
                    {
                        _EM_Hz_LRV = value;
                    }
                }
            }
        }

        public static double EM_Hz_URV
        {
            get
            {
                return _EM_Hz_URV;
            }
            private set
            {
                // Accepts up to 50050; for example, 50050.5 is rejected.
                if (value >= EM_Hz_LRV && value <= 50050D)
                {
                    if (Profile.SetValue(GeneralSection, "EM_Hz_URV", value))
                    {
                        _EM_Hz_URV = value;
                    }
                }
            }
        }

        public static double EM_Pulse_LRV
        {
            get
            {
                return _EM_Pulse_LRV;
            }
            private set
            {
                // Negative pulse counts are refused, as is any value above the current pulse upper
                // value.
                if (value >= 0D && value <= EM_Pulse_URV)
                {
                    if (Profile.SetValue(GeneralSection, "EM_Pulse_LRV", value))
                    {
                        _EM_Pulse_LRV = value;
                    }
                }
            }
        }

        public static double EM_Pulse_URV
        {
            get
            {
                return _EM_Pulse_URV;
            }
            private set
            {
                // The ceiling is 9999999, and a lower value above it can never be stored.
                if (value >= EM_Pulse_LRV && value <= 9999999D)
                {
                    if (Profile.SetValue(GeneralSection, "EM_Pulse_URV", value))
                    {
                        _EM_Pulse_URV = value;
                    }
                }
            }
        }

        public static double TM_TC_LRV
        {
            get
            {
                return _TM_TC_LRV;
            }
            private set
            {
                // Accepts -15 up to the current TC upper value, which starts at 80.
                if (value >= -15D && value <= TM_TC_URV)
                {
                    if (Profile.SetValue(GeneralSection, "TM_TC_LRV", value))
                    {
                        _TM_TC_LRV = value;
                    }
                }
            }
        }

        public static double TM_TC_URV
        {
            get
            {
                return _TM_TC_URV;
            }
            private set
            {
                // Accepts up to 80 and not below the current TC lower value.
                if (value >= TM_TC_LRV && value <= 80D)
                {
                    if (Profile.SetValue(GeneralSection, "TM_TC_URV", value))
                    {
                        _TM_TC_URV = value;
                    }
                }
            }
        }

        public static double TM_RTD_LRV
        {
            get
            {
                return _TM_RTD_LRV;
            }
            private set
            {
                // The RTD lower value is checked only against TM_RTD400_URV, although TM_RTD4K_URV
                // also depends on it. For example, 500 is rejected while the 400-range upper value
                // is 410.
                if (value >= -1D && value <= TM_RTD400_URV)
                {
                    if (Profile.SetValue(GeneralSection, "TM_RTD_LRV", value))
                    {
                        _TM_RTD_LRV = value;
                    }
                }
            }
        }

        public static double TM_RTD400_URV
        {
            get
            {
                return _TM_RTD400_URV;
            }
            private set
            {
                // Accepts up to 410 and not below the shared RTD lower value.
                if (value >= TM_RTD_LRV && value <= 410D)
                {
                    if (Profile.SetValue(GeneralSection, "TM_RTD400_URV", value))
                    {
                        _TM_RTD400_URV = value;
                    }
                }
            }
        }

        public static double TM_RTD4K_URV
        {
            get
            {
                return _TM_RTD4K_URV;
            }
            private set
            {
                // Shares TM_RTD_LRV with the 400-range pair and accepts up to 4100.
                if (value >= TM_RTD_LRV && value <= 4100D)
                {
                    if (Profile.SetValue(GeneralSection, "TM_RTD4K_URV", value))
                    {
                        _TM_RTD4K_URV = value;
                    }
                }
            }
        }

        static ChannelOverRangeLimitConfig()
        {
            // At design time no file is read and the initializers stay.
            if (!Utility.IsDesignTime)
            {
                // An exception skips every key after the failing one; those keep their
                // initializers.
                try
                {
                    double value;
                    // Loading the lower value first checks it against the default upper value, not
                    // the stored one.
                    if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "EM_V_LRV"), out value))
                        EM_V_LRV = value;
                    else
                        EM_V_LRV = -31D;
                    // Example: a stored lower value of 5 with a stored upper value of 3 keeps 5,
                    // then rejects 3, so the upper value stays 31.
                    if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "EM_V_URV"), out value))
                        EM_V_URV = value;
                    else
                        EM_V_URV = 31D;
                    if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "EM_mV_LRV"), out value))
                        EM_mV_LRV = value;
                    else
                        EM_mV_LRV = -310D;
                    if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "EM_mV_URV"), out value))
                        EM_mV_URV = value;
                    else
                        EM_mV_URV = 310D;
                    if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "EM_mA_LRV"), out value))
                        EM_mA_LRV = value;
                    else
                        EM_mA_LRV = -31D;
                    if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "EM_mA_URV"), out value))
                        EM_mA_URV = value;
                    else
                        EM_mA_URV = 31D;
                    if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "EM_Hz_LRV"), out value))
                        EM_Hz_LRV = value;
                    else
                        EM_Hz_LRV = 0D;
                    if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "EM_Hz_URV"), out value))
                        EM_Hz_URV = value;
                    else
                        EM_Hz_URV = 50050D;
                    if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "EM_Pulse_LRV"), out value))
                        EM_Pulse_LRV = value;
                    else
                        EM_Pulse_LRV = 0D;
                    if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "EM_Pulse_URV"), out value))
                        EM_Pulse_URV = value;
                    else
                        EM_Pulse_URV = 9999999D;
                    if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "TM_TC_LRV"), out value))
                        TM_TC_LRV = value;
                    else
                        TM_TC_LRV = -15D;
                    if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "TM_TC_URV"), out value))
                        TM_TC_URV = value;
                    else
                        TM_TC_URV = 80D;
                    // The RTD lower value is loaded before both upper values, so it is checked
                    // against the default 410. For example, a stored 420 is refused even when the
                    // file's TM_RTD400_URV is 450.
                    if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "TM_RTD_LRV"), out value))
                        TM_RTD_LRV = value;
                    else
                        TM_RTD_LRV = -1D;
                    if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "TM_RTD400_URV"), out value))
                        TM_RTD400_URV = value;
                    else
                        TM_RTD400_URV = 410D;
                    if (TextConverter.TryParse(Profile.GetValue(GeneralSection, "TM_RTD4K_URV"), out value))
                        TM_RTD4K_URV = value;
                    else
                        TM_RTD4K_URV = 4100D;
                }
                catch (Exception) { }
            }
        }
    }
}
