/*
 * Stand-in for System.Data.OleDb (Jet/Access), which Mono does not implement.
 * OleDbDataAdapter: fills a DataSet from a SELECT run on the SQLite file behind an
 * OleDbConnection, with the column types Jet would give.
 */
using System;
using System.Data;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbDataAdapter : IDisposable
    {
        #region Fields
        private readonly OleDbCommand selectCommand;

        public OleDbCommand SelectCommand
        {
            get { return selectCommand; }
        }
        #endregion

        #region Constructor
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            selectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }
        #endregion

        #region Fill
        /// <summary>
        /// Adds the result as the table named "Table", as OleDb does, and returns the row count.
        /// SQLite hands back whole numbers as Int64; Jet's counter and COUNT(*) are 32-bit Long
        /// Integers, and the program unboxes them as int, so such columns are filled as Int32.
        /// Like OleDb, a closed connection is opened for the fill and closed again after it.
        /// </summary>
        public int Fill(DataSet dataSet)
        {
            OleDbConnection connection = selectCommand.Connection;
            bool openedHere = connection.State != ConnectionState.Open;
            if (openedHere)
            {
                connection.Open();
            }

            try
            {
                DataTable table = dataSet.Tables.Contains("Table") ? dataSet.Tables["Table"] : dataSet.Tables.Add("Table");
                int rowCount = 0;

                using (SqliteDataReader reader = selectCommand.SqliteCommand.ExecuteReader())
                {
                    if (table.Columns.Count == 0)
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            Type fieldType = reader.GetFieldType(i);
                            table.Columns.Add(reader.GetName(i), fieldType == typeof(long) ? typeof(int) : fieldType);
                        }
                    }

                    object[] values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        for (int i = 0; i < values.Length; i++)
                        {
                            if (values[i] is long)
                            {
                                values[i] = Convert.ToInt32(values[i]);
                            }
                        }
                        table.Rows.Add(values);
                        rowCount++;
                    }
                }
                return rowCount;
            }
            finally
            {
                if (openedHere)
                {
                    connection.Close();
                }
            }
        }

        public void Dispose()
        {
            selectCommand.Dispose();
        }
        #endregion
    }
}
