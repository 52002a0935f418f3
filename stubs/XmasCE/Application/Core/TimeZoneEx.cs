// Stand-in for the outside framework's XmasCE.Application.Core.TimeZoneEx: the time zone the user
// picked, kept in the settings profile; DateTimeEx.Now shows the time in it.
using XmasCE.IO.Profile;

namespace XmasCE.Application.Core
{
    public static class TimeZoneEx
    {
        private const string Section = "DateTime";
        private static iProfile profile;

        /// <summary>Null until a zone is picked or read: the system's own zone then applies.</summary>
        public static iTimeZoneInfo SystemTimeZone { get; set; }

        /// <summary>Reads the zone from the profile; with apply, DateTimeEx.Now follows it.</summary>
        public static void Initialize(iProfile settings, bool apply)
        {
            profile = settings;
            string id = profile == null ? null : profile.GetValue(Section, "TimeZone", null);
            SystemTimeZone = id == null ? null : iTimeZoneInfo.TimeZoneInfoList.Find(z => z.Id == id);
            Applied = apply;
        }

        internal static bool Applied { get; private set; }

        public static bool SaveProfile()
        {
            return profile != null && SystemTimeZone != null && profile.SetValue(Section, "TimeZone", SystemTimeZone.Id);
        }
    }
}
