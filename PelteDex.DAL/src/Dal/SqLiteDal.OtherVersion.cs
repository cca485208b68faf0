// Out of the build (see README, "Left out of the build"). These members of SqLiteDal stood in the
// first commit's files named beside each one; they are kept here, unchanged but for
// GetCellarLayoutContents handing each wine it reads to its cell:
// - MergeFrom comes from another DAL version (it calls IsMerged, MergeItems, Add and the data
//   properties of an IDalBase that exist nowhere); nothing calls it: DatabaseMerger.Merge does the job.
// - GetSuppliers(itemId, itemType), GetSuppliedItems, GetWines and GetCellarLayoutContents read tables
//   that CreateTables does not make (SuppliersWine, ...) or a populater that exists nowhere; the
//   callers' names now carry the bodies of SqLiteDal.SchemaQueries.cs that fit the schema.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using PelteDex.Core;
using PelteDex.Shared;

namespace PelteDex.DAL
{
    public partial class SqLiteDal
    {
        // from SqLiteDal.CellarBottlesSuppliers.cs
        public List<ISupplier> GetSuppliers(string itemId, PairingTypes itemType)
        {
            // Returns the suppliers linked to one item. The item type chooses the link table and
            // its id column, each SupplierID found is resolved through GetSupplier, and the list
            // is empty when nothing matches.
            var items = new List<ISupplier>();
            Execute(conn =>
                        {
                            using (var cmd = conn.CreateCommand())
                            {
                                // The three cases search different id columns (WineID, ID,
                                // RecipeID) but all name the same @ID parameter. That is why one
                                // binding after the switch serves whichever text was chosen.
                                switch (itemType)
                                {
                                    case PairingTypes.Wine:
                                        cmd.CommandText = "SELECT i.SupplierID FROM SuppliersWine i WHERE i.WineID = @ID";
                                        break;
                                    case PairingTypes.SpiritLiqueur:
                                        cmd.CommandText = "SELECT i.SupplierID FROM SuppliersSpiritsLiqueurs i WHERE i.ID = @ID";
                                        break;
                                    case PairingTypes.Recipe:
                                        cmd.CommandText = "SELECT i.SupplierID FROM SuppliersRecipes i WHERE i.RecipeID = @ID";
                                        break;
                                }
                                cmd.Parameters.AddWithValue("@ID", itemId);

                                var reader = cmd.ExecuteReader();
                                while (reader.Read())
                                {
                                    // GetString(0) reads SupplierID as text, and GetSupplier runs
                                    // once per row, so each link row becomes one entry in the
                                    // list.
                                    items.Add(GetSupplier(reader.GetString(0)));
                                }

                                reader.Close();
                            }
                        });
            return items;
        }

        // from SqLiteDal.CellarBottlesSuppliers.cs
        public List<ISuppliedItem> GetSuppliedItems(string supplierId)
        {
            // Lists everything one supplier provides across wines, spirits/liqueurs and recipes,
            // using a single query on one connection.
            var items = new List<ISuppliedItem>();
            Execute(conn =>
                        {

                            using (var cmd = conn.CreateCommand())
                            {
                                // Each SELECT tags its rows with a constant itype (0, 1 or 2) and
                                // renames its own id column to ItemID, so the three results line
                                // up for UNION. UNION also drops rows identical in all three
                                // columns. The one @ID parameter appears in all three WHERE
                                // clauses and is bound once.
                                cmd.CommandText = "SELECT 0 AS itype, SupplierID, WineID AS ItemID FROM SuppliersWine WHERE SupplierID = @ID UNION " +
                                                  "SELECT 1 AS itype, SupplierID, ID AS ItemID FROM SuppliersSpiritsLiqueurs WHERE SupplierID = @ID UNION " +
                                                  "SELECT 2 AS itype, SupplierID, RecipeID AS ItemID FROM SuppliersRecipes WHERE SupplierID = @ID";
                                cmd.Parameters.AddWithValue("@ID", supplierId);

                                var reader = cmd.ExecuteReader();
                                while (reader.Read())
                                {
                                    // Column 0 is cast straight to PairingTypes, so the itype
                                    // literals above must equal that enum's numeric values. Column
                                    // 1 is resolved through GetSupplier for every row, and column
                                    // 2 becomes ItemID.
                                    items.Add(new SuppliedItem
                                                      {
                                                          Supplier = GetSupplier(reader.GetString(1)),
                                                          ItemType = (PairingTypes)reader.GetInt32(0),
                                                          ItemID = reader.GetString(2)
                                                      });
                                }
                            }
                        });
            return items;
        }

