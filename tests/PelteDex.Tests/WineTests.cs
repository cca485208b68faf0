/*
 * Tests the wine side of the data layer against the Dal and Folder from DalTestBase: wines with
 * their region, images, pairings and suppliers; region add and edit; bottle pictures; cellar
 * layouts; and storing a downloaded wine. The constructor points the static
 * DalConfigurationManager at Folder. Static calls such as PelteDexBLL.AddWineBottle therefore work
 * in the same folder the test reads back through Dal. The wine test edits a stored wine, then
 * finds it with WineFilter and re-reads it with GetWine, so its asserts check what was saved
 * rather than the objects in memory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PelteDex.Core;
using PelteDex.DAL;
using PelteDex.Services.WineCom;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    // In the Services collection: DalConfigurationManager and the stand-in addresses are shared.
    [Collection("Services")]
    public class WineTests : DalTestBase
    {
        /// <summary>
        /// The data directory and database file path are static, so each new instance sets them
        /// before its test runs.
        /// </summary>
        public WineTests()
        {
            DalConfigurationManager.DataDirectory = Folder;
            DalConfigurationManager.FilePath = Path.Combine(Folder, "peltedex.db3");
        }

        [Fact]
        public void AWineAddedAndEditedIsFoundByTheWineFilter()
        {
            var region = new WineRegionBase(Galrador.Utils.GenID(true), "Mosel", "Saar", "Germany", "DE");
            Dal.AddWineRegions(new[] { region }, null);
            var wine = new WineBase { Name = "Riesling", Region = region, Country = "Germany", Type = WineTypes.White };
            wine.Images.Add(new WineImageBase(wine.WineID, "label.jpg", "Label", true));
            wine.Pairings.Add(new RecipePairing(AddRecipe("Trout")));
            wine.Suppliers.Add(new SupplierBase { Company = "Weinhaus" });
            Dal.AddWines(new[] { wine }, null);
            // The Spanish red must be left out by the type and country filters; otherwise Single
            // below would throw.
            Dal.AddWines(new[] { new WineBase { Name = "Rioja", Country = "Spain", Type = WineTypes.Red } }, null);

            // WinMain's editor gets the wine GetWine read and EditWine stores what it returns.
            Dal.EditWine(new ObservableWine(Dal.GetWine(wine.WineID)) { Name = "Riesling Kabinett" });

            // The filter text is lower case while the stored name is "Riesling Kabinett", so the
            // test requires the ends-with match to ignore case.
            var args = new WineSearchEventArgs { Name = "kabinett", NameFilterType = SearchEventArgs.FilterType.EndsWith,
                Types = new List<WineTypes> { WineTypes.White }, Countries = new List<string> { "Germany" } };
            IWine found = WineFilter.Filter(Dal.GetWines(), args).Single();
            // The wine is read again by ID, so the asserts below check the region, image and
            // pairing rows that were stored with it.
            IWine stored = Dal.GetWine(found.WineID);
            Assert.Equal("Saar", stored.Region.SubRegionName);
            Assert.Equal("Label", stored.Images.Single().Caption);
            Assert.Equal("Trout", stored.Pairings.Single().Name);
            // Suppliers are read through GetSuppliers with PairingTypes.Wine rather than from the
            // stored wine.
            Assert.Equal("Weinhaus", Dal.GetSuppliers(wine.WineID, PairingTypes.Wine).Single().Company);
            Assert.Equal(PairingTypes.Wine, stored.ItemType);
        }

        [Fact]
        public void ARegionUnknownByIdIsAddedThenEdited()
        {
            // WinWineRegions adds a region GetWineRegionByID doesn't know and edits one it does.
            var region = new WineRegionBase(Galrador.Utils.GenID(true), "Tokaj", string.Empty, "Hungary", "HU");
            // A null here is what tells the caller to add the region rather than edit it.
            Assert.Null(Dal.GetWineRegionByID(region.RegionID));
            Dal.AddWineRegions(new IWineRegion[] { region }, null);

            region.SubRegionName = "Mad";
            Assert.NotNull(Dal.GetWineRegionByID(region.RegionID));
            Dal.EditWineRegion(region);
            // Single requires this to be the only region stored, and the edit must have replaced
            // its sub-region name rather than added a second region.
            Assert.Equal("Mad", Dal.GetRegions().Single().SubRegionName);
        }

        [Fact]
        public void BottleImagesAreCopiedIntoTheDataFolderAndDeletedWithTheBottle()
        {
            string picture = Path.Combine(Folder, "pictures", "magnum.png");
            Directory.CreateDirectory(Path.GetDirectoryName(picture));
            File.WriteAllBytes(picture, new byte[] { 1, 2, 3 });

            // The bottle gets a stored image file whose name ends with the picture's file name;
            // the database keeps the same ImageName.
            IWineBottle bottle = PelteDexBLL.AddWineBottle(new WineBottleBase { Name = "Magnum", ImageName = picture, Width = 12, Height = 40 });
            string stored = Path.Combine(Folder, bottle.ImageName);
            Assert.EndsWith("magnum.png", bottle.ImageName);
            Assert.True(File.Exists(stored));
            Assert.Equal(bottle.ImageName, Dal.GetWineBottles().Single().ImageName);

            // Deleting the bottle removes its copied image file as well as its database row.
            PelteDexBLL.DeleteWineBottle(bottle);
            Assert.False(File.Exists(stored));
            Assert.Empty(Dal.GetWineBottles());
        }

        [Fact]
        public void CellsMovedAndRotatedInALayoutHoldTheirWines()
        {
            var layout = new CellarLayoutBase(Galrador.Utils.GenID(true), "Rack", string.Empty, 100, 50);
            var cell = new CellarCellBase(Galrador.Utils.GenID(true), layout.LayoutID, 0, 0, 0, 10, 10);
            layout.Cells.Add(cell);
            Dal.AddCellarLayouts(new[] { layout });
            var location = new CellarLocationBase(Galrador.Utils.GenID(true), "Cellar", string.Empty) { Layout = layout };
            Dal.AddCellarLocations(new[] { location }, null);

            // wincellarlayouts moves by 10 and rotates by 90; a cell stops at the layout's edge.
            layout.MoveCellRight(cell, 95);
            layout.MoveCellDown(cell, 10);
            layout.RotateCell(cell, 90);
            Dal.EditCellarLayout(layout);
            var wine = new WineBase { Name = "Barolo" };
            Dal.AddWines(new[] { wine }, null);
            cell.Contents = wine;
            // The cell's contents are stored against the location, and the read below reaches the
            // layout through that location.
            Dal.EditLocatedCellarCell(cell, location.LocationID);

            ICellarCell read = Dal.GetCellarLayoutContents(location.LocationID).Cells.Single();
            Assert.Equal(90, read.X);
            Assert.Equal(10, read.Y);
            Assert.Equal(90, read.Rotation);
            Assert.Equal("Barolo", read.Contents.Name);
        }

        [Fact]
        public void AWineFoundOnlineIsDownloadedAndStored()
        {
            // A new snapshots folder receives the label picture the download stores.
            SharedConfigurationManager.SnapshotsPath = ServicesStandIn.NewFolder();
            var wineCom = new WineComSearch();
            IWine wine = wineCom.DownloadWine(wineCom.FindWines("chablis", null, null).Wines.Single());

            // WinSearchWineCom stores the download once: a second save finds it by its ID.
            Assert.Throws<PelteDexException>(() => Dal.GetWine(wine.WineID));
            // AddWines keeps only the region's ID, so SaveWine stores first a region the database doesn't know.
            Assert.Null(Dal.GetWineRegionByID(wine.Region.RegionID));
            Dal.AddWineRegions(new[] { wine.Region }, null);
            Dal.AddWines(new[] { wine }, null);
            // The stored region name comes back from the region added just before, since the wine
            // row keeps only the region's ID.
            IWine stored = Dal.GetWine(wine.WineID);
            Assert.Equal("Louis Jadot Chablis 2009", stored.Name);
            Assert.True(stored.Images.Single().IsBottleLabel);
            Assert.Equal("Burgundy", stored.Region.RegionName);
        }
    }
}
