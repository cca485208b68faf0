/*
 * One page of map location results: the entries on the page, the page number, the page size and
 * the total result count.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
    public interface ILocationSearchResult
    {
        Int32 TotalResults { get; set; }
        List<IMapLocation> Locations { get; set; }
        Int32 PageNumber { get; set; }
        Int32 PageSize { get; set; }
    }
}
