/*
 * Loads a batch of recipes' child data from SQLite in four passes over one connection: the
 * recipe's sections, each section's ingredients, snapshots, and assigned categories. The passes
 * run in a fixed order, because the ingredient pass walks the sections the first pass put into
 * recipe.Sections. When no section receives any ingredient, the rows stored without a section are
 * gathered into the first section, or into a new "Main" section. Rows that fail to convert are
 * written to the console and skipped, so one bad row does not stop the rest of the recipe or the
 * batch.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using PelteDex.Shared;

namespace PelteDex.DAL
{
    public partial class SqLiteDal
    {
        /// <summary>
        /// Fills the sections, ingredients, snapshots and categories collections for the given recipes
        /// </summary>
        /// <param name="recipes">Recipes to fill</param>
        private void FillData(IEnumerable<IRecipe> recipes)
        {
            // Every pass reuses the connection Execute hands to this callback. The order matters:
            // the ingredient pass and its fallback rely on recipe.Sections having been rebuilt
            // first.
            Execute(conn =>
                        {
                            // Shared across the section and ingredient passes, and reassigned for
                            // each row or section, so it never carries state from one recipe to
                            // the next.
                            IRecipeSection section;

                            // Fill recipe sections
                            using (SQLiteCommand sectionsCommand = conn.CreateCommand())
                            {
                                // The command is built once and only the @recipe value changes per
                                // recipe, so the SQL text is not rebuilt for each recipe in the
                                // batch.
                                sectionsCommand.CommandText =
                                    "SELECT * FROM RecipeSections WHERE RecipeID = @recipe";
                                // string.Empty only creates the parameter; its value is replaced
                                // with each recipe's ID before the command is first executed.
                                sectionsCommand.Parameters.AddWithValue("@recipe", string.Empty);
                                sectionsCommand.Parameters.AddWithValue("@order", "Name");

                                foreach (IRecipe recipe in recipes)
                                {
                                    sectionsCommand.Parameters["@recipe"].Value = recipe.ID;

                                    SQLiteDataReader sectionsReader = sectionsCommand.ExecuteReader();
                                    // Clearing before refilling lets the same recipe be passed
                                    // through FillData again without its sections appearing twice.
                                    recipe.Sections.Clear();

                                    while (sectionsReader.Read())
                                    {
                                        try
                                        {
                                            // A row that GetRecipeSection cannot convert is logged
                                            // with the recipe name and skipped, and the remaining
                                            // sections of that recipe still load.
                                            section = GetRecipeSection(sectionsReader);
                                            recipe.Sections.Add(section);
                                        }
                                        catch (Exception ex)
                                        {
                                            Console.WriteLine(
                                                string.Format("Error adding ingredient to recipe '{0}': {1}",
                                                              recipe.Name,
                                                              ex.Message)
                                                );
                                        }
                                    }

                                    // The reader is closed before the same command is executed
                                    // again for the next recipe.
                                    sectionsReader.Close();
                                }
                            }

                            // Fill recipe sections with ingredients
                            using (SQLiteCommand hasSectionCommand = conn.CreateCommand())
                            {
                                // Fetches the ingredients of one recipe and section pair; it is
                                // run once per section of each recipe.
                                hasSectionCommand.CommandText =
                                    "SELECT * FROM ingredients WHERE recipe = @recipe AND SectionID = @sectionId";
                                hasSectionCommand.Parameters.AddWithValue("@recipe", string.Empty);
                                hasSectionCommand.Parameters.AddWithValue("@sectionId", string.Empty);

                                using (SQLiteCommand noSectionCommand = conn.CreateCommand())
                                {
                                    // Matches ingredients with no usable section: SectionID 0,
                                    // NULL, or an empty string (IFNULL turns NULL into '' and
                                    // LENGTH('') is 0). Rows whose SectionID matches no loaded
                                    // section are not fetched by either query.
                                    noSectionCommand.CommandText =
                                        "SELECT * FROM ingredients WHERE recipe = @recipe AND (SectionID = 0 OR LENGTH(IFNULL(SectionID,'')) = 0)";
                                    noSectionCommand.Parameters.AddWithValue("@recipe", string.Empty);

                                    // The recipe's ID is bound once here and stays fixed while the
                                    // inner loop changes only @sectionId.
                                    for (int i = 0; i < recipes.Count(); i++)
                                    {
                                        IRecipe recipe = recipes.ElementAt(i);

                                        hasSectionCommand.Parameters["@recipe"].Value = recipe.ID;

                                        for (int j = 0; j < recipe.Sections.Count; j++)
                                        {
                                            section = recipe.Sections[j];

                                            // Only this parameter changes per section, so one
                                            // prepared command serves every section of the recipe.
                                            hasSectionCommand.Parameters["@sectionId"].Value = section.SectionID;

                                            using (SQLiteDataReader ingredientsReader = hasSectionCommand.ExecuteReader())
                                            {

                                                // Rows that GetIngredient cannot convert are logged
                                                // and skipped, leaving the section with the rows
                                                // that did convert.
                                                while (ingredientsReader.Read())
                                                {
                                                    try
                                                    {
                                                        IIngredient ing = GetIngredient(ingredientsReader);
                                                        section.Ingredients.Add(ing);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Console.WriteLine(
                                                            string.Format(
                                                                "Error adding ingredient to recipe '{0}': {1}",
                                                                recipe.Name,
                                                                ex.Message)
                                                            );
                                                    }
                                                }

                                                ingredientsReader.Close();

                                                // Sorting happens after the section is fully read
                                                // and replaces section.Ingredients with a new list.
                                                // For example, SortOrder values 3, 1, 2 come out as
                                                // 1, 2, 3. Any IngredientSorting value other than
                                                // Name or SortOrder keeps the order the reader
                                                // returned.
                                                switch (recipe.IngredientSorting)
                                                {
                                                    case IngredientSortingOptions.Name:
                                                        section.Ingredients =
                                                            new List<IIngredient>(
                                                                section.Ingredients.OrderBy(ing => ing.Name));
                                                        break;
                                                    case IngredientSortingOptions.SortOrder:
                                                        section.Ingredients =
                                                            new List<IIngredient>(
                                                                section.Ingredients.OrderBy(ing => ing.SortOrder));
                                                        break;
                                                }
                                            }
                                        }

                                        // If no section holds ingredients, load those not assigned to a section
                                        if (!recipe.Sections.Any(s => s.Ingredients.Count > 0))
                                        {
                                            // Example: a recipe with two sections whose
                                            // ingredients all have SectionID 0 gets every one of
                                            // them in its first section. If any section already
                                            // received even one ingredient, the unsectioned rows
                                            // are not loaded at all.
                                            noSectionCommand.Parameters["@recipe"].Value = recipe.ID;

                                            // Attempt to use the first section
                                            section = recipe.Sections.FirstOrDefault();

                                            // No section found, create a default Main section
                                            if (section == null)
                                            {
                                                // A recipe with no section rows gets a section named
                                                // from the localized "Main" string. It is added to
                                                // recipe.Sections so the fallback ingredients stay
                                                // attached to the recipe.
                                                section = new RecipeSectionBase(recipe.ID, I18nUtils.GetString("Strings", "Main"));
                                                recipe.Sections.Add(section);
                                            }

                                            using (SQLiteDataReader noSectionReader = noSectionCommand.ExecuteReader())
                                            {
                                                while (noSectionReader.Read())
                                                {
                                                    try
                                                    {
                                                        // Ingredients added in this fallback do not pass
                                                        // through the sorting switch, so they keep the order
                                                        // the reader returns.
                                                        IIngredient ing = GetIngredient(noSectionReader);
                                                        section.Ingredients.Add(ing);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Console.WriteLine(
                                                            string.Format(
                                                                "Error adding ingredient to recipe '{0}': {1}",
                                                                recipe.Name,
                                                                ex.Message)
                                                            );
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Fill snapshots
                            using (SQLiteCommand snapshotsCmd = conn.CreateCommand())
                            {
                                // Snapshots are appended to recipe.Snapshots without clearing it
                                // first, unlike recipe.Sections.
                                snapshotsCmd.CommandText =
                                   "SELECT * FROM snapshots WHERE RecipeID = @Recipe";

                                snapshotsCmd.Parameters.AddWithValue("@Recipe", string.Empty);

                                // Declared outside the loop so the finally block can reach it. It
                                // may still point at an earlier recipe's reader, which is why the
                                // block checks IsClosed before closing.
                                SQLiteDataReader reader = null;
                                foreach (IRecipe recipe in recipes)
                                {
                                    // Any failure for a recipe, including in ExecuteReader, is
                                    // logged without the exception text and the loop moves on to
                                    // the next recipe. Snapshots read before the failure stay in
                                    // the collection.
                                    try
                                    {
                                        snapshotsCmd.Parameters["@Recipe"].Value = recipe.ID;
                                        reader = snapshotsCmd.ExecuteReader();

                                        while (reader.Read())
                                        {
                                            recipe.Snapshots.Add(GetSnapshot(reader));
                                        }
                                    }
                                    catch
                                    {
                                        Console.WriteLine(string.Format("Error loading snapshots for {0}", recipe.Name));
                                    }
                                    finally
                                    {
                                        if (reader != null && !reader.IsClosed)
                                        {
                                            try
                                            {
                                                // A failure while closing is ignored, so cleanup
                                                // cannot abort the remaining recipes.
                                                reader.Close();
                                            }
                                            catch
                                            {
                                                // swallow
                                            }
                                        }
                                    }
                                }
                            }

                            // Fill categories
                            using (SQLiteCommand categoriesCmd = conn.CreateCommand())
                            {
                                // The LEFT JOIN pulls each assigned category's own columns from
                                // Categories, and the rows come back ordered by Name.
                                categoriesCmd.CommandText =
                                    "SELECT * FROM RecipeCategories rc LEFT JOIN Categories c ON rc.CategoryID = c.CategoryID WHERE RecipeID = @RecipeID ORDER BY Name";

                                categoriesCmd.Parameters.AddWithValue("@RecipeID", string.Empty);

                                SQLiteDataReader categoriesReader = null;
                                foreach (IRecipe recipe in recipes)
                                {
                                    categoriesCmd.Parameters["@RecipeID"].Value = recipe.ID;
                                    categoriesReader = categoriesCmd.ExecuteReader();

                                    while (categoriesReader.Read())
                                    {
                                        try
                                        {
                                            IRecipeCategory category = GetCategory(categoriesReader);
                                            // Every loaded category is wrapped as selected and
                                            // stamped with this recipe's ID, because each row
                                            // comes from the recipe's own assignment table.
                                            recipe.Categories.Add(new AssignedRecipeCategoryBase(category)
                                                                      {
                                                                          IsSelected = true,
                                                                          RecipeID = recipe.ID
                                                                      });
                                        }
                                        catch (Exception ex)
                                        {
                                            Console.WriteLine(
                                                string.Format("Error adding category to recipe '{0}': {1}",
                                                              recipe.Name,
                                                              ex.Message)
                                                );
                                        }
                                    }

                                    // Closed before the next recipe reuses the command.
                                    categoriesReader.Close();
                                }
                            }
                        });
        }
    }
}
