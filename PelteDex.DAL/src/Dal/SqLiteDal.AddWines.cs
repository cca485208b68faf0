/*
 * Bulk-imports wines inside one SQLite transaction. For each wine it inserts the Wines row and,
 * only if that insert succeeded, links the wine's categories, pairings, suppliers and images. All
 * commands are created and given named parameters once, before the loop; each iteration only
 * overwrites parameter values, so the names registered here must match the names assigned inside
 * the loop. Categories and suppliers are looked up by name first and created only when neither the
 * name nor the ID is found, and the stored ID is written back onto the caller's objects. Per-item
 * failures are caught and recorded rather than thrown, and the result is null or a newline-joined
 * report.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using ICSharpCode.SharpZipLib.Tar;
using PelteDex.Shared;

#endregion

namespace PelteDex.DAL {
    public partial class SqLiteDal : ADONETBase, IDalBase {
        #region Public Methods

        /// <summary>
        /// Returns null when nothing was recorded in errors. Wine-row outcomes go to logger, and
        /// into the returned text only when logger was null. Category, pairing, supplier and image
        /// failures always go into the returned text.
        /// </summary>
        public string AddWines(IEnumerable<IWine> Wines, ILogProvider logger)
        {
            // Collects the non-fatal messages returned at the end; the closures below append to it
            // directly.
            List<string> errors = new List<string>();
            if (logger == null) {
                // With no logger supplied, a LegacyLogger whose callback appends to errors stands
                // in, so wine-level messages also end up in the returned report.
                logger = new LegacyLogger(i => errors.Add(i));
            }

            // All database work happens in the delegate given to Execute, using the connection it
            // is passed; errors is captured by the closure and read after Execute returns.
            Execute(delegate(SQLiteConnection conn) {
                // One transaction spans every wine and is committed once after the loop. An
                // exception that escapes the per-item handlers leaves the block before Commit, so
                // nothing from the batch is committed.
                using (SQLiteTransaction trans = conn.BeginTransaction()) {
                    // Each command is built once and reused for every wine; the using chain
                    // disposes all of them when the block ends.
                    using (SQLiteCommand WinecmdInsert = conn.CreateCommand()) using (SQLiteCommand ecmdInsert = conn.CreateCommand())
                    using (SQLiteCommand wecmdCheckName = conn.CreateCommand()) using (SQLiteCommand wecmdCheckId = conn.CreateCommand())
                    using (SQLiteCommand wcmdCheckCatId = conn.CreateCommand()) using (SQLiteCommand wcmdGetCatByName = conn.CreateCommand())
                    using (SQLiteCommand wcmdInsertCat = conn.CreateCommand()) using (SQLiteCommand wcmdRecipeCategories = conn.CreateCommand())
                    using (SQLiteCommand WcmdPairing = conn.CreateCommand()) using (SQLiteCommand WcmdCheckSupplierID = conn.CreateCommand())
                    using (SQLiteCommand WcmdGetByName = conn.CreateCommand())
                    using (SQLiteCommand WcmdAddSupplier = conn.CreateCommand()) using (SQLiteCommand WcmdAddItem = conn.CreateCommand())
                    {
                        // Binds the wine insert to the transaction opened above.
                        WinecmdInsert.Transaction = trans;
                        // add a new row to Wines
                        WinecmdInsert.CommandText = "INSERT INTO Wines (WineID, Name, Style, Type, Region, Country, Attributes, BestWith, DrinkFrom, DrinkTo, Vintage, Rating, IsRated, BottleSize, BottleCost, Servings, Temperature, HowToServe, Icon, Notes, Url, Created, LastMod, StockQuantity) VALUES (@WineID, @Name, @Style, @Type, @Region, @Country, @Attributes, @BestWith, @DrinkFrom, @DrinkTo, @Vintage, @Rating, @IsRated, @BottleSize, @BottleCost, @Servings, @Temperature, @HowToServe, @Icon, @Notes, @Url, @Created, @LastMod, @StockQuantity);";

                        // Each parameter is registered with a placeholder value only to create it
                        // under its name; every value the SQL uses is replaced per wine before
                        // ExecuteNonQuery.
                        WinecmdInsert.Parameters.AddWithValue("@WineID", String.Empty);
                        WinecmdInsert.Parameters.AddWithValue("@Name", String.Empty);
                        WinecmdInsert.Parameters.AddWithValue("@Supplier", String.Empty);
                        WinecmdInsert.Parameters.AddWithValue("@Style", String.Empty);
                        WinecmdInsert.Parameters.AddWithValue("@Type", String.Empty);
                        WinecmdInsert.Parameters.AddWithValue("@Region", String.Empty);
                        WinecmdInsert.Parameters.AddWithValue("@Country", String.Empty);
                        WinecmdInsert.Parameters.AddWithValue("@Attributes", 0);
                        WinecmdInsert.Parameters.AddWithValue("@BestWith", String.Empty);
                        WinecmdInsert.Parameters.AddWithValue("@DrinkFrom", DateTime.Now);
                        WinecmdInsert.Parameters.AddWithValue("@DrinkTo", DateTime.Now);
                        WinecmdInsert.Parameters.AddWithValue("@Vintage", DateTime.Now);
                        WinecmdInsert.Parameters.AddWithValue("@Rating", 0);
                        WinecmdInsert.Parameters.AddWithValue("@IsRated", false);
                        WinecmdInsert.Parameters.AddWithValue("@BottleSize", 0.0);
                        WinecmdInsert.Parameters.AddWithValue("@BottleCost", 0.0);
                        WinecmdInsert.Parameters.AddWithValue("@Servings", 0);
                        WinecmdInsert.Parameters.AddWithValue("@Temperature", 0);
                        WinecmdInsert.Parameters.AddWithValue("@HowToServe", String.Empty);
                        WinecmdInsert.Parameters.AddWithValue("@Icon", String.Empty);
                        WinecmdInsert.Parameters.AddWithValue("@Notes", String.Empty);
                        WinecmdInsert.Parameters.AddWithValue("@Url", String.Empty);
                        WinecmdInsert.Parameters.AddWithValue("@Created", DateTime.Now);
                        WinecmdInsert.Parameters.AddWithValue("@LastMod", DateTime.Now);
                        WinecmdInsert.Parameters.AddWithValue("@StockQuantity", 0.0);

                        // Image rows reference the wine by WineID, and the image's ID is stored in
                        // FileName.
                        ecmdInsert.CommandText = "INSERT INTO WineImages (WineID, FileName, caption, IsBottleLabel) VALUES (@WineID, @FileName, @caption, @IsBottleLabel)";
                        ecmdInsert.Parameters.AddWithValue("@WineID", String.Empty);
                        ecmdInsert.Parameters.AddWithValue("@FileName", String.Empty);
                        ecmdInsert.Parameters.AddWithValue("@caption", String.Empty);
                        ecmdInsert.Parameters.AddWithValue("@IsBottleLabel", false);

                        wecmdCheckName.CommandText = "SELECT COUNT(name) FROM Wines WHERE name = @name";
                        wecmdCheckName.Parameters.AddWithValue("@name", String.Empty);

                        wecmdCheckId.CommandText = "SELECT COUNT(WineID) FROM Wines WHERE WineID = @ID";
                        wecmdCheckId.Parameters.AddWithValue("@ID", String.Empty);
                        // Counts categories with a given ID. It is consulted only after the name
                        // lookup finds nothing, so a category is inserted only when neither its
                        // name nor its ID exists.
                        wcmdCheckCatId.CommandText = "SELECT COUNT(CategoryID) FROM Categories WHERE CategoryID = @CategoryID";
                        wcmdCheckCatId.Parameters.AddWithValue("@CategoryID", String.Empty);

                        // Name lookup: when a category with the same name exists, its ID replaces
                        // the one on the incoming category object.
                        wcmdGetCatByName.CommandText = "SELECT CategoryID FROM Categories WHERE Name = @Name";
                        wcmdGetCatByName.Parameters.AddWithValue("@Name", String.Empty);

                        // add to Categories
                        wcmdInsertCat.CommandText = "INSERT INTO Categories (CategoryID, Name, ParentID) VALUES (@CategoryID, @Name, @ParentID)";
                        // When a new category is inserted, its ID, name and ParentID are copied
                        // from the incoming object.
                        wcmdInsertCat.Parameters.AddWithValue("@CategoryID", String.Empty);
                        wcmdInsertCat.Parameters.AddWithValue("@Name", String.Empty);
                        wcmdInsertCat.Parameters.AddWithValue("@ParentID", String.Empty);

                        // RecipeCategories
                        wcmdRecipeCategories.CommandText = "INSERT INTO RecipeCategories (RecipeID, CategoryID) VALUES (@WineID, @CategoryID)";
                        // A wine's category links are stored in RecipeCategories, with the wine's
                        // ID in the RecipeID column.
                        wcmdRecipeCategories.Parameters.AddWithValue("@WineID", String.Empty);
                        wcmdRecipeCategories.Parameters.AddWithValue("@CategoryID", String.Empty);

                        // Each pairing row stores the wine as Item1 and the paired item as Item2;
                        // the loop passes Item2Type as an int cast of the item's type.
                        WcmdPairing.CommandText = "INSERT INTO Pairings (Item1ID, Item1Type, Item2ID, Item2Type) VALUES (@Item1ID, @Item1Type, @Item2ID, @Item2Type)";
                        WcmdPairing.Parameters.AddWithValue("@Item1ID", String.Empty);
                        WcmdPairing.Parameters.AddWithValue("@Item1Type", PairingTypes.Wine);
                        WcmdPairing.Parameters.AddWithValue("@Item2ID", String.Empty);
                        WcmdPairing.Parameters.AddWithValue("@Item2Type", PairingTypes.Wine);

                        // Suppliers follow the same order as categories: look up by Company first,
                        // then fall back to an ID check before inserting.
                        WcmdCheckSupplierID.CommandText = "SELECT COUNT(SupplierID) FROM Suppliers WHERE SupplierID = @SupplierID";
                        WcmdCheckSupplierID.Parameters.AddWithValue("@SupplierID", String.Empty);
                        WcmdGetByName.CommandText = "SELECT SupplierID FROM Suppliers WHERE Company = @Company";
                        WcmdGetByName.Parameters.AddWithValue("@Company", String.Empty);

                        // This insert has no Email column, unlike the one in AddSuppliers, so a
                        // supplier created during a wine import gets no Email value from here.
                        WcmdAddSupplier.CommandText = "INSERT INTO Suppliers (SupplierID, Company, Url, Address1, Address2, City, Notes, Phone, PostCode, Country) VALUES (@SupplierID, @Company, @Url, @Address1, @Address2, @City, @Notes, @Phone, @PostCode, @Country)";
                        WcmdAddSupplier.Parameters.AddWithValue("@SupplierID", String.Empty);
                        WcmdAddSupplier.Parameters.AddWithValue("@Address1", String.Empty);
                        WcmdAddSupplier.Parameters.AddWithValue("@Address2", String.Empty);
                        WcmdAddSupplier.Parameters.AddWithValue("@City", String.Empty);
                        WcmdAddSupplier.Parameters.AddWithValue("@Country", String.Empty);
                        WcmdAddSupplier.Parameters.AddWithValue("@Company", String.Empty);
                        WcmdAddSupplier.Parameters.AddWithValue("@Notes", String.Empty);
                        WcmdAddSupplier.Parameters.AddWithValue("@Phone", String.Empty);
                        WcmdAddSupplier.Parameters.AddWithValue("@PostCode", String.Empty);
                        WcmdAddSupplier.Parameters.AddWithValue("@Url", String.Empty);

                        // Links a wine to a supplier. ItemType keeps its PairingTypes.Wine value
                        // for every row because the loop reassigns only @Wine and @SupplierID.
                        WcmdAddItem.CommandText = "INSERT INTO SuppliedItems (ItemID, ItemType, SupplierID) VALUES (@Wine, @ItemType, @SupplierID)";
                        WcmdAddItem.Parameters.AddWithValue("@Wine", String.Empty);
                        WcmdAddItem.Parameters.AddWithValue("@ItemType", PairingTypes.Wine);
                        WcmdAddItem.Parameters.AddWithValue("@SupplierID", String.Empty);

                        // Wines are processed in enumeration order, and a failure on one wine does
                        // not stop the next.
                        foreach (IWine Wine in Wines) {
                            // Gates everything after the wine insert. If the Wines row could not
                            // be added, for example because its ID already exists, no categories,
                            // pairings, suppliers or images are written for that wine.
                            bool success = false;

                            try {
                                WinecmdInsert.Parameters["@WineID"].Value = Wine.WineID;
                                WinecmdInsert.Parameters["@Name"].Value = Wine.Name;
                                WinecmdInsert.Parameters["@Style"].Value = Wine.Style;
                                WinecmdInsert.Parameters["@Type"].Value = Wine.Type;
                                WinecmdInsert.Parameters["@Country"].Value = Wine.Country;

                                WinecmdInsert.Parameters["@Attributes"].Value = Wine.Attributes;
                                WinecmdInsert.Parameters["@BestWith"].Value = Wine.BestWith;
                                WinecmdInsert.Parameters["@DrinkFrom"].Value = Wine.DrinkFrom;
                                WinecmdInsert.Parameters["@DrinkTo"].Value = Wine.DrinkTo;
                                WinecmdInsert.Parameters["@Vintage"].Value = Wine.Vintage;
                                WinecmdInsert.Parameters["@Rating"].Value = Wine.Rating;
                                WinecmdInsert.Parameters["@IsRated"].Value = Wine.IsRated;
                                WinecmdInsert.Parameters["@BottleSize"].Value = Wine.BottleSize;
                                WinecmdInsert.Parameters["@BottleCost"].Value = Wine.BottleCost;
                                WinecmdInsert.Parameters["@Servings"].Value = Wine.Servings;
                                WinecmdInsert.Parameters["@Temperature"].Value = Wine.Temperature;

                                WinecmdInsert.Parameters["@HowToServe"].Value = Wine.HowToServe;
                                WinecmdInsert.Parameters["@Icon"].Value = Wine.Icon;
                                WinecmdInsert.Parameters["@Notes"].Value = Wine.Notes;
                                WinecmdInsert.Parameters["@Url"].Value = Wine.Url;

                                WinecmdInsert.Parameters["@Created"].Value = Wine.Created;
                                WinecmdInsert.Parameters["@LastMod"].Value = Wine.LastModified;
                                WinecmdInsert.Parameters["@StockQuantity"].Value = Wine.StockQuantity;

                                // A wine without a region stores NULL. Otherwise only the region's
                                // RegionID is stored.
                                if (Wine.Region == null) {
                                    WinecmdInsert.Parameters["@Region"].Value = DBNull.Value;
                                } else {
                                    WinecmdInsert.Parameters["@Region"].Value = Wine.Region.RegionID;
                                }

                                WinecmdInsert.ExecuteNonQuery();
                                // Set before the status message is logged. If logger.Log throws,
                                // the catch below logs an error, but success stays true and the
                                // child rows are still written.
                                success = true;

                                logger.Log(new StatusMessage(String.Format("Added Wine: {0}", Wine.Name), StatusMessage.StatusMessageType.Status));
                            } catch (Exception ex) {
                                // The failure is classified by substring in the lower-cased
                                // message. A message containing "duplicate" or "constraint", such
                                // as one reporting a UNIQUE constraint failure, logs the localized
                                // item-exists text with the wine's name. Any other message is
                                // logged verbatim after a localized prefix.
                                string errorMessage = ex.Message.ToLowerInvariant();

                                if (errorMessage.Contains("duplicate") || errorMessage.Contains("constraint")) {
                                    logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ItemExistsFmt", Wine.Name), StatusMessage.StatusMessageType.Error));
                                } else {
                                    logger.Log(new StatusMessage($"{I18nUtils.GetString("Errors", "ErrorAddingItem")}: {ex.Message}", StatusMessage.StatusMessageType.Error));
                                }
                            }

                            if (success) {
                                // Update WineCategories

                                wcmdRecipeCategories.Parameters["@WineID"].Value = Wine.WineID;

                                // Categories whose name is null, empty or whitespace are skipped
                                // entirely, even when they carry a CategoryID.
                                foreach (IRecipeCategory ric in Wine.Categories) {
                                    if (!string.IsNullOrWhiteSpace(ric.Name)) {
                                        try {
                                            wcmdGetCatByName.Parameters["@Name"].Value = ric.Name;

                                            // When no row matches, ExecuteScalar yields no value
                                            // and Convert.ToString turns that into an empty
                                            // string, which the next test treats as "not found".
                                            string id = Convert.ToString(wcmdGetCatByName.ExecuteScalar());
                                            if (!String.IsNullOrEmpty(id)) {
                                                // Writes the stored ID back onto the caller's
                                                // category object, so the link below and any later
                                                // use of that object refer to the existing row.
                                                ric.CategoryID = id;
                                            } else {
                                                wcmdCheckCatId.Parameters["@CategoryID"].Value = ric.CategoryID;

                                                int result = Convert.ToInt32(wcmdCheckCatId.ExecuteScalar());
                                                // The category is inserted only when its ID is also
                                                // absent. If the ID already exists under a different
                                                // name, nothing is inserted and the wine is linked
                                                // to that existing ID.
                                                if (result <= 0) {
                                                    wcmdInsertCat.Parameters["@CategoryID"].Value = ric.CategoryID;
                                                    wcmdInsertCat.Parameters["@Name"].Value = ric.Name;
                                                    wcmdInsertCat.Parameters["@ParentID"].Value = ric.ParentID;

                                                    wcmdInsertCat.ExecuteNonQuery();
                                                }
                                            }

                                            // The link is inserted in all three cases: found by
                                            // name, found by ID, or newly inserted.
                                            wcmdRecipeCategories.Parameters["@CategoryID"].Value = ric.CategoryID;
                                            wcmdRecipeCategories.ExecuteNonQuery();
                                        } catch (Exception ex) {
                                            // A failure for one category is recorded with the
                                            // wine's name, and the loop moves on to the next
                                            // category.
                                            errors.Add(string.Format("Could not add category '{0}' to wine {1} ({2})", ric.Name, Wine.Name, ex.Message));
                                        }
                                    }
                                }

                                // END:  Update WineCategories  -------------------------------------

                                // Update Pairings
                                WcmdPairing.Parameters["@Item1ID"].Value = Wine.WineID;
                                // Item1 is fixed to this wine for every pairing. Item2 is reset to
                                // placeholders here and set per pairing below.
                                WcmdPairing.Parameters["@Item1Type"].Value = PairingTypes.Wine;
                                WcmdPairing.Parameters["@Item2ID"].Value = String.Empty;
                                WcmdPairing.Parameters["@Item2Type"].Value = PairingTypes.Wine;

                                foreach (IDbPairing pair in Wine.Pairings) {
                                    try {
                                        WcmdPairing.Parameters["@Item2ID"].Value = pair.ItemID;
                                        WcmdPairing.Parameters["@Item2Type"].Value = (int)pair.ItemType;
                                        WcmdPairing.ExecuteNonQuery();
                                    } catch (Exception ex) {
                                        // A message containing "constraint violation" is reported
                                        // as an existing pairing; any other failure is reported
                                        // with the raw exception message. Either way the remaining
                                        // pairings are still attempted.
                                        if (ex.Message.ToLower(CultureInfo.InvariantCulture).Contains("constraint violation")) {
                                            errors.Add(string.Format("Pairing for item #'{0}' ({1} already exists in wine {2}", pair.ItemID, pair.ItemType.ToString(), Wine.Name));
                                        } else {
                                            errors.Add(string.Format("Could not add Pairing '{0}' - {1} ({2})",
                                                pair.ItemID, pair.ItemType, ex.Message));
                                        }
                                    }
                                }

                                // END: Update Pairings -------------------------------

                                // Update Suppliers
                                WcmdAddItem.Parameters["@Wine"].Value = Wine.WineID;

                                // For each supplier: resolve or create the Suppliers row, then
                                // insert the SuppliedItems link.
                                foreach (ISupplier s in Wine.Suppliers) {
                                    try {
                                        WcmdGetByName.Parameters["@Company"].Value = s.Company;
                                        // An empty result means no supplier has this Company
                                        // value, for the same reason as the category lookup.
                                        string id = Convert.ToString(WcmdGetByName.ExecuteScalar());
                                        if (!String.IsNullOrEmpty(id)) {
                                            // supplier already exists
                                            s.SupplierID = id;
                                        } else { // supplier does not exist
                                            WcmdCheckSupplierID.Parameters["@SupplierID"].Value = s.SupplierID;
                                            // Checked only when the company name was not found. A
                                            // supplier is inserted only when its ID is also
                                            // absent; an ID that already exists is reused as is.
                                            int result2 = Convert.ToInt32(WcmdCheckSupplierID.ExecuteScalar());
                                            if (result2 <= 0) {
                                                WcmdAddSupplier.Parameters["@SupplierID"].Value = s.SupplierID;
                                                WcmdAddSupplier.Parameters["@Address1"].Value = s.Address1;
                                                WcmdAddSupplier.Parameters["@Address2"].Value = s.Address2;
                                                WcmdAddSupplier.Parameters["@City"].Value = s.City;
                                                WcmdAddSupplier.Parameters["@Company"].Value = s.Company;
                                                WcmdAddSupplier.Parameters["@Country"].Value = s.Country;
                                                WcmdAddSupplier.Parameters["@Notes"].Value = s.Notes;
                                                WcmdAddSupplier.Parameters["@Phone"].Value = s.Phone;
                                                WcmdAddSupplier.Parameters["@PostCode"].Value = s.PostCode;
                                                WcmdAddSupplier.Parameters["@Url"].Value = s.Url;
                                                WcmdAddSupplier.ExecuteNonQuery();
                                            }
                                        }

                                        // By this point s.SupplierID is either the ID found by
                                        // company name or the object's own ID, so the link always
                                        // points at an existing or newly inserted supplier.
                                        WcmdAddItem.Parameters["@SupplierID"].Value = s.SupplierID;
                                        // The nested try keeps a failing link insert separate from
                                        // lookup and insert failures, so a duplicate link gets its
                                        // own "already exists" message.
                                        try {
                                            WcmdAddItem.ExecuteNonQuery();
                                        } catch (Exception ex) {
                                            if (ex.Message.ToLower(CultureInfo.InvariantCulture).Contains("constraint violation")) {
                                                errors.Add(string.Format("Supplier '{0}' ({1}) already exists in wine {2}", s.Company, s.SupplierID, Wine.Name));
                                            } else {
                                                errors.Add(string.Format("Could not add supplier '{0}' - {1} ({2})",
                                                    s.Company, s.SupplierID, ex.Message));
                                            }
                                        }
                                    } catch (Exception ex) {
                                        // Catches failures in the lookup or the supplier insert;
                                        // the link for this supplier is then not attempted.
                                        errors.Add(string.Format("Could not add supplier '{0}' - {1} ({2})",
                                            s.Company, s.SupplierID, ex.Message));
                                    }
                                }

                                // END: Update Suppliers -----------------------------

                                // Update WineImages
                                ecmdInsert.Parameters["@WineID"].Value = Wine.WineID;

                                foreach (IWineImage wi in Wine.Images) {
                                    // Only images with a non-empty ID are stored.
                                    if (wi.ID.Length > 0) {
                                        try {
                                            ecmdInsert.Parameters["@FileName"].Value = wi.ID;
                                            ecmdInsert.Parameters["@caption"].Value = wi.Caption;
                                            ecmdInsert.Parameters["@IsBottleLabel"].Value = wi.IsBottleLabel;
                                            ecmdInsert.ExecuteNonQuery();
                                        } catch (Exception e) {
                                            errors.Add("Error adding wine image: " + e.Message);
                                        }
                                    }
                                }

                                // END:  Update WineImages
                            }
                        }
                    }

                    // Commits even when category, pairing, supplier or image rows failed, so a
                    // wine can be saved with only some of its linked rows.
                    trans.Commit();
                }
            });

            // Example: two failed pairings give three lines, a localized non-fatal header followed
            // by the two messages, joined with Environment.NewLine.
            if (errors.Count > 0) {
                errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));
                return string.Join(Environment.NewLine, errors);
            }

            return null;
        }
        #endregion
    }
}