        // from SqLiteDal.Wines.cs
        /// <summary>
        /// Retrieves all Wines.
        /// </summary>
        /// <returns>A list of all Wine objects.</returns>
        public List<IWine> GetWines()
        {
            // Returns every row of Wines as IWine objects, in whatever order the query yields
            // them.
            var wines = new List<IWine>();

            Execute(conn =>
            {
                // The query text, the list to fill and GetWine are handed to
                // SqLiteDbPopulater.PopulateCollection on the connection Execute supplies. The
                // list is returned after Execute finishes with it.
                SqLiteDbPopulater.PopulateCollection<IWine>(
                    wines,
                    conn,
                    "SELECT * FROM Wines",
                    GetWine);

            });

            return wines;
        }

        // from SqLiteDal.RegionsFavoritesLayouts.cs
        public ICellarLayout GetCellarLayoutContents(string locationId)
        {
            // Loads the cellar layout that holds a location's cells and puts each stored wine into
            // its cell as Contents. Returns null when the location has no rows.
            ICellarLayout layout = null;
            Execute(conn =>
            {
                using (var comm = conn.CreateCommand())
                {
                    // Each row gives the owning layout, the wine and the cell. LocationID is
                    // unqualified, so it resolves against whichever joined table has that column.
                    comm.CommandText = @"SELECT CC.LayoutID, WineID, C.CellID
                    FROM CellarContents AS C
                    JOIN CellarCells AS CC ON C.CellID = CC.CellID
                    WHERE LocationID = @LocationID";

                    comm.Parameters.AddWithValue("@LocationID", locationId);

                    var reader = comm.ExecuteReader();
                    // layoutId holds the id of the layout loaded last. GetCellarLayoutByID runs
                    // again only when a row's layout differs from the previous row's. If the rows
                    // cover more than one layout, layout ends up as the one loaded last.
                    string layoutId = null;

                    while (reader.Read())
                    {
                        try
                        {
                            if (layoutId != (string) reader[0])
                            {
                                layoutId = Convert.ToString(reader[0]);
                                layout = GetCellarLayoutByID(conn, layoutId);
                            }

                            var wineId = Convert.ToString(reader[1]);
                            // First throws when the loaded layout has no cell with the row's
                            // CellID. That exception, like any from GetWine or the cast above, is
                            // caught below, so the row is skipped and later rows still load. Each
                            // GetWine call gets a new command from the same connection.
                            layout.Cells.First(cell => cell.CellID == Convert.ToString(reader[2])).Contents = GetWine(wineId, conn.CreateCommand());
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(string.Format("Error loading Cellar Layout Contents: {0}", ex.Message));
                        }
                    }
                    reader.Close();
                }
               
            });
            // layout is only assigned inside the loop, so it is null unless at least one row
            // reached GetCellarLayoutByID.
            return layout;
        }

