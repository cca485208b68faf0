using System;
using System.Text;
using System.Data;
using System.Data.SQLite;
using System.Collections.Generic;
using PelteDex.Shared;
using Galrador;
using System.Xml.Linq;
using PelteDex.Core;
using Utils = PelteDex.Core.Utils;
using System.Linq;
using Galrador.Exceptions;
using System.Globalization;
using System.Text.RegularExpressions;

namespace PelteDex.DAL
{
    public partial class SqLiteDal : ADONETBase, IDalBase
    {
        #region IDalBase Members

        /// <summary>
        /// Applies every change to one recipe inside a single transaction. Errors from pairings and
        /// snapshots are collected and only thrown as a MultipleException after the commit, so the
        /// rows that did succeed stay saved.
        /// </summary>
        public void EditRecipe(IRecipe recipe)
        {
            // Filled from inside the loops so that one bad pairing or snapshot does not abort the
            // whole edit.
            var errors = new System.Collections.Generic.List<Exception>();
            Execute(conn =>
            {
                // All commands share this transaction, but only updateRecipeCommand is bound to it
                // explicitly.
                using (var trans = conn.BeginTransaction())
                using (var updateRecipeCommand = conn.CreateCommand())
                using (var insertSectionCommand = conn.CreateCommand())
                using (var insertIngredientCommand = conn.CreateCommand())
                using (var selectCategoryCommand = conn.CreateCommand())
                using (var getCategoryIdByNameCommand = conn.CreateCommand())
                using (var insertCategoryCommand = conn.CreateCommand())
                using (var insertRecipeCategoryCommand = conn.CreateCommand())
                using (var pairingsCommand = conn.CreateCommand())
                {
                    // Set before the first execute, so the update and every later statement reuse
                    // this command inside the transaction.
                    updateRecipeCommand.Transaction = trans;

                    updateRecipeCommand.CommandText =
                          "UPDATE recipes SET "
                            + "name = @name, Description = @Description, "
                            + "note = @note, Directions = @Directions, Servings = @Servings, "
                            + "Icon = @Icon, Rating = @Rating, Preheat = @Preheat, "
                            + "UserName = @UserName, "
                            + "PrepTime = @PrepTime, "
                            + "IngredientSorting = @IngredientSorting, "
                            + "Created = @Created, url = @url, IsRated = @IsRated, "
                            + "Allergens=@Allergens"
                            + " WHERE RecipeID = @RecipeID";
                    // @RecipeID stays bound after the UPDATE runs, and the category DELETE below
                    // relies on it.
                    updateRecipeCommand.Parameters.AddWithValue("@RecipeID", recipe.ID);
                    updateRecipeCommand.Parameters.AddWithValue("@name", recipe.Name);
                    updateRecipeCommand.Parameters.AddWithValue("@Description", recipe.Description);
                    updateRecipeCommand.Parameters.AddWithValue("@note", recipe.Note);
                    updateRecipeCommand.Parameters.AddWithValue("@Directions", recipe.Directions);
                    updateRecipeCommand.Parameters.AddWithValue("@Servings", recipe.Servings);
                    updateRecipeCommand.Parameters.AddWithValue("@Icon", recipe.Icon);
                    updateRecipeCommand.Parameters.AddWithValue("@Rating", recipe.Rating);
                    // Preheat is stored as unformatted XML text, not as a number.
                    updateRecipeCommand.Parameters.AddWithValue("@Preheat", recipe.Preheat.ToXElement().ToString(SaveOptions.DisableFormatting));
                    updateRecipeCommand.Parameters.AddWithValue("@PrepTime", recipe.PrepTime);
                    updateRecipeCommand.Parameters.AddWithValue("@UserName", recipe.Author);
                    updateRecipeCommand.Parameters.AddWithValue("@Created", recipe.Created);
                    // The enum is stored as its integer value; GetRecipes reads it back with
                    // GetInt16.
                    updateRecipeCommand.Parameters.AddWithValue("@IngredientSorting", (int)recipe.IngredientSorting);
                    updateRecipeCommand.Parameters.AddWithValue("@url", recipe.Url);
                    updateRecipeCommand.Parameters.AddWithValue("@IsRated", recipe.IsRated);
                    updateRecipeCommand.Parameters.AddWithValue("@Allergens", recipe.Allergens);
                    updateRecipeCommand.ExecuteNonQuery();

                    insertSectionCommand.CommandText = "INSERT INTO RecipeSections (SectionID, RecipeID, Name, SortOrder) VALUES (@SectionID, @RecipeID, @Name, @SortOrder)";
                    // Each prepared insert declares its parameters once with placeholder values.
                    // The loops below then only reassign .Value, so every name must already exist
                    // before a loop indexes it.
                    insertSectionCommand.Parameters.AddWithValue("@SectionID", string.Empty);
                    insertSectionCommand.Parameters.AddWithValue("@RecipeID", string.Empty);
                    insertSectionCommand.Parameters.AddWithValue("@Name", string.Empty);
                    insertSectionCommand.Parameters.AddWithValue("@SortOrder", 0);

                    insertIngredientCommand.CommandText = "INSERT INTO Ingredients (recipe, Ingredient, Measurement, Quantity, Comment, SortOrder,SectionID)" +
                        "VALUES (@Recipe, @Ingredient, @Measurement, @Quantity, @Comment, @SortOrder, @SectionID)";
                    insertIngredientCommand.Parameters.AddWithValue("@Recipe", string.Empty);
                    insertIngredientCommand.Parameters.AddWithValue("@Ingredient", string.Empty);
                    insertIngredientCommand.Parameters.AddWithValue("@Measurement", string.Empty);
                    // A double placeholder gives @Quantity a numeric type until each ingredient
                    // sets the real value.
                    insertIngredientCommand.Parameters.AddWithValue("@Quantity", 1.5);
                    insertIngredientCommand.Parameters.AddWithValue("@Comment", string.Empty);
                    insertIngredientCommand.Parameters.AddWithValue("@SortOrder", 0);
                    insertIngredientCommand.Parameters.AddWithValue("@SectionID", string.Empty);

                    //insert Category
                    selectCategoryCommand.CommandText = "SELECT COUNT(CategoryID) FROM Categories WHERE CategoryID = @CategoryID";
                    selectCategoryCommand.Parameters.AddWithValue("@CategoryID", string.Empty);
                    getCategoryIdByNameCommand.CommandText = "SELECT CategoryID FROM Categories WHERE Name = @Name";
                    getCategoryIdByNameCommand.Parameters.AddWithValue("@Name", string.Empty);
                    insertCategoryCommand.CommandText = "INSERT INTO Categories (CategoryID, Name, ParentID) VALUES (@CategoryID, @Name, @ParentID)";
                    insertCategoryCommand.Parameters.AddWithValue("@CategoryID", string.Empty);
                    insertCategoryCommand.Parameters.AddWithValue("@Name", string.Empty);
                    insertCategoryCommand.Parameters.AddWithValue("@ParentID", string.Empty);
                    insertRecipeCategoryCommand.CommandText = "INSERT INTO RecipeCategories (RecipeID, CategoryID) VALUES (@RecipeID, @CategoryID)";
                    insertRecipeCategoryCommand.Parameters.AddWithValue("@RecipeID", string.Empty);
                    insertRecipeCategoryCommand.Parameters.AddWithValue("@CategoryID", string.Empty);

                    //clear categories for this recipe
                    updateRecipeCommand.CommandText = "DELETE FROM RecipeCategories WHERE RecipeID = @RecipeID";
                    updateRecipeCommand.ExecuteNonQuery();

                    //insert categories
                    insertRecipeCategoryCommand.Parameters["@RecipeID"].Value = recipe.ID;
                    // Categories with blank names are skipped. The recipe link is rebuilt from
                    // scratch because the old links were just deleted.
                    foreach (var cat in recipe.Categories)
                    {
                        if (!string.IsNullOrWhiteSpace(cat.Name))
                        {
                            try
                            {
                                // A category is matched by name first. If the name already exists,
                                // its stored ID replaces the ID on the incoming object, so the
                                // same name never gets a second Categories row.
                                getCategoryIdByNameCommand.Parameters["@Name"].Value = cat.Name;
                                var id = Convert.ToString(getCategoryIdByNameCommand.ExecuteScalar());
                                if (!string.IsNullOrEmpty(id))
                                {
                                    cat.CategoryID = id;
                                }
                                else
                                {
                                    // The name is new, so the code checks whether the incoming ID
                                    // is already taken before inserting. If the ID is taken, it is
                                    // linked as is and no new row is added.
                                    selectCategoryCommand.Parameters["@CategoryID"].Value = cat.CategoryID;
                                    var exists = Convert.ToInt32(selectCategoryCommand.ExecuteScalar());
                                    if (exists <= 0)
                                    {
                                        insertCategoryCommand.Parameters["@CategoryID"].Value = cat.CategoryID;
                                        insertCategoryCommand.Parameters["@Name"].Value = cat.Name;
                                        insertCategoryCommand.Parameters["@ParentID"].Value = cat.ParentID;
                                        insertCategoryCommand.ExecuteNonQuery();
                                    }
                                }
                                // This runs after either branch, so cat.CategoryID always holds
                                // the ID that is actually stored.
                                insertRecipeCategoryCommand.Parameters["@CategoryID"].Value = cat.CategoryID;
                                // Any exception for one category, including a duplicate link, is
                                // swallowed so the remaining categories are still processed.
                                insertRecipeCategoryCommand.ExecuteNonQuery();
                            } catch (Exception)
                            {

                            }
                        }
                    }

                    //delete old ingredients, sections, etc
                    updateRecipeCommand.Parameters.Clear();
                    // Parameters.Clear removed @RecipeID, so the recipe ID is bound again under
                    // the name these deletes use.
                    updateRecipeCommand.Parameters.AddWithValue("@Recipe", recipe.ID);
                    // Ingredients and sections are replaced wholesale. They are deleted before the
                    // section loop re-inserts them, so IDs from the previous save cannot collide.
                    updateRecipeCommand.CommandText = "DELETE FROM Ingredients WHERE recipe = @Recipe";
                    updateRecipeCommand.ExecuteNonQuery();
                    updateRecipeCommand.CommandText = "DELETE FROM RecipeSections WHERE RecipeID = @Recipe";
                    updateRecipeCommand.ExecuteNonQuery();

                    //insert ingredients
                    insertIngredientCommand.Parameters["@Recipe"].Value = recipe.ID;
                    // The recipe ID is the same for every row, so it is set once outside the
                    // loops.
                    insertSectionCommand.Parameters["@RecipeID"].Value = recipe.ID;

                    foreach (var section in recipe.Sections)
                    {
                        insertSectionCommand.Parameters["@SectionID"].Value = section.SectionID;
                        insertSectionCommand.Parameters["@Name"].Value = section.Name;
                        insertSectionCommand.Parameters["@SortOrder"].Value = section.SortOrder;
                        insertSectionCommand.ExecuteNonQuery();

                        // Each ingredient inherits the section that was inserted just before it.
                        insertIngredientCommand.Parameters["@SectionID"].Value = section.SectionID;

                        foreach (var ing in section.Ingredients)
                        {
                            // A failed ingredient insert is swallowed whatever the error.
                            // Constraint violations are singled out only to mark them as
                            // duplicates.
                            try
                            {
                                insertIngredientCommand.Parameters["@Ingredient"].Value = ing.Name;
                                insertIngredientCommand.Parameters["@Measurement"].Value = ing.Measurement;
                                insertIngredientCommand.Parameters["@Quantity"].Value = ing.Quantity;
                                insertIngredientCommand.Parameters["@Comment"].Value = ing.Comment;
                                insertIngredientCommand.Parameters["@SortOrder"].Value = ing.SortOrder;
                                insertIngredientCommand.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                if (ex.Message.ToLower(CultureInfo.InvariantCulture).Contains("constraint violation"))
                                {
                                    //this is the duplicate entry message
                                    //ignore it for now!
                                }
                            }
                        }
                    }

                    pairingsCommand.Parameters.Clear();
                    // A recipe can appear on either side of a pairing, so both directions are
                    // cleared before the pairings are re-inserted.
                    pairingsCommand.CommandText = "DELETE FROM Pairings "
                        + "WHERE (Item1ID = @Recipe AND Item1Type = @RecipePairing) "
                        + "OR (Item2ID = @Recipe AND Item2Type = @RecipePairing)";
                    pairingsCommand.Parameters.AddWithValue("@Recipe", recipe.ID);
                    pairingsCommand.Parameters.AddWithValue("@RecipePairing", PairingTypes.Recipe);
                    pairingsCommand.ExecuteNonQuery();

                    // Re-inserted pairings always put this recipe in the Item1 slot. @Recipe and
                    // @RecipePairing are kept from the DELETE above.
                    pairingsCommand.CommandText = "INSERT INTO Pairings (Item1ID, Item1Type, Item2ID, Item2Type) "
                        + "VALUES (@Recipe, @RecipePairing, @Item2ID, @Item2Type)";
                    pairingsCommand.Parameters.AddWithValue("@Item2ID", string.Empty);
                    pairingsCommand.Parameters.AddWithValue("@Item2Type", PairingTypes.Recipe);
                    foreach (var pairing in recipe.Pairings)
                    {
                        try
                        {
                            pairingsCommand.Parameters["@Item2ID"].Value = pairing.ItemID;
                            // The enum is bound as an int here, while @RecipePairing keeps the
                            // value it was given with AddWithValue.
                            pairingsCommand.Parameters["@Item2Type"].Value = (int)pairing.ItemType;
                            pairingsCommand.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            // Duplicates and other failures are recorded in errors but do not stop
                            // the loop or roll back the transaction.
                            if (ex.Message.ToLower(CultureInfo.InvariantCulture).Contains("constraint violation"))
                            {
                                errors.Add(new Exception(
                                    string.Format("Pairing for item #'{0}' ({1} already " +
                                                  "exists in recipe {2}",
                                        pairing.ItemID, pairing.ItemType.ToString(),
                                        recipe.Name)));
                            }
                            else
                            {
                                errors.Add(new Exception(
                                    string.Format("Could not add Pairing '{0}' - {1} ({2})",
                                        pairing.ItemType, pairing.ItemType, ex.Message)));
                            }
                        }
                    }

                    // The snapshot parameters use other names than the ingredient deletes, so the
                    // list is cleared and rebuilt.
                    updateRecipeCommand.Parameters.Clear();
                    updateRecipeCommand.CommandText = "DELETE FROM snapshots WHERE RecipeID = @Recipe";
                    updateRecipeCommand.Parameters.AddWithValue("@Recipe", recipe.ID);
                    updateRecipeCommand.ExecuteNonQuery();

                    updateRecipeCommand.CommandText = "INSERT INTO snapshots (RecipeID, FileName, caption, flickrID, picasauri) "
                        + "VALUES (@Recipe, @FileName, @caption, @flickrID, @picasauri)";
                    updateRecipeCommand.Parameters.AddWithValue("@FileName", string.Empty);
                    updateRecipeCommand.Parameters.AddWithValue("@caption", string.Empty);
                    updateRecipeCommand.Parameters.AddWithValue("@flickrID", string.Empty);
                    updateRecipeCommand.Parameters.AddWithValue("@picasauri", string.Empty);

                    foreach (var snap in recipe.Snapshots)
                    {
                        // Snapshots with an empty ID are skipped and are therefore dropped by this
                        // save.
                        if (snap.ID.Length > 0)
                        {
                            try
                            {
                                updateRecipeCommand.Parameters["@FileName"].Value = snap.ID;
                                updateRecipeCommand.Parameters["@caption"].Value = snap.Caption;
                                updateRecipeCommand.Parameters["@flickrID"].Value = snap.FlickrID;
                                updateRecipeCommand.Parameters["@picasauri"].Value = snap.PicasaUri;
                                updateRecipeCommand.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                errors.Add(new Exception("Error adding Ingredient: " + ex.Message, ex));
                            }
                        }
                    }

                    // Committing happens before the collected errors are thrown, so the caller
                    // gets an exception even though the data was written.
                    trans.Commit();
                }

                if (errors.Count > 0)
                {
                    throw new MultipleException(errors);
                }
            });
        }

