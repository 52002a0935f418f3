/*
 * Describes one group in a group tree as a record that protobuf-net can serialize: its ID,
 * creation flag, name, level, parent ID, counts of child groups and tasks, and creation and update
 * times. Conversion to and from TGroup passes all nine values in the same order through the
 * constructors. The implicit operators map null to null, so a missing group stays missing in
 * either direction.
 */
using System;

using ProtoBuf;

using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Base;
using SOLVIZA.Module.Functions;
using SOLVIZA.Documenting.Instruments;
using SOLVIZA.Documenting.DataInterface.XFerFunction;
using SOLVIZA.Documenting.DataInterface.Instruments;

namespace SOLVIZA.Documenting.DataInterface
{
    [ProtoContractAttribute]
    public class DITGroup
    {

        private Guid _id;
        [ProtoMemberAttribute(1)]
        public Guid ID
        {
            get { return _id; }
            set { _id = value; }
        }

        private CreationFlag _creationFlag;
        [ProtoMemberAttribute(2)]
        public CreationFlag CreationFlag
        {
            get { return _creationFlag; }
            set { _creationFlag = value; }
        }

        private String _name;
        [ProtoMemberAttribute(3)]
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Level and ParentGroupID place the group in the tree; this class stores them as given and
        /// does not check them against each other.
        /// </summary>
        private ushort _level;
        [ProtoMemberAttribute(4)]
        public ushort Level
        {
            get { return _level; }
            set { _level = value; }
        }

        private Guid _parentGroupID;
        [ProtoMemberAttribute(5)]
        public Guid ParentGroupID
        {
            get { return _parentGroupID; }
            set { _parentGroupID = value; }
        }

        /// <summary>
        /// The child counts are values copied in, not counted from any collection here, so they
        /// change only when set.
        /// </summary>
        private int _childGroupCount;
        [ProtoMemberAttribute(6)]
        public int ChildGroupCount
        {
            get { return _childGroupCount; }
            set { _childGroupCount = value; }
        }

        private int _childTaskCount;
        [ProtoMemberAttribute(7)]
        public int ChildTaskCount
        {
            get { return _childTaskCount; }
            set { _childTaskCount = value; }
        }

        private DateTime _creationTime;
        [ProtoMemberAttribute(8)]
        public DateTime CreationTime
        {
            get { return _creationTime; }
            set { _creationTime = value; }
        }

        private DateTime _updateTime;
        [ProtoMemberAttribute(9)]
        public DateTime UpdateTime
        {
            get { return _updateTime; }
            set { _updateTime = value; }
        }

        public DITGroup() { }

        /// <summary>
        /// Arguments are assigned one to one. The delegating constructor and both operators pass
        /// values in this order, so adding a field means changing each of those call sites.
        /// </summary>
        public DITGroup(Guid id, CreationFlag creationFlag, String name, ushort level,
            Guid parentID, int childGroupCount, int childTaskCount, DateTime creationTime, DateTime updateTime)
        {
            ID = id;
            CreationFlag = creationFlag;
            Name = name;
            Level = level;
            ParentGroupID = parentID;
            ChildGroupCount = childGroupCount;
            ChildTaskCount = childTaskCount;
            CreationTime = creationTime;
            UpdateTime = updateTime;
        }

        /// <summary>
        /// Reads info directly, so it needs a non-null TGroup; the implicit operator below is the
        /// conversion that accepts null.
        /// </summary>
        public DITGroup(TGroup info)
            : this(info.ID, info.CreationFlag, info.Name, info.Level, info.ParentGroupID,
                  info.ChildGroupCount, info.ChildTaskCount, info.CreationTime, info.UpdateTime)
        {
        }

        /// <summary>
        /// A null DITGroup becomes a null TGroup; otherwise all nine values are copied into a new
        /// TGroup.
        /// </summary>
        public static implicit operator TGroup(DITGroup diInfo)
        {
            if (diInfo == null)
                return null;
            else
                return new TGroup(diInfo.ID, diInfo.CreationFlag, diInfo.Name, diInfo.Level, diInfo.ParentGroupID,
                diInfo.ChildGroupCount, diInfo.ChildTaskCount, diInfo.CreationTime, diInfo.UpdateTime);
        }

        public static implicit operator DITGroup(TGroup info)
        {
            if (info == null)
                return null;
            else
                return new DITGroup(info.ID, info.CreationFlag, info.Name, info.Level, info.ParentGroupID,
                  info.ChildGroupCount, info.ChildTaskCount, info.CreationTime, info.UpdateTime);
        }
    }
}
