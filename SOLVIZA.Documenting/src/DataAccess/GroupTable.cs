/*
 * Maps group rows between a SQLite table and TGroup objects. The static constructor has
 * TSQLiteHelper create the table before any member runs. Every read goes through Select, which
 * appends a caller's clause to a fixed SELECT and builds one TGroup per row. Add and Update both
 * write the column/value pairs built by GetKeyValuePairs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using XmasCE.Data.SQLite;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.Helper;

namespace SOLVIZA.Documenting.DataAccess
{
    /// <summary>
    /// Static access to the group (folder) table. The root group is not stored: Guid.Empty stands
    /// for it.
    /// </summary>
    public class GroupTable
    {
        private static readonly string tableName = "groupTable";
        /// <summary>
        /// Select reads each column by name, so every column the row mapping reads must appear in
        /// this list.
        /// </summary>
        private static readonly string columsStr = "id, creationFlag, name, level, parentID, childGroupCount, childTaskCount, creationTime, updateTime";

        static GroupTable()
        {
            TSQLiteHelper.CreateTable(tableName, new string[] {
                "id CHAR(36) PRIMARY KEY NOT NULL",
                "creationFlag INT(1)",
                "name VARCHAR",
                "level INT",
                "parentID CHAR(36)",
                "childGroupCount INT",
                "childTaskCount INT",
                "creationTime DATETIME",
                "updateTime DATETIME"
            });
        }

        internal static int GetTotalCount()
        {
            return TSQLiteHelper.GetCount(tableName);
        }

        internal static TGroup LoadGroup(Guid id)
        {
            // id is the primary key, so at most one row matches. An empty result gives null.
            List<TGroup> groups = Select(" WHERE id = @id", new SQLiteParameter("@id", id.ToString()));
            return groups.Count > 0 ? groups[0] : null;
        }

        internal static List<TGroup> LoadGroups(int offset, int count)
        {
            // Ordering by rowid gives the pages a fixed order. Offset 20 with count 10 returns
            // rows 21 to 30 of that order.
            return Select(" ORDER BY rowid LIMIT @count OFFSET @offset",
                new SQLiteParameter("@count", count), new SQLiteParameter("@offset", offset));
        }

        internal static List<TGroup> LoadGroupsByParentID(Guid parentID, int offset, int count)
        {
            return Select(" WHERE parentID = @parentID ORDER BY rowid LIMIT @count OFFSET @offset",
                new SQLiteParameter("@parentID", parentID.ToString()), new SQLiteParameter("@count", count), new SQLiteParameter("@offset", offset));
        }

        internal static List<TGroup> LoadGroupsByParentID(Guid parentID)
        {
            // Unpaged, so it returns every direct child. The recursive delete relies on this.
            return Select(" WHERE parentID = @parentID", new SQLiteParameter("@parentID", parentID.ToString()));
        }

        internal static void Add(TGroup group)
        {
            TSQLiteHelper.Add(tableName, GetKeyValuePairs(group));
        }

        internal static void Update(TGroup group)
        {
            Dictionary<string, object> where = new Dictionary<string, object>();
            where.Add("id", group.ID.ToString());
            // The row is found by group.ID, so this can never change a group's id.
            TSQLiteHelper.Update(tableName, GetKeyValuePairs(group), where);
        }

        internal static void Delete(Guid id)
        {
            TSQLiteHelper.Delete(tableName, "id", id.ToString());
        }

        internal static void ResetChildTaskCount()
        {
            // There is no WHERE clause, so every group's counter becomes 0.
            SQLiteHelper.Execute(TSQLiteHelper.Connection, "UPDATE " + tableName + " SET childTaskCount = 0");
        }

        private static List<TGroup> Select(string condition, params SQLiteParameter[] parameters)
        {
            // condition is appended directly and must begin with a space. Its values arrive only
            // through the parameters.
            DataSet ds = SQLiteHelper.ExecuteDataSet(TSQLiteHelper.Connection, "SELECT " + columsStr + " FROM " + tableName + condition, parameters);
            List<TGroup> groups = new List<TGroup>(ds.Tables[0].Rows.Count);
            foreach (DataRow row in ds.Tables[0].Rows)
                groups.Add(new TGroup(new Guid(Convert.ToString(row["id"])), (CreationFlag)Convert.ToInt32(row["creationFlag"]),
                    Convert.ToString(row["name"]), Convert.ToUInt16(row["level"]), new Guid(Convert.ToString(row["parentID"])),
                    Convert.ToInt32(row["childGroupCount"]), Convert.ToInt32(row["childTaskCount"]),
                    Convert.ToDateTime(row["creationTime"]), Convert.ToDateTime(row["updateTime"])));
            return groups;
        }

        private static Dictionary<string, object> GetKeyValuePairs(TGroup group)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("id", group.ID.ToString());
            parameters.Add("creationFlag", (int)group.CreationFlag);
            parameters.Add("name", group.Name);
            // Level is written as int but read back with Convert.ToUInt16, so values outside 0 to
            // 65535 fail on load.
            parameters.Add("level", (int)group.Level);
            parameters.Add("parentID", group.ParentGroupID.ToString());
            parameters.Add("childGroupCount", group.ChildGroupCount);
            parameters.Add("childTaskCount", group.ChildTaskCount);
            // Times are written as text to the whole second, so fractions of a second are lost on
            // a round trip.
            parameters.Add("creationTime", group.CreationTime.ToString("yyyy-MM-dd HH:mm:ss"));
            parameters.Add("updateTime", group.UpdateTime.ToString("yyyy-MM-dd HH:mm:ss"));
            return parameters;
        }
    }
}
