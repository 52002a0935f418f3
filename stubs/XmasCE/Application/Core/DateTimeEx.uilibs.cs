// Stand-in for the outside framework's XmasCE.Application.Core.DateTimeEx: its parts, made from and
// turned into a DateTime, and written in the user's date and time formats (021's date/time editors).
using System;

namespace XmasCE.Application.Core
{
    public partial class DateTimeEx
    {
        public DateTimeEx(int year, int month, int day, int hour, int minute, int second)
            : this(new DateTime(year, month, day, hour, minute, second))
        {
        }

        public int Year { get { return time.Year; } }
        public int Month { get { return time.Month; } }
        public int Day { get { return time.Day; } }
        public int Hour { get { return time.Hour; } }
        public int Minute { get { return time.Minute; } }
        public int Second { get { return time.Second; } }

        public static explicit operator DateTime(DateTimeEx time)
        {
            return time.time;
        }

        public string ToDateString()
        {
            return time.ToString(FinalDateFormat);
        }

        public string ToTimeString()
        {
            return time.ToString(TimeFormat);
        }
    }
}
