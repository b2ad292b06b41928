/*
 * Stand-in for System.Data.OleDb (Jet/Access), which Mono does not implement.
 * OleDbCommand: runs one SQL statement written for Jet on the SQLite file behind an
 * OleDbConnection, after turning the Access-only parts of it into SQLite's.
 */
using System;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbCommand : IDisposable
    {
        #region Fields
        internal SqliteCommand SqliteCommand { get; }
        internal OleDbConnection Connection { get; }
        public OleDbParameterCollection Parameters { get; }
        #endregion

        #region Constructor
        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            Connection = connection;
            SqliteCommand = new SqliteCommand(TranslateAccessSql(cmdText), connection.SqliteConnection);
            Parameters = new OleDbParameterCollection(SqliteCommand);
        }
        #endregion

        #region Execute
        public int ExecuteNonQuery()
        {
            return SqliteCommand.ExecuteNonQuery();
        }

        public void Dispose()
        {
            SqliteCommand.Dispose();
        }
        #endregion

        #region Access SQL
        /// <summary>
        /// The program's SQL is plain SQL apart from the Access type names in its CREATE TABLE:
        /// - string (Jet TEXT) becomes TEXT COLLATE NOCASE. SQLite would give the bare name
        ///   "string" numeric affinity and store "0330" as 330; NOCASE keeps Jet's case-insensitive
        ///   text comparison, so fldCall = 'w1aw' still finds W1AW.
        /// - counter (Jet AutoNumber) becomes INTEGER. With the table's PRIMARY KEY (fldPrimaryKey)
        ///   that makes the column SQLite's row id, so the key numbers itself.
        /// double is understood by SQLite as it is. Other statements pass unchanged.
        /// </summary>
        internal static string TranslateAccessSql(string sql)
        {
            if (Regex.IsMatch(sql, @"^\s*CREATE\s+TABLE\b", RegexOptions.IgnoreCase))
            {
                sql = Regex.Replace(sql, @"\bstring\b", "TEXT COLLATE NOCASE", RegexOptions.IgnoreCase);
                sql = Regex.Replace(sql, @"\bcounter\b", "INTEGER", RegexOptions.IgnoreCase);
            }
            return sql;
        }
        #endregion
    }
}
