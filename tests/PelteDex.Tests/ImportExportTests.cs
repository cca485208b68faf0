/*
 * Tests of the Importer and Exporter classes. They cover telling formats apart and parsing sample
 * files, storing what was parsed, XML backup and restore, basket XML, and RecipeML and HTML
 * export. NewDatabase points the program's settings at a new file and reloads the configuration,
 * so each test switches the global database that Importer and the parameterless SqLiteDal use.
 * xUnit does not run tests of the same collection in parallel, so the "Program" collection keeps
 * others from changing those settings mid-test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Importer;
using PelteDex.DAL;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    /// <summary>
    /// Import (the parsers, FormatIdentifier, saving what was parsed) and export (XML backup,
    /// RecipeML, HTML) through the classes under WinImport, WinChooseRecipes and WinExportHtml.
    /// The parsers and the importer use the configured database, so these run with the program's tests.
    /// </summary>
    [Collection("Program")]
    public class ImportExportTests
    {
        /// <summary>
        /// The sample files are read from an ImportSamples folder beside the test assembly.
        /// </summary>
        private static readonly string Samples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ImportSamples");
        /// <summary>
        /// Log lines from the parsers go to the console.
        /// </summary>
        private static readonly ILogProvider Logger = new LegacyLogger(Console.WriteLine);

        private static string NewFolder()
        {
            // Each call makes a new, GUID-named folder, so tests never share database or export
            // files.
            string folder = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // a new, empty database that the program's default data layer uses
        private static SqLiteDal NewDatabase(string folder)
        {
            // The paths are set before LoadConfiguration so the reload picks them up; the
            // parameterless SqLiteDal then works on that new file.
            PelteDex.Properties.Settings.Default.DatabasePath = Path.Combine(folder, "recipes.db3");
            PelteDex.Properties.Settings.Default.SnapshotsPath = Path.Combine(folder, "snapshots");
            WPFConfiguration.LoadConfiguration();
            var dal = new SqLiteDal();
            dal.CreateDatabase(true);
            return dal;
        }

        private static RecipeBase Recipe(string name, params string[] ingredients)
        {
            // Unlike DalTestBase's NewRecipe, these recipes carry directions and servings, which
            // the exporters write out.
            var recipe = new RecipeBase { Name = name, Directions = "Mix well.", Servings = 2 };
            var section = recipe.Sections[0];
            for (int i = 0; i < ingredients.Length; i++)
            {
                section.Ingredients.Add(new IngredientBase(recipe.ID, ingredients[i], "cup", string.Empty, 1, i, section.SectionID));
            }
            return recipe;
        }

        [Theory]
        [InlineData("soup.mmf", Constants.DataType.MealMaster)]
        [InlineData("soup.mx2", Constants.DataType.MasterCookMX2)]
        [InlineData("soup.txt", Constants.DataType.MasterCookPlainText)]
        [InlineData("soup.xml", Constants.DataType.RecipeMl)]
        [InlineData("soup.fdx", Constants.DataType.FoodDataExchange)]
        public void EachFormatIsToldAndItsRecipesStandInANewDatabase(string file, Constants.DataType format)
        {
            var dal = NewDatabase(NewFolder());

            // "auto" lets ReadFiles detect the format; each sample must be told as the format
            // given in the inline data.
            var files = Importer.Importer.ReadFiles(new[] { Path.Combine(Samples, file) }, "auto").ToList();
            Assert.Equal(format, files.Single().FileType);

            // Import parses the files, and AddParsedRecipes stores the result in the configured
            // database, the same file dal reads.
            Importer.Importer.AddParsedRecipes(Importer.Importer.Import(files, false, false, Logger), Logger);

            // Found by name in the list, then read in full by ID for ingredients and categories.
            IRecipe soup = dal.GetRecipe(dal.GetRecipes().Single(r => r.Name == "Tomato Soup").ID);
            Assert.Equal("Tomato Soup", soup.Name);
            // Ordered by SortOrder, so the order in the file is checked, not just the names.
            Assert.Equal(new[] { "tomatoes", "water" }, soup.Ingredients.OrderBy(i => i.SortOrder).Select(i => i.Name));
            Assert.Equal(2, soup.Ingredients.First(i => i.Name == "tomatoes").Quantity);
            Assert.Contains("Simmer the tomatoes in the water", soup.Directions);
            Assert.Equal("Soups", soup.Categories.Single().Name);
        }

        [Theory]
        [InlineData("soup.mmf", "tb")]
        [InlineData("soup.txt", "tablespoons")]
        [InlineData("soup.xml", "tablespoons")]
        public void TheSecondRecipeOfAFileComesInWithItsOwnIngredientsAndDirections(string file, string tablespoons)
        {
            var dal = NewDatabase(NewFolder());

            var files = Importer.Importer.ReadFiles(new[] { Path.Combine(Samples, file) }, "auto");
            Importer.Importer.AddParsedRecipes(Importer.Importer.Import(files, false, false, Logger), Logger);

            IRecipe bread = dal.GetRecipe(dal.GetRecipes().Single(r => r.Name == "Garlic Bread").ID);
            // Each ingredient is joined as quantity|unit|name|comment; counted items have an empty
            // unit, "crushed" goes into the comment, and the unit is kept as each format writes it
            // ("tb" or "tablespoons").
            Assert.Equal(new[] { "1||baguette|", "2|" + tablespoons + "|semi-salted butter|", "2||garlic cloves|crushed" },
                bread.Ingredients.OrderBy(i => i.SortOrder).Select(i => string.Join("|", i.Quantity, i.Measurement, i.Name, i.Comment)));
            // The two lines of directions are joined with Environment.NewLine.
            Assert.Equal("Slice the baguette." + Environment.NewLine + "Spread with the butter and garlic.", bread.Directions);
        }

        [Fact]
        public void ImportKeepsTheRecipesOfEveryFileAndEachNewCategoryOnce()
        {
            NewDatabase(NewFolder());
            var files = Importer.Importer.ReadFiles(new[] { Path.Combine(Samples, "soup.mx2"), Path.Combine(Samples, "soup.fdx") }, "auto");

            // The parsed result is not stored; both files hold a "Soups" category and it is listed
            // once.
            var parsed = Importer.Importer.Import(files, false, false, Logger);

            Assert.Equal(2, parsed.Recipes.Count);
            Assert.Equal("Soups", parsed.Categories.Single().Name);
        }

        [Fact]
        public void FormatIdentifierTellsTextItDoesNotKnow()
        {
            // 200 "x" characters fit no known format, so DetectFileType returns Unknown.
            var file = new ImportFile { FileContents = new string('x', 200) };
            Assert.Equal(Constants.DataType.Unknown, FormatIdentifier.DetectFileType(file));
        }

        [Fact]
        public void TheXmlBackupRestoresIntoAnEmptyDatabase()
        {
            string folder = NewFolder();
            var dal = NewDatabase(folder);
            // The source database gets a recipe, a shopping list, a wine, a cellar layout with a
            // location, and a mix component, so the backup carries each kind.
            dal.AddRecipes(new[] { Recipe("Pancakes", "flour", "milk") }, null);
            var list = new ShoppingListBase(Galrador.Utils.GenID(true), "Weekend", DateTime.Now);
            list.Items.Add(new ShoppingListItemBase(list.ID, Galrador.Utils.GenID(true), "eggs", string.Empty, 6, string.Empty, DateTime.Now, false));
            dal.AddShoppingLists(new[] { list });
            dal.AddWines(new[] { new WineBase { Name = "Rioja" } }, null);
            var layout = new CellarLayoutBase(Galrador.Utils.GenID(true), "Rack", "Kitchen rack", 100, 50);
            layout.Cells.Add(new CellarCellBase(Galrador.Utils.GenID(true), layout.LayoutID, 0, 0, 0, 10, 10));
            dal.AddCellarLayouts(new[] { layout });
            dal.AddCellarLocations(new[] { new CellarLocationBase(Galrador.Utils.GenID(true), "Cellar", "Under the stairs") { Layout = layout } }, null);
            // a mix component whose image is no file in the data folder
            dal.AddMixComponents(new[] { new MixComponentBase(Galrador.Utils.GenID(true), "Lime juice", string.Empty, "lime", 0) }, null);
            string backup = Path.Combine(folder, "backup.zip");

            new Exporter(backup).ExportToXML(Exporter.GetBackupData(dal));
            // NewDatabase switches the configured database, so ImportXml writes into restored and
            // not into the source.
            var restored = NewDatabase(NewFolder());
            // FileType is set by hand, so no format detection runs before the restore.
            Importer.Importer.ImportXml(new[] { new ImportFile { FileName = backup, FileType = Constants.DataType.PelteDexXML } }, true, false, Logger);

            IRecipe pancakes = restored.GetRecipe(restored.GetRecipes().Single().ID);
            Assert.Equal("Pancakes", pancakes.Name);
            Assert.Equal(new[] { "flour", "milk" }, pancakes.Ingredients.Select(i => i.Name).OrderBy(n => n));
            Assert.Equal("eggs", restored.GetShoppingLists().Single(l => l.Name == "Weekend").Items.Single().Name);
            Assert.Contains(restored.GetWines(), w => w.Name == "Rioja");
            // The restored layout is found by the original LayoutID, so IDs are kept through
            // backup and restore.
            Assert.Equal(1, restored.GetCellarLayoutByID(layout.LayoutID).Cells.Count);
            Assert.Equal("Cellar", restored.GetCellarLocations().Single().Name);
            Assert.Contains(restored.GetMixComponents(), c => c.Name == "Lime juice");
        }

        [Fact]
        public void ABackupFoundByDetectionRestoresIntoItsOwnDatabaseWithNothingLost()
        {
            string folder = NewFolder();
            var dal = NewDatabase(folder);
            dal.AddRecipes(new[] { Recipe("Pancakes", "flour", "milk"), Recipe("Porridge", "oats") }, null);
            string backup = Path.Combine(folder, "backup.zip");
            new Exporter(backup).ExportToXML(Exporter.GetBackupData(dal));

            // as WinMain restores what WinImport read with "Detect the format"
            var files = Importer.Importer.ReadFiles(new[] { backup }, "auto");
            // Only files detected as the program's XML backup are restored, into the very database
            // the backup came from.
            Importer.Importer.ImportXml(files.Where(f => f.FileType == Constants.DataType.PelteDexXML), false, false, Logger);

            // Two recipes become four, and each copy keeps its full ingredient list: two
            // "flour,milk" and two "oats".
            Assert.Equal(new[] { "flour,milk", "flour,milk", "oats", "oats" },
                dal.GetRecipes().Select(r => string.Join(",", dal.GetRecipe(r.ID).Ingredients.Select(i => i.Name).OrderBy(n => n))).OrderBy(n => n));
        }

        [Fact]
        public void ABackupsTescoBasketKeepsItsPricesAndTheOlderProductIdElement()
        {
            // de-DE writes decimals with a comma, so a price of 0.89 must be written and read
            // independently of culture to come back as 0.89.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var basket = new PelteDex.Core.TescoBasketBase { BasketID = "b1", Name = "Weekly" };
                basket.Items.Add(new TescoProductBase { ProductId = "p1", Name = "Milk", Quantity = 2, Price = 0.89 });
                Assert.Equal(0.89, PelteDex.Core.TescoBasketBase.FromXElement(basket.ToXElement()).Items.Single().Price);

                // older backups name the product id "id"
                var older = System.Xml.Linq.XElement.Parse("<basket><id>b1</id><name>Weekly</name><items><item><id>p1</id><quantity>2</quantity><price>0.89</price><name>Milk</name></item></items></basket>");
                // The older element name is still read as the product ID.
                Assert.Equal("p1", PelteDex.Core.TescoBasketBase.FromXElement(older).Items.Single().ProductId);
            }
            finally
            {
                // The thread's culture is restored even when an assertion fails, so later tests
                // are unaffected.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RecipeMLExportReadsBackThroughTheRecipeMLImporter()
        {
            string folder = NewFolder();
            NewDatabase(folder);

            // The exporter writes into the folder, and the files are found by the *.xml pattern.
            new Exporter(folder).ExportToRecipeML(new IRecipe[] { Recipe("Pancakes", "flour", "milk"), Recipe("Porridge", "oats") });

            var files = Importer.Importer.ReadFiles(Directory.GetFiles(folder, "*.xml"), "auto").ToList();
            Assert.All(files, f => Assert.Equal(Constants.DataType.RecipeMl, f.FileType));
            var parsed = Importer.Importer.Import(files, false, false, Logger);
            Assert.Equal(new[] { "Pancakes", "Porridge" }, parsed.Recipes.Select(r => r.Name).OrderBy(n => n));
            // Ingredients come back in the order given, without sorting.
            Assert.Equal(new[] { "flour", "milk" }, parsed.Recipes.Single(r => r.Name == "Pancakes").Ingredients.Select(i => i.Name));
        }

        [Fact]
        public void RecipeMLExportHoldsTheRecipesTextNotEntities()
        {
            string folder = NewFolder();
            NewDatabase(folder);
            // Ampersands in the title, an ingredient and the directions check how the text is
            // escaped.
            var recipe = Recipe("Fish & Chips", "salt & vinegar");
            recipe.Directions = "Fry & serve.";

            new Exporter(folder).ExportToRecipeML(new IRecipe[] { recipe });

            var doc = new System.Xml.XmlDocument();
            doc.Load(Directory.GetFiles(folder, "*.xml").Single());
            // InnerText undoes one level of XML escaping, so text escaped twice would read "&amp;"
            // here and fail.
            Assert.Equal("Fish & Chips", doc.SelectSingleNode("//title").InnerText);
            Assert.Equal("salt & vinegar", doc.SelectSingleNode("//item").InnerText);
            Assert.Equal("Fry & serve.", doc.SelectSingleNode("//step").InnerText);
        }

        [Fact]
        public void HtmlExportLeavesTheRecipesDirectionsAsTheyWere()
        {
            string folder = NewFolder();
            NewDatabase(folder);
            // The "Plain" template from the program's own HTML templates.
            HtmlTemplate template = PelteDexBLL.GetHtmlTemplates().Single(t => t.Name == "Plain");
            var recipe = Recipe("Pancakes", "flour");
            recipe.Directions = "Mix.\nFry.";

            new Exporter(folder).ExportToHTML(new IRecipe[] { recipe }, template, true);
            // A second Exporter with no folder renders the same recipe to a string for inspection.
            string copied = new Exporter(null).ToHtml(recipe, template);

            // The recipe object keeps its newline, while the HTML shows it as "<br/>", so the
            // conversion is made on the output and not on the recipe.
            Assert.Equal("Mix.\nFry.", recipe.Directions);
            Assert.Contains("Mix.<br/>Fry.", copied);
        }

        [Fact]
        public void HtmlExportWritesAPageWithTheRecipesNameAndIngredients()
        {
            string folder = NewFolder();
            NewDatabase(folder);
            HtmlTemplate template = PelteDexBLL.GetHtmlTemplates().Single(t => t.Name == "Plain");

            new Exporter(folder).ExportToHTML(new IRecipe[] { Recipe("Pancakes", "flour", "milk") }, template, true);

            // The page is written to the export folder under the recipe's name with an .html
            // extension.
            string page = File.ReadAllText(Path.Combine(folder, "Pancakes.html"));
            Assert.Contains("<h1>Pancakes</h1>", page);
            Assert.Contains("flour", page);
            Assert.Contains("milk", page);
        }
    }
}
