/*
 * Reads the expiry switch and five date slots from a sectioned profile into parallel arrays when
 * constructed, and writes them all back when SaveProfile is called. Entity creates one shared
 * instance on first use. Callers change array entries in place, then call SaveProfile. Dates use
 * yyyy-MM-dd in the invariant culture, and DateTime.MinValue marks an empty slot.
 */
using System;
using System.Globalization;
using XmasCE.IO.Profile;
using SOLVIZA.Core;

namespace SOLVIZA.Marketing.Authoriaztion
{
    /// <summary>
    /// The expiry settings: whether the check is on, and the five expiry dates, each with the date
    /// first set (old date) and whether it has been authorized. Kept in
    /// Profiles/Config/AuthorizationExpiration.config; changes are written by SaveProfile.
    /// </summary>
    public class AuthorizationExpirationSettingConfig
    {
        public const int Count = 5;
        private const string GeneralSection = "General";
        private const string DateFormat = "yyyy-MM-dd";

        private static AuthorizationExpirationSettingConfig entity;
        public static AuthorizationExpirationSettingConfig Entity
        {
            get
            {
                // Built on first access from the config file under FilePath.Profiles_Config; later
                // calls return the same instance.
                if (entity == null)
                    entity = new AuthorizationExpirationSettingConfig(new iProfile(string.Format("{0}/AuthorizationExpiration.config", FilePath.Profiles_Config)));
                return entity;
            }
        }

        private readonly iProfile profile;

        public bool Enable { get; set; }
        public DateTime[] Dates { get; private set; }
        public DateTime[] OldDates { get; private set; }
        public bool[] Authorized { get; private set; }

        public AuthorizationExpirationSettingConfig(iProfile profile)
        {
            this.profile = profile;
            // A missing key falls back to "1", so the check is on unless the profile holds exactly
            // "0".
            Enable = profile.GetValue(GeneralSection, "Enable", "1") != "0";
            Dates = new DateTime[Count];
            OldDates = new DateTime[Count];
            Authorized = new bool[Count];
            for (int i = 0; i < Count; i++)
            {
                // Slot i lives in section "Date" + i, giving Date0 to Date4.
                string section = "Date" + i;
                Dates[i] = ReadDate(section, "Date");
                OldDates[i] = ReadDate(section, "OldDate");
                // Only an exact "1" counts as authorized; a missing key or any other text is
                // false.
                Authorized[i] = profile.GetValue(section, "Authorized", "0") == "1";
            }
        }

        /// <summary>A date that is missing or unreadable is DateTime.MinValue: no date.</summary>
        private DateTime ReadDate(string section, string key)
        {
            DateTime date;
            // Text with a time part or another separator fails the exact format and becomes
            // MinValue, just like a missing key.
            return DateTime.TryParseExact(profile.GetValue(section, key, string.Empty), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.MinValue;
        }

        public void SaveProfile()
        {
            profile.SetValue(GeneralSection, "Enable", Enable ? "1" : "0");
            for (int i = 0; i < Count; i++)
            {
                string section = "Date" + i;
                // MinValue is written as empty text, which ReadDate turns back into MinValue, so
                // empty slots survive a save and reload.
                profile.SetValue(section, "Date", Dates[i] == DateTime.MinValue ? string.Empty : Dates[i].ToString(DateFormat, CultureInfo.InvariantCulture));
                profile.SetValue(section, "OldDate", OldDates[i] == DateTime.MinValue ? string.Empty : OldDates[i].ToString(DateFormat, CultureInfo.InvariantCulture));
                profile.SetValue(section, "Authorized", Authorized[i] ? "1" : "0");
            }
        }
    }
}
