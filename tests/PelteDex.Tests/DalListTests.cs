/*
 * Tests for shopping lists, planned meals, fridge contents, substitutions, definitions, saved
 * baskets and favourites, run against the Dal of DalTestBase. Most tests add rows, read them back,
 * edit, delete and check what is left. Deleting or editing rows that do not exist must raise
 * PelteDexException. One test goes through PelteDexBLL.CreateShoppingList to total the ingredients
 * of the meals planned in a week.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelteDex.Core;
using PelteDex.DAL;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    public class DalListTests : DalTestBase
    {
        /// <summary>
        /// Each item gets a fresh ID and the unit "cup" and starts outside the basket, so two items
        /// of the same name differ only in ID and quantity.
        /// </summary>
        private static IShoppingListItem Item(string listId, string name, double quantity)
        {
            return new ShoppingListItemBase(listId, Galrador.Utils.GenID(true), name, "cup", quantity, string.Empty, DateTime.Now, false);
        }

        [Fact]
        public void ShoppingListsKeepTheirItems()
        {
            var list = new ShoppingListBase(Galrador.Utils.GenID(true), "Weekend", DateTime.Now);
            list.Items.Add(Item(list.ID, "flour", 2));
            Dal.AddShoppingLists(new[] { list });

            var milk = Item(list.ID, "milk", 1);
            // Adding a new name returns true. Adding "flour" again returns false, and the stored
            // flour later reads 2 + 1 = 3, so the second flour is merged into the existing line.
            Assert.True(Dal.AddShoppingListItems(new[] { milk }));
            Assert.False(Dal.AddShoppingListItems(new[] { Item(list.ID, "flour", 1) }));
            milk.IsInBasket = true;
            Dal.EditShoppingListItem(milk);

            var stored = Dal.GetShoppingListByName("Weekend");
            Assert.Equal(3, stored.Items.Single(i => i.Name == "flour").Quantity);
            Assert.True(stored.Items.Single(i => i.Name == "milk").IsInBasket);
            // a printed line (FlowDocumentPrinter.PrintShoppingList) names the unit once, in its quantity
            var flour = (ShoppingListItemBase)stored.Items.Single(i => i.Name == "flour");
            // A printed line is DisplayedQuantity followed directly by the name.
            Assert.Equal(flour.DisplayedQuantity + "flour", flour.ToString());

            Dal.DeleteShoppingListItem(milk);
            list.Name = "Monday";
            Dal.EditShoppingList(list);
            Assert.Equal("flour", Dal.GetShoppingLists().Single(l => l.Name == "Monday").Items.Single().Name);
            // Clearing removes the items but keeps the list, since GetShoppingListByID still
            // returns it.
            Dal.ClearShoppingList(list.ID);
            Assert.Empty(Dal.GetShoppingListByID(list.ID).Items);
            Dal.DeleteShoppingList(list);
            Assert.Empty(Dal.GetShoppingLists());
        }

        [Fact]
        public void MissingShoppingListsAndItemsThrow()
        {
            // Each call names the list ID "nolist", which was never added.
            Assert.Throws<PelteDexException>(() => Dal.DeleteShoppingList("nolist"));
            Assert.Throws<PelteDexException>(() => Dal.EditShoppingList(new ShoppingListBase("nolist", "None", DateTime.Now)));
            Assert.Throws<PelteDexException>(() => Dal.DeleteShoppingListItem(Item("nolist", "flour", 1)));
        }

        [Fact]
        public void CreateShoppingListSumsTheIngredientsOfThePlannedMeals()
        {
            var bread = AddRecipe("Bread", "flour");
            var cake = AddRecipe("Cake", "flour", "sugar");
            var soup = AddRecipe("Soup", "salt");
            // The week runs from this Monday through Monday + 6. The soup planned for Monday + 7
            // falls outside it, so salt must not appear.
            var monday = new DateTime(2024, 3, 4);
            Dal.AddPlannedMeals(new IPlannedMeal[]
            {
                new PlannedMealBase(bread) { Date = monday },
                new PlannedMealBase(cake) { Date = monday.AddDays(1), Servings = 2 },
                new PlannedMealBase(soup) { Date = monday.AddDays(7) }
            });

            var list = PelteDexBLL.CreateShoppingList(Dal.GetPlannedMeals(monday, monday.AddDays(6)));

            // Flour from bread and cake comes back as one line of 3, so equal names are summed
            // rather than listed twice.
            Assert.Equal(3, list.Single(i => i.Name == "flour").Quantity);
            Assert.Equal(2, list.Single(i => i.Name == "sugar").Quantity);
            // Exactly two names remain: salt from the soup outside the range is left out.
            Assert.Equal(new[] { "flour", "sugar" }, list.Select(i => i.Name).OrderBy(n => n));
        }

        [Fact]
        public void PlannedMealsAreFoundByDateAndMealTime()
        {
            var soup = AddRecipe("Soup");
            var day = new DateTime(2024, 3, 4);
            // Only this meal sets a MealTime. The second meal keeps the default, so the Lunch
            // filter below finds one meal.
            var lunch = new PlannedMealBase(soup) { Date = day, MealTime = Constants.MealTimes.Lunch };
            Dal.AddPlannedMeals(new IPlannedMeal[] { lunch, new PlannedMealBase(soup) { Date = day.AddDays(2) } });

            Assert.Equal(lunch.MealID, Dal.GetPlannedMeals(day).Single().MealID);
            // The range from day to day + 2 includes the meal on day + 2, so the end date counts
            // as inside.
            Assert.Equal(2, Dal.GetPlannedMeals(day, day.AddDays(2)).Count);
            // The null arguments are left unfiltered, so only the meal time selects.
            Assert.Equal(Constants.MealTimes.Lunch, Dal.GetPlannedMeals(null, null, Constants.MealTimes.Lunch, null).Single().MealTime);

            lunch.Date = day.AddDays(1);
            Dal.EditPlannedMeal(lunch);
            // After the edit the meal sits on day + 1, so the first day is empty and the Lunch
            // filter shows the new date.
            Assert.Empty(Dal.GetPlannedMeals(day));
            Assert.Equal(day.AddDays(1), Dal.GetPlannedMeals(null, null, Constants.MealTimes.Lunch, null).Single().Date);
            Dal.DeletePlannedMeal(lunch);
            // Only the meal on day + 2 remains.
            Assert.Single(Dal.GetPlannedMeals());
        }

        [Fact]
        public void FridgeHoldsEachIngredientOnce()
        {
            Dal.AddToFridge("Milk");
            // Fridge names compare without regard to case: "milk" after "Milk" throws with code
            // 507.
            var ex = Assert.Throws<PelteDexException>(() => Dal.AddToFridge("milk"));
            Assert.Equal(507, ex.Code);

            // SetFridgeContents replaces the contents, since Milk is gone afterwards. "Eggs" and
            // "eggs" collapse to one entry spelled "Eggs", and removing Butter leaves only Eggs.
            Dal.SetFridgeContents(new[] { "Eggs", "eggs", "Butter" });
            Dal.DeleteFromFridge(new[] { "Butter" });

            Assert.Equal(new[] { "Eggs" }, Dal.GetFridgeContents());

            // as WinMain.FindFromFridge: a recipe listing a fridge ingredient twice is found
            var pie = NewRecipe("Apple pie", "butter", "flour", "eggs");
            // This adds a second butter line to the pie.
            pie.Sections[0].Ingredients.Add(new IngredientBase(pie.ID, "butter", "tbsp", string.Empty, 2, 3, pie.Sections[0].SectionID));
            Dal.AddRecipes(new IRecipe[] { pie }, null);
            Dal.SetFridgeContents(new[] { "butter", "eggs", "flour" });
            var args = new RecipeSearchEventArgs();
            args.Ingredients.AddRange(Dal.GetFridgeContents());
            args.MinIngredients = 1;
            args.MaxIngredients = args.Ingredients.Count;
            Assert.Equal("Apple pie", Dal.GetRecipes(args).Single().Name);
        }

        [Fact]
        public void SubstitutionsAreAddedEditedAndDeleted()
        {
            var sub = new SubstitutionBase(0, "butter", 1, "cup", "margarine");
            // The first add returns null. Adding the same substitution again returns a non-null
            // value instead of throwing.
            Assert.Null(Dal.AddSubstitutions(new[] { sub }, null));
            Assert.NotNull(Dal.AddSubstitutions(new[] { sub }, null));

            var stored = Dal.GetSubstitutions().Single();
            stored.Substitutes = "oil";
            Dal.EditSubstitution(stored);
            Assert.Equal("oil", Dal.GetSubstitutions().Single().Substitutes);

            Dal.DeleteSubstitution(stored);
            Assert.Empty(Dal.GetSubstitutions());
            // Deleting a row that is already gone throws.
            Assert.Throws<PelteDexException>(() => Dal.DeleteSubstitution(stored));
        }

        [Fact]
        public void DefinitionsAreAddedEditedAndDeleted()
        {
            // ID 0 is passed, and the stored row is read back so later calls use the row the Dal
            // keeps.
            Dal.AddDefinitions(new[] { new DefinitionBase(0, "braise", "cook slowly") }, null);

            var stored = Dal.GetDefinitions().Single();
            stored.Definition = "cook slowly in liquid";
            Dal.EditDefinition(stored);
            Assert.Equal("cook slowly in liquid", Dal.GetDefinitions().Single().Definition);

            Dal.DeleteDefinition(stored);
            Assert.Empty(Dal.GetDefinitions());
            Assert.Throws<PelteDexException>(() => Dal.DeleteDefinition(stored));
        }

        [Fact]
        public void SavedTescoBasketsKeepTheirProducts()
        {
            var basket = new TescoBasketBase { BasketID = "b1", Name = "Weekly" };
            basket.Items.Add(new TescoProductBase { ProductId = "p1", Name = "Milk", Quantity = 2, Price = 0.89 });
            Dal.AddSavedBasket(basket);

            var stored = Dal.GetSavedBaskets().Single();
            Assert.Equal("Weekly", stored.Name);
            // The price comes back as the double 0.89 set on the product.
            Assert.Equal(0.89, stored.Items.Single().Price);

            Dal.DeleteSavedBasket(stored);
            Assert.Empty(Dal.GetSavedBaskets());
        }

        [Fact]
        public void FavoritesMarkTheirRecipes()
        {
            var soup = AddRecipe("Soup");
            // Favourites of two pairing types are added together. The recipe favourite shows up as
            // IsFavorite on the loaded recipe.
            Dal.AddFavorites(new[] { new FavoriteItem(soup.ID, PairingTypes.Recipe), new FavoriteItem("w1", PairingTypes.Wine) });

            Assert.True(Dal.GetRecipe(soup.ID).IsFavorite);
            Assert.Equal("w1", Dal.GetFavorites(PairingTypes.Wine).Single().ItemID);

            // Removing the recipe favourite clears the flag. GetFavorites with no type still
            // returns the wine favourite.
            Dal.DeleteFavorite(Dal.GetFavorites(PairingTypes.Recipe).Single());
            Assert.False(Dal.GetRecipe(soup.ID).IsFavorite);
            Assert.Single(Dal.GetFavorites());
        }
    }
}
