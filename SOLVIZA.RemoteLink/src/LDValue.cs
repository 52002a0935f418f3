/*
 * Numeric reading with a unit id and formatting hints. The first three fields are IsRequired, so
 * protobuf-net writes them even when zero, while Digits is left out when it is zero.
 */
using ProtoBuf;

namespace SOLVIZA.RemoteLink
{
    [ProtoContract]
    public class LDValue
    {
        [ProtoMember(1, IsRequired = true)]
        public double Value { get; set; }

        [ProtoMember(2, IsRequired = true)]
        public int UnitId { get; set; }

        [ProtoMember(3, IsRequired = true)]
        public int Value_Decimal { set; get; }

        [ProtoMember(4)]
        public int Digits { set; get; }
    }
}
