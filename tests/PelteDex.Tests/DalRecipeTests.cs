/*
 * Runs SqLiteDal's recipe methods against the new SQLite file that DalTestBase opens for each
 * test, so every count or Single() below sees only the rows that test adds. Recipes are built in
 * memory with NewRecipe or stored at once with AddRecipe. They are then read back through
 * GetRecipe, GetRecipes, GetRecipeCount and the category, snapshot and measurement lookups. The
 * tests check that a whole recipe graph survives a round trip, and that name clashes are renamed
 * and failures reported per recipe. They also check that edits replace rows, that search filters,
 * sorting and paging select the expected names, and that deletes take dependent rows with them.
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
    public class DalRecipeTests : DalTestBase
    {
        [Fact]
        public void AddRecipesStoresTheRecipeWhole()
        {
            // The wine is stored before the recipe so the pairing added below points at a wine row
            // that already exists; the last assertion then reads that same link from the wine's
            // side.
            var wine = new WineBase { Name = "Rioja" };
            Dal.AddWines(new[] { wine }, null);
            var recipe = NewRecipe("Soup", "water", "salt");
            // A fractional value, so the read-back shows Servings keeps its decimal part.
            recipe.Servings = 2.5;
            // NewRecipe fills Sections[0], the section RecipeBase starts with; the next line
            // reaches this new section as Sections[1], so the test relies on the recipe starting
            // with exactly one section.
            recipe.Sections.Add(new RecipeSectionBase(recipe.ID, Galrador.Utils.GenID(true), "Topping", 1));
            // The ingredient carries the Topping section's ID, so the stored recipe must put it
            // back under Topping and not the default section, which the "whipped" assertion
            // checks.
            recipe.Sections[1].Ingredients.Add(new IngredientBase(recipe.ID, "cream", "tbsp", "whipped", 2, 0, recipe.Sections[1].SectionID));
            recipe.Categories.Add(new AssignedRecipeCategoryBase(Galrador.Utils.GenID(true), "Starters", null));
            recipe.Snapshots.Add(new SnapshotBase(recipe.ID, "snap1", "Steaming"));
            recipe.Pairings.Add(new WinePairing(wine));

            // AddRecipes returns one result per recipe given; with a single recipe, Single() both
            // checks that count and takes its status.
            var results = Dal.AddRecipes(new[] { recipe }, null);
            var stored = Dal.GetRecipe(recipe.ID);

            Assert.Equal(AddRecipeResult.ResultStatus.Success, results.Single().Status);
            Assert.Equal(2.5, stored.Servings);
            // stored.Ingredients spans every section: water and salt from the default section plus
            // cream from Topping, sorted so the order of storage does not matter.
            Assert.Equal(new[] { "cream", "salt", "water" }, stored.Ingredients.Select(i => i.Name).OrderBy(n => n));
            Assert.Equal("whipped", stored.Sections.Single(s => s.Name == "Topping").Ingredients.Single().Comment);
            Assert.Equal("Starters", stored.Categories.Single().Name);
            Assert.Equal("Steaming", stored.Snapshots.Single().Caption);
            Assert.Equal("Rioja", stored.Pairings.Single().Name);
            // Looking up pairings by the wine's ID with PairingTypes.Wine must yield the recipe,
            // so the link is readable from both ends.
            Assert.Equal("Soup", Dal.GetPairingsForItem(wine.WineID, PairingTypes.Wine).Single().Name);
        }

        [Fact]
        public void AddRecipesRenamesATakenNameAndReportsAFailedInsert()
        {
            // Stores "Soup" first so the next "Soup" in the batch finds its name taken.
            AddRecipe("Soup");
            var broken = NewRecipe("Broken");
            // A null name makes this recipe's insert fail while the other recipe in the same batch
            // is still stored.
            broken.Name = null;

            // The test reads results[1] as the broken recipe's entry, so results are expected in
            // the order the recipes were passed.
            var results = Dal.AddRecipes(new IRecipe[] { NewRecipe("Soup"), broken }, null);

            // The clashing recipe comes in as "Soup2" and the broken one leaves no row, so exactly
            // two names remain.
            Assert.Equal(new[] { "Soup", "Soup2" }, Dal.GetRecipes().Select(r => r.Name).OrderBy(n => n));
            Assert.Equal(AddRecipeResult.ResultStatus.Failure, results[1].Status);
            // With "Soup" and "Soup2" both taken, the next free name is "Soup3".
            Assert.Equal("Soup3", Dal.GetNextAvailableRecipeName("Soup"));
        }

        [Fact]
        public void EditRecipeReplacesItsRows()
        {
            var recipe = AddRecipe("Soup", "water");
            // The recipe is edited as read back from the database, so its section and ingredient
            // rows carry their stored IDs.
            var stored = Dal.GetRecipe(recipe.ID);
            stored.Name = "Broth";
            // The section is cleared and refilled: if EditRecipe added rows instead of replacing
            // them, "water" would still be there and Single() on the ingredients would throw.
            stored.Sections[0].Ingredients.Clear();
            stored.Sections[0].Ingredients.Add(new IngredientBase(recipe.ID, "stock", "l", string.Empty, 1, 0, stored.Sections[0].SectionID));
            // The recipe had no category before, so exactly one is expected afterwards.
            stored.Categories.Add(new AssignedRecipeCategoryBase(Galrador.Utils.GenID(true), "Soups", null));

            Dal.EditRecipe(stored);
            var edited = Dal.GetRecipe(recipe.ID);

            Assert.Equal("Broth", edited.Name);
            Assert.Equal("stock", edited.Ingredients.Single().Name);
            Assert.Equal("Soups", edited.Categories.Single().Name);
        }

        [Fact]
        public void GetRecipesSearchesByNameCategoryIngredientRatingAndAllergens()
        {
            // Three recipes: Tomato Soup (tomato, water; rating 5; Dairy; Starters), Salad
            // (tomato, lettuce, oil; rating 2) and Bread (flour, with no rating, allergens or
            // category set).
            var soup = NewRecipe("Tomato Soup", "tomato", "water");
            soup.Rating = 5;
            soup.Allergens = Allergens.Dairy;
            var category = new AssignedRecipeCategoryBase(Galrador.Utils.GenID(true), "Starters", null);
            soup.Categories.Add(category);
            var salad = NewRecipe("Salad", "tomato", "lettuce", "oil");
            salad.Rating = 2;
            Dal.AddRecipes(new IRecipe[] { soup, salad, NewRecipe("Bread", "flour") }, null);

            // Sorting the names keeps each assertion independent of the order GetRecipes returns
            // rows in.
            Func<RecipeSearchEventArgs, IEnumerable<string>> search = e => Dal.GetRecipes(e).Select(r => r.Name).OrderBy(n => n);

            // Lower-case "soup" finds "Tomato Soup", so the Contains filter ignores case here.
            Assert.Equal(new[] { "Tomato Soup" }, search(new RecipeSearchEventArgs { Name = "soup", NameFilterType = SearchEventArgs.FilterType.Contains }));
            Assert.Equal(new[] { "Salad" }, search(new RecipeSearchEventArgs { Name = "Sal", NameFilterType = SearchEventArgs.FilterType.StartsWith }));
            // The category filter takes CategoryID values, not category names.
            Assert.Equal(new[] { "Tomato Soup" }, search(new RecipeSearchEventArgs { Categories = new List<string> { category.CategoryID } }));
            // Rating 4 keeps the soup rated 5 and drops the salad rated 2 and the unrated bread.
            Assert.Equal(new[] { "Tomato Soup" }, search(new RecipeSearchEventArgs { Rating = 4 }));
            // Only the soup has the Dairy flag set, and SpecialDiets picks out just that recipe.
            Assert.Equal(new[] { "Tomato Soup" }, search(new RecipeSearchEventArgs { SpecialDiets = Allergens.Dairy }));
            // Tomato Soup and Salad each hold one of the listed ingredients, inside 0..1; Bread
            // holds none yet is not returned even though MinIngredients is 0.
            Assert.Equal(new[] { "Salad", "Tomato Soup" }, search(new RecipeSearchEventArgs { Ingredients = new List<string> { "tomato" }, MinIngredients = 0, MaxIngredients = 1 }));
            // Salad holds tomato and oil, 2 within 2..3; the soup holds only tomato and Bread only
            // flour, 1 each, below the minimum, so only Salad remains.
            Assert.Equal(new[] { "Salad" }, search(new RecipeSearchEventArgs { Ingredients = new List<string> { "tomato", "oil", "flour" }, MinIngredients = 2, MaxIngredients = 3 }));
            // Each of the three names holds a lower-case "a", and the upper-case query finds all
            // of them.
            Assert.Equal(new[] { "Bread", "Salad", "Tomato Soup" }, search(new RecipeSearchEventArgs { GlobalSearch = "A" }));
            // GetRecipeCount takes the same filter as GetRecipes; both tomato recipes have exactly
            // one listed ingredient, giving 2.
            Assert.Equal(2, Dal.GetRecipeCount(new RecipeSearchEventArgs { Ingredients = new List<string> { "tomato" }, MinIngredients = 1, MaxIngredients = 1 }));
            Assert.Equal(1, Dal.GetRecipeCount(new RecipeSearchEventArgs { Name = "Bre", NameFilterType = SearchEventArgs.FilterType.StartsWith }));
            // as WinSearch sends them: its categories, and a listed ingredient with the Min/Max boxes empty
            Func<RecipeSearchEventArgs> withCategory = () => new RecipeSearchEventArgs { Categories = new List<string> { category.CategoryID }, Ingredients = new List<string> { "tomato" }, MinIngredients = 1, MaxIngredients = 1 };
            Assert.Equal(new[] { "Tomato Soup" }, search(withCategory()));
            // The count has to agree with the list: only the soup is both in the category and
            // holds tomato.
            Assert.Equal(1, Dal.GetRecipeCount(withCategory()));
        }

        [Fact]
        public void GetRecipesSortsAndPages()
        {
            AddRecipe("Bread");
            AddRecipe("Apple Pie");
            AddRecipe("Cake");

            // Sorted by "Name DESC" the rows are Cake, Bread, Apple Pie; the expected page skips
            // Cake, the first row, and holds the next two.
            var page = Dal.GetRecipes(new RecipeSearchEventArgs(), "Name DESC", 1, 2);

            Assert.Equal(new[] { "Bread", "Apple Pie" }, page.Select(r => r.Name));
        }

        [Fact]
        public void DeleteRecipesRemovesTheirRows()
        {
            var soup = AddRecipe("Soup", "water");
            // A planned meal points at the soup, so the delete is seen to remove rows that refer
            // to the recipe.
            Dal.AddPlannedMeal(new PlannedMealBase(soup));
            AddRecipe("Bread", "flour");

            Dal.DeleteRecipe(soup);

            Assert.Null(Dal.GetRecipe(soup.ID));
            // Only Bread's flour is left, so the soup's ingredient rows went with it.
            Assert.Equal(new[] { "flour" }, Dal.GetIngredients());
            Assert.Empty(Dal.GetPlannedMeals());
        }

        [Fact]
        public void CategoriesAreListedOnceAndLeaveRecipesWhenDeleted()
        {
            var starters = new RecipeCategoryBase(Galrador.Utils.GenID(true), "Starters", null);
            // Both entries are named "Starters" but have different IDs; Starters is listed once
            // below, and later lookups by starters.CategoryID succeed, so the first entry's ID is
            // the one kept.
            Dal.AddCategories(new IRecipeCategory[] { starters, new RecipeCategoryBase(Galrador.Utils.GenID(true), "Starters", null) }, null);
            var soup = AddRecipe("Soup");
            var salad = AddRecipe("Salad");
            Dal.AddRecipeToCategory(soup.ID, starters.CategoryID);
            Dal.AddRecipeToCategory(salad.ID, starters.CategoryID);
            Dal.AddCategory(new RecipeCategoryBase(Galrador.Utils.GenID(true), "Desserts", null));

            // The cast picks the string overload of GetCategories, and null asks for every
            // category; "Desserts" comes before "Starters" though added later, so the list is
            // ordered by name.
            Assert.Equal(new[] { "Desserts", "Starters" }, Dal.GetCategories((string)null).Select(c => c.Name));
            // Given a recipe ID, GetCategories returns just the categories that recipe is in.
            Assert.Equal("Starters", Dal.GetCategories(soup.ID).Single().Name);

            starters.Name = "Appetisers";
            // EditCategory updates the row in place: the renamed category is found under the same
            // CategoryID the recipes are linked to.
            Dal.EditCategory(starters);
            Assert.Equal(starters.CategoryID, Dal.GetCategoryByName("Appetisers").CategoryID);

            Dal.RemoveRecipeFromCategory(salad.ID, starters.CategoryID);
            Assert.Empty(Dal.GetCategories(salad.ID));
            // The soup is still linked when the category is deleted; the link goes too, and
            // Desserts is left as the only category.
            Dal.DeleteCategory(starters);
            Assert.Empty(Dal.GetCategories(soup.ID));
            Assert.Equal("Desserts", Dal.GetCategories().Single().Name);
        }

        [Fact]
        public void SnapshotsAreAddedEditedAndDeleted()
        {
            var soup = AddRecipe("Soup");
            var snapshot = new SnapshotBase(soup.ID, "snap1", "Steaming");
            // The snapshot needs its recipe stored first, as it carries the soup's ID.
            Dal.AddSnapshot(snapshot);

            snapshot.Caption = "Served";
            // The caption and the external ID are written by two separate calls and both checked
            // on one read-back, so neither call may overwrite the other's value.
            Dal.EditSnapshot(snapshot);
            snapshot.FlickrID = "f1";
            Dal.UpdateSnapshotID(snapshot);
            var stored = Dal.GetSnapshots().Single();
            Assert.Equal("Served", stored.Caption);
            Assert.Equal("f1", stored.FlickrID);

            // Deleting the only snapshot leaves GetSnapshots empty.
            Dal.DeleteSnapshot(snapshot);
            Assert.Empty(Dal.GetSnapshots());
        }

        [Fact]
        public void MeasurementsHoldTheCommonOnesAndThoseInUse()
        {
            var soup = NewRecipe("Soup");
            // "handful" is a unit only this recipe uses, so finding it shows GetMeasurements
            // includes units taken from stored ingredients.
            soup.Sections[0].Ingredients.Add(new IngredientBase(soup.ID, "basil", "handful", string.Empty, 1, 0, soup.Sections[0].SectionID));
            Dal.AddRecipes(new[] { soup }, null);

            var measurements = Dal.GetMeasurements();

            Assert.Contains("handful", measurements);
            // The common units from Constants are listed alongside the ones in use.
            Assert.Contains(Constants.CommonMeasurements.First(), measurements);
        }
    }
}
