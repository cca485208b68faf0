/*
 * Stores and reads wines in a SQLite database through the Execute helper. It covers the wine row
 * itself plus its category assignments, pairings, supplier links, images and cellar locations, and
 * it also lists countries. EditWine updates the row and then deletes and reinserts each child
 * collection inside one transaction, collecting per-item failures and throwing them together only
 * after the commit. GetWine reads the row, images and region through one shared command, then
 * attaches categories, pairings and suppliers. The delete methods funnel into DeleteWines over
 * IDs, which clears a wine's rows from each related table in a single transaction.
 */
using PelteDex.Shared;
using System;
using System.Collections.Generic;
using Galrador.Exceptions;
using System.Linq;
using System.Text;
using Galrador;

namespace PelteDex.DAL
{
    public partial class SqLiteDal
    {
        #region Wines
        /// <summary>
        /// Edits the details for the given Wine object.
        /// </summary>
        /// <param name="wine"></param>
        public void EditWine(IWine wine)
        {
            // Failures for single categories, pairings, suppliers or images are gathered here
            // instead of aborting the edit, so the remaining items are still written and
            // committed.
            var errors = new List<Exception>();

            Execute(conn =>
            {
                // Everything below shares this transaction; an exception that escapes the per-item
                // catch blocks (for example from the main UPDATE) skips the commit, so none of the
                // edit is applied.
                using (var transaction = conn.BeginTransaction())
                {

                    /*
                     * OK this is pretty gross, but we for efficiency, we need to 
                     * (re)use the command objects that only relate to collections, 
                     * rather than spawning them in for loops every time we need to. 
                     * They are: 
                     * - recipe categories (4; count, lookup, insert and assign)
                     * - pairings (1)
                     * - suppliers (1)
                     */

                    using (var cmdWine = conn.CreateCommand())
                    using (var cmdCategoryCount = conn.CreateCommand())
                    using (var cmdCategoryByName = conn.CreateCommand())
                    using (var cmdCategoryInsert = conn.CreateCommand())
                    using (var cmdCategoryAssignInsert = conn.CreateCommand())
                    using (var cmdPairings = conn.CreateCommand())
                    using (var cmdSuppliers = conn.CreateCommand())
                    {
                        // setup transactions
                        {
                            cmdWine.Transaction = transaction;
                            cmdCategoryCount.Transaction = transaction;
                            cmdCategoryByName.Transaction = transaction;
                            cmdCategoryInsert.Transaction = transaction;
                            cmdCategoryAssignInsert.Transaction = transaction;
                            cmdPairings.Transaction = transaction;
                        }

                        // Every column is rewritten from the object's values, including Created
                        // and LastMod; a WineID with no matching row updates nothing and raises no
                        // error.
                        cmdWine.CommandText = @"UPDATE Wines SET Name= @Name,Style= @Style,Type= @Type,Region= @Region,Country= @Country,Attributes= @Attributes,BestWith= @BestWith,DrinkFrom= @DrinkFrom,DrinkTo= @DrinkTo, Vintage= @Vintage, Rating= @Rating, IsRated= @IsRated, BottleSize= @BottleSize, BottleCost= @BottleCost, 
                                Servings = @Servings,Temperature= @Temperature,HowToServe= @HowToServe, Icon= @Icon, Notes= @Notes, Url= @Url, Created= @Created, LastMod = @LastMod, StockQuantity = @StockQuantity WHERE WineID = @WineID;";

                        cmdWine.Parameters.AddWithValue("@WineID", wine.WineID);
                        cmdWine.Parameters.AddWithValue("@Name", wine.Name);
                        cmdWine.Parameters.AddWithValue("@Style", wine.Style);
                        cmdWine.Parameters.AddWithValue("@Type", wine.Type);
                        cmdWine.Parameters.AddWithValue("@Country", wine.Country);
                        cmdWine.Parameters.AddWithValue("@Attributes", wine.Attributes);
                        cmdWine.Parameters.AddWithValue("@BestWith", wine.BestWith);
                        cmdWine.Parameters.AddWithValue("@DrinkFrom", wine.DrinkFrom);
                        cmdWine.Parameters.AddWithValue("@DrinkTo", wine.DrinkTo);
                        cmdWine.Parameters.AddWithValue("@Vintage", wine.Vintage);
                        cmdWine.Parameters.AddWithValue("@Rating", wine.Rating);
                        cmdWine.Parameters.AddWithValue("@IsRated", wine.IsRated);
                        cmdWine.Parameters.AddWithValue("@BottleSize", wine.BottleSize);
                        cmdWine.Parameters.AddWithValue("@BottleCost", wine.BottleCost);
                        cmdWine.Parameters.AddWithValue("@Servings", wine.Servings);
                        cmdWine.Parameters.AddWithValue("@Temperature", wine.Temperature);
                        cmdWine.Parameters.AddWithValue("@HowToServe", wine.HowToServe);
                        cmdWine.Parameters.AddWithValue("@Icon", wine.Icon);
                        cmdWine.Parameters.AddWithValue("@Notes", wine.Notes);
                        cmdWine.Parameters.AddWithValue("@Created", wine.Created);
                        cmdWine.Parameters.AddWithValue("@LastMod", wine.LastModified);
                        cmdWine.Parameters.AddWithValue("@Url", wine.Url);
                        cmdWine.Parameters.AddWithValue("@StockQuantity", wine.StockQuantity);

                        // A missing region is stored as NULL; otherwise only the region's ID goes
                        // into the column, which GetWine later expands back into a full region.
                        if (wine.Region == null)
                            cmdWine.Parameters.AddWithValue("@Region", DBNull.Value);
                        else
                            cmdWine.Parameters.AddWithValue("@Region", wine.Region.RegionID);

                        cmdWine.ExecuteNonQuery();

                        // The category commands are prepared once here with placeholder values;
                        // the loop below only swaps parameter values before each run.
                        cmdCategoryCount.CommandText = @"SELECT COUNT(CategoryID) FROM Categories WHERE CategoryID = @CategoryID";
                        cmdCategoryCount.Parameters.AddWithValue("@CategoryID", String.Empty);

                        cmdCategoryByName.CommandText = @"SELECT CategoryID FROM Categories WHERE Name = @Name";
                        cmdCategoryByName.Parameters.AddWithValue("@Name", String.Empty);

                        cmdCategoryInsert.CommandText = @"INSERT INTO Categories (CategoryID, Name, ParentID) VALUES (@CategoryID, @Name, @ParentID)";
                        cmdCategoryInsert.Parameters.AddWithValue("@CategoryID", String.Empty);
                        cmdCategoryInsert.Parameters.AddWithValue("@Name", String.Empty);
                        cmdCategoryInsert.Parameters.AddWithValue("@ParentID", String.Empty);

                        cmdCategoryAssignInsert.CommandText = @"INSERT INTO RecipeCategories (RecipeID, CategoryID) VALUES (@WineID, @CategoryID)";
                        cmdCategoryAssignInsert.Parameters.AddWithValue("@WineID", String.Empty);
                        cmdCategoryAssignInsert.Parameters.AddWithValue("@CategoryID", String.Empty);

                        //Clear existing (so we can use the transation we're already in)
                        cmdWine.CommandText = @"DELETE FROM RecipeCategories WHERE RecipeID = @WineID";
                        // cmdWine still carries the @WineID parameter from the update, so the
                        // delete reuses it and the other parameters are simply ignored. Clearing
                        // first makes the categories on the wine the complete set of assignments.
                        cmdWine.ExecuteNonQuery();
                        cmdCategoryAssignInsert.Parameters["@WineID"].Value = wine.WineID;

                        // Worked case: for a category named 'Dessert' with no row of that name,
                        // ExecuteScalar returns null and Convert.ToString turns it into an empty
                        // string, so the code checks whether the category's own ID exists, inserts
                        // it under that ID only if the count is zero, and then assigns it.
                        foreach (IRecipeCategory category in wine.Categories)
                        {
                            // Blank or whitespace names are skipped entirely: they are neither
                            // created nor assigned.
                            if (String.IsNullOrWhiteSpace(category.Name))
                                continue;

                            try
                            {
                                cmdCategoryByName.Parameters["@Name"].Value = category.Name;
                                var catId = Convert.ToString(cmdCategoryByName.ExecuteScalar());
                                // A name match wins over the object's ID: the existing row's ID is
                                // written back onto the caller's category object, so categories
                                // with the same name end up assigned by one shared ID.
                                if (!String.IsNullOrEmpty(catId))
                                {
                                    // found a matching category; just use that
                                    category.CategoryID = catId;
                                }
                                else
                                {
                                    cmdCategoryCount.Parameters["@CategoryID"].Value = category.CategoryID;
                                    var categoryCount = Convert.ToInt32(cmdCategoryCount.ExecuteScalar());
                                    if (categoryCount <= 0)
                                    {
                                        cmdCategoryInsert.Parameters["@CategoryID"].Value = category.CategoryID;
                                        cmdCategoryInsert.Parameters["@Name"].Value = category.Name;
                                        cmdCategoryInsert.Parameters["@ParentID"].Value = category.ParentID;
                                        cmdCategoryInsert.ExecuteNonQuery();
                                    }
                                }

                                // The assignment table's RecipeID column receives the wine's ID,
                                // matching the delete above.
                                cmdCategoryAssignInsert.Parameters["@CategoryID"].Value = category.CategoryID;
                                cmdCategoryAssignInsert.ExecuteNonQuery();
                            }
                            catch (Exception e)
                            {
                                // Any failure for one category becomes a single entry in errors,
                                // keeping the original exception as its inner exception, and the
                                // loop moves on.
                                errors.Add(new Exception(string.Format("Could not add category '{0}' ({1})",
                                        category.Name, e.Message), e));
                            }
                        }

                        //ok now the pairings
                        cmdPairings.Parameters.Clear();
                        // The delete matches the wine on either side of a pairing, but the inserts
                        // below always put the wine in Item1, so a pairing that listed it as Item2
                        // comes back, if still in wine.Pairings, with it as Item1.
                        cmdPairings.CommandText = @"DELETE FROM Pairings WHERE (Item1ID = @Wine AND Item1Type = @WinePairing) OR (Item2ID = @Wine AND Item2Type = @WinePairing)";
                        cmdPairings.Parameters.AddWithValue("@Wine", wine.WineID);
                        cmdPairings.Parameters.AddWithValue("@WinePairing", PairingTypes.Wine);
                        cmdPairings.ExecuteNonQuery();

                        // @Wine and @WinePairing keep their values from the delete; only @Item2ID
                        // and @Item2Type change per pairing.
                        cmdPairings.CommandText = @"INSERT INTO Pairings (Item1ID, Item1Type, Item2ID, Item2Type) VALUES (@Wine, @WinePairing, @Item2ID, @Item2Type)";
                        cmdPairings.Parameters.AddWithValue("@Item2ID", String.Empty);
                        cmdPairings.Parameters.AddWithValue("@Item2Type", PairingTypes.Wine);

                        foreach (var pairing in wine.Pairings)
                        {
                            try
                            {
                                cmdPairings.Parameters["@Item2ID"].Value = pairing.ItemID;
                                // The item type is stored as its integer value, replacing the
                                // placeholder set above.
                                cmdPairings.Parameters["@Item2Type"].Value = (int)pairing.ItemType;

                                cmdPairings.ExecuteNonQuery();
                            }
                            catch (Exception e)
                            {
                                // Errors are told apart only by message text: one containing
                                // "constraint violation" in any letter case is reported as an
                                // existing pairing, anything else with the driver's message.
                                // Neither message keeps the inner exception.
                                if (e.Message.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("constraint violation"))
                                    errors.Add(new Exception(String.Format("Pairing for item #'{0}' ({1} already exists in wine {2}",
                                            pairing.ItemID, pairing.ItemType.ToString(), wine.Name)));
                                else
                                    errors.Add(new Exception(string.Format("Could not add Pairing '{0}' - {1} ({2})",
                                            pairing.ItemID, pairing.ItemType, e.Message)));
                            }
                        }

                        

                        //now suppliers
                        cmdSuppliers.Parameters.Clear();
                        // Supplier links follow the same delete-then-insert pattern, keyed on the
                        // wine ID and the wine item type.
                        cmdSuppliers.CommandText = @"DELETE FROM SuppliedItems WHERE (ItemID = @Wine AND ItemType = @WineItemType)";
                        cmdSuppliers.Parameters.AddWithValue("@Wine", wine.WineID);
                        cmdSuppliers.Parameters.AddWithValue("@WineItemType", PairingTypes.Wine);
                        cmdSuppliers.ExecuteNonQuery();

                        // @Wine survives from the delete and @ItemType gets the same wine type, so
                        // only @SupplierID changes per supplier.
                        cmdSuppliers.CommandText = @"INSERT INTO SuppliedItems (ItemID, ItemType, SupplierID) VALUES (@Wine, @ItemType, @SupplierID)";
                        cmdSuppliers.Parameters.AddWithValue("@ItemType", PairingTypes.Wine);
                        cmdSuppliers.Parameters.AddWithValue("@SupplierID", String.Empty);

                        foreach (var supplier in wine.Suppliers)
                        {
                            try
                            {
                                cmdSuppliers.Parameters["@SupplierID"].Value = supplier.SupplierID;

                                // Finally, we can add to the DB
                                cmdSuppliers.ExecuteNonQuery();
                            }
                            catch (Exception e)
                            {
                                // As with pairings, a "constraint violation" message is reported
                                // as an existing link, naming the supplier's company and ID.
                                if (e.Message.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("constraint violation"))
                                    errors.Add(new Exception(String.Format("Supplier '{0}' ({1}) already exists in wine {2}",
                                            supplier.Company, supplier.SupplierID, wine.Name)));
                                else
                                    errors.Add(new Exception(string.Format("Could not add supplier '{0}' - {1} ({2})",
                                            supplier.Company, supplier.SupplierID, e.Message)));
                            }
                        }

                        // and now pictures. yep, gonna nuke...
                        cmdWine.Parameters.Clear(); // reusing
                        // Parameters were cleared first because cmdWine still held the update's
                        // parameter set; @WineID is re-added here for the image delete and insert.
                        cmdWine.CommandText = @"DELETE FROM WineImages WHERE WineID = @WineID";
                        cmdWine.Parameters.AddWithValue("@WineID", wine.WineID);
                        cmdWine.ExecuteNonQuery();

                        cmdWine.CommandText = "INSERT INTO WineImages (WineID, FileName, caption, IsBottleLabel) VALUES (@WineID, @FileName, @caption, @IsBottleLabel)";
                        cmdWine.Parameters.AddWithValue("@FileName", String.Empty);
                        cmdWine.Parameters.AddWithValue("@caption", String.Empty);
                        cmdWine.Parameters.AddWithValue("@IsBottleLabel", false);

                        foreach (IWineImage image in wine.Images)
                        {
                            // The image ID is stored as the file name, so images with an empty ID
                            // are skipped rather than inserted.
                            if (image.ID.Length > 0) // only try to save if there's actually a filename
                            {
                                try
                                {
                                    cmdWine.Parameters["@FileName"].Value = image.ID;
                                    cmdWine.Parameters["@caption"].Value = image.Caption;
                                    cmdWine.Parameters["@IsBottleLabel"].Value = image.IsBottleLabel;

                                    cmdWine.ExecuteNonQuery();
                                }
                                catch (Exception e)
                                {
                                    // A failed image insert is recorded with its inner exception
                                    // and the remaining images are still tried.
                                    errors.Add(new Exception("Error adding wine image: " + e.Message, e));
                                }
                            }
                        }
                    }

                    // yay we're done; commit the changes to the DB 

                    transaction.Commit();
                }
            });


            // This throw comes after the transaction has committed, so a caller catching
            // MultipleException must treat the successful parts of the edit as already saved.
            if (errors.Count > 0)
            {
                throw new MultipleException(errors);
            }
        }

