/*
 * Merges one kind of stored record at a time between this database and a second SQLite database
 * opened from a path, and returns the combined set without writing it to either side. Each method
 * loads the same entity type from both databases, sorts both lists in place with one comparer, and
 * passes them to SortedCollectionComparer.CompareSortedCollections with three callbacks. Both
 * single-item callbacks add to the merged list, so a record found on only one side is kept
 * unchanged. The two-item callback decides which copy of a matched pair survives: most types keep
 * the local copy, recipes and shopping lists keep the newer one, and foods keep the one with more
 * servings. AddRDAs is the separate write path, wrapping the connection-level overload in a
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using static PelteDex.Core.Comparers;
using PelteDex.Shared;
using PelteDex.Core;

namespace PelteDex.DAL
{
    public partial class SqLiteDal : ADONETBase, IDalBase
    {

        /// <summary>
        /// Synchronize wine bottles with those in another database.
        /// </summary>
        /// <param name="otherDbPath">Path to the database to import/sync</param>
        /// <returns>List of updated wine bottles</returns>
        public List<IWineBottle> SynchronizeWineBottles(string otherDbPath)
        {
            // A second data-access instance over the other file; its lists come from the same Get
            // methods as this instance, so both sides have the same shape and can be compared item
            // by item.
            var otherDb = new SqLiteDal(otherDbPath);
            var dbWines = GetWineBottles();
            var otherWines = otherDb.GetWineBottles();

            var mergedWines = new List<IWineBottle>();
            var comparer = new WineBottleComparer();
            // Both lists are sorted with the same comparer that is passed to the helper, so the
            // order the helper walks matches the equality it tests; sorting with a different
            // comparer could leave matching bottles unpaired. Sort reorders the freshly loaded
            // lists in place.
            dbWines.Sort(comparer);
            otherWines.Sort(comparer);
            // The two single-item callbacks add a bottle as it is; the pair callback keeps only
            // the local bottle, so the other database's version of a matching bottle is left out
            // of the result.
            SortedCollectionComparer.CompareSortedCollections(dbWines, otherWines, comparer, mergedWines.Add, mergedWines.Add, (itm, otherItem) => mergedWines.Add(itm));
            return mergedWines;
        }

        /// <summary>
        /// Synchronize cellar layouts with those in another database.
        /// </summary>
        /// <param name="otherDbPath">Path to the database to import/sync</param>
        /// <returns>List of updated cellar layouts</returns>
        public List<ICellarLayout> SynchronizeCellarLayouts(string otherDbPath)
        {
            var otherDb = new SqLiteDal(otherDbPath);
            var dbItems = GetCellarLayouts();
            var otherItems = otherDb.GetCellarLayouts();

            var mergedItems = new List<ICellarLayout>();
            var comparer = new CellarLayoutComparer();
            dbItems.Sort(comparer);
            otherItems.Sort(comparer);
            // Unmatched layouts from either side are kept; on a match the local layout wins and
            // the other one is discarded.
            SortedCollectionComparer.CompareSortedCollections(dbItems, otherItems, comparer, mergedItems.Add, mergedItems.Add, (itm, otherItem) => mergedItems.Add(itm));
            return mergedItems;
        }

        /// <summary>
        /// Synchronize cellar locations with those in another database.
        /// </summary>
        /// <param name="otherDbPath">Path to the database to import/sync</param>
        /// <returns>List of updated cellar locations</returns>
        public List<ICellarLocation> SynchronizeCellarLocations(string otherDbPath)
        {
            var otherDb = new SqLiteDal(otherDbPath);
            var dbItems = GetCellarLocations();
            var otherItems = otherDb.GetCellarLocations();

            var mergedItems = new List<ICellarLocation>();
            var comparer = new CellarLocationComparer();
            dbItems.Sort(comparer);
            otherItems.Sort(comparer);
            // On a match the local location is kept, as with layouts.
            SortedCollectionComparer.CompareSortedCollections(dbItems, otherItems, comparer, mergedItems.Add, mergedItems.Add, (itm, otherItem) => mergedItems.Add(itm));
            return mergedItems;
        }

        /// <summary>
        /// Synchronize glasses with those in another database.
        /// </summary>
        /// <param name="otherDbPath">Path to the database to import/sync</param>
        /// <returns>List of updated glasses</returns>
        public List<IGlass> SynchronizeGlasses(string otherDbPath)
        {
            var otherDb = new SqLiteDal(otherDbPath);
            var dbItems = GetGlasses();
            var otherItems = otherDb.GetGlasses();

            var mergedItems = new List<IGlass>();
            var comparer = new GlassComparer();
            dbItems.Sort(comparer);
            otherItems.Sort(comparer);
            // On a match the local glass is kept and the other database's glass is dropped.
            SortedCollectionComparer.CompareSortedCollections(dbItems, otherItems, comparer, mergedItems.Add, mergedItems.Add, (itm, otherItem) => mergedItems.Add(itm));
            return mergedItems;
        }

        /// <summary>
        /// Synchronize recipes with those in another database.
        /// </summary>
        /// <param name="otherDbPath">Path to the database to import/sync</param>
        /// <returns>List of updated recipes</returns>
        public List<IRecipe> SynchronizeRecipes(string otherDbPath)
        {
            var otherDb = new SqLiteDal(otherDbPath);
            // The casts need GetRecipes to return an actual List<IRecipe>; any other
            // implementation throws InvalidCastException here, before anything is merged. A List
            // is also needed for the in-place Sort below.
            var dbRecipes = (List<IRecipe>)GetRecipes();
            var otherRecipes = (List<IRecipe>)otherDb.GetRecipes();
            // GetRecipes returns bare rows: load the sections, ingredients, snapshots and categories too
            FillData(dbRecipes);
            // The other instance fills its own recipes, so their child data is read from the other
            // file and not from this one.
            otherDb.FillData(otherRecipes);

            var mergedRecipes = new List<IRecipe>();
            var comparer = new RecipeComparer();
            dbRecipes.Sort(comparer);
            otherRecipes.Sort(comparer);
            // Matched recipes are resolved by LastModified: a local recipe modified at 10:00 beats
            // another modified at 09:00, but equal timestamps fail the strict comparison and keep
            // the other database's recipe.
            SortedCollectionComparer.CompareSortedCollections(dbRecipes, otherRecipes, comparer, mergedRecipes.Add, mergedRecipes.Add, (recipe, otherRecipe) =>
            {
                // Pick the newest
                if (recipe.LastModified > otherRecipe.LastModified)
                    mergedRecipes.Add(recipe);
                else
                    mergedRecipes.Add(otherRecipe);

            });

            return mergedRecipes;
        }

        /// <summary>
        /// Synchronize shopping lists with those in another database.
        /// </summary>
        /// <param name="otherDbPath">Path to the database to import/sync</param>
        /// <returns>List of updated shopping lists</returns>
        public List<IShoppingList> SynchronizeShoppingLists(string otherDbPath)
        {
            var otherDb = new SqLiteDal(otherDbPath);
            // GetShoppingLists returns each list with its items already loaded and ordered by
            // name; the sort below replaces that order with the comparer's, and each merged list
            // keeps its own items.
            var dbLists = GetShoppingLists();
            var otherLists = otherDb.GetShoppingLists();

            var merged = new List<IShoppingList>();
            var comparer = new ShoppingListComparer();
            dbLists.Sort(comparer);
            otherLists.Sort(comparer);
            SortedCollectionComparer.CompareSortedCollections(dbLists, otherLists, comparer, merged.Add, merged.Add, (list, otherList) =>
            {
                // Only a strictly newer local list wins; equal timestamps take the other
                // database's list, the same tie rule as for recipes.
                if (list.LastModified > otherList.LastModified)
                    merged.Add(list);
                else
                    merged.Add(otherList);
            });

            return merged;
        }

        /// <summary>
        /// Fridge contents are plain strings, matched here with a case-insensitive comparer instead
        /// of an entity comparer.
        /// </summary>
        public List<string> SynchronizeFridgeContents(string otherDbPath)
        {
            var otherDb = new SqLiteDal(otherDbPath);
            var dbFridges = GetFridgeContents();
            var otherFridges = otherDb.GetFridgeContents();

            var merged = new List<string>();
            var comparer = new CaseInsensitiveStringComparer();
            dbFridges.Sort(comparer);
            otherFridges.Sort(comparer);
            // On a match the local string is kept, so if the comparer treats "Milk" and "milk" as
            // equal, only the local spelling appears in the result, once.
            SortedCollectionComparer.CompareSortedCollections(dbFridges, otherFridges, comparer, merged.Add, merged.Add, (list, otherList) =>
            {
                merged.Add(list);
            });

            return merged;
        }

        public IList<IRecipeCategory> SynchronizeCategories(string otherDbPath)
        {
            var otherDb = new SqLiteDal(otherDbPath);
            var dbCategories = GetCategories();
            var otherCategories = otherDb.GetCategories();

            var merged = new List<IRecipeCategory>();
            var comparer = new RecipeCategoryComparer();
            dbCategories.Sort(comparer);
            otherCategories.Sort(comparer);
            // Categories found on both sides keep the local copy.
            SortedCollectionComparer.CompareSortedCollections(dbCategories, otherCategories, comparer, merged.Add, merged.Add, (list, otherList) =>
            {
                merged.Add(list);
            });

            return merged;
        }

        public IList<IPlannedMeal> SynchronizePlannedMeals(string otherDbPath)
        {
            var otherDb = new SqLiteDal(otherDbPath);
            var dbMeals = GetPlannedMeals();
            var otherMeals = otherDb.GetPlannedMeals();

            var merged = new List<IPlannedMeal>();
            var comparer = new PlannedMealComparer();
            dbMeals.Sort(comparer);
            otherMeals.Sort(comparer);
            // Planned meals found on both sides keep the local copy.
            SortedCollectionComparer.CompareSortedCollections(dbMeals, otherMeals, comparer, merged.Add, merged.Add, (list, otherList) =>
            {
                merged.Add(list);
            });

            return merged;
        }

        public IList<IDefinition> SynchronizeDictionary(string otherDbPath)
        {
            var otherDb = new SqLiteDal(otherDbPath);
            var dbDefinitons = GetDefinitions();
            var otherDefinitions = otherDb.GetDefinitions();

            var merged = new List<IDefinition>();
            var comparer = new DefinitionComparer();
            dbDefinitons.Sort(comparer);
            otherDefinitions.Sort(comparer);
            // Definitions found on both sides keep the local copy.
            SortedCollectionComparer.CompareSortedCollections(dbDefinitons, otherDefinitions, comparer, merged.Add, merged.Add, (list, otherList) =>
            {
                merged.Add(list);
            });

            return merged;
        }

        public List<ISubstitution> SynchronizeSubstitutions(string otherDbPath)
        {
            var otherDb = new SqLiteDal(otherDbPath);
            var dbSubstitutions = GetSubstitutions();
            var otherSubstitutions = otherDb.GetSubstitutions();

            var mergedSubstitutions = new List<ISubstitution>();
            var comparer = new SubstitutionComparer();
            dbSubstitutions.Sort(comparer);
            otherSubstitutions.Sort(comparer);
            // Matched substitutions keep the local one; unmatched ones from either database are
            // kept.
            SortedCollectionComparer.CompareSortedCollections(dbSubstitutions, otherSubstitutions, comparer, mergedSubstitutions.Add, mergedSubstitutions.Add, (substitution, otherSubstitution) => mergedSubstitutions.Add(substitution));
            return mergedSubstitutions;
        }

        public List<CommonFoodServing> SynchronizeServings(string otherDbPath)
        {
            var otherDb = new SqLiteDal(otherDbPath);
            // Both sides are loaded with the same null arguments, so the two serving lists are
            // read the same way before comparison.
            var dbSubstitutions = GetFoodServings(null, null);
            var otherSubstitutions = otherDb.GetFoodServings(null, null);

            var mergedItems = new List<CommonFoodServing>();
            var comparer = new ServingComparer();
            dbSubstitutions.Sort(comparer);
            otherSubstitutions.Sort(comparer);
            SortedCollectionComparer.CompareSortedCollections(dbSubstitutions, otherSubstitutions, comparer, mergedItems.Add, mergedItems.Add, (substitution, otherSubstitution) => mergedItems.Add(substitution));
            return mergedItems;
        }

        public List<CommonFood> SynchronizeFoods(string otherDbPath)
        {
            var otherDb = new SqLiteDal(otherDbPath);
            var dbSubstitutions = GetFoods(null, null, true);
            var otherSubstitutions = otherDb.GetFoods(null, null, true);

            var mergedItems = new List<CommonFood>();
            var comparer = new FoodComparer();
            dbSubstitutions.Sort(comparer);
            otherSubstitutions.Sort(comparer);
            // The food with more servings wins: local with 4 servings against other with 2 keeps
            // local, while 2 against 2 is not strictly greater and keeps the other database's
            // food.
            SortedCollectionComparer.CompareSortedCollections(dbSubstitutions, otherSubstitutions, comparer, mergedItems.Add, mergedItems.Add, (substitution, otherSubstitution) => mergedItems.Add(substitution.Servings.Count > otherSubstitution.Servings.Count ? substitution : otherSubstitution));
            return mergedItems;
        }

        public List<RDA> SynchronizeRDAs(string otherDbPath)
        {
            var otherDb = new SqLiteDal(otherDbPath);
            var dbSubstitutions = GetRDAs(null, null, null);
            var otherSubstitutions = otherDb.GetRDAs(null, null, null);

            var mergedItems = new List<RDA>();
            var comparer = new RDAComparer();
            dbSubstitutions.Sort(comparer);
            otherSubstitutions.Sort(comparer);
            // Matched RDAs keep the local one.
            SortedCollectionComparer.CompareSortedCollections(dbSubstitutions, otherSubstitutions, comparer, mergedItems.Add, mergedItems.Add, (substitution, otherSubstitution) => mergedItems.Add(substitution));
            return mergedItems;
        }

        public List<IMixedDrink> SynchronizeMixedDrinks(string otherDbPath)
        {
            var otherDb = new SqLiteDal(otherDbPath);
            var dbSubstitutions = GetMixedDrinks();
            var otherSubstitutions = otherDb.GetMixedDrinks();

            var mergedItems = new List<IMixedDrink>();
            var comparer = new MixedDrinkComparer();
            dbSubstitutions.Sort(comparer);
            otherSubstitutions.Sort(comparer);
            // Matched mixed drinks keep the local one.
            SortedCollectionComparer.CompareSortedCollections(dbSubstitutions, otherSubstitutions, comparer, mergedItems.Add, mergedItems.Add, (substitution, otherSubstitution) => mergedItems.Add(substitution));
            return mergedItems;
        }

        public List<FavoriteItem> SynchronizeFavorites(string otherDbPath)
        {
            var otherDb = new SqLiteDal(otherDbPath);
            var dbSubstitutions = GetFavorites();
            var otherSubstitutions = otherDb.GetFavorites();

            var mergedItems = new List<FavoriteItem>();
            var comparer = new FavoriteComparer();
            dbSubstitutions.Sort(comparer);
            otherSubstitutions.Sort(comparer);
            // Matched favorites keep the local one; favorites present in only one database are
            // kept.
            SortedCollectionComparer.CompareSortedCollections(dbSubstitutions, otherSubstitutions, comparer, mergedItems.Add, mergedItems.Add, (substitution, otherSubstitution) => mergedItems.Add(substitution));
            return mergedItems;
        }

        /// <summary>
        /// Public entry point for inserting RDAs; the connection-level overload does the actual
        /// writes inside the transaction opened here.
        /// </summary>
        public void AddRDAs(IEnumerable<RDA> rdas)
        {
            Execute(conn =>
                {
                    using (var trans = conn.BeginTransaction())
                    {
                        AddRDAs(conn, trans, rdas);
                        // Commit runs only if the inner call returns normally; if it throws, the
                        // using block disposes the uncommitted transaction, which rolls it back,
                        // so no partial set of RDAs is stored.
                        trans.Commit();
                    }
                });
        }
    }
}
