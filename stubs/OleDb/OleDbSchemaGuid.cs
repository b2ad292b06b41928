/*
 * Stand-in for System.Data.OleDb (Jet/Access), which Mono does not implement.
 * OleDbSchemaGuid: the schema rowset names that OleDbConnection.GetOleDbSchemaTable takes; only
 * Indexes is asked for.
 */
using System;

namespace System.Data.OleDb
{
    public sealed class OleDbSchemaGuid
    {
        // OLE DB's DBSCHEMA_INDEXES.
        public static readonly Guid Indexes = new Guid("c8b5221e-5cf3-11ce-ade5-00aa0044773d");
    }
}
