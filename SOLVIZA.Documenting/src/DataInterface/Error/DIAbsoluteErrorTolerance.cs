/*
 * Represents an absolute error tolerance, a fixed value with its decimal count, for protobuf-net
 * serialization, while DITolerance holds the unit. It converts from AbsoluteErrorTolerance by
 * unpacking its value object, and back through ConvertToTolerance.
 */
using ProtoBuf;

using SOLVIZA.Documenting.Error;
using SOLVIZA.Documenting.DataInterface.Error;
using SOLVIZA.Module.ExternalModules;

namespace SOLVIZA.Documenting.DataInterface.Error
{
    [ProtoContract]
    public class DIAbsoluteErrorTolerance : DITolerance
    {
        private double _absoluteValue;
        private int _absoluteDecimals;

        [ProtoMember(1)]
        public double AbsoluteValue
        {
            get { return _absoluteValue; }
            set { _absoluteValue = value; }
        }

        [ProtoMember(2)]
        public int AbsoluteDecimals
        {
            get { return _absoluteDecimals; }
            set { _absoluteDecimals = value; }
        }

        public DIAbsoluteErrorTolerance() { }

        public DIAbsoluteErrorTolerance(double absolute, int absoluteDecimals, DIUnit unit)
            : base(unit)
        {
            AbsoluteValue = absolute;

            AbsoluteDecimals = absoluteDecimals;
        }

        /// <summary>
        /// The value object is split into Value and Decimals, and the tolerance unit is cast to
        /// DIUnit before the base stores it.
        /// </summary>
        public DIAbsoluteErrorTolerance(AbsoluteErrorTolerance info)
            : this(info.AbsoluteValue.Value, info.AbsoluteValue.Decimals, (DIUnit)info.ToleranceUnit)
        { }

        public override Tolerance ConvertToTolerance()
        {
            return new AbsoluteErrorTolerance(this);
        }
    }
}
