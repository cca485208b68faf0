/*
 * Runs the two Dropbox sync jobs with DropNetClient.RemoteFolder set to a temp folder, which the
 * tests then read and write as the remote side. The merge sync must bring two diverging copies of
 * the recipe database together on both sides. The file sync must replace an older remote file and
 * recreate the data folder's subfolders under the remote PelteDex folder. Both tests set the
 * static DalConfigurationManager paths, so they run one after another in the Services collection.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DropNet;
using PelteDex.DAL;
using PelteDex.Services;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    [Collection("Services")]
    public class ServicesDropboxTests
    {
        [Fact]
        public void SmartSyncMergesAChangedRemoteDatabaseAndUploadsTheResult()
        {
            string local = ServicesStandIn.NewFolder();
            DropNetClient.RemoteFolder = ServicesStandIn.NewFolder();
            // The remote database sits in a PelteDex folder below the remote root, where the test
            // expects the sync to find it.
            string remoteDb = Path.Combine(DropNetClient.RemoteFolder, "PelteDex", "recipes.db3");
            DalConfigurationManager.DataDirectory = local;
            DalConfigurationManager.FilePath = Path.Combine(local, "recipes.db3");
            new SqLiteDal(DalConfigurationManager.FilePath).CreateDatabase(false);
            AddRecipe(DalConfigurationManager.FilePath, "Pea soup");
            Directory.CreateDirectory(Path.GetDirectoryName(remoteDb));
            // The copy is taken after Pea soup and before the other two adds, so the remote gains
            // Beef stew and the local gains Scones: each side holds one recipe the other lacks.
            File.Copy(DalConfigurationManager.FilePath, remoteDb);
            AddRecipe(remoteDb, "Beef stew");
            AddRecipe(DalConfigurationManager.FilePath, "Scones");

            string synced = null;
            var sync = new DropboxMergeSync("token", "secret");
            // SyncComplete hands over a string naming the synced files; it is kept to check that
            // the database was among them.
            sync.SyncComplete += (s, files) => synced = files;
            sync.DoSync();

            // Both sides must end with the union of all three names, compared in sorted order.
            Assert.Equal(new[] { "Beef stew", "Pea soup", "Scones" }, RecipeNames(DalConfigurationManager.FilePath));
            Assert.Equal(new[] { "Beef stew", "Pea soup", "Scones" }, RecipeNames(remoteDb));
            Assert.Contains("recipes.db3", synced);
        }

        [Fact]
        public void ABackupSyncReplacesTheOlderRemoteCopyOfAFile()
        {
            string local = ServicesStandIn.NewFolder();
            DropNetClient.RemoteFolder = ServicesStandIn.NewFolder();
            string remote = Path.Combine(DropNetClient.RemoteFolder, "PelteDex", "notes.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(remote));
            File.WriteAllText(remote, "old");
            // The remote copy is made an hour older than the local file, so the local "new" text
            // is the newer one.
            File.SetLastWriteTimeUtc(remote, System.DateTime.UtcNow.AddHours(-1));
            DalConfigurationManager.DataDirectory = local;
            File.WriteAllText(Path.Combine(local, "notes.txt"), "new");
            Directory.CreateDirectory(Path.Combine(local, "icons"));
            File.WriteAllText(Path.Combine(local, "icons", "cup.png"), "icon");

            new DropboxFileSync("token", "secret") { SyncMode = Constants.DropboxSyncModes.TwoWayKeep }.DoSync();

            Assert.Equal("new", File.ReadAllText(remote));
            // the data folder's subfolder is made below the remote root, not at the local folder's full path
            Assert.Equal("icon", File.ReadAllText(Path.Combine(DropNetClient.RemoteFolder, "PelteDex", "icons", "cup.png")));
            // Only the PelteDex folder may sit at the remote root.
            Assert.Equal(new[] { "PelteDex" }, Directory.GetDirectories(DropNetClient.RemoteFolder).Select(Path.GetFileName));
        }

        private static void AddRecipe(string file, string name)
        {
            new SqLiteDal(file).AddRecipes(new IRecipe[] { new RecipeBase { Name = name } }, null);
        }

        /// <summary>
        /// Names are sorted and put in a list, so the order in which rows are stored doesn't affect
        /// the comparison.
        /// </summary>
        private static IEnumerable<string> RecipeNames(string file)
        {
            return new SqLiteDal(file).GetRecipes().Select(r => r.Name).OrderBy(n => n).ToList();
        }
    }
}
