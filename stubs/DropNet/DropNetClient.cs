/*
 * Stand-in for the DropNet library (a .NET client of the Dropbox web API), which NuGet does not serve.
 * It keeps the "remote" Dropbox in a local folder (DropNetClient.RemoteFolder), so a sync really
 * lists, uploads, downloads, creates and deletes files there. Linking hands out a request token, an
 * authorize address (the folder itself) and then an access token. Only the members PelteDex calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DropNet.Models;

namespace DropNet
{
    public class DropNetClient
    {
        /// <summary>
        /// The folder that stands for the root ("/") of the Dropbox.
        /// </summary>
        public static string RemoteFolder { get; set; }

        static DropNetClient()
        {
            RemoteFolder = Environment.GetEnvironmentVariable("DROPNET_FOLDER")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DropNet");
        }

        public UserLogin UserLogin { get; set; }

        /// <summary>
        /// The app key and secret are not checked by the stand-in.
        /// </summary>
        public DropNetClient(string apiKey, string appSecret)
        {
        }

        /// <summary>
        /// Gets a request token and keeps it as the client's login, as DropNet does.
        /// </summary>
        public UserLogin GetToken()
        {
            UserLogin = new UserLogin { Token = Guid.NewGuid().ToString("N"), Secret = Guid.NewGuid().ToString("N") };
            return UserLogin;
        }

        public string BuildAuthorizeUrl(UserLogin userLogin, string callback)
        {
            string url = new Uri(Path.GetFullPath(RemoteFolder)).AbsoluteUri + "?oauth_token=" + userLogin.Token;
            if (!string.IsNullOrEmpty(callback))
                url += "&oauth_callback=" + Uri.EscapeDataString(callback);
            return url;
        }

        /// <summary>
        /// Trades the request token for an access token, which becomes the client's login.
        /// </summary>
        public UserLogin GetAccessToken()
        {
            if (UserLogin == null)
                throw new InvalidOperationException("Call GetToken first");

            UserLogin = new UserLogin { Token = Guid.NewGuid().ToString("N"), Secret = Guid.NewGuid().ToString("N") };
            return UserLogin;
        }

        public MetaData GetMetaData(string path)
        {
            string local = LocalPath(path);
            if (Directory.Exists(local))
            {
                MetaData folder = Describe(local);
                folder.Contents = Directory.GetFileSystemEntries(local).OrderBy(e => e, StringComparer.Ordinal).Select(Describe).ToList();
                return folder;
            }
            if (File.Exists(local))
                return Describe(local);

            throw new FileNotFoundException("Path not found: " + path, path);
        }

        public MetaData CreateFolder(string path)
        {
            string local = LocalPath(path);
            Directory.CreateDirectory(local);
            return Describe(local);
        }

        public byte[] GetFile(string path)
        {
            string local = LocalPath(path);
            if (!File.Exists(local))
                throw new FileNotFoundException("File not found: " + path, path);
            return File.ReadAllBytes(local);
        }

        public MetaData UploadFile(string path, string filename, byte[] fileData)
        {
            string local = LocalPath(path + "/" + filename);
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            File.WriteAllBytes(local, fileData);
            return Describe(local);
        }

        public MetaData Delete(string path)
        {
            string local = LocalPath(path);
            MetaData deleted;
            if (Directory.Exists(local))
            {
                deleted = Describe(local);
                Directory.Delete(local, true);
            }
            else if (File.Exists(local))
            {
                deleted = Describe(local);
                File.Delete(local);
            }
            else
                throw new FileNotFoundException("Path not found: " + path, path);

            deleted.Is_Deleted = true;
            return deleted;
        }

        /// <summary>
        /// Dropbox paths use '/'; backslashes are taken as separators too.
        /// </summary>
        private static string LocalPath(string path)
        {
            string[] parts = (path ?? string.Empty).Replace('\\', '/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Any(p => p == ".."))
                throw new ArgumentException("Invalid path: " + path);

            Directory.CreateDirectory(RemoteFolder);
            return parts.Aggregate(Path.GetFullPath(RemoteFolder), Path.Combine);
        }

        private static MetaData Describe(string local)
        {
            string root = Path.GetFullPath(RemoteFolder).TrimEnd(Path.DirectorySeparatorChar);
            string relative = local.Length > root.Length ? local.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/') : "/";
            bool isDir = Directory.Exists(local);
            long bytes = isDir ? 0 : new FileInfo(local).Length;

            return new MetaData
            {
                Path = relative,
                Is_Dir = isDir,
                Bytes = bytes,
                Size = FormatSize(bytes),
                ModifiedDate = isDir ? Directory.GetLastWriteTimeUtc(local) : File.GetLastWriteTimeUtc(local),
                Contents = new List<MetaData>()
            };
        }

        private static string FormatSize(long bytes)
        {
            if (bytes < 1024)
                return bytes + " bytes";
            if (bytes < 1024 * 1024)
                return (bytes / 1024.0).ToString("0.#") + " KB";
            return (bytes / (1024.0 * 1024.0)).ToString("0.#") + " MB";
        }
    }
}
