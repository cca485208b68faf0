/*
 * Supplies autocomplete suggestions from a fixed list of strings, which is copied into an
 * observable collection when the provider is built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FeserWard.Controls;
using System.Collections;

namespace PelteDex
{
    public class AutocompleteStringResultsProvider : IIntelliboxResultsProvider
    {
        public ObservableCollection<string> Items { get; private set; }

        public AutocompleteStringResultsProvider(IEnumerable<string> items)
        {
            // The source sequence is copied, so later changes to it are not seen here.
            Items = new ObservableCollection<string>(items);
        }

        private void ConstructDataSource()
        {
            if (Items == null)
            {
                Console.WriteLine("No Items!");
            }
        }

        protected virtual IEnumerable<string> Sort(IEnumerable<string> preResults)
        {
            return preResults.OrderByDescending(s => s.Length);
        }

        public IEnumerable DoSearch(string searchTerm, int maxResults, object tag)
        {
            ConstructDataSource();
            // Matches are prefixes compared without regard to case and keep collection order. For
            // example, "sal" over Salt, salmon and Sugar yields Salt and salmon, capped at
            // maxResults; tag is ignored.
            return Items.Where(i =>
                   i.StartsWith(searchTerm, StringComparison.InvariantCultureIgnoreCase)).Take(maxResults);
        }
    }
}
