/*
 * Describes a segment between a lower and an upper bound, each with its own decimal count, plus a
 * unit, in a form that protobuf-net can serialize. It converts from SegmentInfo by unpacking both
 * bound objects and casting the unit. The implicit operators convert in both directions and map
 * null to null.
 */
using ProtoBuf;

using SOLVIZA.Documenting.Error;

namespace SOLVIZA.Documenting.DataInterface.Error
{
    [ProtoContract]
    public class DISegmentInfo
    {
        private double _lower;
        [ProtoMember(1)]
        public double Lower
        {
            get { return _lower; }
            set { _lower = value; }
        }

        private int _lowerDecimals;
        [ProtoMember(2)]
        public int LowerDecimals
        {
            get { return _lowerDecimals; }
            set { _lowerDecimals = value; }
        }

        private double _upper;
        [ProtoMember(3)]
        public double Upper
        {
            get { return _upper; }
            set { _upper = value; }
        }

        private int _upperDecimals;
        [ProtoMember(4)]
        public int UpperDecimals
        {
            get { return _upperDecimals; }
            set { _upperDecimals = value; }
        }

        /// <summary>
        /// The unit is kept as DIUnit, cast from SegmentInfo's unit on the way in.
        /// </summary>
        private DIUnit _unit;
        [ProtoMember(5)]
        public DIUnit Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        public DISegmentInfo() { }

        /// <summary>
        /// Bounds are stored as given; nothing here checks that Lower is at most Upper.
        /// </summary>
        public DISegmentInfo(double lower, int lowerDecimals, double upper, int upperDecimals, DIUnit unit)
        {
            Lower = lower;

            LowerDecimals = lowerDecimals;

            Upper = upper;

            UpperDecimals = upperDecimals;

            Unit = unit;
        }

        public DISegmentInfo(SegmentInfo info)
            : this(info.Lower.Value, info.Lower.Decimals, info.Upper.Value, info.Upper.Decimals, (DIUnit)info.SegmentUnit) { }

        /// <summary>
        /// These operators are the conversions that accept null; the DISegmentInfo(SegmentInfo)
        /// constructor reads its argument directly.
        /// </summary>
        public static implicit operator SegmentInfo(DISegmentInfo diInfo)
        {
            return diInfo == null ? null : new SegmentInfo(diInfo);
        }

        public static implicit operator DISegmentInfo(SegmentInfo info)
        {
            return info == null ? null : new DISegmentInfo(info);
        }
    }
}
