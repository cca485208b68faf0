/*
 * Plays the phone's side of a mobile sync against a SyncHost on a free loopback port, using a
 * client channel on the copy-service contract. The constructor builds a fresh folder and data
 * directory, starts the host and opens the channel, and Dispose removes them. One test uploads a
 * database and a snapshot in chunks, runs the merge step itself and downloads the result. The
 * other asks for a file outside the sync folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using PelteDex.DAL;
using PelteDex.Mobile.Sync;
using PelteDex.Services;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    // The phone's part is played through the copy service's contract over a WCF channel.
    // In the Services collection: DalConfigurationManager.DataDirectory is shared with ServicesDropboxTests.
    [Collection("Services")]
    public class MobileSyncTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own empty folder under
        /// the temp path.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "mobilesync-" + Guid.NewGuid().ToString("N"));
        readonly SyncHost host = new SyncHost();
        ICopyService phone;

        public MobileSyncTests()
        {
            Directory.CreateDirectory(dir);
            DalConfigurationManager.DataDirectory = Path.Combine(dir, "data");
            // Port 0 lets the system choose a free loopback port, and the listener is stopped at
            // once so the host can bind that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            host.Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // Mono's ServiceHost.Open leaves an ambient transaction on its thread, which SQLite
            // connections opened there then enlist in: the host is opened on a thread of its own.
            Thread opener = new Thread(host.Start);
            // Joining waits until the host has finished opening before the channel below is
            // created.
            opener.Start();
            opener.Join();
            // Raising the message-size and array-length quotas lets a whole database come back in
            // one DownloadBytes reply, which the default limits of WCF would refuse.
            BasicHttpBinding binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            phone = new ChannelFactory<ICopyService>(binding, new EndpointAddress(string.Format("http://127.0.0.1:{0}/CopyService", host.Port))).CreateChannel();
        }

        /// <summary>
        /// Aborts the channel, because Close would throw on a faulted channel. Then it stops the
        /// host and deletes the test folder with everything the test wrote into it.
        /// </summary>
        public void Dispose()
        {
            ((IClientChannel)phone).Abort();
            host.Stop();
            Directory.Delete(dir, true);
        }

        string NewDatabase(string name, string recipeName)
        {
            string path = Path.Combine(dir, name);
            SqLiteDal dal = new SqLiteDal(path);
            dal.CreateDatabase(false);
            dal.AddRecipes(new List<IRecipe> { new RecipeBase { Name = recipeName } }, null);
            return path;
        }

        void UploadInChunks(string path, string fileName, FileType type)
        {
            byte[] bytes = File.ReadAllBytes(path);
            // The file is sent in 64 KiB pieces, each with its offset. The 100000-byte snapshot
            // goes as 65536 bytes at offset 0 and 34464 bytes at offset 65536, and an empty file
            // sends nothing.
            for (int offset = 0; offset < bytes.Length; offset += 65536)
            {
                phone.UploadBytesForPart(fileName, bytes.Skip(offset).Take(65536).ToArray(), offset, type);
            }
        }

        [Fact]
        public void PhoneDatabaseIsMergedWithTheLocalOneAndDownloaded()
        {
            string local = NewDatabase("local.db3", "Local pie");
            UploadInChunks(NewDatabase("phone.db3", "Phone stew"), "recipes.db3", FileType.Database);
            string snapshot = Path.Combine(dir, "snap_thumb.jpg");
            // The 100000 bytes cycle through 0 to 255 and are more than one chunk, so the
            // comparison below checks that both pieces were put back together in order.
            File.WriteAllBytes(snapshot, Enumerable.Range(0, 100000).Select(i => (byte)i).ToArray());
            UploadInChunks(snapshot, "snap_thumb.jpg", FileType.Snapshot);

            // The merge step of WinSynchronize.Synchronize7, with the merger the program calls
            string incoming = host.GetLatestSyncDirectory();
            // The uploaded snapshot is expected under a snapshots folder inside the newest sync
            // directory.
            Assert.Equal(File.ReadAllBytes(snapshot), File.ReadAllBytes(Path.Combine(incoming, "snapshots", "snap_thumb.jpg")));
            string syncedPath = incoming + @"\Synced";
            Directory.CreateDirectory(syncedPath);
            string tempPath = Path.GetTempFileName();
            // The merge runs on a temporary copy and leaves the uploaded file untouched. The
            // merged result then overwrites the local database, and a timestamped copy of it goes
            // into Synced.
            File.Copy(incoming + "/recipes.db3", tempPath, true);
            DatabaseMergeResult results = DatabaseMerger.Merge(local, tempPath);
            File.Copy(results.TemporaryPath, local, true);
            File.Copy(local, Path.Combine(syncedPath, string.Format("recipes{0:yyyyMMdd-HHmm}.db3", DateTime.Now)), true);
            File.Delete(tempPath);
            File.Delete(results.TemporaryPath);

            // The phone's file listing should hold exactly one database, and its bytes should be
            // the merged database with both recipes.
            RemoteFile merged = phone.GetFiles().Single(f => f.FileType == FileType.Database);
            string downloaded = Path.Combine(dir, "downloaded.db3");
            File.WriteAllBytes(downloaded, phone.DownloadBytes(merged.Directory, merged.FileName).Content);
            Assert.Equal(new[] { "Local pie", "Phone stew" }, new SqLiteDal(downloaded).GetRecipes().Select(r => r.Name).OrderBy(n => n));
        }

        [Fact]
        public void FilesOutsideTheSyncFoldersAreNotSent()
        {
            File.WriteAllText(Path.Combine(dir, "private.txt"), "secret");
            // The test folder is not one the host syncs, so the reply is expected to carry an
            // error message and empty content instead of the file's text.
            RemoteFile file = phone.DownloadFile(new RemoteFile { Directory = dir, FileName = "private.txt", CurrentPart = 1, TotalPart = 1 });
            Assert.Equal("Access to the file is denied.", file.ErrorMessage);
            Assert.Equal(string.Empty, file.PartContent);
        }
    }
}