        /// <summary>
        /// Removes the specified Wine from the database.
        /// </summary>
        /// <param name="wine"></param>
        public void DeleteWine(IWine wine)
        {
            // Wraps the single wine in a one-element array so it goes through the same
            // transactional path as a batch.
            DeleteWines(new[] { wine });
        }

        /// <summary>
        /// Removes the specified Wines from the database.
        /// </summary>
        /// <param name="wines"></param>
        public void DeleteWines(IEnumerable<IWine> wines)
        {
            // Select is lazy, so each wine's ID is read only as DeleteWines walks the sequence
            // inside its transaction.
            DeleteWines(wines.Select(r => r.WineID));
        }

        /// <summary>
        /// Removes the specified Wines from the database.
        /// </summary>
        /// <param name="wineIds"></param>
        public void DeleteWines(IEnumerable<string> wineIds)
        {
            Execute(conn =>
            {
                using (var transaction = conn.BeginTransaction())
                using (var cmd = conn.CreateCommand())
                {
                    // The one command is bound to the transaction once and reused for every
                    // statement below.
                    cmd.Transaction = transaction;

                    // dang! Can't do WHERE id IN (@parameter) 
                    //    because SQLite doesn't support that; had to do it one by one
                    cmd.Parameters.AddWithValue("@ID", string.Empty);
                    // One parameter object serves every statement; its value is swapped per ID
                    // before the deletes run in turn. An empty ID list just commits an empty
                    // transaction.
                    foreach (var id in wineIds)
                    {
                        cmd.Parameters["@ID"].Value = id;

                        // Deleting an ID that does not exist affects no rows and raises no error,
                        // so unknown IDs pass silently.
                        cmd.CommandText = @"DELETE FROM Wines WHERE WineID = @ID";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = @"DELETE FROM RecipeCategories WHERE RecipeID = @ID";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = @"DELETE FROM WineImages WHERE WineID = @ID";
                        cmd.ExecuteNonQuery();

                        //Remove This Grape from Cellar/History
                        cmd.CommandText = @"DELETE FROM CellarContents WHERE WineID = @ID";
                        cmd.ExecuteNonQuery();

                        // Pairings are removed whether the wine sits in Item1 or Item2, as in
                        // EditWine.
                        cmd.CommandText = @"DELETE FROM Pairings WHERE (Item1ID = @ID AND Item1Type = @WinePairing) OR (Item2ID = @ID AND Item2Type = @WinePairing)";
                        cmd.Parameters.AddWithValue("@WinePairing", PairingTypes.Wine);
                        cmd.ExecuteNonQuery();
                    }

                    // Commit happens once after all IDs; an exception from any delete skips it, so
                    // none of the wines in the batch are removed.
                    transaction.Commit();
                }
            });
        }

