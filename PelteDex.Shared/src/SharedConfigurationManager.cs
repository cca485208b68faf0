/*
 * Holds the app's runtime settings in static properties that all callers share. Configure copies
 * every value from an ISharedConfiguration into them. GetConfiguration returns a new
 * SharedConfiguration filled from the current values, so passing that result back to Configure
 * restores the same state.
 */
namespace PelteDex.Shared
{
	/// <summary>
	/// Contains global configuration settings which can be easily set and changed at run-time.
	/// </summary>
	public static class SharedConfigurationManager
	{
		/// <summary>
		/// Contains the folder path where snapshots should be saved.
		/// </summary>
		public static string SnapshotsPath { get; set; }

		/// <summary>
		/// The preferred measurement system used internally to store nutritional information.
		/// </summary>
		public static Constants.MeasurementTypes Measures { get; set; }

		/// <summary>
		/// The preffered display units for the user interface to convert imperial and metric values to.
		/// </summary>
		public static UnitSystems Units { get; set; }

		public static TemperatureTypes TemperatureDisplay { get; set; }

		/// <summary>
		/// The author or source of the content being accessed, such as a nutrition database.
		/// </summary>
		public static string DefaultAuthor { get; set; }

		public static string FlickrToken { get; set; }

		public static void Configure(ISharedConfiguration configuration)
		{
			// Every property is overwritten, even with null or default values, so a partial
			// configuration clears whatever it leaves unset.
			SnapshotsPath = configuration.SnapshotsPath;
			Measures = configuration.Measures;
			Units = configuration.Units;
			DefaultAuthor = configuration.DefaultAuthor;
			TemperatureDisplay = configuration.TemperatureDisplay;
			FlickrToken = configuration.FlickrToken;
		}

		public static ISharedConfiguration GetConfiguration()
		{
			// Changing the returned object does not change the static settings until it is passed
			// to Configure.
			return new SharedConfiguration()
			{
				SnapshotsPath = SnapshotsPath,
				Measures = Measures,
				Units = Units,
				TemperatureDisplay = TemperatureDisplay,
				DefaultAuthor = DefaultAuthor,
				FlickrToken = FlickrToken
			};
		}
	}
}
