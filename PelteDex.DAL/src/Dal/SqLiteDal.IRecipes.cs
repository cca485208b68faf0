/*
 * Reads and writes recipes, snapshots, item images and planned meals in SQLite, running each
 * operation through the shared Execute helper, which supplies a connection to a callback. Loading
 * a recipe reads its Recipes row plus a computed favourite flag, hands the object to FillData for
 * its child collections, and, in the public overload, attaches pairings once the connection work
 * is done. Batch writers prepare one parameterized command and rebind its values for each item,
 * and single-item writers wrap their argument in a one-element array. Planned-meal dates are
 * stored as yyyy-MM-dd text.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using PelteDex.Shared;
using static PelteDex.Shared.Constants;
using Galrador;
using Galrador.Exceptions;

namespace PelteDex.DAL
{
    public partial class SqLiteDal
    {
        /// <summary>
        /// Retrieves a recipe from the database
        /// </summary>
        /// <param name="ID">Recipe ID</param>
        /// <returns>A valid Recipe object if found, null otherwise</returns>
        public IRecipe GetRecipe(string ID)
        {
            IRecipe recipe = null;
            // The recipe is captured from the callback through the local variable, so it is only
            // available after Execute returns.
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    recipe = GetRecipe(ID, cmd);
                }
            });

            // Pairings are loaded only when the recipe was found, and in a separate call after the
            // connection callback has finished.
            if (recipe != null)
            {
                GetPairingsForItem(recipe.ID, PairingTypes.Recipe).ForEach(p => recipe.Pairings.Add(p));
            }

            return recipe;
        }

        /// <summary>
        /// Retrieves a recipe from the database
        /// </summary>
        /// <param name="ID">Recipe ID</param>
        /// <param name="cmd">Command to use to query the databaase</param>
        /// <returns>A valid Recipe object if found, null otherwise</returns>
        public IRecipe GetRecipe(string ID, SQLiteCommand cmd)
        {
            IRecipe recipe = null;
            // IsFavorite is the result of comparing the count of matching Favorites rows with 0,
            // so it comes back as 1 when at least one such row exists and 0 otherwise.
            cmd.CommandText =
                "SELECT r.*, (SELECT COUNT(ItemID) FROM Favorites f WHERE f.ItemID = r.RecipeID AND ItemType = @recipeItemType) >0 as IsFavorite FROM Recipes r WHERE RecipeID = @Recipe";
            // Parameters are appended to the caller's command, so the caller supplies a fresh
            // command for each lookup.
            cmd.Parameters.AddWithValue("@recipeItemType", PairingTypes.Recipe);
            cmd.Parameters.AddWithValue("@Recipe", ID);
            SQLiteDataReader reader = cmd.ExecuteReader();

            // Only the first returned row is turned into a recipe.
            if (reader.Read())
            {
                recipe = GetRecipe(reader);
                // The reader is closed before FillData runs its own queries, and it is also closed
                // in the not-found branch, so no reader stays open either way.
                reader.Close();
                // FillData receives a one-element batch, so the single recipe gets its sections,
                // ingredients, snapshots and categories.
                FillData(new[] { recipe });
            }
            else
            {
                reader.Close();
            }
            return recipe;
        }

        /// <summary>
        /// Returns the given recipe name with the lowest number from 2 upwards appended that is not yet used by a recipe.
        /// </summary>
        /// <param name="name">The recipe name</param>
        /// <returns>The numbered recipe name</returns>
        public string GetNextAvailableRecipeName(string name)
        {
            string newName = name;

            Execute(conn =>
            {
                // The result is captured from the callback; if the callback never runs, the name
                // passed in is returned unchanged.
                newName = GetNextAvailableRecipeName(conn, name);
            });

            return newName;
        }

        private string GetNextAvailableRecipeName(SQLiteConnection conn, string name)
        {
            string newName = name;

            using (var checkDup = conn.CreateCommand())
            {
                checkDup.CommandText = "SELECT COUNT(RecipeID) FROM recipes WHERE name = @name";
                checkDup.Parameters.AddWithValue("@name", name);
                // dupCond starts at 1 so the loop body runs at least once, and dev starts at 1 so
                // the first candidate tried is name+"2". The bare name is never checked, so the
                // result always carries a number.
                var dupCond = 1;
                var dev = 1;
                while (dupCond > 0)
                {
                    dev++;
                    // Parameters[0] is the @name parameter, and its initial value is overwritten
                    // before the first query runs.
                    checkDup.Parameters[0].Value = name + dev;
                    // Example: for "Soup" with "Soup2" already stored, "Soup2" counts 1 and
                    // "Soup3" counts 0, so the method returns "Soup3".
                    dupCond = Convert.ToInt32(checkDup.ExecuteScalar());
                }
                newName = name + dev;
            }

            return newName;
        }

        /// <summary>
        /// Returns a list of all ingredients stored for use in autocompetion, etc.
        /// </summary>
        /// <returns>The distinct ingredient names</returns>
        public List<string> GetIngredients()
        {
            List<string> ingredients = null;

            Execute(conn =>
            {
                // Runs on the connection from Execute; the list stays null if the callback does
                // not run.
                ingredients = GetIngredients(conn);
            });

            return ingredients;
        }

        private List<string> GetIngredients(SQLiteConnection conn)
        {
            var ingredients = new List<string>();

            using (var check = conn.CreateCommand())
            {
                // DISTINCT with ORDER BY gives each stored name once, in sorted order, as the
                // autocomplete source.
                check.CommandText = "SELECT DISTINCT Ingredient FROM Ingredients ORDER BY Ingredient";
                using (var reader = check.ExecuteReader())
                while (reader.Read())
                {
                    // A NULL column comes back as DBNull, which is not null and converts to an
                    // empty string, so the emptiness check below drops both NULL and blank names.
                    string ingredient = (reader[0] ?? String.Empty).ToString();
                    if (!String.IsNullOrEmpty(ingredient))
                    {
                        ingredients.Add(ingredient);
                    }
                }
            }

            return ingredients;
        }

        #region Snapshots
        /// <summary>
        /// Adds a snapshot to the database
        /// </summary>
        /// <param name="snapshot">The snapshot to add</param>
        public void AddSnapshot(ISnapshot snapshot)
        {
            // Delegates to the batch method so a single snapshot uses the same insert path.
            AddSnapshots(new[] { snapshot });
        }

        /// <summary>
        /// Adds snapshots to the database
        /// </summary>
        /// <param name="snapshots">The snapshots to add</param>
        public void AddSnapshots(IEnumerable<ISnapshot> snapshots)
        {
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // The snapshot's ItemID is stored as RecipeID and its ID as FileName; together
                    // these two columns identify the row in the update and delete statements
                    // below.
                    cmd.CommandText = "INSERT INTO snapshots (RecipeID, FileName, caption) VALUES (@Recipe, @FileName, @caption)";
                    cmd.Parameters.AddWithValue("@Recipe", string.Empty);
                    cmd.Parameters.AddWithValue("@FileName", string.Empty);
                    cmd.Parameters.AddWithValue("@caption", string.Empty);

                    // Each insert runs separately with no per-item error handling, so an exception
                    // from one insert propagates and no later snapshot is inserted.
                    foreach (ISnapshot i in snapshots)
                    {
                        cmd.Parameters["@Recipe"].Value = i.ItemID;
                        cmd.Parameters["@FileName"].Value = i.ID;
                        cmd.Parameters["@caption"].Value = i.Caption;
                        cmd.ExecuteNonQuery();
                    }
                }
            });
        }

        /// <summary>
        /// Modifies an existing snapshot record in the database
        /// </summary>
        /// <param name="snapshot">The snapshot to modify</param>
        public void EditSnapshot(ISnapshot snapshot)
        {
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // The row is located by its RecipeID and FileName pair; only the caption and
                    // the two upload columns change.
                    cmd.CommandText = "UPDATE snapshots SET flickrID = @flickrID, picasauri = @picasauri, caption = @caption WHERE RecipeID = @Recipe AND FileName = @FileName";
                    cmd.Parameters.AddWithValue("@Recipe", snapshot.ItemID);
                    cmd.Parameters.AddWithValue("@FileName", snapshot.ID);
                    cmd.Parameters.AddWithValue("@caption", snapshot.Caption);
                    cmd.Parameters.AddWithValue("@flickrID", snapshot.FlickrID);
                    cmd.Parameters.AddWithValue("@picasauri", snapshot.PicasaUri);
                    cmd.ExecuteNonQuery();
                }
            });
        }

        /// <summary>
        /// Removes the given snapshot from the database
        /// </summary>
        /// <param name="snapshot">The snapshot to delete</param>
        public void DeleteSnapshot(ISnapshot snapshot)
        {
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM snapshots WHERE RecipeID = @Recipe AND FileName = @FileName";
                    cmd.Parameters.AddWithValue("@Recipe", snapshot.ItemID);
                    cmd.Parameters.AddWithValue("@FileName", snapshot.ID);
                    cmd.ExecuteNonQuery();
                }
            });
        }

        /// <summary>
        /// Updates the Flickr/Picasa ID on a snapshot that has already been uploaded
        /// </summary>
        /// <param name="snapshot">The uploaded snapshot</param>
        public void UpdateSnapshotID(ISnapshot snapshot)
        {
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "UPDATE snapshots SET flickrID = @flickrID, picasauri = @picasauri WHERE RecipeID = @Recipe AND FileName = @FileName";
                    cmd.Parameters.AddWithValue("@Recipe", snapshot.ItemID);
                    cmd.Parameters.AddWithValue("@FileName", snapshot.ID);
                    cmd.Parameters.AddWithValue("@flickrID", snapshot.FlickrID);
                    cmd.Parameters.AddWithValue("@picasauri", snapshot.PicasaUri);

                    // ExecuteNonQuery returns the number of affected rows, and 0 means no stored
                    // row matched. The same command is then reused as an insert: its four existing
                    // parameters are kept and only @caption is added.
                    if (cmd.ExecuteNonQuery() == 0)
                    {
                        cmd.CommandText =
                            "INSERT INTO snapshots (RecipeID, FileName, caption, flickrID, picasauri) VALUES (@Recipe, @FileName, @caption, @flickrID, @picasauri)";
                        cmd.Parameters.AddWithValue("@caption", snapshot.Caption);
                        cmd.ExecuteNonQuery();
                    }
                }
            });
        }

        /// <summary>
        /// Returns a list of all snapshot records stored in the database
        /// </summary>
        public IEnumerable<ISnapshot> GetSnapshots()
        {
            List<ISnapshot> snapshots = new List<ISnapshot>();
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT * FROM snapshots";

                    // Reads every row with no filter, and each one is converted by GetSnapshot.
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        snapshots.Add(GetSnapshot(reader));
                    }
                }
            });
            return snapshots;
        }
        #endregion Snapshots

        #region ItemImages
        /// <summary>
        /// Adds an ItemImage to the database
        /// </summary>
        /// <param name="img">The image to add</param>
        public void AddItemImage(ItemImage img)
        {
            // Delegates to the batch method so a single image goes through the same insert path.
            AddItemImages(new[] { img });
        }

        /// <summary>
        /// Adds ItemImages to the database
        /// </summary>
        /// <param name="imgs">The images to add</param>
        public void AddItemImages(IEnumerable<ItemImage> imgs)
        {
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText =
                        "INSERT INTO ItemImages (ImageID, ItemID, ItemType, FileName, caption) VALUES (@ImageID, @ItemID, @ItemType, @FileName, @Caption)";
                    // These placeholder values, including -1 for the type, only create the
                    // parameters; each image's values replace them before every insert.
                    cmd.Parameters.AddWithValue("@ImageID", string.Empty);
                    cmd.Parameters.AddWithValue("@ItemID", string.Empty);
                    cmd.Parameters.AddWithValue("@ItemType", -1);
                    cmd.Parameters.AddWithValue("@FileName", string.Empty);
                    cmd.Parameters.AddWithValue("@Caption", string.Empty);

                    foreach (ItemImage i in imgs)
                    {
                        cmd.Parameters["@ImageID"].Value = i.ImageID;
                        cmd.Parameters["@ItemID"].Value = i.ItemID;
                        cmd.Parameters["@ItemType"].Value = i.ItemType;
                        cmd.Parameters["@FileName"].Value = i.Filename;
                        cmd.Parameters["@Caption"].Value = i.Caption;
                        cmd.ExecuteNonQuery();
                    }
                }
            });
        }

        /// <summary>
        /// Modifies an existing iamge record in the database
        /// </summary>
        /// <param name="img">The image to modify</param>
        public void EditItemImage(ItemImage img)
        {
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // The row is located by ImageID, and its other columns are overwritten with
                    // the image's current values.
                    cmd.CommandText =
                        "UPDATE ItemImages SET ItemID = @ItemID, ItemID = @ItemID, ItemType = @ItemType, FileName = @FileName, Caption = @Caption WHERE ImageID = @ImageID";
                    cmd.Parameters.AddWithValue("@ImageID", img.ImageID);
                    cmd.Parameters.AddWithValue("@ItemID", img.ItemID);
                    cmd.Parameters.AddWithValue("@ItemType", img.ItemType);
                    cmd.Parameters.AddWithValue("@FileName", img.Filename);
                    cmd.Parameters.AddWithValue("@Caption", img.Caption);
                    cmd.ExecuteNonQuery();
                }
            });
        }

        /// <summary>
        /// Removes the given image from the database
        /// </summary>
        /// <param name="img">The image to delete</param>
        public void DeleteItemImage(ItemImage img)
        {
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM ItemImages WHERE ImageID = @ImageID";
                    cmd.Parameters.AddWithValue("@ImageID", img.ImageID);
                    cmd.ExecuteNonQuery();
                }
            });
        }

        /// <summary>
        /// Returns a list of all Image records stored in the database
        /// </summary>
        public IEnumerable<ItemImage> GetItemImages(ItemTypes? itemType, string itemId)
        {
            List<ItemImage> imgs = new List<ItemImage>();
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // Despite the summary, the results can be filtered. hasParam is true while no
                    // WHERE has been written, so the first filter adds " WHERE " and the second
                    // adds " AND ". With both filters the query reads "... WHERE  ItemType =
                    // @ItemType  AND  ItemID = @ItemID ", and with a null type and an empty itemId
                    // every row is returned.
                    StringBuilder query = new StringBuilder("SELECT * FROM ItemImages");

                    bool hasParam = true;
                    if (itemType.HasValue)
                    {
                        query.Append(hasParam ? " WHERE " : " AND ");
                        hasParam = false;
                        query.Append(" ItemType = @ItemType ");
                        cmd.Parameters.AddWithValue("@ItemType", itemType.Value);
                    }

                    if (!string.IsNullOrEmpty(itemId))
                    {
                        // When only itemId is given, hasParam is still true here, so this filter
                        // opens the WHERE clause itself.
                        query.Append(hasParam ? " WHERE " : " AND ");
                        hasParam = false;
                        query.Append(" ItemID = @ItemID ");
                        cmd.Parameters.AddWithValue("@ItemID", itemId);
                    }

                    cmd.CommandText = query.ToString();
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        imgs.Add(GetItemImage(reader));
                    }
                }
            });
            return imgs;
        }
        #endregion ItemImages

        #region PlannedMeals
        /// <summary>
        /// Adds a PlannedMeal to the database
        /// </summary>
        /// <param name="meal">The meal to add</param>
        public void AddPlannedMeal(IPlannedMeal meal)
        {
            AddPlannedMeals(new[] { meal });
        }

        /// <summary>
        /// Adds plannedMeals to the database
        /// </summary>
        /// <param name="meals">The meals to add</param>
        public void AddPlannedMeals(IEnumerable<IPlannedMeal> meals)
        {
            // Failures are collected per meal, so one bad insert does not stop the remaining meals
            // from being attempted.
            List<Exception> errors = new List<Exception>();
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "INSERT INTO meals (MealID, RecipeID, Servings, MealTime, date) VALUES (@MealID, @RecipeID, @Servings, @MealTime, @date)";
                    cmd.Parameters.AddWithValue("@MealID", string.Empty);
                    cmd.Parameters.AddWithValue("@RecipeID", string.Empty);
                    cmd.Parameters.AddWithValue("@Servings", string.Empty);
                    cmd.Parameters.AddWithValue("@MealTime", string.Empty);
                    cmd.Parameters.AddWithValue("@date", string.Empty);

                    foreach (IPlannedMeal i in meals)
                    {
                        cmd.Parameters["@MealID"].Value = i.MealID;
                        cmd.Parameters["@RecipeID"].Value = i.Recipe.ID;
                        cmd.Parameters["@Servings"].Value = i.Servings;
                        cmd.Parameters["@MealTime"].Value = i.MealTime;
                        // Stored as date-only text, so any time of day on the DateTime is dropped.
                        cmd.Parameters["@date"].Value = i.Date.ToString("yyyy-MM-dd");
                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            // The wrapped message names the meal's time and long-form date along
                            // with the original error text.
                            errors.Add(new PelteDexException(String.Format("Error adding meal at {0} on {1}: {2}", i.MealTime, i.Date.ToLongDateString(), ex.Message)));
                        }
                    }
                }
            });
            // Thrown only after every meal has been attempted and Execute has returned, and it
            // carries all of the collected failures together.
            if (errors.Count > 0)
            {
                throw new MultipleException(errors);
            }
        }

        /// <summary>
        /// Modifies an existing PlannedMeal in the database
        /// </summary>
        /// <param name="meal">The meal to modify</param>
        public void EditPlannedMeal(IPlannedMeal meal)
        {
            // Checked before any database work, because the update reads meal.Recipe.ID.
            if (meal.Recipe == null)
            {
                throw new PelteDexException("Recipe must be specified");
            }

            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                cmd.CommandText = "UPDATE meals SET RecipeID = @RecipeID, Servings = @Servings, MealTime = @MealTime, date = @date WHERE MealID = @MealID";
                cmd.Parameters.AddWithValue("@MealID", meal.MealID);
                    cmd.Parameters.AddWithValue("@RecipeID", meal.Recipe.ID);
                    cmd.Parameters.AddWithValue("@Servings", meal.Servings);
                    // Here MealTime is written in its ToString() form.
                    cmd.Parameters.AddWithValue("@MealTime", meal.MealTime.ToString());
                    cmd.Parameters.AddWithValue("@date", meal.Date.ToString("yyyy-MM-dd"));
                    cmd.ExecuteNonQuery();
                }
            });
        }

        /// <summary>
        /// Removes the given meal from the database
        /// </summary>
        /// <param name="meal">The meal to delete</param>
        public void DeletePlannedMeal(IPlannedMeal meal)
        {
            DeletePlannedMeals(new[] { meal });
        }

        /// <summary>
        /// Removes the given meals from the database
        /// </summary>
        /// <param name="meals">The meals to delete</param>
        public void DeletePlannedMeals(IEnumerable<IPlannedMeal> meals)
        {
            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    // One numbered parameter is created per meal. For example, three meals produce
                    // "DELETE FROM meals WHERE MealID IN(@MealID0,@MealID1,@MealID2)", so a single
                    // statement removes them all.
                    List<string> mealIds = meals.Select(m => m.MealID).ToList();
                    List<string> paramNames = new List<string>();
                    for (int i = 0; i < mealIds.Count; i++)
                    {
                        string paramName = "@MealID" + i;
                        paramNames.Add(paramName);
                        cmd.Parameters.AddWithValue(paramName, mealIds[i]);
                    }

                    cmd.CommandText = "DELETE FROM meals WHERE MealID IN(" + string.Join(",", paramNames.ToArray()) + ")";
                    cmd.ExecuteNonQuery();
                }
            });
        }

        /// <summary>
        /// Returns a list of all meal records stored in the database
        /// </summary>
        public List<IPlannedMeal> GetPlannedMeals()
        {
            // Passes null for all four filters of the full overload.
            return GetPlannedMeals(null, null, null, null);
        }

        /// <summary>
        /// Returns a list of all meal records from the given date stored in the database
        /// </summary>
        public List<IPlannedMeal> GetPlannedMeals(DateTime date)
        {
            // Passes the date as the first filter and null for the other three.
            return GetPlannedMeals(date, null, null, null);
        }

        /// <summary>
        /// Returns a list of all meal records between the given dates stored in the database
        /// </summary>
        public List<IPlannedMeal> GetPlannedMeals(DateTime startDate, DateTime endDate)
        {
            // Passes both dates as the first two filters and null for the remaining two.
            return GetPlannedMeals(startDate, endDate, null, null);
        }
        #endregion PlannedMeals
    }
}
