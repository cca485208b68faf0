/*
 * Runs SqLiteDal's wine-side methods on the new database DalTestBase gives each test. The tests
 * cover wines with regions, images, pairings, suppliers and categories, wine regions and the
 * country list, bottle shapes, cellar layouts with their cells and locations, suppliers, and mixed
 * drinks with glasses and components. Each test stores rows through the batch Add methods, changes
 * them through Edit and Delete, and checks them through the Get methods. Lookups of a missing wine
 * or supplier, and a second delete of a region or supplier, are expected to throw
 * PelteDexException instead of returning nothing.
 */
using System;
using System.Linq;
using PelteDex.Core;
using PelteDex.DAL;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    public class DalWineTests : DalTestBase
    {
        /// <summary>
        /// Stores a wine with only a name and returns the in-memory object, whose WineID the tests
        /// query by.
        /// </summary>
        private WineBase AddWine(string name)
        {
            var wine = new WineBase { Name = name };
            Dal.AddWines(new[] { wine }, null);
            return wine;
        }

        [Fact]
        public void WinesKeepTheirImagesRegionsPairingsAndSuppliers()
        {
            var region = new WineRegionBase(Galrador.Utils.GenID(true), "Rioja", "Alta", "Spain", "ES");
            // The region is stored before the wine that refers to it.
            Dal.AddWineRegions(new[] { region }, null);
            var soup = AddRecipe("Soup");
            // A fractional stock quantity, so the read-back shows it keeps its decimal part.
            var wine = new WineBase { Name = "Gran Reserva", Region = region, StockQuantity = 1.5 };
            wine.Images.Add(new WineImageBase(wine.WineID, "label.jpg", "Label", true));
            wine.Pairings.Add(new RecipePairing(soup));
            wine.Suppliers.Add(new SupplierBase { SupplierID = "s1", Company = "Vinoteca", Address1 = "", Address2 = "", City = "" });
            wine.Categories.Add(new AssignedRecipeCategoryBase(Galrador.Utils.GenID(true), "Red", null));
            Dal.AddWines(new[] { wine }, null);

            // The wine list from GetWines is expected to carry the region's sub-region, the stock
            // and the categories; images and pairings are read through GetWine below.
            var listed = Dal.GetWines().Single();
            Assert.Equal("Alta", listed.Region.SubRegionName);
            Assert.Equal(1.5, listed.StockQuantity);
            Assert.Equal("Red", listed.Categories.Single().Name);
            var stored = Dal.GetWine(wine.WineID);
            // The true passed when the image was built comes back as IsBottleLabel.
            Assert.True(stored.Images.Single().IsBottleLabel);
            Assert.Equal("Soup", stored.Pairings.Single().Name);
            Assert.Equal("Vinoteca", Dal.GetSuppliers(wine.WineID, PairingTypes.Wine).Single().Company);
            // GetSuppliedItems looks the other way, from a supplier ID to what it supplies.
            Assert.Equal("Gran Reserva", Dal.GetSuppliedItems("s1").Single().Name);
        }

        [Fact]
        public void EditWineAndDeleteWine()
        {
            var wine = AddWine("Rioja");
            wine.Name = "Rioja Crianza";
            wine.Images.Add(new WineImageBase(wine.WineID, "back.jpg", "Back", false));

            Dal.EditWine(wine);
            // The wine had no images when added, so after EditWine the new one is the only image.
            Assert.Equal("Back", Dal.GetWine(wine.WineID).Images.Single().Caption);

            // DeleteWine takes the wine's images with it, and GetWine on the deleted ID throws
            // rather than returning null.
            Dal.DeleteWine(wine);
            Assert.Empty(Dal.GetWines());
            Assert.Empty(Dal.GetWineImages());
            Assert.Throws<PelteDexException>(() => Dal.GetWine(wine.WineID));
        }

        [Fact]
        public void WineRegionsAreUniqueAndGiveTheCountries()
        {
            var region = new WineRegionBase(Galrador.Utils.GenID(true), "Douro", "Baixo Corgo", "Portugal", "PT");
            Dal.AddWineRegions(new[] { region }, null);
            // This region has a new ID but the same names, country and code as the first; only one
            // row is kept, so the ID is not what makes a region unique.
            Dal.AddWineRegions(new[] { new WineRegionBase(Galrador.Utils.GenID(true), "Douro", "Baixo Corgo", "Portugal", "PT") }, null);
            Assert.Single(Dal.GetRegions());

            region.SubRegionName = "Cima Corgo";
            // The edit is made to the stored region's object and read back by its RegionID.
            Dal.EditWineRegion(region);
            Assert.Equal("Cima Corgo", Dal.GetWineRegionByID(region.RegionID).SubRegionName);
            // A country set on a wine with no region still shows up in GetCountries, keyed by the
            // country name.
            Dal.AddWines(new[] { new WineBase { Name = "Port", Country = "Atlantis" } }, null);
            Assert.True(Dal.GetCountries().ContainsKey("Atlantis"));
            // a region's country with its own code is listed with that code
            Dal.AddWineRegions(new[] { new WineRegionBase(Galrador.Utils.GenID(true), "Yamanashi", "", "Japan", "JP") }, null);
            Assert.Equal("JP", Dal.GetCountries()["Japan"]);

            Dal.DeleteWineRegion(region);
            // The region is gone after the first delete, and deleting it again throws.
            Assert.Throws<PelteDexException>(() => Dal.DeleteWineRegion(region));
        }

        [Fact]
        public void WineBottlesAreAddedEditedAndDeleted()
        {
            var bottle = new WineBottleBase(Galrador.Utils.GenID(true), "Bordeaux", "bordeaux.png", 0, 10, 10.5);
            Dal.AddWineBottles(new[] { bottle }, null);

            // GetWineBottles returns the last constructor argument, 10.5, as Height.
            Assert.Equal(10.5, Dal.GetWineBottles().Single().Height);
            bottle.Width = 12;
            Dal.EditWineBottle(bottle);
            // EditWineBottle changes the stored Width, found again through GetWineBottles.
            Assert.Equal(12, Dal.GetWineBottles().Single().Width);

            Dal.DeleteWineBottle(bottle);
            Assert.Empty(Dal.GetWineBottles());
        }

        [Fact]
        public void CellarLocationsShowTheWinesInTheirCells()
        {
            var bottle = new WineBottleBase(Galrador.Utils.GenID(true), "Burgundy", "burgundy.png", 0, 10, 30);
            Dal.AddWineBottles(new[] { bottle }, null);
            var layout = new CellarLayoutBase(Galrador.Utils.GenID(true), "Rack", "Kitchen rack", 100, 50);
            // One cell gets the Burgundy bottle type; the second cell, added next, has none and
            // stays empty.
            var cell = new CellarCellBase(Galrador.Utils.GenID(true), layout.LayoutID, 0, 0, 0, 10, 10) { BottleType = bottle };
            layout.Cells.Add(cell);
            layout.Cells.Add(new CellarCellBase(Galrador.Utils.GenID(true), layout.LayoutID, 10, 0, 0, 10, 10));
            // The layout is stored with its cells before the location that uses it.
            Dal.AddCellarLayouts(new[] { layout });
            var location = new CellarLocationBase(Galrador.Utils.GenID(true), "Cellar", "Under the stairs") { Layout = layout };
            Dal.AddCellarLocations(new[] { location }, null);
            var wine = AddWine("Pinot Noir");

            cell.Contents = wine;
            // The location's ID goes with the cell, so the wine's placement is recorded for this
            // location.
            Dal.EditLocatedCellarCell(cell, location.LocationID);

            var contents = Dal.GetCellarLayoutContents(location.LocationID);
            // Both cells are returned, the empty one as well as the filled one.
            Assert.Equal(2, contents.Cells.Count);
            Assert.Equal("Pinot Noir", contents.Cells.Single(c => c.CellID == cell.CellID).Contents.Name);
            Assert.Equal("Burgundy", contents.Cells.Single(c => c.CellID == cell.CellID).BottleType.Name);
            // Copying the layout must leave the wine's placement alone: it is still found in
            // exactly one location, "Cellar".
            Dal.CreateCellarLayoutCopy(Dal.GetCellarLayoutByID(layout.LayoutID));
            Assert.Equal("Cellar", Dal.GetWineLocations(wine.WineID).Single().Location.Name);
        }

        [Fact]
        public void CellarLayoutsAreEditedAndDeletedWithTheirCellsAndLocations()
        {
            var layout = new CellarLayoutBase(Galrador.Utils.GenID(true), "Rack", "Kitchen rack", 100, 50);
            // A Y of 2.5 checks that fractional cell coordinates survive.
            layout.Cells.Add(new CellarCellBase(Galrador.Utils.GenID(true), layout.LayoutID, 0, 2.5, 0, 10, 10));
            Dal.AddCellarLayouts(new[] { layout });
            Dal.AddCellarLocations(new[] { new CellarLocationBase(Galrador.Utils.GenID(true), "Cellar", string.Empty) { Layout = layout } }, null);

            layout.Name = "Big rack";
            layout.Cells.Add(new CellarCellBase(Galrador.Utils.GenID(true), layout.LayoutID, 10, 0, 0, 10, 10));
            // EditCellarLayout stores the cell added after the first save, giving two cells, and
            // the new name.
            Dal.EditCellarLayout(layout);
            Assert.Equal(2, Dal.GetCellarLayoutByID(layout.LayoutID).Cells.Count);
            Assert.Equal(2.5, Dal.GetCellarCells(layout.LayoutID).Single(c => c.X == 0).Y);
            Assert.Equal("Big rack", Dal.GetCellarLayouts().Single().Name);

            // Deleting the layout leaves no layout, no cells and no location that used it.
            Dal.DeleteCellarLayout(layout);
            Assert.Empty(Dal.GetCellarLayouts());
            Assert.Empty(Dal.GetCellarCells(null));
            Assert.Empty(Dal.GetCellarLocations());
        }

        [Fact]
        public void SuppliersAreAddedEditedAndDeleted()
        {
            // Every text field is set explicitly, the empty ones as empty strings.
            var supplier = new SupplierBase { SupplierID = "s1", Company = "Vinoteca", Address1 = "1 High St", Address2 = "", City = "Leeds" };
            Dal.AddSuppliers(new[] { supplier }, null);

            supplier.City = "York";
            Dal.EditSupplier(supplier);
            // EditSupplier updates the row that GetSupplier finds by "s1".
            Assert.Equal("York", Dal.GetSupplier("s1").City);
            Assert.Single(Dal.GetSuppliers());

            Dal.DeleteSupplier(supplier);
            // After the delete, GetSupplier throws, and deleting the same supplier again throws
            // too.
            Assert.Throws<PelteDexException>(() => Dal.GetSupplier("s1"));
            Assert.Throws<PelteDexException>(() => Dal.DeleteSupplier(supplier));
        }

        [Fact]
        public void MixedDrinksKeepTheirComponentsGlassAndCategories()
        {
            var glass = new GlassBase("g1", "Highball", "Tall glass", "highball.png");
            // The glass is stored before the drink that refers to it.
            Dal.AddGlasses(new[] { glass }, null);
            var drink = new MixedDrinkBase(Galrador.Utils.GenID(true), "Mojito", "Minty", "Stir", "mojito.png", MixMethod.Stir, "Ice") { Glass = glass };
            drink.Components.Add(new MixedComponentBase("c1", "Rum", "White rum", "rum.png", 80, drink.DrinkID, 40));
            drink.Categories.Add(new RecipeCategoryBase(Galrador.Utils.GenID(true), "Cocktails", null));
            Dal.AddMixedDrinks(new[] { drink }, null);

            var stored = Dal.GetMixedDrinkByID(drink.DrinkID);
            Assert.Equal("Highball", stored.Glass.Name);
            // The component's share of the drink comes back as 40, its last constructor argument.
            Assert.Equal(40, stored.Components.Single().Percentage);
            Assert.Equal("Cocktails", stored.Categories.Single().Name);
            Assert.Equal("Mojito", Dal.GetMixedDrinks().Single().Name);
            Assert.Equal("Highball", Dal.GetGlasses().Single().Name);
        }

        [Fact]
        public void MixComponentsJoinAndLeaveDrinks()
        {
            // This glass is never added through AddGlasses, yet the drink is stored and found
            // again below.
            var drink = new MixedDrinkBase(Galrador.Utils.GenID(true), "Mojito", "Minty", "Stir", "mojito.png", MixMethod.Stir, "Ice") { Glass = new GlassBase("g1", "Highball", "Tall glass", "highball.png") };
            Dal.AddMixedDrinks(new[] { drink }, null);
            var lime = new MixComponentBase("c2", "Lime", "Juice", "lime.png", 0);
            Dal.AddMixComponents(new[] { lime }, null);

            // Links the component to the drink by their IDs, passing 10 as the amount.
            Dal.AddMixComponentToDrink(drink.DrinkID, lime.ComponentID, 10);
            Assert.Equal("Lime", Dal.GetMixedDrinkByID(drink.DrinkID).Components.Single().Name);
            lime.Name = "Lime juice";
            Dal.EditMixComponent(lime);
            Assert.Equal("Lime juice", Dal.GetMixComponents().Single().Name);

            // The link is removed before the component and the drink are deleted, and the drink
            // then has no components.
            Dal.DeleteMixComponentFromDrink(drink.DrinkID, lime.ComponentID);
            Assert.Empty(Dal.GetMixedDrinkByID(drink.DrinkID).Components);
            Dal.DeleteMixComponent(lime);
            Dal.DeleteMixedDrink(drink);
            Assert.Empty(Dal.GetMixComponents());
            Assert.Empty(Dal.GetMixedDrinks());
        }
    }
}
