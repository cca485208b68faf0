/*
 * The program's configuration, read from the user settings. GetConfig builds it from the settings
 * as they stand; LoadConfiguration passes it to the data layer, the shared model and the services,
 * so that they use the database, snapshot folder, units, author and nutrition database the user
 * chose. Callers run LoadConfiguration again whenever a setting they changed was saved.
 */
using System;
using PelteDex.DAL;
using PelteDex.Properties;
using PelteDex.Services;
using PelteDex.Shared;

namespace PelteDex
{
    public class WPFConfiguration : IDalConfiguration, ISharedConfiguration, IServiceConfiguration
    {
        /// <summary>
        /// Path of the SQLite database file.
        /// </summary>
        public string FilePath { get; set; }

        public string SnapshotsPath { get; set; }

        public Constants.MeasurementTypes Measures { get; set; }

        public UnitSystems Units { get; set; }

        public TemperatureTypes TemperatureDisplay { get; set; }

        public string DefaultAuthor { get; set; }

        public string FlickrToken { get; set; }

        /// <summary>
        /// Path of the USDA nutrition database; the services' default while the setting is empty.
        /// </summary>
        public string USDANutritionDatabasePath { get; set; }

        /// <summary>
        /// The account the e-mailers send through.
        /// </summary>
        public EmailParameters EmailParameters { get; set; }

        /// <summary>
        /// Reads the configuration from the user settings.
        /// </summary>
        public static WPFConfiguration GetConfig()
        {
            Settings settings = Settings.Default;
            WPFConfiguration config = new WPFConfiguration
            {
                FilePath = settings.DatabasePath,
                SnapshotsPath = settings.SnapshotsPath,
                DefaultAuthor = settings.DefaultAuthor,
                FlickrToken = settings.FlickrToken,
                USDANutritionDatabasePath = string.IsNullOrEmpty(settings.NutritionDbPath) ?
                    ServiceConfigurationManager.USDANutritionDatabasePath : settings.NutritionDbPath
            };

            Constants.MeasurementTypes measures;
            if (Enum.TryParse(settings.MeasurementType, true, out measures))
                config.Measures = measures;
            UnitSystems units;
            if (Enum.TryParse(settings.UnitSystem, true, out units))
                config.Units = units;

            EmailProviders provider;
            Enum.TryParse(settings.EmailProvider, true, out provider);
            config.EmailParameters = new EmailParameters
            {
                Provider = provider,
                Username = settings.EmailUser,
                Password = settings.EmailPassword,
                Address = settings.EmailAddress,
                Host = settings.EmailHost,
                Port = settings.EmailPort,
                UseAuth = !string.IsNullOrEmpty(settings.EmailUser)
            };
            return config;
        }

        /// <summary>
        /// Configures the data layer and the shared model from the user settings.
        /// </summary>
        public static void LoadConfiguration()
        {
            WPFConfiguration config = GetConfig();
            DalConfigurationManager.Configure(config);
            SharedConfigurationManager.Configure(config);
            ServiceConfigurationManager.Configure(config);
        }
    }
}
