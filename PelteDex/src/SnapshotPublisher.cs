/*
 * Uploads an image file to Flickr or Picasa Web Albums and reports byte progress either to the
 * console or, when a handler is given, as FINE status messages. Each publisher builds its service
 * client, attaches a progress callback chosen by whether logHandler is null, then starts the
 * upload. The Flickr path blocks inside UploadPicture and returns its string result. The Picasa
 * path starts an asynchronous insert and blocks the calling thread on a ManualResetEvent until the
 * completion callback has stored the returned entry or error.
 */
using System;
using System.IO;
using System.Web;
using FlickrNet;
using Google.GData.Photos;
using PelteDex.Shared;
using System.Windows.Controls;
using System.Security.Cryptography;
using PelteDex.Core;

namespace PelteDex {
    public class SnapshotPublisher {
        public static string PublishToFlickr(StatusChangedEventHandler logHandler, string filename, string title, string description, string tags, bool isPublic, bool isFamily, bool isFriend) {
            Flickr f = new Flickr("YOUR_FLICKR_API_KEY", "YOUR_FLICKR_SHARED_SECRET", Properties.Settings.Default.FlickrToken);

            // Read once before uploading so both progress callbacks share the same denominator;
            // with long integer division, 250000 of 1000000 bytes reports 25%, and 999 of 1000
            // reports 99%.
            long totalSize = new FileInfo(filename).Length;

            if (logHandler == null) {
                f.OnUploadProgress += (object s, UploadProgressEventArgs e) => {
                    Console.WriteLine(String.Format("Uploaded {0} / {1} bytes ({2}%)", e.Bytes, totalSize, (e.Bytes * 100 / totalSize).ToString()));
                };
            } else {
                f.OnUploadProgress += (object s, UploadProgressEventArgs e) => {
                    logHandler(new StatusMessage(String.Format("Uploaded {0} / {1} bytes ({2}%)", e.Bytes, totalSize, (e.Bytes * 100 / totalSize).ToString()), StatusMessage.StatusMessageType.Status));
                };
            }

            // The upload runs within this call, and its string result goes straight back to the
            // caller.
            return f.UploadPicture(filename, title, description, tags, isPublic, isFamily, isFriend);
        }

        static Google.GData.Client.AsyncOperationProgressEventHandler vt;

        public static string PublishToPicasa(StatusChangedEventHandler logHandler, string user, string password, string albumName, string fileName) {
            var service = PicasaUtility.GetPicasaService(user, password);
            var entry = new PhotoEntry();

            var fileInfo = new FileInfo(fileName);
            var stream = fileInfo.OpenRead();
            // The MIME type is always image/jpeg, whatever the file's extension.
            entry.MediaSource = new Google.GData.Client.MediaFileSource(stream, fileName, "image/jpeg");

            if (logHandler == null) {
                service.AsyncOperationProgress += ((s, e) => {
                    Console.WriteLine(String.Format("Uploaded {0} / {1} bytes ({2}%)", e.Position, e.CompleteSize, e.ProgressPercentage));
                });
            } else {
                service.AsyncOperationProgress += (((s, e) => {
                    logHandler(new StatusMessage(String.Format("Uploaded {0} / {1} bytes ({2}%)", e.Position, e.CompleteSize, e.ProgressPercentage), StatusMessage.StatusMessageType.Status));
                }));
            }

            // The completion handler signals this event, and WaitOne below turns the asynchronous
            // insert into a blocking call.
            var uploadCompleted = new System.Threading.ManualResetEvent(false);

            PicasaEntry uploadedEntry = null;
            Exception error = null;

            // The handler stores the captured locals before calling Set, so they are filled in by
            // the time WaitOne returns.
            service.AsyncOperationCompleted += ((s, e) => {
                uploadedEntry = e.Entry as PicasaEntry;
                error = e.Error;
                uploadCompleted.Set();
            });

            // The album name is appended to the default user's album feed, and the file name is
            // passed as the user state.
            service.InsertAsync(new Uri("https://picasaweb.google.com/data/feed/api/user/default/album/" + albumName), entry, fileName);
            uploadCompleted.WaitOne();
            stream.Dispose();

            // uploadedEntry is the Atom entry sent back from Picasa Web Albums
            if (uploadedEntry != null)
              return uploadedEntry.FeedUri;
            // Reached when no PicasaEntry came back: a stored error is rethrown on the calling
            // thread, and with neither an entry nor an error the method returns null.
            if (error != null)
              throw error;
            return null;
          }
    }
}
