/*
 * Reads MasterCook plain-text exports, where several recipes can follow one another in one file.
 * ParseRecipes turns the text into a queue of lines and consumes it from the front, skipping lines
 * until an export banner. It then reads that recipe's name, header fields, ingredient block and
 * direction lines until a line of spaced dashes or the end of the file. A regular expression
 * splits ingredient lines into quantity, measurement, name and comment. Categories are matched
 * against the local list read once per call, and unknown names create new categories that later
 * recipes in the file share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PelteDex.Shared;
using PelteDex.Core;
using PelteDex.Parsers;
using Galrador;
using PelteDex.DAL;

namespace PelteDex
{
    public class MasterCookPlainTextParser : IRecipeParser
    {
        ILogProvider logger;

        public MasterCookPlainTextParser(ILogProvider logger) { this.logger = logger; }

        /// <summary>
        /// Never returns null; a file with no export banner gives an empty result. The nested loops
        /// share one queue, so a line dequeued by the ingredient loop is never seen by the header
        /// loop.
        /// </summary>
        public RecipeParseResult ParseRecipes(string fileContents)
        {
            var result = new RecipeParseResult();
            // Windows line endings are normalized first, so splitting on \n leaves no trailing \r
            // on any line.
            var lineEnum = new Queue<string>(fileContents.Replace("\r\n", "\n").Split('\n'));

            char[] splitChars = new char[] { ',', ';' };

            // regular expressions
            var rgxExportLine = new Regex(@"\*\s+Exported {1,2}from {1,2}MasterCook", RegexOptions.IgnoreCase);
            // For "Serving Size  : 4    Preparation Time :1:30", group 1 is "4" and group 2 is
            // "1:30".
            var rgxServingsAndPrepTime = new Regex(@"Serving Size\s*:\s*(\d*)\s*Preparation Time\s*:\s*(.*)",
                                            RegexOptions.IgnoreCase);
            // Reads up to three colon-separated numbers as hours, minutes and seconds, so "1:30"
            // gives 1 h 30 min, stored below as 5400 seconds. Text that does not start with digits
            // and a colon leaves every group unmatched, which gives a time of 0.
            var rgxPrepTimeHHmmss = new Regex(@"^(\d{1,2}):(\d{1,2})?:?(\d{1,2})?");
            var rgxIngredientHeader = new Regex(@"Amount\s+Measure\s+Ingredient", RegexOptions.IgnoreCase);
            // The export's columns are fixed: eight characters of amount, twelve of measure, then
            // the ingredient and " -- " before the preparation. For
            // "   1 1/2  cups          flour -- sifted" the groups are quantity "   1 1/2",
            // measurement "cups" with its trailing spaces, ingredient "flour" and comment "sifted".
            // The name and measurement are trimmed below.
            var rgxIngredient = new Regex(@"^(?<quantity>[\d\. /]{8})  (?<measurement>.{12})  (?<ingredient>.+?)(?: -- (?<comment>.*))?$");

            // Declared outside the recipe loop and reset after each recipe, so each recipe's
            // ingredients are numbered from 0.
            int ingredientSortOrder = -1;
            var dal = new SqLiteDal();
            var categories = dal.GetCategories();

            while (lineEnum.Count > 0)
            {
                try
                {
                    var currentLine = lineEnum.Dequeue();

                    // Lines before the first banner and lines between recipes are discarded.
                    if (!rgxExportLine.IsMatch(currentLine))
                        /* not the start of a recipe */
                        continue;

                    var recipe = new RecipeBase { IngredientSorting = IngredientSortingOptions.SortOrder };

                    //
                    // Parse the header and directions
                    //
                    var newSection = new RecipeSectionBase(recipe.ID, I18nUtils.GetString("Strings", "Main"));
                    recipe.Sections.Add(newSection);
                    bool headerComplete = false;
                    var directionsBuilder = new StringBuilder();

                    while ((lineEnum.Count > 0) && !headerComplete)
                    {
                        currentLine = lineEnum.Dequeue();
                        string data = currentLine.Trim();

                        // The first non-blank line after the banner is the recipe name, and every
                        // later line falls through to the field checks.
                        if (String.IsNullOrEmpty(recipe.Name) && data.Length > 0)
                        {
                            recipe.Name = data;
                            continue;
                        }

                        // A line containing this dash run ends the recipe: the loop stops, and the
                        // directions gathered so far are saved.
                        if (data.Contains("- - - - - -"))
                        {
                            headerComplete = true;
                            continue;
                        }
                        else if (data.IndexOf("Recipe By", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            recipe.Author = StringParser.ExtractRight(":", data).Trim();
                        }
                        else if (data.IndexOf("Categories", StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            // Names are split on commas and semicolons but not trimmed, so lookups
                            // compare them with any surrounding spaces. Empty pieces, such as
                            // those from a trailing comma, are skipped.
                            var categoryNames = StringParser.ExtractRight(":", data).Split(splitChars).Select(n => n.Trim());

                            foreach (var catName in categoryNames)
                            {
                                if (!string.IsNullOrEmpty(catName))
                                {
                                    // Matching here is exact and case-sensitive. A new name gets a
                                    // RecipeCategoryBase with only Name set, is reported once in
                                    // result.Categories, and joins the working list for later
                                    // recipes.
                                    var category = categories.FirstOrDefault(c => c.Name.Equals(catName));
                                    if (category == null)
                                    {
                                        category = new RecipeCategoryBase { Name = catName };
                                        result.Categories.Add(new SelectableCategory(category));
                                        categories.Add(category);
                                    }

                                    recipe.Categories.Add(new AssignedRecipeCategoryBase(category.Clone()));
                                }
                            }
                        }
                        else
                        {
                            var m = rgxServingsAndPrepTime.Match(currentLine);

                            if (m.Success)
                            {
                                /* found the Servings and Preparation Time fields */
                                if (!String.IsNullOrEmpty(m.Groups[1].Value))
                                {
                                    //
                                    // Servings field
                                    //
                                    double servings = 1;
                                    // Group 1 holds digits only, and Math.Max keeps servings at 1
                                    // or more, so "0" becomes 1.
                                    double.TryParse(m.Groups[1].Value, out servings);
                                    recipe.Servings = Math.Max(1, servings);
                                }

                                if (!String.IsNullOrEmpty(m.Groups[2].Value))
                                {
                                    //
                                    // Prep Time field
                                    //
                                    var prepTimeMatch = rgxPrepTimeHHmmss.Match(m.Groups[2].Value);
                                    // The TimeSpan constructor normalizes minutes above 59, so
                                    // "0:90" also gives 5400 seconds.
                                    var prepTimespanInSeconds = new TimeSpan(
                                                prepTimeMatch.Groups[1].Success ? Convert.ToInt32(prepTimeMatch.Groups[1].Value) : 0,
                                                prepTimeMatch.Groups[2].Success ? Convert.ToInt32(prepTimeMatch.Groups[2].Value) : 0,
                                                prepTimeMatch.Groups[3].Success ? Convert.ToInt32(prepTimeMatch.Groups[3].Value) : 0);
                                    recipe.PrepTime = (int)prepTimespanInSeconds.TotalSeconds;
                                }
                            }
                            else if (rgxIngredientHeader.IsMatch(data))
                            {
                                // ingredients
                                bool ingredientsDone = false;

                                // The ingredient block runs until a blank line that is followed by
                                // a non-blank one, or until the queue is empty. Several blank
                                // lines in a row keep the block open. A line that throws is
                                // logged, and the loop moves on to the next one.
                                while ((lineEnum.Count > 0) && !ingredientsDone)
                                {
                                    // header is found; parse recipe ingredients
                                    try
                                    {
                                        currentLine = lineEnum.Dequeue();
                                        var ingredientMatch = rgxIngredient.Match(currentLine);

                                        // When the quantity group did not take part, the amount
                                        // defaults to 1.
                                        if (ingredientMatch.Success)
                                        {
                                            // found ingredient line
                                            var ingredient = new IngredientBase
                                            {
                                                Quantity = (ingredientMatch.Groups["quantity"].Success) ?
                                                            IngredientParser.ParseQuantity(ingredientMatch.Groups["quantity"].Value) :
                                                            1d,
                                                Measurement = (ingredientMatch.Groups["measurement"].Value ?? string.Empty).Trim(),
                                                Name = ingredientMatch.Groups["ingredient"].Value.Trim(),
                                                Comment = (ingredientMatch.Groups["comment"].Value ?? string.Empty).Trim(),
                                                SortOrder = ingredientSortOrder += 1,
                                                SectionID = newSection.SectionID
                                            };

                                            // A match whose ingredient text is only whitespace
                                            // trims to an empty name and is dropped.
                                            if (ingredient.Name.Length > 0)
                                                newSection.Ingredients.Add(ingredient);
                                        }
                                        else if (currentLine.Trim().Length == 0
                                            && lineEnum.Any()
                                            && lineEnum.Peek().Trim().Length > 0)
                                        {
                                            // empty line between ingredients and instructions; ingredients are complete
                                            ingredientsDone = true;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        logger.Log(String.Format("Error reading ingredient: {0}", ex.Message),
                                            isError: true);
                                    }
                                }
                            }
                            else
                            {
                                // Any line that matches none of the checks, including lines after
                                // the ingredient block, is kept as a direction line with its
                                // original spacing.
                                directionsBuilder.AppendLine(currentLine);
                            }
                        }
                    }

                    // Trimming removes the blank lines that build up before and after the
                    // direction text.
                    recipe.Directions = directionsBuilder.ToString().Trim();
                    result.Recipes.Add(new SelectableRecipe(recipe));
                    ingredientSortOrder = -1;
                }
                catch (Exception ex)
                {
                    // An exception discards the recipe being built. The outer loop then resumes at
                    // the next queued line and looks for another banner.
                    logger.Log(String.Format("Error reading line: {0}", ex.Message),
                        isError: true);
                }
            }

            return result;
        }
    }
}
