// Stand-in for the outside framework's XmasCE.Conversion.TextConverter: the member that 022's
// pressure settings form calls with a double.
namespace XmasCE.Conversion
{
    public static partial class TextConverter
    {
        /// <summary>The count of digits of the value's integer part.</summary>
        public static int Integerbits(double value)
        {
            return Integerbits((long)value);
        }
    }
}
