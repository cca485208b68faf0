/*
 * Orders suppliers by company name, ignoring case under the current culture; null suppliers sort
 * after non-null ones, and two nulls are equal.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
	public class SupplierComparer : IComparer<ISupplier>
	{
		public int Compare(ISupplier x, ISupplier y)
		{
			if (x != null && y != null) {
				try {
					return string.Compare(x.Company, y.Company, StringComparison.CurrentCultureIgnoreCase);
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
