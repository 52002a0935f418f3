// Stand-in for the outside framework's XmasCE.Conversion.TextConverter: numbers to display text
// and back (invariant culture), and comparisons that ignore the last bits of a double.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace XmasCE.Conversion
{
    public static partial class TextConverter
    {
        private const double Epsilon = 1e-9;
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>The value with the decimals; without isDecimalsTextFixed the trailing zeros go.
        /// NaN shows dashes, infinities the overload marks.</summary>
        public static string Format(this double value, int decimals, bool isDecimalsTextFixed)
        {
            if (double.IsNaN(value))
                return "--------";
            if (double.IsInfinity(value))
                return value > 0 ? "+OL" : "-OL";
            string text = Math.Round(value, Math.Max(0, Math.Min(15, decimals)), MidpointRounding.AwayFromZero).ToString("F" + Math.Max(0, decimals), Invariant);
            if (!isDecimalsTextFixed && text.IndexOf('.') >= 0)
                text = text.TrimEnd('0').TrimEnd('.');
            if (text.StartsWith("-") && text.Trim('-', '0', '.').Length == 0)
                text = text.Substring(1);
            return text;
        }

        public static string Format(this double value, int decimals)
        {
            return Format(value, decimals, true);
        }

        /// <summary>"lrv ~ urv", each with the decimals.</summary>
        public static string FormatRange(float lrv, float urv, int decimals)
        {
            return string.Format("{0} ~ {1}", Format(lrv, decimals, false), Format(urv, decimals, false));
        }

        /// <summary>"lrv ~ urv", each with as many decimals as the digits leave after its integer part.</summary>
        public static string FormatRange(int digits, float lrv, float urv)
        {
            int integer = Math.Max(Integerbits((long)Math.Abs(double.IsNaN(lrv) ? 0 : lrv)), Integerbits((long)Math.Abs(double.IsNaN(urv) ? 0 : urv)));
            return FormatRange(lrv, urv, Math.Max(0, digits - integer));
        }

        /// <summary>The count of digits of the integer (1 for 0).</summary>
        public static int Integerbits(long value)
        {
            return value.ToString(Invariant).TrimStart('-').Length;
        }

        /// <summary>-1, 0 or 1 as a is below, at or above b.</summary>
        public static int Compare(double a, double b)
        {
            return Compare(a, b, Epsilon, Epsilon);
        }

        /// <summary>-1 below b - lowTolerance, 1 above b + highTolerance, else 0.</summary>
        public static int Compare(double a, double b, double lowTolerance, double highTolerance)
        {
            if (a < b - lowTolerance)
                return -1;
            if (a > b + highTolerance)
                return 1;
            return 0;
        }

        public static bool IsEqual(double a, double b) { return Compare(a, b) == 0; }
        public static bool IsGreaterEqual(double a, double b) { return Compare(a, b) >= 0; }
        public static bool IsLessEqual(double a, double b) { return Compare(a, b) <= 0; }

        /// <summary>True where the value lies in the limits, each rounded to the decimals.</summary>
        public static bool IsValueInRange(this double value, double low, double high, int decimals)
        {
            return IsValueInRange(value, low, high, decimals, decimals);
        }

        public static bool IsValueInRange(double value, double low, double high, int lowDecimals, int highDecimals)
        {
            return IsGreaterEqual(value, Math.Round(low, Math.Max(0, Math.Min(15, lowDecimals))))
                && IsLessEqual(value, Math.Round(high, Math.Max(0, Math.Min(15, highDecimals))));
        }

        /// <summary>True for a decimal number, with or without an exponent: "4", "-0.5", "1.5E-3"
        /// (the range boxes parse what the keypad typed only where this holds).</summary>
        public static bool IsScienticNumber(string text)
        {
            return text != null && Regex.IsMatch(text.Trim(), @"^[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?$");
        }

        public static bool IsInteger(string text)
        {
            long value;
            return long.TryParse(text, NumberStyles.Integer, Invariant, out value);
        }

        /// <summary>A text that is no number gives NaN (the callers start from NaN and test it).</summary>
        public static bool TryParse(string text, out double value)
        {
            bool parsed = double.TryParse(text, NumberStyles.Float, Invariant, out value);
            if (!parsed) value = double.NaN;
            return parsed;
        }

        public static bool TryParse(string text, out float value)
        {
            bool parsed = float.TryParse(text, NumberStyles.Float, Invariant, out value);
            if (!parsed) value = float.NaN;
            return parsed;
        }

        public static bool TryParse(string text, out int value)
        {
            return int.TryParse(text, NumberStyles.Integer, Invariant, out value);
        }

        public static bool TryParse(string text, out uint value)
        {
            return uint.TryParse(text, NumberStyles.Integer, Invariant, out value);
        }

        public static bool TryParse(string text, out long value)
        {
            return long.TryParse(text, NumberStyles.Integer, Invariant, out value);
        }

        public static bool TryParse(string text, out short value)
        {
            return short.TryParse(text, NumberStyles.Integer, Invariant, out value);
        }

        public static bool TryParse(string text, out ushort value)
        {
            return ushort.TryParse(text, NumberStyles.Integer, Invariant, out value);
        }

        public static bool TryParse(string text, out byte value)
        {
            return byte.TryParse(text, NumberStyles.Integer, Invariant, out value);
        }

        /// <summary>"True"/"False" in any case, or "1"/"0".</summary>
        public static bool TryParse(string text, out bool value)
        {
            text = text == null ? null : text.Trim();
            if (text == "1" || text == "0")
            {
                value = text == "1";
                return true;
            }
            return bool.TryParse(text, out value);
        }

        public static bool TryParse(string text, out DateTime value)
        {
            return DateTime.TryParse(text, Invariant, DateTimeStyles.None, out value);
        }
    }
}
