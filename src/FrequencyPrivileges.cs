namespace ZalleDor;

internal class FrequencyPrivileges
{
    public static string LastUpdatedDate = "";

    public static void OpenBandPlanFile(string filePath)
    {
        if (ApplicationPath.FileExists(filePath))
        {
            // The list is cleared only when the file exists, so a missing file leaves the earlier
            // plan and date in place.
            FrequencyPrivilegeList.FrequencyprivilegeList.Clear();

            var xx = FileFunctions.ReadAsciiFile(filePath, true);

            int cnt = 0;

            foreach (string x in xx)
            {
                try
                {
                    var xa = StringFunctions.ParseCommaDelimitedData(x);

                    // cnt rises only after a line parses without throwing, so if the first line
                    // fails, the next readable line is taken as the date.
                    if (cnt == 0)
                    {
                        LastUpdatedDate = xa[0];
                    }
                    else
                    {
                        VariablesFrequencyList addRecord = new()
                        {
                            fldBand             = xa[0],
                            fldLicenseClass     = xa[1],
                            fldModePhCwAll      = xa[2],
                            fldLowerLimit       = StringFunctions.TryParseStringToDouble(xa[3]),
                            fldUpperLimit       = StringFunctions.TryParseStringToDouble(xa[4])
                        };

                        FrequencyPrivilegeList.FrequencyprivilegeList.Add(addRecord);
                    }

                    // A row with fewer than five fields throws here and is skipped.
                    cnt++;
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// True when a segment of the band plan lets the licence class use frequency (MHz) in the
    /// mode's group (CW, PH or DIG). CW may be sent in every segment of the class; digital modes
    /// in the CW segments too; phone only in PH segments. ALL segments take every mode.
    /// </summary>
    public static bool IsWithinPrivileges(double frequency, string licenseClass, string mode)
    {
        string group = RigInterface.PH_CWorDig(mode);
        foreach (VariablesFrequencyList f in FrequencyPrivilegeList.FrequencyprivilegeList)
        {
            if (f.fldLicenseClass == licenseClass && frequency >= f.fldLowerLimit && frequency <= f.fldUpperLimit
                && (f.fldModePhCwAll == "ALL" || f.fldModePhCwAll == group || group == "CW" || (group == "DIG" && f.fldModePhCwAll == "CW")))
            {
                return true;
            }
        }
        return false;
    }
}
