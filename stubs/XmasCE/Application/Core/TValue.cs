// Stand-in for the outside framework's XmasCE.Application.Core.TValue: a number with the count of
// decimals it is shown with.
using System;
using System.Globalization;

namespace XmasCE.Application.Core
{
    public partial class TValue
    {
        public static readonly TValue Undefined = new TValue(double.NaN);

        public TValue(double value, int decimals)
        {
            Value = value;
            Decimals = decimals;
        }

        /// <summary>Decimals as many as the value holds to 15 significant digits.</summary>
        public TValue(double value)
            : this(value, CountDecimals(value.ToString("G15", CultureInfo.InvariantCulture)))
        {
        }

        public TValue(string text)
            : this(double.Parse(text, CultureInfo.InvariantCulture), CountDecimals(text))
        {
        }

        public double Value { get; set; }
        public int Decimals { get; set; }

        private static int CountDecimals(string text)
        {
            int dot = text.IndexOf('.');
            if (dot < 0 || text.IndexOfAny(new[] { 'E', 'e' }) >= 0)
                return 0;
            return text.Length - dot - 1;
        }

        public static implicit operator double(TValue value)
        {
            return value.Value;
        }

        /// <summary>The difference, shown with the larger count of decimals.</summary>
        public static TValue operator -(TValue a, TValue b)
        {
            return new TValue(a.Value - b.Value, Math.Max(a.Decimals, b.Decimals));
        }

        public override string ToString()
        {
            return double.IsNaN(Value) ? "--------" : Value.ToString("F" + Math.Max(0, Decimals), CultureInfo.InvariantCulture);
        }
    }
}
