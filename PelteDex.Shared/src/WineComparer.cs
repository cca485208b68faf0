/*
 * Orders wines by name, ignoring case under the current culture; null wines sort after non-null
 * ones, and two nulls are equal.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared {
	public class WineComparer : IComparer<IWine>
	{
		public int Compare(IWine x, IWine y)
		{
			if (x != null && y != null) {
				try {
					return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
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
