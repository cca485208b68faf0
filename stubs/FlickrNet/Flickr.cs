/*
 * Stand-in for FlickrNet's Flickr client. The photo host is a local folder (Flickr.PhotoFolder: the
 * FLICKR_FOLDER environment variable, else FlickrNet under the user's local application data).
 * Authorising follows Flickr's frob flow inside that folder: AuthGetFrob records a frob, AuthCalcUrl
 * writes the page that grants it the asked access level and gives that page's address, and
 * AuthGetToken trades a granted frob for a token, once. UploadPicture needs a token granted write (or
 * delete) access; it copies the photo into the folder's photos, reporting the bytes copied through
 * OnUploadProgress, writes its title, description, tags and visibility beside it, and returns the
 * new photo id.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace FlickrNet
{
    public enum AuthLevel
    {
        None,
        Read,
        Write,
        Delete
    }

    /// <summary>
    /// Carries only the token, whereas FlickrNet's Auth also gives the granted permissions and the
    /// user.
    /// </summary>
    public class Auth
    {
        internal Auth(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }

    /// <summary>
    /// Gives only the bytes sent so far, whereas FlickrNet's arguments also give the total size and
    /// a percentage.
    /// </summary>
    public class UploadProgressEventArgs : EventArgs
    {
        internal UploadProgressEventArgs(long bytes)
        {
            Bytes = bytes;
        }

        public long Bytes { get; private set; }
    }

    public class FlickrException : Exception
    {
        internal FlickrException(string message)
            : base(message)
        {
        }
    }

    public class Flickr
    {
        private static readonly object storeLock = new object();

        static Flickr()
        {
            PhotoFolder = Environment.GetEnvironmentVariable("FLICKR_FOLDER")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FlickrNet");
        }

        /// <summary>
        /// The shared secret is ignored here, whereas the real client uses it to sign every call to
        /// Flickr.
        /// </summary>
        public Flickr(string apiKey, string sharedSecret)
            : this(apiKey, sharedSecret, null)
        {
        }

        public Flickr(string apiKey, string sharedSecret, string token)
        {
            ApiKey = apiKey;
            AuthToken = token;
        }

        public static string PhotoFolder { get; set; }

        public event EventHandler<UploadProgressEventArgs> OnUploadProgress;

        public string AuthToken { get; set; }

        private string ApiKey { get; set; }

        private static string AuthFolder
        {
            get { return Path.Combine(PhotoFolder, "auth"); }
        }

        private static string TokensFile
        {
            get { return Path.Combine(AuthFolder, "tokens.txt"); }
        }

        public string AuthGetFrob()
        {
            string frob = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(AuthFolder);
            File.WriteAllText(FrobFile(frob), ApiKey + "\t" + AuthLevel.None);
            return frob;
        }

        /// <summary>
        /// With Flickr, the user must approve the request on the web page, but here the requested
        /// level is granted at once, before anyone opens the page.
        /// </summary>
        public string AuthCalcUrl(string frob, AuthLevel authLevel)
        {
            string frobFile = FrobFile(frob);
            if (!File.Exists(frobFile))
                throw new FlickrException("Invalid frob (108)");
            File.WriteAllText(frobFile, ApiKey + "\t" + authLevel);

            string page = Path.Combine(AuthFolder, frob + ".html");
            File.WriteAllText(page, string.Format(CultureInfo.InvariantCulture,
                "<html><body><p>The application with key {0} has been granted {1} access to the photos in {2}.</p>"
                + "<p>Return to the application to complete authorisation.</p></body></html>",
                System.Net.WebUtility.HtmlEncode(ApiKey), authLevel, System.Net.WebUtility.HtmlEncode(PhotoFolder)));
            return new Uri(Path.GetFullPath(page)).AbsoluteUri;
        }

        public Auth AuthGetToken(string frob)
        {
            lock (storeLock)
            {
                string frobFile = FrobFile(frob);
                if (!File.Exists(frobFile))
                    throw new FlickrException("Invalid frob (108)");
                AuthLevel level = (AuthLevel)Enum.Parse(typeof(AuthLevel), File.ReadAllText(frobFile).Split('\t')[1]);
                if (level == AuthLevel.None)
                    throw new FlickrException("User not logged in / Insufficient permissions (99)");

                Auth auth = new Auth(Guid.NewGuid().ToString("N"));
                File.AppendAllText(TokensFile, auth.Token + "\t" + level + Environment.NewLine);
                File.Delete(frobFile);
                return auth;
            }
        }

        /// <summary>
        /// Nothing is sent to Flickr: the photo is copied into the local folder, and its id is the
        /// next number after the highest one stored, whereas Flickr issues its own ids.
        /// </summary>
        public string UploadPicture(string filename, string title, string description, string tags, bool isPublic, bool isFamily, bool isFriend)
        {
            AuthLevel level = TokenLevel(AuthToken);
            if (level < AuthLevel.Write)
                throw new FlickrException("Invalid auth token (98)");

            string photos = Path.Combine(PhotoFolder, "photos");
            Directory.CreateDirectory(photos);
            string photoId;
            lock (storeLock)
            {
                long next = Directory.GetFiles(photos, "*.xml")
                    .Select(f => Path.GetFileNameWithoutExtension(f))
                    .Select(n => { long id; return long.TryParse(n, out id) ? id : 0; })
                    .DefaultIfEmpty(0).Max() + 1;
                photoId = next.ToString(CultureInfo.InvariantCulture);
                new XElement("photo",
                    new XAttribute("id", photoId),
                    new XElement("file", Path.GetFileName(filename)),
                    new XElement("title", title),
                    new XElement("description", description),
                    new XElement("tags", tags),
                    new XElement("ispublic", isPublic),
                    new XElement("isfamily", isFamily),
                    new XElement("isfriend", isFriend),
                    new XElement("uploaded", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture)))
                    .Save(Path.Combine(photos, photoId + ".xml"));
            }

            using (FileStream source = File.OpenRead(filename))
            using (FileStream target = File.Create(Path.Combine(photos, photoId + Path.GetExtension(filename))))
            {
                byte[] buffer = new byte[64 * 1024];
                long copied = 0;
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    target.Write(buffer, 0, read);
                    copied += read;
                    if (OnUploadProgress != null)
                        OnUploadProgress(this, new UploadProgressEventArgs(copied));
                }
            }
            return photoId;
        }

        private static string FrobFile(string frob)
        {
            if (string.IsNullOrEmpty(frob) || frob.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                throw new FlickrException("Invalid frob (108)");
            return Path.Combine(AuthFolder, frob + ".frob");
        }

        private static AuthLevel TokenLevel(string token)
        {
            if (string.IsNullOrEmpty(token) || !File.Exists(TokensFile))
                return AuthLevel.None;
            lock (storeLock)
            {
                return File.ReadAllLines(TokensFile)
                    .Select(line => line.Split('\t'))
                    .Where(parts => parts.Length == 2 && parts[0] == token)
                    .Select(parts => (AuthLevel)Enum.Parse(typeof(AuthLevel), parts[1]))
                    .DefaultIfEmpty(AuthLevel.None)
                    .First();
            }
        }
    }
}
