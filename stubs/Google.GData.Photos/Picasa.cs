/*
 * Stand-in for Google's Picasa Web Albums client. The photo host is a local folder
 * (PicasaService.PhotoFolder: the PICASA_FOLDER environment variable, else Picasa under the user's local
 * application data) holding a folder per user with an album per sub-folder. A user's first sign-in
 * sets their password (kept as a SHA-256 hash); later sign-ins must give the same one. InsertAsync
 * stores the entry's media in the album named by the feed address ("user/default" is the signed-in
 * user; the album is made if missing) on a background thread, raising AsyncOperationProgress as it
 * copies and then AsyncOperationCompleted with the stored photo's entry, whose FeedUri is the photo
 * file's address, or with the error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Google.GData.Client;

namespace Google.GData.Photos
{
    public class PicasaEntry : AtomEntry
    {
        public string FeedUri { get; internal set; }
    }

    public class PhotoEntry : PicasaEntry
    {
    }

    public class PicasaService
    {
        static PicasaService()
        {
            PhotoFolder = Environment.GetEnvironmentVariable("PICASA_FOLDER")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Picasa");
        }

        internal PicasaService(string user)
        {
            User = user;
        }

        public static string PhotoFolder { get; set; }

        public event AsyncOperationProgressEventHandler AsyncOperationProgress;

        public event AsyncOperationCompletedEventHandler AsyncOperationCompleted;

        internal string User { get; private set; }

        internal string UserFolder
        {
            get { return Path.Combine(PhotoFolder, SafeName(User)); }
        }

        public void InsertAsync(Uri feedUri, AtomEntry entry, object userData)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                PicasaEntry stored = null;
                Exception error = null;
                try
                {
                    stored = Insert(feedUri, entry, userData);
                }
                catch (Exception e)
                {
                    error = e;
                }
                if (AsyncOperationCompleted != null)
                    AsyncOperationCompleted(this, new AsyncOperationCompletedEventArgs(stored, error, userData));
            });
        }

        internal static string SafeName(string name)
        {
            return Path.GetInvalidFileNameChars().Aggregate(name, (current, c) => current.Replace(c, '_'));
        }

        private PicasaEntry Insert(Uri feedUri, AtomEntry entry, object userData)
        {
            string[] segments = feedUri.Segments.Select(s => Uri.UnescapeDataString(s.TrimEnd('/'))).ToArray();
            int user = Array.IndexOf(segments, "user");
            int album = Array.IndexOf(segments, "album");
            if (user < 0 || album < 0 || album + 1 >= segments.Length || user + 1 >= segments.Length)
                throw new ArgumentException("Not an album feed address: " + feedUri, "feedUri");
            if (segments[user + 1] != "default" && segments[user + 1] != User)
                throw new UnauthorizedAccessException("The signed-in user can't add photos to another user's album.");
            if (entry.MediaSource == null)
                throw new ArgumentException("The entry has no media to upload.", "entry");

            string albumFolder = Path.Combine(UserFolder, SafeName(segments[album + 1]));
            Directory.CreateDirectory(albumFolder);
            string target = Path.Combine(albumFolder, DateTime.UtcNow.Ticks + "_" + SafeName(Path.GetFileName(entry.MediaSource.Name)));

            using (Stream source = entry.MediaSource.Data)
            using (FileStream file = File.Create(target))
            {
                long size = source.CanSeek ? source.Length - source.Position : 0;
                byte[] buffer = new byte[64 * 1024];
                long position = 0;
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    file.Write(buffer, 0, read);
                    position += read;
                    if (AsyncOperationProgress != null)
                        AsyncOperationProgress(this, new AsyncOperationProgressEventArgs(position, size, userData));
                }
            }
            return new PicasaEntry { FeedUri = new Uri(Path.GetFullPath(target)).AbsoluteUri, MediaSource = entry.MediaSource };
        }
    }

    public static class PicasaUtility
    {
        /// <summary>
        /// Signs the user in and gives a service that uploads as that user.
        /// </summary>
        public static PicasaService GetPicasaService(string user, string password)
        {
            PicasaService service = new PicasaService(user);
            string userFolder = service.UserFolder;
            string account = Path.Combine(userFolder, "account.txt");
            string hash;
            using (SHA256 sha = SHA256.Create())
                hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(password))).Replace("-", "");

            if (!File.Exists(account))
            {
                Directory.CreateDirectory(userFolder);
                File.WriteAllText(account, hash);
            }
            else if (File.ReadAllText(account).Trim() != hash)
            {
                throw new AuthenticationException("Invalid credentials");
            }
            return service;
        }

        /// <summary>
        /// The names of the user's albums, sorted.
        /// </summary>
        public static List<string> GetAlbumNames(string user, string password)
        {
            PicasaService service = GetPicasaService(user, password);
            return Directory.GetDirectories(service.UserFolder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase).ToList();
        }
    }
}
