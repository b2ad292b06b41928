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

            var lines = FileFunctions.ReadAsciiFile(filePath, true);

            int cnt = 0;

            foreach (string line in lines)
            {
                try
                {
                    var fields = StringFunctions.ParseCommaDelimitedData(line);

                    // cnt rises only after a line parses without throwing, so if the first line
                    // fails, the next readable line is taken as the date.
                    if (cnt == 0)
                    {
                        LastUpdatedDate = fields[0];
                    }
                    else
                    {
                        VariablesFrequencyList addRecord = new()
                        {
                            fldBand             = fields[0],
                            fldLicenseClass     = fields[1],
                            fldModePhCwAll      = fields[2],
                            fldLowerLimit       = StringFunctions.TryParseStringToDouble(fields[3]),
                            fldUpperLimit       = StringFunctions.TryParseStringToDouble(fields[4])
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
