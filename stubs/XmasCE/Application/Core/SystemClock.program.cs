// Stand-in for the outside framework's XmasCE.Application.Core.SystemClock (the members the program
// calls at start and exit): the clock ticks OnDateTimeChanged once a second. This machine's clock
// stands for the device's real-time clock, so the RTC handlers are kept but not needed to read it.
using System;
using System.Threading;
using XmasCE.OS;

namespace XmasCE.Application.Core
{
    public static partial class SystemClock
    {
        public delegate bool RTCGetTimeHandler(out SYSTEMTIME time);
        public delegate bool RTCSetTimeHandler(SYSTEMTIME time);

        private static Timer _Ticker = null;

        public static void InitializeSystemTime(RTCGetTimeHandler getTime, RTCSetTimeHandler setTime)
        {
            Stop();
            _Ticker = new Timer(delegate
            {
                OnDateTimeChangedHandler handler = OnDateTimeChanged;
                if (handler != null)
                    handler(null, DateTimeEx.Now);
            }, null, 1000, 1000);
        }

        public static void Stop()
        {
            if (_Ticker != null)
            {
                _Ticker.Dispose();
                _Ticker = null;
            }
        }
    }
}
