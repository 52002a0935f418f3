/*
 * Group node in the document tree. It records its own ID, name, nesting level, parent group ID,
 * child group and task counts and two timestamps, and exposes them to generic document lists
 * through the IDocumentItem members. The short constructors generate a new ID and stamp both times
 * with the current local time, while the full constructor takes every value as given. A static
 * RootGroup sits at the top of the tree.
 */
using System;

using SOLVIZA.Documenting.Common;

namespace SOLVIZA.Documenting
{
    public class TGroup : IDocumentItem
    {
        private Guid _id;
        private CreationFlag _creationFlag;
        private string _name;
        private UInt16 _level;
        private Guid _parentGroupID;
        private int _childGroupCount;
        private int _childTaskCount;
        private DateTime _creationTime;
        private DateTime _updateTime;

        #region interface IDocumentItem implement

        public Guid ItemID
        {
            get { return ID; }
        }

        public string ItemName
        {
            get { return Name; }
        }

        /// <summary>
        /// Always Group, independent of the instance.
        /// </summary>
        public InstrumentCategory ItemCategory
        {
            get { return InstrumentCategory.Group; }
        }

        public DateTime ItemCreationTime
        {
            get { return CreationTime; }
        }

        /// <summary>
        /// Groups carry no serial number, so the item view always gets an empty string.
        /// </summary>
        public string ItemSN
        {
            get { return string.Empty; }
        }

        public int ItemChildTaskCount
        {
            get { return ChildTaskCount; }
        }

        public int ItemChildGroupCount
        {
            get { return ChildGroupCount; }
        }

        #endregion

        #region properties

        public Guid ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public CreationFlag CreationFlag
        {
            get { return _creationFlag; }
            set { _creationFlag = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public UInt16 Level
        {
            get { return _level; }
            set { _level = value; }
        }

        public Guid ParentGroupID
        {
            get { return _parentGroupID; }
            set { _parentGroupID = value; }
        }

        /// <summary>
        /// Stored counts only; nothing in this class updates them when children are added or
        /// removed.
        /// </summary>
        public int ChildGroupCount
        {
            get { return _childGroupCount; }
            set { _childGroupCount = value; }
        }

        public int ChildTaskCount
        {
            get { return _childTaskCount; }
            set { _childTaskCount = value; }
        }

        public DateTime CreationTime
        {
            get { return _creationTime; }
            set { _creationTime = value; }
        }

        public DateTime UpdateTime
        {
            get { return _updateTime; }
            set { _updateTime = value; }
        }

        #endregion

        #region constructor
        /// <summary>
        /// 创建时，自动生成GUID和创建时间
        /// </summary>
        public TGroup(string name, UInt16 level, Guid parentID)
            : this(Guid.NewGuid(), CreationFlag.Local, name, level, parentID, 0, 0, DateTime.Now, DateTime.Now)
        {
        }

        /// <summary>
        /// Same as the constructor above, except that the caller chooses the creation flag instead
        /// of Local.
        /// </summary>
        public TGroup(string name, CreationFlag creationFlag, UInt16 level, Guid parentID)
            : this(Guid.NewGuid(), creationFlag, name, level, parentID, 0, 0, DateTime.Now, DateTime.Now)
        {
        }

        public TGroup(Guid id, CreationFlag creationFlag, string name, UInt16 level, Guid parentID, 
            int childGroupCount, int childTaskCount, DateTime creationTime, DateTime updateTime)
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

        #endregion

        #region Static members

        /// <summary>
        /// Uses Guid.Empty for both its own ID and its parent ID, level 0, and DateTime.MinValue
        /// for both times.
        /// </summary>
        public static TGroup RootGroup = new TGroup(Guid.Empty, CreationFlag.Local, "Root", (UInt16)0, Guid.Empty, 0, 0, DateTime.MinValue, DateTime.MinValue);

        #endregion

    }
}
