/*
 * Holds one page of location search results: the overall match count, which page this is, its size
 * and the locations on it, all set together by the constructor and stored as given.
 */
using PelteDex.Shared;
using System.Collections.Generic;

namespace PelteDex.Services
{
    public class GeoNameSearchResult : ILocationSearchResult 
    {        
        public GeoNameSearchResult(int total, List<IMapLocation> locations, int pageNum, int pageSize)
        {
            TotalResults = total;
            Locations = locations;
            PageNumber = pageNum;
            PageSize = pageSize;
        }

        #region Implementation of ILocationSearchResult

        public int TotalResults { get; set; }

        public int PageNumber { get; set; }

        public int PageSize { get; set; }

        public List<IMapLocation> Locations { get; set; }

        #endregion
    }
}
