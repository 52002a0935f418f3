/*
 * Wraps a list of process points as a protobuf contract under field 1. The converting constructor
 * fills it from a TResultProcessPointList through that list's ConvertToDIResultPoints method.
 */
using SOLVIZA.Documenting.Base;
using SOLVIZA.Documenting.DataAccess;
using ProtoBuf;
using System.Collections.Generic;

namespace SOLVIZA.Documenting.DataInterface.Base
{
    [ProtoContract]
    public class DITResultProcessPointList
    {
        private List<DITResultProcessPoint> _ResultPoints;
        [ProtoMember(1)]
        public List<DITResultProcessPoint> ResultPoints
        {
            get { return _ResultPoints; }
            set { _ResultPoints = value; }
        }

        public DITResultProcessPointList()
        { }
        public DITResultProcessPointList(TResultProcessPointList resultPointList)
        {
            // resultPointList must not be null; the whole list is replaced with whatever
            // ConvertToDIResultPoints returns.
            ResultPoints = resultPointList.ConvertToDIResultPoints();
        }
    }
}
