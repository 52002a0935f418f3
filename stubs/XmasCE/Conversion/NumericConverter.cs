// Stand-in for the outside framework's XmasCE.Conversion.NumericConverter: a double as the float
// whose shortest text is the double's text rounded to float precision (0.1 stays 0.1, not 0.100000001).
using System.Globalization;

namespace XmasCE.Conversion
{
    public static class NumericConverter
    {
        public static float ConvertToFloat(this double value)
        {
            return float.Parse(value.ToString("G7", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        public static float DoubleToFloat(double value)
        {
            return ConvertToFloat(value);
        }
    }
}
