/*
 * Sorts food records for a typed search term by adding a bias to a case-insensitive alphabetical
 * comparison, so names starting with the term move earlier and exact matches move further. The
 * term is lower-cased once in the constructor, and Compare lower-cases both names before testing
 * them.
 */
namespace PelteDex.NutritionLookup
{
    using System;
    using System.Collections.Generic;

    public class SearchMatchComparer : IComparer<USDAFood>
    {
        private String searchTerm;

        public SearchMatchComparer(String searchTerm)
            : this(searchTerm, false)
        {
        }

        public SearchMatchComparer(String searchTerm, Boolean aggressive)
        {
            // Lower-cased once so Compare can test it against lower-cased names; a null term
            // throws here.
            this.searchTerm = searchTerm.ToLowerInvariant();
        }

        public int Compare(USDAFood x, USDAFood y)
        {
            // Null items or names are ordered before the other item, and x is checked first.
            if ((x == null || x.Name == null) && (y == null || y.Name == null)) return 0;
            if (x == null || x.Name == null) return -1;
            if (y == null || y.Name == null) return 1;

            String xName = x.Name.ToLowerInvariant();
            String yName = y.Name.ToLowerInvariant();

            Int32 out1 = 0;
            Int32 out2 = 0;

            if (xName.StartsWith(searchTerm))
            {
                // A match on x adds a negative bias and a match on y adds the mirrored positive
                // bias, so two prefix matches cancel (-2 + 2) and leave plain alphabetical order.
                out1 = xName.Equals(searchTerm) ? -10 : -2;
            }
            else
            {
                out1 = 0;
            }

            if (yName.StartsWith(searchTerm))
            {
                out2 = yName.Equals(searchTerm) ? 10 : 2;
            }
            else
            {
                out2 = 0;
            }

            return String.Compare(x.Name, y.Name, StringComparison.InvariantCultureIgnoreCase) + out1 + out2;
        }
    }
}
