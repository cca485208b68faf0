using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using PelteDex.Core;
using PelteDex.Core.Comparers;

using Galrador.Exceptions;
using Galrador;

namespace PelteDex.DAL
{
    public class PelteDexDAL
    {
        /// <summary>
        /// Returns a SQLiteConnection object for the database file at the 
        /// current configuration filepath.
        /// </summary>
        /// <returns>A new SQLIteConnection object to the database.</returns>
        static SQLiteConnection GetConnection()
        {
            return GetConnection(DalConfigurationManager.FilePath);
        }


        /// <summary>
        /// Returns a SQLiteConnection object for the database file at the 
        /// specified filepath.
        /// </summary>
        /// <param name="databasePath">The path pointing to the database file.</param>
        /// <returns>A new SQLIteConnection object to the database.</returns>
        static SQLiteConnection GetConnection(string databasePath)
        {
            return new SQLiteConnection("Data Source=" + databasePath);
        }

        /// <summary>
        /// Returns a list of Categories. Duplicate and blank entries are ignored.
        /// Categories are stored as comma-separated values in the database and this performs a split 
        /// and returns a list of all categories found. Each element is trimmed of any leading or trailing 
        /// whitespace.
        /// </summary>
        public static List<string> GetCategories()
        {
            List<string> categories = new List<string>();

            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT DISTINCT categories FROM recipes";
                    SQLiteDataReader reader = cmd.ExecuteReader();

                    var comparer = new CaseInsensitiveStringComparer();

                    while (reader.Read())
                    {
                        string[] results = reader[0].ToString().Split(',');
                        foreach (var current in results)
                        {
                            string trimmed = current.Trim();

                            // Duplicates are dropped without regard to case, and the first
                            // spelling seen is kept. "Cake" and "cake" become one entry.
                            if (trimmed.Length > 0 && !categories.Contains(trimmed, comparer))
                            {
                                categories.Add(trimmed);
                            }
                        }
                    }
                    reader.Close();

                    // The fallback entry is added when no recipe has any category, so callers
                    // never get an empty list.
                    if (categories.Count == 0)
                    {
                        categories.Add("None");
                    }
                }
            });

            // The sort happens after deduplication, using the default string ordering.
            return categories.OrderBy(c => c).ToList();
        }


        /// <summary>
        /// Returns a list of distinct measurements
        /// from the database. The result is case insensitive.
        /// </summary>
        /// <returns>A list of the common measurements and those found in the database.</returns>
        public static List<string> GetMeasurements()
        {
            SQLiteConnection conn = null;
            // The built-in measurements come first. Database values are appended only when not
            // already present, compared without regard to case.
            List<string> measurements = new List<string>(Constants.CommonMeasurements);

            try
            {
                conn = GetConnection();
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT DISTINCT measurement FROM ingredients";
                    SQLiteDataReader reader = cmd.ExecuteReader();

                    var comparer = new CaseInsensitiveStringComparer();

                    while (reader.Read())
                    {
                        string current = reader[0].ToString().Trim();
                        if (current.Length > 0 && !measurements.Contains(current, comparer))
                        {
                            measurements.Add(current);
                        }
                    }
                    reader.Close();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }

            return measurements;
        }
		
		
		
		public static void UpdateUSDAMapping(IIngredient ingredient, int usdaFoodId)
		{
			UpdateUSDAMappings(new Dictionary<string,int>
			{
			    { ingredient.Name, usdaFoodId }
			});
		}
		
		
		public static void UpdateUSDAMappings(Dictionary<string,int> mappings)
		{
			SQLiteConnection conn = null;
			
			try
			{
				conn = GetConnection();
				conn.Open();

				using (SQLiteCommand cmd = conn.CreateCommand())
				{
					// INSERT OR REPLACE overwrites an existing mapping, because ingredientname is
					// the primary key with NOCASE.
					cmd.CommandText = "INSERT OR REPLACE INTO usdamappings (ingredientname, foodid) "+
					                  "VALUES (@ingredient, @food)";
					cmd.Parameters.AddWithValue("@ingredient", string.Empty);
					cmd.Parameters.AddWithValue("@food", 0);

					// The mappings are written one by one without a transaction, so a failure
					// partway leaves the earlier ones saved.
					foreach (var pair in mappings)
					{
						cmd.Parameters["@ingredient"].Value = pair.Key;
						cmd.Parameters["@food"].Value = pair.Value;

						cmd.ExecuteNonQuery();
					}
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				if (conn != null && conn.State == System.Data.ConnectionState.Open)
				{
					try
					{
						conn.Close();
					}
					catch
					{ }
				}
			}
		}
		
		
		public static Dictionary<string,int> GetUSDAMappings()
		{
			Dictionary<string,int> mappings = new Dictionary<string, int>();
			SQLiteConnection conn = null;
			
			try
			{
				conn = GetConnection();
				conn.Open();

				using (SQLiteCommand cmd = conn.CreateCommand())
				{
					cmd.CommandText = "SELECT ingredientname, foodid FROM usdamappings";
					SQLiteDataReader reader = cmd.ExecuteReader();
					
					while (reader.Read())
					{
						string ingredient = Convert.ToString(reader["ingredientname"]);
						int foodId = Convert.ToInt32(reader["foodid"]);
						
						// default(int) is 0, so this skips empty names and negative food ids. -1
						// is the column default for "unmapped".
						if (ingredient.Length != default(int) && foodId >= 0)
						{
							mappings.Add(ingredient, foodId);
						}
					}
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				if (conn != null && conn.State == System.Data.ConnectionState.Open)
				{
					try
					{
						conn.Close();
					}
					catch
					{ }
				}
			}
			
			return mappings;
		}
		
		
		public static Dictionary<string,int> GetUSDAMappings(IRecipe recipe)
		{
			Dictionary<string,int> mappings = new Dictionary<string, int>();
			SQLiteConnection conn = null;
			
			try
			{
				conn = GetConnection();
				conn.Open();

				using (SQLiteCommand cmd = conn.CreateCommand())
				{
					cmd.CommandText = "SELECT foodid FROM usdamappings WHERE ingredientname = @ingredient";
					cmd.Parameters.AddWithValue("@ingredient", string.Empty);
					
					foreach (var ingredient in recipe.Ingredients)
					{
						cmd.Parameters[0].Value = ingredient.Name;
						object result = cmd.ExecuteScalar();

						// ExecuteScalar returns null when the ingredient has no mapping, and such
						// ingredients are left out. Two recipe ingredients with the same name make
						// Add throw.
						if (result != null)
						{
							mappings.Add(ingredient.Name, Convert.ToInt32(result));
						}
					}
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				if (conn != null && conn.State == System.Data.ConnectionState.Open)
				{
					try
					{
						conn.Close();
					}
					catch
					{ }
				}
			}
			
			return mappings;
		}
		
		
		/// <summary>
		/// Gets the USDA Food ID associated with specified ingredient.
		/// </summary>
		/// <param name="ingredient">The ingredient to find the mapping for.</param>
		/// <returns>The Food ID if an association is found, otherwise -1.</returns>
		public static int GetUSDAMapping(IIngredient ingredient)
		{
			int foodId = -1;
			SQLiteConnection conn = null;
			
			try
			{
				conn = GetConnection();
				conn.Open();

				using (SQLiteCommand cmd = conn.CreateCommand())
				{
					cmd.CommandText = "SELECT foodid FROM usdamappings WHERE ingredientname = @ingredient";
					cmd.Parameters.AddWithValue("@ingredient", ingredient.Name);
					
					object result = cmd.ExecuteScalar();
					// When no row matches, the -1 set above is returned.
					if (result != null)
					{
						foodId = Convert.ToInt32(result);
					}
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				if (conn != null && conn.State == System.Data.ConnectionState.Open)
				{
					try
					{
						conn.Close();
					}
					catch
					{ }
				}
			}
			
			return foodId;
		}

        /// <summary>
        /// Creates a new ingredient substitution record in the database for each provided substitution item. 
        /// Substitutions that already exist are ignored.
        /// </summary>
        /// <param name="substitutions">The collection of substitutions to add.</param>
        /// <param name="logHandler">The logger to write error messages to.</param>
        public static string AddSubstitutions(IEnumerable<ISubstitution> substitutions,
            StatusChangedEventHandler logHandler)
        {
            return AddSubstitutions(substitutions, logHandler, DalConfigurationManager.FilePath);
        }
        
        
        public static string AddSubstitutions(IEnumerable<ISubstitution> substitutions, 
                                              StatusChangedEventHandler logHandler, string fileName)
        {
		    SQLiteConnection conn = null;
		    var errors = new List<string>();
		    
		    // Without a handler, error messages are collected and returned as one string. When the
		    // caller supplies a handler, the return value is always null.
		    if (logHandler == null)
		    {
		        logHandler = msg =>
		        {
		            if (msg.MessageType == StatusMessage.StatusMessageType.HasErrors)
		            {
		                errors.Add(msg.Message);
		            }
		        };
		    }
		    
		    try
		    {
                conn = new SQLiteConnection("Data Source=" + fileName);
                conn.Open();

                using (SQLiteTransaction trans = conn.BeginTransaction())
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Transaction = trans;
                    cmd.CommandText = "INSERT INTO subs (ingredient, measurement, quantity, substitutes) "
                        + "VALUES (@ingredient, @measurement, @quantity, @substitutes);";
                    cmd.Parameters.AddWithValue("@ingredient", string.Empty);
                    cmd.Parameters.AddWithValue("@measurement", string.Empty);
                    cmd.Parameters.AddWithValue("@quantity", 1.5);
                    cmd.Parameters.AddWithValue("@substitutes", string.Empty);

                    foreach (SubstitutionBase sub in substitutions)
                    {
                        try
                        {
                            cmd.Parameters["@ingredient"].Value = sub.Ingredient;
                            cmd.Parameters["@measurement"].Value = sub.Measurement;
                            cmd.Parameters["@quantity"].Value = sub.Quantity;
                            cmd.Parameters["@substitutes"].Value = sub.Substitutes;
                            cmd.ExecuteNonQuery();
                            logHandler(new StatusMessage("Added substitution: " + sub.Ingredient,
                                StatusMessage.StatusMessageType.IsInfo));
                        }
                        catch (Exception ex)
                        {
                        	string exlower = ex.Message.ToLowerInvariant(); 
                            // Duplicates are recognised by the exception text. The subs table is
                            // UNIQUE on ingredient, quantity, measurement and substitutes, so a
                            // repeated row raises a constraint error.
                            if (exlower.Contains("duplicate") || exlower.Contains("constraint"))
                            {
                                logHandler(new StatusMessage(I18nUtils.GetString("Errors", "SubstitutionExists") + ": " + sub.Ingredient,
                                    StatusMessage.StatusMessageType.HasErrors));
                            }
                            else
                            {
                                logHandler(new StatusMessage(I18nUtils.GetString("Errors", "ErrorAddingItem") + ": " + ex.Message,
                                    StatusMessage.StatusMessageType.HasErrors));
                            }
                        }
                    }

                    // The commit runs even when some rows failed, so every row that inserted
                    // successfully is kept.
                    trans.Commit();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
            
            if (errors.Count > 0)
            {
                // The localized header goes first, with each error on its own line after it.
                errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));
                return string.Join(Environment.NewLine, errors.ToArray());
            }
            return null;
        }

        /// <summary>
        /// Updates the table record of the specified substitution item.
        /// </summary>
        /// <param name="substitution">The substitution item to update.</param>
        public static void EditSubstitution(ISubstitution substitution)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "UPDATE subs SET ingredient = @ingredient, measurement = @measurement, "
                        + "quantity = @quantity, substitutes = @substitutes WHERE id = @id";
                    cmd.Parameters.AddWithValue("@ingredient", substitution.Ingredient);
                    cmd.Parameters.AddWithValue("@measurement", substitution.Measurement);
                    cmd.Parameters.AddWithValue("@quantity", substitution.Quantity);
                    cmd.Parameters.AddWithValue("@substitutes", substitution.Substitutes);
                    cmd.Parameters.AddWithValue("@id", substitution.ID);
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Deletes an ingredient substitution item from the database.
        /// </summary>
        /// <param name="substitution">The substitution item to delete.</param>
        public static void DeleteSubstitution(ISubstitution substitution)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM subs WHERE id = @id";
                    cmd.Parameters.AddWithValue("@id", substitution.ID);
                    // ExecuteNonQuery returns the number of rows affected. 0 means no substitution
                    // had that id.
                    if (cmd.ExecuteNonQuery() < 1)
                    {
                        throw new PelteDexException(521, "Item not found");
                    }
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Returns a list of the ingredient substitutions stored in the current configuration database.
        /// </summary>
        /// <returns>List of substitutions found in the database.</returns>
        public static List<ISubstitution> GetSubstitutions()
        {
            return GetSubstitutions(DalConfigurationManager.FilePath);
        }


        /// <summary>
        /// Returns a list of the ingredient substitutions stored in the database at the specified filepath.
        /// </summary>
        /// <param name="fileName">An absolute path pointing to the database file.</param>
        /// <returns>List of substitutions found in the database.</returns>
        public static List<ISubstitution> GetSubstitutions(string fileName)
        {
            SQLiteConnection conn = null;
            List<ISubstitution> subs = new List<ISubstitution>();

            try
            {
                conn = new SQLiteConnection("Data Source=" + fileName);
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM subs";
                    SQLiteDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        try
                        {
                            object qty = reader["quantity"];

                            subs.Add(new SubstitutionBase(int.Parse(reader["id"].ToString()),
                                reader["ingredient"].ToString(),
                                qty != DBNull.Value ? (double?)double.Parse(qty.ToString()) : null,
                                reader["measurement"].ToString(),
                                reader["substitutes"].ToString()));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Error loading substitution: {0}", ex.Message);
                        }
                    }
                    reader.Close();
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }

            return subs;
        }

        /// <summary>
        /// Adds records for each of the provided shopping lists. Adding a list is just creating the 
        /// parent list record. The caller should also add the list items.
        /// </summary>
        /// <param name="lists">The list(s) to add to the database.</param>
        public static void AddShoppingLists(IEnumerable<IShoppingList> lists)
        {
            AddShoppingLists(lists, DalConfigurationManager.FilePath);
        }

        /// <summary>
        /// Adds records for each of the provided shopping lists to the database at the specified filepath.
        /// Adding a list is just creating the parent list record. The caller should also add the list items.
        /// </summary>
        /// <param name="lists">The list(s) to add to the database.</param>
        /// <param name="fileName">An absolute path pointing to the database file.</param>
        public static void AddShoppingLists(IEnumerable<IShoppingList> lists, string fileName)
        {
            SQLiteConnection conn = null;
            List<Exception> errors = new List<Exception>();

            try
            {
                conn = new SQLiteConnection("Data Source=" + fileName);
                conn.Open();

                using (SQLiteTransaction transaction = conn.BeginTransaction())
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Transaction = transaction;

                    cmd.CommandText = "INSERT INTO shoppinglists (listid, name) VALUES (@id, @name);";
                    cmd.Parameters.AddWithValue("@id", String.Empty);
                    cmd.Parameters.AddWithValue("@name", String.Empty);

                    foreach (var list in lists)
                    {
                        try
                        {
                            cmd.Parameters["@id"].Value = list.ID;
                            cmd.Parameters["@name"].Value = list.Name;
                            cmd.ExecuteNonQuery();

                            //ensure the listid is set in all of the child items
                            foreach (var item in list.Items)
                            {
                                // Items without a list id take the parent's id before they are
                                // inserted, so they are not stored with an empty list id.
                                if (string.IsNullOrEmpty(item.ListID))
                                {
                                    item.ListID = list.ID;
                                }
                            }

                            // Items go in on the same connection and transaction as their list. An
                            // item failure lands in this catch and is reported as a list error.
                            AddShoppingListItems(conn, transaction, list.Items);
                        }
                        catch (Exception ex)
                        {
                            string exlower = ex.Message.ToLowerInvariant();
                            // The name column is UNIQUE with NOCASE, so lists whose names differ
                            // only in case are reported as already existing.
                            if (exlower.Contains("unique") || exlower.Contains("constraint"))
                            {
                                errors.Add(new PelteDexException(string.Format("Shopping list '{0}' already exists", list.Name)));
                            }
                            else
                            {
                                errors.Add(new PelteDexException("Error adding shopping list: " + ex.Message, ex));
                            }
                        }
                    }
                    // The commit happens before any errors are thrown, so the lists that succeeded
                    // stay saved.
                    transaction.Commit();
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }

            if (errors.Any())
            {
                // The collected messages are joined into a single exception, each message on its
                // own line after the header.
                throw new PelteDexException(I18nUtils.GetString("Errors", "NonFatalErrors")
                    + errors.Aggregate(":\n", (list, e) => list + "\n" + e.Message));
            }
        }

        /// <summary>
        /// Updates the list record of the specified shopping list.
        /// </summary>
        /// <param name="list">The shopping item to update.</param>
        public static void EditShoppingList(IShoppingList list)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "UPDATE shoppinglists SET name = @name"
                        + " WHERE listid = @listid";
                    cmd.Parameters.AddWithValue("@listid", list.ID);
                    cmd.Parameters.AddWithValue("@name", list.Name);
                    if (cmd.ExecuteNonQuery() < 1)
                    {
                        throw new PelteDexException(521, "List not found");
                    }
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Deletes a shopping list and all of its items from the database.
        /// </summary>
        /// <param name="list">The list to delete.</param>
        public static void DeleteShoppingList(IShoppingList list)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM shoppinglists WHERE listid = @id";
                    cmd.Parameters.AddWithValue("@id", list.ID);
                    // When the list is missing, this throws before its items are deleted.
                    if (cmd.ExecuteNonQuery() < 1)
                    {
                        throw new PelteDexException(521, "List not found");
                    }

                    /* deleting list items */
                    cmd.CommandText = "DELETE FROM shoppinglistitems WHERE listid = @id";
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Gets a shopping list by the list name. 
        /// </summary>
        /// <param name="listName">The name of the list to look for.</param>
        /// <returns>A single shopping list object or null if it wasn't found.</returns>
        public static IShoppingList GetShoppingListByName(string listName)
        {
            SQLiteConnection conn = null;
            IShoppingList list = null;

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM shoppinglists WHERE name = @name";
                    cmd.Parameters.AddWithValue("@name", listName);

                    SQLiteDataReader reader = cmd.ExecuteReader();
                    if (reader.Read())
                    {
                        try
                        {
                            list = new ShoppingListBase(
                                reader["listid"].ToString(),
                                reader["name"].ToString(),
                                Convert.ToDateTime(reader["lastmod"]));
                            // The reader has to close before the same command runs the item query.
                            reader.Close();

                            //add the items so the list is never in an "empty" state
                            cmd.CommandText = "SELECT * FROM shoppinglistitems WHERE listid = @listid";
                            cmd.Parameters.AddWithValue("@listid", list.ID);
                            reader = cmd.ExecuteReader();

                            while (reader.Read())
                            {
                                try
                                {
                                    list.Items.Add(new ShoppingListItemBase(list.ID,
                                        Convert.ToInt32(reader["itemid"].ToString()),
                                        reader["ingredient"].ToString(),
                                        reader["measurement"].ToString(),
                                        Convert.ToDouble(reader["quantity"]),
                                        Convert.ToString(reader["comment"]),
                                        Convert.ToDateTime(reader["lastmod"])));
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("Error loading shopping list item: {0}", ex.Message);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Error loading shopping list: {0}", ex.Message);
                        }
                    }
                    reader.Close();
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }

            return list;
        }


        /// <summary>
        /// Gets a list of the shopping lists from the current database.
        /// </summary>
        /// <returns>List of shopping lists found in the database.</returns>
        public static List<IShoppingList> GetShoppingLists()
        {
            return GetShoppingLists(DalConfigurationManager.FilePath);
        }

        /// <summary>
        /// Gets a list of the shopping lists from the database at the specified filepath.
        /// </summary>
        /// <param name="fileName">An absolute path pointing to the database file.</param>
        /// <returns>List of shopping lists found in the database.</returns>
        public static List<IShoppingList> GetShoppingLists(string fileName)
        {
            SQLiteConnection conn = null;
            List<IShoppingList> lists = new List<IShoppingList>();

            try
            {
                conn = GetConnection(fileName);
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM shoppinglists ORDER BY name";

                    SQLiteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        try
                        {
                            lists.Add(new ShoppingListBase(
                                reader["listid"].ToString(),
                                reader["name"].ToString(),
                                Convert.ToDateTime(reader["lastmod"])));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Error loading shopping list: {0}", ex.Message);
                        }
                    }
                    reader.Close();

                    //add the items so the list is never in an "empty" state
                    cmd.CommandText = "SELECT * FROM shoppinglistitems WHERE listid = @listid";
                    // This is the only parameter on this command, so index 0 below refers to
                    // @listid.
                    cmd.Parameters.AddWithValue("@listid", string.Empty);

                    foreach (IShoppingList list in lists)
                    {
                        cmd.Parameters[0].Value = list.ID;
                        reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            try
                            {
                                list.Items.Add(new ShoppingListItemBase(list.ID,
                                    int.Parse(reader["itemid"].ToString()),
                                    reader["ingredient"].ToString(),
                                    reader["measurement"].ToString(),
                                    Convert.ToDouble(reader["quantity"]),
                                    Convert.ToString(reader["comment"]),
                                    Convert.ToDateTime(reader["lastmod"])));
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("Error loading shopping list item: {0}", ex.Message);
                            }
                        }
                        reader.Close();
                    }
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }

            return lists;
        }

        /// <summary>
        /// Clears all items from the specified shopping list.
        /// </summary>
        /// <param name="listId">The ID of the list to clear.</param>
        public static void ClearShoppingList(string listId)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM shoppinglistitems WHERE listid = @listid";
                    cmd.Parameters.AddWithValue("@listid", listId);
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Adds records for each of the provided shopping list items.
        /// </summary>
        /// <param name="items">The list items to add to the database.</param>
        /// <returns>True if one or more new entries were added, otherwise false.</returns>
        public static bool AddShoppingListItems(IEnumerable<IShoppingListItem> items)
        {
            return AddShoppingListItems(items, DalConfigurationManager.FilePath);
        }

        /// <summary>
        /// Adds records for each of the provided shopping list items.
        /// </summary>
        /// <param name="items">The list items to add to the database.</param>
        /// <param name="fileName">An absolute path pointing to the database file.</param>
        /// <returns>True if one or more new entries were added, otherwise false.</returns>
        public static bool AddShoppingListItems(IEnumerable<IShoppingListItem> items, string fileName)
        {
            bool updated = false;
            SQLiteConnection conn = null;

            try
            {
                conn = new SQLiteConnection("Data Source=" + fileName);
                conn.Open();

                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    updated = AddShoppingListItems(conn, transaction, items);
                    transaction.Commit();
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }

            return updated;
        }

        /// <summary>
        /// Adds records for each of the provided shopping list items.
        /// If a list item already exists (determined by checking for items with the same list id, 
        /// ingredient, measurement and comment), then the quantity of the existing entry is updated 
        /// (increased).
        /// </summary>
        /// <param name="connection">A valid database connection.</param>
        /// <param name="transaction">A valid database transaction.</param>
        /// <param name="items">The list items to add to the database.</param>
        /// <returns>True if one or more new entries were added, otherwise false.</returns>
        private static bool AddShoppingListItems(SQLiteConnection connection, 
            SQLiteTransaction transaction, IEnumerable<IShoppingListItem> items)
        {
            // This is set only when a new row is inserted. Merging into existing rows leaves it
            // false.
            bool updated = false;

            using (SQLiteCommand checkCmd = connection.CreateCommand())
            using (SQLiteCommand insertCmd = connection.CreateCommand())
            using (SQLiteCommand updateCmd = connection.CreateCommand())
            {
                // A row counts as the same item only when the list id, ingredient, measurement and
                // comment all match. The ingredient column is NOCASE, so "Milk" and "milk" match,
                // but "2 cup" and "2 cups" stay as separate rows.
                checkCmd.CommandText = "SELECT itemid FROM shoppinglistitems WHERE listid = @listid"
                    + " AND ingredient = @ingredient AND measurement =  @measurement AND comment = @comment;";
                checkCmd.Parameters.AddWithValue("@listid", string.Empty);
                checkCmd.Parameters.AddWithValue("@ingredient", string.Empty);
                checkCmd.Parameters.AddWithValue("@measurement", string.Empty);
                checkCmd.Parameters.AddWithValue("@comment", string.Empty);

                insertCmd.Transaction = transaction;
                insertCmd.CommandText = "INSERT INTO shoppinglistitems (listid, ingredient, measurement, quantity, comment)"
                    + " VALUES (@listid, @ingredient, @measurement, @quantity, @comment);";
                insertCmd.Parameters.AddWithValue("@listid", string.Empty);
                insertCmd.Parameters.AddWithValue("@ingredient", string.Empty);
                insertCmd.Parameters.AddWithValue("@measurement", string.Empty);
                insertCmd.Parameters.AddWithValue("@quantity", 0.0);
                insertCmd.Parameters.AddWithValue("@comment", string.Empty);

                updateCmd.Transaction = transaction;
                // Quantities add up rather than being replaced. Adding 3 cups of milk to an
                // existing row of 2 cups leaves a single row of 5 cups.
                updateCmd.CommandText = "UPDATE shoppinglistitems SET quantity = quantity + @quantity WHERE itemid = @itemid";
                updateCmd.Parameters.AddWithValue("@quantity", 0.0);
                updateCmd.Parameters.AddWithValue("@itemid", 0);

                foreach (var item in items)
                {
                    checkCmd.Parameters["@listid"].Value = item.ListID;
                    checkCmd.Parameters["@ingredient"].Value = item.Ingredient;
                    checkCmd.Parameters["@measurement"].Value = item.Measurement;
                    checkCmd.Parameters["@comment"].Value = item.Comment;

                    // ExecuteScalar returns null when no row matches, and Convert.ToInt32(null)
                    // gives 0. Item ids come from an AUTOINCREMENT column that starts at 1, so any
                    // value above 0 means a matching row already exists.
                    int id = Convert.ToInt32(checkCmd.ExecuteScalar());
                    // The update path changes an existing row and leaves the return flag false.
                    if (id > 0)
                    {
                        updateCmd.Parameters["@quantity"].Value = item.Quantity;
                        updateCmd.Parameters["@itemid"].Value = id;
                        updateCmd.ExecuteNonQuery();
                    }
                    else
                    {
                        insertCmd.Parameters["@listid"].Value = item.ListID;
                        insertCmd.Parameters["@ingredient"].Value = item.Ingredient;
                        insertCmd.Parameters["@measurement"].Value = item.Measurement;
                        insertCmd.Parameters["@quantity"].Value = item.Quantity;
                        insertCmd.Parameters["@comment"].Value = item.Comment;
                        insertCmd.ExecuteNonQuery();
                        updated = true;
                    }
                }
            }

            return updated;
        }

        /// <summary>
        /// Updates the table record of the specified shopping list item.
        /// </summary>
        /// <param name="item">The shopping item to update.</param>
        public static void EditShoppingListItem(IShoppingListItem item)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "UPDATE shoppinglistitems SET listid = @listid, ingredient = @ingredient, "
                        + "measurement = @measurement, quantity = @quantity, comment = @comment WHERE itemid = @id";
                    cmd.Parameters.AddWithValue("@listid", item.ListID);
                    cmd.Parameters.AddWithValue("@ingredient", item.Ingredient);
                    cmd.Parameters.AddWithValue("@measurement", item.Measurement);
                    cmd.Parameters.AddWithValue("@quantity", item.Quantity);
                    cmd.Parameters.AddWithValue("@comment", item.Comment);
                    cmd.Parameters.AddWithValue("@id", item.ID);
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Deletes a shopping list item from the database.
        /// </summary>
        /// <param name="item">The list item to delete.</param>
        public static void DeleteShoppingListItem(IShoppingListItem item)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM shoppinglistitems WHERE itemid = @id";
                    cmd.Parameters.AddWithValue("@id", item.ID);
                    if (cmd.ExecuteNonQuery() < 1)
                    {
                        throw new PelteDexException(521, "Item not found");
                    }
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Adds records for each of the provided recipes.
        /// </summary>
        /// <param name="recipes">The recipe(s) to add to the database.</param>
        /// <param name="logHandler">The logger to write error messages to.</param>
        public static void AddRecipes(IEnumerable<IRecipe> recipes, StatusChangedEventHandler logHandler)
        {
            AddRecipes(recipes, logHandler, DalConfigurationManager.FilePath);
        }
        
        /// <summary>
        /// Adds records for each of the provided recipes.
        /// </summary>
        /// <param name="recipes">The recipe(s) to add to the database.</param>
        /// <param name="logHandler">The logger to write error messages to.</param>
        /// <param name="fileName">An absolute path pointing to the database file.</param>
        public static void AddRecipes(IEnumerable<IRecipe> recipes, StatusChangedEventHandler logHandler, string fileName)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = new SQLiteConnection("Data Source=" + fileName);
                conn.Open();
                using (SQLiteTransaction trans = conn.BeginTransaction())
                using (SQLiteCommand cmd = conn.CreateCommand())
                using (SQLiteCommand cmd2 = conn.CreateCommand())
                using (SQLiteCommand cmdExists = conn.CreateCommand())
                using (SQLiteCommand cmdIdExists = conn.CreateCommand())
                using (SQLiteCommand cmd4 = conn.CreateCommand())
                {
                    cmd.Transaction = trans;
                    cmd2.Transaction = trans;
                    cmdExists.Transaction = trans;
                    cmdIdExists.Transaction = trans;
                    cmd4.Transaction = trans;

                    cmd.CommandText = "INSERT INTO recipes (id, name, description, note, directions, "
                        + "categories, servings, icon, rating, preheat, username, preptime, ingredientsorting)"
                        + "VALUES (@id, @name, @description, @note, @directions, @categories, @servings, "
                        + "@icon, @rating, @preheat, @username, @preptime, @ingredientsorting)";
                    cmd.Parameters.AddWithValue("@id", string.Empty);
                    cmd.Parameters.AddWithValue("@name", string.Empty);
                    cmd.Parameters.AddWithValue("@description", string.Empty);
                    cmd.Parameters.AddWithValue("@note", string.Empty);
                    cmd.Parameters.AddWithValue("@directions", string.Empty);
                    cmd.Parameters.AddWithValue("@categories", string.Empty);
                    cmd.Parameters.AddWithValue("@servings", 0);
                    cmd.Parameters.AddWithValue("@icon", string.Empty);
                    cmd.Parameters.AddWithValue("@rating", 0);
                    cmd.Parameters.AddWithValue("@preheat", 0);
                    cmd.Parameters.AddWithValue("@preptime", 0);
                    cmd.Parameters.AddWithValue("@username", string.Empty);
                    cmd.Parameters.AddWithValue("@ingredientsorting", 0);

                    cmd2.CommandText = "INSERT INTO ingredients (recipe, ingredient, measurement, quantity, comment, sortorder)"
                        + "VALUES (@recipe, @ingredient, @measurement, @quantity, @comment, @sortorder)";
                    cmd2.Parameters.AddWithValue("@recipe", string.Empty);
                    cmd2.Parameters.AddWithValue("@ingredient", string.Empty);
                    cmd2.Parameters.AddWithValue("@measurement", string.Empty);
                    cmd2.Parameters.AddWithValue("@quantity", 1.5);
                    cmd2.Parameters.AddWithValue("@comment", string.Empty);
                    cmd2.Parameters.AddWithValue("@sortorder", 0);

                    cmd4.CommandText = "INSERT INTO snapshots (recipeid, filename, caption, flickrid, picasauri) VALUES (@recipe, @filename, @caption, @flickrid, @picasauri)";
                    cmd4.Parameters.AddWithValue("@recipe", string.Empty);
                    cmd4.Parameters.AddWithValue("@filename", string.Empty);
                    cmd4.Parameters.AddWithValue("@caption", string.Empty);
                    cmd4.Parameters.AddWithValue("@flickrid", string.Empty);
                    cmd4.Parameters.AddWithValue("@picasauri", string.Empty);

                    cmdExists.CommandText = "SELECT COUNT(name) FROM recipes WHERE name = @name";
                    cmdExists.Parameters.AddWithValue("@name", string.Empty);

                    cmdIdExists.CommandText = "SELECT COUNT(id) FROM recipes WHERE id = @id";
                    cmdIdExists.Parameters.AddWithValue("@id", string.Empty);

                    foreach (var recipe in recipes)
                    {
                        bool hasData = false;
                        try
                        {
                            cmdExists.Parameters["@name"].Value = recipe.Name;
                            int hasName = Convert.ToInt32(cmdExists.ExecuteScalar());
                            if (hasName > 0)
                            {
                                // The replacement name is looked up on this connection, inside
                                // this transaction, by adding a number to the end.
                                string baseName = recipe.Name;
                                int n = 1;
                                while (hasName > 0)
                                {
                                    n++;
                                    cmdExists.Parameters["@name"].Value = baseName + n;
                                    hasName = Convert.ToInt32(cmdExists.ExecuteScalar());
                                }
                                recipe.Name = baseName + n;
                                if (logHandler != null)
                                {
                                    logHandler(new StatusMessage(string.Format("Recipe name taken, generated new name: '{0}'", recipe.Name),
                                        StatusMessage.StatusMessageType.HasErrors));
                                }
                            }

                            cmdIdExists.Parameters["@id"].Value = recipe.ID;
                            int exists = Convert.ToInt32(cmdIdExists.ExecuteScalar());
                            // New random ids are drawn until one is unused, so a recipe copied
                            // from another database never overwrites an existing row. The loop
                            // ends only when the count comes back 0.
                            while (exists > 0)
                            {
                                // Utils.GenID(true, 10) produces a 10-character id, matching the
                                // TEXT(10) id column.
                                cmdIdExists.Parameters["@id"].Value = Utils.GenID(true, 10);
                                exists = Convert.ToInt32(cmdIdExists.ExecuteScalar());
                            }
                            // The id that was finally chosen is written back to the recipe. The
                            // ingredient and snapshot inserts below read recipe.ID, so they have
                            // to see the same value.
                            recipe.ID = cmdIdExists.Parameters["@id"].Value.ToString();

                            cmd.Parameters["@id"].Value = recipe.ID;
                            cmd.Parameters["@name"].Value = recipe.Name;
                            cmd.Parameters["@description"].Value = recipe.Description;
                            cmd.Parameters["@note"].Value = recipe.Note;
                            cmd.Parameters["@directions"].Value = recipe.Directions;
                            // Categories are stored as one comma-separated string. GetCategories
                            // and GetRecipes split it back on commas.
                            cmd.Parameters["@categories"].Value = Utils.Implode(recipe.Categories, ",", true);
                            cmd.Parameters["@servings"].Value = recipe.Servings;
                            cmd.Parameters["@icon"].Value = recipe.Icon;
                            cmd.Parameters["@rating"].Value = recipe.Rating;
                            cmd.Parameters["@preheat"].Value = recipe.Preheat;
                            cmd.Parameters["@preptime"].Value = recipe.PrepTime;
                            cmd.Parameters["@username"].Value = recipe.Author;
                            cmd.Parameters["@ingredientsorting"].Value = (int)recipe.IngredientSorting;
                            cmd.ExecuteNonQuery();

                            if (logHandler != null)
                            {
                                logHandler(new StatusMessage(string.Format("Added recipe '{0}'", recipe.Name),
                                    StatusMessage.StatusMessageType.Success));
                            }

                            hasData = true;
                        }
                        catch (Exception ex)
                        {
                            if (logHandler != null)
                            {
                                logHandler(new StatusMessage(string.Format("Could not add recipe '{0}': {1}", recipe.Name, ex.Message),
                                    StatusMessage.StatusMessageType.HasErrors));
                            }
                        }

                        // Ingredients and snapshots are written only when the recipe row went in.
                        // Without it, they would refer to a recipe id that has no row.
                        if (hasData)
                        {
                            cmd2.Parameters["@recipe"].Value = recipe.ID;
                            foreach (var ingredient in recipe.Ingredients)
                            {
                                try
                                {
                                    cmd2.Parameters["@ingredient"].Value = ingredient.Name;
                                    cmd2.Parameters["@measurement"].Value = ingredient.Measurement;
                                    cmd2.Parameters["@quantity"].Value = ingredient.Quantity;
                                    cmd2.Parameters["@comment"].Value = ingredient.Comment;
                                    cmd2.Parameters["@sortorder"].Value = ingredient.SortOrder;
                                    cmd2.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    // Ingredients have the primary key (recipe, ingredient) with
                                    // NOCASE, so the same name twice in one recipe, even in
                                    // different case, raises a constraint violation and is logged
                                    // as a duplicate.
                                    if (ex.Message.ToLower(CultureInfo.InvariantCulture).Contains("constraint violation"))
                                    {
                                        if (logHandler != null)
                                        {
                                            logHandler(new StatusMessage(string.Format("Ingredient '{0}' already exists in recipe {1}",
                                                ingredient.Name, recipe.Name), StatusMessage.StatusMessageType.HasErrors));
                                        }
                                    }
                                    else
                                    {
                                        if (logHandler != null)
                                        {
                                            logHandler(new StatusMessage(string.Format("Could not add ingredient '{0}' ({1})",
                                                ingredient.Name, ex.Message), StatusMessage.StatusMessageType.HasErrors));
                                        }
                                    }
                                }
                            }

                            cmd4.Parameters["@recipe"].Value = recipe.ID;
                            foreach (var snapshot in recipe.Snapshots)
                            {
                                // Snapshots with an empty file id are skipped, because filename is
                                // part of the snapshot primary key.
                                if (snapshot.ID.Length > 0)
                                {
                                    try
                                    {
                                        cmd4.Parameters["@filename"].Value = snapshot.ID;
                                        cmd4.Parameters["@caption"].Value = snapshot.Caption;
                                        cmd4.Parameters["@flickrid"].Value = snapshot.FlickrID;
                                        cmd4.Parameters["@picasauri"].Value = snapshot.PicasaUri;
                                        cmd4.ExecuteNonQuery();
                                    }
                                    catch (Exception ex)
                                    {
                                        if (logHandler != null)
                                        {
                                            logHandler(new StatusMessage(string.Format("Could not add snapshot: {0}", ex.Message),
                                                StatusMessage.StatusMessageType.HasErrors));
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The commit runs even when some recipes or ingredients failed, so every row
                    // that was inserted is kept. Failures are reported only through the log
                    // handler.
                    trans.Commit();
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }

        }

        /// <summary>
        /// Updates the table records of the specified recipe. If a record doesn't already exist, 
        /// it will be created. This won't overwrite an existing recipe. 
        /// </summary>
        /// <param name="recipe">The recipe to update.</param>
        public static void EditRecipe(IRecipe recipe)
        {
            SQLiteConnection conn = null;
            var errors = new List<Exception>();
            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    using (SQLiteCommand cmd = conn.CreateCommand())
                    {
                        /* recipe info */
                        cmd.Transaction = trans;
                        cmd.CommandText = "UPDATE recipes SET name = @name, description = @description, note = @note,"
                            + " directions = @directions, categories = @categories, servings = @servings, icon = @icon,"
                            + " rating = @rating, preheat = @preheat, username = @username, preptime = @preptime,"
                            + " ingredientsorting = @ingredientsorting"
                            + " WHERE id = @id";
                        cmd.Parameters.AddWithValue("@name", recipe.Name);
                        cmd.Parameters.AddWithValue("@description", recipe.Description);
                        cmd.Parameters.AddWithValue("@note", recipe.Note);
                        cmd.Parameters.AddWithValue("@directions", recipe.Directions);
                        cmd.Parameters.AddWithValue("@categories", Utils.Implode(recipe.Categories, ",", true));
                        cmd.Parameters.AddWithValue("@servings", recipe.Servings);
                        cmd.Parameters.AddWithValue("@icon", recipe.Icon);
                        cmd.Parameters.AddWithValue("@rating", recipe.Rating);
                        cmd.Parameters.AddWithValue("@preheat", recipe.Preheat);
                        cmd.Parameters.AddWithValue("@id", recipe.ID);
                        cmd.Parameters.AddWithValue("@preptime", recipe.PrepTime);
                        cmd.Parameters.AddWithValue("@username", recipe.Author);
                        cmd.Parameters.AddWithValue("@ingredientsorting", (int)recipe.IngredientSorting);
                        cmd.ExecuteNonQuery();

                        // The parameters are cleared so values bound for the UPDATE are not
                        // carried into the next statement.
                        cmd.Parameters.Clear();


                        /* deleting ingredients */
                        cmd.CommandText = "DELETE FROM ingredients WHERE recipe = @recipe";
                        // The ingredients are deleted and reinserted, not diffed. The full list on
                        // the recipe object becomes the stored list.
                        cmd.Parameters.AddWithValue("@recipe", recipe.ID);
                        cmd.ExecuteNonQuery();


                        /* adding new ingredients */
                        cmd.CommandText = "INSERT INTO ingredients (recipe, ingredient, measurement,"
                            + "quantity, comment, sortorder) VALUES (@recipe, @ingredient, @measurement,"
                            + "@quantity, @comment, @sortorder)";
                        cmd.Parameters.AddWithValue("@ingredient", string.Empty);
                        cmd.Parameters.AddWithValue("@measurement", string.Empty);
                        cmd.Parameters.AddWithValue("@quantity", 1.5);
                        cmd.Parameters.AddWithValue("@comment", string.Empty);
                        cmd.Parameters.AddWithValue("@sortorder", 0);
                        foreach (var ingredient in recipe.Ingredients)
                        {
                            try
                            {
                                cmd.Parameters["@ingredient"].Value = ingredient.Name;
                                cmd.Parameters["@measurement"].Value = ingredient.Measurement;
                                cmd.Parameters["@quantity"].Value = ingredient.Quantity;
                                cmd.Parameters["@comment"].Value = ingredient.Comment;
                                cmd.Parameters["@sortorder"].Value = ingredient.SortOrder;
                                cmd.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                // A constraint error here means two ingredients share a name,
                                // compared without regard to case, since (recipe, ingredient) is
                                // the key.
                                if (ex.Message.ToLowerInvariant().Contains("constraint"))
                                {
                                    errors.Add(new Exception("Recipe already contains ingredient: "
                                        + ingredient.Name, ex));
                                }
                                else
                                {
                                    errors.Add(new Exception("Error adding ingredient: "
                                        + ex.Message, ex));
                                }
                            }
                        }

                        // The parameters are cleared again because the snapshot INSERT uses a
                        // different parameter set.
                        cmd.Parameters.Clear();


                        /* snapshots */
                        cmd.CommandText = "DELETE FROM snapshots WHERE recipeid = @recipe";
                        cmd.Parameters.AddWithValue("@recipe", recipe.ID);
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "INSERT INTO snapshots (recipeid, filename, caption, flickrid, picasauri) "
                            + "VALUES (@recipe, @filename, @caption, @flickrid, @picasauri)";
                        cmd.Parameters.AddWithValue("@recipe", recipe.ID);
                        cmd.Parameters.AddWithValue("@filename", string.Empty);
                        cmd.Parameters.AddWithValue("@caption", string.Empty);
                        cmd.Parameters.AddWithValue("@flickrid", string.Empty);
                        cmd.Parameters.AddWithValue("@picasauri", string.Empty);
                        foreach (var snapshot in recipe.Snapshots)
                        {
                            if (snapshot.ID.Length > 0)
                            {
                                try
                                {
                                    cmd.Parameters["@filename"].Value = snapshot.ID;
                                    cmd.Parameters["@caption"].Value = snapshot.Caption;
                                    cmd.Parameters["@flickrid"].Value = snapshot.FlickrID;
                                    cmd.Parameters["@picasauri"].Value = snapshot.PicasaUri;
                                    cmd.ExecuteNonQuery();
                                }
                                catch (Exception ex)
                                {
                                    errors.Add(new Exception("Error adding ingredient: "
                                        + ex.Message, ex));
                                }
                            }
                        }
                    }

                    // The commit happens before the collected errors are thrown. The recipe row
                    // and every ingredient or snapshot that did insert stay saved even when a
                    // MultipleException follows.
                    trans.Commit();
                }

                if (errors.Count > 0)
                {
                    throw new Galrador.Exceptions.MultipleException(errors);
                }           
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Deletes the records for the specified recipe.
        /// </summary>
        /// <param name="recipe">The recipe to delete.</param>
        public static void DeleteRecipe(IRecipe recipe)
        {
            DeleteRecipes(new IRecipe[] { recipe });
        }

        /// <summary>
        /// Deletes the records for the specified recipes.
        /// </summary>
        /// <param name="recipes">The recipes to delete.</param>
        public static void DeleteRecipes(IEnumerable<IRecipe> recipes)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM recipes WHERE id = @id";
                    cmd.Parameters.AddWithValue("@id", string.Empty);

                    foreach (var recipe in recipes)
                    {
                        cmd.Parameters["@id"].Value = recipe.ID;
                        // The command text is reset on every pass because the previous pass left
                        // the command on the meals DELETE.
                        cmd.CommandText = "DELETE FROM recipes WHERE id = @id";
                        cmd.ExecuteNonQuery();

                        // The recipe's ingredients, snapshots and planned meals are removed by
                        // explicit DELETEs, because the schema declares no foreign keys or
                        // cascades.
                        cmd.CommandText = "DELETE FROM ingredients WHERE recipe = @id";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "DELETE FROM snapshots WHERE recipeid = @id";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "DELETE FROM meals WHERE recipeid = @id";
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Returns a list of all of the recipes in the database.
        /// </summary>
        /// <returns>A list of all of the recipes in the database.</returns>
        public static List<IRecipe> GetRecipes()
        {
            return GetRecipes(DalConfigurationManager.FilePath);
        }

        /// <summary>
        /// Returns a list of all of the recipes in the database.
        /// </summary>
        /// <param name="fileName">An absolute path pointing to the database file.</param>
        /// <returns>A list of all of the recipes in the database.</returns>
        public static List<IRecipe> GetRecipes(string fileName)
        {
            SQLiteConnection conn = null;
            List<IRecipe> recipes = new List<IRecipe>();

            try
            {
                conn = new SQLiteConnection("Data Source=" + fileName);
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM recipes";
                    SQLiteDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        try
                        {
                            // Empty entries are dropped, so a blank categories column yields an
                            // empty array.
                            string[] categories = reader["categories"].ToString().
                                Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();

                            string id = reader["id"].ToString();

                            recipes.Add(new RecipeBase(id,
                                reader["name"].ToString(),
                                reader["description"].ToString(),
                                reader["note"].ToString(),
                                Convert.ToInt32(reader["preptime"]),
                                categories,
                                reader["directions"].ToString(),
                                double.Parse(reader["servings"].ToString()),
                                int.Parse(reader["rating"].ToString()),
                                int.Parse(reader["preheat"].ToString()),
                                reader["icon"].ToString(),
                                DateTime.Parse((reader["lastmod"] ?? "2000-01-01").ToString()),
                                Convert.ToString(reader["username"]),
                                (IngredientSortingOptions)Enum.Parse(typeof(IngredientSortingOptions),
                                Convert.ToString(reader["ingredientsorting"]) ?? "0",
                                    true)));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Error loading recipe: {0}", ex.Message);
                        }
                    }
                    reader.Close();

                    // One command is reused for every recipe, with only the @recipe value
                    // changing. The reader has to be closed before the next ExecuteReader.
                    cmd.CommandText = "SELECT * FROM ingredients WHERE recipe = @recipe";
                    cmd.Parameters.AddWithValue("@recipe", string.Empty);
                    cmd.Parameters.AddWithValue("@order", "Name");

                    foreach (var recipe in recipes)
                    {
                        cmd.Parameters["@recipe"].Value = recipe.ID;
                        reader = cmd.ExecuteReader();

                        while (reader.Read())
                        {
                            try
                            {
                                var ingredient = new IngredientBase(reader["ingredient"].ToString(),
                                    reader["measurement"].ToString(),
                                    reader["comment"].ToString(),
                                    double.Parse(reader["quantity"].ToString()),
                                    Convert.ToInt32(reader["sortorder"]));
                                recipe.Ingredients.Add(ingredient);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("Error adding ingredient to recipe '{0}': {1}",
                                    recipe.Name, ex.Message);
                            }
                        }
                        reader.Close();

                        // Any other sorting value keeps the order the rows came back from the
                        // database.
                        switch (recipe.IngredientSorting)
                        {
                            case IngredientSortingOptions.Name:
                                recipe.Ingredients = new List<IIngredient>(
                                    recipe.Ingredients.OrderBy(i => i.Name));
                                break;
                            case IngredientSortingOptions.Order:
                                recipe.Ingredients = new List<IIngredient>(
                                    recipe.Ingredients.OrderBy(i => i.SortOrder));
                                break;
                        }
                    }

                    using (SQLiteCommand cmd2 = conn.CreateCommand())
                    {
                        cmd2.CommandText = "SELECT * FROM snapshots WHERE recipeid = @recipe";
                        cmd2.Parameters.AddWithValue("@recipe", string.Empty);

                        SQLiteDataReader r = null;
                        foreach (var recipe in recipes)
                        {
                            try
                            {
                                cmd2.Parameters["@recipe"].Value = recipe.ID;
                                r = cmd2.ExecuteReader();

                                while (r.Read())
                                {
                                    recipe.Snapshots.Add(new SnapshotBase(recipe.ID,
                                        r["filename"].ToString(), r["caption"].ToString(), r["flickrid"].ToString(), r["picasauri"].ToString()));
                                }
                            }
                            catch
                            {
                                Console.WriteLine("Error loading snapshots for {0}", recipe.Name);
                            }
                            finally
                            {
                                // The reader is closed in finally so the next recipe's query can
                                // run even after a read failure.
                                if (r != null && r.IsClosed == false)
                                {
                                    try
                                    {
                                        r.Close();
                                    }
                                    catch { }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
            return recipes;
        }

        /// <summary>
        /// Gets the recipe with the specfied ID.
        /// </summary>
        /// <param name="id">The ID of the recipe to get.</param>
        /// <returns>The recipe found in the database.</returns>
        public static IRecipe GetRecipe(string id)
        {
            SQLiteConnection conn = null;
            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // The connection is closed in finally after GetRecipe returns, so the recipe
                    // and its lists are fully loaded before that.
                    return GetRecipe(id, cmd);
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Gets the recipe with the specfied ID.
        /// </summary>
        /// <param name="id">The ID of the recipe to get.</param>
        /// <param name="cmd">An existing database command.</param>
        /// <returns>The recipe found in the database.</returns>
        public static IRecipe GetRecipe(string id, SQLiteCommand cmd)
        {
            /* recipe info */
            cmd.CommandText = "SELECT * FROM recipes WHERE id = @recipe";
            // The parameter is added to the caller's command and stays bound. The ingredient and
            // snapshot queries below reuse @recipe without binding it again.
            cmd.Parameters.AddWithValue("@recipe", id);
            IRecipe recipe;
            SQLiteDataReader reader = cmd.ExecuteReader();
            // A missing id throws rather than returning null.
            if (!reader.Read())
            {
                throw new PelteDexException(524, "Recipe not found");
            }

            // Unlike GetRecipes, empty entries are kept here, so a blank categories column yields
            // one empty string.
            string[] categories = reader["categories"].ToString().Split(new char[] { ',' }).ToArray();
            recipe = new RecipeBase(id,
                reader["name"].ToString(),
                reader["description"].ToString(),
                reader["note"].ToString(),
                Convert.ToInt32(reader["preptime"]),
                categories,
                reader["directions"].ToString(),
                double.Parse(reader["servings"].ToString()),
                int.Parse(reader["rating"].ToString()),
                int.Parse(reader["preheat"].ToString()),
                reader["icon"].ToString(),
                DateTime.Parse((reader["lastmod"] ?? "2000-01-01").ToString()),
                Convert.ToString(reader["username"]),
                (IngredientSortingOptions)Enum.Parse(typeof(IngredientSortingOptions),
                Convert.ToString(reader["ingredientsorting"]) ?? "0",
                true));
            // The reader must be closed before the command runs again for ingredients.
            reader.Close();

            /* ingredients */
            cmd.CommandText = "SELECT * FROM ingredients WHERE recipe = @recipe";
            reader = cmd.ExecuteReader();

            while (reader.Read())
            {
                try
                {
                    var ingredient = new IngredientBase(reader["ingredient"].ToString(),
                        reader["measurement"].ToString(),
                        reader["comment"].ToString(),
                        double.Parse(reader["quantity"].ToString()),
                        Convert.ToInt32(reader["sortorder"]));
                    recipe.Ingredients.Add(ingredient);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error adding ingredient to recipe '{0}': {1}",
                        recipe.Name, ex.Message);
                }
            }
            reader.Close();

            switch (recipe.IngredientSorting)
            {
                case IngredientSortingOptions.Name:
                    recipe.Ingredients = new List<IIngredient>(
                        recipe.Ingredients.OrderBy(i => i.Name));
                    break;
                case IngredientSortingOptions.Order:
                    recipe.Ingredients = new List<IIngredient>(
                        recipe.Ingredients.OrderBy(i => i.SortOrder));
                    break;
            }


            /* snapshots */
            cmd.CommandText = "SELECT * FROM snapshots WHERE recipeid = @recipe";
            reader = cmd.ExecuteReader();
            while (reader.Read())
            {
                try
                {
                    recipe.Snapshots.Add(new SnapshotBase(recipe.ID,
                        reader["filename"].ToString(), reader["caption"].ToString(), reader["flickrid"].ToString(), reader["picasauri"].ToString()));
                }
                catch
                {
                    Console.WriteLine("Error loading snapshots for {0}", recipe.Name);
                }
            }
            reader.Close();

            return recipe;
        }

        /// <summary>
        /// Gets the next available name that isn't associated with another recipe in the database. Adds a number to the end.
        /// </summary>
        /// <param name="name">The name to start off with.</param>
        /// <returns>An available recipe name.</returns>
        public static string GetNextAvailableRecipeName(string name)
        {
            string newName = name;

            SQLiteConnection conn = null;
            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT COUNT(id) FROM recipes WHERE name = @name";
                    cmd.Parameters.AddWithValue("@name", name);
                    // The counter starts at 1 and is incremented before the first query, so the
                    // first suffix tried is 2. For "Soup", the names tried are "Soup2", then
                    // "Soup3", and so on. The plain name itself is never checked here.
                    int recipeId = 1;
                    int n = 1;
                    // Despite its name, recipeId holds a row count. The loop stops at the first
                    // name that no recipe uses.
                    while (recipeId > 0)
                    {
                        n++;
                        cmd.Parameters[0].Value = name + n;
                        recipeId = Convert.ToInt32(cmd.ExecuteScalar());
                    }

                    // The result is rebuilt from the last n, which equals the value last bound to
                    // the parameter.
                    newName = name + n;
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }

            return newName;
        }


        /// <summary>
        /// Gets a concise list of distinct ingredients from the current configurations database.
        /// </summary>
        /// <returns>The ingredient list.</returns>
        public static List<string> GetIngredients()
        {
            SQLiteConnection conn = null;
            List<string> ingredients = new List<string>();

            try
            {
                conn = GetConnection();
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT DISTINCT ingredient FROM ingredients ORDER BY ingredient";
                    SQLiteDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        string current = (reader[0] ?? string.Empty).ToString();

                        if (!string.IsNullOrEmpty(current))
                        {
                            ingredients.Add(current);
                        }
                    }
                    reader.Close();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }

            return ingredients;
        }

        /// <summary>
        /// Adds an image snapshot.
        /// </summary>
        /// <param name="snapshot">The snapshot item to add.</param>
        public static void AddSnapshot(ISnapshot snapshot)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "INSERT INTO snapshots (recipeid, filename, caption) "
                        + "VALUES (@recipe, @filename, @caption)";
                    cmd.Parameters.AddWithValue("@recipe", snapshot.Recipe);
                    cmd.Parameters.AddWithValue("@filename", snapshot.ID);
                    cmd.Parameters.AddWithValue("@caption", snapshot.Caption);
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Edits a snapshot record.
        /// </summary>
        /// <param name="snapshot">The snapshot info to be used while updating the record.</param>
        public static void EditSnapshot(ISnapshot snapshot)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "UPDATE snapshots SET flickrid = @flickrid, picasauri = @picasauri, caption = @caption "
                        + "WHERE recipeid = @recipe AND filename = @filename";
                    cmd.Parameters.AddWithValue("@recipe", snapshot.Recipe);
                    cmd.Parameters.AddWithValue("@filename", snapshot.ID);
                    cmd.Parameters.AddWithValue("@caption", snapshot.Caption);
                    cmd.Parameters.AddWithValue("@flickrid", snapshot.FlickrID);
                    cmd.Parameters.AddWithValue("@picasauri", snapshot.PicasaUri);
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Deletes a snapshot.
        /// </summary>
        /// <param name="snapshot">The snapshot to delete.</param>
        public static void DeleteSnapshot(ISnapshot snapshot)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM snapshots WHERE recipeid = @recipe AND filename = @filename";
                    cmd.Parameters.AddWithValue("@recipe", snapshot.Recipe);
                    cmd.Parameters.AddWithValue("@filename", snapshot.ID);
                    cmd.ExecuteNonQuery();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Updates the saved id of the specified snapshot.
        /// </summary>
        /// <param name="snapshot">The snapshot to update.</param>
        public static void UpdateSnapshotID(ISnapshot snapshot)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "UPDATE snapshots SET flickrid = @flickrid, picasauri = @picasauri "
                        + "WHERE recipeid = @recipe AND filename = @filename";
                    cmd.Parameters.AddWithValue("@recipe", snapshot.Recipe);
                    cmd.Parameters.AddWithValue("@filename", snapshot.ID);
                    cmd.Parameters.AddWithValue("@flickrid", snapshot.FlickrID);
                    cmd.Parameters.AddWithValue("@picasauri", snapshot.PicasaUri);

                    // A result of 0 means no row with that recipe and filename exists, so the
                    // snapshot is inserted with its caption instead.
                    if (cmd.ExecuteNonQuery() == 0)
                    {
                        cmd.CommandText = "INSERT INTO snapshots (recipeid, filename, caption, flickrid, picasauri) "
                        + "VALUES (@recipe, @filename, @caption, @flickrid, @picasauri)";
                        cmd.Parameters.AddWithValue("@caption", snapshot.Caption);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Gets a list of all of the snapshots in the database.
        /// </summary>
        /// <returns>A list of all of the snapshots in the database.</returns>
        public static IEnumerable<ISnapshot> GetSnapshots()
        {
            SQLiteConnection conn = null;
            List<ISnapshot> snapshots = new List<ISnapshot>();

            try
            {
                conn = GetConnection();
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM snapshots";
                    SQLiteDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        snapshots.Add(new SnapshotBase(reader["recipeid"].ToString(),
                            reader["filename"].ToString(), reader["caption"].ToString(), 
                            reader["flickrid"].ToString(), reader["picasauri"].ToString()));
                    }
                    reader.Close();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
            return snapshots;
        }






        /// <summary>
        /// Adds a new meal record in the database.
        /// </summary>
        /// <param name="meal">The meal to add.</param>
        public static void AddPlannedMeal(IPlannedMeal meal)
        {
            AddPlannedMeals(new IPlannedMeal[] { meal });
        }

        /// <summary>
        /// Adds new meal records in the database.
        /// </summary>
        /// <param name="meals">The meals to add.</param>
        public static void AddPlannedMeals(IEnumerable<IPlannedMeal> meals)
        {
            AddPlannedMeals(meals, DalConfigurationManager.FilePath);
        }

        /// <summary>
        /// Adds new meal records in the database.
        /// </summary>
        /// <param name="meals">The meals to add.</param>
        /// <param name="filename">The file to operate on.</param>
        public static void AddPlannedMeals(IEnumerable<IPlannedMeal> meals, string filename)
        {
            var errors = new List<Exception>();

            SQLiteConnection conn = null;
            try
            {
                conn = GetConnection(filename);
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "INSERT INTO meals (mealid, recipeid, servings, mealtime, date) "
                        + "VALUES (@mealId, @recipeid, @servings, @mealtime, @date)";
                    cmd.Parameters.AddWithValue("@mealid", string.Empty);
                    cmd.Parameters.AddWithValue("@recipeid", string.Empty);
                    cmd.Parameters.AddWithValue("@servings", string.Empty);
                    cmd.Parameters.AddWithValue("@mealtime", string.Empty);
                    cmd.Parameters.AddWithValue("@date", string.Empty);

                    foreach (IPlannedMeal meal in meals)
                    {
                        cmd.Parameters["@mealid"].Value = meal.MealID;
                        cmd.Parameters["@recipeid"].Value = meal.Recipe.ID;
                        cmd.Parameters["@servings"].Value = meal.Servings;
                        cmd.Parameters["@mealtime"].Value = meal.MealTime;
                        // This format has to match the one used in GetPlannedMeals and
                        // EditPlannedMeal, or the date filters stop matching.
                        cmd.Parameters["@date"].Value = meal.Date.ToString("yyyy-MM-dd");

                        try
                        {
                            // Each meal is inserted on its own, with no transaction. Meals that
                            // succeed stay saved, and the failures are thrown together afterwards
                            // as one MultipleException.
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            errors.Add(new PelteDexException(
                                string.Format("Error adding meal at {0} on {1}: {2}", 
                                    meal.MealTime.ToString(), meal.Date.ToLongDateString(), ex.Message)));
                        }
                    }
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }

            if (errors.Count > 0)
            {
                throw new MultipleException(errors);
            }
        }

        /// <summary>
        /// Edits the meal information.
        /// </summary>
        /// <param name="meal">The meal to update.</param>
        public static void EditPlannedMeal(IPlannedMeal meal)
        {
            // The check runs before any connection opens, because meal.Recipe.ID is dereferenced
            // below.
            if (meal.Recipe == null)
            {
                throw new PelteDexException("Recipe must be specified");
            }

            SQLiteConnection conn = null;
            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "UPDATE meals SET recipeid = @recipeid, servings = @servings, mealtime = @mealtime,"
                        + " date = @date WHERE mealid = @mealid";
                    cmd.Parameters.AddWithValue("@mealid", meal.MealID);
                    cmd.Parameters.AddWithValue("@recipeid", meal.Recipe.ID);
                    cmd.Parameters.AddWithValue("@servings", meal.Servings);
                    cmd.Parameters.AddWithValue("@mealtime", meal.MealTime);
                    cmd.Parameters.AddWithValue("@date", meal.Date.ToString("yyyy-MM-dd"));
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Deletes a meal.
        /// </summary>
        /// <param name="meal">The meal to delete.</param>
        public static void DeletePlannedMeal(IPlannedMeal meal)
        {
            SQLiteConnection conn = null;
            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM meals WHERE mealid = @mealid";
                    cmd.Parameters.AddWithValue("@mealid", meal.MealID);
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Gets a list of all of the planned meals.
        /// </summary>
        /// <returns>The list of meals.</returns>
        public static IList<IPlannedMeal> GetPlannedMeals()
        {
            return GetPlannedMeals(null, null, null);
        }

        /// <summary>
        /// Gets a list of planned meals for a particular day.
        /// </summary>
        /// <param name="date">The date of the meals to get.</param>
        /// <returns>The list of meals.</returns>
        public static IList<IPlannedMeal> GetPlannedMeals(DateTime date)
        {
            return GetPlannedMeals(date, null, null);
        }

        /// <summary>
        /// Gets a list of planned meals taking place between two dates (inclusive).
        /// </summary>
        /// <param name="startDate">The starting date of the meal query.</param>
        /// <param name="endDate">The ending date of the meal query.</param>
        /// <returns>The list of meals.</returns>
        public static IList<IPlannedMeal> GetPlannedMeals(DateTime startDate, DateTime endDate)
        {
            return GetPlannedMeals(startDate, endDate, null);
        }


        /// <summary>
        /// Gets a list of planned meals
        /// </summary>
        /// <param name="startDate">The date of the meals to get or the starting date of the range.</param>
        /// <param name="endDate">The ending date of the range (ignored if startDate is null).</param>
        /// <param name="mealTime">The meal time to limit the search by.</param>
        /// <returns>The list of meals.</returns>
        public static IList<IPlannedMeal> GetPlannedMeals(DateTime? startDate, DateTime? endDate, Constants.MealTimes? mealTime)
        {
            SQLiteConnection conn = null;
            List<IPlannedMeal> meals = new List<IPlannedMeal>();

            try
            {
                conn = GetConnection();
                conn.Open();
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    /* create a dictionary of ids and recipes for easy lookup */
                    var recipeList = GetRecipes();
                    // ToDictionary throws when two recipes share an id. The id is the primary key
                    // in the recipes table, so rows read from it are unique.
                    var recipes = recipeList.ToDictionary(r => r.ID, r => r);

                    /* build up the where-clause based on supplied args */
                    var sql = new StringBuilder("SELECT * FROM meals");

                    bool isFirst = true;
                    // The endDate is used only together with startDate. With startDate alone, the
                    // query matches that single day.
                    if (startDate.HasValue && endDate.HasValue)
                    {
                        // Dates are stored as "yyyy-MM-dd" text, so string comparison orders them
                        // the same way as the calendar, and the range is inclusive at both ends.
                        // For example, 2010-03-01 to 2010-03-07 matches seven days.
                        sql.Append(" WHERE date >= @startDate AND date <= @endDate");
                        cmd.Parameters.AddWithValue("@startDate", startDate.Value.ToString("yyyy-MM-dd"));
                        cmd.Parameters.AddWithValue("@endDate", endDate.Value.ToString("yyyy-MM-dd"));
                        isFirst = false;
                    }
                    else if (startDate.HasValue)
                    {
                        sql.Append(" WHERE date = @date");
                        cmd.Parameters.AddWithValue("@date", startDate.Value.ToString("yyyy-MM-dd"));
                        isFirst = false;
                    }

                    if (mealTime.HasValue)
                    {
                        // The meal-time filter starts the WHERE clause when there is no date
                        // filter, and is joined with AND otherwise.
                        sql.Append(isFirst ? " WHERE" : " AND");
                        sql.Append(" mealtime = @mealtime");
                        cmd.Parameters.AddWithValue("@mealtime", mealTime.Value);
                    }

                    cmd.CommandText = sql.ToString();
                    SQLiteDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        string recipeId = reader["recipeid"].ToString();
                        var meal = new PlannedMealBase()
                        {
                            MealID = reader["mealid"].ToString(),
                            Servings = Convert.ToInt32(reader["servings"]),
                            Date = DateTime.Parse((reader["date"] ?? "2000-01-01").ToString()),
                            MealTime = (Constants.MealTimes)Enum.Parse(typeof(Constants.MealTimes), reader["mealtime"].ToString())
                        };

                        /* lookup the recipe */
                        IRecipe recipe = null;
                        // When a meal points to a recipe that is no longer stored, it gets a
                        // placeholder recipe carrying only the id, so Recipe is never null.
                        meal.Recipe = recipes.TryGetValue(recipeId, out recipe) ? recipe : new RecipeBase() { ID = recipeId };

                        meals.Add(meal);
                    }
                    reader.Close();
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }

            return meals;
        }


        /// <summary>
        /// Inserts a row in the fridge table.
        /// </summary>
        /// <param name="ingredientName">The name of the ingredient to add.</param>
        public static void AddToFridge(string ingredientName)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "INSERT INTO fridge (ingredient) VALUES (@ingredient)";
                    cmd.Parameters.AddWithValue("@ingredient", ingredientName);

                    try
                    {
                        cmd.ExecuteNonQuery();
                    }
                    catch
                    {
                        // Any insert failure is reported as a duplicate. The fridge key is the
                        // ingredient with NOCASE, so "Eggs" and "eggs" collide.
                        throw new PelteDexException(507, "Ingredient already exists");
                    }
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// Deletes rows in the fridge table.
        /// </summary>
        /// <param name="ingredientNames">The names of the ingredients to delete.</param>
        public static void DeleteFromFridge(IEnumerable<string> ingredientNames)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM fridge WHERE ingredient = @ingredient";
                    cmd.Parameters.AddWithValue("@ingredient", string.Empty);

                    foreach (var name in ingredientNames)
                    {
                        cmd.Parameters["@ingredient"].Value = name;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }


        /// <summary>
        /// Removes the contents of the fridge table and inserts the specified item names. This method is 
        /// case insensitive and will remove duplicates.
        /// </summary>
        /// <param name="contents">The items that make up the contents of the fridge.</param>
        public static void SetFridgeContents(IEnumerable<string> contents)
        {
            SetFridgeContents(contents, DalConfigurationManager.FilePath);
        }

        /// <summary>
        /// Removes the contents of the fridge table and inserts the specified item names. This method is 
        /// case insensitive and will remove duplicates.
        /// </summary>
        /// <param name="contents">The items that make up the contents of the fridge.</param>
        /// <param name="fileName">An absolute path pointing to the database file.</param>
        public static void SetFridgeContents(IEnumerable<string> contents, string fileName)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection(fileName);
                conn.Open();

                // The delete and the inserts share one transaction, so a failure leaves the old
                // contents in place rather than an empty fridge.
                using (SQLiteTransaction trans = conn.BeginTransaction())
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Transaction = trans;
                    cmd.CommandText = "DELETE FROM fridge";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "INSERT INTO fridge (ingredient) VALUES (@ingredient)";
                    cmd.Parameters.AddWithValue("@ingredient", string.Empty);

                    // Duplicates that differ only in case are dropped before inserting, keeping
                    // the first spelling. Without this, the NOCASE primary key would make the
                    // insert fail.
                    var distinct = contents.Distinct(new CaseInsensitiveStringComparer());
                    foreach (var name in distinct)
                    {
                        cmd.Parameters["@ingredient"].Value = name;
                        cmd.ExecuteNonQuery();
                    }
                    trans.Commit();
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Returns a list of the ingredients that are in the fridge (database).
        /// </summary>
        /// <returns>The fridge contents.</returns>
        public static List<string> GetFridgeContents()
        {
            SQLiteConnection conn = null;
            List<string> items = new List<string>();

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT ingredient FROM fridge ORDER BY ingredient";
                    SQLiteDataReader reader = cmd.ExecuteReader();


                    while (reader.Read())
                    {
                        string name = Convert.ToString(reader[0]);

                        if (!string.IsNullOrEmpty(name))
                        {
                            items.Add(name);
                        }
                    }
                    reader.Close();
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }

            return items;
        }


        /// <summary>
        /// Provides connection management for any operations that execute on a database.
        /// The provided action will be performed on an open connection to the current configuration database.
        /// </summary>
        /// <param name="action">The action to perform.</param>
        private static void Execute(Action<SQLiteConnection> action)
        {
            Execute(action, DalConfigurationManager.FilePath);
        }

        /// <summary>
        /// Provides connection management for any operations that execute on a database.
        /// The provided action will be performed on an open connection to the specified database.
        /// </summary>
        /// <param name="action">The action to perform.</param>
        /// <param name="databasePath">The path pointing to the database file.</param>
        private static void Execute(Action<SQLiteConnection> action, string databasePath)
        {
            SQLiteConnection conn = null;
            try
            {
                conn = GetConnection(databasePath);
                conn.Open();
                action(conn);
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }



        /// <summary>
        /// Creates a brand new database file with a new schema. This will overwrite any existing 
        /// database of the same name.
        /// </summary>
        /// <param name="filename">The path to the database file.</param>
        public static void CreateDatabase(string filename)
        {
            //make sure the directory is created
            System.IO.FileInfo info = new FileInfo(filename);
            // The directory is created first, because SQLiteConnection.CreateFile does not create
            // missing folders.
            if (!info.Directory.Exists)
            {
                info.Directory.Create();
            }

            // CreateFile replaces any existing file at this path with an empty one, so all
            // existing data there is lost.
            SQLiteConnection.CreateFile(filename);
            CreateTables(filename);
        }

        /// <summary>
        /// Creates a new database schema in the current database configuration.
        /// </summary>
        public static void CreateTables()
        {
            CreateTables(DalConfigurationManager.FilePath, true);
        }

        /// <summary>
        /// Creates a new database schema in the provded database.
        /// </summary>
        public static void CreateTables(string fileName)
        {
            CreateTables(fileName, true);
        }

        /// <summary>
        /// Creates a new database schema in the provded database and optionally inserts a sample recipe record.
        /// </summary>
        public static void CreateTables(string fileName, bool addDummyData)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = new SQLiteConnection("Data Source=" + fileName);
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // The lastmod columns are filled by AFTER INSERT and AFTER UPDATE triggers,
                    // not by the code. The Synchronize methods compare those timestamps to choose
                    // the newer record.
                    cmd.CommandText = @"CREATE TABLE recipes (
                            id TEXT(10) PRIMARY KEY NOT NULL,
                            name TEXT(255) NOT NULL,
                            description TEXT,
                            note TEXT,
                            directions TEXT,
                            categories TEXT,
                            servings REAL NOT NULL DEFAULT 1,
                            icon TEXT,
                            rating INT NOT NULL DEFAULT 3,
                            preheat INT NOT NULL DEFAULT 0,
                            lastmod DATETIME,
                            username TEXT,
                            preptime INT NOT NULL DEFAULT 0,
                            ingredientsorting INT NOT NULL DEFAULT 0
                        );
                        CREATE TRIGGER recipeUpdateTime AFTER UPDATE ON recipes
                        BEGIN
                             UPDATE recipes SET lastmod = DATETIME('NOW') WHERE rowid = new.rowid;
                        END;
                        CREATE TRIGGER recipeInsertTime AFTER INSERT ON recipes
                        BEGIN
                             UPDATE recipes SET lastmod = DATETIME('NOW') WHERE rowid = new.rowid;
                        END;
                        CREATE TABLE ingredients (
                            recipe TEXT(10) NOT NULL,
                            ingredient TEXT(255) NOT NULL COLLATE NOCASE,
                            measurement TEXT(255) NOT NULL,
                            quantity REAL NOT NULL,
                            comment TEXT(255), /* mashed, finely chopped etc */
                            sortorder INT NOT NULL DEFAULT 0,
                            PRIMARY KEY (recipe, ingredient)
                        );
                        CREATE TABLE shoppinglists (
                            listid TEXT(10) PRIMARY KEY NOT NULL,
                            name TEXT NOT NULL COLLATE NOCASE,
                            lastmod DATETIME,
                            UNIQUE(name)
                        );
                        CREATE TRIGGER shoppingListUpdateTime AFTER UPDATE ON shoppinglists
                        BEGIN
                             UPDATE shoppinglists SET lastmod = DATETIME('NOW') WHERE rowid = new.rowid;
                        END;
                        CREATE TRIGGER shoppingListInsertTime AFTER INSERT ON shoppinglists
                        BEGIN
                             UPDATE shoppinglists SET lastmod = DATETIME('NOW') WHERE rowid = new.rowid;
                        END;
                        CREATE TABLE shoppinglistitems (
                            itemid INTEGER PRIMARY KEY AUTOINCREMENT,
                            listid TEXT(10) NOT NULL,
                            ingredient TEXT NOT NULL COLLATE NOCASE,
                            measurement TEXT(255) NOT NULL,
                            quantity REAL,
                            comment TEXT,
                            lastmod DATETIME
                        );
                        CREATE TRIGGER shoppingItemUpdateTime AFTER UPDATE ON shoppinglistitems
                        BEGIN
                             UPDATE shoppinglistitems SET lastmod = DATETIME('NOW') WHERE rowid = new.rowid;
                        END;
                        CREATE TRIGGER shoppingItemInsertTime AFTER INSERT ON shoppinglistitems
                        BEGIN
                             UPDATE shoppinglistitems SET lastmod = DATETIME('NOW') WHERE rowid = new.rowid;
                        END;
                        CREATE TABLE snapshots (
                            recipeid TEXT(10) NOT NULL,
                            filename TEXT(10) NOT NULL,
                            caption TEXT,
                            flickrid TEXT DEFAULT '',
                            picasauri TEXT DEFAULT '',
                            PRIMARY KEY (recipeid, filename)
                        );
                        CREATE TABLE subs (
                            id INTEGER PRIMARY KEY AUTOINCREMENT,
                            ingredient TEXT(255) NOT NULL,
                            quantity REAL,
                            measurement TEXT(255),
                            substitutes TEXT NOT NULL,
                            UNIQUE(ingredient,quantity,measurement,substitutes)
                        );
                        CREATE TABLE meals (
                            mealid TEXT(10) PRIMARY KEY,
                            recipeid TEXT(10) NOT NULL,
                            servings REAL NOT NULL DEFAULT 1,
                            date DATETIME NOT NULL,
                            mealtime TEXT NOT NULL
                        );
                        CREATE TABLE usdamappings (
                            ingredientname TEXT(255) COLLATE NOCASE PRIMARY KEY, 
                            foodid INT NOT NULL DEFAULT -1
                        );
                        CREATE TABLE fridge (
                            ingredient TEXT(255) COLLATE NOCASE PRIMARY KEY
                        );
                        CREATE TABLE dictionary (
                            definitionid INTEGER PRIMARY KEY AUTOINCREMENT,
                            term TEXT NOT NULL,
                            definition TEXT
                        );
                        ";
                    // The whole schema runs as one multi-statement command. On a database that
                    // already has any of these tables, it throws partway through.
                    cmd.ExecuteNonQuery();

                    if (addDummyData)
                    {
                        // These inserts list no column names, so the value order must follow the
                        // column order of the CREATE TABLE statements above.
                        cmd.CommandText = @"INSERT INTO [ingredients] values('GLW8961FZM', 'Bananas', '', 2, '(overripe)', 0);
                       INSERT INTO [ingredients] values('GLW8961FZM', 'caster sugar', 'g', 170, '', 1);
                       INSERT INTO [ingredients] values('GLW8961FZM', 'eggs', '', 3, '', 2);
                       INSERT INTO [ingredients] values('GLW8961FZM', 'margarine', 'g', 170, 'soft', 3);
                       INSERT INTO [ingredients] values('GLW8961FZM', 'self raising flour', 'g', 170, '', 4);
                       INSERT INTO [ingredients] values('GLW8961FZM', 'vanilla essence', 'drop', 1, '', 5);
                       INSERT INTO [recipes] values('GLW8961FZM', 'Banana Cake', 'Moist banana cake, easy to make and uses up overipe bananas', '', ' 1. Use a food processor Pre heat oven to 160C / gas mark 3
 2. Add all ingredients and blend until well mixed
 3. Pour into lined loaf tin
 4. Bake for 1 hour
 5. Cool and enjoy
 6. If you are a nut lover, once ingredients are blended add 60g chopped walnuts and blend in to the mixture.

Source: BBC Recipes - http://www.bbcgoodfood.com/recipes/7380/banana-cake', 'Cake,Desserts', 8, 'cupcake_vanilla', 3, 160, '2009-08-08 05:55:54.000', 'BBC Recipes', 0, 0);";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = @"INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Allspice',1,'tsp','1/2 tsp. Cinnamon PLUS 1/2 tsp. ground cloves');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Baking Powder',1,'tsp','1/4 tsp. Soda PLUS 1/2 tsp. Cream of Tartar');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Beef Broth',1,'cup','1 Beef bouillon cube dissolved in 1 cup boiling water');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Bread Crumbs',1,'cup','3/4 cup cracker crumbs');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Brown Sugar',1,'cup','1 cup white sugar PLUS 2 Tbls. Molasses');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Buttermilk or Sour Milk',1,'cup','1 cup fresh milk PLUS 1 Tbls. lemon juice OR vinegar OR ALSO 1 cup yogurt');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Cake Flour',1,'cup','1 cup regular flour MINUS 2 Tbls.');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Capers',1,'tbsp','1 Tbls. chopped green olives');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Celery, fresh',0.5,'cup','1 Tbls. Celery flakes');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Chervil',1,'tsp','1 tsp. dried Parsley flakes PLUS 1/8 tsp. rubbed, dried sage');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Chicken Broth',1,'cup','1 Chicken bouillon cube dissolved in 1 cup boiling water');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Chocolate, unsweetened',1,'oz','3 Tbls. unsweetened cocoa PLUS 1 Tbls. butter');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Cocktail Sauce',1,'cup','1 cup Ketchup PLUS 2 Tbls. Horseradish (to taste)');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Corn Syrup',1,'cup','1 cup sugar dissolved in 1/4 cup hot water');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Cornstarch, for thickening',1,'tbsp','2 Tbls. flour OR 4 tsp. Quick-cooking tapioca OR 2 egg yolks');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Cream',1,'cup','1/2 cup butter PLUS 3/4 cup milk');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Dark Corn Syrup',1,'cup','3/4 cup light corn syrup PLUS 1/4 cup molasses');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Dry Active Yeast',1,'pack','1 cake Compressed Yeast');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Dry Mustard',1,'tsp','1 Tbls. Prepared Mustard');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Egg',1,'whole','2 yolks PLUS 1 Tbls. water (for cookies) OR just 2 yolks (for custards)');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Fresh Herbs, Minced',1,'tbsp','1 tsp. dried herbs');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Garlic Powder',0.125,'tsp','1 average Garlic clove');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Ginger Root',1,'tsp','3/4 tsp. ground ginger');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Honey',1,'cup','3/4 cup Sugar and 1/4 cup Liquid');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Italian Seasoning',1,'tsp','1/4 tsp EACH of: oregano, basil, thyme, rosemary PLUS a dash of cayenne');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Juice of 1 Fresh Lemon',1,'','3-4 Tbls. Lemon Juice');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Juice of 1 Orange, fresh',1,'','6-8 Tbls. Orange juice');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Ketchup or Chili Sauce',1,'cup','1 cup tomato sauce PLUS 1/2 cup sugar AND 2 Tbls. vinegar');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Leeks, sliced',0.5,'cup','1/2 cup sliced shallots or green onions');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Light Corn Syrup',1,'cup','1 cup Sugar PLUS 1/4 cup water');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Milk, Whole',1,'cup','1/2 cup evaporated milk PLUS 1/2 cup water');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Molasses',0.5,'cup','1/2 cup dark corn syrup');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Onion',1,'medium','2 Tbls. Onion flakes');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Oregano',1,'tsp','1 tsp. marjoram');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Pepper, fresh',0.25,'cup','1 Tbls. sweet Pepper flakes');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Poultry Seasoning',1,'tsp','1/4 tsp. ground thyme PLUS 3/4 tsp. ground sage');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Powdered Sugar',1,'cup','1 cup sugar plus 1 tsp. cornstarch');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Pumpkin Pie Spice',1,'tsp','1/2 tsp. Cinnamon, 1/4 tsp. Ginger AND 1/8 tsp. EACH of Nutmeg and ground Cloves');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Self-Rising Flour',1,'cup','1 cup all-purpose flour PLUS 1 1/2 tsp. baking powder AND 1/2 tsp. salt');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Sour Cream',1,'cup','1/3 cup butter AND 2/3 cup milk; OR 1 cup plain Yogurt');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Tapioca',2,'tsp','1 Tbls. flour');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Tartar Sauce',0.5,'cup','6 Tbls. mayonnaise or salad dressing PLUS 2 Tbls. pickle relish');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Tomato Juice',1,'cup','1/2 cup tomato sauce PLUS 1/2 cup water');
INSERT INTO subs (ingredient, quantity, measurement, substitutes) VALUES 	('Tomatoes, canned',1,'cup','1 1/3 cups cut-up, fresh tomatoes, simmered 10 minutes');
";
                        cmd.ExecuteNonQuery();


                        // The default shopping list has the fixed id "_default" and a localized
                        // name. The name column is UNIQUE with NOCASE.
                        cmd.CommandText = "INSERT INTO shoppinglists (listid, name) VALUES ('_default', @name);";
                        cmd.Parameters.AddWithValue("@name", I18nUtils.GetString("Strings", "Default"));
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Clears all of the specified contents from the current configurations database (without removing tables).
        /// </summary>
        public static void ClearDatabase(bool recipes, bool shoppingList, bool substitutes, bool meals, bool dictionary)
        {
            SQLiteConnection conn = null;

            try
            {
                conn = GetConnection();
                conn.Open();

                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // These tables have no cascades, so each child table is cleared explicitly
                    // along with its parent.
                    if (recipes)
                    {
                        cmd.CommandText = "DELETE FROM recipes";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "DELETE FROM ingredients";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "DELETE FROM snapshots";
                        cmd.ExecuteNonQuery();
                    }

                    if (shoppingList)
                    {
                        cmd.CommandText = "DELETE FROM shoppinglists";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "DELETE FROM shoppinglistitems";
                        cmd.ExecuteNonQuery();
                    }

                    if (substitutes)
                    {
                        cmd.CommandText = "DELETE FROM subs";
                        cmd.ExecuteNonQuery();
                    }

                    if (meals)
                    {
                        cmd.CommandText = "DELETE FROM meals";
                        cmd.ExecuteNonQuery();
                    }

                    if (dictionary)
                    {
                        cmd.CommandText = "DELETE FROM dictionary";
                        cmd.ExecuteNonQuery();
                    }

                    //there's no way to remove selected ingredients at this time, so remove the entire fridge contents
                    cmd.CommandText = "DELETE FROM fridge";
                    cmd.ExecuteNonQuery();
                }
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        conn.Close();
                    }
                    catch { }
                }
            }

        }

        /// <summary>
        /// Compares the current database recipes with the recipes from the provided database and 
        /// returns a list of recipes with the most recent version of each recipe.
        /// </summary>
        /// <param name="dbPath">The first database to synchronize against.</param>
        /// <param name="otherDbPath">The database to synchronize with.</param>
        /// <returns>The merged list of recipes with the most recent version of each recipe.</returns>
        public static List<IRecipe> SynchronizeRecipes(string dbPath, string otherDbPath)
        {
            List<IRecipe> first = GetRecipes(dbPath);
            List<IRecipe> other = GetRecipes(otherDbPath);
            List<IRecipe> mergedRecipes = new List<IRecipe>();

            var recipeComparer = new RecipeComparer();
            // Both lists must be sorted with the same comparer the walk below uses.
            // CompareSortedCollections pairs items by stepping through both sorted sequences.
            first.Sort(recipeComparer);
            other.Sort(recipeComparer);

            // Records found on only one side are copied into the result unchanged.
            Action<IRecipe> noAction = mergedRecipes.Add;

            Action<IRecipe, IRecipe> mergeAction = (recipe, otherRecipe) =>
            {
                // When both sides hold the record, the one with the later lastmod wins. On equal
                // timestamps, the other database's copy is kept.
                if (recipe.LastModified > otherRecipe.LastModified)
                {
                    mergedRecipes.Add(recipe);
                }
                else
                {
                    mergedRecipes.Add(otherRecipe);
                }
            };

            SortedCollectionComparer.CompareSortedCollections(first, other, recipeComparer,
                noAction, noAction, mergeAction);

            return mergedRecipes;
        }

        /// <summary>
        /// Compares the current database substitutions with the substitutions from the provided database and 
        /// returns a list of the subsitions with the most recent set of data.
        /// </summary>
        /// <param name="dbPath">The first database to synchronize against.</param>
        /// <param name="otherDbPath">The database to synchronize with.</param>
        /// <returns>The merged list of substitutions with the most recent set of data.</returns>
        public static List<ISubstitution> SynchronizeSubstitutions(string dbPath, string otherDbPath)
        {
            List<ISubstitution> first = GetSubstitutions(dbPath);
            List<ISubstitution> other = GetSubstitutions(otherDbPath);
            List<ISubstitution> mergedSubstitutions = new List<ISubstitution>();

            var Comparer = new SubstitutionComparer();
            first.Sort(Comparer);
            other.Sort(Comparer);

            Action<ISubstitution> noAction = mergedSubstitutions.Add;

            Action<ISubstitution, ISubstitution> mergeAction = (substitution, otherSubstitution) =>
            {
                // A substitution present on both sides keeps the first database's copy, since
                // substitutions carry no timestamp.
                mergedSubstitutions.Add(substitution);
            };

            SortedCollectionComparer.CompareSortedCollections(first, other, Comparer,
                noAction, noAction, mergeAction);

            return mergedSubstitutions;
        }

        /// <summary>
        /// Compares the current database shopping lists with the lists from the provided database and 
        /// returns a list of the lists with the most recent version of data.
        /// </summary>
        /// <param name="dbPath">The first database to synchronize against.</param>
        /// <param name="otherDbPath">The database to synchronize with.</param>
        /// <returns>The merged list of shopping lists with the most recent version of data.</returns>
        public static List<IShoppingList> SynchronizeShoppingLists(string dbPath, string otherDbPath)
        {
            List<IShoppingList> first = GetShoppingLists(dbPath);
            List<IShoppingList> other = GetShoppingLists(otherDbPath);
            List<IShoppingList> merged = new List<IShoppingList>();

            var comparer = new ShoppingListComparer();
            first.Sort(comparer);
            other.Sort(comparer);

            Action<IShoppingList> noAction = merged.Add;

            Action<IShoppingList, IShoppingList> mergeAction = (list, otherList) =>
            {
                // On equal timestamps, the list from the other database wins.
                if (list.LastModified > otherList.LastModified)
                {
                    merged.Add(list);
                }
                else
                {
                    merged.Add(otherList);
                }
            };

            SortedCollectionComparer.CompareSortedCollections(first, other, comparer,
                noAction, noAction, mergeAction);

            return merged;
        }

        /// <summary>
        /// Creates a brand new set of substitution definition records in the current configuration database.
        /// </summary>
        /// <param name="definitions">The definitions to add.</param>
        /// <param name="logger">A logger to write errors to. May be null.</param>
        public static string AddDefinitions(IEnumerable<IDefinition> definitions, ILogProvider logger)
        {
            return AddDefinitions(definitions, logger, DalConfigurationManager.FilePath);
        }

        /// <summary>
        /// Creates a brand new set of substitution definition records in the specified database.
        /// </summary>
        /// <param name="definitions">The definitions to add.</param>
        /// <param name="logger">A logger to write errors to. May be null.</param>
        /// <param name="fileName">An absolute path pointing to the database file.</param>
        public static string AddDefinitions(IEnumerable<IDefinition> definitions, ILogProvider logger, string fileName)
        {
            List<string> errors = new List<string>();

            if (logger == null)
            {
                // Without a logger, only the messages a LegacyLogger passes on are collected and
                // returned. With a logger supplied, the return value is always null.
                logger = new LegacyLogger(msg => errors.Add(msg));
            }

            PelteDexDAL.Execute(conn =>
            {
                using (SQLiteTransaction trans = conn.BeginTransaction())
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.Transaction = trans;
                    cmd.CommandText = "INSERT INTO dictionary (term, definition) VALUES (@term, @definition);";
                    cmd.Parameters.AddWithValue("@term", string.Empty);
                    cmd.Parameters.AddWithValue("@definition", string.Empty);

                    foreach (var def in definitions)
                    {
                        try
                        {
                            cmd.Parameters["@term"].Value = def.Term;
                            cmd.Parameters["@definition"].Value = def.Definition;
                            cmd.ExecuteNonQuery();
                            logger.Log(new StatusMessage("Added definition: " + def.Term + " - " + def.Definition,
                                StatusMessage.StatusMessageType.IsInfo));
                        }
                        catch (Exception ex)
                        {
                            string exlower = ex.Message.ToLowerInvariant();
                            // The dictionary table declares no unique columns, so a repeated term
                            // is normally inserted again rather than caught here.
                            if (exlower.Contains("duplicate") || exlower.Contains("constraint"))
                            {
                                logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "DefinitionExists") + ": "
                                    + def.Term, StatusMessage.StatusMessageType.HasErrors));
                            }
                            else
                            {
                                logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ErrorAddingItem") + ": "
                                    + ex.Message, StatusMessage.StatusMessageType.HasErrors));
                            }
                        }
                    }

                    trans.Commit();
                }
            }, fileName);

            if (errors.Count > 0)
            {
                errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));
                return string.Join(Environment.NewLine, errors.ToArray());
            }
            return null;
        }

        /// <summary>
        /// Edits the table record of the specified substitution definition.
        /// </summary>
        /// <param name="definition">The definition to update.</param>
        public static void EditDefinition(IDefinition definition)
        {
            PelteDexDAL.Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "UPDATE dictionary SET term = @term, definition = @definition "
                        + "WHERE definitionid = @id";
                    cmd.Parameters.AddWithValue("@term", definition.Term);
                    cmd.Parameters.AddWithValue("@definition", definition.Definition);
                    cmd.Parameters.AddWithValue("@id", definition.DefinitionID);
                    cmd.ExecuteNonQuery();
                }
            });
        }

        /// <summary>
        /// Deletes the specified definition item from the current configurations database.
        /// </summary>
        /// <param name="definition">The definition to delete.</param>
        public static void DeleteDefinition(IDefinition definition)
        {
            PelteDexDAL.Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM dictionary WHERE definitionid = @id";
                    cmd.Parameters.AddWithValue("@id", definition.DefinitionID);
                    // A result of 0 means no definition had that id.
                    if (cmd.ExecuteNonQuery() < 1)
                    {
                        throw new PelteDexException(521, "Item not found");
                    }
                }
            });
        }

        /// <summary>
        /// Returns a list of the substitution definitions stored in the current configuration database.
        /// </summary>
        /// <returns>List of definitions found in the database.</returns>
        public static List<IDefinition> GetDefinitions()
        {
            return GetDefinitions(DalConfigurationManager.FilePath);
        }

        /// <summary>
        /// Returns a list of the substitution definitions stored in the database at the specified filepath.
        /// </summary>
        /// <param name="fileName">An absolute path pointing to the database file.</param>
        /// <returns>List of definitions found in the database.</returns>
        public static List<IDefinition> GetDefinitions(string fileName)
        {
            List<IDefinition> subs = new List<IDefinition>();
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM dictionary";
                    SQLiteDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        try
                        {
                            subs.Add(new DefinitionBase(Convert.ToInt32(reader["definitionid"]),
                                Convert.ToString(reader["term"]), Convert.ToString(reader["definition"])));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Error loading definition: {0}", ex.Message);
                        }
                    }
                    reader.Close();
                }
            }, fileName);

            return subs;
        }
    }
}
