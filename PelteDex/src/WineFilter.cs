/*
 * Picks the wines that meet a wine search, as the wine filter window and the quick search bar
 * build it. A global search matches the name, notes or serving text; otherwise every criterion
 * given must hold. Text matches ignore case. Wines without categories pass the category filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelteDex.Core;
using PelteDex.Shared;

namespace PelteDex
{
    public static class WineFilter
    {
        /// <summary>
        /// Runs Matches on each wine in the order given and collects the ones that pass into a new
        /// list.
        /// </summary>
        public static List<IWine> Filter(IEnumerable<IWine> wines, WineSearchEventArgs e)
        {
            return wines.Where(w => Matches(w, e)).ToList();
        }

        public static bool Matches(IWine wine, WineSearchEventArgs e)
        {
            // A non-blank global search decides on its own. The name, notes, serving, rating,
            // type, country and category criteria are all skipped, and a wine passes if any of its
            // three texts contains the term.
            if (!string.IsNullOrWhiteSpace(e.GlobalSearch))
                return Contains(wine.Name, e.GlobalSearch) || Contains(wine.Notes, e.GlobalSearch) || Contains(wine.HowToServe, e.GlobalSearch);

            if (!string.IsNullOrEmpty(e.Name))
            {
                // A wine with no name is compared as empty text, so a null name does not throw.
                string name = wine.Name ?? string.Empty;
                switch (e.NameFilterType)
                {
                    case SearchEventArgs.FilterType.StartsWith:
                        if (!name.StartsWith(e.Name, StringComparison.CurrentCultureIgnoreCase))
                            return false;
                        break;
                    case SearchEventArgs.FilterType.EndsWith:
                        if (!name.EndsWith(e.Name, StringComparison.CurrentCultureIgnoreCase))
                            return false;
                        break;
                    // Contains, and any filter type other than the two above, matches the term
                    // anywhere in the name.
                    default:
                        if (!Contains(name, e.Name))
                            return false;
                        break;
                }
            }
            if (!string.IsNullOrEmpty(e.Notes) && !Contains(wine.Notes, e.Notes))
                return false;
            if (!string.IsNullOrEmpty(e.HowToServe) && !Contains(wine.HowToServe, e.HowToServe))
                return false;
            // Rating is a minimum. With e.Rating 3, a wine rated 2 fails and one rated 3 or 4
            // passes; a rating of 0 or less turns the check off.
            if (e.Rating > 0 && wine.Rating < e.Rating)
                return false;
            // A null list turns this check off, but an empty list rejects every wine.
            if (e.Types != null && !e.Types.Contains(wine.Type))
                return false;
            if (e.Countries != null && !e.Countries.Contains(wine.Country))
                return false;
            // Wines with null or no categories pass. Otherwise at least one of their category ids
            // must be in the list, so an empty list rejects every wine that has categories.
            if (e.Categories != null && wine.Categories != null && wine.Categories.Count > 0 &&
                !wine.Categories.Any(c => e.Categories.Contains(c.CategoryID)))
                return false;
            return true;
        }

        /// <summary>
        /// A null text never matches. The term is never null here, because each caller checks it
        /// first.
        /// </summary>
        private static bool Contains(string text, string term)
        {
            return text != null && text.IndexOf(term, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
