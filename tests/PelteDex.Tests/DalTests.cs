/*
 * DalTestBase gives each test a new SQLite file in a GUID-named temp folder; the file is created
 * in the constructor and the folder deleted in Dispose, which xUnit calls after each test.
 * NewRecipe and AddRecipe build recipes whose ingredients sit in the default section. DalTests
 * uses the base class to check database creation and version upgrades, clearing chosen kinds of
 * data, and DatabaseMerger combining two files into a temporary one. SetVersion rewrites the
 * stored version through System.Data.SQLite so a file looks older than the code expects.
 */
using System;
using System.IO;
using System.Linq;
using PelteDex.Core;
using PelteDex.DAL;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    /// <summary>
    /// Each test gets its own new SQLite file in a temporary folder.
    /// </summary>
    public abstract class DalTestBase : IDisposable
    {
        /// <summary>
        /// xUnit builds a new test-class instance for every test, so each test gets its own folder
        /// and cannot see another test's files.
        /// </summary>
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "peltedex-dal-" + Guid.NewGuid().ToString("N"));
        protected readonly SqLiteDal Dal;

        protected DalTestBase()
        {
            Dal = NewDatabase("peltedex.db3");
        }

        /// <summary>
        /// Further databases, such as a merge source, go into the same folder so Dispose removes
        /// them with the rest.
        /// </summary>
        protected SqLiteDal NewDatabase(string name)
        {
            var dal = new SqLiteDal(Path.Combine(Folder, name));
            dal.CreateDatabase(false);
            return dal;
        }

        public void Dispose()
        {
            // Dal is disposed before the folder is deleted; any IOException from the delete is
            // ignored so cleanup alone cannot fail a test.
            Dal.Dispose();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// Every ingredient is measured in cups, goes into the recipe's default section
        /// Sections[0], and gets its index in the argument list passed as the next value after
        /// quantity 1.
        /// </summary>
        protected static RecipeBase NewRecipe(string name, params string[] ingredients)
        {
            var recipe = new RecipeBase { Name = name };
            var section = recipe.Sections[0];
            for (int i = 0; i < ingredients.Length; i++)
            {
                section.Ingredients.Add(new IngredientBase(recipe.ID, ingredients[i], "cup", string.Empty, 1, i, section.SectionID));
            }
            return recipe;
        }

        /// <summary>
        /// Returns the in-memory recipe, not a copy read back; tests use its ID to query the
        /// database.
        /// </summary>
        protected IRecipe AddRecipe(string name, params string[] ingredients)
        {
            var recipe = NewRecipe(name, ingredients);
            Dal.AddRecipes(new[] { recipe }, null);
            return recipe;
        }
    }

    public class DalTests : DalTestBase
    {
        [Fact]
        public void NewDatabaseOpensAndNeedsNoUpgrade()
        {
            // A database just created is already at the current version, so no upgrade is
            // reported.
            Assert.False(Dal.UpgradeIfRequired());
            Assert.Empty(Dal.GetRecipes());
        }

        [Fact]
        public void UpgradeIfRequiredUpgradesAnOlderDatabaseOnce()
        {
            // A definition is stored first to check that the upgrade keeps existing rows.
            Dal.AddDefinitions(new[] { new DefinitionBase(0, "braise", "cook slowly") }, null);
            // Marks the file with an older version so UpgradeIfRequired sees an outdated database.
            SetVersion(Dal.FileName, "0.1");

            // The first call upgrades and returns true; the second finds the version current and
            // returns false.
            Assert.True(Dal.UpgradeIfRequired());
            Assert.False(Dal.UpgradeIfRequired());
            Assert.Single(Dal.GetDefinitions());
        }

        [Fact]
        public void UpgradeIfRequiredCreatesAMissingDatabase()
        {
            // Nothing creates this file beforehand, and UpgradeIfRequired is expected to create it
            // with a usable empty schema.
            var dal = new SqLiteDal(Path.Combine(Folder, "missing.db3"));

            dal.UpgradeIfRequired();

            Assert.True(File.Exists(dal.FileName));
            Assert.Empty(dal.GetShoppingLists());
        }

        [Fact]
        public void ClearDatabaseRemovesOnlyTheChosenKinds()
        {
            AddRecipe("Soup", "water");
            Dal.AddDefinitions(new[] { new DefinitionBase(0, "braise", "cook slowly") }, null);

            // Of the eleven flags only the first is set; the assertions show it clears recipes and
            // their ingredients but leaves definitions alone.
            Dal.ClearDatabase(true, false, false, false, false, false, false, false, false, false, false);

            Assert.Empty(Dal.GetRecipes());
            Assert.Empty(Dal.GetIngredients());
            Assert.Single(Dal.GetDefinitions());
        }

        [Fact]
        public void MergeHoldsTheRecipesOfBothDatabasesWhole()
        {
            // The first file gets a soup with two ingredients and a category, a definition, a wine
            // with supplier s1, and a mix component no drink uses.
            var soup = NewRecipe("Soup", "water", "salt");
            soup.Categories.Add(new AssignedRecipeCategoryBase(Galrador.Utils.GenID(true), "Starters", null));
            Dal.AddRecipes(new[] { soup }, null);
            Dal.AddDefinitions(new[] { new DefinitionBase(0, "braise", "cook slowly") }, null);
            var rioja = new WineBase { Name = "Rioja" };
            rioja.Suppliers.Add(new SupplierBase { SupplierID = "s1", Company = "Vine Cellars", Address1 = "", Address2 = "", City = "" });
            Dal.AddWines(new[] { rioja }, null);
            Dal.AddMixComponents(new[] { new MixComponentBase("c1", "Lime", "Juice", "lime.png", 0) }, null);
            var other = NewDatabase("other.db3");
            // The second file holds a stew plus suppliers s1, with the same ID and company as the
            // wine's, and s2.
            other.AddRecipes(new[] { NewRecipe("Stew", "beef") }, null);
            other.AddSuppliers(new[] { new SupplierBase { SupplierID = "s1", Company = "Vine Cellars", Address1 = "", Address2 = "", City = "" },
                new SupplierBase { SupplierID = "s2", Company = "Bottle Shop", Address1 = "", Address2 = "", City = "" } }, null);

            // Merge takes both file paths and returns the merged recipes, the merged definitions
            // and the path of a temporary file holding the combined database.
            DatabaseMergeResult result = DatabaseMerger.Merge(Dal.FileName, other.FileName);

            Assert.Equal(new[] { "Soup", "Stew" }, result.Recipes.Select(r => r.Name).OrderBy(n => n));
            // Dictionary holds the single definition from the first file.
            Assert.Single(result.Dictionary);
            // The merged file is opened with its own SqLiteDal, disposed at the end of the test.
            var merged = new SqLiteDal(result.TemporaryPath);
            var mergedSoup = merged.GetRecipe(soup.ID);
            Assert.Equal(new[] { "salt", "water" }, mergedSoup.Ingredients.Select(i => i.Name).OrderBy(n => n));
            Assert.Equal("Starters", mergedSoup.Categories.Single().Name);
            // suppliers, the wine's supplier and a component no drink uses come through once each
            Assert.Equal(new[] { "Bottle Shop", "Vine Cellars" }, merged.GetSuppliers().Select(s => s.Company).OrderBy(n => n));
            // The wine's link to its supplier survives the merge and still resolves, by wine ID,
            // to one supplier row.
            Assert.Equal("Vine Cellars", merged.GetSuppliers(rioja.WineID, PairingTypes.Wine).Single().Company);
            Assert.Equal("Lime", merged.GetMixComponents().Single().Name);
            merged.Dispose();
        }

        private static void SetVersion(string fileName, string version)
        {
            using (var conn = new System.Data.SQLite.SQLiteConnection("Data Source=" + fileName))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "UPDATE Meta SET Value = @version WHERE Name = 'version'";
                    cmd.Parameters.AddWithValue("@version", version);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
