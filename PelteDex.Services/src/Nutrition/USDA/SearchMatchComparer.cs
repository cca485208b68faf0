/*
 * Orders USDAFood search results for one search term by adding match scores to a case-insensitive
 * alphabetical comparison of the names.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared.USDA
{
    public class SearchMatchComparer : IComparer<USDAFood>
    {
        String searchTerm;

        public SearchMatchComparer(string searchTerm)
            : this(searchTerm, false)
        {
            
        }

        public SearchMatchComparer(string searchTerm, bool aggressive)
        {
            // The term is lowered once here, so each comparison only lowers the two names; a null
            // term throws here.
            this.searchTerm = searchTerm.ToLowerInvariant();
        }

        public int Compare(USDAFood x, USDAFood y)
        {
            // A food that is null or has no name is reported as the smaller item.
            if (x == null || x.Name == null) return -1;
            if (y == null || y.Name == null) return 1;

            String xLower = x.Name.ToLowerInvariant();
            String yLower = y.Name.ToLowerInvariant();

            int scoreX = 0;
            int scoreY = 0;

            if (xLower.StartsWith(searchTerm))
            {
                scoreX = xLower.Equals(searchTerm) ? -10 : -2;
            }
            else
            {
                scoreX = 0;

            }

            // A matching y pushes the result positive, moving y earlier. For the term egg, x
            // Butter and y Egg, the negative alphabetical result plus 10 is positive while that
            // result stays above -10.
            if (yLower.StartsWith(searchTerm))
            {
                scoreY = yLower.Equals(searchTerm) ? 10 : 2;
            }
            else
            {
                scoreY = 0;
            }

            return string.Compare(x.Name, y.Name, StringComparison.InvariantCultureIgnoreCase) + scoreX + scoreY;
        }
    }
}
