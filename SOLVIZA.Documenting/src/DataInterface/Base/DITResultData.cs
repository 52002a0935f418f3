/*
 * Holds one result's measurement data for protobuf storage: a single process-point list (field 1)
 * and an array of contact-point lists (field 2). The converting constructor builds it from a
 * TResultData, using explicit casts for each list.
 */
using SOLVIZA.Documenting.Base;
using ProtoBuf;

namespace SOLVIZA.Documenting.DataInterface.Base
{
    [ProtoContract]
    public class DITResultData
    {
         private DITResultProcessPointList _processPointList;
         [ProtoMember(1)]
         public DITResultProcessPointList ProcessPointList
        {
            get { return _processPointList; }
            set { _processPointList = value; }
        }
        
        private DITResultContactPointList[] _contactPointLists;

        /// <summary>
        /// With OverwriteList set, deserializing into an object that already has an array replaces
        /// it instead of appending to it.
        /// </summary>
        [ProtoMember(2, OverwriteList = true)]
        public DITResultContactPointList[] ContactPointLists
        {
            get { return _contactPointLists; }
            set { _contactPointLists = value; }
        }
    
        public DITResultData()
        { }

        public DITResultData(TResultData resultData)
        {
            // A null source list is not cast, so ProcessPointList stays null.
            if(resultData.ProcessPointList !=null)
                ProcessPointList = (DITResultProcessPointList)resultData.ProcessPointList;

            // A null or empty source leaves ContactPointLists null, so readers must handle null
            // and never get an empty array; three lists give a three-element array in the same
            // order.
            if (resultData.ContactPointLists != null && resultData.ContactPointLists.Count>0)
            {
                ContactPointLists = new DITResultContactPointList[resultData.ContactPointLists.Count];
                for (int i = 0; i < resultData.ContactPointLists.Count; i++)
                    ContactPointLists[i] = (DITResultContactPointList)resultData.ContactPointLists[i];
            }
        }
    }
}
