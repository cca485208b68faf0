/*
 * Service provider that searches map locations by text and returns one requested page of results.
 */
using System;

namespace PelteDex.Shared
{
    public interface ILocationServiceProvider : IServiceProvider
    {
        ILocationSearchResult FindLocation(String searchExpression, Int32 pageNumber, Int32 maxResults);
    }
}
