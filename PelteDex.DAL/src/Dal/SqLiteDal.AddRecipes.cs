/*
 * Imports a batch of recipes into SQLite inside one transaction and reports a result for each
 * recipe, with optional status messages along the way. Each command is prepared once with
 * placeholder parameters and reused, with only parameter values changed per recipe. For each
 * recipe, its name and ID are first checked against existing rows and replaced if taken, old child
 * rows under the ID are cleared, and the recipe row is inserted. Only when that succeeds are
 * categories, sections with their ingredients, pairings and snapshot rows added, and a failure in
 * those steps is logged and skipped. The transaction is committed once, after the whole batch.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using PelteDex.Core;
using Utils = PelteDex.Core.Utils;
using PelteDex.Shared;
using Galrador;

// ReSharper disable CheckNamespace
namespace PelteDex.DAL
{
    public partial class SqLiteDal : ADONETBase, IDalBase
    {
        /// <summary>
        /// Returns one AddRecipeResult per recipe processed, in input order. The recipe objects are
        /// changed in place (Name, ID, section IDs, category IDs), so callers see the values
        /// actually stored. A recipe whose main insert fails is kept in the results with Failure
        /// status and does not stop the batch. logHandler may be null.
        /// </summary>
        public List<AddRecipeResult> AddRecipes(IEnumerable<IRecipe> recipes, StatusChangedEventHandler logHandler)
        {
            var results = new List<AddRecipeResult>();
            // Execute supplies the connection; results is filled inside the lambda and returned
            // once it finishes.
            Execute(conn =>
                {
                    // The transaction and every command are disposed when the lambda ends, after
                    // Commit.
                    using (var t = conn.BeginTransaction())
                    using (var delRecStmt = conn.CreateCommand())
                    using (var insRecStmt = conn.CreateCommand())
                    using (var insIngredientStmt = conn.CreateCommand())
                    using (var insSectionStmt = conn.CreateCommand())
                    using (var insSnapshotStmt = conn.CreateCommand())
                    using (var cntRecipeNameStmt = conn.CreateCommand())
                    using (var cntRecipeIDStmt = conn.CreateCommand())
                    using (var cntCategoryStmt = conn.CreateCommand())
                    using (var getCategoryStmt = conn.CreateCommand())
                    using (var createCategoryStmt = conn.CreateCommand())
                    using (var recCatStmt = conn.CreateCommand())
                    using (var pairingStmt = conn.CreateCommand())
                    {
                        // Commands joined to t here have their writes committed together at the
                        // end of the batch.
                        insRecStmt.Transaction = t;
                        insIngredientStmt.Transaction = t;
                        cntRecipeNameStmt.Transaction = t;
                        cntRecipeIDStmt.Transaction = t;
                        cntCategoryStmt.Transaction = t;
                        getCategoryStmt.Transaction = t;
                        createCategoryStmt.Transaction = t;
                        recCatStmt.Transaction = t;
                        insSnapshotStmt.Transaction = t;
                        pairingStmt.Transaction = t;
                        delRecStmt.Transaction = t;

                        // first prefill the delete statement
                        delRecStmt.CommandText = "DELETE FROM Ingredients WHERE recipe = @RecipeID; "
                                                    + "DELETE FROM RecipeSections WHERE RecipeID = @RecipeID; ";
                        // The placeholder values exist only to create the named parameters once;
                        // each value is overwritten before the command runs.
                        delRecStmt.Parameters.AddWithValue("@RecipeID", string.Empty);

                        // insert recipe statement
                        insRecStmt.CommandText = "INSERT INTO recipes (RecipeID, name, Description, note, Directions, Servings, Icon, "
                                                    + "Rating, Preheat, UserName, PrepTime, IngredientSorting, Created, url, IsRated, Allergens)"
                                                    + "VALUES (@ID, @name, @Description, @note, @Directions, @Servings, @Icon, @Rating, @Preheat, "
                                                    + "@UserName, @PrepTime, @IngredientSorting, @Created, @url, @IsRated, @Allergens)";
                        insRecStmt.Parameters.AddWithValue("@ID", string.Empty);
                        insRecStmt.Parameters.AddWithValue("@name", string.Empty);
                        insRecStmt.Parameters.AddWithValue("@Description", string.Empty);
                        insRecStmt.Parameters.AddWithValue("@note", string.Empty);
                        insRecStmt.Parameters.AddWithValue("@Directions", string.Empty);
                        insRecStmt.Parameters.AddWithValue("@Servings", 0.0);
                        insRecStmt.Parameters.AddWithValue("@Icon", string.Empty);
                        insRecStmt.Parameters.AddWithValue("@Rating", 0);
                        insRecStmt.Parameters.AddWithValue("@Preheat", string.Empty);
                        insRecStmt.Parameters.AddWithValue("@PrepTime", 0);
                        insRecStmt.Parameters.AddWithValue("@UserName", string.Empty);
                        insRecStmt.Parameters.AddWithValue("@IngredientSorting", 0);
                        // DateTime.Now is only a placeholder; the stored value is r.Created.
                        insRecStmt.Parameters.AddWithValue("@Created", DateTime.Now);
                        insRecStmt.Parameters.AddWithValue("@url", string.Empty);
                        insRecStmt.Parameters.AddWithValue("@IsRated", false);
                        insRecStmt.Parameters.AddWithValue("@Allergens", 0);

                        // insert RecipeSection statement
                        insSectionStmt.CommandText = "INSERT INTO RecipeSections (SectionID, RecipeID, Name, SortOrder) "
                                                     + "VALUES (@SectionID, @RecipeID, @Name, @SortOrder)";
                        insSectionStmt.Parameters.AddWithValue("@SectionID", string.Empty);
                        insSectionStmt.Parameters.AddWithValue("@RecipeID", string.Empty);
                        insSectionStmt.Parameters.AddWithValue("@Name", string.Empty);                        
                        insSectionStmt.Parameters.AddWithValue("@SortOrder", 0);
                        // insert Ingredients statement
                        insIngredientStmt.CommandText = "INSERT INTO Ingredients (recipe, Ingredient, Measurement, Quantity, Comment, SortOrder,SectionID)"
                                                        + "VALUES (@Recipe, @Ingredient, @Measurement, @Quantity, @Comment, @SortOrder, @SectionID)";
                        insIngredientStmt.Parameters.AddWithValue("@Recipe", string.Empty);
                        insIngredientStmt.Parameters.AddWithValue("@Ingredient", string.Empty);
                        insIngredientStmt.Parameters.AddWithValue("@Measurement", string.Empty);
                        // Placeholder only; each execution uses i.Quantity.
                        insIngredientStmt.Parameters.AddWithValue("@Quantity", 1.5);
                        insIngredientStmt.Parameters.AddWithValue("@Comment", string.Empty);
                        insIngredientStmt.Parameters.AddWithValue("@SortOrder", 0);
                        insIngredientStmt.Parameters.AddWithValue("@SectionID", string.Empty);

                        // snapshot statement
                        insSnapshotStmt.CommandText = "INSERT INTO snapshots (RecipeID, FileName, caption) "
                                                      + "VALUES (@Recipe, @FileName, @caption)";
                        insSnapshotStmt.Parameters.AddWithValue("@Recipe", string.Empty);
                        insSnapshotStmt.Parameters.AddWithValue("@FileName", string.Empty);
                        insSnapshotStmt.Parameters.AddWithValue("@caption", string.Empty);

                        // cnt recipes by name prepare statemetn
                        cntRecipeNameStmt.CommandText = "SELECT COUNT(name) FROM recipes WHERE name = @name";
                        cntRecipeNameStmt.Parameters.AddWithValue("@name", string.Empty);

                        // cnt recipes by RecipeID
                        cntRecipeIDStmt.CommandText = "SELECT COUNT(RecipeID) FROM recipes WHERE RecipeID = @ID";
                        cntRecipeIDStmt.Parameters.AddWithValue("@ID", string.Empty);

                        // cnt Categories by CategoryID prepare statement
                        cntCategoryStmt.CommandText = "SELECT COUNT(CategoryID) FROM Categories WHERE CategoryID = @CategoryID";
                        cntCategoryStmt.Parameters.AddWithValue("@CategoryID", string.Empty);

                        // get Category ID by name statement
                        getCategoryStmt.CommandText = "SELECT CategoryID FROM Categories WHERE Name = @Name";
                        getCategoryStmt.Parameters.AddWithValue("@Name", string.Empty);

                        // create category statement
                        createCategoryStmt.CommandText = "INSERT INTO Categories (CategoryID, Name, ParentID) VALUES (@CategoryID, @Name, @ParentID)";
                        createCategoryStmt.Parameters.AddWithValue("@CategoryID", string.Empty);
                        createCategoryStmt.Parameters.AddWithValue("@Name", string.Empty);
                        createCategoryStmt.Parameters.AddWithValue("@ParentID", string.Empty);

                        // create recipe-category mapping
                        recCatStmt.CommandText = "INSERT INTO RecipeCategories (RecipeID, CategoryID) VALUES (@RecipeID, @CategoryID)";
                        recCatStmt.Parameters.AddWithValue("@RecipeID", string.Empty);
                        recCatStmt.Parameters.AddWithValue("@CategoryID", string.Empty);

                        // create pairing statement
                        pairingStmt.CommandText = "INSERT INTO Pairings (Item1ID, Item1Type, Item2ID, Item2Type) VALUES (@Item1ID, @Item1Type, "
                                                  + "@Item2ID, @Item2Type)";
                        pairingStmt.Parameters.AddWithValue("@Item1ID", string.Empty);
                        // Item1 always describes the recipe being imported, so its type is Recipe;
                        // the Item2 values are placeholders replaced per pairing.
                        pairingStmt.Parameters.AddWithValue("@Item1Type", PairingTypes.Recipe);
                        pairingStmt.Parameters.AddWithValue("@Item2ID", string.Empty);
                        pairingStmt.Parameters.AddWithValue("@Item2Type", PairingTypes.Recipe);

                        // A new result is created for each recipe. It starts as Success and
                        // becomes Failure only in the catch around the main insert.
                        AddRecipeResult result;
                        foreach (var r in recipes)
                        {
                            // result
                            result = new AddRecipeResult
                                         {
                                             Name = r.Name,
                                             RecipeID = r.ID,
                                             Status = AddRecipeResult.ResultStatus.Success
                                         };

                            try
                            {
                                // first check if name is being used - use either the name or any newly generated one
                                cntRecipeNameStmt.Parameters["@name"].Value = r.Name;
                                // The COUNT result comes back boxed, and Convert.ToInt32 turns it
                                // into an int.
                                var numRecs = Convert.ToInt32(cntRecipeNameStmt.ExecuteScalar());
                                // When the name is taken, GetNextAvailableRecipeName picks a new
                                // one on the same connection, and the warning is both stored in
                                // the result and logged.
                                if (numRecs > 0)
                                {
                                    r.Name = GetNextAvailableRecipeName(conn, r.Name);
                                    var msg = string.Format("Recipe name taken, generated new name: '{0}'", r.Name);
                                    result.Message = msg;
                                    if (logHandler != null)
                                    {
                                        logHandler(new StatusMessage(msg, StatusMessage.StatusMessageType.Warning));
                                    }
                                }

                                // On a collision, fresh IDs from Utils.GenID are tried until one
                                // is unused. The chosen ID lives only in this parameter until it
                                // is copied to r.ID below.
                                cntRecipeIDStmt.Parameters["@ID"].Value = r.ID;
                                numRecs = Convert.ToInt32(cntRecipeIDStmt.ExecuteScalar());
                                while (numRecs > 0)
                                {
                                    cntRecipeIDStmt.Parameters["@ID"].Value = Utils.GenID(true, 10);
                                    numRecs = Convert.ToInt32(cntRecipeIDStmt.ExecuteScalar());
                                }

                                // a recipe given a new ID gets new sections too, since the kept recipe holds the old ones
                                if (r.ID != cntRecipeIDStmt.Parameters["@ID"].Value.ToString())
                                {
                                    foreach (var s in r.Sections)
                                    {
                                        s.SectionID = Utils.GenID(true, 10);
                                    }
                                }
                                // r.ID may change only after the comparison above, which needs the
                                // old value. Every later statement reads r.ID.
                                r.ID = cntRecipeIDStmt.Parameters["@ID"].Value.ToString();

                                // first clear all child recipe rows of this record
                                delRecStmt.Parameters["@RecipeID"].Value = r.ID;
                                // The ID was just checked to be absent from recipes, so this only
                                // clears ingredient and section rows left under it, which could
                                // otherwise collide with the inserts below.
                                delRecStmt.ExecuteNonQuery();

                                // now store the recipe itself
                                insRecStmt.Parameters["@ID"].Value = r.ID;
                                insRecStmt.Parameters["@name"].Value = r.Name;
                                insRecStmt.Parameters["@Description"].Value = r.Description;
                                insRecStmt.Parameters["@note"].Value = r.Note;

                                insRecStmt.Parameters["@Directions"].Value = r.Directions;
                                insRecStmt.Parameters["@Servings"].Value = r.Servings;
                                insRecStmt.Parameters["@Icon"].Value = r.Icon;
                                insRecStmt.Parameters["@Rating"].Value = r.Rating;                                
                                // Preheat is stored as its XElement written on one line without
                                // indentation.
                                insRecStmt.Parameters["@Preheat"].Value = r.Preheat.ToXElement().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
                                insRecStmt.Parameters["@PrepTime"].Value = r.PrepTime;
                                insRecStmt.Parameters["@UserName"].Value = r.Author;
                                // The sorting mode is stored as the enum's int value.
                                insRecStmt.Parameters["@IngredientSorting"].Value = (int)r.IngredientSorting;
                                insRecStmt.Parameters["@Created"].Value = r.Created;
                                insRecStmt.Parameters["@url"].Value = r.Url;
                                insRecStmt.Parameters["@IsRated"].Value = r.IsRated;
                                insRecStmt.Parameters["@Allergens"].Value = r.Allergens;
                                // An exception here or in any earlier step of this try is caught
                                // below and marks the recipe failed, so none of its child rows are
                                // written.
                                insRecStmt.ExecuteNonQuery();

                                if (logHandler != null)
                                {
                                    logHandler(new StatusMessage(string.Format("Added recipe '{0}'", r.Name), StatusMessage.StatusMessageType.Status));
                                }

                                result.Status = AddRecipeResult.ResultStatus.Success;
                            }
                            catch (Exception ex)
                            {
                                // The message uses r.Name, which may already be the newly
                                // generated name.
                                var msg = string.Format("Could not add recipe '{0}': {1}", r.Name, ex.Message);
                                if (logHandler != null)
                                {
                                    logHandler(new StatusMessage(msg, StatusMessage.StatusMessageType.Warning));
                                }

                                result.Status = AddRecipeResult.ResultStatus.Failure;
                                result.Message = msg;
                            }

                            // process rest of recipe - ingredients, categories, sections, snapshots
                            if (result.Status == AddRecipeResult.ResultStatus.Success)
                            {
                                // categories
                                recCatStmt.Parameters["@RecipeID"].Value = r.ID;
                                // Blank category names are skipped. A category is matched first by
                                // name, and when one is found its ID replaces c.CategoryID.
                                // Otherwise the category is created under its own ID, unless a
                                // category with that ID already exists. In that case the mapping
                                // points at the existing category even though its name differs.
                                foreach (var c in r.Categories)
                                {
                                    if (string.IsNullOrWhiteSpace(c.Name))
                                    {
                                        continue;
                                    }

                                    try
                                    {
                                        // first see if we have a Category already with the given name
                                        getCategoryStmt.Parameters["@Name"].Value = c.Name;
                                        // Convert.ToString returns an empty string when no row
                                        // matches, so the empty check below covers the not-found
                                        // case.
                                        var catID = Convert.ToString(getCategoryStmt.ExecuteScalar());

                                        if (!string.IsNullOrEmpty(catID))
                                        {
                                            c.CategoryID = catID;
                                        }
                                        else
                                        {
                                            // then check if we have a Category with the given ID already
                                            cntCategoryStmt.Parameters["@CategoryID"].Value = c.CategoryID;
                                            var numCats = Convert.ToInt32(cntCategoryStmt.ExecuteScalar());
                                            if (numCats <= 0)
                                            {
                                                createCategoryStmt.Parameters["@CategoryID"].Value = c.CategoryID;
                                                createCategoryStmt.Parameters["@Name"].Value = c.Name;
                                                createCategoryStmt.Parameters["@ParentID"].Value = c.ParentID;
                                                createCategoryStmt.ExecuteNonQuery();
                                            }
                                        }

                                        recCatStmt.Parameters["@CategoryID"].Value = c.CategoryID;
                                        // A duplicate mapping or any other failure is logged in
                                        // the catch, and the loop moves on to the next category.
                                        recCatStmt.ExecuteNonQuery();
                                    }
                                    catch (Exception ex)
                                    {
                                        if (logHandler != null)
                                        {
                                            logHandler(new StatusMessage(string.Format("Could not add recipe '{0}' to Category {1}: {2}", 
                                                                r.Name, c.Name,  ex.Message), StatusMessage.StatusMessageType.Warning));
                                        }
                                    }
                                }

                                // ingredients and sections
                                insIngredientStmt.Parameters["@Recipe"].Value = r.ID;
                                // The recipe ID is set once per recipe. Only section and
                                // ingredient values change inside the loops.
                                insSectionStmt.Parameters["@RecipeID"].Value = r.ID;
                                foreach (var s in r.Sections)
                                {
                                    insSectionStmt.Parameters["@SectionID"].Value = s.SectionID;
                                    insSectionStmt.Parameters["@Name"].Value = s.Name;
                                    insSectionStmt.Parameters["@SortOrder"].Value = s.SortOrder;
                                    // Unlike the ingredient inserts, a section insert has no catch
                                    // inside this loop, so its exception leaves the batch loop
                                    // before Commit.
                                    insSectionStmt.ExecuteNonQuery();

                                    // Every ingredient in this section is stored with the
                                    // section's ID.
                                    insIngredientStmt.Parameters["@SectionID"].Value = s.SectionID;
                                    foreach (var i in s.Ingredients)
                                    {
                                        try
                                        {
                                            insIngredientStmt.Parameters["@Ingredient"].Value = i.Name;
                                            insIngredientStmt.Parameters["@Measurement"].Value = i.Measurement;
                                            insIngredientStmt.Parameters["@Quantity"].Value = i.Quantity;
                                            insIngredientStmt.Parameters["@Comment"].Value = i.Comment;
                                            insIngredientStmt.Parameters["@SortOrder"].Value = i.SortOrder;
                                            insIngredientStmt.ExecuteNonQuery();
                                        }
                                        catch (Exception ex)
                                        {
                                            // Duplicates are recognised by the text "constraint
                                            // violation" in the exception message, checked without
                                            // regard to case. Both branches only log, and the next
                                            // ingredient is tried.
                                            if (ex.Message.ToLower(CultureInfo.InvariantCulture).Contains("constraint violation"))
                                            {
                                                if (logHandler != null)
                                                {
                                                    logHandler(new StatusMessage(string.Format("Ingredient '{0}' already exists in recipe {1}", i.Name, r.Name), StatusMessage.StatusMessageType.Warning));
                                                }
                                            }
                                            else
                                            {
                                                if (logHandler != null)
                                                {
                                                    logHandler(new StatusMessage(string.Format("Could not add Ingredient '{0}' ({1})", i.Name, ex.Message), StatusMessage.StatusMessageType.Warning));
                                                }
                                            }
                                        }
                                    }
                                }

                                // pairings
                                pairingStmt.Parameters["@Item1ID"].Value = r.ID;
                                // Item1 is fixed to this recipe for all of its pairings.
                                pairingStmt.Parameters["@Item1Type"].Value = PairingTypes.Recipe;
                                foreach (var p in r.Pairings)
                                {
                                    try
                                    {
                                        pairingStmt.Parameters["@Item2ID"].Value = p.ItemID;
                                        // The pairing's item type is stored as the enum's int
                                        // value.
                                        pairingStmt.Parameters["@Item2Type"].Value = (int)p.ItemType;
                                        pairingStmt.ExecuteNonQuery();
                                    }
                                    catch (Exception ex)
                                    {
                                        // As with ingredients, a "constraint violation" message is
                                        // reported as an existing pairing; either way the loop
                                        // continues.
                                        if (ex.Message.ToLower(CultureInfo.InvariantCulture).Contains("constraint violation"))
                                        {
                                            if (logHandler != null)
                                            {
                                                logHandler(new StatusMessage(string.Format("Pairing for item #'{0}' ({1} already exists in recipe {2}", p.ItemID, p.ItemType.ToString(), r.Name), StatusMessage.StatusMessageType.Warning));
                                            }
                                        }
                                        else
                                        {
                                            if (logHandler != null)
                                            {
                                                logHandler(new StatusMessage(string.Format("Could not add Pairing '{0}' - {1} ({2})", p.ItemType, p.ItemType, ex.Message), StatusMessage.StatusMessageType.Warning));
                                            }
                                        }
                                    }
                                }

                                // snapshots
                                insSnapshotStmt.Parameters["@Recipe"].Value = r.ID;
                                foreach (var img in r.Snapshots)
                                {
                                    // Snapshots with an empty ID are skipped. The ID itself is
                                    // stored in the FileName column.
                                    if (img.ID.Length > 0)
                                    {
                                        try
                                        {
                                            insSnapshotStmt.Parameters["@FileName"].Value = img.ID;
                                            insSnapshotStmt.Parameters["@caption"].Value = img.Caption;
                                            insSnapshotStmt.ExecuteNonQuery();
                                        }
                                        catch (Exception ex)
                                        {
                                            if (logHandler != null)
                                            {
                                                logHandler(new StatusMessage(string.Format("Could not add snapshot: {0}", ex.Message), StatusMessage.StatusMessageType.Warning));
                                            }
                                        }
                                    }
                                }
                            }

                            // Added whatever the status, so a failed recipe still appears in the
                            // results.
                            results.Add(result);
                        }

                        // A single commit for the whole batch, so the recipes that succeeded and
                        // their child rows are written together.
                        t.Commit();
                    }
                });

            // The list is complete only after Execute has run the lambda.
            return results;
        }
    }
}
