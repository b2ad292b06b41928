using System;
using System.Data;
using System.IO;
using Xunit;

namespace ZalleDor.Tests
{
    /// <summary>
    /// The program keeps its state in static fields, so the tests that start it run one at a time.
    /// </summary>
    [CollectionDefinition("Program", DisableParallelization = true)]
    public class ProgramCollection
    {
    }

    [Collection("Program")]
    public class StartTests
    {
        /// <summary>
        /// Points HOME at a new empty folder, so the start finds an empty profile.
        /// </summary>
        internal static string FreshProfile()
        {
            string home = Path.Combine(Path.GetTempPath(), "acl-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            return home;
        }

        [Fact]
        public void StartOnEmptyProfileCreatesLogAndSettingsAndReadsThemBack()
        {
            FreshProfile();
            Variables.userCall = "";
            MainWorker.OnStart();

            Assert.True(File.Exists(MainWorker.userPathFile));
            DataSet ds = AccessDatabaseManager.GetDatasetResetCounter(MainWorker.userPathFile, "SELECT * FROM tblContacts");
            Assert.True(ds.Tables[0].Columns.Contains("fldCall"));

            Variables.userCall = "K1ABC";
            MainWorker.SaveSettings("");
            Assert.True(File.Exists(MainWorker.userPathSettings + "/Settings.xml"));

            Variables.userCall = "";
            MainWorker.OnStart();
            Assert.Equal("K1ABC", Variables.userCall);
        }
    }
}
