using System.IO;
using System.Linq;
using PelteDex.DAL;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    // WinAddMixedDrink saves through PelteDexBLL, which copies the image into the data
    // directory and gives the drink and its components the new ID. (Mix components go through
    // PelteDexBLL.AddMixComponent, whose image copy reaches System.Windows.Application, which
    // Mono cannot load.) The BLL opens the configured
    // database, shared with the Services collection.
    [Collection("Services")]
    public class CocktailTests : DalTestBase
    {
        public CocktailTests()
        {
            DalConfigurationManager.DataDirectory = Folder;
            DalConfigurationManager.FilePath = Path.Combine(Folder, "peltedex.db3");
        }

        private string NewImage(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), Galrador.Utils.GenID(true) + name);
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
            return path;
        }

        // WinMain's New cocktail opens WinAddMixedDrink on a new ObservableMixedDrink; Save adds a
        // drink without an ID and edits any other.
        private ObservableMixedDrink SaveNewDrink(string name, string imageName)
        {
            var glass = new GlassBase("g1", "Highball", "Tall glass", "highball.png");
            Dal.AddGlasses(new[] { glass }, null);
            var drink = new ObservableMixedDrink { Name = name, Glass = glass };
            if (imageName != null)
                drink.ImageName = imageName;
            drink.Components.Add(new MixedComponentBase("c1", "Rum", "White rum", "rum.png", 80, string.Empty, 40));
            if (string.IsNullOrWhiteSpace(drink.DrinkID))
                PelteDexBLL.AddMixedDrink(drink);
            else
                PelteDexBLL.EditMixedDrink(drink);
            return drink;
        }

        [Fact]
        public void MixedDrinksAreStoredWithComponentsAndGlass()
        {
            var drink = SaveNewDrink("Mojito", NewImage("mojito.png"));

            var stored = Dal.GetMixedDrinkByID(drink.DrinkID);
            Assert.Equal("Highball", stored.Glass.Name);
            Assert.Equal(drink.DrinkID, stored.Components.Single().DrinkID);
            Assert.True(File.Exists(Path.Combine(Folder, stored.ImageName)));
        }

        [Fact]
        public void ACocktailWithoutAPictureKeepsItsImageName()
        {
            var drink = SaveNewDrink("Daiquiri", null);

            Assert.Equal("cocktail", Dal.GetMixedDrinkByID(drink.DrinkID).ImageName);
        }

        [Fact]
        public void ACocktailIsDeletedWithItsPicture()
        {
            SaveNewDrink("Mojito", NewImage("mojito.png"));

            // as WinMain's Delete on the cocktails tab, with the drink the tab lists
            IMixedDrink listed = Dal.GetMixedDrinks().Single();
            PelteDexBLL.DeleteMixedDrink(listed);

            Assert.Empty(Dal.GetMixedDrinks());
            Assert.False(File.Exists(Path.Combine(Folder, listed.ImageName)));
        }
    }
}
