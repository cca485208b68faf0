/*
 * Two comparers order servings and recommended daily allowances for sorting, and both put null
 * items after all non-null ones.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
    /// <summary>
    /// Orders servings by the ID of their food, then by name.
    /// </summary>
    public class ServingComparer : IComparer<CommonFoodServing>
    {
        public int Compare(CommonFoodServing x, CommonFoodServing y)
        {
            if (x != null && y != null) {
                // A serving with no Food compares as a null ID, which string.Compare puts before
                // any actual ID; servings of the same food then sort by name, ignoring case in the
                // current culture.
                int result = string.Compare(x.Food == null ? null : x.Food.FoodID, y.Food == null ? null : y.Food.FoodID, StringComparison.Ordinal);
                if (result != 0) {
                    return result;
                }
                return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
            }
            if (x == null) {
                // Null sorts last: a null x returns 1 against a non-null y, and two nulls are
                // equal.
                return y == null ? 0 : 1;
            }
            return -1;
        }
    }

    /// <summary>
    /// Orders recommended daily allowances by their ID.
    /// </summary>
    public class RDAComparer : IComparer<RDA>
    {
        public int Compare(RDA x, RDA y)
        {
            if (x != null && y != null) {
                return string.Compare(x.RDAID, y.RDAID, StringComparison.Ordinal);
            }
            if (x == null) {
                return y == null ? 0 : 1;
            }
            return -1;
        }
    }
}
