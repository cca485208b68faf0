/*
 * Receives files from a remote client into a timestamped folder under a base directory, and serves
 * files back either whole or in 1024-byte base64 chunks. All paths come from shared static state:
 * setting SyncBaseDirectory or calling CreateSyncDirectory recomputes SyncDirectory, and every
 * instance reads the same values. Uploads pick a folder by FileType, reject any resolved path
 * outside SyncDirectory, write the bytes and raise FileUploaded. Downloads accept only paths under
 * the base, snapshots or custom icons folders, then read the bytes and raise FileDownloaded.
 * GetFiles lists the "Synced" subfolder of the newest timestamped folder, so SyncBaseDirectory
 * must be set before any other call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PelteDex.DAL;
using PelteDex.Shared;

namespace PelteDex.Mobile.Sync
{
    public class CopyService : ICopyService
    {
        /// <summary>
        /// Static, so handlers see uploads from every instance; UploadBytes and UploadBytesForPart
        /// raise it on each call, and UploadFile raises it only after the last part is moved into
        /// place.
        /// </summary>
        public static event EventHandler<FileCopiedEventArgs> FileUploaded;
        /// <summary>
        /// Raised by DownloadBytes after every read, and by DownloadFile only when the requested
        /// part is the last one.
        /// </summary>
        public static event EventHandler<FileCopiedEventArgs> FileDownloaded;

        public CopyService()
        {

        }

        // The directory where the backups will be copied FROM
        public static string SyncBaseDirectory
        {
            get { return _syncBaseDirectory; }
            // Each assignment also recomputes SyncDirectory from the current time, so it can point
            // at a new timestamped folder; nothing is created on disk here.
            set
            {
                _syncBaseDirectory = value;
                UpdateSyncDirectoryPath();
            }
        }
       
        // The directory where files are transferred TO from remote
        public static string SyncDirectory { get; private set; }
        /// <summary>
        /// Derived on every read, so it follows any later change to SyncDirectory.
        /// </summary>
        public static string IconDirectory { get { return System.IO.Path.Combine(SyncDirectory, "icons"); } }
        public static string SnapshotDirectory { get { return System.IO.Path.Combine(SyncDirectory, "snapshots"); } }

        static string _targetDirectory;
        static string _syncBaseDirectory;

        private static void UpdateSyncDirectoryPath()
        {
            // The "yyyyMMdd-HHmm" pattern makes string order match time order, which
            // GetLatestSyncDirectory relies on; two calls within the same minute yield the same
            // folder.
            SyncDirectory = Path.Combine(SyncBaseDirectory, DateTime.Now.ToString("yyyyMMdd-HHmm"));
        }

        // Ensure Target directory is set
        void EnsureTargetDirectorySet()
        {
            // Creates the folder lazily, including a missing base directory, since CreateDirectory
            // builds every missing parent.
            if (!System.IO.Directory.Exists(SyncDirectory)) System.IO.Directory.CreateDirectory(SyncDirectory);
        }

        /// <summary>
        /// Both paths go through GetFullPath, so ".." segments are resolved before the prefix
        /// check, and the comparison ignores case. The root gets exactly one trailing separator, so
        /// "C:\sync2\a" is not counted as inside "C:\sync", and the base folder itself is not
        /// inside. A null base gives false; an empty base means the current directory.
        /// </summary>
        private static bool IsWithin(string path, string baseDirectory)
        {
            if (baseDirectory == null) return false;
            string root = Path.GetFullPath(baseDirectory.Length == 0 ? "." : baseDirectory)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsInSyncLocations(string fullPath)
        {
            var sharedConfig = SharedConfigurationManager.GetConfiguration();
            // Passing any one of the three roots is enough; the base root covers every timestamped
            // folder, not only the current one.
            return IsWithin(fullPath, SyncBaseDirectory)
                || IsWithin(fullPath, sharedConfig.SnapshotsPath)
                || IsWithin(fullPath, PelteDexBLL.GetCustomIconsBaseDirectory());
        }

        // Upload some bytes, replacing the file if it exists
        public void UploadBytes(string fileName, byte[] contents, FileType type)
        {
            EnsureTargetDirectorySet(); string fullPath;

            // Database files and unknown types both land at the top of SyncDirectory; icons and
            // snapshots go into their own subfolders.
            switch (type)
            {
                case FileType.Database:
                    fullPath = Path.Combine(SyncDirectory, fileName); break;
                    case FileType.Icon:
                    fullPath = Path.Combine(IconDirectory, fileName); break;
                    case FileType.Snapshot:
                    fullPath = Path.Combine(SnapshotDirectory, fileName); break;
                default:
                    fullPath = Path.Combine(SyncDirectory, fileName); break;
            }
            // Checked after combining because Path.Combine returns a rooted fileName unchanged and
            // ".." can climb out; a rejected name throws before anything is written.
            if (!IsWithin(fullPath, SyncDirectory))
                throw new ArgumentException("Invalid file name.", "fileName");
            // The icons or snapshots subfolder may not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
            // File.Create truncates an existing file, which is what makes this a replace.
            using (BinaryWriter stream = new BinaryWriter(File.Create(fullPath)))
            {
                stream.Write(contents);
            }

            FileCopiedEventArgs args = new FileCopiedEventArgs { FileName = fileName, FullPath = fullPath, FileSize = contents.Length };
            if (FileUploaded != null)
                FileUploaded(this, args);


        }

        // Upload some bytes, appending to a file as needed
        public void UploadBytesForPart(string fileName, byte[] contents, int offset, FileType type)
        {
            EnsureTargetDirectorySet(); string fullPath;

            switch (type)
            {
                case FileType.Database:
                    fullPath = Path.Combine(SyncDirectory, fileName); break;
                case FileType.Icon:
                    fullPath = Path.Combine(IconDirectory, fileName); break;
                case FileType.Snapshot:
                    fullPath = Path.Combine(SnapshotDirectory, fileName); break;
                default:
                    fullPath = Path.Combine(SyncDirectory, fileName); break;
            }
            if (!IsWithin(fullPath, SyncDirectory))
                throw new ArgumentException("Invalid file name.", "fileName");
            Directory.CreateDirectory(Path.GetDirectoryName(fullPath));

            // A new file starts at position zero and the offset is ignored.
            if (!File.Exists(fullPath))
            {
                using (BinaryWriter stream = new BinaryWriter(File.Create(fullPath)))
                {
                    stream.Write(contents);
                }
            }
            else
            {
                //append
                using (BinaryWriter stream = new BinaryWriter(File.OpenWrite(fullPath)))
                {
                    // OpenWrite does not truncate, so writing at offset overwrites from there and
                    // extends the file when past its end. Example: a 1000-byte file with offset
                    // 1000 and 500 bytes becomes 1500 bytes.
                    stream.Seek(offset, SeekOrigin.Begin);
                    stream.Write(contents);
                }
            }

            // FileSize is the length of this part only, not of the whole file.
            FileCopiedEventArgs args = new FileCopiedEventArgs { FileName = fileName, FullPath = fullPath, FileSize = contents.Length };
            if (FileUploaded != null)
                FileUploaded(this, args);


        }

        public string CreateSyncDirectory()
        {
            // Only computes the new path; the folder appears when an upload first creates it.
            UpdateSyncDirectoryPath();
            return SyncDirectory;
        }

        public void UploadFile(RemoteFile part)
        {
            // Joins with backslashes, inserting Directory only when set. Example: Directory
            // "icons", FileName "a.png" gives SyncDirectory + "\icons\a.png_tmp". Parts collect in
            // this temp file so an unfinished transfer never replaces the final file.
            string tmpFilePath = SyncDirectory + (String.IsNullOrEmpty(part.Directory) ? string.Empty : "\\") + part.Directory + "\\" + part.FileName + "_tmp";
            if (!IsWithin(tmpFilePath, SyncDirectory))
                throw new ArgumentException("Invalid file path.", "part");
            FileStream stream;
            // Parts count from 1; the first part discards any stale temp file and creates the
            // target folder before opening a fresh file.
            if (part.CurrentPart == 1)
            {
                if (File.Exists(tmpFilePath))
                {
                    File.Delete(tmpFilePath);
                }
                string downloadFolderPath = SyncDirectory + (String.IsNullOrEmpty(part.Directory)
                    ? string.Empty : "\\") + part.Directory;
                if (!Directory.Exists(downloadFolderPath))
                {
                    Directory.CreateDirectory(downloadFolderPath);
                }
                stream = new FileStream(tmpFilePath, FileMode.CreateNew);
            }
            else
            {
                // Later parts are written at the end whatever their number, so they must arrive in
                // order.
                stream = new FileStream(tmpFilePath, FileMode.Append);
            }

            byte[] data = Convert.FromBase64String(part.PartContent);
            stream.Seek(0, SeekOrigin.End);
            stream.Write(data, 0, data.Length);
            stream.Flush();
            stream.Close();

            // On the last part the temp file replaces any existing final file and IsFinished is
            // set on the caller's object; the event's FileName carries the full path here, unlike
            // the other upload methods.
            if (part.CurrentPart == part.TotalPart)
            {
                string finalFilePath = SyncDirectory + (String.IsNullOrEmpty(part.Directory) ? string.Empty : "\\") + part.Directory + "\\" + part.FileName;
                if (!IsWithin(finalFilePath, SyncDirectory))
                    throw new ArgumentException("Invalid file path.", "part");
                if (File.Exists(finalFilePath))
                {
                    File.Delete(finalFilePath);
                }
                File.Move(tmpFilePath, finalFilePath);
                part.IsFinished = true;
                FileCopiedEventArgs args = new FileCopiedEventArgs { FileName = finalFilePath, FullPath = finalFilePath, FileSize = Convert.ToInt32(part.FileSize) };
                if (FileUploaded != null)
                    FileUploaded(this, args);
            }
        }

        // Download some bytes
        public RemoteFile DownloadBytes(string directory, string fileName)
        {
            // Creates the current sync folder as a side effect, although the file is read from the
            // caller's directory.
            EnsureTargetDirectorySet();
            
            // Directory comes from the caller; the location check below is what bounds it.
            string fullPath = Path.Combine(directory, fileName);
            if (!IsInSyncLocations(fullPath))
                throw new UnauthorizedAccessException("Access to the file is denied.");

            // Open the file into a byte array
            byte[] contents;
            // The whole file is buffered in memory in 2048-byte reads and returned in one message.
            using (BinaryReader reader = new BinaryReader(File.OpenRead(fullPath)))
            using (MemoryStream stream = new MemoryStream())
            {
                // read all file contents
                byte[] buffer = new byte[2048];
                int read;
                while ((read = reader.Read(buffer, 0, buffer.Length)) > 0)
                {
                    stream.Write(buffer, 0, read);
                }
                contents = stream.ToArray();
                reader.Close();
            }
                

            // Raise a copied event
            FileCopiedEventArgs args = new FileCopiedEventArgs { FileName = fileName, FullPath = fullPath, FileSize = contents.Length };
            if (FileDownloaded != null)
                FileDownloaded(this, args);

            // Return the contents
            var remote = new RemoteFile(fullPath){Content = contents};
            var sharedConfig = SharedConfigurationManager.GetConfiguration();
            // Checked in this order: a name ending in "db3" wins, then an exact, case-insensitive
            // match of the raw directory string with the snapshots or icons path; otherwise the
            // type stays None from the RemoteFile constructor.
            if (fileName.EndsWith("db3")) 
                remote.FileType = FileType.Database;
            else if (directory.Equals(sharedConfig.SnapshotsPath, StringComparison.InvariantCultureIgnoreCase))
                remote.FileType = FileType.Snapshot;
            else if (directory.Equals(PelteDexBLL.GetCustomIconsBaseDirectory(), StringComparison.InvariantCultureIgnoreCase))
                remote.FileType = FileType.Icon;
                
            return remote;
        }

        public RemoteFile DownloadFile(RemoteFile file)
        {
            try
            {
                // Cleared first so a reused object carries no content or error from a previous
                // call.
                file.PartContent = string.Empty;
                file.ErrorMessage = string.Empty;
                string fullPath = Path.Combine(file.Directory, file.FileName);
                if (!IsInSyncLocations(fullPath))
                {
                    throw new UnauthorizedAccessException("Access to the file is denied.");
                }
                if (!File.Exists(fullPath))
                {
                    throw new Exception("File not found on the server!");
                }
                // Otherwise open the file into a byte array and return it
                using (FileStream stream = new FileStream(fullPath, FileMode.Open))
                {
                    // Seek returns the new position, which at the end equals the file length.
                    long size = stream.Seek(0, SeekOrigin.End);
                    // Parts are 1-based and 1024 bytes long. Example: a 2500-byte file, part 3,
                    // starts at 2048 and reads Math.Min(1024, 452) = 452 bytes.
                    stream.Position = (file.CurrentPart - 1) * 1024;
                    byte[] data = new byte[Math.Min(1024, size - stream.Position)];

                    stream.Read(data, 0, data.Length);
                    stream.Close();

                    file.PartContent = Convert.ToBase64String(data);


                    // Raise a copied event
                    if (file.CurrentPart == file.TotalPart && FileDownloaded != null)
                    {
                        FileCopiedEventArgs args = new FileCopiedEventArgs { FileName = file.FileName, FullPath = file.Directory + '\\' + file.FileName, FileSize = file.FileSize };
                        FileDownloaded(this, args);
                    }
                }                
            }
            catch (Exception ex)
            {
                // Every failure, including denied access and a missing file, is reported through
                // ErrorMessage with empty PartContent rather than thrown, so callers must check
                // ErrorMessage.
                file.PartContent = "";
                file.ErrorMessage = ex.Message;
            }

            return file;
        }

        /// <summary>
        /// Entries carry location, type and size but no content. At most one database is listed,
        /// plus every file in the snapshots and icons subfolders; a missing "Synced" folder makes
        /// Directory.GetFiles throw.
        /// </summary>
        public IEnumerable<RemoteFile> GetFiles()
        {
            List<RemoteFile> files = new List<RemoteFile>();
            string latestSyncOutputFolder = GetLatestSyncOutputDirectory();
            string[] dbFiles = Directory.GetFiles(latestSyncOutputFolder, "*.db3");
            // Descending string order picks the name that sorts last.
            var databaseFilesSorted = dbFiles.OrderByDescending(f => f);

            if (databaseFilesSorted.Any())
            {
                var fileInfo = new FileInfo(databaseFilesSorted.First());
                files.Add(new RemoteFile(databaseFilesSorted.First())
                {
                    FileType = FileType.Database,
                    FileSize = fileInfo.Length
                });
            }

            var snapshotsFolder = latestSyncOutputFolder + "\\snapshots";
            if (Directory.Exists(snapshotsFolder))
            {
                var snapshots = Directory.GetFiles(snapshotsFolder);
                if (snapshots.Any())
                {
                    files.AddRange(snapshots.Select(f =>
                    {
                        var fileInfo = new FileInfo(f);
                        return new RemoteFile(f) { FileType = FileType.Snapshot, FileSize = fileInfo.Length };
                    }));
                }
                
            }

            var iconsFolder = latestSyncOutputFolder + "\\icons";
            if (Directory.Exists(iconsFolder))
            {
                var icons = Directory.GetFiles(iconsFolder);
                if (icons.Any())
                {
                    files.AddRange(icons.Select(f =>
                    {
                        var fileInfo = new FileInfo(f);
                        return new RemoteFile(f) { FileType = FileType.Icon, FileSize = fileInfo.Length };
                    }));
                }

            }
            return files;
        }

        public static string GetLatestSyncDirectory()
        {
            // Every subfolder counts, timestamped or not; the one whose name sorts last is
            // returned, and an empty base throws.
            string[] subDirectories = Directory.GetDirectories(SyncBaseDirectory);
            if (!subDirectories.Any())
            {
                throw new Exception("No synchronization directories found");
            }
            return subDirectories.OrderByDescending(f => f).First();
        }

        private string GetLatestSyncOutputDirectory()
        {
            var syncInputDirectory = GetLatestSyncDirectory();

            var inputDirectory = new DirectoryInfo(syncInputDirectory);
            // The folder is not checked for existence here.
            return inputDirectory.FullName + "\\Synced";
        }
    }
}
