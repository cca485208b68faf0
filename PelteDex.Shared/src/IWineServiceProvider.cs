/*
 * Adds paged wine search returning a WineSearchResult and single-wine download by an untyped ID.
 */
using System;

namespace PelteDex.Shared
{
    public interface IWineServiceProvider : IServiceProvider
    {
        WineSearchResult FindWines( String searchExpression, Int32? pageNumber, Int32? maxResults );

        IWine DownloadWine( Object wineId );
    }
}
