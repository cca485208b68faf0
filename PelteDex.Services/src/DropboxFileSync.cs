using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PelteDex.Core;
using PelteDex.DAL;
using PelteDex.Shared;
using DropNet;
using DropNet.Models;

namespace PelteDex.Services
{
    public class DropboxFileSync : DropboxSyncBase
    {
        #region Private Properties
        bool RootExists { get; set; }
        /// <summary>
        /// The client this class's own operations go through; this class's constructor creates it
        /// alongside the base class's Client.
        /// </summary>
        DropNetClient client { get; set; }

        /// <summary>
        /// Each map is keyed by the path below its root, with forward slashes and no leading slash
        /// (for example "sub/a.txt"), so local and remote entries for the same item share a key.
        /// </summary>
        Dictionary<string, SyncItem> RemoteFiles { get; set; }
        Dictionary<string, SyncItem> RemoteFolders { get; set; }
        Dictionary<string, SyncItem> LocalFiles { get; set; }
        Dictionary<string, SyncItem> LocalFolders { get; set; }
        /// <summary>
        /// Keys present at the last sync; a key found here but missing on one side is read as a
        /// deletion on that side.
        /// </summary>
        Dictionary<string, SyncItem> LastSyncedFiles { get; set; }
        Dictionary<string, SyncItem> LastSyncedFolders { get; set; }
        /// <summary>
        /// Ordered queue of pending actions, built by DoBackup and consumed from the front by
        /// StartNextItem.
        /// </summary>
        List<SyncTodoItem> Todo { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Uses the configured data directory as the local root and Smart as the mode, and starts
        /// with empty maps so a scan can run before any sync.
        /// </summary>
        public DropboxFileSync()
        {
            client = new DropNetClient("YOUR_DROPBOX_APP_KEY", "YOUR_DROPBOX_APP_SECRET");
            LocalRootPath = DalConfigurationManager.DataDirectory;
            SyncMode = Shared.Constants.DropboxSyncModes.Smart;

            RemoteFiles = new Dictionary<string, SyncItem>();
            RemoteFolders = new Dictionary<string, SyncItem>();
            LocalFiles = new Dictionary<string, SyncItem>();
            LocalFolders = new Dictionary<string, SyncItem>();
            LastSyncedFiles = new Dictionary<string, SyncItem>();
            LastSyncedFolders = new Dictionary<string, SyncItem>();
        }

        /// <summary>
        /// Stores the user token and secret so DoSync can run without linking again.
        /// </summary>
        public DropboxFileSync(string userToken, string userSecret)
            : this()
        {
            client.UserLogin = new UserLogin
                                   {
                                       Secret = userSecret,
                                       Token = userToken
                                   };
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Throws when no login is set. Only TwoWayKeep mode goes on to compare and transfer; in
        /// other modes only the local scan runs.
        /// </summary>
        public void DoSync()
        {
            if (client.UserLogin == null)
                throw new Exception("Account must be linked first");

            GetLocalFileStatus();
            switch(SyncMode)
            {
                case Shared.Constants.DropboxSyncModes.TwoWayKeep:
                    DoBackup();
                    break;
            }
        }
        #endregion

        #region Private Methods
        void DoBackup()
        {
            // Metadata for the remote root, whose immediate contents start the recursive walk.
            var rootInfo = client.GetMetaData(RemoteRootPath);
            if (!rootInfo.Is_Dir || rootInfo.Is_Deleted)
                client.CreateFolder("/PelteDex");

            // Recursively on the remote folder
            SyncFolder(rootInfo);

            // Compares all at the same time
            List<SyncTodoItem> folderToAdd, folderToRemove;
            SyncFoldersAndMakeTodo(out folderToAdd, out folderToRemove);
            // Order matters: folder creations come first so folders exist before files are moved
            // into them, file tasks follow, and remote folder deletions run last, after the files
            // inside have been handled.
            Todo = folderToAdd;
            SyncFilesTodo();
            Todo.AddRange(folderToRemove);
            // Runs the whole queue synchronously; SyncComplete fires once the queue is empty.
            StartNextItem();
        }

        #region File/Folder Status
        /// <summary>
        /// Rebuilds the local maps from scratch on each call by listing every file and folder
        /// beneath the root, recursively.
        /// </summary>
        void GetLocalFileStatus()
        {
            LocalFiles.Clear();
            LocalFolders.Clear();

            var files = Directory.EnumerateFiles(LocalRootPath, "*", SearchOption.AllDirectories);
            FileInfo localFile;
            foreach (var file in files)
            {
                localFile = new FileInfo(file);
                // Keyed like the remote files, by the path below the root, so both sides match.
                LocalFiles.Add(Shared.Utils.StripRoot(LocalRootPath, localFile.FullName).Replace('\\', '/').TrimStart('/'), new SyncItem<FileInfo>
                                                       {
                                                           IsDirectory = false,
                                                           IsRemote = false,
                                                           Path = localFile.FullName,
                                                           Modified = localFile.LastWriteTimeUtc,
                                                           Data = localFile
                                                       });
            }

            // Folders are listed from the configured data directory, which the constructor also
            // assigns to LocalRootPath, and are keyed the same way as files.
            var folders = Directory.EnumerateDirectories(DalConfigurationManager.DataDirectory, "*", SearchOption.AllDirectories);
            DirectoryInfo localFolder;
            foreach (var folder in folders)
            {
                localFolder = new DirectoryInfo(folder);
                LocalFolders.Add(Shared.Utils.StripRoot(LocalRootPath, localFolder.FullName).Replace('\\', '/').TrimStart('/'), new SyncItem<DirectoryInfo>
                                                           {
                                                               IsDirectory = true,
                                                               IsRemote = false,
                                                               Path = localFolder.FullName,
                                                               Modified = localFolder.LastWriteTimeUtc,
                                                               Data = localFolder
                                                           });
            }
        }
        /// <summary>
        /// Walks the remote tree depth first: each subfolder is recorded, then its metadata is
        /// fetched with one more call and walked in turn. Indexer assignment means a repeated key
        /// overwrites the earlier entry.
        /// </summary>
        void SyncFolder(MetaData path)
        {
            MetaData metadata;
            foreach (var content in path.Contents)
            {
                if (content.Is_Dir)
                {
                    // Folder entries keep the full remote path in Path, while file entries below
                    // keep the stripped key.
                    RemoteFolders[Shared.Utils.StripRoot(RemoteRootPath, content.Path).TrimStart('/')] = new SyncItem<MetaData>(content.Path, content.Is_Dir, true, content.ModifiedDate, content.Size, content);
                    metadata = client.GetMetaData(content.Path);
                    this.SyncFolder(metadata);
                }
                else
                {
                    // The key is the path below the remote root with any leading slash trimmed,
                    // matching the local keys.
                    var strippedPath = Shared.Utils.StripRoot(RemoteRootPath, content.Path).TrimStart('/');
                    RemoteFiles[strippedPath] = new SyncItem<MetaData>(strippedPath, content.Is_Dir, true, content.ModifiedDate, content.Size, content);
                }
            }
        }
        #endregion

        #region Syncing
        /// <summary>
        /// Decides folder actions for every key from either side. Local entries are listed before
        /// remote ones, so a folder present on both sides is visited twice. Creations go to
        /// toBeAdded, and remote deletions go to toBeDeleted so the caller can queue them after the
        /// file work.
        /// </summary>
        void SyncFoldersAndMakeTodo(out List<SyncTodoItem> toBeAdded, out List<SyncTodoItem> toBeDeleted)
        {
            var folders = LocalFolders.Concat(RemoteFolders).ToList();
            // Debug listing of every scanned folder: R or L for the side, then its path.
            foreach (var pair in folders)
            {
                Console.WriteLine("{0}: {1} - {2}", pair.Value.IsRemote ? "R" : "L", pair.Value.IsDirectory ? "Dir" : "File", pair.Value.Path);
            }

            toBeAdded = new List<SyncTodoItem>();
            toBeDeleted = new List<SyncTodoItem>();
            bool existsLocally, existsRemotely, existedBefore;
            foreach (var pair in folders)
            {
                // Both sides are keyed by the path below their root
                existsLocally = LocalFolders.ContainsKey(pair.Key);
                existsRemotely = RemoteFolders.ContainsKey(pair.Key);
                // Presence at the last sync separates a new item from one deleted on the other
                // side.
                existedBefore = LastSyncedFolders.ContainsKey(pair.Key);

                switch (SyncMode)
                {
                    case Shared.Constants.DropboxSyncModes.Smart:
                        // Smart mode: a local-only folder is created remotely, unless it was
                        // synced before; in that case the remote deletion is only logged and the
                        // local folder is kept.
                        if (existsLocally && !existsRemotely)
                        {
                            if (existedBefore)
                            {
                                // This item has been deleted remotely
                                Console.WriteLine("Skipped deleting local {0}", pair.Value.Path);
                            }
                            else
                            {
                                toBeAdded.Add(new SyncTodoItem(pair.Key, SyncTodoType.CreateRemoteFolder));
                            }
                        }
                        // A remote-only folder is deleted remotely if it was synced before,
                        // otherwise it is created locally; an entry whose path is the remote root
                        // itself is skipped.
                        if (existsRemotely && !existsLocally && !pair.Value.Path.Equals("/PelteDex", StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (existedBefore)
                            {
                                // This item has been deleted locally
                                toBeDeleted.Add(new SyncTodoItem(pair.Key, SyncTodoType.DeleteRemoteFolder));
                            }
                            else
                            {
                                toBeAdded.Add(new SyncTodoItem(pair.Key, SyncTodoType.CreateLocalFolder));
                            }
                        }
                        break;
                    case Shared.Constants.DropboxSyncModes.TwoWayKeep:
                        // Server backup, only create folders on the server that are missing there
                        if (!existsRemotely)
                        {
                            toBeAdded.Add(new SyncTodoItem(pair.Key, SyncTodoType.CreateRemoteFolder));
                        }
                        break;
                    // OneWayRemoteKeep only mirrors remote folders down; it never deletes a folder
                    // on either side.
                    case Shared.Constants.DropboxSyncModes.OneWayRemoteKeep:
                        if (existsRemotely && !existsLocally && !pair.Value.Path.Equals("/PelteDex", StringComparison.InvariantCultureIgnoreCase))
                        {
                            toBeAdded.Add(new SyncTodoItem(pair.Key, SyncTodoType.CreateLocalFolder));
                        }
                        break;
                }
            }
        }
        void SyncFilesTodo()
        {
            var files = LocalFiles.Concat(RemoteFiles).ToList();
            foreach (var pair in files)
            {
                Console.WriteLine("{0}: {1} - {2}", pair.Value.IsRemote ? "R" : "L", pair.Value.IsDirectory ? "Dir" : "File", pair.Value.Path);
            }
            bool existsLocally, existsRemotely, hasChanged;
            TimeSpan difference;
            SyncItem local;
            SyncItem remote;
            foreach (var pair in files)
            {
                local = null;
                remote = null;
                // TryGetValue leaves local or remote null when that side lacks the key; each
                // branch reads them only where both exist.
                existsLocally = LocalFiles.TryGetValue(pair.Key, out local);
                existsRemotely = RemoteFiles.TryGetValue(pair.Key, out remote);
                // True when the key was present at the last sync, which marks a one-sided file as
                // deleted on the other side.
                hasChanged = LastSyncedFiles.ContainsKey(pair.Key);

                switch (SyncMode)
                {
                    case Shared.Constants.DropboxSyncModes.Smart:
                        if (existsLocally && existsRemotely)
                        {
                            // Timestamps within 2 seconds count as equal. For example, local
                            // 10:00:05 against remote 10:00:02 differs by 3 s, so the local copy
                            // is uploaded; 10:00:03 against 10:00:02 queues nothing.
                            difference = local.Modified - remote.Modified;
                            if (Math.Abs(difference.TotalSeconds) > 2)
                            {
                                // Newest file wins
                                if (local.Modified > remote.Modified)
                                    Todo.Add(new SyncTodoItem(pair.Key, SyncTodoType.UploadFile));
                                else
                                    Todo.Add(new SyncTodoItem(pair.Key, SyncTodoType.DownloadFile));
                            }
                        }
                        else
                        {
                            // Smart mode: a remote-only file that was synced before was deleted
                            // locally, so the remote copy is removed; otherwise it is new and is
                            // downloaded. The local-only case below mirrors this.
                            if (existsRemotely && !existsLocally)
                            {
                                // Delete remote file
                                if (hasChanged)
                                    Todo.Add(new SyncTodoItem(pair.Key, SyncTodoType.DeleteRemoteFile));
                                else
                                    Todo.Add(new SyncTodoItem(pair.Key, SyncTodoType.DownloadFile));
                            }
                            if (existsLocally && !existsRemotely)
                            {
                                // NEw file, upload!
                                if (hasChanged)
                                    Todo.Add(new SyncTodoItem(pair.Key, SyncTodoType.DeleteLocalFile));
                                else
                                    Todo.Add(new SyncTodoItem(pair.Key, SyncTodoType.UploadFile));
                            }
                        }
                        break;
                    case Shared.Constants.DropboxSyncModes.TwoWayKeep:
                        // Only a local copy newer by more than 2 seconds replaces the remote one,
                        // by deleting and then uploading; a newer remote copy is left alone.
                        if (existsLocally && existsRemotely)
                        {
                            difference = local.Modified - remote.Modified;
                            if (difference.TotalSeconds > 2)
                            {
                                Todo.Add(new SyncTodoItem(pair.Key, SyncTodoType.DeleteRemoteFile));
                                Todo.Add(new SyncTodoItem(pair.Key, SyncTodoType.UploadFile));
                            }
                        }
                        else
                        {
                            // The remote side mirrors local: remote-only files are deleted and
                            // local-only files uploaded, whatever the last sync recorded.
                            if (existsRemotely && !existsLocally)
                            {
                                // Delete remote file
                                Todo.Add(new SyncTodoItem(pair.Key, SyncTodoType.DeleteRemoteFile));
                            }
                            if (existsLocally && !existsRemotely)
                            {
                                // NEw file, upload!
                                Todo.Add(new SyncTodoItem(pair.Key, SyncTodoType.UploadFile));
                                
                            }
                        }
                        break;
                    case Shared.Constants.DropboxSyncModes.OneWayRemoteKeep:
                        // OneWayRemoteKeep: any difference over 2 seconds, in either direction, is
                        // resolved by downloading the remote copy.
                        if (existsLocally && existsRemotely)
                        {
                            difference = local.Modified - remote.Modified;
                            if (Math.Abs(difference.TotalSeconds) > 2)
                            {
                                Todo.Add(new SyncTodoItem(pair.Key, SyncTodoType.DownloadFile));
                            }
                        }
                        else
                        {
                            if (existsRemotely && !existsLocally)
                            {
                                // Only on the server, download
                                Todo.Add(new SyncTodoItem(pair.Key, SyncTodoType.DownloadFile));
                            }
                            if (existsLocally && !existsRemotely)
                            {
                                // Removed from the server, delete local file
                                Todo.Add(new SyncTodoItem(pair.Key, SyncTodoType.DeleteLocalFile));
                            }
                        }
                        break;
                }
            }
        }
        void StartNextItem()
        {
            var nextItem = Todo.FirstOrDefault();
            if (nextItem == null)
            {
                RaiseSyncComplete(null);
                return;
            }
            Todo.RemoveAt(0);
            // Counts the task just taken: with two left after removal it prints "3 tasks
            // remaining...", and with none left it prints "Final task...".
            int remaining = Todo.Count + 1;
            if (remaining == 1)
                Console.WriteLine("Final task...");
            else
                Console.WriteLine(string.Format("{0} tasks remaining...", remaining));
            byte[] remoteFile;
            var localPath = Path.Combine(LocalRootPath, nextItem.Path);
            // Path.Combine may insert a backslash on Windows; the replacement keeps the Dropbox
            // path slash-separated, so "sub/a.txt" becomes "/PelteDex/sub/a.txt".
            var remotePath = Path.Combine(RemoteRootPath, nextItem.Path).Replace('\\', '/');
            switch (nextItem.TaskType)
            {
                case SyncTodoType.DownloadFile:
                    remoteFile = client.GetFile(remotePath);
                    // Overwrites any existing local file; the target folder must already exist,
                    // which the earlier folder tasks provide.
                    File.WriteAllBytes(localPath, remoteFile);
                    break;
                case SyncTodoType.UploadFile:
                    // The upload takes the parent folder and the file name separately: for
                    // "sub/a.txt" these are "/PelteDex/sub" and "a.txt".
                    var remoteFolder = Path.GetDirectoryName(Path.Combine(RemoteRootPath, nextItem.Path)).Replace('\\', '/');
                    Console.WriteLine(string.Format("Uploading '{0}' to '{1}' ({2})", localPath, remoteFolder, nextItem.Path));
                    remoteFile = File.ReadAllBytes(localPath);
                    client.UploadFile(remoteFolder, Path.GetFileName(nextItem.Path), remoteFile);
                    break;
                case SyncTodoType.DeleteLocalFile:
                    if (File.Exists(localPath))
                        File.Delete(localPath);
                    break;
                case SyncTodoType.CreateLocalFolder:
                    if (!Directory.Exists(localPath))
                        Directory.CreateDirectory(localPath);
                    break;
                case SyncTodoType.DeleteLocalFolder:
                    // Directory.Delete without the recursive flag throws if the folder is not
                    // empty.
                    if (Directory.Exists(localPath))
                        Directory.Delete(localPath);
                    break;
                case SyncTodoType.CreateRemoteFolder:
                    Console.WriteLine("Adding remote folder at {0} ({1})", nextItem.Path, remotePath);
                    client.CreateFolder(remotePath);
                    break;
                // Remote folders and files are removed with the same call.
                case SyncTodoType.DeleteRemoteFolder:
                case SyncTodoType.DeleteRemoteFile:
                    client.Delete(remotePath);
                    break;
            }
            StartNextItem();
        }
        #endregion
        #endregion

        /// <summary>
        /// True when the existing path carries the directory attribute; File.GetAttributes throws
        /// if nothing exists at the path.
        /// </summary>
        private static bool IsDirectory(string path)
        {
            return (File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory;
        }
    }
}
