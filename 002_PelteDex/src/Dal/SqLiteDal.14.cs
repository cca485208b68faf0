using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using PelteDex.Shared;
using PelteDex.Core;

namespace PelteDex.DAL
{
    public partial class SqLiteDal : ADONETBase, IDalBase
    {

        #region Wines

        public List<IWine> Wines
        {
            get
            {
                var wines = new List<IWine>();
                RunCommand(conn =>
                                {
                                    using (SQLiteCommand cmd = conn.CreateCommand())
                                    {
                                        cmd.CommandText = "SELECT * FROM Wines ORDER BY Name";
                                        SQLiteDataReader reader = cmd.ExecuteReader();
                                        while (reader.Read())
                                        {
                                            try
                                            {
                                                wines.Add(GetWine(reader));
                                            }
                                            catch (Exception ex)
                                            {
                                                Console.WriteLine(string.Format("Error loading Wine: {0}", ex.Message));
                                            }
                                        }
                                        reader.Close();
                                    }

                                    //load regions individually.
                                    using (SQLiteCommand cmd = conn.CreateCommand())
                                    {
                                        cmd.CommandText = " SELECT * FROM WineRegions r WHERE RegionID = @RegionID ";

                                        cmd.Parameters.AddWithValue("@RegionID", string.Empty);
                                        SQLiteDataReader reader = null;
                                        foreach (var wine in wines)
                                        {
                                            if (wine.Region != null && !string.IsNullOrWhiteSpace(wine.Region.RegionID))
                                            {
                                                cmd.Parameters["@RegionID"].Value = wine.Region.RegionID;
                                                reader = cmd.ExecuteReader();
                                                if (reader.Read())
                                                {
                                                    try
                                                    {
                                                        wine.Region = GetRegion(reader);
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }
                                                }
                                                reader.Close();
                                            }
                                        }
                                    }

                                    SQLiteCommand wineImageCmd = conn.CreateCommand();
                                    try
                                    {
                                        wineImageCmd.CommandText = "SELECT * FROM WineImages WHERE WineID = @WineID";
                                        wineImageCmd.Parameters.AddWithValue("@WineID", string.Empty);
                                        SQLiteDataReader reader = null;
                                        foreach (var wine in wines)
                                        {
                                            try
                                            {
                                                wineImageCmd.Parameters["@WineID"].Value = wine.WineID;
                                                reader = wineImageCmd.ExecuteReader();
                                                while (reader.Read())
                                                {
                                                    wine.Images.Add(GetWineImage(reader));
                                                }
                                            }                                               
                                            catch
                                            {
                                                Console.WriteLine(string.Format("Error loading images for wine {0}", wine.Name));
                                            }
                                            finally
                                            {
                                                if(reader != null && !(reader.IsClosed))
                                                {
                                                    try
                                                    {
                                                        reader.Close();
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }

                                            }
                                        }
                                    }
                                    finally
                                    {
                                        if (wineImageCmd != null)
                                            wineImageCmd.Dispose();
                                    }

                                    SQLiteCommand categoryCmd = conn.CreateCommand();
                                    try
                                    {
                                        categoryCmd.CommandText = "SELECT * FROM RecipeCategories rc LEFT JOIN Categories c ON rc.CategoryID = c.CategoryID WHERE RecipeID = @WineID ORDER BY Name";
                                        categoryCmd.Parameters.AddWithValue("@WineID", string.Empty);
                                        SQLiteDataReader categoryReader = null;
                                        foreach (var wine in wines)
                                        {
                                            categoryCmd.Parameters["@WineID"].Value = wine.WineID;
                                            categoryReader = categoryCmd.ExecuteReader();
                                            while (categoryReader.Read())
                                            {
                                                try
                                                {
                                                    IRecipeCategory category = GetCategory(categoryReader);
                                                    wine.Categories.Add(new AssignedRecipeCategoryBase(category) { IsSelected = true, RecipeID = wine.WineID });
                                                }
                                                catch (Exception)
                                                {
                                                }
                                            }
                                            categoryReader.Close();
                                        }
                                    }
                                    finally
                                    {
                                        if (categoryCmd != null)
                                            categoryCmd.Dispose();
                                    }
                                });

                return wines;
            }
        }


        #endregion

        #region CellarLocations

        public void GetCellarLocationContentsByID(string locationId)
        {
            ICellarLayout layout = null;
            RunCommand(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT LayoutID FROM CellarLocations WHERE LocationID = @LocationID";
                    cmd.Parameters.AddWithValue("@LocationID", locationId);
                    var layoutID = Convert.ToString(cmd.ExecuteScalar());

                    layout = GetCellarLayoutByID(conn, layoutID);
                }

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT w.*, b.*, cc.* FROM CellarCells cc LEFT JOIN CellarContents c ON c.CellID = cc.CellID " +
                                      "LEFT JOIN WineBottles b ON cc.BottleType = b.BottleID LEFT JOIN Wines w ON c.WineID = w.WineID " +
                                      "WHERE c.LocationID = @LocationID AND c.CellID = @CellID";
                    cmd.Parameters.AddWithValue("@LocationID", locationId);
                    cmd.Parameters.AddWithValue("@CellID", string.Empty);
                    if (layout != null)
                    {
                        foreach (var cell in layout.Cells)
                        {
                            cmd.Parameters["@CellID"].Value = cell.CellID;
                            SQLiteDataReader reader = cmd.ExecuteReader();
                            if (reader.Read())
                            {
                                try
                                {
                                    cell.BottleType = GetWineBottle(reader);
                                    var wineId = Convert.ToString(reader["WineID"]);

                                    //if there's no wine ID, this must be an empty cell.
                                    //in which case, don't attempt to load a wine.
                                    if (!string.IsNullOrWhiteSpace(wineId))
                                    {
                                        cell.Contents = GetWine(reader);
                                        cell.Contents.Images = GetWineImages(conn, cell.Contents.WineID);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(string.Format("Error loading cellar cell/bottle type: {0}", ex.Message));
                                }
                            }
                            reader.Close();
                        }
                    }
                }
            });
        }

