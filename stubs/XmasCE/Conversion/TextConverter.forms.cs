// Stand-in for the outside framework's XmasCE.Conversion.TextConverter: the member that the
// Windows.Forms controls call besides those in TextConverter.cs (joined by the lead).
namespace XmasCE.Conversion
{
    public static partial class TextConverter
    {
        /// <summary>The value with the decimals, right-aligned in a field of digits characters.</summary>
        public static string Format(double value, int digits, int decimals)
        {
            return Format(value, decimals, true).PadLeft(digits);
        }
    }
}
