/*
 * Carries one electric-test contact point, a measured value and its allowed lower and upper
 * limits, as a protobuf contract with field numbers 1 to 3. The implicit operators convert in both
 * directions to ElectricContactPoint, and each maps null to null.
 */
using SOLVIZA.Documenting.Base;
using ProtoBuf;

namespace SOLVIZA.Documenting.DataInterface.Base
{
    /// <summary>
    /// 电测结果接触点
    /// </summary>
    [ProtoContract]
    public class DIElectricContactPoint
    {
        /// <summary>
        /// 电测接触点接触值
        /// </summary>
        private double _contactValue;
        /// <summary>
        /// Protobuf field 1; the numbers 1 to 3 identify the values in stored data and must not be
        /// renumbered.
        /// </summary>
        [ProtoMember(1)]
        public double ContactValue
        {
            get { return _contactValue; }
            set { _contactValue = value; }
        }

        /// <summary>
        /// 电测接触点允许的下限值
        /// </summary>
        private double _contactLower;
        [ProtoMember(2)]
        public double ContactLower
        {
            get { return _contactLower; }
            set { _contactLower = value; }
        }

        /// <summary>
        /// 电测接触点允许的上限值
        /// </summary>
        private double _contactUpper;
        [ProtoMember(3)]
        public double ContactUpper
        {
            get { return _contactUpper; }
            set { _contactUpper = value; }
        }

        public DIElectricContactPoint()
        { }
        public DIElectricContactPoint(double value, double lower, double upper)
        {
            ContactValue = value;
            ContactLower = lower;
            ContactUpper = upper;
        }
        /// <summary>
        /// Copies the three values from an ElectricContactPoint by chaining to the value, lower,
        /// upper constructor; point must not be null here.
        /// </summary>
        public DIElectricContactPoint(ElectricContactPoint point):this(point.ContactValue, point.ContactLower, point.ContactUpper)
        {}
        
        public static implicit operator DIElectricContactPoint(ElectricContactPoint point)
        {
            // The null check lets a null ElectricContactPoint convert to null instead of throwing
            // in the copying constructor.
            if (point != null)
                return new DIElectricContactPoint(point);
            return null;
        }
        public static implicit operator ElectricContactPoint(DIElectricContactPoint diPoint)
        {
            // The reverse direction also maps null to null; the non-null case is built by an
            // ElectricContactPoint constructor that takes this type.
            if (diPoint != null)
                return new ElectricContactPoint(diPoint);
            return null;
        }
    }
}
