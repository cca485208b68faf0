/*
 * Reads MasterCook MX2 XML into a RecipeParseResult. ParseRecipes removes the XML declaration and
 * DOCTYPE, loads the document, and builds one recipe from each RcpE element under the mx2 root.
 * Each recipe gets its name and author, servings, categories, a single section of IngR
 * ingredients, directions from DirT elements, note, description and preparation time. Recipes are
 * gathered in a local list and wrapped for the result only at the end, so a recipe that throws
 * part way through is logged and left out. Categories come from the local database once per call,
 * and unknown names become new categories that later recipes in the file reuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using PelteDex.Core;
using PelteDex.Shared;
using static PelteDex.Shared.Constants;
using PelteDex.Parsers;
using Galrador;
using PelteDex.DAL;

namespace PelteDex
{
    public class MasterCookMX2Parser : IRecipeParser
    {
        ILogProvider logger;

        public MasterCookMX2Parser(ILogProvider logger) { this.logger = logger; }

        /// <summary>
        /// Returns null after logging when the root is not mx2. Text that is not well-formed XML
        /// makes LoadXml throw out of this method.
        /// </summary>
        public RecipeParseResult ParseRecipes(string recipeXml)
        {
            var result = new RecipeParseResult();

            // strip dtd declaration since it can't be resolved by the parser
            var strippedRecipeXml = recipeXml.Replace(@"<?xml version=""1.0"" standalone=""yes"" encoding=""ISO-8859-1""?>", string.Empty)
                                    .Replace(@"<!DOCTYPE mx2 SYSTEM ""mx2.dtd"">", string.Empty);

            // Only the exact declaration and DOCTYPE strings above are removed, so any other
            // spelling of them stays in the text that LoadXml reads.
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(strippedRecipeXml);

            var mx2 = doc.SelectSingleNode("mx2");

            if (mx2 == null)
            {
                logger.Log("File is not an MX2 file");
                return null;
            }

            var recipes = new List<IRecipe>();

            // Only RcpE elements that are direct children of the root are read.
            var recipeNodes = mx2.SelectNodes("RcpE");
            // One builder serves every recipe's directions and is cleared before each use.
            var sb = new StringBuilder();

            var dal = new SqLiteDal();
            var categories = dal.GetCategories();

            foreach (XmlNode recipeNode in recipeNodes)
            {
                try
                {
                    // The name and author attributes are required, and a missing one throws and
                    // skips the recipe. A name that is empty after decoding and trimming is logged
                    // and skipped without an error.
                    var name = HtmlUtils.HtmlDecode(recipeNode.Attributes["name"].Value).Trim();
                    var author = HtmlUtils.HtmlDecode(recipeNode.Attributes["author"].Value).Trim();

                    if (string.IsNullOrEmpty(name))
                    {
                        logger.Log("Recipe has no name");
                        continue;
                    }

                    var recipe = new RecipeBase
                    {
                        Name = name,
                        Author = author,
                        IngredientSorting = IngredientSortingOptions.SortOrder
                    };

                    var servingsNode = recipeNode.SelectSingleNode("Serv");

                    if (servingsNode != null)
                    {
                        // A qty that is missing or not an integer throws and skips the recipe. A
                        // value of 0 becomes 1, and a recipe with no Serv element keeps
                        // RecipeBase's default servings.
                        recipe.Servings = Convert.ToInt32(servingsNode.Attributes["qty"].Value);
                        if (recipe.Servings == 0) recipe.Servings = 1;
                    }

                    var categoryNodes = recipeNode.SelectNodes("CatS/CatT");

                    foreach (XmlNode categoryNode in categoryNodes)
                    {
                        var catName = HtmlUtils.HtmlDecode(categoryNode.InnerText ?? string.Empty).Trim();
                        // Category names are HTML-decoded and trimmed, then matched exactly and
                        // case-sensitively. A new name is reported once in result.Categories and
                        // added to the working list, so later recipes in the file reuse it.
                        var category = categories.FirstOrDefault(c => c.Name.Equals(catName));

                        if (category == null)
                        {
                            category = new RecipeCategoryBase { Name = catName };
                            result.Categories.Add(new SelectableCategory(category));
                            categories.Add(category);
                        }

                        recipe.Categories.Add(new AssignedRecipeCategoryBase(category.Clone()));
                    }

                    //
                    // Ingredients
                    //
                    var ingredientNodes = recipeNode.SelectNodes("IngR");
                    var newSection = new RecipeSectionBase(recipe.ID, I18nUtils.GetString("Strings", "Main"));
                    recipe.Sections.Add(newSection);

                    int counter = -1; // used to keep track of the ingredient order
                    foreach (XmlNode ingredientNode in ingredientNodes)
                    {
                        try
                        {
                            var qtyAtt = ingredientNode.Attributes["qty"];
                            var unitAttrib = ingredientNode.Attributes["unit"];
                            var qty = 0d;
                            var partValue = 0d;

                            // parse the quantity
                            if (qtyAtt != null && !string.IsNullOrEmpty(qtyAtt.Value))
                            {
                                // Each space-separated part is added to the total. A part that
                                // Double.TryParse accepts counts as a number, and any other part
                                // goes through Fraction, adding nothing if Fraction throws. So "1
                                // 1/2" is summed part by part, and a missing or empty qty gives 0.
                                var parts = qtyAtt.Value.Split(' ');
                                foreach (var item in parts)
                                {
                                    // try to convert the string to a number
                                    if (Double.TryParse(item, out partValue))
                                    {
                                        qty += partValue;
                                    }
                                        // try to convert it to a fraction
                                    else
                                    {
                                        try { qty += new Fraction(item).ToDouble(); }
                                        catch { }
                                    }
                                }
                            }

                            // The IPrp text is decoded and trimmed, or is an empty string when the
                            // element is absent. A missing name attribute throws before counter is
                            // incremented, so only that ingredient is skipped and no sort number
                            // is used up.
                            var itemWeightNode = ingredientNode.SelectSingleNode("IPrp");

                            newSection.Ingredients.Add(new IngredientBase(string.Empty,
                                                HtmlUtils.HtmlDecode(ingredientNode.Attributes["name"].Value).Trim(),
                                                unitAttrib == null ? string.Empty : unitAttrib.Value,
                                                itemWeightNode == null ? string.Empty : HtmlUtils.HtmlDecode(itemWeightNode.InnerText ?? string.Empty).Trim(),
                                                qty, counter += 1,
                                                newSection.SectionID));
                        }
                        catch (Exception ex)
                        {
                            logger.Log(string.Format("Error parsing ingredient: {0}", ex.Message),
                                isError: true);
                        }
                    }

                    //
                    // Directions
                    //
                    var directionNodes = recipeNode.SelectNodes("DirS/DirT");
                    // Clearing here keeps the previous recipe's directions out of this one.
                    sb.Remove(0, sb.Length);
                    foreach (XmlNode instructionNode in directionNodes)
                        sb.Append(HtmlUtils.HtmlDecode(instructionNode.InnerText ?? string.Empty).Trim()).Append("\n\n");

                    // Each DirT's decoded, trimmed text is followed by a blank line, so the
                    // directions end with two newlines.
                    recipe.Directions = sb.ToString();

                    //
                    // Note
                    //
                    var noteNode = recipeNode.SelectSingleNode("Note");
                    if (noteNode != null)
                    {
                        recipe.Note = HtmlUtils.HtmlDecode(noteNode.InnerText ?? string.Empty);
                    }

                    //
                    // Description
                    //
                    var descriptionNode = recipeNode.SelectSingleNode("Desc");
                    {
                        if (descriptionNode != null)
                        {
                            recipe.Description = HtmlUtils.HtmlDecode(descriptionNode.InnerText ?? string.Empty);
                        }
                    }

                    //
                    // Time
                    //
                    XmlNode prepTime = recipeNode.SelectSingleNode("PrpT");
                    {
                        if (prepTime != null)
                        {
                            // The elapsed attribute must exist whenever PrpT does, or the recipe
                            // is skipped. "1:15:00" reads as hours, minutes and seconds and gives
                            // 4500 seconds, while "45:00" reads as minutes and seconds and gives
                            // 2700. Any other part count leaves the prep time unchanged.
                            var timeParts = prepTime.Attributes["elapsed"].Value.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                            if (timeParts.Length == 3)
                            {
                                recipe.PrepTime = Convert.ToInt32(new TimeSpan(Convert.ToInt32(timeParts[0]),
                                    Convert.ToInt32(timeParts[1]),
                                    Convert.ToInt32(timeParts[2])).TotalSeconds);
                            }
                            else if (timeParts.Length == 2)
                            {
                                recipe.PrepTime = Convert.ToInt32(new TimeSpan(0,
                                    Convert.ToInt32(timeParts[0]),
                                    Convert.ToInt32(timeParts[1])).TotalSeconds);
                            }
                        }
                    }

                    // Only recipes that reach this point are returned, in document order.
                    recipes.Add(recipe);
                    logger.Log(string.Format("Parsed recipe: {0}", recipe.Name));
                }
                catch (Exception ex)
                {
                    logger.Log(string.Format("Error parsing recipe: {0}", ex.Message),
                        isError: true);
                }
            }

            // import the recipes
            result.Recipes.AddRange(recipes.Select(r => new SelectableRecipe(r)));

            return result;
        }
    }
}
