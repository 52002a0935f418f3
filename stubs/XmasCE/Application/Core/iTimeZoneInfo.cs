// Stand-in for the outside framework's XmasCE.Application.Core.iTimeZoneInfo: a time zone the user
// can pick, from the zones the system knows.
using System;
using System.Collections.Generic;

namespace XmasCE.Application.Core
{
    public class iTimeZoneInfo
    {
        private static List<iTimeZoneInfo> list;

        private iTimeZoneInfo(TimeZoneInfo zone)
        {
            Zone = zone;
        }

        public TimeZoneInfo Zone { get; private set; }
        public string Id { get { return Zone.Id; } }
        public string DisplayName { get { return Zone.DisplayName; } }

        /// <summary>The zone's offset from UTC in hours (without daylight saving).</summary>
        public double UtcOffset { get { return Zone.BaseUtcOffset.TotalHours; } }

        /// <summary>The system's zones, by offset.</summary>
        public static List<iTimeZoneInfo> TimeZoneInfoList
        {
            get
            {
                if (list == null)
                {
                    List<iTimeZoneInfo> zones = new List<iTimeZoneInfo>();
                    foreach (TimeZoneInfo zone in TimeZoneInfo.GetSystemTimeZones())
                        zones.Add(new iTimeZoneInfo(zone));
                    zones.Sort((a, b) => a.UtcOffset != b.UtcOffset ? a.UtcOffset.CompareTo(b.UtcOffset) : string.CompareOrdinal(a.Id, b.Id));
                    list = zones;
                }
                return list;
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
