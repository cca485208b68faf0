using System;
using System.Text;
using Galrador;
using PelteDex.Core;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;

namespace PelteDex.DAL
{
    /// <summary>
    /// Each snapshot is stored as two JPEG files, "{recipeId}_{snapshotId}.jpg" and the same name
    /// with "_t" added for the thumbnail.
    /// </summary>
    public class SnapshotBLL
    {
        /// <summary>
        /// The path helpers must build the same names as the file name helpers, or lookups and
        /// deletes will miss the saved files.
        /// </summary>
        public static string GetFullsizePath(string recipeId, string snapshotId)
        {
            return Path.Combine(DalConfigurationManager.SnapshotsPath,
                String.Format("{0}_{1}.jpg", recipeId, snapshotId));
        }

        public static string GetThumbnailPath(string recipeId, string snapshotId)
        {
            return Path.Combine(DalConfigurationManager.SnapshotsPath,
                String.Format("{0}_{1}_t.jpg", recipeId, snapshotId));
        }

        public static string GetFullsizeFileName(string recipeId, string snapshotId)
        {
            return String.Format("{0}_{1}.jpg", recipeId, snapshotId);
        }

        public static string GetThumbnailFileName(string recipeId, string snapshotId)
        {
            return String.Format("{0}_{1}_t.jpg", recipeId, snapshotId);
        }

        public static SnapshotBase AddSnapshot(string recipeId,
            string filename, string caption)
        {
            // validation
            if (filename.Length == 0)
            {
                throw new PelteDexException(
                    I18nUtils.GetString("Errors", "FilenameRequired"));
            }

            if (!File.Exists(filename.ToString()))
            {
                throw new PelteDexException(
                    I18nUtils.GetString("Errors", "FileDoesNotExist"));
            }

            // Image.FromFile keeps the file open until the image is disposed.
            using (Image snapshot = Image.FromFile(filename))
            {
                return AddSnapshot(recipeId, snapshot, caption);
            }
        }

        public static SnapshotBase AddSnapshotFromURL(string recipeId,
            string imageUrl, string caption)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(imageUrl);
            webRequest.AllowWriteStreamBuffering = true;
            webRequest.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1;" + 
                ".NET CLR 2.0.50727)";
            webRequest.KeepAlive = true;
            webRequest.Timeout = 20*1000;

            // GetResponse throws a WebException on HTTP errors or when the 20 second timeout
            // passes, so no snapshot files are written in that case.
            using (Stream stream = webRequest.GetResponse().GetResponseStream())
            using (Image snapshot = Image.FromStream(stream))
            {
                return AddSnapshot(recipeId, snapshot, caption);
            }
        }

        public static SnapshotBase AddSnapshot(string recipeId, Image snapshot,
            string caption)
        {
            // create the filename
            string snapshotId = Galrador.Utils.GenID(true);
            string outputFilename = SnapshotBLL.GetFullsizePath(recipeId, snapshotId);
            string thumbnailFilename = SnapshotBLL.GetThumbnailPath(recipeId, snapshotId);

            // if the snapshot is too large, scale it down
            if (snapshot.Width > 800 || snapshot.Height > 800)
            {
                // calculate new dimensions based on preserving aspect ratio
                PelteDex.Core.Utils.SnapshotSize newSize =
                    PelteDex.Core.Utils.CalculateDimensions(800, 800, snapshot.Width,
                    snapshot.Height);
                // Images wider or taller than 800 pixels are redrawn at the size
                // CalculateDimensions returns for an 800x800 box, so the saved full-size file
                // never exceeds 800 on either side.
                CreateThumbnail(outputFilename, snapshot, newSize.Width, newSize.Height);
            }
            else
            {
                // Images that already fit are saved as they are, re-encoded as JPEG whatever their
                // source format.
                snapshot.Save(outputFilename, System.Drawing.Imaging.ImageFormat.Jpeg);
            }

            // create the thumbnail
            if (snapshot.Width > 160 || snapshot.Height > 160)
            {
                // calculate new dimensions based on preserving aspect ratio
                PelteDex.Core.Utils.SnapshotSize newSize =
                    PelteDex.Core.Utils.CalculateDimensions(160, 160, snapshot.Width,
                    snapshot.Height);
                CreateThumbnail(thumbnailFilename, snapshot,
                    newSize.Width, newSize.Height);
            }
            else
            {
                snapshot.Save(thumbnailFilename, System.Drawing.Imaging.ImageFormat.Jpeg);
            }

            return new SnapshotBase(recipeId, snapshotId, caption);
        }

        public static void CreateThumbnail(string outputFilename, Image source,
            int snapshotWidth, int snapshotHeight)
        {
            // The new bitmap uses a 24-bit RGB pixel format, so a drawing surface can be created
            // whatever format the source stores its colours in.
            using (Bitmap bmp = new Bitmap(snapshotWidth, snapshotHeight, PixelFormat.Format24bppRgb))
            using (Graphics graphics = Graphics.FromImage(bmp))
            {
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                // The whole source is stretched onto the target rectangle; the aspect ratio is kept
                // only if the caller passes matching dimensions.
                graphics.DrawImage(source, 0, 0, bmp.Width, bmp.Height);
                bmp.Save(outputFilename, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
        }

        public static void DeleteSnapshot(string recipeId, string snapshotId)
        {
            // File.Delete does not throw when the file is already missing, so deleting a snapshot
            // with only one of its two files still succeeds.
            File.Delete(SnapshotBLL.GetFullsizePath(recipeId, snapshotId));
            File.Delete(SnapshotBLL.GetThumbnailPath(recipeId, snapshotId));
        }
    }
}
