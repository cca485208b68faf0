using System.Collections.Generic;
using PelteDex.Core;

namespace PelteDex.Services
{
    /// <summary>
    /// One page of a recipe search. TotalResults counts every match, while Recipes holds only this
    /// page.
    /// </summary>
    public class SearchResult
    {
        public IEnumerable<IRecipeSummary> Recipes { get; private set; }
        public int PageNumber { get; private set; }
        public int PageSize { get; private set; }
        public int TotalResults { get; private set; }  

        public SearchResult(IEnumerable<IRecipeSummary> recipes, int pageNumber, int pageSize, int totalResults)
        {
            Recipes = recipes;
            PageNumber = pageNumber;
            PageSize = pageSize;
            TotalResults = totalResults;
        }
    }
}
