/*
 * Checks the Snooth and Wine.com providers through IWineServiceProvider: search totals, paging,
 * downloading one wine with its label picture, and reading prices the same way under another
 * culture. Each test creates a new provider. The Download helper points
 * SharedConfigurationManager.SnapshotsPath at a new folder before DownloadWine runs. It then
 * requires exactly one image, a bottle label, whose full-size file exists at the path
 * SnapshotBLL.GetFullsizePath builds from the wine and image IDs. It returns the wine so the
 * caller can make its own asserts.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using PelteDex.Core;
using PelteDex.Services.Snooth;
using PelteDex.Services.WineCom;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    [Collection("Services")]
    public class ServicesWineTests
    {
        [Fact]
        public void SnoothFindsWinesAndDownloadsOneWithItsLabel()
        {
            var snooth = new SnoothSearch();

            WineSearchResult found = snooth.FindWines("penfolds", null, null);
            // First with a predicate throws when no wine has this exact name, so the search must
            // list it among its results.
            IWine wine = Download(snooth, found.Wines.First(w => w.Name == "Penfolds Grange Shiraz 2004"));

            Assert.Equal(2, found.TotalResults);
            Assert.Equal(499.00, wine.BottleCost);
            Assert.Equal("South Australia", wine.Region.RegionName);
            Assert.Equal("Penfolds", wine.Suppliers.Single().Company);
        }

        [Fact]
        public void SnoothPagesFollowOneAnother()
        {
            var snooth = new SnoothSearch();

            // as WinSearchWineCom, which counts pages from 0
            var first = snooth.FindWines("penfolds", 0, 1).Wines.Single();
            // The call asks for the next page after the first, so the single wine it returns must
            // differ from the one before.
            var second = snooth.FindWines("penfolds", 1, 1).Wines.Single();

            Assert.NotEqual(first.Name, second.Name);
        }

        [Fact]
        public void WineComFindsWinesAndDownloadsOneWithItsLabel()
        {
            var wineCom = new WineComSearch();

            WineSearchResult found = wineCom.FindWines("chablis", null, null);
            IWine wine = Download(wineCom, found.Wines.Single());

            Assert.Equal(1, found.TotalResults);
            Assert.Equal("Louis Jadot Chablis 2009", wine.Name);
            Assert.Equal(2009, wine.Vintage.Year);
            Assert.Equal("Burgundy", wine.Region.RegionName);
        }

        [Fact]
        public void WinePricesAreReadAlikeInEveryCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma, so a price read with the thread's culture could
            // come out differently; both asserts require the same values in any culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(21.50, new WineComSearch().FindWines("chablis", null, null).Wines.Single().BottleCost);
                Assert.Equal(499.00, new SnoothSearch().FindWines("grange", null, null).Wines.Single().BottleCost);
            }
            finally
            {
                // The previous culture is restored in finally, so a failing assert does not leave
                // de-DE set for later tests on this thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Downloads the wine and checks its label picture was stored as a snapshot.
        /// </summary>
        private static IWine Download(IWineServiceProvider provider, IServiceWine summary)
        {
            // A new folder means the File.Exists check below can only pass for a file this
            // download wrote.
            SharedConfigurationManager.SnapshotsPath = ServicesStandIn.NewFolder();
            IWine wine = provider.DownloadWine(summary);

            IWineImage label = wine.Images.Single();
            Assert.True(label.IsBottleLabel);
            Assert.True(File.Exists(SnapshotBLL.GetFullsizePath(wine.WineID, label.ID)));
            return wine;
        }
    }
}
