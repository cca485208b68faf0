/*
 * Tests clearing the database and snapshots, exporting icons to a zip, creating a database for a
 * new path, checking for and downloading an update, and refusing a licence key. Tests that depend
 * on the settings call Configure first. Configure points the database and snapshot paths at a
 * fresh folder and reloads the configuration, so each test starts from its own empty files.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using Galrador;
using Infralution.Licensing;
using PelteDex.DAL;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    /// <summary>
    /// The jobs of WinOptions, WinUpdater and the licence install dialog, through the classes under them.
    /// </summary>
    [Collection("Services")]
    public class OptionsTests
    {
        /// <summary>
        /// This is the Services collection's shared fixture, which xUnit passes to the constructor;
        /// the update test takes its server address from it.
        /// </summary>
        private readonly ServicesStandIn standIn;

        public OptionsTests(ServicesStandIn standIn)
        {
            this.standIn = standIn;
        }

        private static string Configure()
        {
            string folder = ServicesStandIn.NewFolder();
            PelteDex.Properties.Settings.Default.DatabasePath = Path.Combine(folder, "recipes.db3");
            PelteDex.Properties.Settings.Default.SnapshotsPath = Path.Combine(folder, "snapshots");
            // The settings are written before LoadConfiguration so that the configuration it loads
            // carries the new folder's paths.
            WPFConfiguration.LoadConfiguration();
            return folder;
        }

        [Fact]
        public void ClearDatabaseEmptiesTheDatabaseAndTheSnapshotFolder()
        {
            string folder = Configure();
            var dal = new SqLiteDal();
            dal.CreateDatabase(false);
            dal.AddRecipes(new IRecipe[] { new RecipeBase { Name = "Pea soup" } }, null);
            dal.AddDefinitions(new[] { new DefinitionBase(0, "braise", "cook slowly") }, null);
            Directory.CreateDirectory(Path.Combine(folder, "snapshots"));
            File.WriteAllText(Path.Combine(folder, "snapshots", "soup.jpg"), "jpg");

            // as WinOptions.ClearDatabase
            new SqLiteDal().ClearDatabase(true, true, true, true, true, true, true, true, true, true, true);
            // Every one of the eleven flags is true, so the clear covers everything it can. The
            // configuration read next gives the snapshot folder that is cleared with it.
            WPFConfiguration config = WPFConfiguration.GetConfig();
            // The snapshot folder is removed with its files and then made again empty, rather than
            // emptied one file at a time.
            Directory.Delete(config.SnapshotsPath, true);
            Directory.CreateDirectory(config.SnapshotsPath);

            Assert.Empty(dal.GetRecipes());
            Assert.Empty(dal.GetDefinitions());
            Assert.Empty(Directory.GetFiles(Path.Combine(folder, "snapshots")));
        }

        [Fact]
        public void IconsExportedOverAnEarlierExportMakeAWholeZip()
        {
            string folder = ServicesStandIn.NewFolder();
            DalConfigurationManager.DataDirectory = folder;
            Directory.CreateDirectory(Path.Combine(folder, "icons"));
            foreach (int size in new[] { 16, 24, 32 })
                File.WriteAllText(Path.Combine(folder, "icons", "glass_" + size + ".png"), "png");
            string export = Path.Combine(folder, "icons.zip");
            // A 100000-byte file of zeros already sits at the export path, as an earlier export
            // would leave there.
            File.WriteAllBytes(export, new byte[100000]);

            // as WinOptions.ExportIcons, to the last export file again
            PelteDexBLL.ExportIcons(export);

            // Exactly three entries, one per icon size, are expected, so exporting over the old
            // file must produce a complete archive of only the new icons.
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(export))
                Assert.Equal(3, zip.Count);
        }

        [Fact]
        public void SavingANewDatabasePathCreatesAnEmptyDatabase()
        {
            string folder = Configure();

            // as WinOptions.Save, for a database path with no file
            string oldDB = PelteDex.Properties.Settings.Default.DatabasePath;
            WPFConfiguration.LoadConfiguration();
            // The folder is new and has no database file yet, so this branch always runs here and
            // creates one.
            if (!File.Exists(oldDB))
            {
                new SqLiteDal().CreateDatabase(false);
            }

            Assert.Equal(Path.Combine(folder, "recipes.db3"), DalConfigurationManager.FilePath);
            Assert.True(File.Exists(DalConfigurationManager.FilePath));
            Assert.Empty(new SqLiteDal().GetRecipes());
            // A database that was just created is expected to need no upgrade.
            Assert.False(new SqLiteDal().UpgradeIfRequired());
        }

        [Fact]
        public void UpdateCheckFindsANewerVersionAndDownloadsIt()
        {
            PelteDex.Properties.Settings.Default.UpdateURL = standIn.Server.BaseAddress + "/update";

            // as WinUpdater.Window_Loaded and DownloadNewVersion
            Version currentVersion = Constants.GetVersion();
            string strResult = HttpRequestUtility.MakeGetRequest(PelteDex.Properties.Settings.Default.UpdateURL, "?app=peltedex&version=" + currentVersion.ToString(4));
            XmlDocument appcast = new XmlDocument();
            // A null resolver stops the parser from fetching any external DTD or entity that the
            // reply names.
            appcast.XmlResolver = null;
            appcast.LoadXml(strResult);
            // The reply lists applications. The entry whose name attribute is PelteDex gives the
            // latest version and the download link.
            XmlNode appcastItem = appcast.SelectSingleNode("/applications/application[@name='PelteDex']");
            Version latestVersion = new Version(appcastItem.SelectSingleNode("latest").InnerText);
            string tempFilename = Path.GetTempFileName();
            new WebClient().DownloadFile(new Uri(appcastItem.SelectSingleNode("link").InnerText), tempFilename);

            Assert.True(latestVersion > currentVersion);
            byte[] download = File.ReadAllBytes(tempFilename);
            // A zip archive begins with the bytes "PK", so the downloaded file is checked as a
            // zip.
            Assert.Equal(new byte[] { (byte)'P', (byte)'K' }, new[] { download[0], download[1] });
        }

        [Fact]
        public void ALicenceKeyEnteredInTheInstallDialogIsRefused()
        {
            // as EncryptedLicenseInstallDialog.OnAuthenticateKey and OnAuthenticateKeyComplete: only a licence is installed
            object result = new EncryptedLicenseProvider().ValidateLicenseKey("PLTX-4KQ9-ZB2M-77HD");

            // Any result other than an EncryptedLicense counts as a refused key.
            Assert.False(result is EncryptedLicense);
        }
    }
}
