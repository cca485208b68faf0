/*
 * Region record with notifying properties: each setter writes through to WineRegionBase and then
 * raises PropertyChanged with its name. Regions come from another region, from five separate
 * values, or from stored XML via the ToWineRegion extension. Clone copies the five fields plus
 * RowIndex into a new instance.
 */
using System.ComponentModel;
using System.Xml.Linq;
using PelteDex.Core;
using PelteDex.Shared;

namespace PelteDex
{
	public class ObservableWineRegion : WineRegionBase, INotifyPropertyChanged
	{

		#region Properties

		public override int RowIndex
		{
			get
			{
				return base.RowIndex;
			}

			set
			{
				base.RowIndex = value;
				OnPropertyChanged("RowIndex");
			}
		}

		public override string RegionID
		{
			get
			{
				return base.RegionID;
			}

			set
			{
				base.RegionID = value;
				OnPropertyChanged("RegionID");
			}
		}

		public override string RegionName
		{
			get
			{
				return base.RegionName;
			}

			set
			{
				base.RegionName = value;
				OnPropertyChanged("RegionName");
			}
		}

		public override string SubRegionName
		{
			get
			{
				return base.SubRegionName;
			}

			set
			{
				base.SubRegionName = value;
				OnPropertyChanged("SubRegionName");
			}
		}

		public override string Country
		{
			get
			{
				return base.Country;
			}

			set
			{
				base.Country = value;
				OnPropertyChanged("Country");
			}
		}

		public override string CountryCode
		{
			get
			{
				return base.CountryCode;
			}

			set
			{
				base.CountryCode = value;
				OnPropertyChanged("CountryCode");
			}
		}
		#endregion

		#region ctor

		public ObservableWineRegion() { }

		/// <summary>
		/// Used by ObservableWine to wrap a plain region so the screen sees its changes.
		/// </summary>
		public ObservableWineRegion(IWineRegion region)
			: base(region)
		{

		}

		public ObservableWineRegion(
			string regionId,
			string region,
			string subRegion,
			string country,
			string countryCode)
			: base(regionId, region, subRegion, country, countryCode)
		{

		}
		#endregion

		/// <summary>
		/// Any failure in reading or wrapping becomes a PelteDexException with a fixed message,
		/// dropping the original exception.
		/// </summary>
		public static ObservableWineRegion FromXElement(XElement element)
		{
			try
			{
				IWineRegion region = element.ToWineRegion();
				ObservableWineRegion o = new ObservableWineRegion(region);
				return o;
			}
			catch
			{
				throw new PelteDexException("Invalid wine region");
			}
		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		// Create the OnPropertyChanged method to raise the event
		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			// Make sure someone is listening to event
			if (this.PropertyChanged == null)
				return;

			this.PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
		}
		#endregion
		
		
		/// <summary>
		/// The copy is built from the field values, then RowIndex is set by the initializer after
		/// the constructor, when no handler can yet be attached, so that assignment raises nothing.
		/// </summary>
		public override IWineRegion Clone()
		{
			IWineRegion region = new ObservableWineRegion(
				this.RegionID,
				this.RegionName,
				this.SubRegionName,
				this.Country,
				this.CountryCode
				) { RowIndex = this.RowIndex };
			return region;
		}
	}
}
