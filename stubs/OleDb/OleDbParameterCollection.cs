/*
 * Stand-in for System.Data.OleDb (Jet/Access), which Mono does not implement.
 * OleDbParameterCollection: the values of a command's ? placeholders, handed on to its SQLite
 * command.
 */
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public sealed class OleDbParameterCollection
    {
        private readonly SqliteCommand command;

        internal OleDbParameterCollection(SqliteCommand command)
        {
            this.command = command;
        }

        /// <summary>
        /// Jet binds its ? placeholders by position and ignores the name, so the value is added
        /// without one: SQLite then binds unnamed values in the order they were added.
        /// </summary>
        public void AddWithValue(string parameterName, object value)
        {
            command.Parameters.Add(new SqliteParameter { Value = value });
        }
    }
}
