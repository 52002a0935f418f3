/*
 * Persists the calibrator's chosen measure and source channel types in CalibratorSettings.Config
 * under section "General". The static constructor loads both values as integers, and the setters
 * write back only on change.
 */
using XmasCE.IO.Profile;
using SOLVIZA.Core;
using SOLVIZA.Module.Base;

namespace SOLVIZA.UI.Base
{
    /// <summary>
    /// 记录用户选择的通道
    /// </summary>
    public class CalibratorChannelSettings
    {
        private static iProfile _profile = null;
        /// <summary>
        /// Creates the profile on first access, so it is opened only when the constructor or a
        /// setter first touches it.
        /// </summary>
        private static iProfile Profile
        {
            get
            {
                if (_profile == null)
                {
                    _profile = new iProfile(string.Format("{0}/CalibratorSettings.Config", FilePath.Profiles_Config));
                }
                return _profile;
            }
        }

        private static readonly string General = "General";

        private static FunctionType _mChannelType = FunctionType.MK500;
        public static FunctionType MChannelType
        {
            get { return _mChannelType; }
            set
            {
                // Skips the profile write when the value is unchanged.
                if (_mChannelType == value) return;
                _mChannelType = value;
                // Stored as the enum's integer value, which the static constructor parses back.
                Profile.SetValue(General, "MChannelType", (int)value);
            }
        }

        private static FunctionType _sChannelType = FunctionType.ElectricS2;
        public static FunctionType SChannelType
        {
            get { return _sChannelType; }
            set
            {
                if (_sChannelType == value) return;
                _sChannelType = value;
                Profile.SetValue(General, "SChannelType", (int)value);
            }
        }

        static CalibratorChannelSettings()
        {
            // If reading or parsing throws, the exception is swallowed and the fields keep their
            // initializers, MK500 and ElectricS2. The string defaults passed to GetValue apply
            // when a key is absent.
            try
            {
                _mChannelType = (FunctionType)int.Parse(Profile.GetValue(General, "MChannelType", "1"));
                _sChannelType = (FunctionType)int.Parse(Profile.GetValue(General, "SChannelType", "21"));
            }
            catch { }
        }

    }

    public enum CalibraterChannelNo
    {
        Measure,
        Source
    }
    public enum MeterAndChannelCalibrationChannelNo
    {
        Channel
    }
}
