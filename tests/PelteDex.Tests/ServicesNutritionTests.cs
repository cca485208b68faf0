/*
 * Checks USDA nutrition lookups through USDACache by both search methods: a local database written
 * from UsdaData, and the web pages served at the configured USDA address. It also checks the
 * totals of RecipeNutritionData. Each lookup runs GetFoods, then GetMeasurements for the food
 * found, then GetNutrition for one serving scaled by an amount. The expected figures are worked
 * from a serving's values times that amount.
 */
using System.IO;
using System.Linq;
using PelteDex.Services;
using PelteDex.Services.Nutrition.USDA;
using PelteDex.Shared;
using PelteDex.Shared.USDA;
using PelteDex.StandInServer;
using Xunit;

namespace PelteDex.Tests
{
    [Collection("Services")]
    public class ServicesNutritionTests
    {
        [Fact]
        public void LocalDatabaseGivesAFoodsNutritionScaledToAnAmount()
        {
            string db = Path.Combine(ServicesStandIn.NewFolder(), "nutrition.db3");
            // The database is written to a fresh file and its path placed in the static setting
            // before USDACache is created.
            UsdaData.Load().WriteNutritionDatabase(db);
            ServiceConfigurationManager.USDANutritionDatabasePath = db;
            var usda = new USDACache();

            USDAFood banana = usda.GetFoods("banana", "-1", UsdaSearchMethod.LocalDB).First();
            CommonFoodServing cup = usda.GetMeasurements(banana, UsdaSearchMethod.LocalDB).Single(m => m.Name == "cup, mashed");
            CommonFoodServing nutrition = usda.GetNutrition(cup, 2, UsdaSearchMethod.LocalDB);

            Assert.Equal("Bananas, raw", banana.Name);
            Assert.Equal("Fruits and Fruit Juices", banana.CategoryName);
            // Two mashed cups come to 450 g, which is 4.5 times 100 g, so the values 89 calories
            // and 1.09 g protein scale by 4.5, giving 400.5 and 4.905; the last argument is the
            // decimal places compared.
            Assert.Equal(89 * 4.5, nutrition.Calories, 6);
            Assert.Equal(1.09 * 4.5, nutrition.Protein.Amount, 6);
            Assert.Equal("2 x cup, mashed (450g)", nutrition.ServingSize);
        }

        [Fact]
        public void WebPagesGiveAFoodsNutritionScaledToAnAmount()
        {
            var usda = new USDACache();

            USDAFood banana = usda.GetFoods("banana", "-1", UsdaSearchMethod.Service).First();
            CommonFoodServing cup = usda.GetMeasurements(banana, UsdaSearchMethod.Service).Single(m => m.Name == "cup, mashed");
            CommonFoodServing nutrition = usda.GetNutrition(cup, 2, UsdaSearchMethod.Service);

            Assert.Equal("Bananas, raw", banana.Name);
            // From the pages the cup's own values are read: 225 g per cup and 2.45 g of protein,
            // so two cups give 4.9 g.
            Assert.Equal(225, cup.GramWeightPerServing);
            Assert.Equal(2.45 * 2, nutrition.Protein.Amount, 6);
            Assert.Equal(2.45, cup.Protein.Amount, 6);
            Assert.Equal(168.55, cup.GetNutrient("Water").Amount, 6);
        }

        [Fact]
        public void WebPagesAreReadAlikeWhereTheCommaIsTheDecimalMark()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes decimals with a comma; the page's value must still come out as 2.45
            // with this culture set.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var usda = new USDACache();
                USDAFood banana = usda.GetFoods("banana", "-1", UsdaSearchMethod.Service).First();
                CommonFoodServing cup = usda.GetMeasurements(banana, UsdaSearchMethod.Service).Single(m => m.Name == "cup, mashed");

                Assert.Equal(2.45, cup.Protein.Amount, 6);
            }
            finally
            {
                // The thread's culture is put back even if an assert fails, so later tests on the
                // thread are not affected.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RecipeNutritionTotalsItsIngredients()
        {
            var recipe = new RecipeNutritionData();
            recipe.IngredientNutrition.Add(Serving(100, 5));
            recipe.IngredientNutrition.Add(Serving(50, 2.5));

            // Totals are plain sums of the ingredient servings: 100 + 50 calories and 5 + 2.5 g of
            // protein.
            Assert.Equal(150, recipe.Calories);
            Assert.Equal(7.5, recipe.Protein.Amount);
        }

        private static CommonFoodServing Serving(double calories, double protein)
        {
            // Builds a serving with only calories and a Protein entry in grams, enough for the
            // totals test.
            var serving = new CommonFoodServing(1, "cup", 100) { Calories = calories };
            serving.NutritionProperties.Add("Protein", new ServingNutrient("Protein", "g", protein));
            return serving;
        }
    }
}
