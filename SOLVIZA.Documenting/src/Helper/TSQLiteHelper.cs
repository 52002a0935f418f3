/*
 * Opens and owns the one SQLite connection that all data-access code shares, and prepares the
 * database file when the type is first used. The static constructor picks the file location,
 * creates the file or migrates the schema, and opens the connection. Every other member runs on
 * that open connection. Most members build SQL text and pass it to the SQLiteHelper from
 * XmasCE.Data.SQLite. String values are quoted through EscapeSqlValue, but table and column names
 * are inserted as they are. The ExcuteCommand overloads that take a list or an array run their
 * statements in one transaction and return the total number of affected rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Text;
using XmasCE.Data.SQLite;

namespace SOLVIZA.Documenting.Helper
{
    /// <summary>
    /// 数据库帮助类
    /// </summary>
    public class TSQLiteHelper
    {
        static readonly int database_version = 1;

        /// <summary>
        /// The default location on the SD card; the static constructor replaces it with the
        /// profiles folder when the SD card folder is missing.
        /// </summary>
        static readonly string dataFilePath = String.Format(@"{0}/TaskData.db", Core.FilePath.SDCard);
        /// <summary>
        /// Set once in the static constructor and never replaced or closed here, so every caller
        /// shares this connection.
        /// </summary>
        static SQLiteConnection connection = null;
         /// <summary>
        /// 数据库连接对象
        /// </summary>
        public static SQLiteConnection Connection
        {
            get { return connection; }
        }

        //构造
        static TSQLiteHelper()
        {
            // Field initializers run before this constructor body, so this line overrides the SD
            // card path chosen above.
            if (!Directory.Exists(Core.FilePath.SDCard))
                dataFilePath = String.Format(@"{0}/TaskData.db", Core.FilePath.Profiles_Task);

            //文件不存时，创建一个新的
            if (!File.Exists(dataFilePath))
            {
                // The folder is created before CreateFile, which needs the directory to exist.
                string folderPath = Path.GetDirectoryName(dataFilePath);
                if (!Directory.Exists(folderPath))
                    Directory.CreateDirectory(folderPath);

                SQLiteConnection.CreateFile(dataFilePath);
                connection = new SQLiteConnection();
                connection.ConnectionString = "Data Source=" + dataFilePath + "; Pooling=true; FailIfMissing=false";
                connection.Open();
                // A new file gets the current version at once, so the version check on the next
                // start finds nothing to migrate.
                SetDBUserVersion(database_version);
            }
            else
            {
                //打开链接
                connection = new SQLiteConnection();
                connection.ConnectionString = "Data Source=" + dataFilePath + "; Pooling=true; FailIfMissing=false";
                connection.Open();

                int version = GetDBUserVersion();
                if (version != database_version)
                {
                    try
                    {
                        // Only version 0 is migrated. Any other mismatched version is simply
                        // overwritten with the current one below.
                        if (version == 0)
                        {
                            UpdateVersion0To1();
                        }
                    }
                    catch (Exception)
                    {
                        // If the migration throws, the three tables are dropped so that their
                        // owners can create them again; the stored data is lost.
                        FactoryReset("resultTable");
                        FactoryReset("instrumentTable");
                        FactoryReset("groupTable");
                    }
                   
                    // The version is written even after the tables were dropped, so a failed
                    // migration is not tried again on the next start.
                    SetDBUserVersion(database_version);
                }
            }
           
        }

        //将结果表结构从版本0升级到版本1
        static void UpdateVersion0To1()
        {
            // The version 0 column definitions. The text is split on commas, so no single
            // definition may contain a comma.
            string str = @"id CHAR(36) PRIMARY KEY NOT NULL, taskID CHAR(36), resultType INT(1), operator VARCHAR, isPassed BOOLEAN DEFAULT ( 0 ), executeTime DATETIME,binaryData BLOB";
            string[] values = str.Split(',');
            //更改的列名添加到数据尾,以便后续数据插入，仅能增加，顺序不能变更
            string[] values2 = { "note VARCHAR" };

            //表名不能含关键字
            string _tempTableName = "_temp_resultTable";

            //更改表名
            string command0 = @"ALTER TABLE resultTable RENAME TO " + _tempTableName;
            // The old table is renamed first so that the new table can be created under the name
            // resultTable.
            ExcuteCommand(command0);

            //添加数据
            StringBuilder command1 = new StringBuilder();
            command1.Append("CREATE TABLE IF NOT EXISTS resultTable (");
            for (int i = 0; i < values.Length ; i++)
            {
                command1.Append(values[i] + ",");
            }
            //增加列
            for (int i = 0; i < values2.Length; i++)
            {
                // The last added column closes the column list. With one added column the
                // statement ends in "binaryData BLOB,note VARCHAR)".
                if (i == values2.Length - 1)
                {
                    command1.Append(values2[i] + ")");
                }
                else
                {
                    command1.Append(values2[i] + ",");
                }
            }

            ExcuteCommand(command1.ToString());

            StringBuilder command2 = new StringBuilder();
            // The copy uses select * and one literal by position, so it depends on new columns
            // being added only at the end, in the same order.
            command2.Append("INSERT INTO resultTable select *,");
            // Each copied row gets a single space as its note value.
            command2.Append("' ' FROM " + _tempTableName);
            ExcuteCommand(command2.ToString());

            //删除零时表
            FactoryReset(_tempTableName);
        }

        //将结果表结构从版本1恢复到版本0
        static void UpdateVersion1To0()
        {
            // The same version 0 column list as the upgrade uses; here the last definition closes
            // the statement.
            string str = @"id CHAR(36) PRIMARY KEY NOT NULL, taskID CHAR(36), resultType INT(1), operator VARCHAR, isPassed BOOLEAN DEFAULT ( 0 ), executeTime DATETIME,binaryData BLOB";
            string[] values = str.Split(',');
            //表名不能含关键字
            string _tempTableName = "_temp_resultTable";

            //更改表名
            string command0 = @"ALTER TABLE resultTable RENAME TO " + _tempTableName;
            ExcuteCommand(command0);

            //添加数据
            StringBuilder command1 = new StringBuilder();
            command1.Append("CREATE TABLE IF NOT EXISTS resultTable (");
            for (int i = 0; i < values.Length; i++)
            {
                if (i != values.Length-1)
                    command1.Append(values[i] + ",");
                else
                    command1.Append(values[i] + ")");
            }

            ExcuteCommand(command1.ToString());

            StringBuilder command2 = new StringBuilder();
            // The columns are named explicitly, so the copy drops note and keeps the other seven
            // columns in their old order.
            command2.Append("INSERT INTO resultTable select id,taskID,resultType,operator,isPassed,executeTime,binaryData");
            command2.Append(" FROM " + _tempTableName);
            ExcuteCommand(command2.ToString());

            //删除零时表
            FactoryReset(_tempTableName);
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        static string EscapeSqlValue(string value)
        {
            // Doubling single quotes keeps a value inside its quoted SQL string, so it's becomes
            // it''s; null comes back as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 设置数据库的版本号
        /// </summary>
        /// <param name="user_version">数据表版本号</param>
        public static void SetDBUserVersion(int user_version)
        {
            string cmd = String.Format("PRAGMA user_version = {0};", user_version);
            SQLiteHelper.Execute(connection, cmd);
        }

        /// <summary>
        /// 返回数据库表的当前版本
        /// </summary>
        /// <returns></returns>
        public static int GetDBUserVersion()
        {
            string getUserVerison = "PRAGMA user_version;";
            return Convert.ToInt32(SQLiteHelper.ExecuteScalar(connection, getUserVerison));
        }

        /// <summary>
        /// 在当前连接中创建一个表
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columns"></param>
        public static void CreateTable(string tableName, string[] columns)
        {
            // The table name and column definitions go straight to SQLiteHelper.CreateTable on the
            // shared connection.
            SQLiteHelper.CreateTable(connection, tableName, columns);
        }


        /// <summary>
        /// 查询表数据记录的数量
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>数量</returns>
        public static int GetCount(string tableName)
        {
            // Empty column and value mean no filter, so the whole table is counted.
            return GetCount(tableName, String.Empty, String.Empty);
        }

        /// <summary>
        /// 查询表数据记录的数量
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetCount(string tableName, string columnName, string value)
        {
            StringBuilder strCommand = new StringBuilder("SELECT count(*) FROM ");
            strCommand.Append(tableName);

            // The filter is added only when both column and value are non-empty; if either is
            // missing, every row is counted.
            if (!String.IsNullOrEmpty(columnName) && !string.IsNullOrEmpty(value))
                strCommand.AppendFormat(CultureInfo.InvariantCulture, 
                    " where {0} = '{1}'", columnName, EscapeSqlValue(value));

            // The count(*) scalar comes back as an object and is converted to int.
            return Convert.ToInt32(SQLiteHelper.ExecuteScalar(Connection, strCommand.ToString()));
        }

        public static void CreateIndexs(string tableName, string[] columns)
        {
            List<string> commamds = new List<string>();
            foreach (string column in columns)
            {
                // The index is named idx_ plus the table and column names, so "taskID" on resultTable
                // gives idx_resultTable_taskID. SQLite index names are shared across the whole
                // database, so the table name keeps indexes on different tables apart.
                string command = string.Format("Create Index if not exists idx_{1}_{0} on {1}({0})", column, tableName);
                commamds.Add(command);
            }
            ExcuteCommand(commamds);
        }

        #region 查询
        /// <summary>
        /// 查询数据库表中所有的数据
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>执行结果集</returns>
        public static DataSet Get(string tableName, string columnName, string value, bool isAsc)
        {
            // Unlike the filtered Get overload, this one always selects every column.
            StringBuilder stringCommand = new StringBuilder("SELECT * FROM ");
            stringCommand.Append(tableName);

            // Only value is checked; with a non-empty value, columnName must name a real column.
            if (!String.IsNullOrEmpty(value))
                stringCommand.AppendFormat(CultureInfo.InvariantCulture, 
                    " where {0} = '{1}'", columnName, EscapeSqlValue(value));
            // Ordering by rowid gives insertion order, or newest first when isAsc is false.
            stringCommand.Append(" order by rowid");
            if (!isAsc)
                stringCommand.Append(" DESC");

            return SQLiteHelper.ExecuteDataSet(connection, stringCommand.ToString(), null);
        }

        /// <summary>
        /// 查询数据库表中所有的数据
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns>执行结果集</returns>
        public static DataSet Get(string tableName, string columns, string conditionStr, string value)
        {
            StringBuilder stringCommand = new StringBuilder();
            // Always filters on one equality and returns newest first; columns is a column list
            // such as "id,taskID" or "*".
            stringCommand.AppendFormat(CultureInfo.InvariantCulture, "SELECT {0} FROM {1} WHERE {2} = '{3}' order by rowid desc",
                columns, tableName, conditionStr, EscapeSqlValue(value));

            return SQLiteHelper.ExecuteDataSet(connection, stringCommand.ToString(), null);
        }

        /// <summary>
        /// Shortcut for the four-argument Get with oldest-first order.
        /// </summary>
        public static DataSet Get(string tableName, string columnName, string value)
        {
            return Get(tableName, columnName, value, true);
        }

        public static DataSet GetPage(string tableName, string columns, string conditionStr, string conditionValue, int offset, int count)
        {
            StringBuilder stringCommand = new StringBuilder();

            /* ************************************
             * sqlite分页操作后，当总条目数小于count，反向翻页并不会按照预想的显示翻页后的条目，而是显示上次正向翻页时的显示。
             * ************************************/

            stringCommand.AppendFormat(CultureInfo.InvariantCulture, "SELECT {0} FROM {1} WHERE {2} = '{3}' order by rowid desc limit {4} offset {5}",
                columns, tableName, conditionStr, EscapeSqlValue(conditionValue), count, offset);

            return SQLiteHelper.ExecuteDataSet(connection, stringCommand.ToString(), null);
        }

        public static DataSet GetPage(string tableName, string columns, int offset, int count)
        {
            StringBuilder stringCommand = new StringBuilder();

            /* ************************************
             * sqlite分页操作后，当总条目数小于count，反向翻页并不会按照预想的显示翻页后的条目，而是显示上次正向翻页时的显示。
             * ************************************/

            stringCommand.AppendFormat(CultureInfo.InvariantCulture, "SELECT {0} FROM {1} order by rowid desc limit {2} offset {3}",
                columns, tableName, count, offset);

            return SQLiteHelper.ExecuteDataSet(connection, stringCommand.ToString(), null);
        }

        /// <summary>
        /// Runs caller-built SQL as it is, for queries the other overloads cannot express.
        /// </summary>
        public static DataSet GetPage(string command)
        {
            return SQLiteHelper.ExecuteDataSet(connection, command, null);
        }

        #endregion

        #region 增加
        /// <summary>
        /// 添加一条数据
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="dic">数据项，键为列名，值为该列对应的数据</param>
        public static void Add(string tableName, Dictionary<string, object> dic)
        {
            // Keys of dic are column names and values are the column values; the insert runs on
            // the shared connection.
            SQLiteHelper.Insert(connection, tableName, dic);
        }

        /// <summary>
        /// 添加一条数据
        /// </summary>
        /// <param name="cmd">SQLiteCommand类</param>
        /// <param name="tableName">表名</param>
        /// <param name="dic">数据项，键为列名，值为该列对应的数据</param>
        public static void Add(SQLiteCommand cmd, string tableName, Dictionary<string, object> dic)
        {
            // Uses the caller's command, so the insert can join a transaction the caller has set
            // on it.
            SQLiteHelper.Insert(cmd, tableName, dic);
        } 
        #endregion

        #region 更改
        /// <summary>
        /// 创建一个数据修改命令。
        /// </summary>
        /// <param name="cmd">要修改的命令实例</param>
        /// <param name="tableName">表格实例</param>
        /// <param name="dic">修改的数据</param>
        /// <param name="dicCond">指向要修改的数据字段,以及对应的数据</param>
        public static void Update(SQLiteCommand cmd, string tableName, Dictionary<string, object> dic, Dictionary<string, object> dicCond)
        {
            SQLiteHelper.Update(cmd, tableName, dic, dicCond);
        }
        /// <summary>
        /// 创建一个数据修改命令。
        /// </summary>
        /// <param name="cmd">要修改的命令实例</param>
        /// <param name="tableName">表格实例</param>
        /// <param name="dic">修改的数据</param>
        /// <param name="colCond">指向要修改的数据字段</param>
        /// <param name="varCond">修改数据字段对应的参数</param>
        public static void Update(SQLiteCommand cmd, string tableName, Dictionary<string, object> dic, string colCond, object varCond)
        {
            SQLiteHelper.Update(cmd, tableName, dic, colCond, varCond);
        }

        /// <summary>
        /// 修改表数据
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="dicData">修改的数据，键为列名，值为新的数据</param>
        /// <param name="dicCond">条件，键为列名，值为对应的数据</param>
        public static void Update(string tableName, Dictionary<string, object> dicData, Dictionary<string, object> dicCond)
        {
            // Creates a short-lived command on the shared connection and disposes of it after the
            // update.
            using (SQLiteCommand command = new SQLiteCommand(Connection))
            {
                SQLiteHelper.Update(command, tableName, dicData, dicCond);
            }
        }
        #endregion


        #region 删除
        /// <summary>
        /// 删除表数据
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="column">字段名</param>
        /// <param name="values">字段值</param>
        /// <returns></returns>
        public static int Delete(string tableName, string column, List<string> values)
        {
            // All given values are passed as an array, so rows matching any of them on column are
            // deleted.
            return SQLiteHelper.Delete(connection, tableName, column, values.ToArray());
        }

        /// <summary>
        /// 删除表数据
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="column">字段名</param>
        /// <param name="value">字段值</param>
        /// <returns></returns>
        public static int Delete(string tableName, string column, string value)
        {
            return SQLiteHelper.Delete(connection, tableName, column, new string[] { value });

        }
        #endregion

       
        #region 操作数据库
        /// <summary>
        /// 批量执行SQL语句
        /// 多条SQL语句批量执行，它们属于同一个事务，要么全部执行成功，要么全部失败。
        /// </summary>
        /// <param name="commandText">要执行的SQL语句集</param>
        public static int ExcuteCommand(List<string> commandText)
        {
            // All statements share one transaction, so they are committed together or not at all.
            using (SQLiteTransaction transAction = connection.BeginTransaction())
            {
                using (SQLiteCommand cmd = new SQLiteCommand(connection))
                {
                cmd.Transaction = transAction;
                try
                {
                    int count = 0;
                    for (int i = 0; i < commandText.Count; i++)
                    {
                        string text = commandText[i];
                        // Blank or whitespace-only entries are skipped, so callers may add empty
                        // strings to the list.
                        if (text.Trim().Length > 0)
                        {
                            cmd.CommandText = text;
                            // Returns the sum of the affected-row counts; for two deletes removing
                            // 3 and 2 rows it returns 5.
                            count += cmd.ExecuteNonQuery();
                        }
                    }

                    transAction.Commit();
                    return count;
                }
                catch
                {
                    // Any failure rolls back every statement in the list. The method then returns
                    // 0, the same value as when nothing matched.
                    transAction.Rollback();
                    return 0;
                }
                }
            }
        }

        /// <summary>
        /// 批量执行SQL语句
        /// 多条SQL语句批量执行，它们属于同一个事务，要么全部执行成功，要么全部失败。
        /// </summary>
        /// <param name="commands">要执行的SQL命令集</param>
        public static int ExcuteCommand(SQLiteCommand[] commands)
        {
            using (SQLiteTransaction transAction = connection.BeginTransaction())
            {
                int count = 0;
                foreach (var command in commands)
                {
                    // Each command is moved into this transaction before it runs.
                    command.Transaction = transAction;
                    // These calls are outside the try block, so an exception here goes to the
                    // caller without the explicit Rollback call below.
                    count += command.ExecuteNonQuery();
                }
                try
                {
                    transAction.Commit();
                    return count;
                }
                catch
                {
                    transAction.Rollback();
                    return 0;
                }
            }
        }

        /// <summary>
        /// 执行一条SQL语句
        /// </summary>
        /// <param name="command">要执行的SQL语句</param>
        public static object ExcuteCommand(string command)
        {
            // Runs one statement on its own, outside any transaction, and returns its scalar
            // result, which the migration steps ignore.
            return SQLiteHelper.ExecuteScalar(connection, command);
        }

        /// <summary>
        /// 读取一个数据流，这里是为了取大数据，将数据分成小包缓存解决的。
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="columnIndx"></param>
        /// <returns></returns>
        public static Stream GetStream(SQLiteDataReader reader, int columnIndx)
        {
            byte[] buf = new byte[2048];
            long bytesRead;
            long offset = 0;
            MemoryStream ms = new MemoryStream();

            // GetBytes returns how many bytes it copied from offset, and 0 at the end; a 5000-byte
            // blob is read as 2048, 2048 and 904 bytes.
            while ((bytesRead = reader.GetBytes(columnIndx, offset, buf, 0, buf.Length)) > 0)
            {
                // 资料分到缓存中，一次 write 2k (2048 bytes)，分次写入内存
                ms.Write(buf, 0, (int)bytesRead);
                offset += bytesRead;
            }
            //set the result stream
            ms.Position = 0;

            return ms;
        }

        /// <summary>
        /// 恢复为出厂设置
        /// </summary>
        public static void FactoryReset(string tableName)
        {
            // Drops the named table through SQLiteHelper; the migration code also uses this to
            // remove its temporary table.
            SQLiteHelper.DropTable(connection, tableName);
        }

        public static void Vacuum()
        {
            // VACUUM rebuilds the database file, which can make it smaller after many deletes.
            SQLiteHelper.Execute(connection, "VACUUM");
        }



        #endregion
    }
}
