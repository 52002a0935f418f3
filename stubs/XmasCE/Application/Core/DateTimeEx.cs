// Stand-in for the outside framework's XmasCE.Application.Core.DateTimeEx: the date format, date
// separator and 12/24-hour clock the user picks, kept in the settings profile.
using System;
using XmasCE.IO.Profile;

namespace XmasCE.Application.Core
{
    public partial class DateTimeEx
    {
        private const string Section = "DateTime";

        /// <summary>Formats with a space where the separator goes.</summary>
        public static readonly string[] DateFormats = { "yyyy MM dd", "MM dd yyyy", "dd MM yyyy" };
        public static readonly char[] DateSeparators = { '-', '/', '.' };

        private static string dateFormat = DateFormats[0];
        private static char dateSeparator = DateSeparators[0];
        private static bool is24HourFormat = true;
        private static iProfile profile;

        /// <summary>Where the choices are kept; setting it reads them.</summary>
        public static iProfile Profile
        {
            get { return profile; }
            set
            {
                profile = value;
                if (profile == null)
                    return;
                string format = profile.GetValue(Section, "DateFormat", dateFormat);
                if (Array.IndexOf(DateFormats, format) >= 0)
                    dateFormat = format;
                string separator = profile.GetValue(Section, "DateSeparator", dateSeparator.ToString());
                if (separator.Length == 1 && Array.IndexOf(DateSeparators, separator[0]) >= 0)
                    dateSeparator = separator[0];
                is24HourFormat = profile.GetValue(Section, "Is24HourFormat", is24HourFormat ? "1" : "0") != "0";
            }
        }

        /// <summary>The time in the zone the user picked (TimeZoneEx), else the system's local time.</summary>
        public static DateTime Now
        {
            get
            {
                iTimeZoneInfo zone = TimeZoneEx.Applied ? TimeZoneEx.SystemTimeZone : null;
                return zone == null ? DateTime.Now : TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, zone.Zone);
            }
        }

        public static string DateFormat
        {
            get { return dateFormat; }
            set { dateFormat = value; Save("DateFormat", value); }
        }

        public static char DateSeparator
        {
            get { return dateSeparator; }
            set { dateSeparator = value; Save("DateSeparator", value.ToString()); }
        }

        public static bool Is24HourFormat
        {
            get { return is24HourFormat; }
            set { is24HourFormat = value; Save("Is24HourFormat", value ? "1" : "0"); }
        }

        /// <summary>The date format with the chosen separator, such as "yyyy-MM-dd".</summary>
        public static string FinalDateFormat
        {
            get { return dateFormat.Replace(' ', dateSeparator); }
        }

        public static string TimeFormat
        {
            get { return is24HourFormat ? "HH:mm:ss" : "hh:mm:ss tt"; }
        }

        /// <summary>The date, then the separator, then the time.</summary>
        public static string ToDateTimeString(DateTime time, string separator)
        {
            return time.ToString(FinalDateFormat) + separator + time.ToString(TimeFormat);
        }

        private static void Save(string key, string value)
        {
            if (profile != null)
                profile.SetValue(Section, key, value);
        }
    }
}
