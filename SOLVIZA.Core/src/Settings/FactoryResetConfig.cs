using XmasCE.IO.Profile;

namespace SOLVIZA.Core.Settings
{
    /// <summary>
    /// The factory reset asked for, kept in FactoryReset.config until the next start carries it
    /// out. A reset by the maker's password keeps the maker's data (ManufactureReset false); one
    /// by the engineer's or the user's password resets that too.
    /// </summary>
    public static class FactoryResetConfig
    {
        private const string GeneralSection = "General";
        private static readonly iProfile Profile = new iProfile(string.Format("{0}/FactoryReset.config", FilePath.Profiles_Config));

        public static bool FactoryReset
        {
            get { return Profile.GetValue(GeneralSection, "FactoryReset", "False") == bool.TrueString; }
            set { Profile.SetValue(GeneralSection, "FactoryReset", value.ToString()); }
        }

        public static bool ManufactureReset
        {
            get { return Profile.GetValue(GeneralSection, "ManufactureReset", "False") == bool.TrueString; }
            set { Profile.SetValue(GeneralSection, "ManufactureReset", value.ToString()); }
        }

        /// <summary>
        /// Asks for the reset with the password that was entered (already checked).
        /// </summary>
        public static void SetFactoryResetConfig(string password)
        {
            ManufactureReset = password != AuthorityManager.FacturerAdminPassword;
            FactoryReset = true;
        }
    }
}
