// Stand-in for the outside framework's XmasCE.Conversion.FormatConverter: a fraction as a
// percentage text (0.456 gives "46%").
using System;
using System.Globalization;

namespace XmasCE.Conversion
{
    public static class FormatConverter
    {
        public static string ToPercentage(double fraction)
        {
            return Math.Round(fraction * 100, MidpointRounding.AwayFromZero).ToString("0", CultureInfo.InvariantCulture) + "%";
        }
    }
}