        #endregion

        #region Suppliers

        public List<ISupplier> Suppliers
        {
            get
            {
                var Suppliers = new List<ISupplier>();
                RunCommand(conn =>
                    {
                        using (SQLiteCommand cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = "SELECT * FROM Suppliers";
                            SQLiteDataReader reader = cmd.ExecuteReader();
                            while (reader.Read())
                            {
                                try
                                {
                                    Suppliers.Add(GetSupplier(reader));
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(string.Format("Error loading Supplier: {0}", ex.Message));
                                }
                            }
                            reader.Close();
                        }

                    });

                return Suppliers;
            }
        }

        public List<ISupplier> GetItemSuppliers(string itemId, PairingTypes itemType)
        {
            var items = new List<ISupplier>();

            RunCommand(conn =>
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT * FROM Suppliers WHERE SupplierID IN (SELECT SupplierID FROM SuppliedItems WHERE ItemID = @ItemID AND ItemType = @ItemType)";
                        cmd.Parameters.AddWithValue("@ItemID", itemId);
                        cmd.Parameters.AddWithValue("@ItemType", itemType);
                        SQLiteDataReader reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            try
                            {
                                items.Add(GetSupplier(reader));
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(string.Format("Error loading supplier: {0}", ex.Message));
                            }
                        }
                        reader.Close();
                    }
                });

            return items;
        }

        /// <summary>
        /// Gets items sold by a supplier.
        /// </summary>
        /// <param name="supplierId"></param>
        /// <returns></returns>
        public List<ISuppliedItem> GetSupplierItems(string supplierId)
        {
            var items = new List<ISuppliedItem>();

            RunCommand(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT r.*, (SELECT COUNT(ItemID) FROM Favorites f WHERE f.ItemID = r.RecipeID AND ItemType = @recipeItemType) >0 as IsFavorite FROM Recipes r WHERE RecipeID IN (SELECT ItemID FROM SuppliedItems WHERE SupplierID = @SupplierID AND ItemType = @recipeItemType)";
                    cmd.Parameters.AddWithValue("@SupplierID", supplierId);
                    cmd.Parameters.AddWithValue("@recipeItemType", PairingTypes.Recipe);
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        try
                        {
                            items.Add(GetRecipe(reader));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(string.Format("Error loading item: {0}", ex.Message));
                        }
                    }
                    reader.Close();
                }

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT w.*, (SELECT COUNT(ItemID) FROM Favorites f WHERE f.ItemID = w.WineID AND ItemType = @wineItemType) >0 as IsFavorite FROM Wines w WHERE WineID IN (SELECT ItemID FROM SuppliedItems WHERE SupplierID = @SupplierID AND ItemType = @wineItemType)";
                    cmd.Parameters.AddWithValue("@SupplierID", supplierId);
                    cmd.Parameters.AddWithValue("@wineItemType", PairingTypes.Wine);
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        try
                        {
                            items.Add(GetWine(reader));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(string.Format("Error loading item: {0}", ex.Message));
                        }
                    }
                    reader.Close();
                }
            });

            return items;
        }

        #endregion

        /// <summary>
        /// Merges the items of another data source into this one.
        /// </summary>
        /// <param name="newDal"></param>
        /// <param name="dbFileUpdated"></param>
        public void MergeFrom(IDalBase newDal, out bool dbFileUpdated, bool updateLastModified = false)
        {
            dbFileUpdated = false;
            if (newDal != null)
            {
                if (base.IsMerged)
                {                    
                    dbFileUpdated = true;
                    var mergedItems = new List<ItemImage>();
                    MergeItems(ItemImages, newDal.ItemImages, (itm, otherItem) => { mergedItems.Add(itm); });
                    if (mergedItems.Count() > 0)
                        Add(mergedItems);
                }

                dbFileUpdated = dbFileUpdated || base.IsMerged;

                {
                    List<IWine> thisWines = Wines;
                    List<IWine> newWines = newDal.Wines;
                    var mergedItems = new List<IWine>();
                    var mergedWines = MergeItems(thisWines,
                               newWines,
                               (itm, otherItem) =>
                               {

                                   if (itm.LastModified > otherItem.LastModified)
                                   {
                                       mergedItems.Add(itm);
                                   }
                                   else
                                   {
                                       mergedItems.Add(otherItem);
                                   }
                               }) ?? new List<IWine>();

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
