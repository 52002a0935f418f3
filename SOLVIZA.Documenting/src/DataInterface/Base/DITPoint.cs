/*
 * Data-interface form of a set point: a double value with its decimal count, serialized by
 * protobuf-net and converted to and from TPoint through implicit operators. The TPoint side is
 * flattened into the two fields here. Result-point subtypes are carried under protobuf-net subtype
 * tag 500.
 */
using ProtoBuf;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.Common;
namespace SOLVIZA.Documenting.DataInterface.Base
{
    [ProtoContract]
    [ProtoInclude(500, typeof(DITResultPoint))]
    public class DITPoint
    {
        #region Member
        private double _setValue;
        private int _setValueDecimals;
        #endregion

        #region Property
        /// <summary>
        /// IsRequired makes protobuf-net write this value even when it is 0, so the field is
        /// present in every serialized point.
        /// </summary>
        [ProtoMember(1, IsRequired = true)]
        public double SetValue
        {
            get { return _setValue; }
            set { _setValue = value; }
        }

        [ProtoMember(2, IsRequired = true)]
        public int SetValueDecimals
        {
            get { return _setValueDecimals; }
            set { _setValueDecimals = value; }
        }
        #endregion

        #region Constructor
        public DITPoint()
        { }

        public DITPoint(double value, int decimals)
        {
            SetValue = value;
            SetValueDecimals = decimals;
        }

        /// <summary>
        /// Reads point.SetValue without a null check; the implicit operator below returns null
        /// before this constructor is reached.
        /// </summary>
        public DITPoint(TPoint point)
            : this(point.SetValue.Value, point.SetValue.Decimals)
        {}
        #endregion

        /// <summary>
        /// Null maps to null, so on this path the constructor only ever receives a non-null TPoint.
        /// </summary>
        public static implicit operator DITPoint(TPoint point)
        {
            return point == null ? null : new DITPoint(point);
        }

        public static implicit operator TPoint(DITPoint diPoint)
        {
            return diPoint == null ? null : new TPoint(diPoint);
        }
    }
}
