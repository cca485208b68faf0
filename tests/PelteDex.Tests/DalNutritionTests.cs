/*
 * Tests for foods with their servings and nutrients, and for nutrients and RDAs. Each test adds
 * through Dal, queries with different filters, edits and deletes. After a delete, queries with all
 * filters null must come back empty.
 */
using System.Linq;
using PelteDex.DAL;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    public class DalNutritionTests : DalTestBase
    {
        /// <summary>
        /// The food has one serving (medium, 182, 95 calories) with one Fiber nutrient. The
        /// serving's Food and the nutrient's Serving back-references are set by hand.
        /// </summary>
        private static CommonFood Apple()
        {
            var food = new CommonFood("f1", "Apple", "0900", "Raw apple", "http://foods/apple");
            var serving = new CommonFoodServing(1, "medium", 182) { Food = food, Calories = 95, Unit = "each" };
            serving.NutritionProperties.Add("Fiber", new ServingNutrient("Fiber", "g", 4.4) { Serving = serving });
            food.Servings.Add(serving);
            return food;
        }

        [Fact]
        public void FoodsKeepTheirServingsAndNutrients()
        {
            var food = Apple();
            Dal.AddFoods(new[] { food }, null);

            // The partial name "App" finds the food, which is read back with its serving and the
            // nutrient's amount of 4.4.
            var serving = Dal.GetFoods("App", null, true).Single().Servings.Single();
            Assert.Equal(95, serving.Calories);
            Assert.Equal(4.4, serving.NutritionProperties["Fiber"].Amount);
            Assert.Equal("f1", Dal.GetFoodByName("Apple").FoodID);

            food.Description = "Fresh apple";
            Dal.EditFood(food);
            // "0900" is the code given in the food's constructor, used here as the second filter.
            Assert.Equal("Fresh apple", Dal.GetFoods(null, "0900").Single().Description);
            Dal.DeleteFood(food);
            Assert.Empty(Dal.GetFoods(null, null));
            // No servings remain after deleting the food, so they go with it.
            Assert.Empty(Dal.GetFoodServings(null, null));
        }

        [Fact]
        public void NutrientsAreKeptOncePerName()
        {
            var iron = new CommonFoodNutrient { Name = "Iron", Description = "Mineral" };
            // Two nutrients named Iron are added, but the partial name "Iro" finds one, so the
            // name is stored once.
            Dal.AddNutrients(new[] { iron, new CommonFoodNutrient { Name = "Iron" } }, null);
            Assert.Single(Dal.GetNutrients(null, "Iro", null));

            iron.Description = "Trace mineral";
            Dal.EditNutrient(iron);
            Assert.Equal("Trace mineral", Dal.GetNutrients(iron.NutrientID, null, null).Single().Description);
            Dal.DeleteNutrient(iron);
            Assert.Empty(Dal.GetNutrients(null, null, null));
        }

        [Fact]
        public void RDAsAreFoundByNutrientNameAndAge()
        {
            var iron = new CommonFoodNutrient { Name = "Iron" };
            Dal.AddNutrients(new[] { iron }, null);
            var rda = new RDA { RDAID = "r1", PersonType = PersonTypes.Female, Nutrient = iron, Unit = "mg", MinAge = 19, MaxAge = 51, RecommendedDailyAllowance = 18 };
            // r2 repeats r1's nutrient, person type and age range without an allowance. The
            // unfiltered query later finds a single RDA, so only one of the two is stored.
            Dal.AddRDAs(new[] { rda, new RDA { RDAID = "r2", PersonType = PersonTypes.Female, Nutrient = iron, Unit = "mg", MinAge = 19, MaxAge = 51 } });

            // Age 30 lies in 19 to 51 and matches. Age 60 lies outside and finds nothing.
            Assert.Equal(18, Dal.GetRDAs("Iron", 30, null).Single().RecommendedDailyAllowance);
            Assert.Empty(Dal.GetRDAs("Iron", 60, null));

            rda.RecommendedDailyAllowance = 27;
            Dal.EditRDA(rda);
            Assert.Equal(27, Dal.GetRDAs(null, null, null).Single().RecommendedDailyAllowance);
            var male = new RDA { RDAID = "r3", PersonType = PersonTypes.Male, Nutrient = iron, Unit = "mg", MinAge = 19, MaxAge = 51, RecommendedDailyAllowance = 8 };
            Dal.AddRDAs(new[] { male });
            // The male RDA covers the same nutrient and ages, so only the person type filter
            // leaves the female value of 27.
            Assert.Equal(27, Dal.GetRDAs("Iron", 30, PersonTypes.Female).Single().RecommendedDailyAllowance);
            Dal.DeleteRDA(male);
            Dal.DeleteRDA(rda);
            Assert.Empty(Dal.GetRDAs(null, null, null));
        }
    }
}
