/*
 * Protobuf contract wrapping a list of DITResultContactPoint. The parameterless constructor serves
 * deserialization, and the other fills the list from a TResultContactPointList through its
 * ConvertToDIResultPoints.
 */
using SOLVIZA.Documenting.Base;
using ProtoBuf;
using System.Collections.Generic;

namespace SOLVIZA.Documenting.DataInterface.Base
{
    [ProtoContract]
    public class DITResultContactPointList
    {
        private List<DITResultContactPoint> _ResultPoints;
        [ProtoMember(1, IsRequired = true)]
        public List<DITResultContactPoint> ResultPoints
        {
            get { return _ResultPoints; }
            set { _ResultPoints = value; }
        }

        public DITResultContactPointList()
        {
        }

        public DITResultContactPointList(TResultContactPointList resultPointList)
        {
            ResultPoints = resultPointList.ConvertToDIResultPoints();
        }
    }
}
