/*
 * Stores quick test results in one SQLite table, with a few header columns for listing plus a
 * protobuf-serialized copy of the whole result in binaryData. The static constructor creates the
 * table before any member runs, so every method can assume it exists. Writes build a column-value
 * dictionary in GetKeyValuePairs and pass it to TSQLiteHelper. Reads either parse header rows from
 * a page or deserialize the blob for one ID. Delete methods only return SQL text, and callers
 * execute it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using SOLVIZA.Documenting.Common;
using SOLVIZA.Documenting.DataInterface.Base;
using SOLVIZA.Documenting.DataInterface.QuickTest;
using SOLVIZA.Documenting.Helper;
using ProtoBuf;
using XmasCE.Data.SQLite;

namespace SOLVIZA.Documenting.DataAccess
{
    public class QuickTestResultTable
    {
        static private readonly string tableName;
        /// <summary>
        /// The header column list leaves out binaryData, so paged listing does not read the blobs.
        /// </summary>
        static private readonly string columsStr;

        static QuickTestResultTable()
        {
            tableName = "quickTestResultTable";
            columsStr = "id, name, sn, category, operator, executeTime";

            string[] column = new string[] { "id CHAR(36) PRIMARY KEY NOT NULL", "name VARCHAR", "sn VARCHAR", "category INT(2)", "operator VARCHAR", "executeTime DATETIME", "binaryData BLOB" };

            TSQLiteHelper.CreateTable(tableName, column);
        }

        internal static int GetTotalCount()
        {
            return TSQLiteHelper.GetCount(tableName);
        }

        internal static bool IsGuidExit(Guid id)
        {
            // The ID is written into the SQL as its Guid string, and any count of 1 or more means
            // it exists.
            string selectSql = string.Format("SELECT COUNT(*) FROM {0} WHERE id = '{1}'", tableName, id.ToString());

            return Convert.ToInt32(SQLiteHelper.ExecuteScalar(TSQLiteHelper.Connection, selectSql)) >= 1;
        }
        private static DIQuickTestResultHeader HeaderDataRowParse(DataRow row)
        {
            // The Guid constructor throws if the stored id is not a valid Guid string.
            Guid id = new Guid(Convert.ToString(row["id"]));
            string name = Convert.ToString(row["name"]);
            string sn = Convert.ToString(row["sn"]);
            string executeOperator = Convert.ToString(row["operator"]);
            // The category is stored as an integer and cast back to the enum here.
            InstrumentCategory category = (InstrumentCategory)Convert.ToInt32(row["category"]);
            DateTime executeTime = Convert.ToDateTime(row["executeTime"]);

            return new DIQuickTestResultHeader(id, name, sn, category, executeOperator, executeTime);
        }

        private static Dictionary<string, object> GetKeyValuePairs(DIQuickTestResult result, bool isUpdate)
        {
            Dictionary<string, object> keyValuePairs = new Dictionary<string, object>();
            // On update, id, category and executeTime are left out, so they keep the values
            // written at insert. Name, sn, operator and the blob are rewritten each time.
            if (!isUpdate) keyValuePairs.Add("id", result.ID.ToString());
            keyValuePairs.Add("name", result.Name);
            keyValuePairs.Add("sn", result.Device.SN);
            if (!isUpdate) keyValuePairs.Add("category", (int)result.Device.Category);
            keyValuePairs.Add("operator", result.Operator);
            // The time is stored as text to the second, so any fraction of a second is dropped.
            // Convert.ToDateTime parses it back in HeaderDataRowParse.
            if (!isUpdate) keyValuePairs.Add("executeTime", result.ExecuteDateTime.ToString("yyyy-MM-dd HH:mm:ss"));

            MemoryStream memory = new MemoryStream();
            // The blob holds the full result, so Load rebuilds it without reading the header
            // columns.
            Serializer.Serialize(memory, result);

            keyValuePairs.Add("binaryData", memory.ToArray());

            memory.Close();
            memory.Dispose();
            return keyValuePairs;
        }

        #region 供TResultManager接口对象调用
        internal static List<DIQuickTestResultHeader> LoadResults(int offsetIndex, int count)
        {
            // offsetIndex and count go straight to GetPage, and only the columns in columsStr are
            // selected.
            DataSet resultsDataSet = TSQLiteHelper.GetPage(tableName, columsStr, offsetIndex, count);
            List<DIQuickTestResultHeader> resultList = new List<DIQuickTestResultHeader>(resultsDataSet.Tables[0].Rows.Count);
            foreach (DataRow row in resultsDataSet.Tables[0].Rows)
            {
                resultList.Add(HeaderDataRowParse(row));
            }

            return resultList;
        }

        internal static DIQuickTestResult Load(Guid id)
        {
            DIQuickTestResult result = null;
            String commandStr = String.Format("SELECT binaryData FROM {0} where id = '{1}'", tableName, id.ToString());
            using (SQLiteCommand cmd = new SQLiteCommand(commandStr, TSQLiteHelper.Connection))
            {
                using (SQLiteDataReader dr = cmd.ExecuteReader())
                {
                    // If no row matches, result stays null and null is returned.
                    if (dr.Read())
                    {
                        Stream binaryData = TSQLiteHelper.GetStream(dr, 0);

                        Type type = typeof(DIQuickTestResult);
                        if (type != null)
                        {
                            try
                            {
                                result = Serializer.Deserialize(type, binaryData) as DIQuickTestResult;
                            }
                            catch (Exception)
                            {
                                // On a deserialization failure the stream is disposed before the
                                // exception is rethrown, so it is not left open.
                                binaryData.Dispose();
                                throw;
                            }
                        }
                        binaryData.Close();
                        binaryData.Dispose();
                    }
                }
            }
            return result;
        }

        internal static void Add(DIQuickTestResult result)
        {
            TSQLiteHelper.Add(tableName, GetKeyValuePairs(result, false));
        }

        internal static void Update(DIQuickTestResult result)
        {
            Dictionary<String, Object> condictions = new Dictionary<string, object>();
            condictions.Add("id", result.ID.ToString());
            // The row to update is matched by id, which GetKeyValuePairs leaves out of the update
            // values.
            TSQLiteHelper.Update(tableName, GetKeyValuePairs(result, true), condictions);
        }
        #endregion

        internal static String DeleteCommandText(Guid resultID)
        {
            // Only the SQL text is built here, so callers can run it together with other commands
            // in one ExcuteCommand list.
            return String.Format("Delete from {0} where id = '{1}'", tableName, resultID);
        }

        internal static String DeleteCommandTexts(string[] ids)
        {
            return SQLiteHelper.GetDeleteCommandText(tableName, "id", ids);
        }

        internal static String DeleteAllCommandText()
        {
            return SQLiteHelper.GetDeleteAllCommandText(tableName);
        }

        public static void FactoryReset()
        {
            // Calls TSQLiteHelper.FactoryReset for this table, then TSQLiteHelper.Vacuum.
            TSQLiteHelper.FactoryReset(tableName);
            TSQLiteHelper.Vacuum();
        }

    }
}
