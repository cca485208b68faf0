/*
 * Builds one recipe for each recipe element of a RecipeML XML string and returns them inside a
 * parse result, together with any categories not already in the database. For each it reads the
 * name, description, yield, prep time and categories from the head. It gathers the recipe's own ing
 * elements into one main section, then adds the note and the direction steps. Categories are
 * matched by exact name against the database list, which grows as new ones are found, so a
 * repeated name is reported once. The method returns null when there is no recipe element under
 * the root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using PelteDex.DAL;
using PelteDex.Parsers;
using PelteDex.Shared;
using Galrador;

namespace PelteDex
{
    public class RecipeMLParser : IRecipeParser
    {
        /// <summary>
        /// Malformed XML makes LoadXml throw, and nothing here catches it.
        /// </summary>
        public RecipeParseResult ParseRecipes(string recipeXml)
        {
            var result = new RecipeParseResult();

            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            doc.XmlResolver = null;
            doc.LoadXml(recipeXml);

            XmlNodeList recipeNodes = doc.SelectNodes("recipeml/recipe");

            if (recipeNodes.Count == 0)
            {
                return null;
            }

            var sqlite = new SqLiteDal();
            var knownCategories = sqlite.GetCategories();

            foreach (XmlNode recipeNode in recipeNodes)
            {
                ParseRecipe(recipeNode, knownCategories, result);
            }
            return result;
        }

        /// <summary>
        /// Adds the recipe of one recipe element, and the categories it names that are not yet known, to the result.
        /// </summary>
        private void ParseRecipe(XmlNode recipeNode, List<IRecipeCategory> knownCategories, RecipeParseResult result)
        {
            RecipeBase recipe = new RecipeBase();

            // Load header info
            XmlNode head = recipeNode.SelectSingleNode("head");
            // Without a head element the name is left unset rather than "Unnamed", and there are
            // no categories, servings or prep time.
            if (head != null)
            {
                XmlNode node = head.SelectSingleNode("title");
                if (node != null)
                {
                    recipe.Name = HtmlUtils.HtmlDecode(node.InnerText);
                }
                else
                {
                    recipe.Name = "Unnamed";
                }

                node = head.SelectSingleNode("description");
                if (node != null)
                {
                    recipe.Description = HtmlUtils.HtmlDecode(node.InnerText);
                }

                node = head.SelectSingleNode("yield");
                if (node != null)
                {
                    int servings = 1;
                    // Only a whole-number yield is taken; "4 servings" or "2.5" leave Servings at
                    // its default.
                    if (int.TryParse(node.InnerText, out servings))
                    {
                        recipe.Servings = servings;
                    }
                }

                node = head.SelectSingleNode("preptime");
                if (node != null)
                {
                    var timeValueNode = node.SelectSingleNode("time/qty");
                    var timeUnitNode = node.SelectSingleNode("time/timeunit");

                    if (timeValueNode != null && !string.IsNullOrEmpty(timeValueNode.InnerText))
                    {
                        // A missing unit counts as minutes. The unit checks are case-sensitive
                        // substring tests, and any other unit leaves PrepTime unset.
                        var timeUnit = timeUnitNode == null ? "minutes" : timeUnitNode.InnerText;

                        double timeValue;

                        if (timeUnit.Contains("min") && double.TryParse(timeValueNode.InnerText, out timeValue))
                        {
                            // PrepTime is stored in seconds: 15 minutes gives 900.
                            recipe.PrepTime = Convert.ToInt32(timeValue * 60);  // Convert  to seconds
                        }
                        else if (timeUnit.Contains("hour") && double.TryParse(timeValueNode.InnerText, out timeValue))
                        {
                            // For example, 1.5 hours gives 5400 seconds.
                            recipe.PrepTime = Convert.ToInt32(timeValue * 3600); // timeValue * 60 * 60  // Convert to seconds
                        }
                    }
                }

                XmlNodeList categories = head.SelectNodes("categories/cat");
                if (categories.Count > 0)
                {
                    foreach (XmlNode category in categories)
                    {
                        if (category.InnerText.Length > 0)
                        {
                            // Check to see if this category is already on the master list
                            string catName = HtmlUtils.HtmlDecode(category.InnerText);
                            // Names are HTML-decoded before the exact, case-sensitive comparison.
                            IRecipeCategory c = knownCategories.FirstOrDefault(c2 => c2.Name.Equals(catName));

                            if (c == null)
                            {
                                // If not, create it
                                c = new RecipeCategoryBase { Name = catName };  // We don't need an ID for the master list
                                result.Categories.Add(new SelectableCategory(c));  // Add to our "identified" list so the user can pick which to import
                                knownCategories.Add(c);  // Add to our known categories so we don't add it twice
                            }

                            recipe.Categories.Add(new AssignedRecipeCategoryBase(c.Clone()) { RecipeID = recipe.ID });
                        }
                    }
                }
            }

            // Ingredients
            RecipeSectionBase mainSection = new RecipeSectionBase(recipe.ID, I18nUtils.GetString("Strings", "Main"));
            recipe.Sections.Add(mainSection);

            // Searches only recipeNode, at any depth, so its ing elements are flattened into this
            // one section in document order.
            XmlNodeList ings = recipeNode.SelectNodes(".//ing");
            List<IIngredient> ingredients = new List<IIngredient>();
            int sortOrder = -1;

            foreach (XmlNode node in ings)
            {
                IIngredient ing = new IngredientBase();

                XmlNode itemNode = node.SelectSingleNode("item");
                if (itemNode != null)
                {
                    // Surrounding whitespace and then any leading or trailing semicolons are
                    // removed before the name is split.
                    string name = HtmlUtils.HtmlDecode(itemNode.InnerText).Trim().Trim(';');

                    XmlNode modifierNode = node.SelectSingleNode("modifier");
                    if (modifierNode != null && !string.IsNullOrEmpty(modifierNode.InnerText))
                    {
                        // A non-empty modifier becomes the comment, and the whole item text stays
                        // the name.
                        ing.Comment = HtmlUtils.HtmlDecode(modifierNode.InnerText);
                        ing.Name = name;
                    }
                    else
                    {
                        // Splits at the last semicolon: "tomatoes; diced; fresh" gives name
                        // "tomatoes; diced" and comment "; fresh", semicolon included.
                        int commentPos = name.LastIndexOf(';');
                        if (commentPos > 0)
                        {
                            ing.Name = name.Substring(0, commentPos);
                            ing.Comment = name.Substring(commentPos);
                        }
                        else
                        {
                            ing.Name = name;
                        }
                    }
                }

                XmlNode amtNode = node.SelectSingleNode("amt");
                if (amtNode != null)
                {
                    XmlNode qtyNode = amtNode.SelectSingleNode("qty");
                    XmlNode unitNode = amtNode.SelectSingleNode("unit");

                    if (qtyNode != null)
                    {
                        double q = 0;
                        // Walks the qty element's child nodes and splits each one's Value on
                        // spaces.
                        foreach (XmlNode qty in qtyNode)
                        {
                            // Sometimes a food will contain a note with numbers, so each part is parsed separately
                            var vals = qty.Value.Split(' ');

                            foreach (var val in vals)
                            {
                                // Each token is added to the running quantity, so for "1 1/2" the
                                // "1" adds 1 and "1/2" falls through to Fraction. A token that
                                // makes Fraction throw adds nothing.
                                if (double.TryParse(val, out q))
                                    ing.Quantity += q;
                                else
                                {
                                    // Check for fraction
                                    try
                                    {
                                        ing.Quantity += new Fraction(val).ToDouble();
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }

                    if (unitNode != null && !string.IsNullOrEmpty(unitNode.InnerText))
                    {
                        ing.Measurement = HtmlUtils.HtmlDecode(unitNode.InnerText);
                    }
                }

                XmlNode noteNode = node.SelectSingleNode("ing-note");
                XmlNode prepNode = node.SelectSingleNode("prep");
                // A non-empty ing-note or prep replaces any comment taken from the modifier or a
                // semicolon. ing-note wins over prep.
                if (noteNode != null && !string.IsNullOrEmpty(noteNode.InnerText))
                {
                    ing.Comment = HtmlUtils.HtmlDecode(noteNode.InnerText);
                }
                else if (prepNode != null && !string.IsNullOrEmpty(prepNode.InnerText))
                {  // Fallback to try and catch a comment
                    ing.Comment = HtmlUtils.HtmlDecode(prepNode.InnerText);
                }

                // Sort order follows document order and starts at 0.
                ing.SortOrder = ++sortOrder;

                ingredients.Add(ing);
            }

            // Notes
            mainSection.Ingredients = ingredients;
            // Only a note element directly under the recipe element is read.
            XmlNode notesNode = recipeNode.SelectSingleNode("note");
            if (notesNode != null)
            {
                recipe.Note = HtmlUtils.HtmlDecode(notesNode.InnerText);
            }

            // Directions
            XmlNodeList directionsNodeList = recipeNode.SelectNodes("directions/step");
            var directionsBuilder = new System.Text.StringBuilder();
            // The step texts are joined one to a line.
            foreach (XmlNode dirNode in directionsNodeList)
            {
                if (directionsBuilder.Length > 0) directionsBuilder.AppendLine();
                directionsBuilder.Append(HtmlUtils.HtmlDecode(dirNode.InnerText));
            }
            recipe.Directions = directionsBuilder.ToString();

            result.Recipes.Add(new SelectableRecipe(recipe));
        }
    }
}
