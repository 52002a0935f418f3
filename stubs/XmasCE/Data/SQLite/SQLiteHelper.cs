// Stand-in for the outside framework's XmasCE.Data.SQLite.SQLiteHelper: runs SQL on a
// System.Data.SQLite connection or command. The statements it builds itself take their values as
// parameters; the text it is given runs as it is.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;

namespace XmasCE.Data.SQLite
{
    public static class SQLiteHelper
    {
        public static int Execute(SQLiteConnection connection, string commandText)
        {
            using (SQLiteCommand command = new SQLiteCommand(commandText, connection))
                return command.ExecuteNonQuery();
        }

        public static object ExecuteScalar(SQLiteConnection connection, string commandText)
        {
            using (SQLiteCommand command = new SQLiteCommand(commandText, connection))
                return command.ExecuteScalar();
        }

        public static DataSet ExecuteDataSet(SQLiteConnection connection, string commandText, params SQLiteParameter[] parameters)
        {
            using (SQLiteCommand command = new SQLiteCommand(commandText, connection))
            {
                if (parameters != null)
                    command.Parameters.AddRange(parameters);
                DataSet dataSet = new DataSet();
                using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(command))
                    adapter.Fill(dataSet);
                return dataSet;
            }
        }

        public static void CreateTable(SQLiteConnection connection, string tableName, string[] columns)
        {
            Execute(connection, string.Format("CREATE TABLE IF NOT EXISTS {0} ({1})", tableName, string.Join(", ", columns)));
        }

        public static void DropTable(SQLiteConnection connection, string tableName)
        {
            Execute(connection, "DROP TABLE IF EXISTS " + tableName);
        }

        public static int Insert(SQLiteConnection connection, string tableName, Dictionary<string, object> values)
        {
            using (SQLiteCommand command = new SQLiteCommand(connection))
                return Insert(command, tableName, values);
        }

        public static int Insert(SQLiteCommand command, string tableName, Dictionary<string, object> values)
        {
            command.Parameters.Clear();
            List<string> names = new List<string>(values.Keys);
            string[] marks = new string[names.Count];
            for (int i = 0; i < names.Count; i++)
                marks[i] = AddParameter(command, "v", i, values[names[i]]);
            command.CommandText = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", tableName, string.Join(", ", names.ToArray()), string.Join(", ", marks));
            return command.ExecuteNonQuery();
        }

        public static int Update(SQLiteCommand command, string tableName, Dictionary<string, object> values, string conditionColumn, object conditionValue)
        {
            Dictionary<string, object> conditions = new Dictionary<string, object>();
            conditions.Add(conditionColumn, conditionValue);
            return Update(command, tableName, values, conditions);
        }

        public static int Update(SQLiteCommand command, string tableName, Dictionary<string, object> values, Dictionary<string, object> conditions)
        {
            command.Parameters.Clear();
            StringBuilder text = new StringBuilder("UPDATE " + tableName + " SET ");
            int i = 0;
            foreach (KeyValuePair<string, object> pair in values)
                text.Append(i == 0 ? "" : ", ").Append(pair.Key).Append(" = ").Append(AddParameter(command, "v", i++, pair.Value));
            AppendWhere(command, text, conditions);
            command.CommandText = text.ToString();
            return command.ExecuteNonQuery();
        }

        /// <summary>Deletes the rows whose column holds one of the values.</summary>
        public static int Delete(SQLiteConnection connection, string tableName, string column, string[] values)
        {
            using (SQLiteCommand command = new SQLiteCommand(connection))
            {
                string[] marks = new string[values.Length];
                for (int i = 0; i < values.Length; i++)
                    marks[i] = AddParameter(command, "v", i, values[i]);
                command.CommandText = string.Format("DELETE FROM {0} WHERE {1} IN ({2})", tableName, column, string.Join(", ", marks));
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The text of a delete of the rows whose column holds one of the values. The caller runs
        /// it as text, so the values are written in as quoted literals.
        /// </summary>
        public static string GetDeleteCommandText(string tableName, string column, object[] values)
        {
            string[] literals = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
                literals[i] = values[i] is string ? "'" + ((string)values[i]).Replace("'", "''") + "'" : Convert.ToString(values[i], System.Globalization.CultureInfo.InvariantCulture);
            return string.Format("DELETE FROM {0} WHERE {1} IN ({2})", tableName, column, string.Join(", ", literals));
        }

        public static string GetDeleteAllCommandText(string tableName)
        {
            return "DELETE FROM " + tableName;
        }

        private static void AppendWhere(SQLiteCommand command, StringBuilder text, Dictionary<string, object> conditions)
        {
            int i = 0;
            foreach (KeyValuePair<string, object> pair in conditions)
                text.Append(i == 0 ? " WHERE " : " AND ").Append(pair.Key).Append(" = ").Append(AddParameter(command, "c", i++, pair.Value));
        }

        private static string AddParameter(SQLiteCommand command, string prefix, int index, object value)
        {
            string name = "@" + prefix + index;
            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            return name;
        }
    }
}
