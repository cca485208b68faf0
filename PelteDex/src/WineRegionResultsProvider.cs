/*
 * Supplies suggestions for an Intellibox by matching typed text against a copy of the wine
 * regions, made when the provider is constructed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelteDex.Shared;

namespace PelteDex
{
    public class WineRegionResultsProvider : FeserWard.Controls.IIntelliboxResultsProvider
    {

        public ObservableCollection<IWineRegion> Regions { get; private set; }
        
        public WineRegionResultsProvider(IEnumerable<IWineRegion> regions)
        {
            Regions = new ObservableCollection<IWineRegion>(regions);
        }


        void ConstructDataSource()
        {
            if (Regions == null) System.Console.WriteLine("No regions!");
        }

        protected virtual IEnumerable<string> Sort(IEnumerable<string> preResults)
        {
            return preResults.OrderByDescending(s => s.Length);
        }
       
        private int _numEach = 10;

        #region IIntelliboxResultsProvider Members

        /// <summary>
        /// Keeps regions whose region or sub-region name starts with the term, ignoring case under
        /// the invariant culture, so "bur" matches "Burgundy". Results keep the list's order, stop
        /// at maxResults, and are computed lazily when the caller enumerates them; tag is not used.
        /// </summary>
        public IEnumerable DoSearch(string searchTerm, int maxResults, object tag)
        {
            ConstructDataSource();
            
            return Regions.Where(r => 
                r.RegionName.StartsWith(searchTerm, System.StringComparison.InvariantCultureIgnoreCase) || 
                r.SubRegionName.StartsWith(searchTerm, System.StringComparison.InvariantCultureIgnoreCase)).Take(maxResults);
        }
        #endregion
    }
}
