using System.Drawing;
using System.IO;
using System.Linq;
using PelteDex.Core;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    /// <summary>
    /// The recipe editor's jobs through the classes under WinAddRecipe and WinCategories.
    /// </summary>
    public class RecipeWindowTests : DalTestBase
    {
        /// <summary>
        /// As WinAddRecipe does: ingredients parsed from text, a snapshot stored by SnapshotBLL, the
        /// ObservableRecipe saved by WinMain, then edited and saved again.
        /// </summary>
        [Fact]
        public void ARecipeParsedFromTextWithASnapshotIsAddedEditedAndReloaded()
        {
            SharedConfigurationManager.SnapshotsPath = Path.Combine(Folder, "snapshots");
            Directory.CreateDirectory(SharedConfigurationManager.SnapshotsPath);
            string photo = Path.Combine(Folder, "photo.jpg");
            using (var bitmap = new Bitmap(40, 30))
            {
                bitmap.Save(photo, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            var recipe = new ObservableRecipe(new RecipeBase { Name = "Pie" });
            recipe.Sections.Clear();
            foreach (IRecipeSection section in IngredientParser.ParseFromText("--Dough--\n2 cups flour\n\n--Filling--\n3 apples").Sections)
            {
                section.RecipeID = recipe.ID;
                foreach (IIngredient ingredient in section.Ingredients) { ingredient.RecipeID = recipe.ID; }
                recipe.Sections.Add(section);
            }
            string snapshotId = SnapshotBLL.AddSnapshot(recipe.ID, photo, "Golden").ID;
            recipe.Snapshots.Add(new ObservableSnapshot(recipe.ID, snapshotId, "Golden"));

            Dal.AddRecipes(new IRecipe[] { recipe }, null);
            var edited = new ObservableRecipe(Dal.GetRecipe(recipe.ID));
            edited.Name = "Apple pie";
            edited.Sections.Single(s => s.Name == "Filling").Ingredients.Single().Quantity = 4;
            Dal.EditRecipe(edited);
            var stored = Dal.GetRecipe(recipe.ID);

            Assert.Equal("Apple pie", stored.Name);
            Assert.Equal(new[] { "Dough", "Filling" }, stored.Sections.Select(s => s.Name).OrderBy(n => n));
            Assert.Equal(4, stored.Sections.Single(s => s.Name == "Filling").Ingredients.Single().Quantity);
            Assert.Equal("Golden", stored.Snapshots.Single().Caption);
            Assert.True(File.Exists(SnapshotBLL.GetFullsizePath(recipe.ID, snapshotId)));
        }

        // a GIF (an indexed-colour image) larger than a thumbnail is stored with its thumbnail
        [Fact]
        public void AGifSnapshotIsStoredWithItsThumbnail()
        {
            SharedConfigurationManager.SnapshotsPath = Path.Combine(Folder, "snapshots");
            Directory.CreateDirectory(SharedConfigurationManager.SnapshotsPath);
            string photo = Path.Combine(Folder, "photo.gif");
            using (var bitmap = new Bitmap(400, 300))
            {
                bitmap.Save(photo, System.Drawing.Imaging.ImageFormat.Gif);
            }

            string snapshotId = SnapshotBLL.AddSnapshot("r1", photo, "Golden").ID;

            Assert.True(File.Exists(SnapshotBLL.GetThumbnailPath("r1", snapshotId)));
        }

        /// <summary>
        /// As WinAddRecipe's AddCategory does: a new category typed in the editor is stored at once,
        /// then the recipe is saved with it.
        /// </summary>
        [Fact]
        public void ACategoryAddedInTheEditorIsStoredAndAssigned()
        {
            var recipe = new ObservableRecipe(new RecipeBase { Name = "Pie" });
            var category = new ObservableAssignedRecipeCategory { Name = "Baking", IsSelected = true, RecipeID = recipe.ID };
            Dal.AddCategory(category);
            recipe.Categories.Add(category);

            Dal.AddRecipes(new IRecipe[] { recipe }, null);

            Assert.Equal("Baking", Dal.GetCategoryByName("Baking").Name);
            Assert.Equal("Baking", Dal.GetCategories(recipe.ID).Single().Name);
        }

        /// <summary>
        /// WinAddRecipe offers every recipe and wine to pair; the one picked is saved by WinMain,
        /// loaded again by the editor with the Recipe type, and not doubled by a second save.
        /// </summary>
        [Fact]
        public void APairingPickedInTheEditorIsSavedOnceAndLoadedAgain()
        {
            var soup = AddRecipe("Soup", "water");
            AddRecipe("Salad", "lettuce");
            Dal.AddWines(new[] { new WineBase { Name = "Rioja" } }, null);

            var offered = Dal.GetPairings();
            var recipe = new ObservableRecipe(Dal.GetRecipe(soup.ID));
            recipe.Pairings.Add(offered.Single(p => p.Name == "Rioja"));
            Dal.EditRecipe(recipe);
            Dal.EditRecipe(new ObservableRecipe(Dal.GetRecipe(soup.ID)));

            Assert.Equal(new[] { "Rioja", "Salad", "Soup" }, offered.Select(p => p.Name).OrderBy(n => n));
            Assert.Equal("Rioja", Dal.GetPairingsForItem(soup.ID, PairingTypes.Recipe).Single().Name);
        }

        // A snapshot published, as WinPicasa does, lands in the photo host's album
        [Fact]
        public void ASnapshotIsPublishedToThePhotoHostAlbum()
        {
            SharedConfigurationManager.SnapshotsPath = Path.Combine(Folder, "snapshots");
            Directory.CreateDirectory(SharedConfigurationManager.SnapshotsPath);
            Google.GData.Photos.PicasaService.PhotoFolder = Path.Combine(Folder, "picasa");
            string photo = Path.Combine(Folder, "photo.jpg");
            using (var bitmap = new Bitmap(40, 30))
            {
                bitmap.Save(photo, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
            var recipe = new RecipeBase { Name = "Pie" };
            string snapshotId = SnapshotBLL.AddSnapshot(recipe.ID, photo, "Golden").ID;

            string address = SnapshotPublisher.PublishToPicasa(null, "ann", "secret", "Dinners", SnapshotBLL.GetFullsizePath(recipe.ID, snapshotId));

            string stored = new System.Uri(address).LocalPath;
            Assert.Equal(Path.Combine(Folder, "picasa", "ann", "Dinners"), Path.GetDirectoryName(stored));
            Assert.Equal(new FileInfo(SnapshotBLL.GetFullsizePath(recipe.ID, snapshotId)).Length, new FileInfo(stored).Length);
        }

        // The ingredients grid may call BeginEdit again within one row edit; Escape puts back the first values
        [Fact]
        public void AnIngredientRowEditCancelledInTheGridGetsItsFirstValuesBack()
        {
            var flour = new ObservableIngredient("r1", "flour", "g", string.Empty, 500, 0, "s1");
            flour.BeginEdit();
            flour.Quantity = 250;
            flour.BeginEdit();
            flour.Name = "rye";
            flour.CancelEdit();

            Assert.Equal("flour", flour.Name);
            Assert.Equal(500, flour.Quantity);
        }
    }
}
