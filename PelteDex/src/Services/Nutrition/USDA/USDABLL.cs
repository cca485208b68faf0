/*
 * Downloads the public food composition database as a zip, extracts its Access database and
 * converts that into a SQLite file at the destination path. DownloadDatabase runs the steps in
 * order: a modal download window fills a temp file, extraction runs on the calling thread, and a
 * modal log window tracks a BackgroundWorker doing the conversion. The log window's Success flag
 * becomes the return value. Exceptions raised outside the worker are shown to the owner, and the
 * method returns false.
 */
using System;
using System.IO;
using System.Windows;
using ICSharpCode.SharpZipLib.Zip;
using System.ComponentModel;
using PelteDex.DAL;
using PelteDex.Shared;
using Galrador.UI;

namespace PelteDex.Services.Nutrition.USDA
{
    public class USDABLL
    {
        public const string UsdaDatabaseUrl = "http://www.nal.usda.gov/fnic/foodcomp/Data/SR21/dnload/sr21db.zip";

        /// <summary>
        /// Gets the default path of the Usda database.
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultUsdaDbPath()
        {
            return ServiceConfigurationManager.USDANutritionDatabasePath;
        }

        public static bool DownloadDatabase(Window owner, string destinationName)
        {
            bool success = false; 

            // A null owner throws before the try block, so this is the only error that reaches the
            // caller.
            if (owner == null)
                throw new ArgumentNullException("owner");

            String downloadLocation = null;
            String accessDb = null;

            try
            {
                //Construct destination file names
                downloadLocation = Path.GetTempFileName();
                // GetTempFileName creates each name as an empty file on disk.
                accessDb = Path.GetTempFileName();

                //Download the file
                PelteDex.WinDownloader win = new WinDownloader(new Uri(UsdaDatabaseUrl, UriKind.Absolute), downloadLocation);
                win.Owner = owner;
                win.AutoClose = true;
                // A cancelled or failed download, where ShowDialog returns false or null, returns
                // false and leaves the destination file untouched.
                if (win.ShowDialog() ?? false)
                {
                    //Extract the downloaded database
                    if (File.Exists(destinationName))
                        File.Delete(destinationName);
                    ZipEntry entry;
                    // Entries are copied through a 2048-byte buffer. Only the entry named sr21.mdb
                    // is written. The match uses the file name alone, so the entry's folder inside
                    // the zip does not matter.
                    byte[] data = new byte[2048];
                    using (FileStream fs = new FileStream(downloadLocation, FileMode.Open, FileAccess.Read))
                    {
                        using (ZipInputStream zs = new ZipInputStream(fs))
                        {
                            while ((entry = zs.GetNextEntry()) != null)
                            {
                                String fileName = Path.GetFileName(entry.Name);

                                //We only care about sr21.mdb (Microsoft Access), 
                                //which we convert to SQLite

                                if (fileName == "sr21.mdb")
                                {
                                    // Writes into the empty temp file, reading the current entry's
                                    // bytes until Read returns 0.
                                    using (FileStream writer = new FileStream(accessDb, FileMode.OpenOrCreate, FileAccess.Write))
                                    {
                                        int size;
                                        while ((size = zs.Read(data, 0, data.Length)) > 0)
                                        {
                                            writer.Write(data, 0, size);
                                        }
                                        writer.Close();
                                    }
                                }
                            }
                        }
                        fs.Close();
                    }

                    //Delete temporary files
                    File.Delete(downloadLocation); //zip file

                    //Connvert access to sqlite
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.WorkerReportsProgress = true;
                    worker.DoWork += (s, dwe) =>
                    {
                        // Each status message from the converter is forwarded as a progress
                        // report, with 0 as the percentage and the message as the user state.
                        StatusChangedEventHandler messageHandler = message =>
                        {
                            worker.ReportProgress(0, message);
                        };
                        NutritionDBConverter.MdbToSqlite(accessDb, destinationName, messageHandler);
                    };
                    worker.RunWorkerCompleted += (s, rwe) =>
                    {
                        if (rwe.Error != null)
                        {
                            DialogBox.ShowAlert(owner, rwe.Error.Message,  I18nUtils.GetString("Errors", "Error"));
                        }
                        // The extracted Access file is deleted whether or not the conversion
                        // failed.
                        File.Delete(accessDb);
                    };


                    WinWorkerLog log = new WinWorkerLog(I18nUtils.GetString("Strings", "Importing", "Flickr"), worker);
                    log.Owner = owner;
                    log.AutoClose = true;
                    // This call blocks until the log window closes, and AutoClose lets the window
                    // close itself. Success is read only after the window closes.
                    log.ShowDialog();
                    success = log.Success;

                }
                else
                {
                    DeleteTempFile(downloadLocation);
                    DeleteTempFile(accessDb);
                }

            }
            catch (Exception ex)
            {
                DialogBox.ShowAlert(owner, ex,  I18nUtils.GetString("Errors", "Error"));
                DeleteTempFile(downloadLocation);
                DeleteTempFile(accessDb);
            }
            return success;
        }

        private static void DeleteTempFile(string path)
        {
            try
            {
                if (path != null)
                    File.Delete(path);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        public static bool NutritionDatabaseExists()
        {
            // The path checked here comes from the application settings, not from
            // ServiceConfigurationManager, which GetDefaultUsdaDbPath uses.
            return File.Exists(Properties.Settings.Default.NutritionDbPath);
        }
    }
}
