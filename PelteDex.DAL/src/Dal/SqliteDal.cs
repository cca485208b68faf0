/*
 * Reads and writes recipe data in a SQLite database: measurements, categories and their recipe
 * links, ingredient-to-food mappings, substitutions and saved shopping baskets. Every public
 * method passes a lambda to Execute, which hands it a SQLiteConnection; results are written into
 * captured locals and returned once Execute comes back. Private overloads that take a connection
 * let GetAddRecipeData fill several lists through one Execute call. Batch writers build one
 * parameterized command, bind placeholder values once, then overwrite those values for each item,
 * often inside a transaction committed after the loop. The single-item methods wrap their argument
 * in an array or dictionary and call the batch version.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PelteDex.Shared;
using ICSharpCode.SharpZipLib.Zip;
using System.Data.SQLite;
using System.Collections;
using static PelteDex.Core.Comparers;
using PelteDex.Core;
using PelteDex.Dal;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Galrador.WPF;

namespace PelteDex.DAL
{
    public partial class SqLiteDal : ADONETBase, IDalBase
    {
        /// <summary>
        /// Chains to the path overload, so both constructors end in the same state.
        /// </summary>
        public SqLiteDal() : this(DalConfigurationManager.FilePath) { }
        public SqLiteDal(string fileName)
        {
            // Only stores the path; nothing is opened or checked until a method runs Execute.
            this.FileName = fileName;
        }

        #region IDalBase Members

        #region Measurements

        /// <summary>
        /// The list starts as null and is replaced by the one built inside the lambda; callers get
        /// that list.
        /// </summary>
        public List<string> GetMeasurements()
        {
            List<string> measurements = null;
            Execute(conn =>
                        {
                            measurements = GetMeasurements(conn);
                        });
            return measurements;
        }
        /// <summary>
        /// The result begins with Constants.CommonMeasurements in their own order, then adds
        /// database values not already present ignoring case. Example: if the constants hold "cup"
        /// and the tables hold "Cup", " tsp " and NULL, "Cup" is skipped as a case-only duplicate,
        /// "tsp" is added trimmed, and NULL is dropped.
        /// </summary>
        private List<string> GetMeasurements(SQLiteConnection conn)
        {
            List<string> measurements = new List<string>(Constants.CommonMeasurements);
            using (SQLiteCommand cmd = conn.CreateCommand())
            {
                // UNION ALL joins both tables' values and the outer DISTINCT removes repeats
                // across them; the ORDER BY only sorts the database values, which come after the
                // constants.
                cmd.CommandText = "SELECT DISTINCT Measurement FROM (SELECT DISTINCT Measurement FROM Ingredients UNION ALL SELECT DISTINCT Measurement FROM ShoppingListItems) order by Measurement";
                SQLiteDataReader reader = cmd.ExecuteReader();
                var comparer = new CaseInsensitiveStringComparer();
                while (reader.Read())
                {
                    // Convert.ToString turns a NULL column into an empty string, so NULL and blank
                    // measurements fail the length test below.
                    string measurement = Convert.ToString(reader[0]).Trim();
                    // Contains with a comparer scans the whole list for each row, and the first
                    // spelling seen wins over later case variants.
                    if ( measurement.Length > 0 && ! measurements.Contains(measurement, comparer))
                        measurements.Add(measurement);
                }
                reader.Close();
            }
            return measurements;
        }

        #endregion

        #region AddRecipe

        /// <summary>
        /// All three lists are read inside one Execute call. Passing a null recipe ID makes
        /// GetCategories return every category rather than one recipe's.
        /// </summary>
        public AddRecipeData GetAddRecipeData()
        {
            var data = new AddRecipeData();
            Execute(conn =>
                        {
                            data.Categories = GetCategories(conn, null);
                            data.Ingredients = GetIngredients(conn);
                            data.Measurements = GetMeasurements(conn);
                        });
            return data;
        }

        #endregion

        #region Categories

        /// <summary>
        /// Passes no log handler to the batch method.
        /// </summary>
        public void AddCategory(IRecipeCategory category)
        {
            AddCategories(new[] { category }, null);
        }
        /// <summary>
        /// Inserts each category unless a category with the same Name already exists; entries whose
        /// Name is null, empty or whitespace are skipped without error. All inserts run inside one
        /// transaction committed after the loop, so an exception before Commit leaves the
        /// transaction to be disposed uncommitted and nothing from the batch is kept.
        /// </summary>
        public void AddCategories(IEnumerable<IRecipeCategory> Categories, StatusChangedEventHandler logHandler)
        {
            Execute(conn =>
                        {
                            using (SQLiteTransaction tran = conn.BeginTransaction())
                            {
                                using (SQLiteCommand cmd = conn.CreateCommand())
                                using (SQLiteCommand checkCmd = conn.CreateCommand())
                                {

                                    // The three parameters are created once with empty values and
                                    // refilled for each category in the loop.
                                    cmd.CommandText = "INSERT INTO Categories (CategoryID, Name, ParentID) VALUES (@CategoryID, @Name, @ParentID)";
                                    cmd.Parameters.AddWithValue("@CategoryID", string.Empty);
                                    cmd.Parameters.AddWithValue("@Name", string.Empty);
                                    cmd.Parameters.AddWithValue("@ParentID", string.Empty);

                                    // The duplicate test is by Name, not by CategoryID. Because it
                                    // runs on the same connection inside the open transaction, it
                                    // also sees rows inserted earlier in this batch: given two new
                                    // categories both named "Soup", the first is inserted, the
                                    // second finds a count of 1 and is skipped.
                                    checkCmd.CommandText = "SELECT COUNT(CategoryID) FROM Categories WHERE Name = @Name";
                                    checkCmd.Parameters.AddWithValue("@Name", string.Empty);

                                    int count;
                                    foreach (IRecipeCategory cat in Categories)
                                    {
                                        if (!string.IsNullOrWhiteSpace(cat.Name))
                                        {
                                            checkCmd.Parameters["@Name"].Value = cat.Name;
                                            count = Convert.ToInt32(checkCmd.ExecuteScalar());
                                            if (count <= 0)
                                            {
                                                cmd.Parameters["@CategoryID"].Value = cat.CategoryID;
                                                cmd.Parameters["@Name"].Value = cat.Name;
                                                // A null or empty ParentID is stored as NULL, so the
                                                // category has no parent.
                                                if (string.IsNullOrEmpty(cat.ParentID))
                                                    cmd.Parameters["@ParentID"].Value = DBNull.Value;
                                                else
                                                    cmd.Parameters["@ParentID"].Value = cat.ParentID;
                                                cmd.ExecuteNonQuery();
                                            }
                                        }
                                    }
                                }
                                // Committed once after all items.
                                tran.Commit();
                            }
                        });
        }
        /// <summary>
        /// Overwrites Name and ParentID of the row whose CategoryID matches. No duplicate-name
        /// check is made here, unlike AddCategories, and an unmatched ID changes nothing and raises
        /// no error. As on insert, an empty ParentID is written as NULL.
        /// </summary>
        public void EditCategory(IRecipeCategory Category)
        {
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {

                    cmd.CommandText = "UPDATE Categories SET Name = @Name, ParentID = @ParentID WHERE CategoryID = @CategoryID";
                    cmd.Parameters.AddWithValue("@Name", Category.Name);
                    cmd.Parameters.AddWithValue("@CategoryID", Category.CategoryID);
                    if (string.IsNullOrEmpty(Category.ParentID))
                        cmd.Parameters.AddWithValue("@ParentID", DBNull.Value);
                    else
                        cmd.Parameters.AddWithValue("@ParentID", Category.ParentID);
                    cmd.ExecuteNonQuery();
                }
            });
        }
        public void DeleteCategory(IRecipeCategory category)
        {
            DeleteCategories(new[] { category });
        }
        /// <summary>
        /// For each category, the recipe links are deleted first, then the category row. No
        /// transaction is used, so each statement stands alone: if one fails, categories handled
        /// earlier stay deleted. Rows in Categories whose ParentID names a deleted category are not
        /// touched.
        /// </summary>
        public void DeleteCategories(IEnumerable<IRecipeCategory> categories)
        {
            Execute(conn =>
                        {
                            using (SQLiteCommand deleteCatCmd = conn.CreateCommand())
                            using (SQLiteCommand deleteRecipeCmd = conn.CreateCommand())
                            {

                                // The parameter is bound before CommandText is set; the order does
                                // not matter for the later execution.
                                deleteCatCmd.Parameters.AddWithValue("@CategoryID", string.Empty);
                                deleteCatCmd.CommandText = "DELETE FROM Categories WHERE CategoryID = @CategoryID";

                                deleteRecipeCmd.Parameters.AddWithValue("@CategoryID", string.Empty);
                                deleteRecipeCmd.CommandText = "DELETE FROM RecipeCategories WHERE CategoryID = @CategoryID";
                                foreach (var cat in categories)
                                {
                                    //Remove cat from recipes.
                                    deleteRecipeCmd.Parameters["@CategoryID"].Value = cat.CategoryID;
                                    deleteRecipeCmd.ExecuteNonQuery();

                                    //Remove cat.
                                    deleteCatCmd.Parameters["@CategoryID"].Value = cat.CategoryID;
                                    deleteCatCmd.ExecuteNonQuery();
                                }
                            }
                        });
        }
        /// <summary>
        /// Adds one link row between a recipe and a category with both IDs used exactly as given.
        /// </summary>
        public void AddRecipeToCategory(string RecipeID, string CategoryID)
        {
            Execute(conn =>
                        {
                            using (SQLiteCommand cmd = conn.CreateCommand())
                            {

                                cmd.CommandText = "INSERT INTO RecipeCategories (RecipeID, CategoryID) VALUES (@RecipeID, @CategoryID)";
                                cmd.Parameters.AddWithValue("@RecipeID", RecipeID);
                                cmd.Parameters.AddWithValue("@CategoryID", CategoryID);
                                cmd.ExecuteNonQuery();
                            }
                        });
        }
        /// <summary>
        /// Removes only the link for this recipe and category pair; if no such row exists the
        /// delete affects nothing and no error is raised.
        /// </summary>
        public void RemoveRecipeFromCategory(string RecipeID, string CategoryID)
        {
            Execute(conn =>
                        {
                            using (SQLiteCommand cmd = conn.CreateCommand())
                            {

                                cmd.CommandText = "DELETE FROM RecipeCategories WHERE RecipeID = @RecipeID AND CategoryID = @CategoryID";
                                cmd.Parameters.AddWithValue("@RecipeID", RecipeID);
                                cmd.Parameters.AddWithValue("@CategoryID", CategoryID);
                                cmd.ExecuteNonQuery();
                            }
                        });
        }
        /// <summary>
        /// Every matching row is read and each overwrites cat, so with several categories sharing a
        /// name the last row read is returned. The result is null when no row matches or when
        /// GetCategory throws for every row, since those exceptions are swallowed.
        /// </summary>
        public IRecipeCategory GetCategoryByName(string name)
        {
            IRecipeCategory cat = null;
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM Categories rc WHERE Name = @Name";
                    cmd.Parameters.AddWithValue("@Name", name);
                    SQLiteDataReader rdr = cmd.ExecuteReader();
                    var comparer = new CaseInsensitiveStringComparer();
                    while (rdr.Read())
                    {
                        try
                        {
                            cat = GetCategory(rdr);
                        }
                        catch (Exception) { }
                    }
                    rdr.Close();
                }
            });
            return cat;
        }
        /// <summary>
        /// The list created here is replaced by the one the connection overload returns.
        /// </summary>
        public List<IRecipeCategory> GetCategories(string RecipeID)
        {
            List<IRecipeCategory> Categories = new List<IRecipeCategory>();
            Execute(conn =>
            {
                Categories = GetCategories(conn, RecipeID);
            });
            return Categories;
        }
        /// <summary>
        /// With a null or empty RecipeID the SQL has no WHERE: the LEFT JOIN yields one row per
        /// link, plus one row for a category without links, and DISTINCT c.* folds these back to
        /// one row per category. With a RecipeID, only categories linked to that recipe remain.
        /// Both forms sort by Name.
        /// </summary>
        private List<IRecipeCategory> GetCategories(SQLiteConnection conn, string RecipeID)
        {
            List<IRecipeCategory> Categories = new List<IRecipeCategory>();
            using (SQLiteCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT DISTINCT c.* FROM Categories c LEFT JOIN RecipeCategories rc ON rc.CategoryID = c.CategoryID " + (string.IsNullOrEmpty(RecipeID) ? string.Empty : " WHERE RecipeID = @RecipeID ") + " ORDER BY Name";
                cmd.Parameters.AddWithValue("@RecipeID", RecipeID);
                SQLiteDataReader rdr = cmd.ExecuteReader();
                var comparer = new CaseInsensitiveStringComparer();
                while (rdr.Read())
                {
                    try
                    {
                        // Rows that GetCategory cannot map are dropped silently, so the list can
                        // be shorter than the row count.
                        Categories.Add(GetCategory(rdr));
                    }
                    catch (Exception) { }
                }
                rdr.Close();
            }
            return Categories;
        }

        /// <summary>
        /// Reads Categories alone, without the join, and sorts by Name, so each category appears
        /// once.
        /// </summary>
        public List<IRecipeCategory> GetCategories()
        {
            List<IRecipeCategory> Categories = new List<IRecipeCategory>();
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM Categories ORDER BY Name";
                    SQLiteDataReader rdr = cmd.ExecuteReader();
                    var comparer = new CaseInsensitiveStringComparer();
                    while (rdr.Read())
                    {
                        try
                        {
                            Categories.Add(GetCategory(rdr));
                        }
                        catch (Exception) { }
                    }
                    rdr.Close();
                }
            });
            return Categories;
        }

        #endregion

        #region Ingredients

        /// <summary>
        /// The mapping is keyed by the ingredient's Name, not by any ingredient ID.
        /// </summary>
        public void UpdateUSDAMapping(IIngredient Ingredient, string usdaFoodID)
        {
            UpdateUSDAMappings(new Dictionary<string, string>() {{Ingredient.Name, usdaFoodID}});
        }

        /// <summary>
        /// Writes each name-to-food pair with SQLite's INSERT OR REPLACE, which deletes a row that
        /// conflicts on a unique or primary key before inserting instead of failing. No transaction
        /// is opened, so each row is written on its own. Dictionary keys are unique, so a single
        /// call never writes the same name twice.
        /// </summary>
        public void UpdateUSDAMappings(Dictionary<string, string> mappings)
        {
           Execute(conn =>
                       {
                           using(SQLiteCommand cmd = conn.CreateCommand())
                           {
                               cmd.CommandText = "INSERT OR REPLACE INTO usdamappings (Ingredientname, FoodID) VALUES (@Ingredient, @food)";
                               cmd.Parameters.AddWithValue("@Ingredient", string.Empty);
                               cmd.Parameters.AddWithValue("@food", string.Empty);

                               foreach (var ingredient in mappings)
                               {
                                   cmd.Parameters["@Ingredient"].Value = ingredient.Key;
                                   cmd.Parameters["@food"].Value = ingredient.Value;
                                   cmd.ExecuteNonQuery();
                               }
                           }
                       });
        }
        /// <summary>
        /// Rows whose name or FoodID is null, empty or whitespace are skipped. Keys use the
        /// dictionary's default case-sensitive comparison, and Add throws ArgumentException if the
        /// same name comes back in two rows.
        /// </summary>
        public Dictionary<string, string> GetUSDAMappings()
        {
            var mappings = new Dictionary<string, string>();
            Execute(conn =>
                        {
                            using (SQLiteCommand cmd = conn.CreateCommand())
                            {
                                cmd.CommandText = "SELECT Ingredientname, FoodID FROM usdamappings";
                                var rdr = cmd.ExecuteReader();
                                while (rdr.Read())
                                {
                                    var name = Convert.ToString(rdr["Ingredientname"]);
                                    var mapping = Convert.ToString(rdr["FoodID"]);
                                    if (!string.IsNullOrWhiteSpace(mapping) && ! string.IsNullOrWhiteSpace(name))
                                    {
                                        mappings.Add(name, mapping);
                                    }
                                }
                            }
                        });
            return mappings;
        }
        /// <summary>
        /// Runs one scalar query per recipe ingredient. ExecuteScalar gives null when no row
        /// matches and DBNull when FoodID is NULL; both leave the ingredient out of the result. The
        /// indexer is used instead of Add, so an ingredient listed twice in the recipe does not
        /// throw.
        /// </summary>
        public Dictionary<string, string> GetUSDAMappings(IRecipe recipe)
        {
            var mappings = new Dictionary<string, string>();
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT FoodID FROM usdamappings WHERE Ingredientname = @Ingredient";
                    cmd.Parameters.AddWithValue("@Ingredient", string.Empty);
                    foreach (var ingredient in recipe.Ingredients)
                    {
                        cmd.Parameters[0].Value = ingredient.Name;
                        var o = cmd.ExecuteScalar();
                        if (o != null && o != DBNull.Value)
                        {
                            mappings[ingredient.Name] = Convert.ToString(o);
                        }
                    }
                }
            });
            return mappings;
        }
        /// <summary>
        /// Returns -1 when no row matches or when FoodID is not an integer in text form: a stored
        /// "1234" gives 1234, "abc" gives -1.
        /// </summary>
        public int GetUSDAMapping(IIngredient Ingredient)
        {
            var FoodID = -1;
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT FoodID FROM usdamappings WHERE Ingredientname = @Ingredient";
                    cmd.Parameters.AddWithValue("@Ingredient", Ingredient.Name);
                    var o = cmd.ExecuteScalar();
                    int parsed;
                    if (o != null && int.TryParse(Convert.ToString(o), out parsed))
                    {
                        FoodID = parsed;
                    }
                }
            });
            return FoodID;
        }

        #endregion

        #region Substitutions

        /// <summary>
        /// Inserts all substitutions in one transaction. Each insert has its own try/catch, so one
        /// failing row is reported and the loop goes on; the rows that did insert are committed.
        /// When no handler is passed, a local one collects only Error messages, and a non-empty
        /// list is returned as one string headed by the NonFatalErrors text. When the caller passes
        /// a handler, errors go to it and the method returns null.
        /// </summary>
        public string AddSubstitutions(IEnumerable<ISubstitution> substitutions, StatusChangedEventHandler logHandler)
        {
            var errors = new List<string>();
            if (logHandler == null)
            {
                // This handler captures the errors list, which is how failures inside the lambda
                // reach the return value.
                logHandler = msg =>
                {
                    if (msg.MessageType == StatusMessage.StatusMessageType.Error)
                        errors.Add(msg.Message);
                };

            }
            Execute(conn =>
            {

                using (SQLiteTransaction tran = conn.BeginTransaction())
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    
                    cmd.Transaction = tran;
                    cmd.CommandText = "INSERT INTO subs (Ingredient, Measurement, Quantity, Substitutes) VALUES (@Ingredient, @Measurement, @Quantity, @Substitutes);";
                    cmd.Parameters.AddWithValue("@Ingredient", string.Empty);
                    cmd.Parameters.AddWithValue("@Measurement", string.Empty);
                    // 1.5 is only a placeholder; each substitution's Quantity replaces it before
                    // execution.
                    cmd.Parameters.AddWithValue("@Quantity", 1.5);
                    cmd.Parameters.AddWithValue("@Substitutes", string.Empty);
                    foreach (var substitution in substitutions)
                    {
                        try
                        {
                            cmd.Parameters["@Ingredient"].Value = substitution.Ingredient;
                            cmd.Parameters["@Measurement"].Value = substitution.Measurement;
                            cmd.Parameters["@Quantity"].Value = substitution.Quantity;
                            cmd.Parameters["@Substitutes"].Value = substitution.Substitutes;
                            cmd.ExecuteNonQuery();
                            logHandler(new StatusMessage("Added substitution: " + substitution.Ingredient, StatusMessage.StatusMessageType.Status));
                        }
                        catch (Exception ex)
                        {
                            // Failures are sorted by message text: any message containing
                            // "duplicate" or "constraint", in any case, is reported as an existing
                            // substitution, and every other message is passed on with the raw
                            // exception text. Example, with no handler and the second of three
                            // items hitting a constraint: the result is the NonFatalErrors header,
                            // a newline, then the SubstitutionExists text followed by ": " and
                            // that item's Ingredient.
                            var msg = ex.Message.ToLowerInvariant();
                            if (msg.Contains("duplicate") || msg.Contains("constraint"))
                            {
                                logHandler(new StatusMessage(I18nUtils.GetString("Errors", "SubstitutionExists") + ": " + substitution.Ingredient, StatusMessage.StatusMessageType.Error));
                            }
                            else
                            {
                                logHandler(new StatusMessage(I18nUtils.GetString("Errors", "ErrorAddingItem") + ": " + ex.Message, StatusMessage.StatusMessageType.Error));
                            }
                        }
                    }
                    // Committed even when some rows failed. A failed statement in SQLite undoes
                    // only its own changes, so the successful inserts remain.
                    tran.Commit();
                }
            });
            // Only the default handler fills errors, so this branch is reached only when the
            // caller passed no handler.
            if (errors.ToList().Count > 0)
            {
                errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));
                return string.Join(Environment.NewLine, errors);
            }
            return null;
        }
        /// <summary>
        /// Overwrites all four fields of the row whose rowidx equals substitution.ID; an unmatched
        /// ID changes nothing and, unlike DeleteSubstitution, raises no error.
        /// </summary>
        public void EditSubstitution(ISubstitution substitution)
        {
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText =
                        "UPDATE subs SET Ingredient = @Ingredient, Measurement = @Measurement, Quantity = @Quantity, Substitutes = @Substitutes WHERE rowidx = @ID";
                    cmd.Parameters.AddWithValue("@Ingredient", substitution.Ingredient);
                    cmd.Parameters.AddWithValue("@Measurement", substitution.Measurement);
                    cmd.Parameters.AddWithValue("@Quantity", substitution.Quantity);
                    cmd.Parameters.AddWithValue("@Substitutes", substitution.Substitutes);
                    cmd.Parameters.AddWithValue("@ID", substitution.ID);
                    cmd.ExecuteNonQuery();
                }
            });
        }
        /// <summary>
        /// Throws PelteDexException with code 521 when no row was deleted, for example when that ID
        /// was already removed.
        /// </summary>
        public void DeleteSubstitution(ISubstitution substitution)
        {
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM subs WHERE rowidx = @ID";
                    cmd.Parameters.AddWithValue("@ID", substitution.ID);
                    if (cmd.ExecuteNonQuery() < 1)
                        throw new PelteDexException(521, "Item not found");
                }
            });
        }
        /// <summary>
        /// Every column is read through GetSubstitution; rows it cannot map are written to the
        /// console and skipped instead of stopping the load.
        /// </summary>
        public List<ISubstitution> GetSubstitutions()
        {
            List<ISubstitution> subs = new List<ISubstitution>();
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM subs";
                    SQLiteDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        try
                        {
                            subs.Add(GetSubstitution(rdr));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(string.Format("Error loading substitution: {0}", ex.Message));
                        }
                    }
                    rdr.Close();
                }
            });
            return subs;
        }

        /// <summary>
        /// Wraps the one basket in an array for the batch method.
        /// </summary>
        public void AddSavedBasket(TescoBasketBase item)
        {
            AddSavedBaskets(new[] {item});
        }
        /// <summary>
        /// In one transaction, each basket row is inserted followed by its item rows. An item
        /// failure is written to the console and skipped, but a failure on a basket row is not
        /// caught: it leaves the lambda before Commit, and the uncommitted transaction is rolled
        /// back when disposed, so no basket from the call is kept.
        /// </summary>
        public void AddSavedBaskets(IEnumerable<TescoBasketBase> baskets)
        {
            Execute(conn =>
            {
                using (SQLiteTransaction tran = conn.BeginTransaction())
                using (SQLiteCommand cmdBaskets = conn.CreateCommand())
                using (SQLiteCommand cmdItems = conn.CreateCommand())
                {
                    cmdBaskets.Transaction = tran;
                    cmdBaskets.CommandText = "INSERT INTO TescoBaskets (ListID, Name) VALUES (@ListID, @Name);";
                    cmdBaskets.Parameters.AddWithValue("@ListID", string.Empty);
                    cmdBaskets.Parameters.AddWithValue("@Name", string.Empty);

                    cmdItems.Transaction = tran;
                    cmdItems.CommandText = "INSERT INTO TescoBasketItems (ProductID, ListID, Name, Quantity, Price) VALUES (@ProductID, @ListID, @Name, @Quantity, @Price);";
                    cmdItems.Parameters.AddWithValue("@ProductID", string.Empty);
                    cmdItems.Parameters.AddWithValue("@ListID", string.Empty);
                    cmdItems.Parameters.AddWithValue("@Name", string.Empty);
                    // Both numeric placeholders are replaced with each product's values before
                    // execution.
                    cmdItems.Parameters.AddWithValue("@Quantity", 0.0);
                    cmdItems.Parameters.AddWithValue("@Price", 0.0);

                    foreach (TescoBasketBase basket in baskets)
                    {
                        cmdBaskets.Parameters["@ListID"].Value = basket.BasketID;
                        cmdBaskets.Parameters["@Name"].Value = basket.Name;
                        cmdBaskets.ExecuteNonQuery();

                        // Set once per basket before its items, so every item row gets the same
                        // ListID as its basket row.
                        cmdItems.Parameters["@ListID"].Value = basket.BasketID;
                        foreach (ITescoProduct prod in basket.Items)
                        {
                            try
                            {
                                cmdItems.Parameters["@ProductID"].Value = prod.ProductId;
                                cmdItems.Parameters["@Name"].Value = prod.Name;
                                cmdItems.Parameters["@Quantity"].Value = prod.Quantity;
                                cmdItems.Parameters["@Price"].Value = prod.Price;

                                cmdItems.ExecuteNonQuery();
                            }
                            catch (Exception err)
                            {
                                Console.WriteLine("Error adding item to tesco basket: " + err.Message);
                            }
                        }
                    }
                    tran.Commit();
                }
            });
        }

        public void DeleteSavedBasket(TescoBasketBase item)
        {
            Execute(conn =>
            {
                using (SQLiteTransaction tran = conn.BeginTransaction())
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Transaction = tran;
                    cmd.Parameters.AddWithValue("@ListID", item.BasketID);
                    cmd.CommandText = "DELETE FROM TescoBaskets WHERE ListID = @ListID";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "DELETE FROM TescoBasketItems WHERE ListID = @ListID";
                    cmd.ExecuteNonQuery();
                    tran.Commit();
                }
            });
        }

        public List<TescoBasketBase> GetSavedBaskets()
        {
            List<TescoBasketBase> baskets = new List<TescoBasketBase>();
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM TescoBaskets";
                    SQLiteDataReader rdr = cmd.ExecuteReader();
                    while (rdr.Read())
                    {
                        baskets.Add(GetTescoBasket(rdr));
                    }
                    rdr.Close();

                    // The parameter is added once and only its value changes per basket in the
                    // loop below.
                    cmd.CommandText = "SELECT * FROM TescoBasketItems WHERE ListID = @ListID";
                    cmd.Parameters.AddWithValue("@ListID", string.Empty);
                    foreach (var basket in baskets)
                    {
                        cmd.Parameters["@ListID"].Value = basket.BasketID;
                        rdr = cmd.ExecuteReader();
                        while (rdr.Read())
                        {
                            basket.Items.Add(GetBasketItem(rdr));
                        }
                        rdr.Close();
                    }
                }
            });
            return baskets;
        }

        /// <summary>
        /// Quantity goes through Convert.ToInt32, which rounds a stored fraction to the nearest
        /// integer with halves to even: 2.5 gives 2 and 3.5 gives 4. A NULL Quantity or Price makes
        /// Convert throw InvalidCastException, which GetSavedBaskets does not catch.
        /// </summary>
        private ITescoProduct GetBasketItem(SQLiteDataReader reader)
        {
            TescoProductBase prod = new TescoProductBase()
            {
                ProductId = Convert.ToString(reader["ProductID"]),
                Name = Convert.ToString(reader["Name"]),
                Quantity = Convert.ToInt32(reader["Quantity"]),
                Price = Convert.ToDouble(reader["Price"])
            };
            return prod;
        }

        /// <summary>
        /// The ListID column fills BasketID, matching the column AddSavedBaskets writes BasketID
        /// into.
        /// </summary>
        private TescoBasketBase GetTescoBasket(SQLiteDataReader reader)
        {
            TescoBasketBase basket = new TescoBasketBase()
            {
                BasketID = Convert.ToString(reader["ListID"]),
                Name = Convert.ToString(reader["Name"])
            };
            return basket;
        }
        #endregion

        #endregion
    }
}
