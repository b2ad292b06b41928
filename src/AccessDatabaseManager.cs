/*
 * Talks to the Access (.mdb) log through System.Data.OleDb. Two ways of working: the
 * ...ResetCounter calls open a connection for the one statement or query and close it again, so the
 * file is free between calls (other network clients share it); the persistent connection, named
 * by OpenAccessPersistentConnection, stays open across SendSQLCommandStayOpen calls for bulk
 * writes until CloseMDBConnection. Callers pass either the .mdb path or a whole Jet connection
 * string.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;

namespace ZalleDor
{
    internal class AccessDatabaseManager
    {
        #region Fields
        private static OleDbConnection persistentConnection = null;
        // The persistent connection is used from background threads (bulk saves) and closed from
        // the UI thread.
        private static readonly object persistentLock = new object();
        #endregion

        #region Connection Strings
        /// <summary>
        /// A path becomes a Jet 4.0 connection string; a string that already names a Provider
        /// (DupeCheck passes one) is used as it is.
        /// </summary>
        private static string ConnectionStringFor(string fileOrConnectionString)
        {
            if (fileOrConnectionString.IndexOf("Provider=", StringComparison.OrdinalIgnoreCase) > -1)
            {
                return fileOrConnectionString;
            }
            return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + fileOrConnectionString;
        }
        #endregion

        #region Create
        /// <summary>
        /// Makes a new, empty database file with no tables (on Windows ADOX's Catalog.Create does
        /// this; the OleDb stand-in keeps the log in SQLite, for which an empty file is an empty
        /// database). Returns false, after telling the user, when the file exists already or cannot
        /// be made. databaseName is the log's name for that message.
        /// </summary>
        public static bool CreateNewAccessDatabase(string fileName, string databaseName)
        {
            try
            {
                // A persistent connection left open on a replaced file would keep writing into the
                // old one, so it is closed; the next SendSQLCommandStayOpen opens the new file.
                CloseMDBConnection();
                if (File.Exists(fileName))
                {
                    MessageBox.Show("Unable to create " + databaseName + " because the file already exists:\r\n\r\n" + fileName, "Error Creating Database", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                using (FileStream fs = File.Create(fileName))
                {
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to create " + databaseName + ":\r\n\r\n" + fileName + "\r\n\r\n" + ex.Message, "Error Creating Database", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }
        #endregion

        #region Persistent Connection
        /// <summary>
        /// Points the persistent connection at fileName, closing the one held before. The file is
        /// opened on the first SendSQLCommandStayOpen, so callers may name a file here and create
        /// or replace it afterwards (new log, Save As, the temp file of a rebuild).
        /// </summary>
        public static void OpenAccessPersistentConnection(string fileName)
        {
            lock (persistentLock)
            {
                if (persistentConnection != null)
                {
                    persistentConnection.Dispose();
                }
                persistentConnection = new OleDbConnection(ConnectionStringFor(fileName));
            }
        }

        /// <summary>
        /// Closes the persistent connection so the file is free (copy, delete, rename). The file it
        /// names is kept, so a later SendSQLCommandStayOpen opens it again.
        /// </summary>
        public static void CloseMDBConnection()
        {
            lock (persistentLock)
            {
                if (persistentConnection != null && persistentConnection.State != ConnectionState.Closed)
                {
                    persistentConnection.Close();
                }
            }
        }

        /// <summary>
        /// Runs one statement on the persistent connection, opening it if needed and leaving it
        /// open. Returns false when no file has been named or the statement fails.
        /// </summary>
        public static bool SendSQLCommandStayOpen(string sql)
        {
            lock (persistentLock)
            {
                if (persistentConnection == null)
                {
                    return false;
                }
                try
                {
                    if (persistentConnection.State != ConnectionState.Open)
                    {
                        persistentConnection.Open();
                    }
                    using (OleDbCommand command = new OleDbCommand(sql, persistentConnection))
                    {
                        command.ExecuteNonQuery();
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Database error.\r\n\r\n" + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
        }
        #endregion

        #region One-Statement Calls
        /// <summary>
        /// Opens the file, runs one statement (insert, update, delete, CREATE TABLE) and closes it
        /// again. Returns false, after telling the user, when the file cannot be opened or the
        /// statement fails.
        /// </summary>
        public static bool SendSQLCommandResetCounter(string fileName, string sql)
        {
            try
            {
                using (OleDbConnection connection = new OleDbConnection(ConnectionStringFor(fileName)))
                {
                    connection.Open();
                    using (OleDbCommand command = new OleDbCommand(sql, connection))
                    {
                        command.ExecuteNonQuery();
                    }
                    connection.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Database error in " + fileName + "\r\n\r\n" + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Runs a query on its own connection and returns the rows as table 0 of a DataSet. When the
        /// query fails the user is told and the DataSet holds one empty table, so callers reading
        /// Tables[0].Rows see no rows instead of failing a second time. values fill the query's ?
        /// placeholders in order.
        /// </summary>
        public static DataSet GetDatasetResetCounter(string fileName, string sql, params object[] values)
        {
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection connection = new OleDbConnection(ConnectionStringFor(fileName)))
                using (OleDbDataAdapter adapter = new OleDbDataAdapter(sql, connection))
                {
                    foreach (object value in values)
                    {
                        adapter.SelectCommand.Parameters.AddWithValue("?", value);
                    }
                    adapter.Fill(ds);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Database error reading " + fileName + "\r\n\r\n" + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ds = new DataSet();
                ds.Tables.Add("Table");
            }
            return ds;
        }
        #endregion

        #region Indexes
        /// <summary>
        /// Runs a CREATE INDEX statement on the file; same as SendSQLCommandResetCounter, named for
        /// what the callers use it for.
        /// </summary>
        public static bool AddIndexToFieldInFile(string fileName, string sql)
        {
            return SendSQLCommandResetCounter(fileName, sql);
        }

        /// <summary>
        /// True when tableName has an index called indexName. A file that cannot be read counts as
        /// having none, after the user is told.
        /// </summary>
        public static bool DetermineIfIndexExists(string fileName, string tableName, string indexName)
        {
            try
            {
                using (OleDbConnection connection = new OleDbConnection(ConnectionStringFor(fileName)))
                {
                    connection.Open();
                    DataTable schema = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Indexes, new object[] { null, null, indexName, null, tableName });
                    connection.Close();
                    return schema.Rows.Count > 0;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to read the indexes of " + fileName + "\r\n\r\n" + ex.Message, "Database Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }
        #endregion
    }
}
