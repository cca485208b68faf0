/*
 * Tests planned meals, the shopping list and saved shop baskets against the data layer that
 * DalTestBase provides. Each test writes its data through Dal and then reads it back, so the
 * assertions check what was stored rather than the objects built in memory.
 */
using System;
using System.Linq;
using PelteDex.Core;
using PelteDex.DAL;
using PelteDex.Core.TescoSecureEndpoint;
using PelteDex.Services.Tesco;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    public class MealPlannerTests : DalTestBase
    {
        [Fact]
        public void CopyingADayAddsItsMealsToTheTargetDay()
        {
            var soup = AddRecipe("Soup", "water");
            var day = new DateTime(2024, 3, 4);
            Dal.AddPlannedMeals(new IPlannedMeal[] { new PlannedMealBase(soup) { Date = day, MealTime = Constants.MealTimes.Lunch } });

            // as WinMealPlanner.CopyToDate does it
            var meals = Dal.GetPlannedMeals(day.Date);
            foreach (IPlannedMeal meal in meals)
            {
                // A fresh ID makes each re-added meal a new row, and the shifted date puts it
                // three days later than the source day.
                meal.MealID = Galrador.Utils.GenID(true);
                meal.Date = meal.Date.Add(TimeSpan.FromDays(3));
            }
            Dal.AddPlannedMeals(meals);

            // The source day must still hold exactly its one meal, so the copy is added to the
            // target day and the original stays where it was.
            Assert.Single(Dal.GetPlannedMeals(day.Date));
            var copy = Dal.GetPlannedMeals(day.Date.AddDays(3)).Single();
            Assert.Equal(day.AddDays(3), copy.Date);
            Assert.Equal(Constants.MealTimes.Lunch, copy.MealTime);
        }

        [Fact]
        public void ShoppingListConvertsLikeIngredientsToTheFirstUnitAndLeavesTheRecipes()
        {
            var tea = NewRecipe("Tea", "milk");
            var custard = NewRecipe("Custard");
            custard.Sections[0].Ingredients.Add(new IngredientBase(custard.ID, "milk", "pint", string.Empty, 1, 0, custard.Sections[0].SectionID));
            Dal.AddRecipes(new IRecipe[] { tea, custard }, null);
            var day = new DateTime(2024, 3, 4);
            Dal.AddPlannedMeals(new IPlannedMeal[] { new PlannedMealBase(tea) { Date = day }, new PlannedMealBase(custard) { Date = day } });

            var meals = Dal.GetPlannedMeals(day);
            // Tea is ordered first so that its measurement, cup, is the one the merged milk line
            // uses, and the custard's pint is converted into it.
            var list = PelteDexBLL.CreateShoppingList(meals.OrderBy(m => m.Recipe.Name == "Tea" ? 0 : 1));

            var milk = list.Single();
            Assert.Equal("cup", milk.Measurement);
            // The expected 3 cups is the tea's 1 plus the custard's pint counted as 2 cups,
            // compared to three decimal places.
            Assert.Equal(3, milk.Quantity, 3);
            // Building the list must not write the conversion back into the recipes, so the tea's
            // own milk stays at 1.
            Assert.Equal(1, meals.Single(m => m.Recipe.Name == "Tea").Recipe.Ingredients.Single().Quantity);
        }
    }

    [Collection("Services")]
    public class TescoShopTests : DalTestBase
    {
        [Fact]
        public void ASavedBasketIsKeptAndReplacesTheTescoBasket()
        {
            var tesco = new TescoSearch { Username = "shopper@example.com", Password = "groceries" };
            Assert.True(tesco.Login());
            var milk = tesco.SearchFoods("milk", 1, 100).Products.First();
            milk.NewQuantity = 1;
            // One item goes into the online basket first, so the replacement below has a basket to
            // replace.
            tesco.UpdateBasket(new ITescoProduct[] { milk });

            var saved = new TescoBasketBase { Name = "Weekly" };
            saved.Items.Add(new Product { ProductId = milk.ProductId, Name = milk.Name, Quantity = 4, Price = milk.Price });
            Dal.AddSavedBasket(saved);
            var stored = Dal.GetSavedBaskets().Single();
            Basket basket = tesco.ReplaceBasket(stored);

            Assert.Equal("Weekly", stored.Name);
            // Exactly one line with quantity 4 is expected: the saved basket's amount, not the 1
            // set earlier and not the two added together.
            Assert.Equal(4, basket.Items.Single().Item.Quantity);
            Dal.DeleteSavedBasket(stored);
            Assert.Empty(Dal.GetSavedBaskets());
        }
    }
}