        /// <summary>
        /// Gets the wine with the specified ID.
        /// </summary>
        /// <param name="wineId">ID of the wine to be retrieved</param>
        /// <returns>The requested wine with the specified ID.</returns>
        public IWine GetWine(string wineId)
        {
            IWine wine = null;

            Execute(conn =>
            {
                using (var cmd = conn.CreateCommand())
                {
                    // The command-based overload throws a PelteDexException with code 521 when no
                    // row exists, so wine is never null past this line; it also already holds its
                    // images and region.
                    wine = GetWine(wineId, cmd);
                    // Categories are read as plain categories, wrapped as assigned ones, and the
                    // new list replaces whatever Categories held.
                    var cats = GetCategories(conn, wine.WineID);
                    var assigned = cats.Select(c => new AssignedRecipeCategoryBase(c));
                    wine.Categories = new List<IAssignedRecipeCategory>(assigned.ToArray());

                    // Pairings and suppliers are appended to the collections already on the wine
                    // rather than replacing them.
                    var pairings = GetPairingsForItem(wine.WineID, PairingTypes.Wine);
                    pairings.ForEach(p => wine.Pairings.Add(p));
                    GetSuppliers(wine.WineID, PairingTypes.Wine).ForEach(s => wine.Suppliers.Add(s));
                }
            });

            return wine;
        }
        /// <summary>
        /// Gets the wine with the specified ID, using the specified SQLiteCommand.
        /// </summary>
        /// <param name="wineId">ID of the wine to be retrieved</param>
        /// <param name="cmd">An open SQLiteCommand instance</param>
        /// <returns>The requested wine with the specified ID.</returns>
        public IWine GetWine(string wineId, System.Data.SQLite.SQLiteCommand cmd)
        {
            cmd.CommandText = @"SELECT * FROM Wines WHERE WineID = @WineID";
            // The @WineID parameter stays on cmd and is reused by the image query below without
            // being added again.
            cmd.Parameters.AddWithValue("@WineID", wineId);

            IWine w;

            using (var reader = cmd.ExecuteReader())
            {
                // No row means the wine does not exist; the exception is raised before any images
                // or region are read.
                if (!reader.Read())
                {
                    throw new PelteDexException(
                            521,
                            "Wine not found"
                            );
                    // this is vaguely bad; we've populated a wine but don't
                    // know the images... oh well. let's just say it's NOT OK
                    // to call this function on something that might not have
                    // images :S
                }

                // The reader is disposed at the end of this block, before the next query runs on
                // the same command.
                w = GetWine(reader); //load up basic data
            }

            cmd.CommandText = @"SELECT * FROM WineImages WHERE WineID = @WineID";
            using (var reader = cmd.ExecuteReader())
            {
                // Each image row is converted separately; a row that fails conversion is written
                // to the console and skipped, so the wine still loads with its other images.
                while (reader.Read())
                {
                    try
                    {
                        w.Images.Add(
                            GetWineImage(reader)
                            );
                    }
                    catch
                    {
                        // we can catch this internally! not a big problem.
                        Console.WriteLine(
                            String.Format(
                                "Error loading snapshots for {0}",
                                w.Name)
                            );
                    }
                }
            }

            // The wine row holds only the region's ID; the region itself is read as GetWines does.
            if (w.Region != null)
            {
                // If no matching region row exists, w.Region keeps the object built from the wine
                // row, which holds only the ID.
                cmd.CommandText = @"SELECT * FROM WineRegions WHERE RegionID = @RegionID";
                cmd.Parameters.AddWithValue("@RegionID", w.Region.RegionID);
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                        w.Region = GetRegion(reader);
                }
            }

