/*
 * Keeps data-access settings in static properties: Configure copies the file path from a supplied
 * configuration and derives the data directory, and GetConfiguration hands back that path in a new
 * object. Until Configure runs, both properties stay null.
 */
using System;
using System.IO;
using System.Data.SQLite;

namespace PelteDex.DAL
{
    public static class DalConfigurationManager
    {
        public static string FilePath { get; set; }
        public static string DataDirectory { get; set; }
        public static void Configure(IDalConfiguration configuration)
        {
            FilePath = configuration.FilePath;
            // Always a "PelteDex" folder under the current user's application-data directory,
            // whatever the supplied configuration holds.
            DataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PelteDex");
        }
        public static DalConfiguration GetConfiguration()
        {
            // Only FilePath is copied into the result; DataDirectory is not.
            return new DalConfiguration { FilePath = FilePath };
        }
    }

    public class DalConfiguration : IDalConfiguration
    {
        public string FilePath { get; set; }
    }
}
