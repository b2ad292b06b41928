/*
 * Fills the shared state list from a comma-delimited states.txt file in the shared user folder. It
 * also looks up one state by name and writes, to two controls, the bearing and the distance in
 * miles between that state's coordinates and the user's position.
 */
using System.Windows.Forms;

namespace ZalleDor
{
    public class StateListFunctions
    {
        public static void GetStateBearingAndDistance(string st, Control bearing, Control distance)
        {
            VariablesStateRecords r = new VariablesStateRecords();

            // Find compares names with exact, case-sensitive equality and returns null when
            // nothing matches, in which case neither control is changed.
            r = StateList.Statelist.Find(c => c.state == st);

            if (r != null)
            {
                // N0 formatting rounds to a whole number with group separators; for example,
                // 1234.6 shows as 1,235 under an en-US culture.
                bearing.Text = "Bearing: " + MainWorker.CalculateBearing(r.lat, r.lng, Variables.userLatitude, Variables.userLongitude).ToString("N0");
                distance.Text = "Miles: " + MainWorker.CalculateDistance(r.lat, r.lng, Variables.userLatitude, Variables.userLongitude).ToString("N0");
            }
        }

        public static void LoadStateList()
        {
            try
            {
                string stateListFile = MainWorker.userPathShared + @"\states.txt";

                if (ApplicationPath.FileExists(stateListFile))
                {
                    // Records are appended to whatever is already in the list, in file order.
                    foreach (string l in FileFunctions.ReadAsciiFile(stateListFile, true))
                    {
                        VariablesStateRecords r = new VariablesStateRecords();
                        var data = StringFunctions.ParseCommaDelimitedData(l);
                        // A line with fewer than three fields throws on indexing, which stops the
                        // load and shows the message below; records added before that line stay in
                        // the list.
                        r.state = data[0];
                        r.lat = 0.0;
                        r.lng = 0.0;
                        // A coordinate that fails to parse leaves the record at 0.0 and the record
                        // is still added.
                        double.TryParse(data[1], out r.lat);
                        double.TryParse(data[2], out r.lng);
                        StateList.Statelist.Add(r);
                    }
                }
            }
            catch
            {
                MessageBox.Show("Unable to load states file.", "Unable to load states file");
            }
        }
    }
}