        // from SqLiteDal.SchemaQueries.cs
        /// <summary>
        /// Merges the items of another data source into this one.
        /// </summary>
        /// <param name="newDal"></param>
        /// <param name="dbFileUpdated"></param>
        public void MergeFrom(IDalBase newDal, out bool dbFileUpdated, bool updateLastModified = false)
        {
            // dbFileUpdated is an out parameter, so it must be set first. It stays false when
            // newDal is null, in which case nothing is merged.
            dbFileUpdated = false;
            if (newDal != null)
            {
                // Only the item-image block depends on base.IsMerged; every block after it runs
                // whenever newDal is not null. The images collected by the callback are added only
                // when there is at least one.
                if (base.IsMerged)
                {                    
                    dbFileUpdated = true;
                    var mergedItems = new List<ItemImage>();
                    MergeItems(ItemImages, newDal.ItemImages, (itm, otherItem) => { mergedItems.Add(itm); });
                    if (mergedItems.Count() > 0)
                        Add(mergedItems);
                }

                // Combined with the block above, the out value is true exactly when IsMerged is
                // true. It does not reflect whether the later blocks add anything.
                dbFileUpdated = dbFileUpdated || base.IsMerged;

                {
                    // Each braced block has its own scope, which lets later blocks reuse names
                    // such as mergedItems and merged. Every block follows the same shape:
                    // MergeItems calls back with pairs of items, the callback picks one, and the
                    // picks are unioned with MergeItems' result and passed to Add.
                    List<IWine> thisWines = Wines;
                    List<IWine> newWines = newDal.Wines;
                    var mergedItems = new List<IWine>();
                    var mergedWines = MergeItems(thisWines,
                               newWines,
                               (itm, otherItem) =>
                               {

                                   // The comparison is strictly greater, so on equal LastModified
                                   // the second argument wins. Example: values 5 and 3 keep the
                                   // first, 3 and 3 keep the second.
                                   if (itm.LastModified > otherItem.LastModified)
                                   {
                                       mergedItems.Add(itm);
                                   }
                                   else
                                   {
                                       mergedItems.Add(otherItem);
                                   }
                               }) ?? new List<IWine>();

                    // The ?? above turns a null MergeItems result into an empty list, so Union
                    // always has a source. Union uses the default equality comparer, so an item in
                    // both sequences reaches Add once.
                    var winesToAdd = mergedWines.Union(mergedItems);
                    Add(winesToAdd);
                }

                {
                    IEnumerable<IWineRegion> thisRegions = Regions;
                    IEnumerable<IWineRegion> newRegions = newDal.Regions;
                    var mergedItems = new List<IWineRegion>();
                    IEnumerable<IWineRegion> mergedRegions = MergeItems(thisRegions,
                               newRegions,
                               (itm, otherItem) =>
                               {
                                   // Regions always keep the callback's second argument. Bottles,
                                   // layouts, locations and glasses below always keep the first.
                                   mergedItems.Add(otherItem);
                               }) ?? new List<IWineRegion>();

                    Add(mergedRegions.Union(mergedItems));
                }

                {
                    IEnumerable<IWineBottle> thisBottles = Bottles;
                    IEnumerable<IWineBottle> newBottles = newDal.Bottles;
                    var mergedItems = new List<IWineBottle>();
                    IEnumerable<IWineBottle> mergedBottles = MergeItems(thisBottles,
                               newBottles,
                               (itm, otherItem) =>
                               {
                                   // Bottles keep the first argument no matter which item changed
                                   // later.
                                   mergedItems.Add(itm);
                               }) ?? new List<IWineBottle>();

                    Add(mergedBottles.Union(mergedItems));
                }

                {
                    IEnumerable<ICellarLayout> thisLayouts = CellarLayouts;
                    IEnumerable<ICellarLayout> newLayouts = newDal.CellarLayouts;
                    var mergedItems = new List<ICellarLayout>();
                    IEnumerable<ICellarLayout> mergedLayouts = MergeItems(thisLayouts,
                               newLayouts,
                               (itm, otherItem) =>
                               {
                                   // Layouts use the same keep-first choice as bottles.
                                   mergedItems.Add(itm);
                               }) ?? new List<ICellarLayout>();

                    Add(mergedLayouts.Union(mergedItems));
                }

                {
                    IEnumerable<ICellarLocation> thisLocations = Locations;
                    IEnumerable<ICellarLocation> newLocations = newDal.Locations;
                    var mergedItems = new List<ICellarLocation>();
                    IEnumerable<ICellarLocation> mergedLocations = MergeItems(thisLocations,
                               newLocations,
                               (itm, otherItem) =>
                               {
                                   // Locations use the same keep-first choice.
                                   mergedItems.Add(itm);
                               }) ?? new List<ICellarLocation>();

                    Add(mergedLocations.Union(mergedItems));
                }

                {
                    IEnumerable<IGlass> thisGlasses = Glasses;
                    IEnumerable<IGlass> newGlasses = newDal.Glasses;
                    var mergedItems = new List<IGlass>();
                    IEnumerable<IGlass> mergedGlasses = MergeItems(thisGlasses,
                               newGlasses,
                               (itm, otherItem) =>
                               {
                                   // Glasses use the same keep-first choice.
                                   mergedItems.Add(itm);
                               }) ?? new List<IGlass>();

                    Add(mergedGlasses.Union(mergedItems));
                }

                {
                    List<IRecipe> thisRecipes = Recipes;
                    List<IRecipe> newRecipes = newDal.Recipes;
                    var mergedRecipes = new List<IRecipe>();
                    var newRecipesMerged = MergeItems(thisRecipes,
                               newRecipes,
                               (recipe, otherRecipe) =>
                               {

                                   // Recipes use the same newer-LastModified rule as wines, with
                                   // ties again going to the second argument.
                                   if (recipe.LastModified > otherRecipe.LastModified)
                                   {
                                       mergedRecipes.Add(recipe);
                                   }
                                   else
                                   {
                                       mergedRecipes.Add(otherRecipe);
                                   }
                               }) ?? new List<IRecipe>();

                    var recipesToAdd = newRecipesMerged.Union(mergedRecipes);
                    // Recipes, RDAs, mixed drinks and favorites call Add only when the union holds
                    // at least one item; Count() enumerates the union to find out. The other
                    // blocks call Add even with an empty sequence.
                    if(recipesToAdd.Count()>0)
                        base.Add(recipesToAdd);
                }

                {
                    IEnumerable<IShoppingList> thisShoppingLists = ShoppingLists;
                    IEnumerable<IShoppingList> newShoppingLists = newDal.ShoppingLists;
                    var merged = new List<IShoppingList>();
                    IEnumerable<IShoppingList> mergedShoppingLists = MergeItems(thisShoppingLists,
                               newShoppingLists,
                               (list, otherList) =>
                               {

                                   // Shopping lists keep whichever of the pair has the later
                                   // LastModified, and ties go to the second argument.
                                   if (list.LastModified > otherList.LastModified)
                                   {
                                       merged.Add(list);
                                   }
                                   else
                                   {
                                       merged.Add(otherList);
                                   }
                               }) ?? new List<IShoppingList>();

                    Add(mergedShoppingLists.Union(merged));
                }

                {
                    IEnumerable<string> thisGroceryLists = GroceryLists;
                    IEnumerable<string> newGroceryLists = newDal.GroceryLists;
                    var merged = new List<string>();
                    // Grocery lists are plain strings, so the Union below compares them by text
                    // and passes each distinct name to Add once.
                    IEnumerable<string> mergedGroceryLists = MergeItems(thisGroceryLists,
                               newGroceryLists,
                               (list, otherList) =>
                               {
                                   merged.Add(list);
                               }) ?? new List<string>();

                    Add(mergedGroceryLists.Union(merged));
                }

                {
                    IEnumerable<IRecipeCategory> thisCategories = Categories;
                    IEnumerable<IRecipeCategory> newCategories = newDal.Categories;
                    var merged = new List<IRecipeCategory>();
                    // Categories keep the first argument of each pair, as do planned meals and
                    // definitions below.
                    IEnumerable<IRecipeCategory> mergedCategories = MergeItems(thisCategories,
                               newCategories,
                               (list, otherList) =>
                               {
                                   merged.Add(list);
                               }) ?? new List<IRecipeCategory>();

                    Add(mergedCategories.Union(merged));
                }

                {
                    IEnumerable<IPlannedMeal> thisMeals = PlannedMeals;
                    IEnumerable<IPlannedMeal> newMeals = newDal.PlannedMeals;
                    var merged = new List<IPlannedMeal>();
                    IEnumerable<IPlannedMeal> mergedMeals = MergeItems(thisMeals,
                               newMeals,
                               (list, otherList) =>
                               {

                                   // The second planned meal of each pair is dropped.
                                   merged.Add(list);

                               }) ?? new List<IPlannedMeal>();

                    Add(mergedMeals.Union(merged));
                }

                {
                    IEnumerable<IDefinition> thisItems = DefinedItems;
                    IEnumerable<IDefinition> newItems = newDal.DefinedItems;
                    var merged = new List<IDefinition>();
                    IEnumerable<IDefinition> mergedDefinitions = MergeItems(thisItems,
                               newItems,
                               (list, otherList) =>
                               {
                                   // Definitions keep the first argument.
                                   merged.Add(list);
                               }) ?? new List<IDefinition>();

                    Add(mergedDefinitions.Union(merged));
                }

                {
                    IEnumerable<ISubstitution> thisSubstitutions = Substitutions;
                    IEnumerable<ISubstitution> newSubstitutions = newDal.Substitutions;
                    var mergedSubstitutions = new List<ISubstitution>();
                    var newSubstitutionsMerged = MergeItems(thisSubstitutions,
                                newSubstitutions,
                               (substitution, otherSubstitution) =>
                               {
                                   // Substitutions keep the first argument of each pair.
                                   mergedSubstitutions.Add(substitution);
                               }) ?? new List<ISubstitution>();

                    var substitutionsToAdd = newSubstitutionsMerged.Union(mergedSubstitutions);
                    Add(substitutionsToAdd);
                }

                {
                    IEnumerable<CommonFoodServing> thisServings = CommonFoodServings;
                    IEnumerable<CommonFoodServing> newServings = newDal.CommonFoodServings;
                    var mergedItems = new List<CommonFoodServing>();
                    IEnumerable<CommonFoodServing> mergedServings = MergeItems(thisServings,
                                newServings,
                               (substitution, otherSubstitution) =>
                               {
                                   // Servings keep the first argument. The callback parameters
                                   // here and in the blocks below are named substitution, but they
                                   // hold items of each block's own type.
                                   mergedItems.Add(substitution);
                               }) ?? new List<CommonFoodServing>();

                    Add(mergedServings.Union(mergedItems));
                }

                {
                    IEnumerable<CommonFood> thisFoods = CommonFoods;
                    IEnumerable<CommonFood> newFoods = newDal.CommonFoods;
                    var mergedItems = new List<CommonFood>();
                    IEnumerable<CommonFood> mergedFoods = MergeItems(thisFoods,
                                newFoods,
                                (substitution, otherSubstitution) =>
                                {
                                    // The food with more Servings wins, and equal counts take the
                                    // second argument. Example: 3 servings against 2 keeps the
                                    // first; 2 against 2 keeps the second.
                                    var winner = substitution.Servings.Count > otherSubstitution.Servings.Count ? substitution : otherSubstitution;
                                    mergedItems.Add(winner);
                                }) ?? new List<CommonFood>();

                    var foodsToAdd = mergedFoods.Union(mergedItems);
                    Add(foodsToAdd);
                }

                {
                    IEnumerable<RDA> thisRDAs = RDAs;
                    IEnumerable<RDA> newRDAs = newDal.RDAs;
                    var mergedItems = new List<RDA>();
                    IEnumerable<RDA> mergedRDAs = MergeItems(thisRDAs,
                                newRDAs,
                                (substitution, otherSubstitution) =>
                                {
                                    // RDAs keep the first argument, and Add runs only for a
                                    // non-empty union.
                                    mergedItems.Add(substitution);
                                }) ?? new List<RDA>();

                    var rdasToAdd = mergedRDAs.Union(mergedItems);
                    if(rdasToAdd.Count()>0)
                        Add(rdasToAdd);
                }

                {
                    IEnumerable<IMixedDrink> thisDrinks = MixedDrinks;
                    IEnumerable<IMixedDrink> newDrinks = newDal.MixedDrinks;
                    var mergedItems = new List<IMixedDrink>();
                    IEnumerable<IMixedDrink> mergedDrinks = MergeItems(thisDrinks,
                                newDrinks,
                                (substitution, otherSubstitution) =>
                                {
                                    // Mixed drinks keep the first argument; like RDAs, they are
                                    // added only when the union is non-empty.
                                    mergedItems.Add(substitution);
                                }) ?? new List<IMixedDrink>();

                    var drinksToAdd = mergedDrinks.Union(mergedItems);
                    if(drinksToAdd.Count()>0)
                        Add(drinksToAdd);
                }

                {
                    IEnumerable<FavoriteItem> thisFaves = Favorites;
                    IEnumerable<FavoriteItem> newFaves = newDal.Favorites;
                    var mergedItems = new List<FavoriteItem>();
                    IEnumerable<FavoriteItem> mergedFaves = MergeItems(thisFaves,
                                newFaves,
                                (substitution, otherSubstitution) =>
                                {
                                    // Favorites keep the first argument and are added only when
                                    // the union has at least one item.
                                    mergedItems.Add(substitution);
                                }) ?? new List<FavoriteItem>();

                    var favesToAdd = mergedFaves.Union(mergedItems);
                    if(favesToAdd.Count()>0)
                        Add(favesToAdd);
                }
            }
        }
    }
}
