/*
 * Stand-in for FeserWard's Intellibox results provider: what a suggestion source gives for a search term.
 */
using System.Collections;

namespace FeserWard.Controls
{
    public interface IIntelliboxResultsProvider
    {
        IEnumerable DoSearch(string searchTerm, int maxResults, object extraInfo);
    }
}
