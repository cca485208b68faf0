/*
 * Stores item images as JPEG pairs in a snapshots folder: a full-size copy at most 800 pixels a
 * side and a thumbnail at most 160, named itemId_snapshotId.jpg and itemId_snapshotId_t.jpg.
 * Images from a file, a URL or memory all end in AddSnapshot(Image), which picks the snapshot ID
 * and returns a SnapshotBase for it. DeleteSnapshot finds both files through the same path
 * helpers, so a naming change must be made in every helper at once.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using Galrador;
using PelteDex.Shared;

namespace PelteDex.Core
{
	public class SnapshotBLL
	{
		public static string GetFullsizePath(string itemId, string snapshotId)
		{
			// The overloads without a folder use SharedConfigurationManager.SnapshotsPath, and
			// AddSnapshot and DeleteSnapshot call only these.
			return GetFullsizePath(SharedConfigurationManager.SnapshotsPath, itemId, snapshotId);
		}
		public static string GetFullsizePath(string snapshotsPath, string itemId, string snapshotId)
		{
			return Path.Combine(snapshotsPath, String.Format("{0}_{1}.jpg", itemId, snapshotId));
		}

		public static string GetThumbnailPath(string itemId, string snapshotId)
		{
			return GetThumbnailPath(SharedConfigurationManager.SnapshotsPath, itemId, snapshotId);
		}
		public static string GetThumbnailPath(string snapshotsPath, string itemId, string snapshotId)
		{
			return Path.Combine(snapshotsPath, String.Format("{0}_{1}_t.jpg", itemId, snapshotId));
		}


		public static string GetFullsizeFileName(string itemId, string snapshotId)
		{
			return String.Format("{0}_{1}.jpg", itemId, snapshotId);
		}
		public static string GetThumbnailFileName(string itemId, string snapshotId)
		{
			return String.Format("{0}_{1}_t.jpg", itemId, snapshotId);
		}

        public static SnapshotBase AddSnapshot(string itemId, string filename, string caption)
        {
            if (filename.Length == 0)
            {
                // An empty name or a path with no file fails with a localized PelteDexException
                // before any image is opened.
                throw new PelteDexException(I18nUtils.GetString("Errors", "FilenameRequired"));
            }
            if (!File.Exists(filename.ToString()))
            {
                throw new PelteDexException(I18nUtils.GetString("Errors", "FileDoesNotExist"));
            }
            using (var snapshot = Image.FromFile(filename))
            {
                var dbo = AddSnapshot(itemId, snapshot, caption);
                return new SnapshotBase(dbo);
            }
        }

        public static IItemImage AddSnapshotFromURL(string itemId, string imageUrl, string caption)
        {
            var request = (HttpWebRequest) HttpWebRequest.Create(imageUrl);

            request.AllowWriteStreamBuffering = true;
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1;" +
                                ".NET CLR 2.0.50727)";
            request.KeepAlive = true;
            // The request times out after 20000 ms; network or decoding failures reach the caller
            // unchanged.
            request.Timeout = 20000; // 20 seconds
            using (Stream sr = request.GetResponse().GetResponseStream())
            using (Image source = Image.FromStream(sr))
            {
                return AddSnapshot(itemId, source, caption);
            }
        }

        public static IItemImage AddSnapshot(string itemId, Image snapshot, string caption)
		{
			var snapshotId = Galrador.Utils.GenID(true);
			var fullsizePath = GetFullsizePath(itemId, snapshotId);
			var thumbnailPath = GetThumbnailPath(itemId, snapshotId);

			// Either side over the limit triggers resizing: a 900×100 image is resized for the
			// full-size copy, while a 600×400 one is saved unchanged here but resized for the 160
			// thumbnail.
			if (snapshot.Width > 800 || snapshot.Height > 800)
			{
				var snapDims = PelteDex.Shared.Utils.CalculateDimensions(
					800, 800, snapshot.Width, snapshot.Height);
				CreateThumbnail(fullsizePath, snapshot, snapDims.Width, snapDims.Height);
			}
			else
			{
				snapshot.Save(fullsizePath, ImageFormat.Jpeg);
			}

			if (snapshot.Width > 160 || snapshot.Height > 160)
			{
				var snapDims = PelteDex.Shared.Utils.CalculateDimensions(
					160, 160, snapshot.Width, snapshot.Height);
				CreateThumbnail(thumbnailPath, snapshot, snapDims.Width, snapDims.Height);
			}
			else
			{
				snapshot.Save(thumbnailPath, ImageFormat.Jpeg);
			}

			return new SnapshotBase(itemId, snapshotId, caption);
		}

		public static void CreateThumbnail(string outputFilename, Image source, int snapshotWidth, int snapshotHeight)
		{
			// GDI+ cannot create a Graphics on an indexed (palette) bitmap, so such sources are
			// drawn into a 24-bit RGB bitmap instead.
			var pixelFormat = (source.PixelFormat & PixelFormat.Indexed) != 0 ? PixelFormat.Format24bppRgb : source.PixelFormat;
			using (var bmp = new Bitmap(snapshotWidth, snapshotHeight, pixelFormat))
			using (var g = Graphics.FromImage(bmp))
			{
				g.SmoothingMode = SmoothingMode.HighQuality;
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;

				// The whole source is stretched to the given width and height, so any aspect ratio
				// comes from the dimensions the caller passes.
				g.DrawImage(source, 0, 0, bmp.Width, bmp.Height);
				bmp.Save(outputFilename, ImageFormat.Jpeg);
			}
		}

		public static void DeleteSnapshot(String itemId, String snapshotId)
		{
			// File.Delete does not throw when a file is already gone, so deleting a snapshot whose
			// files are missing still succeeds while the folder exists.
			File.Delete(GetFullsizePath(itemId, snapshotId));
			File.Delete(GetThumbnailPath(itemId, snapshotId));
		}
	}
}