        public void DeleteRecipe(IRecipe recipe)
        {
            // Convenience overloads; everything goes through the ID-based DeleteRecipes.
            DeleteRecipes(new[] { recipe });
        }

        public void DeleteRecipes(IEnumerable<IRecipe> recipes)
        {
            DeleteRecipes(recipes.Select(r => r.ID));
        }

        public void DeleteRecipes(IEnumerable<string> recipeIds)
        {
            Execute(conn =>
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.Parameters.AddWithValue("@ID", string.Empty);
                    cmd.Parameters.AddWithValue("@RecipePairing", PairingTypes.Recipe);

                    foreach (var recipe in recipeIds)
                    {
                        // The text is reset on each pass because the last statement of the
                        // previous pass left the pairings DELETE in place.
                        cmd.CommandText = "DELETE FROM recipes WHERE RecipeID = @ID";
                        cmd.Parameters["@ID"].Value = recipe;
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "DELETE FROM RecipeCategories WHERE RecipeID = @ID";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "DELETE FROM Ingredients WHERE recipe = @ID";
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = "DELETE FROM snapshots WHERE RecipeID = @ID";
                        cmd.ExecuteNonQuery();

                        // Meal entries that point to the recipe are removed too.
                        cmd.CommandText = "DELETE FROM meals WHERE RecipeID = @ID";
                        cmd.ExecuteNonQuery();

                        // Pairings are removed whichever side the recipe is on.
                        cmd.CommandText = "DELETE FROM Pairings "
                            + "WHERE (Item1ID = @ID AND Item1Type = @RecipePairing) "
                            + "OR (Item2ID = @ID AND Item2Type = @RecipePairing)";
                        cmd.ExecuteNonQuery();
                    }
                }
            });
        }

        public virtual IList<IRecipe> GetRecipes(RecipeSearchEventArgs e)
        {
            // -1 for offset and limit, with no sort expression, is passed on as-is to
            // SqlArgsModifier, which then adds neither sorting nor paging.
            return GetRecipes(e, null, -1, -1);
        }

        /// <summary>
        /// Builds a filtered search.
        /// </summary>
        public virtual IList<IRecipe> GetRecipes(RecipeSearchEventArgs e, string sortExpression, int offset, int limit)
        {
            var recipes = new List<IRecipe>();

            if (e == null)
            {
                e = new RecipeSearchEventArgs();
            }

            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    var sql = new StringBuilder("SELECT r.* FROM Recipes r ");
                    // Tracks whether WHERE has been written yet, so the next filter starts with
                    // WHERE or AND.
                    var first = true;

                    #region filters

                    string ingredients = string.Empty;
                    if (e.AreIngredientsValid)
                    {
                        // The join is only added when ingredients are filtered. The IN list is
                        // handed to SqlArgsModifier instead of being appended here.
                        sql.Append("LEFT JOIN ingredients i ON i.recipe = r.RecipeID ");
                        ingredients = " AND i.Ingredient IN (" + AddListParameters(cmd, "@ingredientItem", e.Ingredients) + " ) ";
                    }
                    // Returns an empty string when no diet flags are set, which skips the allergen
                    // clause below.
                    var whereAllergens = GetAllergensSQL(e.SpecialDiets);
                    // A global search replaces the name, author, rating and category filters
                    // entirely.
                    if (string.IsNullOrWhiteSpace(e.GlobalSearch))
                    {
                        if (!string.IsNullOrEmpty(e.Name))
                        {
                            // where vs. and:
                            sql.Append(first ? " WHERE" : " AND");

                            // add filter operation:
                            switch (e.NameFilterType)
                            {
                                case SearchEventArgs.FilterType.StartsWith:
                                    // All three filter types append the same LIKE; the wildcards
                                    // come from SqlArgsModifier.RecipeName when the parameter is
                                    // bound.
                                    sql.Append(" r.Name LIKE @recipeName ");
                                    break;
                                case SearchEventArgs.FilterType.EndsWith:
                                    sql.Append(" r.Name LIKE  @recipeName ");
                                    break;
                                default:
                                    sql.Append(" r.Name LIKE  @recipeName ");
                                    break;
                            }
                            first = false;
                        }
                        if (!string.IsNullOrEmpty(e.Author))
                        {
                            sql.Append(first ? " WHERE" : " AND");

                            switch (e.AuthorFilterType)
                            {
                                case SearchEventArgs.FilterType.StartsWith:
                                    sql.Append(" r.UserName LIKE @authorName ");
                                    break;
                                case SearchEventArgs.FilterType.EndsWith:
                                    sql.Append(" r.UserName LIKE  @authorName ");
                                    break;
                                default:
                                    sql.Append(" r.UserName LIKE  @authorName ");
                                    break;
                            }
                            first = false;
                        }

                        // Min Rating:
                        if (e.Rating > 0)
                        {
                            sql.Append(first ? " WHERE" : " AND");
                            cmd.Parameters.AddWithValue("@minRating", e.Rating);
                            sql.Append(" r.Rating >= @minRating ");
                            first = false;
                        }

                        if (e.Categories != null && e.Categories.Any())
                        {
                            sql.Append(first ? " WHERE" : " AND").Append(" (");
                            // Joins the categories as a ','-separated string and trims the last
                            // two characters. For example {"ab","cd"} gives "ab','cd'" (9
                            // characters), and {""} gives "'" (1 character). This length only
                            // decides whether the IN subquery is written; the values themselves
                            // are bound as parameters.
                            var strCats = e.Categories.Aggregate(new StringBuilder(),
                              (sb, itm) => sb.Append(itm).Append("','"), sb => sb.ToString(0, sb.Length - 2));

                            // The category IDs are bound as @category0, @category1, and so on, not
                            // pasted into the text.
                            if (strCats.Length > 2)
                                sql.Append(" r.RecipeID IN (SELECT RecipeID FROM RecipeCategories rc LEFT JOIN Categories c ON c.CategoryID = rc.CategoryID WHERE c.CategoryID IN ( ")
                                    .Append(AddListParameters(cmd, "@category", e.Categories))
                                    .Append(" ) ) ");

                            // handle Zero option (it is blank):
                            if (e.Categories.Contains(string.Empty))
                            {
                                if (strCats.Length > 2)
                                    sql.Append(" OR ");

                                sql.Append(" (SELECT COUNT(*) FROM RecipeCategories rc WHERE rc.RecipeID = r.RecipeID) = 0");
                            }
                            sql.Append(" ) ");
                            first = false;
                        }
                    }
                    else
                    {
                        // Global search matches name, author, description or directions, ORed with
                        // any category filter, all inside one parenthesized group.
                        sql.Append(" WHERE (r.Name LIKE @GlobalSearch ")
                            .Append(" OR r.UserName LIKE @GlobalSearch ")
                            .Append(" OR r.Description LIKE @GlobalSearch ")
                            .Append(" OR r.Directions LIKE @GlobalSearch ");

                        if (e.Categories != null && e.Categories.Any())
                        {
                            sql.Append(" OR (");
                            var strCats = e.Categories.Aggregate(new StringBuilder(),
                                (sb, itm) => sb.Append(itm).Append("','"), sb => sb.ToString(0, sb.Length - 2));

                            if (strCats.Length > 2)
                                sql.Append(" r.RecipeID IN (SELECT RecipeID FROM RecipeCategories rc LEFT JOIN Categories c ON c.CategoryID = rc.CategoryID WHERE c.CategoryID IN ( ")
                                    .Append(AddListParameters(cmd, "@category", e.Categories))
                                    .Append(" ) ) ");

                            // handle Zero option (it is blank):
                            if (e.Categories.Contains(string.Empty))
                            {
                                if (strCats.Length > 2)
                                    sql.Append(" OR ");

                                sql.Append(" (SELECT COUNT(*) FROM RecipeCategories rc WHERE rc.RecipeID = r.RecipeID) = 0");
                            }

                            sql.Append(" ) ");
                        }

                        sql.Append(" ) ");
                        first = false;
                    }
                    if (!string.IsNullOrEmpty(whereAllergens))
                    {
                        sql.Append(first ? " WHERE " : " AND ");
                        first = false;

                        sql.Append(whereAllergens);
                    }
                    if (e.AreIngredientsValid)
                    {
                        sql.Append(first ? " WHERE " : " AND ");
                        first = false;
                        // ingredient filter:
                        sql.Append("  r.RecipeID IN (SELECT recipe FROM ingredients WHERE Ingredient IN (" + AddListParameters(cmd, "@ingredient", e.Ingredients) + ") ) ");
                    }

                    #endregion filters

                    // SqlArgsModifier produces the final SQL, including sorting and paging, and
                    // the wildcard-wrapped name, author and search values that are bound below.
                    var modifArgs = new SqlArgsModifier(sql.ToString(), e, ingredients, sortExpression, offset, limit);
                    cmd.CommandText = modifArgs.Sql;

                    #region parameters
                    if (e.AreIngredientsValid)
                    {
                        cmd.Parameters.AddWithValue("@minIngredients", e.MinIngredients);
                        cmd.Parameters.AddWithValue("@maxIngredients", e.MaxIngredients);
                    }
                    cmd.Parameters.AddWithValue("@limit", limit);
                    cmd.Parameters.AddWithValue("@offset", Math.Max(offset, 0));
                    if (!string.IsNullOrEmpty(e.Name))
                        cmd.Parameters.AddWithValue("@recipeName", modifArgs.RecipeName);
                    if (!string.IsNullOrEmpty(e.Author))
                        cmd.Parameters.AddWithValue("@authorName", modifArgs.Author);
                    // Used only to decide whether @GlobalSearch is bound; the bound value comes
                    // from modifArgs.
                    string gs = (e.GlobalSearch ?? string.Empty).ToLowerInvariant();
                    if (!string.IsNullOrWhiteSpace(gs))
                        cmd.Parameters.AddWithValue("@GlobalSearch", modifArgs.GlobalSearch);
                    #endregion

                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            recipes.Add(GetRecipe(rdr));
                        }
                    }
                }
            });
            return recipes;
        }

        /// <summary>
        /// This method will construct search SQL.
        /// </summary>
        /// <param name="specialDiets">This value represents flags for special diet allergies, values:
        /// 0 - Show all recipes.
        /// 1 - Dairy Free.
        /// 2 - Egg Free.
        /// 4 - Gluten Free.
        /// 8 - Nut Free.
        /// 16 - Peanut Free.
        /// 32 - Wheat Free.</param>
        /// <returns> it's a string representation of sql WHERE statement. </returns>
        public string GetAllergensSQL(Allergens specialDiets)
        {
            List<string> whereAllergens = new List<string>();
            // Each flag is checked on its own, so any combination of diets adds one term per flag.
            if (specialDiets.HasFlag(Allergens.Dairy))
                whereAllergens.Add(string.Format("Allergens & {0}", (long)Allergens.Dairy));
            if (specialDiets.HasFlag(Allergens.Egg))
                whereAllergens.Add(string.Format("Allergens & {0}", (long)Allergens.Egg));
            if (specialDiets.HasFlag(Allergens.Wheat))
                whereAllergens.Add(string.Format("Allergens & {0}", (long)Allergens.Wheat));
            if (specialDiets.HasFlag(Allergens.Peanut))
                whereAllergens.Add(string.Format("Allergens & {0}", (long)Allergens.Peanut));
            if (specialDiets.HasFlag(Allergens.Nuts))
                whereAllergens.Add(string.Format("Allergens & {0}", (long)Allergens.Nuts));
            if (specialDiets.HasFlag(Allergens.Gluten))
                whereAllergens.Add(string.Format("Allergens & {0}", (long)Allergens.Gluten));

            return Utils.Implode(whereAllergens, " AND ", false);
        }

        /// <summary>
        /// Lists every recipe, with no filters, sorting or paging.
        /// </summary>
        public IList<IRecipe> GetRecipes()
        {
            var recipes = new List<IRecipe>();

            Execute(conn =>
            {
                using (SQLiteCommand cmd = conn.CreateCommand())
                {
                    var sql = new StringBuilder("SELECT r.* ");
                    sql.Append(" FROM recipes r ");

                    cmd.CommandText = sql.ToString();

                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            recipes.Add(GetRecipe(rdr));
                        }
                    }
                }
            });
            return recipes;
        }

        /// <summary>
        /// Counts every row, ignoring permissions and filters.
        /// </summary>
        public int GetRecipeCount()
        {
            var count = 0;

            Execute(conn =>
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT COUNT(*) FROM recipes";
                    count = Convert.ToInt32(cmd.ExecuteScalar());
                }
            });

            return count;
        }

        /// <summary>
        /// Counts the matches for a search. A null search falls back to the total count.
        /// </summary>
        public int GetRecipeCount(RecipeSearchEventArgs e)
        {
            if (e == null)
            {
                return GetRecipeCount();
            }

            var count = 0;

            Execute(conn =>
            {
                using (var cmd = conn.CreateCommand())
                {
                    // Each recipe gets an IngredientCount of matching ingredients through a
                    // correlated subquery. IFNULL turns "no matching rows" into 0, so recipes
                    // without matches still appear and can pass a lower bound of 0.
                    // __ingredientClause is a placeholder that is replaced before execution.
                    var sqlText = new StringBuilder("SELECT COUNT(1) from (SELECT IFNULL((SELECT COUNT(i.Ingredient) FROM Recipes r LEFT JOIN Ingredients i ON r.RecipeID = i.Recipe WHERE r.recipeid = allrecipes.recipeid __ingredientClause GROUP BY R.RecipeID),0) AS IngredientCount FROM Recipes allrecipes  ");

                    var first = true;
                    var ingredients = string.Empty;
                    if (e.AreIngredientsValid)
                    {
                        // Restricts IngredientCount to the requested ingredients, which are bound
                        // as @ingredientItem0, @ingredientItem1, and so on.
                        ingredients = " AND i.Ingredient IN (" + AddListParameters(cmd, "@ingredientItem", e.Ingredients) + " ) ";
                    }
                    var whereAllergens = GetAllergensSQL(e.SpecialDiets);

                    if (string.IsNullOrWhiteSpace(e.GlobalSearch))
                    {
                        if (!string.IsNullOrEmpty(e.Name))
                        {
                            // where vs. and:
                            sqlText.Append(first ? " WHERE" : " AND");

                            // add filter operation:
                            switch (e.NameFilterType)
                            {
                                case SearchEventArgs.FilterType.StartsWith:
                                    sqlText.Append(" Name LIKE @recipeName ");
                                    // Here the LIKE wildcards are added directly: Begins gives
                                    // "x%", Ends gives "%x", Contains gives "%x%".
                                    cmd.Parameters.AddWithValue("@recipeName", e.Name + "%");
                                    break;
                                case SearchEventArgs.FilterType.EndsWith:
                                    sqlText.Append(" Name LIKE @recipeName ");
                                    cmd.Parameters.AddWithValue("@recipeName", "%" + e.Name);
                                    break;
                                default:
                                    sqlText.Append(" Name LIKE @recipeName ");
                                    cmd.Parameters.AddWithValue("@recipeName", "%" + e.Name + "%");
                                    break;
                            }
                            first = false;
                        }

                        if (!string.IsNullOrEmpty(e.Author))
                        {
                            sqlText.Append(first ? " WHERE" : " AND");

                            // add filter operation:
                            switch (e.AuthorFilterType)
                            {
                                case SearchEventArgs.FilterType.StartsWith:
                                    sqlText.Append(" UserName LIKE @authorName ");
                                    cmd.Parameters.AddWithValue("@authorName", e.Author + "%");
                                    break;
                                case SearchEventArgs.FilterType.EndsWith:
                                    sqlText.Append(" UserName LIKE @authorName ");
                                    cmd.Parameters.AddWithValue("@authorName", "%" + e.Author);
                                    break;
                                default:
                                    sqlText.Append(" UserName LIKE @authorName ");
                                    cmd.Parameters.AddWithValue("@authorName", "%" + e.Author + "%");
                                    break;
                            }
                            first = false;
                        }

                        // Min Rating:
                        if (e.Rating > 0)
                        {
                            sqlText.Append(first ? " WHERE" : " AND");

                            // add values:
                            cmd.Parameters.AddWithValue("@minRating", e.Rating);

                            sqlText.Append(" Rating >= @minRating ");
                            first = false;
                        }

                        if (e.Categories != null && e.Categories.Any())
                        {
                            sqlText.Append(first ? " WHERE" : " AND")
                                .Append(" (");
                            var strCats = e.Categories.Aggregate(new StringBuilder(),
                              (sb, itm) => sb.Append(itm).Append("','"), sb => sb.ToString(0, sb.Length - 2));

                            // Same rule as in GetRecipes: a length of 2 or less means only the
                            // blank entry is used, and the IN subquery is left out.
                            if (strCats.Length > 2)
                                sqlText.Append(" RecipeID IN (SELECT RecipeID FROM RecipeCategories rc LEFT JOIN Categories c ON c.CategoryID = rc.CategoryID WHERE c.CategoryID IN ( ")
                                    .Append(AddListParameters(cmd, "@category", e.Categories))
                                    .Append(" ) ) ");

                            // handle Zero option (it is blank):
                            if (e.Categories.Contains(string.Empty))
                            {
                                if (strCats.Length > 2)
                                    sqlText.Append(" OR ");

                                // Correlated through the outer alias allrecipes.
                                sqlText.Append(" (SELECT COUNT(*) FROM RecipeCategories rc WHERE rc.RecipeID = allrecipes.RecipeID) = 0");
                            }
                            sqlText.Append(" ) ");
                            first = false;
                        }
                    }
                    else
                    {
                        sqlText.Append(" WHERE (Name LIKE @GlobalSearch ")
                            .Append(" OR UserName LIKE @GlobalSearch ")
                            .Append(" OR Description LIKE @GlobalSearch ")
                            .Append(" OR Directions LIKE @GlobalSearch ");
                        // The search text is lowercased and wrapped in % on both sides. For
                        // example "Soup" becomes "%soup%".
                        cmd.Parameters.AddWithValue("@GlobalSearch", "%" + (e.GlobalSearch ?? string.Empty).ToLowerInvariant() + "%");

                        if (e.Categories != null && e.Categories.Any())
                        {
                            sqlText.Append(" OR (");
                            var strCats = e.Categories.Aggregate(new StringBuilder(),
                                (sb, itm) => sb.Append(itm).Append("','"), sb => sb.ToString(0, sb.Length - 2));

                            if (strCats.Length > 2)
                                sqlText.Append(" RecipeID IN (SELECT RecipeID FROM RecipeCategories rc LEFT JOIN Categories c ON c.CategoryID = rc.CategoryID WHERE c.CategoryID IN ( ")
                                    .Append(AddListParameters(cmd, "@category", e.Categories))
                                    .Append(" ) ) ");

                            // handle Zero option (it is blank):
                            if (e.Categories.Contains(string.Empty))
                            {
                                if (strCats.Length > 2)
                                    sqlText.Append(" OR ");

                                sqlText.Append(" (SELECT COUNT(*) FROM RecipeCategories rc WHERE rc.RecipeID = allrecipes.RecipeID) = 0");
                            }

                            sqlText.Append(" ) ");
                        }

                        sqlText.Append(" ) ");
                        // Unlike GetRecipes, this marks WHERE as written, so the following filters
                        // join with AND.
                        first = false;
                    }
                    if (!string.IsNullOrEmpty(whereAllergens))
                    {
                        sqlText.Append(first ? " WHERE " : " AND ");
                        first = false;

                        sqlText.Append(whereAllergens);
                    }
                    if (e.AreIngredientsValid)
                    {
                        sqlText.Append(first ? " WHERE " : " AND ");
                        first = false;
                        // The inclusive bounds come from the search arguments. With a minimum of
                        // 1, recipes that contain none of the listed ingredients are excluded.
                        sqlText.Append(" IngredientCount BETWEEN @minIngredients and @maxIngredients ");
                        cmd.Parameters.AddWithValue("@minIngredients", e.MinIngredients);
                        cmd.Parameters.AddWithValue("@maxIngredients", e.MaxIngredients);
                    }

                    sqlText.Append(" ) x ");

                    // The placeholder becomes an empty string when ingredients are not filtered,
                    // so the subquery then counts all of a recipe's ingredients.
                    cmd.CommandText = sqlText.ToString().Replace("__ingredientClause", ingredients);

                    count = Convert.ToInt32(cmd.ExecuteScalar());
                }
            });

            return count;
        }

        /// <summary>
        /// Returns the 1-based position of a recipe when the table is sorted by the given column.
        /// The direction is ignored, and tied values share the highest position among them.
        /// </summary>
        public int GetRecipeIndex(string id, string sortExpression)
        {
            var idx = 0;

            Execute(conn =>
            {
                using (var cmd = conn.CreateCommand())
                {
                    // Drops a trailing asc or desc. For example "Name DESC" becomes "name".
                    var cleanSort = Regex.Replace((sortExpression ?? string.Empty).ToLowerInvariant(), @"\s+(desc|asc)\s*$", string.Empty);
                    // Keeps only letters, digits and underscores, because the column name is
                    // formatted into the SQL text and cannot be bound as a parameter.
                    cleanSort = new string(cleanSort.Where(ch => char.IsLetterOrDigit(ch) || ch == '_').ToArray());

                    // The position is the number of rows whose sort value is less than or equal to
                    // this recipe's value.
                    cmd.CommandText = string.Format("SELECT (SELECT COUNT(*) FROM Recipes AS t2 WHERE t2.{0} <= t1.{0}) AS row_Num FROM Recipes AS t1 WHERE RecipeID = @recipeId ORDER BY {0}", cleanSort);
                    cmd.Parameters.AddWithValue("@recipeId", id);

                    idx = Convert.ToInt32(cmd.ExecuteScalar());
                }
            });

            return idx;
        }

        private static string AddListParameters(SQLiteCommand cmd, string prefix, IEnumerable<string> values)
        {
            var names = new List<string>();
            foreach (var value in values)
            {
                var name = prefix + names.Count.ToString(CultureInfo.InvariantCulture);
                cmd.Parameters.AddWithValue(name, value);
                names.Add(name);
            }
            return string.Join(", ", names);
        }

        #endregion
    }
}
