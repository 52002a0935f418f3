/*
 * Keeps one system-wide setting, the maximum volume, in a static field backed by the System
 * section of the SOLVIZA.Configuration.Host profile. The static constructor loads it once, and the
 * setter writes changes back to the profile.
 */
using XmasCE.IO.Profile;
using XmasCE.OS;

namespace SOLVIZA.Core.Settings
{
    public class SOLVIZAConfiguration
    {
        private static iProfile _profile = null;

        private static iProfile Profile
        {
            get
            {
                if (_profile == null)
                    _profile = new iProfile(string.Format(@"{0}/SOLVIZA.Configuration.Host", FilePath.Profiles));

                return _profile;
            }
        }

        private static readonly string SystemConfiguratoinSection = "System";

        private const ushort VOLUME_MAX_DEFAULT = 65535;

        private static ushort _VolumeMax = VOLUME_MAX_DEFAULT;

        public static ushort VolumeMax
        {
            get { return _VolumeMax; }
            set
            {
                // Unlike SOLVIZAHost, the cache is updated first and only when the value changes. The
                // SetValue result is ignored.
                if (_VolumeMax != value)
                {
                    _VolumeMax = value;
                    Profile.SetValue(SystemConfiguratoinSection, "VolumeMax", _VolumeMax);
                }
            }
        }

        static SOLVIZAConfiguration()
        {
            try
            {
                // A failed parse is swallowed and the default 65535 stays. Examples are a
                // non-numeric value, or "70000", which overflows ushort.
                _VolumeMax = ushort.Parse(Profile.GetValue(SystemConfiguratoinSection, "VolumeMax", VOLUME_MAX_DEFAULT.ToString()));
            }
            catch { }
        }
    }
}
