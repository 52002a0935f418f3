// Stand-in for the outside framework's DateTime extension (XmasCE.Application.Core): a date and
// time as DateTimeEx writes them.
using System;

namespace XmasCE.Application.Core
{
    public static class DateTimeExtensions
    {
        public static string ToDateTimeString(this DateTime time, string separator)
        {
            return DateTimeEx.ToDateTimeString(time, separator);
        }
    }
}
