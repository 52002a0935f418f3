// Stand-in for the outside framework's XmasCE.Application.Core.DateTimeEx (a point in time, as a
// switch action keeps it, beside DateTimeEx.cs).
using System;

namespace XmasCE.Application.Core
{
    public partial class DateTimeEx
    {
        private readonly DateTime time;

        public DateTimeEx(DateTime time)
        {
            this.time = time;
        }

        public static implicit operator DateTimeEx(DateTime time)
        {
            return new DateTimeEx(time);
        }

        /// <summary>The date in the user's format and the time.</summary>
        public string ToLongDateTimeString()
        {
            return ToDateTimeString(time, " ");
        }
    }
}
