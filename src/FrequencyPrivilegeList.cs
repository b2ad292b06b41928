/*
 * Shared static list of band plan segments, each giving band, licence class, mode group and
 * frequency range.
 */
using System.Collections.Generic;

namespace ZalleDor;

public class FrequencyPrivilegeList
{
    public static List<VariablesFrequencyList> FrequencyprivilegeList = new();
}

public class VariablesFrequencyList
{
    public string fldBand;
    public string fldLicenseClass;
    public string fldModePhCwAll;
    /// <summary>
    /// Inclusive bounds in MHz, matched with &gt;= and &lt;=.
    /// </summary>
    public double fldLowerLimit;
    public double fldUpperLimit;
}
