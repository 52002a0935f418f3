// Stand-in for the outside framework's XmasCE.Application.Core.TValue (members that the
// calibration tasks' error maths call, beside TValue.cs).
namespace XmasCE.Application.Core
{
    public partial class TValue
    {
        public bool IsNaN
        {
            get { return double.IsNaN(Value); }
        }

        public double ToDouble()
        {
            return Value;
        }

        /// <summary>Decimals as many as the value's shortest text holds.</summary>
        public static implicit operator TValue(double value)
        {
            return new TValue(value);
        }
    }
}
