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

}
