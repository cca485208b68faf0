/*
 * Orders shopping lists by name ignoring case under the current culture, places null lists after
 * all others, and treats two nulls as equal.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
	public class ShoppingListComparer : IComparer<IShoppingList>
	{
		public int Compare(IShoppingList x, IShoppingList y)
		{
			if (x != null && y != null) {
				return String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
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
