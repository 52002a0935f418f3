// Stand-in for the outside framework's XmasCE.Conversion.TextConverter (the members 020 adds):
// a float, such as a stored calibration point, as its double.
namespace XmasCE.Conversion
{
    public static partial class TextConverter
    {
        public static string Format(this float value, int decimals, bool isDecimalsTextFixed)
        {
            return Format((double)value, decimals, isDecimalsTextFixed);
        }
    }
}
