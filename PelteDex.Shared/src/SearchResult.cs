/*
 * Holds one page of recipe summaries with its page number, page size and total match count, all
 * assigned only by the constructor.
 */
using System.Collections.Generic;

namespace PelteDex.Shared {
    public class SearchResult {
        public IEnumerable<IRecipeSummary> Recipes { get; private set; }
        public int PageNumber { get; private set; }
        public int PageSize { get; private set; }
        public int TotalResults { get; private set; }

        /// <summary>
        /// Stores each argument as given without checks, so a null recipe list or negative numbers
        /// pass through unchanged.
        /// </summary>
        public SearchResult(IEnumerable<IRecipeSummary> recipes, int pageNumber, int pageSize, int totalResults) {
            Recipes = recipes;
            PageNumber = pageNumber;
            PageSize = pageSize;
            TotalResults = totalResults;
        }
    }
}
