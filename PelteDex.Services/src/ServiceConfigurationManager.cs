/*
 * Keeps the services' settings in static properties that the static constructor fills with
 * defaults, putting the database file in a PelteDex folder under the user's application data
 * folder. Configure then overwrites only the database path from an IServiceConfiguration.
 */
using System;
using System.IO;

namespace PelteDex.Services
{
    /// <summary>
    /// Holds the services library's settings: the nutrition database file and the addresses of the
    /// outside hosts, each defaulting to the address the services name.
    /// </summary>
    public static class ServiceConfigurationManager
    {
        public static string USDANutritionDatabasePath { get; set; }
        public static string UsdaServiceUrl { get; set; }
        public static string SnoothServiceUrl { get; set; }
        public static string WineComServiceUrl { get; set; }
        public static string TescoEndpoint { get; set; }
        public static string FatSecretEndpoint { get; set; }
        public static string OpenDiningServiceUrl { get; set; }
        public static string GeoNamesServiceUrl { get; set; }

        /// <summary>
        /// The static constructor runs before any property is first read, so every value starts
        /// with a default. WineComSearch builds its URLs from WineComServiceUrl once, in static
        /// fields, so that property must be set before that class is first used.
        /// </summary>
        static ServiceConfigurationManager()
        {
            USDANutritionDatabasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PelteDex", "nutrition.db3");
            UsdaServiceUrl = "http://ndb.nal.usda.gov";
            SnoothServiceUrl = "http://api.snooth.com";
            WineComServiceUrl = "http://services.wine.com";
            TescoEndpoint = "https://secure.techfortesco.com/groceryapi_b1/restservice.aspx";
            FatSecretEndpoint = "http://platform.fatsecret.com/rest/server.api";
            OpenDiningServiceUrl = "https://www.opendining.net/api/v1";
            GeoNamesServiceUrl = "http://api.geonames.org";
        }

        /// <summary>
        /// Only the database path is taken from the configuration, and every URL keeps its current
        /// value. A null configuration throws.
        /// </summary>
        public static void Configure(IServiceConfiguration configuration)
        {
            USDANutritionDatabasePath = configuration.USDANutritionDatabasePath;
        }
    }
}
