/*
 * Tests database merging and Dropbox backup and restore on small SQLite files, each created with
 * one recipe of its own name. A merge or copy then shows up in which recipe names a file holds.
 * RecipeNames reads those names back sorted, so each assert compares an ordered array. The merge
 * tests copy the incoming file to a temporary file and merge it into the local one with
 * DatabaseMerger.Merge. They then copy the merged TemporaryPath over the local file. The Dropbox
 * tests set the static DropNetClient.RemoteFolder and DalConfigurationManager.DataDirectory to new
 * folders, set SyncMode and SyncResolution, and call DoSync.
 */
using System;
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
    /// <summary>
    /// The jobs of WinSynchronize, through the classes it calls, in the order it calls them.
    /// </summary>
    [Collection("Services")]
    public class SynchronizeTests
    {
        /// <summary>
        /// Creates a database file at folder/name holding exactly one recipe and returns its full
        /// path.
        /// </summary>
        private static string NewDatabase(string folder, string name, string recipeName)
        {
            string path = Path.Combine(folder, name);
            var dal = new SqLiteDal(path);
            dal.CreateDatabase(false);
            dal.AddRecipes(new IRecipe[] { new RecipeBase { Name = recipeName } }, null);
            return path;
        }

        private static IEnumerable<string> RecipeNames(string file)
        {
            // ToList reads the names at once, before the method returns, rather than when the
            // assert enumerates them.
            return new SqLiteDal(file).GetRecipes().Select(r => r.Name).OrderBy(n => n).ToList();
        }

        [Fact]
        public void AnotherDatabaseIsMergedIntoTheCurrentOne()
        {
            string folder = ServicesStandIn.NewFolder();
            string local = NewDatabase(folder, "recipes.db3", "Pea soup");
            string other = NewDatabase(folder, "device.db3", "Beef stew");

            // as SyncWinMobile65: the other file is read into a temporary copy, merged, and the result replaces the local file
            string tempPath = Path.GetTempFileName();
            // Path.GetTempFileName already creates an empty file, so the copy must be allowed to
            // overwrite it; Merge then reads this copy, and the other file keeps only its own
            // recipe.
            File.Copy(other, tempPath, true);
            DatabaseMergeResult results = DatabaseMerger.Merge(local, tempPath);
            // Merge writes its result to TemporaryPath; the local file changes only when that
            // result is copied over it.
            File.Copy(results.TemporaryPath, local, true);

            Assert.Equal(new[] { "Beef stew", "Pea soup" }, RecipeNames(local));
            Assert.Equal(new[] { "Beef stew" }, RecipeNames(other));
        }

        private static DropboxMergeSync NewDropboxSync(out string localDb, out string remoteDb)
        {
            string local = ServicesStandIn.NewFolder();
            // The remote database lives at RemoteFolder/PelteDex/recipes.db3, so every test starts
            // with an empty remote folder of its own.
            DropNetClient.RemoteFolder = ServicesStandIn.NewFolder();
            DalConfigurationManager.DataDirectory = local;
            localDb = NewDatabase(local, "recipes.db3", "Pea soup");
            remoteDb = Path.Combine(DropNetClient.RemoteFolder, "PelteDex", "recipes.db3");
            Directory.CreateDirectory(Path.GetDirectoryName(remoteDb));
            NewDatabase(Path.GetDirectoryName(remoteDb), "recipes.db3", "Beef stew");
            // The remote copy is one hour old; the backup test leaves the just-created local file
            // newer, while the restore test ages the local file to two hours so the remote copy is
            // newer.
            File.SetLastWriteTimeUtc(remoteDb, DateTime.UtcNow.AddHours(-1));
            return new DropboxMergeSync("token", "secret");
        }

        [Fact]
        public void DropboxBackupReplacesTheRemoteDatabaseWithTheLocalOne()
        {
            string localDb, remoteDb;
            var sync = NewDropboxSync(out localDb, out remoteDb);
            // A file that exists only in the remote folder must be gone after the backup, so the
            // backup does not merely add the local database next to it.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(remoteDb), "old.txt"), "gone");

            // as WinSynchronize.DropBoxBackup
            sync.SyncMode = Constants.DropboxSyncModes.TwoWayKeep;
            sync.SyncResolution = Constants.DropBoxSyncResolution.PreferLocal;
            sync.LastSynced = string.Empty;
            // With PreferLocal, the remote database ends with only the local recipe and keeps none
            // of its own.
            sync.DoSync();

            Assert.Equal(new[] { "Pea soup" }, RecipeNames(remoteDb));
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(remoteDb), "old.txt")));
        }

        [Fact]
        public void DropboxRestoreReplacesTheLocalDatabaseWithTheRemoteOne()
        {
            string localDb, remoteDb;
            var sync = NewDropboxSync(out localDb, out remoteDb);
            // A file that exists only in the local folder must be gone after the restore.
            File.WriteAllText(Path.Combine(Path.GetDirectoryName(localDb), "new.txt"), "gone");
            // the Dropbox copy changed after the local one
            File.SetLastWriteTimeUtc(localDb, DateTime.UtcNow.AddHours(-2));

            // as WinSynchronize.DropBoxRestore
            sync.SyncMode = Constants.DropboxSyncModes.OneWayRemoteKeep;
            sync.LastSynced = string.Empty;
            sync.SyncResolution = Constants.DropBoxSyncResolution.PreferServer;
            // With PreferServer, the local database ends with only the remote recipe.
            sync.DoSync();

            Assert.Equal(new[] { "Beef stew" }, RecipeNames(localDb));
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(localDb), "new.txt")));
        }

        [Fact]
        public void PhoneDatabaseIsMergedKeepingTheLocalWinesAndDrinks()
        {
            string folder = ServicesStandIn.NewFolder();
            string local = NewDatabase(folder, "recipes.db3", "Pea soup");
            // Local holds eggs in the fridge and the uploaded file holds milk, so the merge must
            // keep both.
            new SqLiteDal(local).SetFridgeContents(new[] { "eggs" });
            var glass = new GlassBase("g1", "Highball", "Tall glass", string.Empty);
            new SqLiteDal(local).AddGlasses(new[] { glass }, null);
            new SqLiteDal(local).AddWines(new IWine[] { new WineBase { Name = "Rioja" } }, null);
            // The drink refers to the glass added above, so the read-back at the end checks that
            // the drink's link to its glass survives the merge.
            new SqLiteDal(local).AddMixedDrinks(new IMixedDrink[] { new MixedDrinkBase { Name = "Mojito", Glass = glass } }, null);
            string uploaded = NewDatabase(folder, "uploaded.db3", "Beef stew");
            // The uploaded file holds no wines, glasses or drinks, so the asserts show that
            // local-only rows are not dropped by the merge.
            new SqLiteDal(uploaded).SetFridgeContents(new[] { "milk" });

            // as WinSynchronize.Synchronize7: the uploaded file is read into a temporary copy, merged, and the result replaces the local file
            string tempPath = Path.GetTempFileName();
            File.Copy(uploaded, tempPath, true);
            DatabaseMergeResult results = DatabaseMerger.Merge(local, tempPath);
            File.Copy(results.TemporaryPath, local, true);

            Assert.Equal(new[] { "Beef stew", "Pea soup" }, RecipeNames(local));
            // The fridge contents come back as the union of both files, sorted for the compare.
            Assert.Equal(new[] { "eggs", "milk" }, new SqLiteDal(local).GetFridgeContents().OrderBy(f => f));
            Assert.Equal("Rioja", new SqLiteDal(local).GetWines().Single().Name);
            Assert.Equal("Highball", new SqLiteDal(local).GetMixedDrinks().Single().Glass.Name);
        }
    }
}
