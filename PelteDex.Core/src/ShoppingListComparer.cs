/*
 * Sorts shopping lists by name, ignoring case with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PelteDex.Shared;
using Galrador;

namespace PelteDex.Core
{
    public class ShoppingListComparer : IComparer<IShoppingList>
    {
        #region IComparer Members

        public int Compare(IShoppingList x, IShoppingList y)
        {
            if (x != null && y != null)
            {
                // For example "bread" and "Bread" compare as equal.
                int result = String.Compare(x.Name, y.Name, true, CultureInfo.InvariantCulture);

                return result;
            }
            else
            {
                // A null list sorts after any non-null one, and two nulls are equal.
                if (x == null) return y == null ? 0 : 1;
                if (y == null) return -1;
            }
            return -1;
        }

        #endregion
    }
}
