/*
 * Holds one page of wine search results. The setters are private, so only the constructor fills in
 * the wines, page number, page size and total result count.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
    public class WineSearchResult
    {
        public IEnumerable<IServiceWine> Wines { get; private set; }
        public Int32 PageNumber { get; private set; }
        public Int32 PageSize { get; private set; }
        public Int32 TotalResults { get; private set; }

        public WineSearchResult(IEnumerable<IServiceWine> wines, Int32 pageNumber, Int32 pageSize, Int32 totalResults)
        {
            Wines = wines;
            PageNumber = pageNumber;
            PageSize = pageSize;
            TotalResults = totalResults;
        }
    }
}
