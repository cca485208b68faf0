/*
 * Reads Food Data Exchange XML into a RecipeParseResult. ParseRecipes walks the fdx root in three
 * passes: it reads and logs cookbooks, indexes chapters by ID in a dictionary, and then builds
 * each recipe. A recipe gets one main section of ingredients, directions assembled from
 * procedures, notes and web page, a category taken from its chapter's name, and an optional base64
 * photo. Categories come from the local database once per call, and a chapter name with no match
 * creates a category that every later recipe in the same file shares. Each cookbook, chapter,
 * recipe, ingredient and photo has its own try/catch, so one bad element is logged and skipped
 * while the rest still import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using PelteDex.Core;
using PelteDex.Parsers;
using PelteDex.Shared;
using Galrador;
using Utils = Galrador.Utils;

namespace PelteDex
{
    /// <summary>
    /// Apart from the logger and the quantity filter, all parsing state lives in locals of
    /// ParseRecipes, so each call starts fresh.
    /// </summary>
    public class FoodDataExchangeParser : IRecipeParser
    {
        /// <summary>
        /// Matches any character that is not a digit, one of the listed spaces, a slash, a dot or a
        /// hyphen. Every match is removed from an ingredient quantity before ParseQuantity sees it,
        /// so "1 1/2 cups" reaches it as "1 1/2 ".
        /// </summary>
        readonly Regex rgxQuantityValidator = new Regex(@"[^\d  /\.-]");
        ILogProvider logger;

        public FoodDataExchangeParser(ILogProvider logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Returns null when the document root is not fdx, and otherwise a result holding whatever
        /// could be read. XML that is not well formed makes LoadXml throw out of this method,
        /// because the load sits outside every try block.
        /// </summary>
        public RecipeParseResult ParseRecipes(string recipeXml)
        {
            var result = new RecipeParseResult();
            var doc = new XmlDocument();
            // With no resolver, LoadXml does not fetch any external DTD or entity that the file
            // references.
            doc.XmlResolver = null;
            doc.LoadXml(recipeXml);

            // SelectSingleNode on the document with a bare name matches only the root element, so
            // any other root gives null below.
            var fdx = doc.SelectSingleNode("fdx");

            if (fdx == null)
                return null;

            // These attributes are never attached to the document. They serve as fallbacks for
            // missing optional attributes, so lookups can use ?? instead of null checks. dummy and
            // dummyAttribute get no value here, while dummyAttributeWithZeroInt makes a missing
            // number read as 0.
            var dummy = doc.CreateAttribute("dummy");
            var dummyAttribute = doc.CreateAttribute("dummy");
            var dummyAttributeWithZeroInt = doc.CreateAttribute("dummy");
            dummyAttributeWithZeroInt.Value = "0";

            var books = new List<CookBook>();

            var cookbooks = fdx.SelectNodes("Cookbooks/Cookbook");
            var nodeChapters = fdx.SelectNodes("CookbookChapters/CookbookChapter");
            var recipes = fdx.SelectNodes("Recipes/Recipe");

            // A cookbook that lacks Name or ID, or whose ID is not numeric, throws and is logged
            // as an error without stopping the loop.
            foreach (XmlNode nodeCookbook in cookbooks)
            {
                try
                {
                    var nameAttribute = nodeCookbook.Attributes["Name"];
                    var idAttribute = nodeCookbook.Attributes["ID"];

                    if (nameAttribute == null || idAttribute == null)
                        throw new Exception("Invalid cookbook");

                    var id = Convert.ToInt32(idAttribute.Value);

                    var cookbook = new CookBook { Name = nameAttribute.Value, ID = id };
                    books.Add(cookbook);

                    logger.Log(System.String.Format("Found cookbook: {0}", cookbook.Name));
                }
                catch (Exception ex)
                {
                    logger.Log(System.String.Format("Error reading cookbook: {0}", ex.Message),
                                    isError: true);
                }
            }

            //
            // Cookbook chapters
            //
            var chapters = new Dictionary<int, SubChapter>();

            // A missing attribute throws NullReferenceException and a non-numeric one throws
            // FormatException. A repeated ID makes Dictionary.Add throw, so the first chapter with
            // that ID is kept and the later one is only logged.
            foreach (XmlNode xmlChapter in nodeChapters)
            {
                try
                {
                    var name = xmlChapter.Attributes["Name"].Value;

                    var bookId = Convert.ToInt32(xmlChapter.Attributes["ID"].Value);
                    var cookbookId = Convert.ToInt32(xmlChapter.Attributes["CookbookID"].Value);
                    var parentId = Convert.ToInt32(xmlChapter.Attributes["ParentChapterID"].Value);

                    // The chapter's ID becomes the dictionary key that recipes look up through
                    // CookbookChapterID. Only its Name is read later, to pick the recipe's
                    // category.
                    var chapter = new CookBookChapter() { ID = bookId, Name = name, BookID = cookbookId };
                    logger.Log(string.Format("Found chapter: {0}", name));

                    chapters.Add(bookId, chapter);
                }
                catch (Exception ex)
                {
                    logger.Log(System.String.Format("Error reading cookbook chapter: {0}", ex.Message),
                                    isError: true);
                }
            }

            //
            // Recipes
            //
            var dal = new DAL.SqLiteDal();
            var categories = dal.GetCategories();

            // Name and CookbookChapterID are required. If either is missing, or the chapter ID is
            // not numeric, the exception reaches the outer catch and the whole recipe is skipped.
            foreach (XmlNode recipeNode in recipes)
            {
                try
                {
                    var name = recipeNode.Attributes["Name"].Value;

                    // A missing text attribute falls back to an empty string, so the Length checks
                    // below never meet null.
                    var source = (recipeNode.Attributes["Source"] ?? dummy).Value ?? string.Empty;
                    var author = (recipeNode.Attributes["Author"] ?? dummy).Value ?? string.Empty;
                    var comments = (recipeNode.Attributes["Comments"] ?? dummy).Value ?? string.Empty;
                    var url = (recipeNode.Attributes["WebPage"] ?? dummy).Value ?? string.Empty;

                    var chapterId = Convert.ToInt32(recipeNode.Attributes["CookbookChapterID"].Value);

                    // A missing numeric attribute reads as 0 through the fallback. A present one
                    // that is not an integer throws FormatException and skips the recipe.
                    var servings = Convert.ToInt32((recipeNode.Attributes["Servings"] ?? dummyAttributeWithZeroInt).Value);
                    var preptime = Convert.ToInt32((recipeNode.Attributes["PreparationTime"] ?? dummyAttributeWithZeroInt).Value);
                    var cooktime = Convert.ToInt32((recipeNode.Attributes["CookingTime"] ?? dummyAttributeWithZeroInt).Value);
                    var readyIn = Convert.ToInt32((recipeNode.Attributes["ReadyInTime"] ?? dummyAttributeWithZeroInt).Value);
                    var createdDateAttribute = recipeNode.Attributes["CreatedDate"];

                    // attempt to parse the modified date; use the current date if it can't be parsed
                    DateTime modifiedDate;
                    if (createdDateAttribute == null || !DateTime.TryParse(createdDateAttribute.Value, out modifiedDate))
                        modifiedDate = DateTime.Now;

                    var newRecipe = new RecipeBase();

                    // Author and source are combined: author "X" with source "Y" gives "X - Y".
                    // With only one of them, that one is used alone, and with neither the author
                    // stays empty.
                    string recipeAuthor = String.Empty;
                    if (author.Length == 0)
                    {
                        if (source.Length > 0)
                            recipeAuthor = source;
                    }
                    else if (source.Length == 0)
                    {
                        recipeAuthor = author;
                    }
                    else
                        recipeAuthor = String.Format("{0} - {1}", author, source);

                    int prepTimeInMinutes = 0;

                    // If the ReadyInTime field is populated, use it;
                    // otherwise, add cooking time and preparation time (if any of them exist)
                    if (readyIn == 0)
                    {
                        // Example: ReadyInTime 0, PreparationTime 15 and CookingTime 30 give 45
                        // minutes, stored below as 2700 seconds. If only one of the two times is
                        // set it is used as is, and a ReadyInTime of 60 overrides both.
                        prepTimeInMinutes = (cooktime == 0 ? preptime : (preptime == 0 ? cooktime : preptime + cooktime));
                    }
                    else
                        prepTimeInMinutes = readyIn;

                    newRecipe.Author = recipeAuthor;
                    newRecipe.Description = comments;
                    newRecipe.LastModified = modifiedDate;
                    newRecipe.Name = name;
                    newRecipe.PrepTime = prepTimeInMinutes * 60; // convert minutes to seconds
                    newRecipe.Servings = servings;

                    var recipe = newRecipe;

                    logger.Log(String.Format("Added recipe: {0}", name), StatusMessage.StatusMessageType.Success);

                    // Every ingredient of the recipe goes into this single section.
                    var section = new RecipeSectionBase(recipe.ID, I18nUtils.GetString("Strings", "Main"));
                    recipe.Sections.Add(section);

                    //
                    // Ingredients
                    //
                    var ingredientNodes = recipeNode.SelectNodes("RecipeIngredients/RecipeIngredient");
                    // counter starts at -1, so the initializer's counter += 1 yields 0 for the
                    // first ingredient. An ingredient that throws before SortOrder is assigned
                    // does not use up a number.
                    int counter = -1;
                    foreach (XmlNode ingredientNode in ingredientNodes)
                    {
                        try
                        {
                            string servingSize = (ingredientNode.Attributes["ServingSize"] ?? dummyAttribute).Value;
                            string qty = (ingredientNode.Attributes["Quantity"] ?? dummyAttributeWithZeroInt).Value;

                            var ingAttrib = ingredientNode.Attributes["IngredientName"];
                            string ingredientName, foodComment;

                            // When IngredientName is present it becomes the name and the
                            // Ingredient attribute becomes the comment. Otherwise Ingredient is
                            // the name with no comment, and a node that has neither throws and is
                            // logged.
                            if (ingAttrib != null)
                            {
                                ingredientName = ingAttrib.Value;
                                foodComment = (ingredientNode.Attributes["Ingredient"] ?? dummyAttribute).Value;
                            }
                            else
                            {
                                ingredientName = ingredientNode.Attributes["Ingredient"].Value;
                                foodComment = string.Empty;
                            }

                            section.Ingredients.Add(new IngredientBase()
                            {
                                Quantity = IngredientParser.ParseQuantity(rgxQuantityValidator.Replace(qty, String.Empty)),
                                Measurement = servingSize,
                                Name = ingredientName,
                                Comment = foodComment,
                                SortOrder = counter += 1,
                                SectionID = section.SectionID
                            });
                        }
                        catch (Exception ex)
                        {
                            logger.Log(String.Format("Invalid ingredient in recipe: '{0}' - {1}", recipe.Name, ex.Message),
                                            isError: true);
                        }
                    }

                    //
                    // Directions
                    //
                    var directionsBuilder = new System.Text.StringBuilder();
                    // Procedure texts and then author notes are appended in document order, each
                    // HTML-decoded and followed by a blank line. The web page, if any, is added
                    // last as a "Source: " line with no trailing newline.
                    var instructionNodes = recipeNode.SelectNodes("RecipeProcedures/RecipeProcedure/ProcedureText");
                    foreach (XmlNode kvp in instructionNodes)
                        directionsBuilder.Append(HtmlUtils.HtmlDecode(kvp.InnerText)).Append("\n\n");

                    var notes = recipeNode.SelectNodes("RecipeAuthorNotes/RecipeAuthorNote");
                    foreach (XmlNode note in notes)
                        directionsBuilder.Append(HtmlUtils.HtmlDecode(note.InnerText)).Append("\n\n");

                    // set the source URL
                    if (url.Length > 0)
                        directionsBuilder.Append(String.Format("Source: {0}", url));

                    // A CookbookChapterID with no matching entry in the chapters dictionary throws
                    // KeyNotFoundException on the lookup just below, and the outer catch then
                    // skips the recipe.
                    recipe.Directions = directionsBuilder.ToString();

                    //
                    // Categories
                    //
                    string catName = chapters[chapterId].Name;
                    // The chapter name is compared case-insensitively with every known category,
                    // including those created earlier in this call.
                    var addCategory = categories.FirstOrDefault(c => c.Name.Equals(catName,
                                            StringComparison.InvariantCultureIgnoreCase));

                    // A new category is reported once in result.Categories and also joins the
                    // working list, so later recipes from the same chapter find it instead of
                    // creating it again.
                    if (addCategory == null && !string.IsNullOrWhiteSpace(catName))
                    {
                        // create a new category
                        addCategory = new AssignedRecipeCategoryBase(Utils.GenID(true), catName, null);
                        result.Categories.Add(new SelectableCategory(addCategory));
                        categories.Add(addCategory); // add to list to be processed for the rest of the file
                    }

                    // add the category to this recipe
                    if (addCategory != null)
                        recipe.Categories.Add(new AssignedRecipeCategoryBase(addCategory.Clone()));

                    //
                    // Photo
                    //
                    var photoNode = recipeNode.SelectSingleNode("RecipeImage");

                    if (photoNode != null)
                    {
                        try
                        {
                            // The RecipeImage text is read as base64. Bad base64 or bad image data
                            // throws into the inner catch, which logs it, and the recipe is still
                            // imported without a photo.
                            var bytes = Convert.FromBase64String(photoNode.InnerText);
                            using (var ms = new System.IO.MemoryStream(bytes, false))
                            {
                                // AddSnapshot is called inside the using block, while the stream
                                // behind the image is still open.
                                using (var img = System.Drawing.Image.FromStream(ms))
                                {
                                    var itemImage = Core.SnapshotBLL.AddSnapshot(recipe.ID, img, string.Empty);
                                    recipe.Snapshots.Add(new SnapshotBase(itemImage));
                                    logger.Log(System.String.Format("Snapshot added for '{0}'", name));
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Log(System.String.Format("Snapshot for '{0}' could not be added: {1}", recipe.Name, ex.Message),
                                            isError: true);
                        }
                    }

                    // Only recipes that reach this point are returned. The photo is optional, but
                    // any earlier failure skips the recipe.
                    result.Recipes.Add(new SelectableRecipe(recipe));
                }
                catch (Exception ex)
                {
                    logger.Log(System.String.Format("Error reading recipe: {0}", ex.Message),
                                    isError: true);
                }
            }

            return result;
        }
    }

    public class FdxFile
    {
        public List<CookBook> Cookbooks { get; set; }
    }

    /// <summary>
    /// Name and ID come from a Cookbook node. No constructor sets Chapters, so it stays null until
    /// assigned.
    /// </summary>
    public class CookBook
    {
        public List<CookBookChapter> Chapters { get; set; }
        public string Name { get; set; }
        public int ID { get; set; }
    }

    /// <summary>
    /// Base type for chapters. The constructor creates the Recipes list, so it starts out non-null.
    /// </summary>
    public class SubChapter
    {
        public string Name { get; set; }
        public int ID { get; set; }
        public List<Shared.RecipeBase> Recipes { get; set; }

        public SubChapter()
        {
            Recipes = new List<RecipeBase>();
        }
    }

    /// <summary>
    /// ID starts at -1 until it is set. The parser fills it from the chapter's ID attribute, stores
    /// instances in its SubChapter dictionary and reads only Name afterwards.
    /// </summary>
    public class CookBookChapter : SubChapter
    {
        public int BookID { get; set; }
        public List<SubChapter> Chapters { get; set; }

        public CookBookChapter()
        {
            this.Chapters = new List<SubChapter>();
            this.ID = -1;
        }
    }
}
