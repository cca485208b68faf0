/*
 * Reads REML, an XML recipe format whose root is reml (FormatIdentifier tells it by that root),
 * into a parse result. Each recipe element under the root gives one recipe: its title,
 * description, yield, preparation time in minutes, categories (cat), ingredients (ing, with qty,
 * unit, item and note) in one main section, note and direction steps. Categories the database
 * doesn't hold yet are reported once each, as the other parsers do.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Galrador;
using PelteDex.DAL;
using PelteDex.Parsers;
using PelteDex.Shared;

namespace PelteDex
{
    public class RemlParser : IRecipeParser
    {
        /// <summary>
        /// Receives each imported recipe's name as a status line and each failed recipe's exception
        /// message as an error line.
        /// </summary>
        ILogProvider logger;

        public RemlParser(ILogProvider logger)
        {
            this.logger = logger;
        }

        public RecipeParseResult ParseRecipes(string recipeXml)
        {
            var result = new RecipeParseResult();

            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources the file refers to, such as a DTD, are not
            // fetched while the XML loads.
            doc.XmlResolver = null;
            // Malformed XML throws here, outside the per-recipe try, so the caller gets the
            // exception and no recipes.
            doc.LoadXml(recipeXml);

            // Read once per call; names found later are added to this list, so a new category is
            // reported once for the whole file and not once per recipe.
            var knownCategories = new SqLiteDal().GetCategories();

            // Only recipe elements directly under a reml root are read; a document with any other
            // root gives an empty result.
            foreach (XmlNode recipeNode in doc.SelectNodes("reml/recipe"))
            {
                // A recipe that throws is logged as an error and left out, and the loop goes on
                // with the next one.
                try
                {
                    RecipeBase recipe = new RecipeBase();
                    // Text gives null only for a missing element, so a missing title becomes
                    // "Unnamed" but an empty title stays empty.
                    recipe.Name = HtmlUtils.HtmlDecode(Text(recipeNode, "title") ?? "Unnamed");
                    recipe.Description = HtmlUtils.HtmlDecode(Text(recipeNode, "description") ?? string.Empty);
                    recipe.Note = HtmlUtils.HtmlDecode(Text(recipeNode, "note") ?? string.Empty);

                    double servings;
                    // A missing or non-numeric yield fails TryParse and leaves Servings unset.
                    if (double.TryParse(Text(recipeNode, "yield"), out servings))
                        recipe.Servings = servings;
                    int minutes;
                    // Whole minutes only: preptime 15 gives 900 seconds, and a value such as 1.5
                    // leaves PrepTime unset.
                    if (int.TryParse(Text(recipeNode, "preptime"), out minutes))
                        recipe.PrepTime = minutes * 60; // seconds

                    foreach (XmlNode cat in recipeNode.SelectNodes("categories/cat"))
                    {
                        string catName = HtmlUtils.HtmlDecode(cat.InnerText).Trim();
                        if (catName.Length == 0)
                            continue;
                        // The comparison is case-sensitive, so "Soup" and "soup" count as two
                        // categories and the second is reported as new.
                        IRecipeCategory c = knownCategories.FirstOrDefault(c2 => c2.Name.Equals(catName));
                        if (c == null)
                        {
                            c = new RecipeCategoryBase { Name = catName };
                            result.Categories.Add(new SelectableCategory(c));
                            knownCategories.Add(c);
                        }
                        recipe.Categories.Add(new AssignedRecipeCategoryBase(c.Clone()) { RecipeID = recipe.ID });
                    }

                    RecipeSectionBase mainSection = new RecipeSectionBase(recipe.ID, I18nUtils.GetString("Strings", "Main"));
                    List<IIngredient> ingredients = new List<IIngredient>();
                    foreach (XmlNode ingNode in recipeNode.SelectNodes("ingredients/ing"))
                    {
                        IIngredient ing = new IngredientBase();
                        ing.Name = HtmlUtils.HtmlDecode(Text(ingNode, "item") ?? string.Empty).Trim();
                        ing.Measurement = HtmlUtils.HtmlDecode(Text(ingNode, "unit") ?? string.Empty).Trim();
                        ing.Comment = HtmlUtils.HtmlDecode(Text(ingNode, "note") ?? string.Empty).Trim();
                        // A missing or blank qty leaves Quantity unset.
                        string qty = Text(ingNode, "qty");
                        if (!string.IsNullOrWhiteSpace(qty))
                            ing.Quantity = new Fraction(qty.Trim()).ToDouble();
                        // Order follows the file, from 0: the third ing gets 2.
                        ing.SortOrder = ingredients.Count;
                        ingredients.Add(ing);
                    }
                    mainSection.Ingredients = ingredients;
                    recipe.Sections.Add(mainSection);

                    // One line per step; an empty step gives an empty line, and no steps give an
                    // empty string.
                    recipe.Directions = string.Join(Environment.NewLine,
                        recipeNode.SelectNodes("directions/step").Cast<XmlNode>().Select(s => HtmlUtils.HtmlDecode(s.InnerText).Trim()));

                    // Added only once every part has been read, so an exception earlier leaves the
                    // recipe out of the result.
                    result.Recipes.Add(new SelectableRecipe(recipe));
                    logger.Log(recipe.Name, StatusMessage.StatusMessageType.Status);
                }
                catch (Exception ex)
                {
                    logger.Log(ex.Message, StatusMessage.StatusMessageType.Error);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the text of the first node matching path, or null when none matches; the
        /// callers' ?? defaults rely on that null.
        /// </summary>
        private static string Text(XmlNode node, string path)
        {
            XmlNode child = node.SelectSingleNode(path);
            return child == null ? null : child.InnerText;
        }
    }
}
