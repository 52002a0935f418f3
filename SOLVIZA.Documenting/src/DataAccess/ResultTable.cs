/*
 * Stores inspection results in the SQLite table "resultTable" and reads them back. Each row keeps
 * a few searchable header columns next to a protobuf blob of the whole DITResultInfo. Header
 * queries parse rows into DITRsultInfoHeader, and full loads deserialize the blob. Most of these
 * queries join instrumentTable to fetch the category column, so they need a matching instrument
 * row. The static constructor creates the table before any other member runs. The delete methods
 * only build SQL text and run nothing; the caller must execute it.
 */
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.Helper;
using SOLVIZA.Documenting.Search;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Text;
using XmasCE.Data.SQLite;

namespace SOLVIZA.Documenting.DataAccess
{
    /// <summary>
    /// Has only static members and shares the connection held by TSQLiteHelper.
    /// </summary>
    public class ResultTable
    {
        static readonly string tableName;

        /// <summary>
        /// Lists every column except binaryData, so search queries can read headers without loading
        /// the serialized blob.
        /// </summary>
        static readonly string columsStr;

        /// <summary>
        /// Runs once, before the first use of any ResultTable member, so the table definition is
        /// handed to TSQLiteHelper before any query against it.
        /// </summary>
        static ResultTable()
        {
            tableName = "resultTable";
            columsStr = "resultTable.id, resultTable.taskID, resultTable.resultType, " +
                "resultTable.operator, resultTable.isPassed, resultTable.executeTime," +
                "resultTable.note";

            // executeTime is stored as text in the "yyyy-MM-dd HH:mm:ss" form written by
            // GetKeyValuePairs. In that fixed-width form, string comparison matches time order,
            // which the range filters in the search methods use.
            string[] columns = new string[]
            {
                "id CHAR(36) PRIMARY KEY NOT NULL",
                "taskID CHAR(36)",
                "resultType INT(1)",
                "operator VARCHAR",
                "isPassed BOOLEAN DEFAULT ( 0 )",
                "executeTime DATETIME",
                "binaryData BLOB",
                "note VARCHAR"
            };

            TSQLiteHelper.CreateTable(tableName, columns);
        }

        /// <summary>
        /// 전체 결과 카운트를 얻습니다.
        /// </summary>
        /// <returns></returns>
        internal static int GetTotalCount()
        {
            return TSQLiteHelper.GetCount(tableName);
        }

        /// <summary>
        /// 장치의 전체 결과 카운트를 가져옵니다.
        /// </summary>
        /// <param name="instrumentID">장치의 아이디</param>
        /// <returns>int</returns>
        internal static int GetResultCountByInstrument(Guid instrumentID)
        {
            // taskID holds the instrument's ID, because GetKeyValuePairs writes
            // result.InstrumentID into it, so counting by taskID counts the results of one
            // instrument.
            return TSQLiteHelper.GetCount(tableName, "taskID", instrumentID.ToString());
        }

        /// <summary>
        /// ID가 존재하는지 체크합니다.
        /// </summary>
        /// <param name="id">확인하고자 하는 ID</param>
        /// <returns>존재 여부</returns>
        internal static bool IsGuidExit(Guid id)
        {
            string sqlCommandText = string.Format("SELECT COUNT(*) FROM {0} WHERE id = '{1}'", tableName, id.ToString());
            // Any count of one or more means the id is present. Because id is the primary key, the
            // count can only be 0 or 1.
            return Convert.ToInt32(SQLiteHelper.ExecuteScalar(TSQLiteHelper.Connection, sqlCommandText)) >= 1;
        }

