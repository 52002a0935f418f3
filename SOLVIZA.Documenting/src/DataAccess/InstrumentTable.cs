/*
 * Keeps instruments in one SQLite table, with plain columns for listing and filtering next to a
 * protobuf copy of the whole object in binaryData. The concrete class name is stored in className
 * so that copy can be rebuilt as the right type. The static constructor asks TSQLiteHelper to
 * create the table before any other member is used, and every query then runs on the shared
 * TSQLiteHelper.Connection. Inserts and updates share one column builder, while header lists read
 * only the plain columns and parse each row through one shared parser. Two search families build
 * WHERE text step by step, each pairing a paged query with a count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ProtoBuf;
using XmasCE.Application.Core;
using XmasCE.Data.SQLite;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataInterface;
using SOLVIZA.Documenting.DataInterface.Instruments;
using SOLVIZA.Documenting.Search;
using SOLVIZA.Documenting.Helper;
using SOLVIZA.Documenting.DataAccess;

namespace SOLVIZA.Documenting.DataAccess
{
    /// <summary>
    /// Static-only access layer for the instrument table. It writes DIInstrument objects, reads
    /// back either light DITTaskHeader rows or full objects, and builds delete statements as text
    /// for callers to run.
    /// </summary>
    public class InstrumentTable
    {
        #region Private Fields


        /// <summary>
        /// Table name used by every statement in this class except ResetResultCountSearchKey, which
        /// writes the name out literally.
        /// </summary>
        private static readonly string tableName;
        /// <summary>
        /// Header column list for the SELECT statements that feed HeaderDataRowParse. It leaves out
        /// className and binaryData so listing and searching never read the serialized blob.
        /// HeaderDataRowParse reads columns by name, so each name it reads must stay in this list,
        /// though the order does not matter.
        /// </summary>
        private static readonly string columsStr;

        #endregion

        #region Constructors

        /// <summary>
        /// Runs once, before the first use of any member, so the table exists before any query
        /// below is built.
        /// </summary>
        static InstrumentTable()
        {
            tableName = "instrumentTable";

            columsStr = "id, name, sn, note, owner, location, model, creationFlag, category, resultCount, groupID, searchKey, creationTime, updateTime";

            // Schema of the table. The id and groupID columns are CHAR(36) because Guid.ToString()
            // gives 36 characters, hyphens included. SQLite does not enforce VARCHAR or CHAR
            // lengths, so className VARCHAR(32) is not a hard limit.
            string[] paramaters = new string[] {
                "id CHAR(36) PRIMARY KEY NOT NULL", 
                "name VARCHAR",
                "sn VARCHAR",
                "note VARCHAR",
                "owner VARCHAR",
                "location VARCHAR",
                "model VARCHAR",
                "creationFlag INT(1)",
                "category INT(2)",
                "resultCount INT",
                "groupID CHAR(36)",
                "searchKey VARCHAR",
                "creationTime DATETIME",
                "updateTime DATETIME",
                "className VARCHAR(32)",
                "binaryData BLOB"
            };


            // Everything after this line assumes this call has set up the table with the columns
            // listed above.
            TSQLiteHelper.CreateTable(tableName, paramaters);
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Number of rows in the table, counted by the helper.
        /// </summary>
        internal static int GetTotalCount()
        {
            return TSQLiteHelper.GetCount(tableName);
        }

        /// <summary>
        /// Number of instruments whose groupID column equals the given group, compared as the
        /// Guid's text.
        /// </summary>
        internal static int GetInstrumentCountByGroup(Guid groupID)
        {
            return TSQLiteHelper.GetCount(tableName, "groupID", groupID.ToString());
        }

        /// <summary>
        /// Tells whether a row with this id is present.
        /// </summary>
        internal static bool IsGuidExit(Guid id)
        {
            string cmdText = string.Format("SELECT COUNT(*) FROM {0} WHERE id = '{1}'", tableName, id.ToString());
            // The query returns a single count, and since id is the primary key that count is 0 or
            // 1, so checking for at least 1 is enough.
            return Convert.ToInt32(SQLiteHelper.ExecuteScalar(TSQLiteHelper.Connection, cmdText)) >= 1;
        }


        /// <summary>
        /// Finds the group that holds an instrument from its groupID column.
        /// </summary>
        internal static TGroup GetGroup(Guid id)
        {
            // Guid.Empty in groupID marks the root group, which is returned as TGroup.RootGroup
            // instead of being loaded through GroupTable.
            Guid groupID = new Guid(Convert.ToString(TSQLiteHelper.ExcuteCommand(string.Format("SELECT groupID FROM {0} where id = '{1}'", tableName, id))));
            if (groupID == Guid.Empty)
                return TGroup.RootGroup;
            else
                return GroupTable.LoadGroup(groupID);
        }


        /// <summary>
        /// Turns one row that holds the columsStr columns into a DITTaskHeader without touching
        /// binaryData, so the header is built only from the plain columns.
        /// </summary>
        private static DITTaskHeader HeaderDataRowParse(DataRow row)
        {
            // The id text must parse as a Guid. A missing or malformed value makes the Guid
            // constructor throw, and that exception ends the whole list being built.
            Guid guid = new Guid(Convert.ToString(row["id"]));
            string name = Convert.ToString(row["name"]);
            string sn = Convert.ToString(row["sn"]);
            string note = Convert.ToString(row["note"]);
            string owner = Convert.ToString(row["owner"]);
            string location = Convert.ToString(row["location"]);
            string model = Convert.ToString(row["model"]);
            // GetKeyValuePairs writes the flag as an int, and it is read back here through UInt16
            // before the cast to the enum.
            CreationFlag flag = (CreationFlag)Convert.ToUInt16(row["creationFlag"]);
            InstrumentCategory category = (InstrumentCategory)Convert.ToInt32(row["category"]);
            int resultCount = Convert.ToInt32(row["resultCount"]);
            // Convert.ToString turns a database NULL into an empty string, and new Guid("")
            // throws, so every row needs a groupID; the root group is stored as Guid.Empty text.
            Guid groupId = new Guid(Convert.ToString(row["groupID"]));
            string searchKey = Convert.ToString(row["searchKey"]);
            // creationTime and updateTime are written as "yyyy-MM-dd HH:mm:ss" text, and
            // Convert.ToDateTime parses them back here.
            DateTime creationTime = Convert.ToDateTime(row["creationTime"]);
            DateTime updateTime = Convert.ToDateTime(row["updateTime"]);
            return new DITTaskHeader(guid, name, sn, note, owner, location, model, flag, category, creationTime, updateTime, resultCount, groupId, searchKey);
        }


        /// <summary>
        /// Builds the column-to-value map for TSQLiteHelper.Add or Update. With isUpdate true, the
        /// six columns marked as core are left out. Update therefore never changes id, category,
        /// creationFlag, groupID, creationTime or className, while every other column and
        /// binaryData are rewritten.
        /// </summary>
        private static Dictionary<string, object> GetKeyValuePairs(DIInstrument instrument, bool isUpdate)
        {

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            // Only an insert sets these columns. id is the primary key, and className is the
            // runtime type's short name, which Load later joins to the Instruments namespace.
            if (!isUpdate)
            {
                parameters.Add("id", instrument.ID.ToString());                             //核心列
                parameters.Add("category", (int)instrument.Category);                           //核心列
                parameters.Add("creationFlag", (int)instrument.CreationFlag);                   //核心列
                parameters.Add("groupID", instrument.GroupID.ToString());                       //核心列
                parameters.Add("creationTime", instrument.CreateTime.ToString("yyyy-MM-dd HH:mm:ss"));       //核心列
                parameters.Add("className", instrument.GetType().Name);              //核心列
            }

            // Columns that both insert and update overwrite from the object's current state.
            parameters.Add("name", instrument.Name);
            parameters.Add("sn", instrument.SN);
            parameters.Add("note", instrument.Note);
            parameters.Add("owner", instrument.Owner);
            parameters.Add("location", instrument.Location);
            parameters.Add("model", instrument.Model);
            parameters.Add("resultCount", instrument.ResultCount);
            parameters.Add("searchKey", instrument.SearchKey.ToString());
            parameters.Add("updateTime", instrument.UpdateTime.ToString("yyyy-MM-dd HH:mm:ss"));

            // The whole object is serialized with protobuf through the DIInstrument type into a
            // byte array, which goes into the BLOB column. Load and LoadTasks undo this with the
            // type named in className.
            MemoryStream ms = new MemoryStream();
            Serializer.Serialize<DIInstrument>(ms, instrument);
            parameters.Add("binaryData", ms.ToArray());
            ms.Close();
            ms.Dispose();

            return parameters;
        }


        #region Load

        /// <summary>
        /// Every header in one group, with no paging.
        /// </summary>
        internal static List<DITTaskHeader> LoadTasksByGroupID(Guid groupID)
        {
            DataSet ds = TSQLiteHelper.Get(tableName, columsStr, "groupID", groupID.ToString());
            List<DITTaskHeader> tasks = new List<DITTaskHeader>(ds.Tables[0].Rows.Count);
            foreach (DataRow row in ds.Tables[0].Rows)
                tasks.Add(HeaderDataRowParse(row));
            return tasks;
        }

        /// <summary>
        /// Headers of one group, read one page at a time from offsetIndex, with at most count rows.
        /// </summary>
        internal static List<DITTaskHeader> LoadTasksByGroupID(Guid groupID, int offsetIndex, int count)
        {
            DataSet ds = TSQLiteHelper.GetPage(tableName, columsStr, "groupID", groupID.ToString(), offsetIndex, count);
            List<DITTaskHeader> tasks = new List<DITTaskHeader>(ds.Tables[0].Rows.Count);
            foreach (DataRow row in ds.Tables[0].Rows)
                tasks.Add(HeaderDataRowParse(row));
            return tasks;
        }


        /// <summary>
        /// Headers of all groups, read one page at a time.
        /// </summary>
        internal static List<DITTaskHeader> LoadTasks(int offsetIndex, int count)
        {
            DataSet ds = TSQLiteHelper.GetPage(tableName, columsStr, offsetIndex, count);
            List<DITTaskHeader> tasks = new List<DITTaskHeader>(ds.Tables[0].Rows.Count);
            foreach (DataRow row in ds.Tables[0].Rows)
                tasks.Add(HeaderDataRowParse(row));
            return tasks;
        }


        /// <summary>
        /// Rebuilds one full instrument from className and binaryData. It returns null when the id
        /// has no row, when className does not resolve to a type, when deserialization throws, or
        /// when the result is not a DIInstrument.
        /// </summary>
        internal static DIInstrument Load(Guid id)
        {
            DIInstrument instrument = null;
            using (SQLiteCommand command = new SQLiteCommand(string.Format("SELECT className, binaryData FROM {0} where id = '{1}'", tableName, id.ToString()), TSQLiteHelper.Connection))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        string className = reader.GetString(0);
                        Stream stream = TSQLiteHelper.GetStream(reader, 1);
                        // Type.GetType with a name that carries no assembly looks only in the
                        // calling assembly and the core library. The class must therefore live in
                        // the Instruments namespace of that assembly, or the row yields null.
                        Type type = Type.GetType("SOLVIZA.Documenting.DataInterface.Instruments." + className, false, false);
                        if (type != null)
                        {
                            try
                            {
                                // Any exception from deserialization is swallowed, so a bad blob
                                // shows up to the caller only as a null result.
                                instrument = Serializer.Deserialize(type, stream) as DIInstrument;
                            }
                            catch { }
                        }

                        // The blob stream is closed whether or not deserialization worked, before
                        // the reader moves on.
                        stream.Close();
                        stream.Dispose();
                    }
                }
            }
            return instrument;
        }

        #endregion

        #region In Out
        /// <summary>
        /// Inserts a new row with every column, core ones included. A duplicate id runs into the
        /// primary key on id.
        /// </summary>
        internal static void Add(DIInstrument instrument)
        {
            TSQLiteHelper.Add(tableName, InstrumentTable.GetKeyValuePairs(instrument, false));
        }

        /// <summary>
        /// Rewrites the non-core columns and binaryData of the row whose id matches. Moving an
        /// instrument to another group goes through UpdateGroupID, because this path never writes
        /// groupID.
        /// </summary>
        internal static void Update(DIInstrument instrument)
        {
            Dictionary<string, object> where = new Dictionary<string, object>();
            where.Add("id", instrument.ID.ToString());
            TSQLiteHelper.Update(tableName, InstrumentTable.GetKeyValuePairs(instrument, true), where);
        }


        /// <summary>
        /// Changes only the groupID column. binaryData is not rewritten, so the GroupID inside the
        /// stored blob keeps the value it had at the last Add or Update.
        /// </summary>
        internal static void UpdateGroupID(Guid deviceID, Guid groupID)
        {
            string cmdText = string.Format("update {0} set groupID='{1}' where id = '{2}'", tableName, groupID.ToString(), deviceID.ToString());
            SQLiteHelper.Execute(TSQLiteHelper.Connection, cmdText);
        }

        internal static void ResetResultCountSearchKey()
        {
            // Rebuilds searchKey from name, sn, note, owner and location, joined by four spaces;
            // model is not part of it. In SQLite, || gives NULL if any operand is NULL, so each
            // column is read through ifnull as empty text, since LIKE never matches NULL. Only these two
            // columns change; binaryData is not rewritten. The table name is written out here and
            // must stay equal to tableName.
            string cmdText = "update instrumentTable set resultCount=0,searchKey=ifnull(name,'')||'    '||ifnull(sn,'')||'    '||ifnull(note,'')||'    '||ifnull(owner,'')||'    '||ifnull(location,'')";
            SQLiteHelper.Execute(TSQLiteHelper.Connection, cmdText);
        }

        #endregion

        #region Delete
        /// <summary>
        /// Returns SQL text only and executes nothing, so callers can run it together with other
        /// statements. The same holds for the other three delete builders below.
        /// </summary>
        internal static string DeleteCommandText(Guid instrumentId)
        {
            return string.Format("Delete from {0} where id = '{1}'", tableName, instrumentId);
        }

        /// <summary>
        /// Delete text for several ids at once, built by SQLiteHelper on the id column.
        /// </summary>
        internal static string DeleteCommandTexts(string[] ids)
        {
            return SQLiteHelper.GetDeleteCommandText(tableName, "id", ids);
        }

        /// <summary>
        /// Delete text for every row in the table.
        /// </summary>
        internal static string DeleteAllCommandText()
        {
            return SQLiteHelper.GetDeleteAllCommandText(tableName);
        }

        /// <summary>
        /// Delete text for every instrument in one group, matched on the groupID column.
        /// </summary>
        internal static string DeleteAllCommandTextByGroupId(Guid groupId)
        {
            return string.Format("delete from {0} where groupID='{1}' ", tableName, groupId.ToString());
        }


        #endregion



        //种类，创建时间，修改时间，每条住处的关键字
        internal static List<DITTaskHeader> Search(SearchCondition s, int offset, int count)
        {
            // The WHERE keyword is written up front, so each filter below is added with " and "
            // before it, and the isFirstCondition flag tracks when the first one has been written.
            StringBuilder condition = new StringBuilder();

            condition.AppendFormat(CultureInfo.InvariantCulture, string.Format("SELECT {0} FROM {1} where ", columsStr, tableName));
            bool isFirstCondition = true;

            // Every search key must appear in searchKey. Single quotes are doubled so the key
            // stays inside the quoted literal, and a null key formats as empty, which gives '%%'
            // and matches any non-NULL searchKey.
            foreach (string item in s.SearchKeys)
            {
                if (isFirstCondition)
                    isFirstCondition = false;
                else
                    condition.Append(" and ");
                condition.AppendFormat("searchKey like '%{0}%'", item == null ? item : item.Replace("'", "''"));
            }


            // The category filter is an exact match on the enum's integer value.
            if (s.IsCategoryEnable)
            {
                if (isFirstCondition)
                    isFirstCondition = false;
                else
                    condition.Append(" and ");
                condition.AppendFormat("category = {0}", ((int)s.Category));
            }

            //resultCount
            if (s.IsExtcuteEnable)
            {
                if (isFirstCondition)
                    isFirstCondition = false;
                else
                    condition.Append(" and ");
                condition.AppendFormat("resultCount {0} 0", (s.IsExecute ? ">" : "="));
            }


            // allTime adds no filter. Any other value turns into a cutoff that many days, months
            // or a year before now. A value the switch does not list leaves the cutoff at now,
            // which keeps only rows created today.
            if (s.CreationTime != DateTimeInternal.allTime)
            {
                DateTimeEx time = DateTimeEx.Now;
                switch (s.CreationTime)
                {
                    case DateTimeInternal.aDay:
                        time = DateTimeEx.Now.AddDays(-1);
                        break;
                    case DateTimeInternal.aWeek:
                        time = DateTimeEx.Now.AddDays(-7);
                        break;
                    case DateTimeInternal.aMonth:
                        time = DateTimeEx.Now.AddMonths(-1);
                        break;
                    case DateTimeInternal.threeMonths:
                        time = DateTimeEx.Now.AddMonths(-3);
                        break;
                    case DateTimeInternal.sixMonths:
                        time = DateTimeEx.Now.AddMonths(-6);
                        break;
                    case DateTimeInternal.aYear:
                        time = DateTimeEx.Now.AddYears(-1);
                        break;
                    default:
                        break;
                }
                if (isFirstCondition)
                    isFirstCondition = false;
                else
                    condition.Append(" and ");
                // The cutoff is a date only, while the stored text is "yyyy-MM-dd HH:mm:ss", so
                // SQLite compares them as text. A row from the cutoff day has the same first ten
                // characters and is longer, so it compares greater and the whole cutoff day is
                // included.
                condition.AppendFormat("creationTime > '{0}'", time.ToString("yyyy-MM-dd"));
            }

            // Same cutoff rule for updateTime. This switch has no default branch, but the effect
            // is the same: an unlisted value keeps the cutoff at now.
            if (s.UpdateTime != DateTimeInternal.allTime)
            {
                DateTimeEx time = DateTimeEx.Now;
                switch (s.UpdateTime)
                {
                    case DateTimeInternal.aDay:
                        time = DateTimeEx.Now.AddDays(-1);
                        break;
                    case DateTimeInternal.aWeek:
                        time = DateTimeEx.Now.AddDays(-7);
                        break;
                    case DateTimeInternal.aMonth:
                        time = DateTimeEx.Now.AddMonths(-1);
                        break;
                    case DateTimeInternal.threeMonths:
                        time = DateTimeEx.Now.AddMonths(-3);
                        break;
                    case DateTimeInternal.sixMonths:
                        time = DateTimeEx.Now.AddMonths(-6);
                        break;
                    case DateTimeInternal.aYear:
                        time = DateTimeEx.Now.AddYears(-1);
                        break;
                }

                if (isFirstCondition)
                    isFirstCondition = false;
                else
                    condition.Append(" and ");
                condition.AppendFormat("updateTime > '{0}'", time.ToString("yyyy-MM-dd"));
            }


            // When no filter was added, "1=1" completes the WHERE already written, so the
            // statement still parses.
            if (isFirstCondition)
                condition.Append("1=1");
            // Newest inserted rows come first, by rowid. For example, count 20 and offset 40
            // return the 41st to 60th newest rows that match.
            condition.AppendFormat(" order by rowid desc limit {0} offset {1}", count, offset);

            DataSet ds = SQLiteHelper.ExecuteDataSet(TSQLiteHelper.Connection, condition.ToString(), null);
            List<DITTaskHeader> tasks = new List<DITTaskHeader>(ds.Tables[0].Rows.Count);
            foreach (DataRow row in ds.Tables[0].Rows)
                tasks.Add(HeaderDataRowParse(row));
            return tasks;

        }

        /// <summary>
        /// Counts the rows that Search would page through. Its filters must stay the same as in
        /// Search, or page counts and page contents will disagree.
        /// </summary>
        internal static int GetSearchCount(SearchCondition s)
        {
            StringBuilder condition = new StringBuilder();

            // Selects the full header columns and then counts the rows of the filled DataSet in
            // memory. No limit or order is applied here.
            condition.AppendFormat(CultureInfo.InvariantCulture, string.Format("SELECT {0} FROM {1} where ", columsStr, tableName));
            bool isFirstCondition = true;

            foreach (string item in s.SearchKeys)
            {
                if (isFirstCondition)
                    isFirstCondition = false;
                else
                    condition.Append(" and ");
                condition.AppendFormat("searchKey like '%{0}%'", item == null ? item : item.Replace("'", "''"));
            }


            if (s.IsCategoryEnable)
            {
                if (isFirstCondition)
                    isFirstCondition = false;
                else
                    condition.Append(" and ");
                condition.AppendFormat("category = {0}", ((int)s.Category));
            }


            if (s.IsExtcuteEnable)
            {
                if (isFirstCondition)
                    isFirstCondition = false;
                else
                    condition.Append(" and ");
                condition.AppendFormat("resultCount {0} 0", (s.IsExecute ? ">" : "="));
            }


            if (s.CreationTime != DateTimeInternal.allTime)
            {
                DateTimeEx time = DateTimeEx.Now;
                switch (s.CreationTime)
                {
                    case DateTimeInternal.aDay:
                        time = DateTimeEx.Now.AddDays(-1);
                        break;
                    case DateTimeInternal.aWeek:
                        time = DateTimeEx.Now.AddDays(-7);
                        break;
                    case DateTimeInternal.aMonth:
                        time = DateTimeEx.Now.AddMonths(-1);
                        break;
                    case DateTimeInternal.threeMonths:
                        time = DateTimeEx.Now.AddMonths(-3);
                        break;
                    case DateTimeInternal.sixMonths:
                        time = DateTimeEx.Now.AddMonths(-6);
                        break;
                    case DateTimeInternal.aYear:
                        time = DateTimeEx.Now.AddYears(-1);
                        break;
                    default:
                        break;
                }
                if (isFirstCondition)
                    isFirstCondition = false;
                else
                    condition.Append(" and ");
                condition.AppendFormat("creationTime > '{0}'", time.ToString("yyyy-MM-dd"));
            }

            if (s.UpdateTime != DateTimeInternal.allTime)
            {
                DateTimeEx time = DateTimeEx.Now;
                switch (s.UpdateTime)
                {
                    case DateTimeInternal.aDay:
                        time = DateTimeEx.Now.AddDays(-1);
                        break;
                    case DateTimeInternal.aWeek:
                        time = DateTimeEx.Now.AddDays(-7);
                        break;
                    case DateTimeInternal.aMonth:
                        time = DateTimeEx.Now.AddMonths(-1);
                        break;
                    case DateTimeInternal.threeMonths:
                        time = DateTimeEx.Now.AddMonths(-3);
                        break;
                    case DateTimeInternal.sixMonths:
                        time = DateTimeEx.Now.AddMonths(-6);
                        break;
                    case DateTimeInternal.aYear:
                        time = DateTimeEx.Now.AddYears(-1);
                        break;
                }

                if (isFirstCondition)
                    isFirstCondition = false;
                else
                    condition.Append(" and ");
                condition.AppendFormat("updateTime > '{0}'", time.ToString("yyyy-MM-dd"));
            }

            if (isFirstCondition)
                condition.Append("1=1");

            DataSet ds = SQLiteHelper.ExecuteDataSet(TSQLiteHelper.Connection, condition.ToString(), null);
            return ds.Tables[0].Rows.Count;

        }

        /// <summary>
        /// Counts the rows for an SCPI search. It uses the same filters as GetSCPISearchTasks but
        /// ignores LatestCount, offset and count.
        /// </summary>
        internal static int GetSCPISearchCount(SCPITaskSearchCondition condication)
        {
            StringBuilder condition = new StringBuilder();

            condition.AppendFormat(CultureInfo.InvariantCulture, "select id from {0}", tableName);
            // The flag turns true once " where " has been written. Later conditions are then
            // joined with " and ".
            bool hasWhereClause = false;

            // Each category is quoted as text from its ToString() value, and the list becomes one
            // IN (...) test. An empty list adds no category filter at all.
            if (condication.Categorys.Count > 0)
            {
                if (!hasWhereClause)
                {
                    condition.Append(" where ");
                    hasWhereClause = true;
                }
                else
                    condition.Append(" and ");

                string[] categoryStrs = new string[condication.Categorys.Count];
                for (int i = 0; i < condication.Categorys.Count; i++)
                    categoryStrs[i] = string.Format("'{0}'", condication.Categorys[i].ToString());
                condition.Append(string.Format("category in ({0})", string.Join(",", categoryStrs)));
            }

            // The start and end bounds are inclusive and written to the second, in the same format
            // as the stored columns, so a text comparison matches the order in time.
            if (condication.StartCreateTimeEnable)
            {
                if (!hasWhereClause)
                {
                    condition.Append(" where ");
                    hasWhereClause = true;
                }
                else
                    condition.Append(" and ");
                condition.Append("creationTime >= '");
                condition.Append(condication.StartCreateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                condition.Append("'");
            }
            if (condication.EndCreateTimeEnable)
            {
                if (!hasWhereClause)
                {
                    condition.Append(" where ");
                    hasWhereClause = true;
                }
                else
                    condition.Append(" and ");
                condition.Append("creationTime <= '");
                condition.Append(condication.EndCreateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                condition.Append("'");
            }

            if (condication.StartUpdateTimeEnable)
            {
                if (!hasWhereClause)
                {
                    condition.Append(" where ");
                    hasWhereClause = true;
                }
                else
                    condition.Append(" and ");
                condition.Append("updateTime >= '");
                condition.Append(condication.StartUpdateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                condition.Append("'");
            }
            if (condication.EndUpdateTimeEnable)
            {
                if (!hasWhereClause)
                {
                    condition.Append(" where ");
                    hasWhereClause = true;
                }
                else
                    condition.Append(" and ");
                condition.Append("updateTime <= '");
                condition.Append(condication.EndUpdateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                condition.Append("'");
            }

            // creationFlag is compared with its integer value written inside quotes.
            if (condication.CreationFlagEnable)
            {
                if (!hasWhereClause)
                {
                    condition.Append(" where ");
                    hasWhereClause = true;
                }
                else
                    condition.Append(" and ");
                condition.Append("creationFlag = '");
                condition.Append(((int)condication.CreationFlag).ToString());
                condition.Append("'");

            }

            // Restricts the count to one group, matched on the Guid text in groupID.
            if (condication.GroupIdFlagEnable)
            {
                if (!hasWhereClause)
                {
                    condition.Append(" where ");
                    hasWhereClause = true;
                }
                else
                    condition.Append(" and ");
                condition.Append("groupID  = '");
                condition.Append(condication.GroupGuid.ToString());
                condition.Append("'");
            }



            // Only id is selected, and the rows are counted from the filled DataSet.
            DataSet ds = SQLiteHelper.ExecuteDataSet(TSQLiteHelper.Connection, condition.ToString(), null);
            return ds.Tables[0].Rows.Count;

        }

        /// <summary>
        /// Paged SCPI search that returns headers. The WHERE keyword is added only before the first
        /// filter that is switched on, so with no filters the statement reads the whole table.
        /// </summary>
        internal static List<DITTaskHeader> GetSCPISearchTasks(SCPITaskSearchCondition condication, int offset, int count)
        {
            StringBuilder condition = new StringBuilder();

            condition.AppendFormat(CultureInfo.InvariantCulture, string.Format("SELECT {0} FROM {1}", columsStr, tableName));
            // The filter blocks below follow the same order and rules as in GetSCPISearchCount.
            bool hasWhereClause = false;

            if (condication.Categorys.Count > 0)
            {
                if (!hasWhereClause)
                {
                    condition.Append(" where ");
                    hasWhereClause = true;
                }
                else
                    condition.Append(" and ");

                string[] categoryStrs = new string[condication.Categorys.Count];
                for (int i = 0; i < condication.Categorys.Count; i++)
                    categoryStrs[i] = string.Format("'{0}'", condication.Categorys[i].ToString());
                condition.Append(string.Format("category in ({0})", string.Join(",", categoryStrs)));
            }

            if (condication.StartCreateTimeEnable)
            {
                if (!hasWhereClause)
                {
                    condition.Append(" where ");
                    hasWhereClause = true;
                }
                else
                    condition.Append(" and ");
                condition.Append("creationTime >= '");
                condition.Append(condication.StartCreateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                condition.Append("'");
            }
            if (condication.EndCreateTimeEnable)
            {
                if (!hasWhereClause)
                {
                    condition.Append(" where ");
                    hasWhereClause = true;
                }
                else
                    condition.Append(" and ");
                condition.Append("creationTime <= '");
                condition.Append(condication.EndCreateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                condition.Append("'");
            }

            if (condication.StartUpdateTimeEnable)
            {
                if (!hasWhereClause)
                {
                    condition.Append(" where ");
                    hasWhereClause = true;
                }
                else
                    condition.Append(" and ");
                condition.Append("updateTime >= '");
                condition.Append(condication.StartUpdateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                condition.Append("'");
            }
            if (condication.EndUpdateTimeEnable)
            {
                if (!hasWhereClause)
                {
                    condition.Append(" where ");
                    hasWhereClause = true;
                }
                else
                    condition.Append(" and ");
                condition.Append("updateTime <= '");
                condition.Append(condication.EndUpdateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                condition.Append("'");
            }

            if (condication.CreationFlagEnable)
            {
                if (!hasWhereClause)
                {
                    condition.Append(" where ");
                    hasWhereClause = true;
                }
                else
                    condition.Append(" and ");
                condition.Append("creationFlag = '");
                condition.Append(((int)condication.CreationFlag).ToString());
                condition.Append("'");
            }

            if (condication.GroupIdFlagEnable)
            {
                if (!hasWhereClause)
                {
                    condition.Append(" where ");
                    hasWhereClause = true;
                }
                else
                    condition.Append(" and ");
                condition.Append("groupID  = '");
                condition.Append(condication.GroupGuid.ToString());
                condition.Append("'");
            }

            // With LatestCount above zero, rows come newest first and the page is capped at
            // LatestCount. For example, count 50 and LatestCount 10 give limit 10, and offset
            // still skips rows before that. With no LatestCount there is no ORDER BY, so the row
            // order is whatever SQLite returns.
            if (condication.LatestCount > 0)
                condition.Append(" order by rowid desc limit '" + Math.Min(count, condication.LatestCount).ToString() + "' offset '" + offset.ToString() + "'");
            else
                condition.Append(" limit '" + count.ToString() + "' offset '" + offset.ToString() + "'");

            DataSet ds = SQLiteHelper.ExecuteDataSet(TSQLiteHelper.Connection, condition.ToString(), null);
            List<DITTaskHeader> tasks = new List<DITTaskHeader>(ds.Tables[0].Rows.Count);
            foreach (DataRow row in ds.Tables[0].Rows)
                tasks.Add(HeaderDataRowParse(row));
            return tasks;

        }



        /// <summary>
        /// Builds the SELECT of className and binaryData for a list of ids. String ids are quoted
        /// with their single quotes doubled, and other values are written as they are. For example,
        /// ids "a" and "b'c" give IN ('a','b''c'). A null array gives an empty string.
        /// </summary>
        internal static string GetTaskIDsText(object[] ids)
        {
            if (ids != null)
            {
                StringBuilder text = new StringBuilder();
                // tag is true only before the first id, so a comma goes in front of every later
                // id.
                bool tag = true;
                foreach (object id in ids)
                {
                    object value = id is string ? ((string)id).Replace("'", "''") : id;
                    if (tag)
                    {
                        if (id is string) text.Append("'");
                        text.Append(value);
                        tag = false;
                    }
                    else
                    {
                        text.Append(",");
                        if (id is string) text.Append("'");
                        text.Append(value);
                    }
                    if (id is string) text.Append("'");
                }

                return string.Format("SELECT className, binaryData FROM {0} where id IN ({1});", tableName, text);
            }
            else
            {
                return string.Empty;
            }

        }

        /// <summary>
        /// Rebuilds the full instruments for the given ids. A row whose className does not resolve
        /// or whose blob fails to deserialize is skipped, so the result can be shorter than ids.
        /// Entries follow the order the reader returns rows, not the order of ids.
        /// </summary>
        internal static DIInstrument[] LoadTasks(string[] ids)
        {
            List<DIInstrument> instruments = new List<DIInstrument>();
            using (SQLiteCommand command = new SQLiteCommand(GetTaskIDsText(ids), TSQLiteHelper.Connection))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DIInstrument instrument = null;
                        string className = reader.GetString(0);
                        Stream stream = TSQLiteHelper.GetStream(reader, 1);
                        Type type = Type.GetType("SOLVIZA.Documenting.DataInterface.Instruments." + className, false, false);
                        if (type != null)
                        {
                            try
                            {
                                instrument = Serializer.Deserialize(type, stream) as DIInstrument;
                                instruments.Add(instrument);
                            }
                            catch { }
                        }

                        stream.Close();
                        stream.Dispose();
                    }
                }
            }
            return instruments.ToArray();
        }

        /// <summary>
        /// Rebuilds one instrument from a class name and a serialized byte array, with the same
        /// type lookup and null result as Load. data must not be null, since the MemoryStream
        /// constructor throws before the try block.
        /// </summary>
        internal static DIInstrument LoadInstrument(string className, byte[] data)
        {
            DIInstrument instrument = null;

            Stream stream = new MemoryStream(data);
            Type type = Type.GetType("SOLVIZA.Documenting.DataInterface.Instruments." + className, false, false);

            if (type != null)
            {
                try
                {
                    instrument = Serializer.Deserialize(type, stream) as DIInstrument;
                }
                catch (Exception) { }
            }

            stream.Close();
            stream.Dispose();

            return instrument;
        }
        #endregion


        #region Setting
        /// <summary>
        /// Hands the table to TSQLiteHelper.FactoryReset first and then calls Vacuum, so the vacuum
        /// runs after the reset.
        /// </summary>
        public static void FactoryReset()
        {
            TSQLiteHelper.FactoryReset(tableName);
            TSQLiteHelper.Vacuum();
        }
        #endregion
    }
}
