using System.IO;
using System.Linq;
using PelteDex.DAL;
using PelteDex.Services;
using PelteDex.Services.Nutrition.USDA;
using PelteDex.Shared;
using PelteDex.StandInServer;
using Xunit;

namespace PelteDex.Tests
{
    // WinUSDANutritionMultiple adds up the nutrition USDADatabase gives for each
    // ingredient's chosen measurement and amount into one RecipeNutritionData.
    [Collection("Services")]
    public class NutritionTests
    {
        [Fact]
        public void WholeRecipeNutritionFromTheLocalDatabase()
        {
            string db = Path.Combine(ServicesStandIn.NewFolder(), "nutrition.db3");
            UsdaData.Load().WriteNutritionDatabase(db);
            ServiceConfigurationManager.USDANutritionDatabasePath = db;
            var usda = new USDADatabase();

            var butter = usda.GetMeasurements(usda.SearchFoods("butter").First()).Single(m => m.Name == "tbsp");
            var banana = usda.GetMeasurements(usda.SearchFoods("Bananas, raw").First()).Single(m => m.Name == "cup, mashed");
            var recipe = new RecipeNutritionData();
            recipe.IngredientNutrition.Add(usda.GetNutrition(butter, 1));
            recipe.IngredientNutrition.Add(usda.GetNutrition(banana, 2));

            Assert.Equal(717 * 0.142 + 89 * 4.5, recipe.Calories, 6);

            // a saved food choice (USDAMappings keeps the NDB number as an integer) finds its food again,
            // also for an ingredient the recipe names twice
            var dal = new SqLiteDal(Path.Combine(Path.GetDirectoryName(db), "peltedex.db3"));
            dal.CreateDatabase(false);
            var pie = new RecipeBase { Name = "Apple pie" };
            pie.Sections[0].Ingredients.Add(new IngredientBase(pie.ID, "apple", string.Empty, string.Empty, 3, 0, pie.Sections[0].SectionID));
            dal.UpdateUSDAMapping(pie.Ingredients.Single(), "09003");
            pie.Sections[0].Ingredients.Add(new IngredientBase(pie.ID, "apple", string.Empty, string.Empty, 1, 1, pie.Sections[0].SectionID));
            Assert.Equal("Apples, raw, with skin", usda.GetFoodByID(dal.GetUSDAMappings(pie)["apple"]).Name);
        }
    }
}
