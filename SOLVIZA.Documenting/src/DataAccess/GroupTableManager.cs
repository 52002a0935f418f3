using System;
using System.Collections.Generic;

namespace SOLVIZA.Documenting.DataAccess
{
    /// <summary>
    /// Static entry point for groups (folders). It keeps the parent's ChildGroupCount in step on
    /// add and delete; a deleted group takes its sub-groups and their instruments with it.
    /// </summary>
    public class GroupTableManager
    {
        public static int GetGroupCount()
        {
            return GroupTable.GetTotalCount();
        }

        public static bool IsGroupExist(Guid id)
        {
            return GroupTable.LoadGroup(id) != null;
        }

        /// <summary>
        /// Null when no group has the id.
        /// </summary>
        public static TGroup Load(Guid id)
        {
            return GroupTable.LoadGroup(id);
        }

        public static List<TGroup> LoadGroups(int start, int count)
        {
            return GroupTable.LoadGroups(start, count);
        }

        /// <summary>
        /// The groups directly below the parent.
        /// </summary>
        public static List<TGroup> LoadGroups(Guid parentID, int start, int count)
        {
            return GroupTable.LoadGroupsByParentID(parentID, start, count);
        }

        public static void Add(TGroup group)
        {
            GroupTable.Add(group);
            ChangeChildGroupCount(group.ParentGroupID, 1);
        }

        public static void Update(TGroup group)
        {
            GroupTable.Update(group);
        }

        /// <summary>
        /// Deletes the group, its sub-groups and the instruments (with their results) in them.
        /// </summary>
        public static void Delete(Guid id)
        {
            TGroup group = GroupTable.LoadGroup(id);
            if (group == null)
                return;
            foreach (TGroup child in GroupTable.LoadGroupsByParentID(id))
                Delete(child.ID);
            InstrumentTableManager.DeleteByGroupId(id);
            GroupTable.Delete(id);
            ChangeChildGroupCount(group.ParentGroupID, -1);
        }

        public static void ResetChildTaskCount()
        {
            GroupTable.ResetChildTaskCount();
        }

        private static void ChangeChildGroupCount(Guid parentID, int change)
        {
            TGroup parent = parentID == Guid.Empty ? null : GroupTable.LoadGroup(parentID);
            if (parent != null)
            {
                parent.ChildGroupCount += change;
                parent.UpdateTime = DateTime.Now;
                GroupTable.Update(parent);
            }
        }
    }
}
