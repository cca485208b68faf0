/*
 * Orders wine bottles by name with a culture-sensitive comparison that respects case; null bottles
 * sort after non-null ones, and two nulls are equal.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
	public class WineBottleComparer: IComparer<IWineBottle>
	{
		public int Compare(IWineBottle a, IWineBottle b)
		{
			if (a != null && b != null) {
				try {
					return string.Compare(a.Name, b.Name);
				} catch (Exception ) {
				}
			} else {
				if (a == null) {
					return b == null ? 0 : 1;
				} else if (b == null) {
					return -1;
				}
			}
			return -1;
		}
	}
}
