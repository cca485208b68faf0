/*
 * Checks the program's start-up path. Settings are written, and WPFConfiguration.LoadConfiguration
 * copies them into the data layer and shared configuration. A new database is created and filled
 * from the sample zip, and the licence code reports trial days and refuses bad keys. Each test
 * that touches the database first gets its own temp folder through NewFolder and Configure, so no
 * two tests write the same data file.
 */
using System;
using System.IO;
using System.Linq;
using Importer;
using Infralution.Licensing;
using PelteDex.DAL;
using PelteDex.Licensing;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    /// <summary>
    /// The program's start duties: configuration from the settings, the first run's new database
    /// with the sample data, and the licence check. They set the settings and the data layer's
    /// configuration, which other tests share, so they run alone.
    /// </summary>
    [Collection("Program")]
    public class ProgramTests
    {
        /// <summary>
        /// Makes a fresh folder under the temp path; the GUID in "N" form (32 hex digits, no
        /// hyphens) keeps each call's folder distinct.
        /// </summary>
        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "program-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Order matters: the settings must be written before LoadConfiguration, which carries them
        /// into DalConfigurationManager and SharedConfigurationManager, as the next test checks.
        /// </summary>
        private static void Configure(string folder)
        {
            PelteDex.Properties.Settings.Default.DatabasePath = Path.Combine(folder, "recipes.db3");
            PelteDex.Properties.Settings.Default.SnapshotsPath = Path.Combine(folder, "snapshots");
            WPFConfiguration.LoadConfiguration();
        }

        [Fact]
        public void ConfigurationFromSettingsSetsTheDataFileAndSnapshotFolder()
        {
            string folder = NewFolder();
            Configure(folder);

            Assert.Equal(Path.Combine(folder, "recipes.db3"), DalConfigurationManager.FilePath);
            Assert.Equal(Path.Combine(folder, "snapshots"), SharedConfigurationManager.SnapshotsPath);
        }

        [Fact]
        public void FirstRunCreatesTheDatabaseAndImportsTheSampleData()
        {
            Configure(NewFolder());
            var dal = new SqLiteDal();
            dal.CreateDatabase(true);

            // as WinInstaller does, from the program folder
            string sampleData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sampledata.zip");
            // The zip is named by FileName while FileContents stays empty; import messages go to
            // the console through LegacyLogger.
            Importer.Importer.ImportXml(new[] { new ImportFile { FileName = sampleData, FileContents = string.Empty, FileType = Constants.DataType.Zip } },
                true, true, new LegacyLogger(Console.WriteLine));
            dal.UpgradeIfRequired();

            var names = dal.GetRecipes().Select(r => r.Name).ToList();
            Assert.Contains("Tomato Soup", names);
            Assert.Contains("Pancakes", names);
            // GetRecipes only supplies the ID; the ingredients are checked on the full recipe
            // fetched again by GetRecipe.
            IRecipe soup = dal.GetRecipe(dal.GetRecipes().First(r => r.Name == "Tomato Soup").ID);
            Assert.Contains(soup.Ingredients, i => i.Name == "tomatoes");
        }

        [Fact]
        public void TheTrialIsCountedFromTheFirstDayOfUse()
        {
            EvaluationMonitor monitor = PelteDexLicense.GetEvaluationMonitor();
            Assert.False(monitor.Invalid);
            // DaysInUse of at least 1 shows that the first day of use already counts.
            Assert.True(monitor.DaysInUse >= 1);
        }

        [Theory]
        [InlineData("<data><version>1.7.4</version><user>Ann</user></data>")]
        [InlineData("<data><version>1.9.2</version><user>Ann</user><expires>2001-01-01</expires></data>")]
        [InlineData("not a key")]
        public void ValidateLicenseRefusesOldExpiredAndUnreadableKeys(string productInfo)
        {
            // Each key is refused for a different reason: version 1.7.4, an expires date in the
            // past, and text that is not XML. ValidateLicense gives a non-null result for each,
            // and the test reads that as the refusal.
            Assert.NotNull(PelteDexLicense.ValidateLicense(new EncryptedLicense("KEY", 1, productInfo)));
        }
    }

    /// <summary>
    /// DisableParallelization keeps this collection from running alongside any other collection,
    /// since these tests write the static settings and data-layer configuration.
    /// </summary>
    [CollectionDefinition("Program", DisableParallelization = true)]
    public class ProgramCollection
    {
    }
}
