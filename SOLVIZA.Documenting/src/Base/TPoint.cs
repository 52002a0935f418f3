/*
 * Wraps one set-point value together with its number of display decimals. A point is built from a
 * raw value and decimal count, from another point's SetValue, or from a stored data-interface
 * point's value and decimals. ToString formats the value through TextConverter with those
 * decimals.
 */
using XmasCE.Application.Core;
using XmasCE.Conversion;

namespace SOLVIZA.Documenting.Base
{
    public class TPoint
    {
        private TValue _setValue;
        public TValue SetValue
        {
            get { return _setValue; }
            set { _setValue = value; }
        }

        public TPoint(double value, int decimals)
            : this(new TValue(value, decimals))
        { }

        public TPoint(TPoint point)
            : this(point.SetValue)
        { }

        public TPoint(TValue setvalue)
        {
            SetValue = setvalue;
        }

        public override string ToString()
        {
            return TextConverter.Format(SetValue.Value, SetValue.Decimals, false);
        }

        public TPoint(SOLVIZA.Documenting.DataInterface.Base.DITPoint diPoint)
            : this(diPoint.SetValue, diPoint.SetValueDecimals)
        { }
    }
}
