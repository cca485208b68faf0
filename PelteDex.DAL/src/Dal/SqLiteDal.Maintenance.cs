/*
 * Keeps the SQLite database schema current and supports bulk maintenance on it. UpgradeIfRequired
 * creates a database when the file is missing. Otherwise it asks IsCurrentVersion whether the Meta
 * table's stored version is at least the program's, and if not, it adds any missing columns and
 * tables and stamps the current version. ClearDatabase empties groups of tables selected by flags,
 * plus a fixed set of tables on every call. AddMixedDrinks inserts cocktails with their components
 * and category links inside one transaction, logging per-drink failures instead of stopping. Each
 * public method does its database work in a lambda that Execute hands a connection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Data.SQLite;
using static PelteDex.Core.Comparers;
using PelteDex.Shared;

namespace PelteDex.DAL
{
    public partial class SqLiteDal : ADONETBase, IDalBase
    {

        /// <summary>
        /// Returns true only when the upgrade lambda below runs through to the version stamp.
        /// Creating a new database returns false, and so does a database that is already current.
        /// When FileName is null or empty, creation is skipped and the version check runs.
        /// </summary>
        public override bool UpgradeIfRequired()
        {
            bool didUpgrade = false;

            // Both parts must hold to create a database: a non-empty file name and no file at that
            // path. Any other case falls through to the version check.
            if (!string.IsNullOrEmpty(FileName) && !System.IO.File.Exists(FileName))
            {
                // A brand-new database goes through creation only, not the upgrade steps below,
                // and didUpgrade stays false.
                CreateDatabase(false);
            }
            else if (!IsCurrentVersion())
            {
                // Every step reuses one command object. Each schema change is guarded by a check,
                // so running this on a partly upgraded database adds only what is missing and
                // leaves existing columns and tables alone.
                Execute(conn =>
                            {
                                using (var cmd = conn.CreateCommand())
                                {
                                    SQLiteDataReader rdr;

                                    #region table columns

                                    // Passed to every Contains check below. The lower-case "url"
                                    // check can match a column named Url only if this comparer
                                    // ignores case.
                                    var comparer = new CaseInsensitiveStringComparer();

                                    // The query is run only so GetColumns can read the result's
                                    // column names; no rows are used. Each reader is closed before
                                    // the same command is given new text and executed again.
                                    cmd.CommandText = "SELECT * FROM Recipes";
                                    rdr             = cmd.ExecuteReader();
                                    // These column lists are captured once, before any ALTER runs.
                                    // Each column is tested only once below, so the stale snapshot
                                    // does not cause a second ADD COLUMN.
                                    var recipeColumns = GetColumns(rdr);
                                    rdr.Close();

                                    cmd.CommandText = "SELECT * FROM Wines";
                                    rdr             = cmd.ExecuteReader();
                                    var wineColumns = GetColumns(rdr);
                                    rdr.Close();

                                    cmd.CommandText = "SELECT * FROM ShoppingLists";
                                    rdr             = cmd.ExecuteReader();
                                    var listColumns = GetColumns(rdr);
                                    rdr.Close();

                                    cmd.CommandText = "SELECT * FROM ShoppingListItems";
                                    rdr             = cmd.ExecuteReader();
                                    var listItemColumns = GetColumns(rdr);
                                    rdr.Close();

                                    cmd.CommandText = "SELECT * FROM Ingredients";
                                    rdr             = cmd.ExecuteReader();
                                    var ingredientColumns = GetColumns(rdr);
                                    rdr.Close();

                                    #endregion

                                    #region 1.1pre1

                                    // add Recipes.Url
                                    if (!recipeColumns.Contains("url", comparer))
                                    {
                                        // SQLite refuses ADD COLUMN with NOT NULL unless a
                                        // non-null default is given, so existing recipe rows
                                        // receive an empty string here.
                                        cmd.CommandText = "ALTER TABLE Recipes ADD COLUMN Url TEXT(255) NOT NULL DEFAULT '' ";
                                        cmd.ExecuteNonQuery();
                                    }

                                    // add Recipes.IsRated
                                    if (!recipeColumns.Contains("IsRated", comparer))
                                    {
                                        // The default is the text '0', but the INT column's
                                        // integer affinity stores it as the integer 0 in existing
                                        // rows.
                                        cmd.CommandText = "ALTER TABLE Recipes ADD COLUMN IsRated INT NOT NULL DEFAULT '0' ";
                                        cmd.ExecuteNonQuery();
                                    }

                                    // add Ingredients.SectionID
                                    if (!ingredientColumns.Contains("SectionID", comparer))
                                    {
                                        // The new column is nullable and has no default, so
                                        // existing ingredient rows get NULL for SectionID.
                                        cmd.CommandText = "ALTER TABLE Ingredients ADD COLUMN SectionID TEXT  ";
                                        cmd.ExecuteNonQuery();
                                    }

                                    // add column for meal tracker
                                    if (!recipeColumns.Contains("TimeEaten", comparer))
                                    {
                                        cmd.CommandText = "ALTER TABLE Recipes ADD COLUMN TimeEaten INT NOT NULL DEFAULT 0 ";
                                        cmd.ExecuteNonQuery();
                                    }

                                    // add column for meal tracker
                                    if (!wineColumns.Contains("TimeEaten", comparer))
                                    {
                                        cmd.CommandText = "ALTER TABLE Wines ADD COLUMN TimeEaten INT NOT NULL DEFAULT 0 ";
                                        cmd.ExecuteNonQuery();
                                    }

                                    // add ShoppingLists.RecipeID
                                    if (!listColumns.Contains("RecipeID", comparer))
                                    {
                                        // Nullable with no default, so existing shopping lists
                                        // start with no RecipeID.
                                        cmd.CommandText = "ALTER TABLE ShoppingLists ADD COLUMN RecipeID TEXT(10) ";
                                        cmd.ExecuteNonQuery();
                                    }

                                    // Favorites
                                    cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='Favorites';";
                                    var exists      = (Convert.ToInt32(cmd.ExecuteScalar()) > 0);
                                    if (!exists)
                                    {
                                        // AUTOINCREMENT makes FavoriteID a generated integer key,
                                        // unlike the text keys used by the other new tables.
                                        cmd.CommandText = @"CREATE TABLE Favorites ( 
                               FavoriteID INTEGER PRIMARY KEY AUTOINCREMENT, 
                               ItemID TEXT NOT NULL, 
                               ItemType INT NOT NULL 
                             );";
                                        cmd.ExecuteNonQuery();
                                    }
                                    // Recipe Sections
                                    cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='RecipeSections';";
                                    exists          = (Convert.ToInt32(cmd.ExecuteScalar()) > 0);
                                    if (!exists)
                                    {
                                        cmd.CommandText = @"
                                CREATE TABLE RecipeSections (
                                    SectionID TEXT(10) PRIMARY KEY,
                                    RecipeID TEXT(10) NOT NULL,
                                    Name TEXT(255) NOT NULL,
                                    SortOrder INT DEFAULT 0
                                ); ";
                                        cmd.ExecuteNonQuery();
                                    }
                                    #endregion

                                    #region 1.2alpha8

                                    // add ShoppingListItems.IngredientID
                                    if (!listItemColumns.Contains("IngredientID", comparer))
                                    {
                                        cmd.CommandText = "ALTER TABLE ShoppingListItems ADD COLUMN IngredientID TEXT(10) NOT NULL DEFAULT '' ";
                                        cmd.ExecuteNonQuery();
                                    }

                                    // Nutrients
                                    cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='Nutrients';";
                                    exists          = (Convert.ToInt32(cmd.ExecuteScalar()) > 0);
                                    if (!exists)
                                    {
                                        cmd.CommandText = @" CREATE TABLE RDAs ( 
                               RDAID TEXT PRIMARY KEY, 
                               MinAge REAL, 
                               MaxAge REAL, 
                               PersonType TEXT NOT NULL, 
                               Vitamin TEXT NOT NULL, 
                               Unit TEXT NOT NULL, 
                               EAR REAL, 
                               RDA REAL, 
                               UL REAL 
                               ); ";
                                        cmd.ExecuteNonQuery();

                                        cmd.CommandText = @" CREATE TABLE Foods ( 
                               FoodID TEXT PRIMARY KEY, 
                               Name TEXT NOT NULL, 
                               Description TEXT NOT NULL, 
                               Url TEXT NOT NULL 
                               ); ";
                                        cmd.ExecuteNonQuery();

                                        cmd.CommandText = @" CREATE TABLE Nutrients ( 
                               NutrientID TEXT PRIMARY KEY, 
                               Name TEXT NOT NULL, 
                               Description TEXT NOT NULL, 
                               Url TEXT NOT NULL, 
                               Sources TEXT NOT NULL, 
                               Image TEXT 
                               );";
                                        cmd.ExecuteNonQuery();

                                        cmd.CommandText = @"CREATE TABLE Servings ( 
                               ServingID TEXT PRIMARY KEY, 
                               FoodID TEXT NOT NULL, 
                               Name TEXT NOT NULL, 
                               Unit TEXT NOT NULL, 
                               Url TEXT NOT NULL, 
                               GramWeightPerServing REAL, 
                               Calories REAL 
                               ); ";
                                        cmd.ExecuteNonQuery();

                                        // No primary key or unique constraint is declared, so the
                                        // schema itself allows repeated ServingID/NutrientID
                                        // pairs.
                                        cmd.CommandText = @"CREATE TABLE ServingNutrients ( 
                               ServingID TEXT NOT NULL, 
                               NutrientID TEXT NOT NULL, 
                               Amount REAL NOT NULL,
                               Unit TEXT NOT NULL
                               ); ";
                                        cmd.ExecuteNonQuery();

                                        // Searches is created here as part of the nutrition set.
                                        // It is checked again separately further down.
                                        cmd.CommandText = @"CREATE TABLE Searches ( 
                               SearchTerm TEXT NOT NULL, 
                               Type INT
                               ); ";
                                        cmd.ExecuteNonQuery();
                                    } // RDA check

                    #endregion

                                    #region 1.2beta2

                                    // add Recipes.Allergens
                                    if (!recipeColumns.Contains("Allergens", comparer))
                                    {
                                        cmd.CommandText = "ALTER TABLE Recipes ADD COLUMN Allergens INT NOT NULL DEFAULT 0 ";
                                        cmd.ExecuteNonQuery();
                                    }

                                    // add Recipes.IsFavorite
                                    if (!recipeColumns.Contains("IsFavorite", comparer))
                                    {
                                        cmd.CommandText = "ALTER TABLE Recipes ADD COLUMN IsFavorite INT NOT NULL DEFAULT 0 ";
                                        cmd.ExecuteNonQuery();
                                    }

                                    // Searches
                                    cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='Searches';";
                                    exists          = (Convert.ToInt32(cmd.ExecuteScalar()) > 0);
                                    if (!exists)
                                    {
                                        cmd.CommandText = @"CREATE TABLE Searches ( 
                               SearchTerm TEXT NOT NULL, 
                               Type INT
                               ); ";
                                        cmd.ExecuteNonQuery();
                                    }

                                    // ItemImages
                                    cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='ItemImages';";
                                    exists          = (Convert.ToInt32(cmd.ExecuteScalar()) > 0);
                                    if (!exists)
                                    {
                                        cmd.CommandText = @" CREATE TABLE ItemImages (
                                ImageID TEXT(10) PRIMARY KEY,
                                ItemID TEXT(255) NOT NULL,
                                ItemType INT NOT NULL,
                                Filename TEXT(255) NOT NULL,
                                Caption TEXT(512) NOT NULL
                            ); ";
                                        cmd.ExecuteNonQuery();
                                    }

                    #endregion

                                    // record the version the database now has
                                    cmd.CommandText = "CREATE TABLE IF NOT EXISTS Meta (Name TEXT(255) PRIMARY KEY, Value TEXT(255) NOT NULL); "
                                                      + "INSERT OR REPLACE INTO Meta (Name, Value) VALUES ('version', @version); ";
                                    // The version is stored as text and read back by
                                    // IsCurrentVersion through Version.TryParse. For that to work,
                                    // the string written must be in a format Version can parse.
                                    cmd.Parameters.AddWithValue("@version", Constants.GetVersion().ToString());
                                    // Runs both statements in one call. Because Meta.Name is the
                                    // primary key, INSERT OR REPLACE overwrites any existing
                                    // 'version' row rather than adding a second one.
                                    cmd.ExecuteNonQuery();
                                    // Set only after every earlier statement has succeeded. An
                                    // exception anywhere above leaves this false for the caller.
                                    didUpgrade = true;
                                }
                            });
            }
            return didUpgrade;
        }

        /// <summary>
        /// Determines whether the version recorded in the Meta table is at least the program's version.
        /// </summary>
        private bool IsCurrentVersion()
        {
            // Stays false unless a Meta table exists and holds a parsable version. Any doubt about
            // the version therefore leads UpgradeIfRequired to run the upgrade.
            bool isCurrent = false;
            Execute(conn =>
                        {
                            using (var cmd = conn.CreateCommand())
                            {
                                // A database with no Meta table yet is treated as out of date.
                                cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='Meta';";
                                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                                {
                                    // If no 'version' row exists, ExecuteScalar yields null.
                                    // Convert.ToString turns that into an empty string, which
                                    // TryParse rejects, so the result is false.
                                    cmd.CommandText = "SELECT Value FROM Meta WHERE Name = 'version'";
                                    Version version;
                                    isCurrent = Version.TryParse(Convert.ToString(cmd.ExecuteScalar()), out version)
                                                && version >= Constants.GetVersion();
                                }
                            }
                        });
            return isCurrent;
        }
        #region Maintenance Functions

        /// <summary>
        /// Remove all data of selected types from database
        /// </summary>
        public void ClearDatabase(bool recipes, bool shoppingList, bool substitutes, bool meals, bool dictionary,
                                   bool categories, bool wines, bool suppliers, bool cellar, bool cocktails, bool foods)
        {
            // Every statement is an unconditional DELETE of all rows, and each runs separately on
            // one command. If a DELETE throws, for example because the table does not exist, the
            // statements after it in this lambda do not run.
            Execute(conn =>
                        {
                            using (SQLiteCommand cmd = conn.CreateCommand())
                            {
                                // Clearing recipes also empties their category links, sections,
                                // ingredients and snapshots, so none of these tables keeps rows
                                // for recipes that no longer exist.
                                if (recipes)
                                {
                                    cmd.CommandText = "DELETE FROM RecipeCategories";
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM recipes"; 
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM RecipeSections"; 
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM Ingredients"; 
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

                                if (categories)
                                {
                                    cmd.CommandText = "DELETE FROM Categories";
                                    cmd.ExecuteNonQuery();
                                }

                                // WineImages and WineRegions are emptied together with Wines.
                                if (wines)
                                {
                                    cmd.CommandText = "DELETE FROM Wines"; 
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM WineImages"; 
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM WineRegions"; 
                                    cmd.ExecuteNonQuery();
                                }

                                if (suppliers)
                                {
                                    cmd.CommandText = "DELETE FROM Suppliers"; 
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM SuppliedItems"; 
                                    cmd.ExecuteNonQuery();
                                }

                                // The cellar flag covers bottles, cell contents, cells, layouts
                                // and locations, all cleared in this order.
                                if (cellar)
                                {
                                    cmd.CommandText = "DELETE FROM WineBottles";
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM CellarContents";
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM CellarCells";
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM CellarLayouts";
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM CellarLocations";
                                    cmd.ExecuteNonQuery();
                                }

                                // Components and glasses are removed along with the drinks, not
                                // just the drink rows.
                                if (cocktails)
                                {
                                    cmd.CommandText = "DELETE FROM MixDrinkComponents";
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM MixComponents";
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM MixedDrinks";
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM Glasses";
                                    cmd.ExecuteNonQuery();
                                }

                                // Empties the nutrition tables that the upgrade step creates
                                // together, other than Searches, which is cleared separately
                                // below.
                                if (foods)
                                {
                                    cmd.CommandText = "DELETE FROM Nutrients";
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM ServingNutrients";
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM Servings";
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM Foods";
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM RDAs";
                                    cmd.ExecuteNonQuery();
                                }

                                // clear out these always
                                cmd.CommandText = "DELETE FROM ItemImages";
                                // These five tables are emptied on every call. Even a call with
                                // every flag set to false clears images, fridge contents,
                                // favorites, pairings and searches.
                                cmd.ExecuteNonQuery();
                                cmd.CommandText = "DELETE FROM fridge";
                                cmd.ExecuteNonQuery();
                                cmd.CommandText = "DELETE FROM Favorites";
                                cmd.ExecuteNonQuery();
                                cmd.CommandText = "DELETE FROM Pairings";
                                cmd.ExecuteNonQuery();
                                cmd.CommandText = "DELETE FROM Searches";
                                cmd.ExecuteNonQuery();
                            }
                        });
        }
        #endregion
        #region Cocktail Database Upgrade Support

        /// <summary>
        /// Wraps the per-drink work in a single transaction and commits it. Returns the inner
        /// method's combined error text, or null if no messages were collected.
        /// </summary>
        public string AddMixedDrinks(IEnumerable<IMixedDrink> components, ILogProvider logger)
        {
            string errors = null;

            Execute(conn =>
                        {
                            // If the inner call throws outside its per-drink handling, Commit is
                            // never reached and the transaction is disposed uncommitted.
                            using (var trans = conn.BeginTransaction())
                            {
                                errors = AddMixedDrinks(conn, trans, components, logger);
                                // Per-drink failures are caught inside, so the commit also keeps
                                // every drink that did succeed in the same batch.
                                trans.Commit();
                            }
                        });

            return errors;
        }

        /// <summary>
        /// Inserts each drink with its category links using the caller's connection and
        /// transaction, and leaves commit or rollback to the caller. Returns the collected messages
        /// under a heading, or null.
        /// </summary>
        public string AddMixedDrinks(SQLiteConnection conn, SQLiteTransaction trans, IEnumerable<IMixedDrink> drinks, ILogProvider logger)
        {
            var errors = new List<string>();

            if (logger == null)
            {
                // Without a logger, a LegacyLogger built around a callback that appends to errors
                // is used, so the messages it forwards become the returned text. With a
                // caller-supplied logger, errors is never written and the method returns null.
                logger = new LegacyLogger(msg => errors.Add(msg));
            }

            using (var addMixedDrink = conn.CreateCommand())
                using(var getComponentIDs =conn.CreateCommand())
                using(var addComponent = conn.CreateCommand())
                using(var addComponents = conn.CreateCommand())
                using(var removeRecCats = conn.CreateCommand())
                using(var checkCat = conn.CreateCommand())
                using (var checkCatName = conn.CreateCommand())
                using (var addCat = conn.CreateCommand())
                using (var addRecCat = conn.CreateCommand())
                
            {
                // Each command is bound to the caller's transaction, so every statement issued
                // through them belongs to that transaction.
                addMixedDrink.Transaction =
                    addComponent.Transaction =
                    addComponents.Transaction =
                    removeRecCats.Transaction =
                    addRecCat.Transaction =
                    addCat.Transaction =
                    checkCat.Transaction = checkCatName.Transaction = getComponentIDs.Transaction=trans;

                #region Setup Command Object

                // Each command's parameters are created once with empty placeholder values. The
                // loop below only reassigns their values for each drink and category.
                addMixedDrink.CommandText = @"INSERT INTO MixedDrinks (Description, DrinkID, Name, MixMethod, ImageName, Notes, GlassID, Extras) VALUES (@Description, @DrinkID, @Name, @MixMethod, @ImageName, @Notes, @GlassID, @Extras);";
                addMixedDrink.Parameters.AddWithValue("@Description", string.Empty);
                addMixedDrink.Parameters.AddWithValue("@DrinkID", string.Empty);
                addMixedDrink.Parameters.AddWithValue("@Name", string.Empty);
                addMixedDrink.Parameters.AddWithValue("@MixMethod", string.Empty);
                addMixedDrink.Parameters.AddWithValue("@ImageName", string.Empty);
                addMixedDrink.Parameters.AddWithValue("@Notes", string.Empty);
                addMixedDrink.Parameters.AddWithValue("@GlassID", string.Empty);
                addMixedDrink.Parameters.AddWithValue("@Extras", string.Empty);

                getComponentIDs.CommandText = "SELECT ComponentID FROM MixComponents WHERE Name = @Name";
                getComponentIDs.Parameters.AddWithValue("@Name", string.Empty);

                addComponent.CommandText = "INSERT INTO MixComponents (ComponentID, Description, Name, ImageName, Proof) VALUES (@ComponentID, @Description, @Name, @ImageName, @Proof);";
                addComponent.Parameters.AddWithValue("@ComponentID", string.Empty);
                addComponent.Parameters.AddWithValue("@Description", string.Empty);
                addComponent.Parameters.AddWithValue("@Name", string.Empty);
                addComponent.Parameters.AddWithValue("@ImageName", string.Empty);
                addComponent.Parameters.AddWithValue("@Proof", string.Empty);

                addComponents.CommandText = "INSERT INTO MixDrinkComponents (DrinkID, ComponentID, Percentage) VALUES (@DrinkID, @ComponentID, @Percentage)";
                addComponents.Parameters.AddWithValue("@DrinkID", string.Empty);
                addComponents.Parameters.AddWithValue("@ComponentID", string.Empty);
                addComponents.Parameters.AddWithValue("@Percentage", string.Empty);

                removeRecCats.CommandText = "DELETE FROM RecipeCategories WHERE RecipeID = @RecipeID";
                removeRecCats.Parameters.AddWithValue("@RecipeID", string.Empty);

                checkCat.CommandText = "SELECT COUNT(CategoryID) FROM Categories WHERE CategoryID = @CategoryID";
                checkCat.Parameters.AddWithValue("@CategoryID", string.Empty);

                checkCatName.CommandText = "SELECT CategoryID FROM Categories WHERE Name = @Name";
                checkCatName.Parameters.AddWithValue("@Name", string.Empty);

                addCat.CommandText = "INSERT INTO Categories (CategoryID, Name, ParentID) VALUES (@CategoryID, @Name, @ParentID)";
                addCat.Parameters.AddWithValue("@CategoryID", string.Empty);
                addCat.Parameters.AddWithValue("@Name", string.Empty);
                addCat.Parameters.AddWithValue("@ParentID", string.Empty);

                addRecCat.CommandText = "INSERT INTO RecipeCategories (RecipeID, CategoryID) VALUES (@RecipeID, @CategoryID)";
                addRecCat.Parameters.AddWithValue("@RecipeID", string.Empty);
                addRecCat.Parameters.AddWithValue("@CategoryID", string.Empty);
                #endregion

                // Each drink has its own try block, so one failure is logged and the loop moves on
                // to the next drink.
                foreach (var drink in drinks)
                {
                    try
                    {
                        // add mixed drink
                        addMixedDrink.Parameters["@DrinkID"].Value = drink.DrinkID;
                        addMixedDrink.Parameters["@Description"].Value = drink.Description;
                        addMixedDrink.Parameters["@Name"].Value = drink.Name;
                        addMixedDrink.Parameters["@MixMethod"].Value = drink.MixMethod;
                        addMixedDrink.Parameters["@ImageName"].Value = drink.ImageName;
                        addMixedDrink.Parameters["@Notes"].Value = drink.Notes;
                        // A drink whose Glass is null throws here. The catch below reports it with
                        // the generic ErrorAddingItem message, and the drink row is not inserted.
                        addMixedDrink.Parameters["@GlassID"].Value= drink.Glass.GlassID;
                        addMixedDrink.Parameters["@Extras"].Value = drink.Extras;
                        // The drink row stays in the transaction even if a later step for this
                        // drink fails. Nothing here undoes it, so the outer method's commit keeps
                        // it.
                        addMixedDrink.ExecuteNonQuery();
                        logger.Log(new StatusMessage(string.Format("Added Mixed drink: {0} ({1})", drink.Name, drink.ImageName),StatusMessage.StatusMessageType.Status));

                        // Component rows are written by ReAddMixDrinkComponents, which receives
                        // the same connection and transaction.
                        ReAddMixDrinkComponents(conn, trans, drink.Components);

                        removeRecCats.CommandText = "DELETE FROM RecipeCategories WHERE RecipeID = @RecipeID";
                        removeRecCats.Parameters["@RecipeID"].Value = drink.DrinkID;
                        // Removing every existing category link for this DrinkID first means that,
                        // once the loop below finishes, the links reflect only this drink's
                        // current Categories.
                        removeRecCats.ExecuteNonQuery();

                        addRecCat.Parameters["@RecipeID"].Value = drink.DrinkID;

                        // Each category has its own try block, so a bad category is logged and
                        // skipped without abandoning the drink or its other categories.
                        foreach (var cat in drink.Categories)
                        {
                            // Categories with a null, empty or whitespace name are skipped, so
                            // they get neither a Categories row nor a link.
                            if (string.IsNullOrWhiteSpace(cat.Name))
                                continue;

                            try
                            {
                                checkCatName.Parameters["@Name"].Value = cat.Name;
                                // The name lookup runs first. Convert.ToString turns a missing row
                                // into an empty string, which selects the ID-based branch.
                                var catID = Convert.ToString(checkCatName.ExecuteScalar());
                                if (!string.IsNullOrEmpty(catID))
                                {
                                    // The caller's category object is updated with the existing
                                    // ID. Example: if "Sours" is already stored under ID "abc",
                                    // this object's CategoryID becomes "abc" and the link below
                                    // uses "abc".
                                    cat.CategoryID = catID;
                                }
                                else
                                {
                                    // When the name is unknown, a category is inserted only if its
                                    // ID is also unused. If the ID already belongs to a row with
                                    // another name, no insert happens and the drink is linked to
                                    // that existing row.
                                    checkCat.Parameters["@CategoryID"].Value = cat.CategoryID;
                                    int res1 = Convert.ToInt32(checkCat.ExecuteScalar());
                                    if (res1 <= 0)
                                    {
                                        addCat.Parameters["@CategoryID"].Value = cat.CategoryID;
                                        addCat.Parameters["@Name"].Value = cat.Name;
                                        addCat.Parameters["@ParentID"].Value = cat.ParentID;
                                        addCat.ExecuteNonQuery();
                                    }
                                }
                                addRecCat.Parameters["@CategoryID"].Value = cat.CategoryID;
                                // Runs in both branches, linking the drink to either the matched
                                // ID or this object's own ID.
                                addRecCat.ExecuteNonQuery();
                            }
                            catch (Exception catEx)
                            {
                                logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ErrorAddingItem") + ": " + drink.Name + " / " + cat.Name + ": " + catEx.Message, StatusMessage.StatusMessageType.Error));
                                // The message names both the drink and the category so a skipped
                                // link can be traced.
                                continue;
                            }
                        }

                    }
                    catch (Exception dex2)
                    {
                        // Classification is by error text only. Lower-casing makes "UNIQUE
                        // constraint failed" match "constraint", so it is reported as ItemExists;
                        // any other message is reported as ErrorAddingItem together with its text.
                        var msg = dex2.Message.ToLowerInvariant();
                        if (msg.Contains("duplicate") || msg.Contains("constraint"))
                        {
                            logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ItemExists") + ": " + drink.Name, StatusMessage.StatusMessageType.Error));
                        }
                        else
                        {
                            logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ErrorAddingItem") + ": " + dex2.Message, StatusMessage.StatusMessageType.Error));
                        }
                    }
                }
            }

            // Non-empty only in the default-logger case. Example: two failed drinks produce the
            // NonFatalErrors heading followed by their two messages, one per line.
            if (errors.Count > 0)
            {
                errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));
                return string.Join(Environment.NewLine, errors);
            }

            // Null signals that no messages were collected. It does not prove that every drink was
            // added when a caller-supplied logger received the errors.
            return null;

        }

        #endregion
    }
}
