/*
 * Splits a block of recipe text into one chunk per recipe on any of three delimiter patterns,
 * after turning Windows line endings into "\n", and turns each chunk into one recipe. Each chunk's
 * lines go into a queue and are read in order: title, category and yield lines set recipe fields;
 * lines that fit the fixed-column ingredient pattern become ingredients, together with any
 * dash-led lines right below them; every other non-blank line is joined into the directions.
 * Categories not yet in the database list go into the result once and are reused by later recipes.
 * A failing line is logged and skipped, and a failing recipe is logged and dropped.
 */
using System;
using Galrador;
using PelteDex.Core;
using PelteDex.Shared;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace PelteDex
{
    public class MealMasterParser : IRecipeParser
    {
        /// <summary>
        /// Gets one entry per parsed recipe and an error entry for each line or recipe that throws.
        /// </summary>
        ILogProvider logger;

        public MealMasterParser(ILogProvider logger)
        {
            this.logger = logger;
        }

        public Parsers.RecipeParseResult ParseRecipes(string recipeXml)
        {
            var result = new Parsers.RecipeParseResult();

            // MasterCook sometimes uses "-----\n \n-----" to delimit recipes (The different space is lost when loading into an XML string)...
            // The split falls between the closing line and the next header, so both stay whole and are skipped as junk.
            var recipeStrings = Regex.Split(recipeXml.Replace(Environment.NewLine, "\n"), "(?<=-----\n\n|-----\n \n)(?=-----)|(?<=MMMMM\n\n)(?=MMMMM-----)");

            // The quantity column is exactly seven characters of digits, spaces, slashes or dots.
            // It is followed by a space, a two-character unit column (two word characters, one
            // plus a space, or two spaces), and another space. Example: "      1 c  flour; sifted"
            // gives quantity "      1", unit "c " and ingredient "flour". The comment is "sifted",
            // because one space after the first semicolon is consumed.
            const string ingredientRegex = @"^(?<quantity>[\d /.]{7})\s(?<measurement>(?:\w{2})|(?:\w )|(?: {2}))\s(?:(?<ingredient>[^;]+);\s?(?<comment>.*)|(?<ingredient>.*))$";
            var numExpr = new Regex(ingredientRegex);
            // Keeps only digits and dots, so "Yield: 4 servings" becomes "4".
            var notNumberExpr = new Regex(@"[^0-9\.]");

            // Pre-incremented at each ingredient, so the first ingredient of every recipe gets
            // sort order 0. It is set back to -1 after each recipe.
            int sortOrder = -1; 

            var dal = new DAL.SqLiteDal();
            // Loaded once per call. The list then grows as new categories are found, so a new
            // category shared by several recipes is reported only once.
            var knownCategories = dal.GetCategories();
            
            foreach (var parsedRecipe in recipeStrings)
            {
                try
                {
                    // Begin a new recipe
                    RecipeBase currentRecipe = new RecipeBase();
                    
                    // Parse lines
                    RecipeSectionBase mainSection = new RecipeSectionBase(currentRecipe.ID, I18nUtils.GetString("Strings", "Main"));
                    // Every ingredient of the recipe goes into this one section.
                    currentRecipe.Sections.Add(mainSection);
                    StringBuilder directions = new StringBuilder();
                    // A queue lets the ingredient branch peek at the next line and take
                    // continuation lines before the main loop reaches them.
                    var recipeLines = new Queue<string>(parsedRecipe.Replace(Environment.NewLine, "\n").Split('\n'));
                    
                    // Holds the last line that reached the end of the loop body, which is only a
                    // blank line or a directions line. Title, category, yield and ingredient lines
                    // never update it.
                    string prevLine = String.Empty;
                    while (recipeLines.Count > 0)
                    {
                        try
                        {
                            string line = recipeLines.Dequeue();
                            string tline = line.Trim();

                            // Skip delimiters and other junk
                            if (tline.StartsWith("---") || tline.StartsWith("Now You're Cooking") || tline.StartsWith("MMM"))
                            {
                                // Lines starting with three dashes or three Ms, such as heading
                                // rows, are dropped entirely and never reach the directions.
                                continue;
                            }

                            // Look for title
                            if (tline.StartsWith("Title"))
                            {
                                currentRecipe.Name = StringParser.ExtractRight(":", tline).Trim();
                                continue;
                            }

                            // Look for category
                            if (tline.StartsWith("Categories"))
                            {
                                // The pieces are not trimmed and are matched with case-sensitive
                                // Equals, so "Soups" and " Soups" count as different categories.
                                var cats = StringParser.ExtractRight(":", tline).Split(',').Select(n => n.Trim());
                                foreach (var cat in cats)
                                {
                                    // Check to see if this category is already on the master list
                                    IRecipeCategory c = knownCategories.FirstOrDefault(c2 => c2.Name.Equals(cat));

                                    if (c == null)
                                    {
                                        // If not, create it
                                        c = new RecipeCategoryBase { Name = cat };  // We don't need an ID for the master list
                                        result.Categories.Add(new SelectableCategory(c));  // Add to our "identified" list so the user can pick which to import
                                        knownCategories.Add(c);  // Add to our known categories so we don't add it twice
                                    }

                                    // Add category to recipe
                                    currentRecipe.Categories.Add(new AssignedRecipeCategoryBase(c.Clone()) { RecipeID = currentRecipe.ID });
                                }
                                continue;
                            }

                            // Look for servings
                            if (tline.StartsWith("Yield"))
                            {
                                // Tests the untrimmed line in lower case, so a yield that does not
                                // mention servings leaves Servings unchanged.
                                if (line.ToLower().Contains("serving"))
                                {
                                    currentRecipe.Servings = Convert.ToDouble(notNumberExpr.Replace(tline, ""));
                                }

                                continue;
                            }

                            // Look for an ingredient and add it to the current recipe
                            if (numExpr.IsMatch(line))
                            {
                                // Check for numbers at the first of the line
                                Match m = numExpr.Match(line);
                                // With a semicolon, only the text before it is the name, since the
                                // first alternative of the pattern wins.
                                string ingName = m.Groups["ingredient"].Value;

                                // Process any ingredient wrap that may exist below this line
                                while (recipeLines.Count > 0 && recipeLines.Peek().Trim().StartsWith("-"))
                                {  // MasterCook - Seems mostly to use spaces before these continuations
                                    // while Meal-Master seems mostly to use them at the left margin
                                    ingName += StringParser.ExtractRight("-", recipeLines.Dequeue());  // Strip dash
                                }

                                // Group 1 is the quantity group, because every other group is
                                // named or non-capturing and named groups are numbered in order.
                                double quantity = m.Groups["quantity"].Success ? IngredientParser.ParseQuantity(m.Groups[1].Value) : 1;

                                // When there is no comment, the comment is left empty.
                                ObservableIngredient ingredient = new ObservableIngredient(String.Empty, ingName.Trim(), m.Groups["measurement"].Value.Trim(), 
                                    m.Groups["comment"].Success ? m.Groups["comment"].Value : String.Empty, quantity, ++sortOrder, mainSection.SectionID);
                                mainSection.Ingredients.Add(ingredient);

                                continue;
                            }

                            // Notes - Just add anything that hasn't been categorized into the directions area
                            if (tline.Length > 0 && !tline.StartsWith("NYC Nutrilink", StringComparison.InvariantCultureIgnoreCase))
                            {
                                // Add appropriate newlines or spaces before specific lines.
                                // This measure will preserve, for example, the standard
                                // directions found in many MORE recipes.
                                if (prevLine.EndsWith(".") || !Char.IsLower(tline[0]))
                                {  // Fix for Meal-Master Italian Wedding Soup example where an ingredient uses the same syntax as a normal directions line
                                    // A line starts a new paragraph when the previous line ended
                                    // with a period or this line does not start with a lowercase
                                    // letter. A newline is added only after some text exists, so
                                    // the directions never begin with a blank line.
                                    if (directions.Length > 0)
                                    {
                                        directions.AppendLine();
                                    }
                                }
                                else if (Char.IsLetter(tline[0]) && prevLine.Length > 0 && Char.IsLetter(prevLine[prevLine.Length - 1]))
                                {
                                    // Joins a wrapped sentence: "Stir the" then "sauce" gives
                                    // "Stir the sauce". After a blank line prevLine is empty, so a
                                    // lowercase line gets neither a newline nor a space.
                                    directions.Append(" ");
                                }

                                directions.Append(tline);
                            }

                            // Blank lines also land here and reset prevLine to empty.
                            prevLine = tline;  // Compare to next line to get fix with Dog Dinner recipe how -----'s trap the recipe directions
                        }
                        catch (Exception ex)
                        {
                            // Only this line is lost; the loop goes on with the next queued line.
                            logger.Log(String.Format("Error reading line: {0}", ex.Message), true);
                        }
                    }

                    // Add last recipe
                    currentRecipe.Directions = directions.Replace("  ", " ").ToString();  // Take out double spaces
                    // Every chunk that reaches this point yields a result entry, even one without
                    // a title line.
                    result.Recipes.Add(new SelectableRecipe(currentRecipe));
                    sortOrder = -1;  // reset for next recipe

                    logger.Log(String.Format("Parsed recipe: {0}", currentRecipe.Name));
                }
                catch
                {
                    // Continue parsing even if the current recipe causes an error
                    logger.Log(String.Format("Error parsing recipe"), true);
                }
            }

            return result;
        }
    }
}
