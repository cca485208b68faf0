/*
 * Represents a wine region by a region name, an optional sub-region, a country and a country code.
 * It builds a display name, orders regions by name, clones itself and reads and writes a
 * "wineregion" XML element. Unlike WineRegionComparer, its own ordering ignores country.
 */
using System.Xml.Linq;
using System;
using Galrador;

namespace PelteDex.Shared
{
	public class WineRegionBase : IWineRegion, IDbItem, IComparable<IWineRegion>, IComparable, IPelteDexSerializable
	{
		#region Public properties
		public virtual int RowIndex { get; set; }
		public virtual string RegionID { get; set; }
		/// <summary>
		/// Another name for RegionID; reading or setting either one affects the same value.
		/// </summary>
		public string ItemID {
			get {
				return RegionID;
			}
			set {
				RegionID = value;
			}
		}

		public virtual string RegionName { get; set; }
		public virtual string SubRegionName { get; set; }
		public virtual string Country { get; set; }
		public virtual string CountryCode { get; set; }
		
		/// <summary>
		/// Adds the sub-region in brackets only when it is non-empty, for example "North (Coast)".
		/// </summary>
		public virtual string FullName {
			get {
				if (!string.IsNullOrEmpty(SubRegionName))
					return String.Format("{0} ({1})", RegionName, SubRegionName);
				else
					return RegionName;
			}
		}
		#endregion
		
		#region Constructors
		public WineRegionBase() {
			RegionID = Galrador.Utils.GenID(true);
			RegionName = string.Empty;
			SubRegionName = string.Empty;
			Country = string.Empty;
			CountryCode = string.Empty;
		}

		public WineRegionBase(string regionId, string region, string subRegion, string country, string countryCode) : this()
		{
			RegionID = regionId;
			RegionName = region;
			SubRegionName = subRegion;
			Country = country;
			CountryCode = countryCode;
		}
		
		/// <summary>
		/// Copies all five fields, including RegionID, so the result has the same identity as the
		/// source.
		/// </summary>
		protected WineRegionBase(IWineRegion region) : this()
		{
			RegionID = region.RegionID;
			RegionName = region.RegionName;
			SubRegionName = region.SubRegionName;
			Country = region.Country;
			CountryCode = region.CountryCode;
		}
		#endregion
		
		public override string ToString()
		{
			// Puts the sub-region first with no space, for example "Coast(North)". An empty
			// sub-region gives "(North)".
			return SubRegionName + "(" + RegionName + ")";
		}
		
		public virtual IWineRegion Clone()
		{
			return new WineRegionBase(RegionID, RegionName, SubRegionName, Country, CountryCode);
		}

		public int CompareTo(object obj)
		{
			IWineRegion region = obj as IWineRegion;
			if (region == null) {
				return 1;
			}

			// Region names are compared case-insensitively by lower-casing both, and a null
			// RegionName on either side throws. A tie falls to a case-sensitive, culture-sensitive
			// comparison of SubRegionName.
			int result = RegionName.ToLowerInvariant().CompareTo(region.RegionName.ToLowerInvariant());
			if (result != 0) {
				return result;
			}

			result = SubRegionName.CompareTo(region.SubRegionName);
			return result;
		}

		/// <summary>
		/// Same ordering as the object overload; a null other sorts before this region.
		/// </summary>
		public int CompareTo(IWineRegion other)
		{
			if (other == null) {
				return 1;
			}

			int result = RegionName.ToLowerInvariant().CompareTo(other.RegionName.ToLowerInvariant());
			if (result != 0) {
				return result;
			}

			result = SubRegionName.CompareTo(other.SubRegionName);
			return result;
		}

		public static WineRegionBase FromXElement(XElement element)
		{
			try {
				// Accepts either a wrapper that contains a wineregion child or the wineregion
				// element itself. All five child elements are required, or PelteDexException is
				// thrown.
				var region = element.Element("wineregion") ?? element;
				return new WineRegionBase(
					HtmlUtils.HtmlDecode(region.Element("id").Value),
					HtmlUtils.HtmlDecode(region.Element("regionname").Value),
					HtmlUtils.HtmlDecode(region.Element("subregionname").Value),
					HtmlUtils.HtmlDecode(region.Element("country").Value),
					HtmlUtils.HtmlDecode(region.Element("countrycode").Value));
			} catch {
				throw new PelteDexException("Invalid region");
			}
		}

		public virtual XElement ToXElement()
		{
			return new XElement("wineregion",
				new XElement("id", HtmlUtils.HtmlEncode(RegionID)),
				new XElement("regionname", HtmlUtils.HtmlEncode(RegionName)),
				new XElement("subregionname", HtmlUtils.HtmlEncode(SubRegionName)),
				new XElement("country", HtmlUtils.HtmlEncode(Country)),
				new XElement("countrycode", HtmlUtils.HtmlEncode(CountryCode)));
		}
	}
}
