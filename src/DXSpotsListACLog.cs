/*
 * The DX cluster spots received this session, oldest first. Form1 appends each spot that passes
 * the filters and drops the oldest one when the list is full.
 */
using System.Collections.Generic;

namespace ZalleDor
{
    public class DXSpotsListACLog
    {
        public static List<VariablesDXSpotRecordACLog> DXSpotslist = new List<VariablesDXSpotRecordACLog>();
    }
}
