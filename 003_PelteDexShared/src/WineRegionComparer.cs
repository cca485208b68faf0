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
					int result = x.Country.ToLowerInvariant().CompareTo(y.Country.ToLowerInvariant());
					if (result != 0) {
						return result;
					}
					
					result = x.RegionName.ToLowerInvariant().CompareTo(y.RegionName.ToLowerInvariant());
					if (result != 0) {
						return result;
					}
					
					result = x.SubRegionName.CompareTo(y.SubRegionName);
					return result;
				} catch (Exception ) {
				}
			} else {
				if (x == null) {
					return 1;
				} else if (y == null) {
					return -1;
				}
			}
			return -1;
		}
	}
}
