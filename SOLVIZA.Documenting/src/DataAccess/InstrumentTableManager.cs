/*
 * Static entry point for instrument records that forwards reads and searches to InstrumentTable
 * and keeps related data in step on writes. Adding, moving or deleting an instrument also loads
 * its group through GroupTableManager, adjusts ChildTaskCount and UpdateTime, and saves the group.
 * Deletes also remove the instrument's results through ResultTableManager. Guid.Empty as a group
 * ID means the instrument has no group, and then no group record is touched.
 */
using System;
using System.Collections.Generic;
using SOLVIZA.Documenting.DataInterface;
using SOLVIZA.Documenting.DataInterface.Instruments;
using SOLVIZA.Documenting.Helper;
using SOLVIZA.Documenting.Search;

namespace SOLVIZA.Documenting.DataAccess
{
    public class InstrumentTableManager
    {
        public static int GetInstrumentCount()
        {
            return InstrumentTable.GetTotalCount();
        }

        public static int GetInstrumentCountByGroupID(Guid groupID)
        {
            return InstrumentTable.GetInstrumentCountByGroup(groupID);
        }

        public static TGroup GetGroup(Guid id)
        {
            return InstrumentTable.GetGroup(id);
        }

        public static bool IsGuidExist(Guid id)
        {
            return InstrumentTable.IsGuidExit(id);
        }

        /// <summary> 
        /// Load a full instrument!
        /// </summary>
        public static DIInstrument Load(Guid id)
        {
            return InstrumentTable.Load(id);
        }

        public static List<DITTaskHeader> LoadTasks(Guid groupID, int start, int offset)
        {
            return InstrumentTable.LoadTasksByGroupID(groupID, start, offset);
        }

        public static List<DITTaskHeader> LoadTasks(Guid groupID)
        {
            return InstrumentTable.LoadTasksByGroupID(groupID);
        }

        public static List<DITTaskHeader> LoadTasks(int start, int offset)
        {
            return InstrumentTable.LoadTasks(start, offset);
        }

        public static void Add(DIInstrument instrument)
        {
            InstrumentTable.Add(instrument);
            // The group keeps its own member count, so adding an instrument that belongs to a
            // group raises that group's ChildTaskCount by one.
            if (instrument.GroupID != Guid.Empty)
            {
                TGroup group = DataAccess.GroupTableManager.Load(instrument.GroupID);
                group.ChildTaskCount += 1;
                group.UpdateTime = DateTime.Now;
                DataAccess.GroupTableManager.Update(group);
            }
        }

        public static void Update(DIInstrument instrument)
        {
            InstrumentTable.Update(instrument);
        }

        public static void UpdateGroupID(Guid deviceID, Guid oldGroupID, Guid newGroupID)
        {
            // The row is moved first, then the old group loses one and the new group gains one.
            // Example: moving from group A to Guid.Empty lowers A by one and touches no other
            // group.
            InstrumentTable.UpdateGroupID(deviceID, newGroupID);

            if (oldGroupID != Guid.Empty)
            {
                var oldGroup = DataAccess.GroupTableManager.Load(oldGroupID);
                oldGroup.ChildTaskCount -= 1;
                oldGroup.UpdateTime = DateTime.Now;
                DataAccess.GroupTableManager.Update(oldGroup);
            }

            if (newGroupID != Guid.Empty)
            {
                var newGroup = DataAccess.GroupTableManager.Load(newGroupID);
                newGroup.ChildTaskCount += 1;
                newGroup.UpdateTime = DateTime.Now;
                DataAccess.GroupTableManager.Update(newGroup);
            }
        }

        public static void ResetResultCountSearchKey()
        {
            InstrumentTable.ResetResultCountSearchKey();
        }

        public static void Delete(Guid id)
        {
            // The instrument is loaded first so that its group is known. An ID with no record does
            // nothing.
            var instrument = Load(id);
            if (instrument != null)
                Delete(instrument);
        }

        public static void Delete(DIInstrument instrument)
        {
            // The delete SQL is built as text and run as a one-item list through
            // TSQLiteHelper.ExcuteCommand.
            List<string> sqlTextList = new List<string>();
            sqlTextList.Add(InstrumentTable.DeleteCommandText(instrument.ID));
            int effectiveRows = TSQLiteHelper.ExcuteCommand(sqlTextList);

            if (instrument.GroupID != Guid.Empty)
            {
                var group = DataAccess.GroupTableManager.Load(instrument.GroupID);
                group.ChildTaskCount -= 1;
                group.UpdateTime = DateTime.Now;
                DataAccess.GroupTableManager.Update(group);
            }

            // Results are removed last, by the instrument's ID.
            ResultTableManager.DeleteTaskResults(instrument.ID);
        }

        public static void DeleteAll()
        {
            List<string> sqlTextList = new List<string>();
            sqlTextList.Add(InstrumentTable.DeleteAllCommandText());
            int effectiveRows = TSQLiteHelper.ExcuteCommand(sqlTextList);

            // After all instruments are gone, every group's count is reset and all results are
            // deleted, so no group or result refers to a removed instrument.
            DataAccess.GroupTableManager.ResetChildTaskCount();

            ResultTableManager.DeleteAll();
        }

        public static void DeleteByGroupId(Guid id)
        {
            // Headers are read before the delete because their IDs are needed afterwards to remove
            // each instrument's results.
            var instruments = LoadTasks(id);

            List<string> sqlTextList = new List<string>();
            sqlTextList.Add(InstrumentTable.DeleteAllCommandTextByGroupId(id));
            int effectiveRows = TSQLiteHelper.ExcuteCommand(sqlTextList);

            if (id != Guid.Empty)
            {
                var group = DataAccess.GroupTableManager.Load(id);
                // The count is set to zero rather than lowered, because every instrument in the
                // group was just removed.
                group.ChildTaskCount = 0;
                group.UpdateTime = DateTime.Now;
                DataAccess.GroupTableManager.Update(group);
            }
            foreach (var instrument in instruments)
            {
                ResultTableManager.DeleteTaskResults(instrument.ID);
            }
        }


        public static int GetSCPISearchCount(SCPITaskSearchCondition condication)
        {
            return InstrumentTable.GetSCPISearchCount(condication);
        }

        public static List<DITTaskHeader> GetSCPISearchTasks(SCPITaskSearchCondition condication, int offset, int count)
        {
            return InstrumentTable.GetSCPISearchTasks(condication, offset, count);
        }

        /// <summary>
        /// Unlike the other LoadTasks overloads, this returns full instruments for the given ID
        /// strings, not headers.
        /// </summary>
        public static DIInstrument[] LoadTasks(string[] ids)
        {
            return InstrumentTable.LoadTasks(ids);
        }

        public static DIInstrument LoadInstrument(string className, byte[] data)
        {
            return InstrumentTable.LoadInstrument(className, data);
        }

        public static List<DITTaskHeader> Search(SearchCondition s, int offset, int count)
        {
            return InstrumentTable.Search(s, offset, count);
        }

        public static int GetSearchCount(SearchCondition s)
        {
            return InstrumentTable.GetSearchCount(s);
        }
    }
}
