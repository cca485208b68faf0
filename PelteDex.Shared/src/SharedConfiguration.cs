/*
 * Plain settings holder for ISharedConfiguration. SharedConfigurationManager builds one as a
 * snapshot of its static values and reads one in Configure.
 */
namespace PelteDex.Shared
{
	public class SharedConfiguration : ISharedConfiguration
	{
		public string SnapshotsPath
		{
			get;
			set;
		}

		public Constants.MeasurementTypes Measures
		{
			get;
			set;
		}

		public UnitSystems Units
		{
			get;
			set;
		}

		public TemperatureTypes TemperatureDisplay
		{
			get;
			set;
		}

		public string DefaultAuthor
		{
			get;
			set;
		}

		public string FlickrToken
		{
			get;
			set;
		}
	}
}