            return w;
        }

        /// <summary>
        /// Lists each cellar cell holding the given wine, with the location's ID and name and a
        /// computed row and column; a wine in no cell gives an empty list.
        /// </summary>
        public List<ILocatedCellarCell> GetWineLocations(string wineId)
        {
            List<ILocatedCellarCell> cells = new List<ILocatedCellarCell>();

            Execute(conn =>
            {
                using (System.Data.SQLite.SQLiteCommand cmd = conn.CreateCommand())
                {

                    // Row is the count of cells in the same layout with a smaller Y than this
                    // cell, and Column the count with a smaller X. The LEFT JOINs keep content
                    // rows whose cell or location is missing; then the comparisons against NULL
                    // count nothing, Row and Column come back 0, and a missing name converts to an
                    // empty string.
                    cmd.CommandText = @"SELECT c.CellID, c.LocationID, cl.Name, 
                            (SELECT COUNT(*) FROM CellarCells jc WHERE jc.LayoutID = cl.LayoutID AND jc.Y < jca.Y) AS Row, 
                            (SELECT COUNT(*) FROM CellarCells jc WHERE jc.LayoutID = cl.LayoutID AND jc.X < jca.X) AS Column 
                        FROM CellarContents c LEFT JOIN CellarCells jca ON c.CellID = jca.CellID LEFT JOIN CellarLocations cl ON c.LocationID = cl.LocationID  
                        WHERE WineID = @WineID";
                    cmd.Parameters.AddWithValue("@WineID", wineId);

                    using (System.Data.SQLite.SQLiteDataReader reader = cmd.ExecuteReader())
                    {

                        while (reader.Read())
                        {
                            cells.Add(new LocatedCellarCellBase()
                            {
                                Location = new CellarLocationBase()
                                {
                                    LocationID =
                                        Convert.ToString(reader["LocationID"]),
                                    Name = Convert.ToString(reader["Name"])
                                },
                                Row = Convert.ToInt32(reader["Row"]),
                                Column = Convert.ToInt32(reader["Column"]),
                                CellID = Convert.ToString(reader["CellID"])
                            });
                        }
                    }
                }
            });

            return cells;
        }
        #endregion

