/*
 * Orders wine regions by country, then region name, then sub-region. Null regions sort after
 * non-null ones.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
	public class WineRegionComparer: IComparer<IWineRegion>
	{
		public int Compare(IWineRegion x, IWineRegion y)
		{
			if (x != null && y != null) {
				try {
					// Country and region name are lower-cased before comparing, and null names are
					// passed through as null, which string.Compare puts first. For example,
					// "France"/"Loire" and "france"/"Alsace" tie on country, so Alsace comes
					// first. Sub-regions are compared with case taken into account.
					int result = string.Compare(x.Country?.ToLowerInvariant(), y.Country?.ToLowerInvariant());
					if (result != 0) {
						return result;
					}
					
					result = string.Compare(x.RegionName?.ToLowerInvariant(), y.RegionName?.ToLowerInvariant());
					if (result != 0) {
						return result;
					}
					
					result = string.Compare(x.SubRegionName, y.SubRegionName);
					return result;
				} catch (Exception ) {
				}
			} else {
				if (x == null) {
					return y == null ? 0 : 1;
				} else if (y == null) {
					return -1;
				}
			}
			return -1;
		}
	}
}
