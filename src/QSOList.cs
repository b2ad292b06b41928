/*
 * The whole log in memory: one record per contact, in ascending primary key order, rebuilt from
 * the database by MainWorker.OpenLogFile and appended to as contacts are logged.
 */
using System.Collections.Generic;

namespace ZalleDor
{
    public class QSOList
    {
        public static List<VariablesQSORecord> QSOlist = new List<VariablesQSORecord>();
    }
}