        #region Wine images
        /// <summary>
        /// Inserts each image under its own ItemID in one transaction, reporting each success and
        /// error through the logger. Returns null when no messages were collected, otherwise a
        /// newline-joined list headed by the localized non-fatal errors title.
        /// </summary>
        public string AddWineImages(IEnumerable<IWineImage> WineImages, ILogProvider logger)
        {
            var errors = new List<string>();
            // Without a logger, a LegacyLogger is built whose callback appends each message it
            // receives to errors; when a logger is passed in, errors stays empty and the method
            // returns null.
            if (logger == null)
            {
                logger = new LegacyLogger((msg) =>
                {
                    errors.Add(msg);
                });
            }

            Execute(conn =>
            {
                using (var transaction = conn.BeginTransaction())
                using (var cmd = conn.CreateCommand())
                {
                    cmd.Transaction = transaction;

                    // The command and its four parameters are set up once; the loop only swaps the
                    // values per image.
                    cmd.CommandText = @"INSERT INTO WineImages (WineID, FileName, Caption, IsBottleLabel) VALUES (@WineID, @FileName, @Caption, @IsBottleLabel);";
                    cmd.Parameters.AddWithValue("@WineID", String.Empty);
                    cmd.Parameters.AddWithValue("@FileName", String.Empty);
                    cmd.Parameters.AddWithValue("@Caption", String.Empty);
                    cmd.Parameters.AddWithValue("@IsBottleLabel", false);

                    foreach (var image in WineImages)
                    {
                        // Each image has its own try, so one failed insert does not stop the rest
                        // of the batch.
                        try
                        {

                            cmd.Parameters["@WineID"].Value = image.ItemID;
                            cmd.Parameters["@FileName"].Value = image.ID;
                            cmd.Parameters["@Caption"].Value = image.Caption;
                            cmd.Parameters["@IsBottleLabel"].Value = image.IsBottleLabel;
                            cmd.ExecuteNonQuery();

                            logger.Log(new StatusMessage(String.Format("Added Wine Image: {0} - {1}", image.ItemID, image.ID), StatusMessage.StatusMessageType.Success));
                        }
                        catch (Exception e)
                        {
                            var msg = e.Message.ToLowerInvariant();
                            // A message containing "duplicate" or "constraint" is taken to mean
                            // the image already exists and is logged with the item-exists text
                            // naming the file; the continue skips the generic error message below.
                            if (msg.Contains("duplicate") || msg.Contains("constraint"))
                            {
                                logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ItemExistsFmt", new string[] { image.ID }), StatusMessage.StatusMessageType.Error));
                                continue;
                            }

                            logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ErrorAddingItem") + ": " + e.Message, StatusMessage.StatusMessageType.Error));
                        }
                    }

                    // The commit runs even if some inserts failed, so the successful ones are
                    // kept.
                    transaction.Commit();
                }
            });

            if (errors.Count > 0)
            {
                // The localized header goes first, then each collected message on its own line.
                errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));
                return String.Join(Environment.NewLine, errors);
            }

            return null;
        }

        /// <summary>
        /// Edits the given Wine image.
        /// </summary>
        /// <param name="WineImage">The WineImage to be edited.</param>
        public void EditWineImage(IWineImage WineImage)
        {
            Execute(conn =>
            {
                using (var command = conn.CreateCommand())
                {
                    // The row is found by wine ID plus file name and only the caption and label
                    // flag change; if nothing matches, no row is updated and no error is raised,
                    // unlike DeleteWineImage.
                    command.CommandText = @"UPDATE WineImages SET Caption = @Caption, IsBottleLabel = @IsBottleLabel WHERE WineID = @WineID AND FileName = @ID";

                    command.Parameters.AddWithValue("@Caption", WineImage.Caption);
                    command.Parameters.AddWithValue("@IsBottleLabel", WineImage.IsBottleLabel);
                    command.Parameters.AddWithValue("@WineID", WineImage.ItemID);
                    command.Parameters.AddWithValue("@ID", WineImage.ID);

                    command.ExecuteNonQuery();
                }
            });
        }

        /// <summary>
        /// Removes the given Wine image.
        /// </summary>
        /// <param name="WineImage">The Wine image to be removed.</param>
        public void DeleteWineImage(IWineImage WineImage)
        {
            Execute(conn =>
            {
                using (var command = conn.CreateCommand())
                {
                    command.CommandText = @"DELETE FROM WineImages WHERE WineID = @WineID AND FileName = @ID";

                    command.Parameters.AddWithValue("@WineID", WineImage.ItemID);
                    command.Parameters.AddWithValue("@ID", WineImage.ID);

                    // ExecuteNonQuery returns the affected row count; zero means no image matched,
                    // reported with the same 521 code GetWine uses for a missing wine.
                    if (command.ExecuteNonQuery() < 1)
                        throw new PelteDexException(
                                521,
                                "Item not found"
                            );
                }
            });
        }

        /// <summary>
        /// Retrieves all Wine images.
        /// </summary>
        /// <returns>A list of all Wine images objects.</returns>
        public List<IWineImage> GetWineImages()
        {
            var images = new List<IWineImage>();

            Execute(conn =>
            {
                // Passing null skips the WHERE clause, so every image of every wine is read.
                images = GetWineImages(conn, null);
            });

            return images;
        }
        /// <summary>
        /// Reads images over a connection the caller supplies; a null, empty or whitespace wineId
        /// returns all images, otherwise only that wine's.
        /// </summary>
        public List<IWineImage> GetWineImages(System.Data.SQLite.SQLiteConnection conn, string wineId)
        {
            var images = new List<IWineImage>();

            using (var command = conn.CreateCommand())
            {
                command.CommandText = @"SELECT * FROM WineImages";

                // The filter is appended only when an ID is given, and the ID travels as a
                // parameter rather than in the SQL text.
                if (!String.IsNullOrWhiteSpace(wineId))
                {
                    command.CommandText += " WHERE WineID = @WineID";
                    command.Parameters.AddWithValue("@WineID", wineId);
                }

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // A row that fails to convert is written to the console and skipped, so
                        // one bad image does not stop the rest from loading.
                        try
                        {
                            images.Add(
                                    GetWineImage(reader)
                                );
                            // this is a little dangerous for: big collections!
                        }
                        catch (Exception e)
                        {
                            // am using this for the moment to catch corrupt images
                            // this means we can recover properly if a given name is wrong
                            //  or url, or the image doesn't exist
                            Console.WriteLine(
                                String.Format(
                                    "Error loading Wine Image: {0}",
                                    e.Message)
                                );
                        }
                    }
                }

            }

            return images;
        }
        #endregion

        #region Countries
        public Dictionary<String, String> GetCountries()
        {
            // Starts from a copy of the built-in country table, so adding database countries does
            // not change the shared constants.
            Dictionary<String, String> countries = new Dictionary<string, string>(PelteDex.Shared.Constants.WineCountries);

            Execute(conn =>
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT DISTINCT Country, CountryCode FROM WineRegions";

                    using (var reader = cmd.ExecuteReader())
                    {

                        while (reader.Read())
                        {
                            var country = Convert.ToString(reader["Country"]).Trim();
                            var code = Convert.ToString(reader["CountryCode"]).Trim();
                            // A region country is added only if neither its name nor its code is
                            // already present; for example, a region row whose code already
                            // belongs to another name in the table is ignored.
                            if (!String.IsNullOrWhiteSpace(country) &&
                                !countries.ContainsKey(country) &&
                                !countries.ContainsValue(code))
                            {
                                countries.Add(country, code);
                            }
                        }
                    }

                    // Countries typed on wines but missing from regions are added with an empty
                    // code; a name already present keeps the code it has.
                    cmd.CommandText = "SELECT DISTINCT Country FROM Wines";
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var country = Convert.ToString(reader["Country"]).Trim();
                            if (!String.IsNullOrWhiteSpace(country) &&
                                !countries.ContainsKey(country))
                            {
                                countries.Add(country, String.Empty);
                            }
                        }
                    }
                }
            });

            return countries;
        }
        #endregion

    }
}
