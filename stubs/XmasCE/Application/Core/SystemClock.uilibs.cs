// Stand-in for the outside framework's XmasCE.Application.Core.SystemClock (the members 021's date
// and time editors call): setting the clock and telling who listens. A program may not set this
// machine's clock, so the clock set here is kept as its difference from the machine's (Offset).
using System;

namespace XmasCE.Application.Core
{
    public delegate void OnDateTimeChangedHandler(object sender, DateTimeEx dt);

    public static partial class SystemClock
    {
        public static event OnDateTimeChangedHandler OnDateTimeChanged;

        /// <summary>How far the clock set by SetSystemTime is ahead of the machine's.</summary>
        public static TimeSpan Offset { get; private set; }

        public static bool SetSystemTime(DateTimeEx time)
        {
            Offset = (DateTime)time - DateTime.Now;
            OnDateTimeChangedHandler handler = OnDateTimeChanged;
            if (handler != null)
                handler(null, time);
            return true;
        }
    }
}
