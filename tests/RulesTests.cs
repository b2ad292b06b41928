/*
 * Checks lookups and storage that don't involve the rig: country, zones, continent and prefix from
 * a call sign through the prefix list, great-circle bearing and distance, settings of several
 * types saved and read back through MainWorker.OnStart, and SQL run against a new Access-format
 * log file. The settings test starts from a fresh profile, and the class shares the Program
 * collection with the other tests that change static state.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    [Collection("Program")]
    public class RulesTests
    {
        /// <summary>
        /// GetInfoMainForm writes its results into controls, so throwaway ones are made and their
        /// text is returned as country, CQ zone, ITU zone, continent and prefix.
        /// </summary>
        private static string[] Lookup(string call)
        {
            TextBox cont = new TextBox(), country = new TextBox(), cq = new TextBox(), itu = new TextBox(), prefix = new TextBox();
            Label bearing = new Label(), miles = new Label();
            GetInfoFromCall.GetInfoMainForm(call, cont, country, cq, itu, prefix, bearing, miles, false, true);
            return new[] { country.Text, cq.Text, itu.Text, cont.Text, prefix.Text };
        }

        [Fact]
        public void CountryAndZonesComeFromTheCallAndItsPortablePrefix()
        {
            CountryList.OpenCountryListFile(Path.Combine(ApplicationPath.AppPath, "arrlpre3.txt"));

            Assert.Equal(new[] { "USA", "05", "08", "NA", "K1" }, Lookup("K1ABC"));
            Assert.Equal(new[] { "Japan", "25", "45", "AS", "JA1" }, Lookup("JA1XYZ"));
            // A prefix before the slash or a country after it sets the country, while /P keeps the
            // home call's country.
            Assert.Equal("Germany", Lookup("DL/K1ABC")[0]);
            Assert.Equal("Canada", Lookup("K1ABC/VE3")[0]);
            Assert.Equal("USA", Lookup("K1ABC/P")[0]);
        }

        [Fact]
        public void BearingAndDistanceFollowTheGreatCircle()
        {
            // From 0N 0E to 0N 90W (longitudes are west-positive): a quarter of the equator, due west.
            Assert.Equal(270, MainWorker.CalculateBearing(0, 90, 0, 0), 1);
            // A quarter of the equator, checked to the nearest whole unit.
            Assert.Equal(6213.6, MainWorker.CalculateDistance(0, 90, 0, 0), 0);
            // Due north from the station.
            Assert.Equal(0, MainWorker.CalculateBearing(60, 0, 10, 0) % 360, 1);
        }

        [Fact]
        public void SettingsOfEachKindAreReadBackUnderTheirKeys()
        {
            StartTests.FreshProfile();
            // The first OnStart prepares the fresh profile for saving; the second, after the
            // values are overwritten, must read every saved value back.
            MainWorker.OnStart();
            Variables.userGrid = "FN31PR";
            Variables.userLatitude = 41.71;
            Variables.RecordRST = false;
            Variables.MainListDefaultCount = 20;
            Variables.TextBoxBackColor = Color.FromArgb(10, 20, 30);
            Variables.TextBoxFont = new Font("DejaVu Sans", 11F, FontStyle.Bold);
            Variables.FormFont = new Font("DejaVu Sans", 9F);
            Variables.FormBearingDistContFont = new Font("DejaVu Sans", 14F);
            MainWorker.SaveSettings("");
            // Colours and fonts are saved by their own call, separate from the other settings.
            MainWorker.SaveColorsAndFonts();

            Variables.userGrid = "";
            Variables.userLatitude = 0;
            Variables.RecordRST = true;
            Variables.MainListDefaultCount = 50;
            Variables.TextBoxBackColor = Color.White;
            Variables.TextBoxFont = null;
            Variables.FormFont = null;
            // FormBearingDistContFont is not overwritten before this, so its check below only
            // shows that the font isn't lost.
            MainWorker.OnStart();

            Assert.Equal("FN31PR", Variables.userGrid);
            Assert.Equal(41.71, Variables.userLatitude);
            Assert.False(Variables.RecordRST);
            Assert.Equal(20, Variables.MainListDefaultCount);
            // The colours are compared by ARGB value, because Color equality also compares how the
            // colour was made, not just its channels.
            Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), Variables.TextBoxBackColor.ToArgb());
            Assert.Equal(11F, Variables.TextBoxFont.Size);
            Assert.True(Variables.TextBoxFont.Bold);
            Assert.Equal(9F, Variables.FormFont.Size);
            Assert.Equal(14F, Variables.FormBearingDistContFont.Size);
        }

        [Fact]
        public void AccessTypesOfTheLogBecomeSqliteTypes()
        {
            // A new file name for each run keeps the test from meeting a log left by an earlier
            // run.
            string file = Path.Combine(Path.GetTempPath(), "acl-" + Guid.NewGuid().ToString("N") + ".mdb");
            Assert.True(AccessDatabaseManager.CreateNewAccessDatabase(file, "tblTest"));
            Assert.True(AccessDatabaseManager.SendSQLCommandResetCounter(file, "CREATE TABLE tblTest (fldKey counter, fldText string, fldNum double, PRIMARY KEY (fldKey))"));
            Assert.True(AccessDatabaseManager.SendSQLCommandResetCounter(file, "INSERT INTO tblTest (fldText, fldNum) VALUES ('0330', 1.5)"));
            Assert.True(AccessDatabaseManager.SendSQLCommandResetCounter(file, "INSERT INTO tblTest (fldText, fldNum) VALUES ('w1aw', 2)"));

            // The stored 'w1aw' is matched by 'W1AW', so text comparison ignores case, and '0330'
            // keeps its leading zero as text.
            DataSet ds = AccessDatabaseManager.GetDatasetResetCounter(file, "SELECT * FROM tblTest WHERE fldText = 'W1AW' OR fldText = '0330' ORDER BY fldKey");
            Assert.Equal(2, ds.Tables[0].Rows.Count);
            // The counter column is read back as int and numbers the rows from 1 in insert order.
            Assert.Equal(1, (int)ds.Tables[0].Rows[0]["fldKey"]);
            Assert.Equal("0330", ds.Tables[0].Rows[0]["fldText"]);
            Assert.Equal(2, (int)ds.Tables[0].Rows[1]["fldKey"]);
        }
    }
}
