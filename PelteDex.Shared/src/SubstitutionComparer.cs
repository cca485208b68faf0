/*
 * Orders substitutions by ingredient and then by substitutes, ignoring case under the current
 * culture; null entries sort after non-null ones.
 */
using System;

namespace PelteDex.Shared
{
	public class SubstitutionComparer: System.Collections.Generic.IComparer<ISubstitution>
	{
		public int Compare(ISubstitution x, ISubstitution y)
		{
			if (x != null && y != null) {
				int i = string.Compare(x.Ingredient, y.Ingredient, StringComparison.CurrentCultureIgnoreCase);
				if (i != 0)
					return i;
				else
					return string.Compare(x.Substitutes, y.Substitutes, StringComparison.CurrentCultureIgnoreCase);
			} else {
				// Two nulls are equal, and a null x sorts after a non-null y.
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
