/*
 * Loads wines, the contents of a cellar location's layout, suppliers and the items a supplier
 * sells from SQLite tables into domain objects. Each public member does its work inside one
 * Execute callback that receives a connection, fills a local captured by the lambda, and returns
 * it once Execute is done. Rows that fail to map are logged to the console or dropped silently,
 * and loading goes on, so callers can get a partial list. GetWines and GetCellarLayoutContents
 * first read a main row set and then run one parameterized query per item, reusing a single
 * command whose parameter value is swapped on each pass.
 */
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

        /// <summary>
        /// Builds all wines ordered by name in four passes over one connection: base rows, then
        /// regions, images and categories. The first reader is closed before the later passes
        /// begin, and each later pass loops over the finished list.
        /// </summary>
        public List<IWine> GetWines()
        {
            {
                // Captured by the Execute lambda and filled inside it; it is returned only after
                // every pass has finished.
                var wines = new List<IWine>();
                Execute(conn =>
                                {
                                    using (SQLiteCommand cmd = conn.CreateCommand())
                                    {
                                        cmd.CommandText = "SELECT * FROM Wines ORDER BY Name";
                                        SQLiteDataReader reader = cmd.ExecuteReader();
                                        while (reader.Read())
                                        {
                                            try
                                            {
                                                // A row that GetWine cannot map is logged and
                                                // skipped, so the list can hold fewer wines than the
                                                // table has rows.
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

                                        // The parameter is added once with a placeholder and only
                                        // its Value changes for each wine, so one prepared command
                                        // serves the whole loop.
                                        cmd.Parameters.AddWithValue("@RegionID", string.Empty);
                                        SQLiteDataReader reader = null;
                                        foreach (var wine in wines)
                                        {
                                            // Wines with no region object, or with a blank
                                            // RegionID, keep whatever Region GetWine gave them and
                                            // cause no query.
                                            if (wine.Region != null && !string.IsNullOrWhiteSpace(wine.Region.RegionID))
                                            {
                                                cmd.Parameters["@RegionID"].Value = wine.Region.RegionID;
                                                reader = cmd.ExecuteReader();
                                                // Only the first matching row is used; if none
                                                // matches, or GetRegion throws, the region GetWine
                                                // set stays in place.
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

                                    // Disposed in the finally block below rather than by a using
                                    // block, so it is released even when the loop throws.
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
                                                // Same reuse pattern as the region pass: one
                                                // command, with WineID rebound for each wine.
                                                wineImageCmd.Parameters["@WineID"].Value = wine.WineID;
                                                reader = wineImageCmd.ExecuteReader();
                                                while (reader.Read())
                                                {
                                                    // Images are appended to the wine's existing Images
                                                    // collection rather than replacing it.
                                                    wine.Images.Add(GetWineImage(reader));
                                                }
                                            }                                               
                                            catch
                                            {
                                                // A failure is reported by wine name and ends image
                                                // loading for that wine only; the loop moves on to
                                                // the next wine.
                                                Console.WriteLine(string.Format("Error loading images for wine {0}", wine.Name));
                                            }
                                            finally
                                            {
                                                // The reader variable outlives each iteration, so it
                                                // is closed here whenever an exception left it open,
                                                // before the command runs again for the next wine.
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
                                        // Categories come from the RecipeCategories link table,
                                        // with RecipeID compared to the wine's ID, so wines share
                                        // the recipe category links.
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
                                                    // Each category is wrapped as already selected and
                                                    // tagged with the wine's ID; a row that fails to map
                                                    // is dropped without any message.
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

        /// <summary>
        /// Finds the layout assigned to a location, then fills each of its cells with the wine
        /// stored there. The layout lookup has to come first because the cell loop iterates over
        /// layout.Cells.
        /// </summary>
        public ICellarLayout GetCellarLayoutContents(string locationId)
        {
            ICellarLayout layout = null;
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT LayoutID FROM CellarLocations WHERE LocationID = @LocationID";
                    cmd.Parameters.AddWithValue("@LocationID", locationId);
                    // If no CellarLocations row matches, ExecuteScalar yields null and
                    // Convert.ToString turns it into an empty string, which is then passed on as
                    // the layout ID.
                    var layoutID = Convert.ToString(cmd.ExecuteScalar());

                    // The open connection is passed in, so the layout is read on the same
                    // connection as the cell queries.
                    layout = GetCellarLayoutByID(conn, layoutID);
                }

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // The WHERE clause filters on the LEFT JOINed CellarContents columns, so a
                    // cell with no contents row for this location returns no row at all and keeps
                    // its Contents unchanged.
                    cmd.CommandText = "SELECT w.*, b.*, cc.* FROM CellarCells cc LEFT JOIN CellarContents c ON c.CellID = cc.CellID " +
                                      "LEFT JOIN WineBottles b ON cc.BottleType = b.BottleID LEFT JOIN Wines w ON c.WineID = w.WineID " +
                                      "WHERE c.LocationID = @LocationID AND c.CellID = @CellID";
                    cmd.Parameters.AddWithValue("@LocationID", locationId);
                    // Placeholder value; it is replaced with each cell's ID inside the loop.
                    cmd.Parameters.AddWithValue("@CellID", string.Empty);
                    // When no layout is found, no cells are queried and null is returned.
                    if (layout != null)
                    {
                        foreach (var cell in layout.Cells)
                        {
                            cmd.Parameters["@CellID"].Value = cell.CellID;
                            SQLiteDataReader reader = cmd.ExecuteReader();
                            // Only the first row for a cell is used.
                            if (reader.Read())
                            {
                                try
                                {
                                    // A joined row with no matching wine gives a null WineID,
                                    // which Convert.ToString turns into an empty string, so the
                                    // check below treats it as empty.
                                    var wineId = Convert.ToString(reader["WineID"]);

                                    //if there's no wine ID, this must be an empty cell.
                                    //in which case, don't attempt to load a wine.
                                    if (!string.IsNullOrWhiteSpace(wineId))
                                    {
                                        cell.Contents = GetWine(reader);
                                        // Images are fetched with a separate query on the same
                                        // connection and replace the Images that GetWine set.
                                        cell.Contents.Images = GetWineImages(conn, cell.Contents.WineID);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A mapping failure is logged and the cell is left as it was,
                                    // and the loop continues with the next cell.
                                    Console.WriteLine(string.Format("Error loading cellar cell/bottle type: {0}", ex.Message));
                                }
                            }
                            reader.Close();
                        }
                    }
                }
            });

            return layout;
        }

        #endregion

        #region Suppliers

        /// <summary>
        /// Runs a fresh query every time it is read and returns a new list of all suppliers, in no
        /// set order since there is no ORDER BY.
        /// </summary>
        public List<ISupplier> Suppliers
        {
            get
            {
                var Suppliers = new List<ISupplier>();
                Execute(conn =>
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

        /// <summary>
        /// Returns suppliers linked to one item through SuppliedItems; the IN subquery means a
        /// supplier appears once even if several link rows match.
        /// </summary>
        public List<ISupplier> GetSuppliers(string itemId, PairingTypes itemType)
        {
            var items = new List<ISupplier>();

            Execute(conn =>
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "SELECT * FROM Suppliers WHERE SupplierID IN (SELECT SupplierID FROM SuppliedItems WHERE ItemID = @ItemID AND ItemType = @ItemType)";
                        cmd.Parameters.AddWithValue("@ItemID", itemId);
                        // The item type is bound as the PairingTypes value itself, so matching
                        // depends on how ItemType values were written to SuppliedItems.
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
        public List<ISuppliedItem> GetSuppliedItems(string supplierId)
        {
            // Collects recipes first and then wines, both as ISuppliedItem; the two groups are not
            // sorted together.
            var items = new List<ISuppliedItem>();

            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // IsFavorite is the comparison COUNT > 0, so it is 1 when any Favorites row
                    // has this item ID and type and 0 otherwise; for example, two matching
                    // favorites give COUNT 2 and IsFavorite 1. The @recipeItemType parameter is
                    // used twice in the statement.
                    cmd.CommandText = "SELECT r.*, (SELECT COUNT(ItemID) FROM Favorites f WHERE f.ItemID = r.RecipeID AND ItemType = @recipeItemType) >0 as IsFavorite FROM Recipes r WHERE RecipeID IN (SELECT ItemID FROM SuppliedItems WHERE SupplierID = @SupplierID AND ItemType = @recipeItemType)";
                    cmd.Parameters.AddWithValue("@SupplierID", supplierId);
                    cmd.Parameters.AddWithValue("@recipeItemType", PairingTypes.Recipe);
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        try
                        {
                            // A row that fails to map is logged and skipped; the remaining recipes
                            // still load.
                            items.Add(GetRecipe(reader));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(string.Format("Error loading item: {0}", ex.Message));
                        }
                    }
                    reader.Close();
                }

                // A separate command with its own parameters runs the same query shape against
                // Wines, with the wine item type.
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
                            // Wines are added to the same list after all recipes.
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

            // Returned after both queries have run inside Execute.
            return items;
        }

        #endregion

    }
}
