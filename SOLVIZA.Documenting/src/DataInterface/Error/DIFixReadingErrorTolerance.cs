/*
 * Serializable form of a fixed-reading error tolerance. The fixed value and the parameter value
 * are each stored as a double plus a decimal count, and the DITolerance base keeps the unit.
 */
using SOLVIZA.Module.Common;
using XmasCE.Application.Core;
using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.DataInterface.Error;
using ProtoBuf;

namespace SOLVIZA.Documenting.DataInterface.Error
{
    [ProtoContract]
    public class DIFixReadingErrorTolerance : DITolerance
    {
        double _fixedValue;
        int _fixedValueDecimal;
        double _paramValue;
        int _paramValueDecimal;

        [ProtoMember(1)]
        public double FixedValue { get { return _fixedValue; } set { _fixedValue = value; } }
        [ProtoMember(2)]
        public int FixedValueDecimal { get { return _fixedValueDecimal; } set { _fixedValueDecimal = value; } }
        [ProtoMember(3)]
        public double ParamValue { get { return _paramValue; } set { _paramValue = value; } }
        [ProtoMember(4)]
        public int ParamValueDecimal { get { return _paramValueDecimal; } set { _paramValueDecimal = value; } }

        public DIFixReadingErrorTolerance()
        {
        }
        public DIFixReadingErrorTolerance(double fix, int fixDecimal, double param, int paramDecimal, DIUnit unit)
            : base(unit)
        {
            FixedValue = fix;
            FixedValueDecimal = fixDecimal;
            ParamValue = param;
            ParamValueDecimal = paramDecimal;
        }
        /// <summary>
        /// Splits each TValue of the domain object into its Value and Decimals and casts the
        /// tolerance unit to DIUnit.
        /// </summary>
        public DIFixReadingErrorTolerance(FixReadingErrorTolerance info)
            : this(info.FixedValue.Value, info.FixedValue.Decimals, info.ParamValue.Value, info.ParamValue.Decimals, (DIUnit)info.ToleranceUnit)
        {
        }

        /// <summary>
        /// Rebuilds a FixReadingErrorTolerance from these fields, the reverse of the constructor
        /// above.
        /// </summary>
        public override Tolerance ConvertToTolerance()
        {
            return new FixReadingErrorTolerance(this);
        }
    }
}