        /// <summary>
        /// Needs the "category" column, which only the instrumentTable join supplies. Every
        /// caller's query includes that join, so passing a plain resultTable row here would fail on
        /// row["category"].
        /// </summary>
        private static DITRsultInfoHeader HeaderDataRowParse(DataRow row)
        {
            Guid id = new Guid(Convert.ToString(row["id"]));
            Guid taskId = new Guid(Convert.ToString(row["taskID"]));
            // The stored integer is read as UInt16 and then cast to the enum, so stored values
            // must fit that range.
            ResultType resultType = (ResultType)Convert.ToUInt16(row["resultType"]);
            string opt = Convert.ToString(row["operator"]);
            bool isPassed = Convert.ToBoolean(row["isPassed"]);
            DateTime time = Convert.ToDateTime(row["executeTime"]);
            string note = Convert.ToString(row["note"]);
            InstrumentCategory category = (InstrumentCategory)Convert.ToInt32(row["category"]);

            return new DITRsultInfoHeader(id, taskId, isPassed, resultType, opt, time, note, category);
        }

        /// <summary>
        /// Builds the column/value map that TSQLiteHelper writes. When isUpdate is true, id, taskID
        /// and executeTime are left out, so an update keeps the stored identity, owner and time and
        /// rewrites only the remaining columns and the blob.
        /// </summary>
        private static Dictionary<string, object> GetKeyValuePairs(DITResultInfo result, bool isUpdate)
        {
            Dictionary<string, object> keyValues = new Dictionary<string, object>();

            if (!isUpdate)
            {
                keyValues.Add("id", result.ID.ToString());
                keyValues.Add("taskID", result.InstrumentID.ToString());

                keyValues.Add("executeTime", result.ExecuteDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
            }

            keyValues.Add("resultType", (int)result.ResultType);
            keyValues.Add("operator", result.Operator);
            keyValues.Add("isPassed", result.IsPassed);

            // The whole result is serialized with protobuf into binaryData. Load, LoadResults and
            // LoadInstrumentResult read this blob back, so the header columns and the blob hold
            // the same data.
            MemoryStream stream = new MemoryStream();
            Serializer.Serialize<DITResultInfo>(stream, result);
            keyValues.Add("binaryData", stream.ToArray());

            keyValues.Add("note", result.Note);

            stream.Close();
            stream.Dispose();
            return keyValues;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal; for example, it's
        /// becomes it''s. A null value becomes an empty string.
        /// </summary>
        private static string EscapeSqlText(object value)
        {
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        internal static List<DITRsultInfoHeader> LoadResultsByTaskID(Guid taskID)
        {
            StringBuilder builder = new StringBuilder();
            // The inner join drops any result whose taskID has no row in instrumentTable, and the
            // join also supplies the category column.
            string cmd = "select resultTable.*,instrumentTable.category from resultTable inner join instrumentTable on " +
                "resultTable.taskID = instrumentTable.id where resultTable.taskID = '" + taskID.ToString() + "'";

            // The command holds no braces, because a Guid's default text form has none, so
            // AppendFormat copies it unchanged.
            builder.AppendFormat(CultureInfo.InvariantCulture, cmd);
            DataSet set = TSQLiteHelper.GetPage(builder.ToString());

            List<DITRsultInfoHeader> list = new List<DITRsultInfoHeader>(set.Tables[0].Rows.Count);
            foreach (DataRow row in set.Tables[0].Rows)
                list.Add(HeaderDataRowParse(row));

            return list;
        }

        /// <summary>
        /// Returns one page of an instrument's results, oldest first. For example, offsetIndex 40
        /// and count 20 give the 41st to 60th results by executeTime.
        /// </summary>
        internal static List<DITRsultInfoHeader> LoadResultsByTaskID(Guid taskID, int offsetIndex, int count)
        {
            StringBuilder builder = new StringBuilder();
            string cmd = "select resultTable.*,instrumentTable.category from resultTable inner join instrumentTable on resultTable.taskID = instrumentTable.id where resultTable.taskID = '" + taskID.ToString() + "'"
                        + string.Format(" order by executeTime limit {0} offset {1}", count, offsetIndex);

            builder.AppendFormat(CultureInfo.InvariantCulture, cmd);
            DataSet set = TSQLiteHelper.GetPage(builder.ToString());

            List<DITRsultInfoHeader> list = new List<DITRsultInfoHeader>(set.Tables[0].Rows.Count);
            foreach (DataRow row in set.Tables[0].Rows)
                list.Add(HeaderDataRowParse(row));

            return list;
        }

        /// <summary>
        /// Same paging as the overload above, but across all instruments.
        /// </summary>
        internal static List<DITRsultInfoHeader> LoadResults(int offsetIndex, int count)
        {
            StringBuilder builder = new StringBuilder();
            string cmd = "select resultTable.*,instrumentTable.category from resultTable inner join instrumentTable on resultTable.taskID = instrumentTable.id"
                        + string.Format(" order by executeTime limit {0} offset {1}", count, offsetIndex);

            builder.AppendFormat(CultureInfo.InvariantCulture, cmd);
            DataSet set = TSQLiteHelper.GetPage(builder.ToString());

            List<DITRsultInfoHeader> list = new List<DITRsultInfoHeader>(set.Tables[0].Rows.Count);
            foreach (DataRow row in set.Tables[0].Rows)
                list.Add(HeaderDataRowParse(row));

            return list;
        }

        /// <summary>
        /// ID값을 기준으로 특정 검사결과를 가져옵니다.
        /// </summary>
        /// <param name="id">검사결과 ID</param>
        /// <returns>검사결과</returns>
        internal static DITResultInfo Load(Guid id)
        {
            DITResultInfo ret = null;
            // Only the blob column is read; the header columns are not needed because the blob
            // holds the full result.
            using (SQLiteCommand com = new SQLiteCommand(string.Format("SELECT binaryData FROM {0} where id = '{1}'", tableName, id.ToString()), TSQLiteHelper.Connection))
            {
                using (SQLiteDataReader reader = com.ExecuteReader())
                {
                    // Only the first row is used. Since id is the primary key, there is at most
                    // one.
                    if (reader.Read())
                    {
                        Stream stream = TSQLiteHelper.GetStream(reader, 0);
                        Type type = typeof(DITResultInfo);
                        if (type != null)
                        {
                            try
                            {
                                // A blob that fails to deserialize leaves ret null, so callers get
                                // null both for a missing id and for an unreadable row.
                                ret = Serializer.Deserialize(type, stream) as DITResultInfo;
                            }
                            catch (Exception) { }
                        }
                        stream.Close();
                        stream.Dispose();
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// 검사결과를 추가합니다.
        /// </summary>
        /// <param name="result">추가할 검사결과</param>
        internal static void Add(DITResultInfo result)
        {
            // Inserts id, taskID and executeTime along with the other columns; see
            // GetKeyValuePairs.
            TSQLiteHelper.Add(tableName, GetKeyValuePairs(result, false));
        }

        /// <summary>
        /// 검사 결과를 업데이트 합니다.
        /// </summary>
        /// <param name="result">업데이트 데이터</param>
        internal static void Update(DITResultInfo result)
        {
            Dictionary<string, object> conditionKeyValuePairs = new Dictionary<string, object>();
            // The row is matched on id alone. Since update mode leaves id out of the value map,
            // the key itself never changes.
            conditionKeyValuePairs.Add("id", result.ID.ToString());

            TSQLiteHelper.Update(tableName, GetKeyValuePairs(result, true), conditionKeyValuePairs);
        }

        /// <summary>
        /// 장치의 모든 결과를 삭제합니다.
        /// </summary>
        /// <param name="taskID">장치 아이디</param>
        /// <returns>Delete Query</returns>
        internal static string DeleteTaskResultsCommandText(Guid taskID)
        {
            // Builds the statement only; nothing is deleted until the caller executes the returned
            // text.
            return string.Format("Delete from {0} where taskID = '{1}'", tableName, taskID);
        }

        /// <summary>
        /// 검사 결과를 삭제합니다.
        /// </summary>
        /// <param name="resultID">검사결과 아이디</param>
        /// <returns>result</returns>
        internal static string DeleteCommandText(Guid resultID)
        {
            return string.Format("Delete from {0} where id = '{1}'", tableName, resultID);
        }

        /// <summary>
        /// 검사 결과를 삭제합니다.
        /// </summary>
        /// <param name="ids">검사결과 아이디</param>
        /// <returns>result</returns>
        internal static string DeleteCommandTexts(string[] ids)
        {
            // The string[] is passed as object[] through array covariance.
            return SQLiteHelper.GetDeleteCommandText(tableName, "id", (object[])ids);
        }

        /// <summary>
        /// 모든 검사 결과를 삭제합니다.
        /// </summary>
        /// <returns>result</returns>
        internal static string DeleteAllCommandText()
        {
            return SQLiteHelper.GetDeleteAllCommandText(tableName);
        }

        /// <summary>
        /// Counts the rows the SCPI search would match. Each enabled condition adds " where " the
        /// first time and " and " after that. A negative ResultType or IsPassed, an empty Operators
        /// list, a disabled time bound or an empty TaskID each means no filter. This query has no
        /// instrumentTable join.
        /// </summary>
        internal static int GetSCPISearchCount(SCPIResultSearchCondition condication)
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendFormat(CultureInfo.InvariantCulture, "select id from {0}", tableName);

            bool isAddWhere = false;
            if (condication.ResultType >= 0)
            {
                if (isAddWhere == false)
                {
                    builder.Append(" where ");
                    isAddWhere = true;
                }
                else
                    builder.Append(" and ");

                builder.Append("resultType = '");
                builder.Append(condication.ResultType.ToString());
                builder.Append("'");
            }

            if (condication.IsPassed >= 0)
            {
                if (isAddWhere == false)
                {
                    builder.Append(" where ");
                    isAddWhere = true;
                }
                else
                    builder.Append(" and ");

                builder.Append("isPassed = '");
                builder.Append(condication.IsPassed.ToString());
                builder.Append("'");
            }

            if (condication.Operators.Count > 0)
            {
                if (isAddWhere == false)
                {
                    builder.Append(" where ");
                    isAddWhere = true;
                }
                else
                    builder.Append(" and ");

                string[] sqlOperStr = new string[condication.Operators.Count];
                for (int i = 0; i < condication.Operators.Count; i++)
                    sqlOperStr[i] = string.Format("'{0}'", EscapeSqlText(condication.Operators[i]));

                // Each operator is quoted and escaped; for example, operators A and B give
                // operator in ('A','B').
                builder.Append(string.Format("operator in ({0})", string.Join(",", sqlOperStr)));
            }

            if (condication.StartExecuteTimeEnable == true)
            {
                if (isAddWhere == false)
                {
                    builder.Append(" where ");
                    isAddWhere = true;
                }
                else
                    builder.Append(" and ");

                builder.Append("executeTime >= '");
                builder.Append(condication.StartExecuteTime.ToString("yyyy-MM-dd HH:mm:ss"));
                builder.Append("'");
            }

            if (condication.EndExecuteTimeEnable == true)
            {
                if (isAddWhere == false)
                {
                    builder.Append(" where ");
                    isAddWhere = true;
                }
                else
                    builder.Append(" and ");

                builder.Append("executeTime <= '");
                builder.Append(condication.EndExecuteTime.ToString("yyyy-MM-dd HH:mm:ss"));
                builder.Append("'");
            }

            if (condication.TaskID != Guid.Empty)
            {
                if (isAddWhere == false)
                {
                    builder.Append(" where ");
                    isAddWhere = true;
                }
                else
                    builder.Append(" and ");

                builder.Append("TaskID = '");
                builder.Append(condication.TaskID.ToString());
                builder.Append("'");
            }

            DataSet dataSet = SQLiteHelper.ExecuteDataSet(TSQLiteHelper.Connection, builder.ToString());

            int dataCount = dataSet.Tables[0].Rows.Count;

            // The count is capped at LatestCount when LatestCount is positive. For example, 35
            // matching rows with LatestCount 20 give 20, and with LatestCount 0 they give 35. This
            // agrees with the page limit in GetSCPISearchResults.
            return (condication.LatestCount > 0 && dataCount > condication.LatestCount) ? condication.LatestCount : dataCount;
        }

        /// <summary>
        /// Applies the same filters as GetSCPISearchCount, but selects the header columns plus the
        /// instrument category through the join. Only results whose taskID matches an instrument
        /// row are returned.
        /// </summary>
        internal static List<DITRsultInfoHeader> GetSCPISearchResults(SCPIResultSearchCondition condication, int offset, int count)
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendFormat(CultureInfo.InvariantCulture, "select {0},instrumentTable.category from {1} inner join instrumentTable on resultTable.taskID = instrumentTable.id", columsStr, tableName);

            bool isAddWhere = false;
            if (condication.ResultType >= 0)
            {
                if (isAddWhere == false)
                {
                    builder.Append(" where ");
                    isAddWhere = true;
                }
                else
                    builder.Append(" and ");

                builder.Append("resultType = '");
                builder.Append(condication.ResultType.ToString());
                builder.Append("'");
            }

            if (condication.IsPassed >= 0)
            {
                if (isAddWhere == false)
                {
                    builder.Append(" where ");
                    isAddWhere = true;
                }
                else
                    builder.Append(" and ");

                builder.Append("isPassed = '");
                builder.Append(condication.IsPassed.ToString());
                builder.Append("'");
            }

            if (condication.Operators.Count > 0)
            {
                if (isAddWhere == false)
                {
                    builder.Append(" where ");
                    isAddWhere = true;
                }
                else
                    builder.Append(" and ");

                string[] sqlOperStr = new string[condication.Operators.Count];
                for (int i = 0; i < condication.Operators.Count; i++)
                    sqlOperStr[i] = string.Format("'{0}'", EscapeSqlText(condication.Operators[i]));

                builder.Append(string.Format("operator in ({0})", string.Join(",", sqlOperStr)));
            }

            if (condication.StartExecuteTimeEnable == true)
            {
                if (isAddWhere == false)
                {
                    builder.Append(" where ");
                    isAddWhere = true;
                }
                else
                    builder.Append(" and ");

                builder.Append("executeTime >= '");
                builder.Append(condication.StartExecuteTime.ToString("yyyy-MM-dd HH:mm:ss"));
                builder.Append("'");
            }

            if (condication.EndExecuteTimeEnable == true)
            {
                if (isAddWhere == false)
                {
                    builder.Append(" where ");
                    isAddWhere = true;
                }
                else
                    builder.Append(" and ");

                builder.Append("executeTime <= '");
                builder.Append(condication.EndExecuteTime.ToString("yyyy-MM-dd HH:mm:ss"));
                builder.Append("'");
            }

            SQLiteParameter taskParameter = null;
            if (condication.TaskID != Guid.Empty)
            {
                if (isAddWhere == false)
                {
                    builder.Append(" where ");
                    isAddWhere = true;
                }
                else
                    builder.Append(" and ");

                // The task ID is bound as the @taskID parameter rather than spliced into the text.
                // resultTable is written out because instrumentTable is also part of this query.
                builder.Append("resultTable.taskID = @taskID");
                taskParameter = new SQLiteParameter("@taskID", condication.TaskID.ToString());
            }

            // With LatestCount set, results are ordered by time, newest first, and the page size is
            // min(count, LatestCount - offset). For example, count 50 and LatestCount 20 give 20 rows. Without it, no
            // order is requested, so row order is whatever SQLite returns.
            if (condication.LatestCount > 0)
                builder.Append(" order by executeTime desc limit '" + Math.Max(0, Math.Min(count, condication.LatestCount - offset)).ToString() + "' offset '" + offset.ToString() + "'");
            else
                builder.Append(" limit '" + count.ToString() + "' offset '" + offset.ToString() + "'");

            // The parameter overload is used only when the TaskID filter added @taskID to the
            // query text.
            DataSet dataSet = taskParameter == null ? SQLiteHelper.ExecuteDataSet(TSQLiteHelper.Connection, builder.ToString())
                : SQLiteHelper.ExecuteDataSet(TSQLiteHelper.Connection, builder.ToString(), taskParameter);

            List<DITRsultInfoHeader> list = new List<DITRsultInfoHeader>(dataSet.Tables[0].Rows.Count);
            foreach (DataRow row in dataSet.Tables[0].Rows)
                list.Add(HeaderDataRowParse(row));

            return list;
        }

        /// <summary>
        /// ID값을 기준으로 특정 검사결과를 가져옵니다.
        /// </summary>
        /// <param name="ids">검사결과 ID</param>
        /// <returns>검사결과</returns>
        internal static DITResultInfo[] LoadResults(string[] ids)
        {
            List<DITResultInfo> ret = new List<DITResultInfo>();
            // The IN list is built by GetResultIDsText. With no ORDER BY, rows come back in
            // whatever order SQLite returns, not in the order of ids.
            using (SQLiteCommand com = new SQLiteCommand(GetResultIDsText(ids), TSQLiteHelper.Connection))
            {
                using (SQLiteDataReader reader = com.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        DITResultInfo result = null;
                        Stream stream = TSQLiteHelper.GetStream(reader, 0);
                        Type type = typeof(DITResultInfo);
                        if (type != null)
                        {
                            try
                            {
                                // A row whose blob fails to deserialize is skipped, so the array
                                // can be shorter than ids.
                                result = Serializer.Deserialize(type, stream) as DITResultInfo;
                                ret.Add(result);
                            }
                            catch (Exception) { }
                        }
                        stream.Close();
                        stream.Dispose();
                    }
                }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Builds the SELECT that LoadResults runs. String items are quoted and escaped, and other
        /// items are appended as their escaped text. For example, {"a","b"} gives id IN ('a','b').
        /// A null ids gives an empty string.
        /// </summary>
        internal static string GetResultIDsText(object[] ids)
        {
            if (ids != null)
            {
                StringBuilder builder = new StringBuilder();
                bool first = true;

                foreach (object item in ids)
                {
                    if (first == true)
                    {
                        if (item is string)
                            builder.Append("'");
                        builder.Append(EscapeSqlText(item));
                        first = false;
                    }
                    else
                    {
                        builder.Append(",");
                        if (item is string)
                            builder.Append("'");
                        builder.Append(EscapeSqlText(item));
                    }

                    // Closes the quote opened above for string items, for both the first and later
                    // items.
                    if (item is string)
                        builder.Append("'");
                }

                return string.Format("SELECT binaryData FROM {0} where id IN ({1});", tableName, builder.ToString());
            }
            return string.Empty;
        }

        /// <summary>
        /// Binary Data를 기준으로 특정 검사결과를 가져옵니다.
        /// </summary>
        /// <param name="data">원본 Binary 데이터</param>
        /// <returns>검사결과</returns>
        internal static DITResultInfo LoadInstrumentResult(byte[] data)
        {
            DITResultInfo result = null;
            Stream stream = new MemoryStream(data);
            Type type = typeof(DITResultInfo);
            if (type != null)
            {
                try
                {
                    result = Serializer.Deserialize(type, stream) as DITResultInfo;
                }
                catch (Exception) { }
            }
            stream.Close();
            stream.Dispose();

            return result;
        }

        /// <summary>
        /// 결과 테이블을 공장 초기화 합니다.
        /// </summary>
        public static void FactoryReset()
        {
            // The table is reset first, and Vacuum runs afterward on the database that the reset
            // has already changed.
            TSQLiteHelper.FactoryReset(tableName);
            TSQLiteHelper.Vacuum();
        }
    }
}
