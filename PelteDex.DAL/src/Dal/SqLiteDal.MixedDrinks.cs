/*
 * Reads and writes mixed drinks, mix components and the links between them in a SQLite database,
 * and merges item images, wines and wine regions with those of a second database file. Each public
 * method hands its work to Execute as a lambda over a SQLiteConnection. Multi-statement writes
 * open a transaction on that connection, attach every command to it, and commit only after the
 * last step succeeds. Readers are closed before follow-up queries on the same connection load each
 * drink's components and categories. The Synchronize methods return a merged list and write
 * nothing back to either database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PelteDex.Core;
using PelteDex.Shared;

using Galrador;
using System.Data.SQLite;

namespace PelteDex.DAL
{
    public partial class SqLiteDal : ADONETBase, IDalBase
    {
        #region Interface Functions
        /// <summary>
        /// Updates an existing mixed drink.
        /// </summary>
        /// <param name="drink">Mixed Drink to update</param>
        /// <param name="reAddComponents">Reset the components list with the data in the Components property (this can take time).</param>
        public void EditMixedDrink(IMixedDrink drink, bool reAddComponents)
        {
            // Rewrites the drink row, optionally rebuilds its component links, then always
            // rebuilds its category links, all inside one transaction.
            Execute(conn =>
            {
                // If anything below throws before Commit, the transaction is disposed uncommitted,
                // so the drink update, component rebuild and category changes are discarded
                // together.
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    using (SQLiteCommand mdCommand = conn.CreateCommand())
                    using (SQLiteCommand delCats = conn.CreateCommand())
                    using (SQLiteCommand getCatsCount = conn.CreateCommand())
                    using (SQLiteCommand getCatFromName = conn.CreateCommand())
                    using (SQLiteCommand addCategory = conn.CreateCommand())
                    using (SQLiteCommand recipeCategory = conn.CreateCommand())
                    {
                        // Each command is attached to the transaction so that its statements are
                        // part of the same unit of work as the others.
                        mdCommand.Transaction = trans;
                        delCats.Transaction = trans;
                        getCatsCount.Transaction = trans;
                        getCatFromName.Transaction = trans;
                        addCategory.Transaction = trans;
                        recipeCategory.Transaction = trans;

                        // Every column except DrinkID is overwritten, so the caller must pass a
                        // fully populated drink; drink.Glass must not be null because GlassID is
                        // read from it.
                        mdCommand.CommandText = "UPDATE MixedDrinks SET Description = @Description, Name = @Name, ImageName = @ImageName, MixMethod = @MixMethod, Notes = @Notes, GlassID = @GlassID, Extras = @Extras WHERE DrinkID = @DrinkID";
                        mdCommand.Parameters.AddWithValue("@Description", drink.Description);
                        mdCommand.Parameters.AddWithValue("@DrinkID", drink.DrinkID);
                        mdCommand.Parameters.AddWithValue("@Name", drink.Name);
                        mdCommand.Parameters.AddWithValue("@MixMethod", drink.MixMethod);
                        mdCommand.Parameters.AddWithValue("@ImageName", drink.ImageName);
                        mdCommand.Parameters.AddWithValue("@Notes", drink.Notes);
                        mdCommand.Parameters.AddWithValue("@GlassID", drink.Glass.GlassID);
                        mdCommand.Parameters.AddWithValue("@Extras", drink.Extras);
                        mdCommand.ExecuteNonQuery();

                        // When false, existing MixDrinkComponents rows are left untouched and
                        // drink.Components is ignored.
                        if (reAddComponents)
                        {
                            // Reuses mdCommand because its @DrinkID parameter is still bound; the
                            // UPDATE's other parameters stay attached but this statement does not
                            // reference them.
                            mdCommand.CommandText = "DELETE FROM MixDrinkComponents WHERE DrinkID = @DrinkID";
                            mdCommand.ExecuteNonQuery();

                            // Runs after the delete so each inserted link row starts from an empty
                            // set for this drink.
                            ReAddMixDrinkComponents(conn, trans, drink.Components);
                        }

                        // The commands below are prepared once with empty placeholder values and
                        // then re-bound per category inside the loop, instead of being rebuilt
                        // each iteration.
                        delCats.CommandText = "DELETE FROM RecipeCategories WHERE RecipeID = @RecipeID";
                        delCats.Parameters.AddWithValue("@RecipeID", string.Empty);

                        getCatsCount.CommandText = "SELECT COUNT(CategoryID) FROM Categories WHERE CategoryID = @CategoryID";
                        getCatsCount.Parameters.AddWithValue("@CategoryID", string.Empty);

                        getCatFromName.CommandText = "SELECT CategoryID FROM Categories WHERE Name = @Name";
                        getCatFromName.Parameters.AddWithValue("@Name", string.Empty);

                        addCategory.CommandText = "INSERT INTO Categories (CategoryID, Name, ParentID) VALUES (@CategoryID, @Name, @ParentID)";
                        addCategory.Parameters.AddWithValue("@CategoryID", string.Empty);
                        addCategory.Parameters.AddWithValue("@Name", string.Empty);
                        addCategory.Parameters.AddWithValue("@ParentID", string.Empty);

                        recipeCategory.CommandText = "INSERT INTO RecipeCategories (RecipeID, CategoryID) VALUES (@RecipeID, @CategoryID)";
                        recipeCategory.Parameters.AddWithValue("@RecipeID", string.Empty);
                        recipeCategory.Parameters.AddWithValue("@CategoryID", string.Empty);

                        // All existing category links for the drink are removed first, so the loop
                        // below leaves exactly the links for the categories it inserts
                        // successfully.
                        delCats.Parameters["@RecipeID"].Value = drink.DrinkID;
                        delCats.ExecuteNonQuery();

                        // RecipeID stays fixed for every category of this drink; only @CategoryID
                        // changes per iteration.
                        recipeCategory.Parameters["@RecipeID"].Value = drink.DrinkID;

                        foreach (IRecipeCategory recipeCat in drink.Categories)
                        {
                            // Categories with a null, empty or whitespace name are skipped and end
                            // up with no link.
                            if (!string.IsNullOrWhiteSpace(recipeCat.Name))
                            {
                                try
                                {
                                    getCatFromName.Parameters["@Name"].Value = recipeCat.Name;
                                    // ExecuteScalar returns null when no row matches, and
                                    // Convert.ToString turns null or DBNull into an empty string,
                                    // so the check below treats "no such name" as empty.
                                    string categoryId = Convert.ToString(getCatFromName.ExecuteScalar());
                                    if (!string.IsNullOrEmpty(categoryId))
                                    {
                                        // A category with the same name already exists, so the
                                        // caller's object is changed to use that stored ID. For
                                        // example, a category named Sour with ID X becomes linked
                                        // under the existing Sour row's ID instead.
                                        recipeCat.CategoryID = categoryId;
                                    }
                                    else
                                    {
                                        // Name not found: checks whether the caller's CategoryID
                                        // is already in use before inserting a new Categories row.
                                        getCatsCount.Parameters["@CategoryID"].Value = recipeCat.CategoryID;
                                        var count = Convert.ToInt32(getCatsCount.ExecuteScalar());

                                        // Inserts only when the ID is absent; if the ID exists
                                        // under a different name, the existing row is kept as is
                                        // and linked.
                                        if (count <= 0)
                                        {
                                            addCategory.Parameters["@CategoryID"].Value = recipeCat.CategoryID;
                                            addCategory.Parameters["@Name"].Value = recipeCat.Name;
                                            addCategory.Parameters["@ParentID"].Value = recipeCat.ParentID;
                                            addCategory.ExecuteNonQuery();
                                        }
                                    }

                                    // Links the drink to the resolved ID, which is either the ID
                                    // found by name or the caller's own ID.
                                    recipeCategory.Parameters["@CategoryID"].Value = recipeCat.CategoryID;
                                    recipeCategory.ExecuteNonQuery();
                                }
                                catch (Exception)
                                {
                                }
                            }
                        } // end of categories
                    }

                    // Reached only if the update, the optional component rebuild and the delete of
                    // old category links did not throw; exceptions from individual categories are
                    // caught inside the loop and do not prevent this commit.
                    trans.Commit();
                }
            });
        }

        /// <summary>
        /// Re-adds the mix drink components.
        /// </summary>
        /// <param name="conn">SqLite connection</param>
        /// <param name="trans">SqLite transaction</param>
        /// <param name="components">List of components</param>
        private static void ReAddMixDrinkComponents(SQLiteConnection conn, SQLiteTransaction trans, IEnumerable<IMixedComponent> components)
        {
            // Matches components by name. An existing component is reused by its stored ID;
            // otherwise a new MixComponents row is inserted. Then a link row is added for each
            // entry.
            using (SQLiteCommand getCompCmd = conn.CreateCommand())
            using (SQLiteCommand addCompCmd = conn.CreateCommand())
            using (SQLiteCommand addDrinkCompCmd = conn.CreateCommand())
            {
                addCompCmd.Transaction = trans;
                getCompCmd.Transaction = trans;
                addDrinkCompCmd.Transaction = trans;

                // Lookup is by Name only, so two components with the same name share one
                // MixComponents row.
                getCompCmd.CommandText = "SELECT ComponentID FROM MixComponents WHERE Name = @Name";
                getCompCmd.Parameters.AddWithValue("@Name", string.Empty);

                //Add a component if the component doesn't already exist.
                addCompCmd.CommandText = "INSERT INTO MixComponents (ComponentID, Description, Name, ImageName, Proof) VALUES (@ComponentID, @Description, @Name, @ImageName, @Proof);";
                // Placeholder values let the parameters be created once; each iteration overwrites
                // them before executing.
                addCompCmd.Parameters.AddWithValue("@ComponentID", string.Empty);
                addCompCmd.Parameters.AddWithValue("@Description", string.Empty);
                addCompCmd.Parameters.AddWithValue("@Name", string.Empty);
                addCompCmd.Parameters.AddWithValue("@ImageName", string.Empty);
                addCompCmd.Parameters.AddWithValue("@Proof", string.Empty);

                addDrinkCompCmd.CommandText = "INSERT INTO MixDrinkComponents (DrinkID, ComponentID, Percentage) VALUES (@DrinkID, @ComponentID, @Percentage)";
                addDrinkCompCmd.Parameters.AddWithValue("@DrinkID", string.Empty);
                addDrinkCompCmd.Parameters.AddWithValue("@ComponentID", string.Empty);
                addDrinkCompCmd.Parameters.AddWithValue("@Percentage", string.Empty);
                foreach (IMixedComponent mixedComp in components)
                {
                    getCompCmd.Parameters["@Name"].Value = mixedComp.Name;
                    // A null scalar, meaning no match, becomes an empty string, which sends the
                    // component down the insert branch.
                    string existId = Convert.ToString(getCompCmd.ExecuteScalar());
                    var compId = existId;
                    if (string.IsNullOrWhiteSpace(existId))
                    {
                        // Only generates an ID when the caller supplied none, and stores it back
                        // on the component object so the caller sees it.
                        if (string.IsNullOrWhiteSpace(mixedComp.ComponentID))
                            mixedComp.ComponentID = Galrador.Utils.GenID(true);

                        addCompCmd.Parameters["@ComponentID"].Value = mixedComp.ComponentID;
                        addCompCmd.Parameters["@Description"].Value = mixedComp.Description;
                        addCompCmd.Parameters["@Name"].Value = mixedComp.Name;
                        addCompCmd.Parameters["@ImageName"].Value = mixedComp.ImageName;
                        addCompCmd.Parameters["@Proof"].Value = mixedComp.Proof;
                        // On this path the component's Description, ImageName and Proof are
                        // written; on the existing-name path they are not, and the stored row
                        // keeps its own values.
                        addCompCmd.ExecuteNonQuery();

                        compId = mixedComp.ComponentID;
                    }

                    // The link uses the component's own DrinkID rather than a drink passed in, so
                    // each component must already carry the ID of the drink being edited.
                    addDrinkCompCmd.Parameters["@DrinkID"].Value = mixedComp.DrinkID;
                    // compId is either the ID found by name or the newly inserted ID, so the link
                    // always points at a row in MixComponents.
                    addDrinkCompCmd.Parameters["@ComponentID"].Value = compId;
                    addDrinkCompCmd.Parameters["@Percentage"].Value = mixedComp.Percentage;
                    addDrinkCompCmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Deletes the given mixed drink.
        /// </summary>
        /// <param name="drink">Mixed Drink to delete</param>
        public void DeleteMixedDrink(IMixedDrink drink)
        {
            // Removes the drink's component links before the drink row itself, inside one
            // transaction, so either both deletes apply or neither does.
            Execute(delegate(SQLiteConnection conn)
            {
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        command.Transaction = trans;
                        // The parameter is bound once and shared by both statements below, which
                        // only swap CommandText.
                        command.Parameters.AddWithValue("@MixedDrinkID", drink.DrinkID);

                        command.CommandText = "DELETE FROM MixDrinkComponents WHERE DrinkID = @MixedDrinkID";
                        command.ExecuteNonQuery();

                        command.CommandText = "DELETE FROM MixedDrinks WHERE DrinkID = @MixedDrinkID";
                        command.ExecuteNonQuery();
                    }

                    trans.Commit();
                }
            });
        }

        /// <summary>
        /// Returns the Mixed Drink identified by drinkId.
        /// </summary>
        /// <param name="drinkId">ID of Mixed Drink to return</param>
        /// <returns>IMixedDrink</returns>
        public IMixedDrink GetMixedDrinkByID(string drinkId)
        {
            // Stays null when no row matches drinkId, and that null is returned to the caller.
            IMixedDrink drink = null;

            Execute(conn =>
            {
                using (SQLiteCommand command = conn.CreateCommand())
                {
                    // The LEFT JOIN keeps drinks whose GlassID has no matching glass; the Glass
                    // columns are aliased so GetMixedDrink can read them next to the drink
                    // columns.
                    command.CommandText = "SELECT m.*, g.Description AS GlassDescription, g.Name as GlassName, g.ImageName as GlassImage FROM MixedDrinks m LEFT JOIN Glasses g ON m.GlassID = g.GlassID WHERE DrinkID = @DrinkID";
                    command.Parameters.AddWithValue("@DrinkID", drinkId);

                    SQLiteDataReader reader = command.ExecuteReader();
                    if (reader.Read())
                    {
                        drink = GetMixedDrink(reader);
                        // The reader is closed before further queries are run on the same
                        // connection for components and categories.
                        reader.Close();
                        // Components come from GetMixedComponents, so each carries this drink's ID
                        // and its percentage from the link row.
                        var components = GetMixedComponents(conn, drinkId);
                        drink.Components = components;
                        drink.Categories = GetCategories(drink.DrinkID);
                    }
                }
            });

            return drink;
        }

        /// <summary>
        /// Gets a list of all the mixed drinks in the database (including components)
        /// </summary>
        /// <returns>List of IMixedDrink objects</returns>
        public List<IMixedDrink> GetMixedDrinks()
        {
            // Filled inside the Execute callback and returned afterwards; stays null only if the
            // callback does not run.
            List<IMixedDrink> items = null;

            Execute(conn =>
            {
                items = GetMixedDrinks(conn);
            });

            return items;
        }

        /// <summary>
        /// Gets a list of all the mixed drinks in the database.
        /// </summary>
        /// <returns></returns>
        List<IMixedDrink> GetMixedDrinks(SQLiteConnection conn)
        {
            // Loads all drinks ordered by name in one pass, then makes two more queries per drink
            // for components and categories after the reader is closed.
            List<IMixedDrink> it = new List<IMixedDrink>();

            using (SQLiteCommand command = conn.CreateCommand())
            {
                command.CommandText = "SELECT m.*, g.Description AS GlassDescription, g.Name as GlassName, g.ImageName as GlassImage FROM MixedDrinks m LEFT JOIN Glasses g ON m.GlassID = g.GlassID ORDER BY m.Name";

                SQLiteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        // A row that fails to map is written to the console and left out, so the
                        // result can hold fewer drinks than the table.
                        it.Add(GetMixedDrink(reader));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(string.Format("Error loading Mixed Drink: {0}", ex.Message));
                    }
                }

                reader.Close();

                // Runs only after the reader is closed, so the per-drink queries do not overlap an
                // open reader on this connection.
                foreach (IMixedDrink drink in it)
                {
                    var components = GetMixedComponents(conn, drink.DrinkID);
                    drink.Components = components;
                    drink.Categories = GetCategories(conn, drink.DrinkID);
                }
            }

            return it;
        }

        /// <summary>
        /// Adds a Mix Component to the database.
        /// </summary>
        /// <param name="components">Components to Add</param>
        /// <param name="logger">Listener for logs.</param>
        /// <returns>Error Messages (if any)</returns>
        public string AddMixComponents(IEnumerable<IMixComponent> components, ILogProvider logger)
        {
            // Null means no errors were collected.
            string errors = null;

            //NOTE: Due to AddMixComponents usages, it has to return an error.
            Execute(delegate(SQLiteConnection conn)
            {
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    // The inner overload catches each insert failure itself, so this commit still
                    // runs and keeps every component that was inserted successfully.
                    errors = AddMixComponents(conn, trans, components, logger);

                    trans.Commit();
                }
            });

            return errors;
        }

        /// <summary>
        /// Inserts each component with a single reused command and reports each success or failure
        /// through the logger.
        /// </summary>
        public string AddMixComponents(SQLiteConnection conn, SQLiteTransaction trans, IEnumerable<IMixComponent> components, ILogProvider logger)
        {
            List<string> errors = new List<string>();
            // Without a logger, every message the LegacyLogger receives goes through the callback
            // into errors. With a caller's logger, nothing is added to errors, so this method then
            // returns null.
            if (logger == null)
                logger = new LegacyLogger(msg => errors.Add(msg));

            using (SQLiteCommand command = conn.CreateCommand())
            {
                command.Transaction = trans;
                command.CommandText = "INSERT INTO MixComponents (ComponentID, Description, Name, ImageName, Proof) VALUES (@ComponentID, @Description, @Name, @ImageName, @Proof);";
                // Placeholder values create the parameters once; each loop pass overwrites all
                // five before executing.
                command.Parameters.AddWithValue("@ComponentID", string.Empty);
                command.Parameters.AddWithValue("@Description", string.Empty);
                command.Parameters.AddWithValue("@Name", string.Empty);
                command.Parameters.AddWithValue("@ImageName", string.Empty);
                command.Parameters.AddWithValue("@Proof", string.Empty);
                foreach (var component in components)
                {
                    try
                    {
                        command.Parameters["@ComponentID"].Value = component.ComponentID;
                        command.Parameters["@Description"].Value = component.Description;
                        command.Parameters["@Name"].Value = component.Name;
                        command.Parameters["@ImageName"].Value = component.ImageName;
                        command.Parameters["@Proof"].Value = component.Proof;
                        command.ExecuteNonQuery();
                        // The success message shows the component's name and image name.
                        logger.Log(new StatusMessage(string.Format("Added Mix Component: {0} ({1})", component.Name, component.ImageName), StatusMessage.StatusMessageType.Success));
                    }
                    catch (Exception ex)
                    {
                        // Classifies the failure by message text: any message containing
                        // "duplicate" or "constraint" in any letter case is reported as an
                        // existing item named after the component, and anything else as a generic
                        // add error with the exception text.
                        string s = ex.Message.ToLowerInvariant();
                        if (s.Contains("duplicate") || s.Contains("constraint"))
                            logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ItemExists") + ": " + component.Name, StatusMessage.StatusMessageType.Error));
                        else
                            logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ErrorAddingItem") + ": " + ex.Message, StatusMessage.StatusMessageType.Error));
                    }
                }

                // Only non-empty when the fallback logger collected messages. A localized heading
                // is placed first and all lines are joined with newlines; for example, two
                // messages give three lines.
                if (errors.Count > 0)
                {
                    errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));
                    return string.Join(Environment.NewLine, errors);
                }
            }

            return null;
        }

        /// <summary>
        /// Updates an existing Mix Component in the database.
        /// </summary>
        /// <param name="comp">Mix Component to update.</param>
        public void EditMixComponent(IMixComponent comp)
        {
            // A single UPDATE keyed by ComponentID with no transaction; if no row has that ID,
            // nothing changes and no error is raised.
            Execute(delegate(SQLiteConnection conn)
            {
                using (SQLiteCommand command = conn.CreateCommand())
                {
                    command.CommandText = "UPDATE MixComponents SET Name = @Name, ImageName = @ImageName, Description = @Description, Proof = @Proof WHERE ComponentID = @ComponentID";
                    command.Parameters.AddWithValue("@ComponentID", comp.ComponentID);
                    command.Parameters.AddWithValue("@Description", comp.Description);
                    command.Parameters.AddWithValue("@Name", comp.Name);
                    command.Parameters.AddWithValue("@ImageName", comp.ImageName);
                    command.Parameters.AddWithValue("@Proof", comp.Proof);
                    command.ExecuteNonQuery();
                }
            });
        }

        /// <summary>
        /// Deletes a Mix Component from the database.
        /// </summary>
        /// <param name="comp">Mix Component to delete.</param>
        public void DeleteMixComponent(IMixComponent comp)
        {
            Execute(delegate(SQLiteConnection conn)
            {
                // Link rows in MixDrinkComponents are deleted before the component itself, in one
                // transaction, so drinks are not left pointing at a removed component.
                using (SQLiteTransaction trans = conn.BeginTransaction())
                {
                    using (SQLiteCommand command = conn.CreateCommand())
                    {
                        command.Transaction = trans;
                        // Bound once and reused by both DELETE statements.
                        command.Parameters.AddWithValue("@MixComponentID", comp.ComponentID);

                        command.CommandText = "DELETE FROM MixDrinkComponents WHERE ComponentID = @MixComponentID";
                        command.ExecuteNonQuery();

                        command.CommandText = "DELETE FROM MixComponents WHERE ComponentID = @MixComponentID";
                        command.ExecuteNonQuery();
                    }

                    trans.Commit();
                }
            });
        }

        /// <summary>
        /// Gets a list of all Mix Components in the database.
        /// </summary>
        /// <returns></returns>
        public List<IMixComponent> GetMixComponents()
        {
            List<IMixComponent> items = null;

            Execute(conn =>
            {
                items = GetMixComponents(conn);
            });

            return items;
        }
        #endregion

        #region Helper Functions
        /// <summary>
        /// With a null drinkId the overload below returns every component, with no WHERE clause and
        /// no ORDER BY.
        /// </summary>
        List<IMixComponent> GetMixComponents(SQLiteConnection conn)
        {
            return GetMixComponents(conn, null);
        }

        /// <summary>
        /// A null, empty or whitespace drinkId lists all components; otherwise only components
        /// linked to that drink, ordered by Name.
        /// </summary>
        List<IMixComponent> GetMixComponents(SQLiteConnection conn, string drinkId)
        {
            List<IMixComponent> it = new List<IMixComponent>();

            using (SQLiteCommand command = conn.CreateCommand())
            {
                command.CommandText = "SELECT * FROM MixComponents";

                if (!string.IsNullOrWhiteSpace(drinkId))
                {
                    // The subquery yields each linked component once, even if the drink links it
                    // more than once, and the percentage is not read here.
                    command.CommandText += " WHERE ComponentID IN (SELECT ComponentID FROM MixDrinkComponents WHERE DrinkID = @DrinkID) ORDER BY Name";
                    command.Parameters.AddWithValue("@DrinkID", drinkId);
                }

                SQLiteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        // Rows that fail to map are written to the console and skipped.
                        it.Add(GetMixComponent(reader));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(string.Format("Error loading Mix Component: {0}", ex.Message));
                    }
                }

                reader.Close();
            }

            return it;
        }

        /// <summary>
        /// Unlike GetMixComponents, this joins the link table, so it returns one entry per link row
        /// with its percentage.
        /// </summary>
        List<IMixedComponent> GetMixedComponents(SQLiteConnection conn, string drinkId)
        {
            List<IMixedComponent> it = new List<IMixedComponent>();

            using (SQLiteCommand command = conn.CreateCommand())
            {
                // The INNER JOIN drops components with no link to this drink.
                command.CommandText = "SELECT * FROM MixComponents c INNER JOIN MixDrinkComponents m ON c.ComponentID = m.ComponentID WHERE DrinkID = @DrinkID ORDER BY Name";
                command.Parameters.AddWithValue("@DrinkID", drinkId);

                SQLiteDataReader reader = command.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        var comp = GetMixComponent(reader);
                        // Wraps the base component and adds the percentage from the link row and
                        // the requested drinkId. For example, a link row with Percentage 25 gives
                        // an entry with Percentage 25.0 and DrinkID equal to drinkId.
                        it.Add(new MixedComponentBase(comp) { Percentage = Convert.ToDouble(reader["Percentage"]), DrinkID = drinkId });
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(string.Format("Error loading Mix Component: {0}", ex.Message));
                    }
                }

                reader.Close();
            }

            return it;
        }

        /// <summary>
        /// Adds a Mix Component to an existing Mix Drink.
        /// </summary>
        /// <param name="drinkId">Mix Drink ID</param>
        /// <param name="componentId">Mix Component ID</param>
        /// <param name="percentage">Percentage of Mix Component to the Mix Drink</param>
        public void AddMixComponentToDrink(string drinkId, string componentId, double percentage)
        {
            // Inserts one link row with no transaction and no check that the drink or component
            // exists or that the link is already present.
            Execute(delegate(SQLiteConnection conn)
            {
                using (SQLiteCommand command = conn.CreateCommand())
                {
                    command.Parameters.AddWithValue("@DrinkID", drinkId);
                    command.Parameters.AddWithValue("@ComponentID", componentId);
                    command.Parameters.AddWithValue("@Percentage", percentage);

                    command.CommandText = "INSERT INTO MixDrinkComponents (DrinkID, ComponentID, Percentage) VALUES (@DrinkID, @ComponentID, @Percentage)";
                    command.ExecuteNonQuery();
                }
            });
        }

        /// <summary>
        /// Deletes a Mix Component from a Mix Drink.
        /// </summary>
        /// <param name="drinkId">Mix Drink ID</param>
        /// <param name="componentId">Mix Component ID</param>
        public void DeleteMixComponentFromDrink(string drinkId, string componentId)
        {
            // Removes every link row that matches both IDs; the component row itself is kept.
            Execute(delegate(SQLiteConnection conn)
            {
                using (SQLiteCommand command = conn.CreateCommand())
                {
                    command.Parameters.AddWithValue("@DrinkID", drinkId);
                    command.Parameters.AddWithValue("@ComponentID", componentId);

                    command.CommandText = "DELETE FROM MixDrinkComponents WHERE DrinkID = @DrinkID AND ComponentID = @ComponentID";
                    command.ExecuteNonQuery();
                }
            });
        }

        #endregion

        /// <summary>
        /// Synchronizes the item images.
        /// </summary>
        /// <param name="otherDbPath">The other db path.</param>
        /// <returns></returns>
        public List<ItemImage> SynchronizeItemImages(string otherDbPath)
        {
            // Opens a second data layer on the other database file; both databases are read and
            // neither is written.
            SqLiteDal otherDal = new SqLiteDal(otherDbPath);

            // Passes null for both GetItemImages arguments and copies the results into new lists
            // so they can be sorted in place.
            List<ItemImage> myItems = new List<ItemImage>(GetItemImages(null, null));
            List<ItemImage> otherItems = new List<ItemImage>(otherDal.GetItemImages(null, null));
            List<ItemImage> mergedItems = new List<ItemImage>();

            ItemImageComparer comparer = new ItemImageComparer();
            // Both lists are sorted with the same comparer that is also passed to
            // CompareSortedCollections, so items are matched under the same ordering.
            myItems.Sort(comparer);
            otherItems.Sort(comparer);

            // The same add callback is passed for both one-sided cases, so an item found in only
            // one database is kept whichever side it comes from.
            Action<ItemImage> add = mergedItems.Add;
            // When both databases hold a matching image, the local one is kept and the other is
            // dropped.
            Action<ItemImage, ItemImage> both = (itm, otherItem) => mergedItems.Add(itm);
            SortedCollectionComparer.CompareSortedCollections(myItems, otherItems, comparer, add, add, both);

            return mergedItems;
        }

        /// <summary>
        /// Synchronizes the wines.
        /// </summary>
        /// <param name="otherDbPath">Other database path.</param>
        /// <returns>List of wines.</returns>
        public List<IWine> SynchronizeWines(string otherDbPath)
        {
            SqLiteDal otherDal = new SqLiteDal(otherDbPath);

            // Both wine lists are sorted in place below before merging.
            List<IWine> myItems = GetWines();
            List<IWine> otherItems = otherDal.GetWines();
            List<IWine> mergedItems = new List<IWine>();

            WineComparer comparer = new WineComparer();
            myItems.Sort(comparer);
            otherItems.Sort(comparer);

            Action<IWine> add = mergedItems.Add;
            Action<IWine, IWine> both = delegate(IWine itm, IWine otherItem)
            {
                // For a matching pair, the copy with the later LastModified wins. When the
                // timestamps are equal, the other database's copy is kept, because the comparison
                // is strictly greater.
                if (itm.LastModified > otherItem.LastModified)
                    mergedItems.Add(itm);
                else
                    mergedItems.Add(otherItem);
            };

            // Items present in only one database go through add, so no wine from either side is
            // dropped.
            SortedCollectionComparer.CompareSortedCollections(myItems, otherItems, comparer, add, add, both);

            return mergedItems;
        }

        /// <summary>
        /// Synchronizes the wines regions.
        /// </summary>
        /// <param name="otherDbPath">Other database path.</param>
        /// <returns>List of wine regions.</returns>
        public List<IWineRegion> SynchronizeWineRegions(string otherDbPath)
        {
            // Regions are merged the same way as wines, except that matched pairs do not compare
            // timestamps.
            SqLiteDal otherDal = new SqLiteDal(otherDbPath);

            List<IWineRegion> myItems = GetRegions();
            List<IWineRegion> otherItems = otherDal.GetRegions();
            List<IWineRegion> mergedItems = new List<IWineRegion>();

            WineRegionComparer comparer = new WineRegionComparer();
            myItems.Sort(comparer);
            otherItems.Sort(comparer);

            Action<IWineRegion> add = mergedItems.Add;
            // For a matching region, the other database's copy always replaces the local one.
            Action<IWineRegion, IWineRegion> both = (itm, otherItem) => mergedItems.Add(otherItem);

            // The merged list holds every region unique to either side plus one copy of each
            // matched pair.
            SortedCollectionComparer.CompareSortedCollections(myItems, otherItems, comparer, add, add, both);

            return mergedItems;
        }
    }
}
