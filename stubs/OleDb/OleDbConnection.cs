/*
 * Stand-in for System.Data.OleDb (Jet/Access), which Mono does not implement.
 * The files in stubs/OleDb replace just the OleDb members that AccessDatabaseManager calls and hand
 * the work on to SQLite through Mono.Data.Sqlite. The log keeps its .mdb name: the Jet connection
 * string's Data Source is opened as a SQLite database file at the same path.
 * OleDbConnection: opens, closes and reports on that file, and answers the one schema question the
 * program asks (which indexes exist).
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : IDisposable
    {
        #region Fields
        // The SQLite connection that does the work; the command and the adapter run on it.
        internal SqliteConnection SqliteConnection { get; }
        #endregion

        #region Constructor
        /// <summary>
        /// Takes a Jet connection string such as
        /// "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=C:\Logs\LogData.mdb" and points SQLite at the
        /// Data Source path. Provider and the other Jet keys have no meaning for SQLite and are dropped.
        /// </summary>
        public OleDbConnection(string connectionString)
        {
            SqliteConnection = new SqliteConnection(ToSqliteConnectionString(connectionString));
        }
        #endregion

        #region Connection
        public ConnectionState State
        {
            get { return SqliteConnection.State; }
        }

        public void Open()
        {
            SqliteConnection.Open();
        }

        public void Close()
        {
            SqliteConnection.Close();
        }

        public void Dispose()
        {
            SqliteConnection.Dispose();
        }
        #endregion

        #region Schema
        /// <summary>
        /// Only OleDbSchemaGuid.Indexes is served. The restrictions follow OLE DB's order for
        /// indexes: TABLE_CATALOG, TABLE_SCHEMA, INDEX_NAME, TYPE, TABLE_NAME; a null entry means
        /// "any". The table holds one row per matching index, with TABLE_NAME and INDEX_NAME.
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            if (schema != OleDbSchemaGuid.Indexes)
            {
                throw new NotSupportedException("This OleDb stand-in answers only OleDbSchemaGuid.Indexes.");
            }

            object indexName = RestrictionAt(restrictions, 2);
            object tableName = RestrictionAt(restrictions, 4);

            DataTable result = new DataTable("Indexes");
            result.Columns.Add("TABLE_NAME", typeof(string));
            result.Columns.Add("INDEX_NAME", typeof(string));

            // Jet names are case-insensitive, so the names are compared the same way here.
            string sql = "SELECT tbl_name, name FROM sqlite_master WHERE type = 'index'"
                + " AND (@indexName IS NULL OR name = @indexName COLLATE NOCASE)"
                + " AND (@tableName IS NULL OR tbl_name = @tableName COLLATE NOCASE)";
            using (SqliteCommand command = new SqliteCommand(sql, SqliteConnection))
            {
                command.Parameters.AddWithValue("@indexName", indexName);
                command.Parameters.AddWithValue("@tableName", tableName);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Rows.Add(reader.GetString(0), reader.GetString(1));
                    }
                }
            }
            return result;
        }

        private static object RestrictionAt(object[] restrictions, int position)
        {
            if (restrictions == null || restrictions.Length <= position || restrictions[position] == null)
            {
                return DBNull.Value;
            }
            return restrictions[position];
        }
        #endregion

        #region Connection String
        /// <summary>
        /// The Data Source of the Jet string becomes SQLite's Data Source. FailIfMissing keeps Jet's
        /// behaviour of refusing to open a file that does not exist, instead of SQLite's making one.
        /// </summary>
        private static string ToSqliteConnectionString(string jetConnectionString)
        {
            DbConnectionStringBuilder jet = new DbConnectionStringBuilder();
            jet.ConnectionString = jetConnectionString;
            string path = jet.ContainsKey("Data Source") ? jet["Data Source"].ToString() : "";

            // The program writes Windows paths ("...\\LogData.mdb"); the native SQLite library
            // is not reached by Mono's path mapping, so the separators are turned here.
            if (Path.DirectorySeparatorChar == '/')
            {
                path = path.Replace('\\', '/');
            }

            DbConnectionStringBuilder sqlite = new DbConnectionStringBuilder();
            sqlite["Data Source"] = path;
            sqlite["FailIfMissing"] = "True";
            return sqlite.ConnectionString;
        }
        #endregion
    }
}
