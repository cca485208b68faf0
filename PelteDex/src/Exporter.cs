/*
 * Writes a cookbook's data out in three forms. ExportToRecipeML builds one RecipeML XML file per
 * recipe inside the folder held in FileName. ExportToHTML renders each recipe through a Spark
 * template read from a zipped template package, then either inlines the package's images and
 * stylesheets as data URLs or copies the package files next to the page. ExportToXML serialises
 * every collection of a backup into one XML document and packs it, along with recipe, wine, bottle
 * and drink pictures, into a single zip archive at FileName. FileName is therefore a folder for
 * the per-recipe exports and an archive path for the backup. The bulk exports carry on past a
 * failed item, collect each error, and throw them all together as one MultipleException at the
 * end.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using PelteDex.Shared;
using PelteDex.Core;
using Galrador;
using Galrador.Exceptions;
using Galrador.WPF;
using Spark;
using Spark.FileSystem;
using PelteDex.DAL;

namespace PelteDex
{
    /// <summary>
    /// Each instance is bound to one output location, and every export method writes relative to it
    /// or onto it.
    /// </summary>
    public class Exporter : ExporterBase
    {

        /// <summary>
        /// Set only by the constructor. It is used as a directory by ExportToRecipeML and
        /// ExportToHTML, and as the target archive file by ExportToXML.
        /// </summary>
        public string FileName
        {
            get;
            private set;
        }

        public Exporter(string path)
        {
            FileName = path;
        }

        /// <summary>
        /// A fresh document is built for each recipe, so a failing recipe costs only its own file.
        /// Files already saved stay on disk even when the method ends by throwing the collected
        /// errors.
        /// </summary>
        public void ExportToRecipeML(IEnumerable<IRecipe> recipes)
        {
            List<Exception> exceptions = new List<Exception>();
            foreach (IRecipe r in recipes)
            {
                try
                {
                    XmlDataDocument doc = new XmlDataDocument();
                    // The declaration node carries UTF-8 as its encoding and is appended before
                    // the root, so it heads the saved file.
                    XmlDeclaration xmldecl = (XmlDeclaration)doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
                    xmldecl.Encoding = "UTF-8";
                    doc.AppendChild(xmldecl);
                    XmlNode root = doc.CreateElement("recipeml");
                    XmlAttribute versionAttr = doc.CreateAttribute("version");
                    versionAttr.Value = "0.5";
                    root.Attributes.Append(versionAttr);
                    XmlAttribute generatorAttr = doc.CreateAttribute("generator");
                    generatorAttr.Value = "PelteDex v" + PelteDex.Shared.Constants.GetVersion().ToString(3);
                    root.Attributes.Append(generatorAttr);
                    doc.AppendChild(root);
                    XmlElement recipe = doc.CreateElement("recipe");
                    root.AppendChild(recipe);
                    XmlElement head = doc.CreateElement("head");
                    recipe.AppendChild(head);
                    XmlElement title = doc.CreateElement("title");
                    title.InnerText = r.Name;
                    head.AppendChild(title);
                    if (!string.IsNullOrEmpty(r.Description))
                    {
                        XmlElement description = doc.CreateElement("description");
                        description.InnerText = r.Description;
                        head.AppendChild(description);
                    }
                    // The categories element is added even when the recipe has no categories, so
                    // every file has one, possibly empty.
                    XmlElement categories = doc.CreateElement("categories");
                    head.AppendChild(categories);
                    foreach (IRecipeCategory cat in r.Categories)
                    {
                        XmlElement category = doc.CreateElement("cat");
                        category.InnerText = cat.Name;
                        categories.AppendChild(category);
                    }
                    XmlElement yield = doc.CreateElement("yield");
                    head.AppendChild(yield);
                    // Servings is written as its plain ToString value inside yield.
                    yield.InnerText = r.Servings.ToString();
                    XmlElement ingredients = doc.CreateElement("ingredients");
                    recipe.AppendChild(ingredients);
                    foreach (IIngredient i in r.Ingredients)
                    {
                        XmlElement ingredient = doc.CreateElement("ing");
                        ingredients.AppendChild(ingredient);
                        // An amt element is written only when there is a positive quantity or a
                        // non-empty unit. For example, quantity 0 with unit "pinch" gives amt
                        // holding only unit, while quantity 0 with no unit gives no amt at all,
                        // just the optional modifier and the item.
                        if (i.Quantity > 0 || !string.IsNullOrEmpty(i.Measurement))
                        {
                            XmlNode amount = doc.CreateElement("amt");
                            ingredient.AppendChild(amount);
                            // A quantity of zero or below is treated as absent and produces no qty
                            // element.
                            if (i.Quantity > 0)
                            {
                                XmlElement qty = doc.CreateElement("qty");
                                amount.AppendChild(qty);
                                qty.InnerText = i.Quantity.ToString();
                            }
                            if (!string.IsNullOrEmpty(i.Measurement))
                            {
                                XmlElement unit = doc.CreateElement("unit");
                                amount.AppendChild(unit);
                                unit.InnerText = i.Measurement;
                            }
                        }
                        // The ingredient comment becomes a modifier placed before item, so each
                        // ing element keeps the order amt, modifier, item.
                        if (!string.IsNullOrEmpty(i.Comment))
                        {
                            XmlElement comment = doc.CreateElement("modifier");
                            ingredient.AppendChild(comment);
                            comment.InnerText = i.Comment;
                        }
                        XmlElement itm = doc.CreateElement("item");
                        ingredient.AppendChild(itm);
                        itm.InnerText = i.Name;
                    }
                    XmlElement directions = doc.CreateElement("directions");
                    recipe.AppendChild(directions);
                    // The preheat step is emitted first, and only when the oven value is above
                    // zero. Its text comes from the temperature's LongDescription.
                    if (r.Preheat.Value > 0)
                    {
                        XmlElement preheat = doc.CreateElement("step");
                        directions.AppendChild(preheat);
                        preheat.InnerText = String.Format("Preheat the oven to {0}", r.Preheat.LongDescription);
                    }
                    // All directions go into a single step, trimmed of surrounding whitespace,
                    // instead of being split into one step per instruction.
                    XmlElement dirs = doc.CreateElement("step");
                    directions.AppendChild(dirs);
                    dirs.InnerText = r.Directions.Trim();
                    // The output name comes from the sanitised recipe name. When sanitising leaves
                    // nothing, a name of "PelteDex " plus the first five characters of a new
                    // GUID is used, such as "PelteDex 3f2a1".
                    string filename = WPFUtils.SanitizeFilename(r.Name);
                    if (filename.Length == 0)
                    {
                        filename = "PelteDex " + Guid.NewGuid().ToString().Substring(0, 5);
                    }
                    // When saving under the recipe's name fails for any reason, the document is
                    // saved once more under a random GUID-based name. If that second save also
                    // throws, the outer catch records the failure for this recipe.
                    try
                    {
                        string path = Path.Combine(FileName, filename + ".xml");
                        doc.Save(path);
                    }
                    catch
                    {
                        filename = "PelteDex " + Guid.NewGuid().ToString().Substring(0, 5);
                        doc.Save(Path.Combine(FileName, filename + ".xml"));
                    }
                }
                catch (Exception ex)
                {
                    // The message names the recipe, and the original exception is kept as the
                    // inner exception.
                    exceptions.Add(new PelteDexException(string.Format("Error exporting {0}: {1}", r.Name, ex.Message), ex));
                }
            }
            // The errors are thrown only after every recipe has been attempted, so callers see all
            // failures at once.
            if (exceptions.Count > 0)
                throw new MultipleException(exceptions);
        }

        /// <summary>
        /// Reads the whole database into the sections ExportToXML writes.
        /// </summary>
        public static Importer.Importer.XmlImportData GetBackupData(SqLiteDal dal)
        {
            return new Importer.Importer.XmlImportData
            {
                Recipes = dal.GetRecipes().Select(r => dal.GetRecipe(r.ID)).ToList(),
                Substitutions = dal.GetSubstitutions(),
                PlannedMeals = dal.GetPlannedMeals(),
                ShoppingLists = dal.GetShoppingLists(),
                Definitions = dal.GetDefinitions(),
                Categories = dal.GetCategories(),
                USDAMappings = dal.GetUSDAMappings(),
                Wines = dal.GetWines(),
                WineRegions = dal.GetRegions(),
                Suppliers = dal.GetSuppliers(),
                WineBottles = dal.GetWineBottles(),
                CellarLayouts = dal.GetCellarLayouts(),
                CellarLocations = dal.GetCellarLocations(),
                Baskets = dal.GetSavedBaskets(),
                MixComponents = dal.GetMixComponents(),
                MixedDrinks = dal.GetMixedDrinks(),
                Glasses = dal.GetGlasses(),
                ItemImages = dal.GetItemImages(null, null),
                Nutrients = dal.GetNutrients(null, null, null),
                Foods = dal.GetFoods(null, null),
                RDAs = dal.GetRDAs(null, null, null)
            };
        }

        /// <summary>
        /// Builds the whole backup in memory. Image files are streamed into the zip as each item is
        /// met, and data.xml is added last, once every section has been built. Item failures are
        /// recorded and skipped, so the archive is still written, and the collected errors are
        /// thrown only afterwards.
        /// </summary>
        public void ExportToXML(Importer.Importer.XmlImportData data)
        {
            List<Exception> exceptions = new List<Exception>();

            // The declaration is UTF-8 with standalone set to yes, and it is written out when the
            // document is saved through the XmlWriter below.
            var doc = new XDocument(new XDeclaration("1.0", "UTF-8", "yes"));
            XElement root = new XElement("peltedex");
            doc.Add(root);

            // write out some metadata
            XElement meta = new XElement("meta",
                new XElement("generator", "PelteDex " + PelteDex.Shared.Constants.GetVersion().ToString(3)),
                new XElement("date", DateTime.Now.ToUniversalTime().ToString("s"))
                );
            // The date is the current time converted to UTC and formatted with the sortable "s"
            // pattern, yyyy-MM-ddTHH:mm:ss, which carries no zone marker.
            root.Add(meta);
            
            XElement recipes;
            // The memory stream holds the entire archive until it is copied to FileName at the
            // end, so the backup's size is bounded by available memory.
            using (MemoryStream ms = new MemoryStream())
            {
                recipes = new XElement("recipes");
                root.Add(recipes);

                // The zip stream wraps the memory stream and is shared by every image copy below,
                // along with the single 2048-byte buffer. Level 9 is the strongest compression
                // setting.
                ICSharpCode.SharpZipLib.Zip.ZipOutputStream zipStream = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(ms);
                zipStream.SetLevel(9);
                byte[] buffer = new byte[2048];

                foreach (IRecipe r in data.Recipes)
                {
                    try
                    {
                        // The cast means any IRecipe that is not a RecipeBase throws
                        // InvalidCastException here. The outer catch records it and the recipe is
                        // left out of the XML.
                        XElement recipe = ((RecipeBase)r).ToXElement();
                        recipes.Add(recipe);
                        
                        // copy the images in here, too
                        foreach (ISnapshot snapshot in r.Snapshots)
                        {
                            // Each snapshot has its own try block, so a failed picture adds an
                            // error while the recipe's XML element, already added, stays in the
                            // backup.
                            try
                            {
                                // The full-size picture and its thumbnail are looked up by recipe
                                // ID and snapshot ID. Each is archived only if its file exists on
                                // disk.
                                string path = SnapshotBLL.GetFullsizePath(r.ID, snapshot.ID);
                                if (File.Exists(path))
                                {
                                    // Only the file name is kept. Every snapshot is flattened into
                                    // a "snapshots" folder in the archive, using a backslash as
                                    // the separator.
                                    string zipPath = "snapshots" + '\\' + Path.GetFileName(path);
                                    // use zip stream
                                    FileStream snapStream = new FileStream(path, FileMode.Open, FileAccess.Read);

                                    var entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(zipPath);
                                    entry.DateTime = DateTime.Now;
                                    // PutNextEntry starts a new entry, and the bytes written
                                    // afterwards belong to it until the next entry begins.
                                    zipStream.PutNextEntry(entry);

                                    int bytesRead;
                                    // The file is copied in 2048-byte chunks. A 5000-byte file is
                                    // read as 2048, 2048 and 904 bytes, and the fourth read
                                    // returns 0, which ends the loop.
                                    while ((bytesRead = snapStream.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        zipStream.Write(buffer, 0, bytesRead);
                                    }

                                    snapStream.Close();
                                }

                                // The thumbnail goes through the same steps as the full-size
                                // picture. It ends up in the same archive folder under its own
                                // file name.
                                string thumbpath = SnapshotBLL.GetThumbnailPath(r.ID, snapshot.ID);
                                if (File.Exists(thumbpath))
                                {
                                    string zipPath = "snapshots" + '\\' + Path.GetFileName(thumbpath);
                                    // use zip stream
                                    FileStream snapStream = new FileStream(thumbpath, FileMode.Open, FileAccess.Read);
                                    var entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(zipPath);
                                    entry.DateTime = DateTime.Now;
                                    zipStream.PutNextEntry(entry);

                                    int bytesRead;
                                    while ((bytesRead = snapStream.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        zipStream.Write(buffer, 0, bytesRead);
                                    }

                                    snapStream.Close();
                                }
                            }
                            catch (Exception ex)
                            {
                                exceptions.Add(new PelteDexException(string.Format("Error adding snapshot to recipe {0}: {1}", r.Name, ex.Message)));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting {0}: {1}", r.Name, ex.Message)));
                    }
                }

                // Each section element is added to the root before its items are written, so an
                // empty collection still produces an empty element. Every backup therefore has the
                // same top-level elements in the same order.
                XElement substitutions = new XElement("substitutions");
                root.Add(substitutions);
                foreach (ISubstitution s in data.Substitutions)
                {
                    try
                    {
                        // Casting to SubstitutionBase works like the recipe cast above. An item of
                        // another type is recorded as an error, labelled with its Ingredient
                        // value.
                        substitutions.Add(((SubstitutionBase)s).ToXElement());
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting {0}: {1}", s.Ingredient, ex.Message)));
                    }
                }

                XElement plannedMeals = new XElement("meals");
                root.Add(plannedMeals);
                foreach (IPlannedMeal meal in data.PlannedMeals)
                {
                    try
                    {
                        plannedMeals.Add(((PlannedMealBase)meal).ToXElement());
                    }
                    catch (Exception ex)
                    {
                        // A failed meal is identified by its meal time and its long date string.
                        exceptions.Add(new PelteDexException(string.Format("Error exporting {0} on {1}: {2}", meal.MealTime, meal.Date.ToLongDateString(), ex.Message)));
                    }
                }

                XElement shoppingLists = new XElement("shoppinglists");
                root.Add(shoppingLists);
                foreach (IShoppingList slist in data.ShoppingLists)
                {
                    try
                    {
                        // Shopping lists, glasses, wine regions and the nutrition types are
                        // serialised through their own ToXElement without a cast.
                        shoppingLists.Add(slist.ToXElement());
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting {0}: {1}", slist.Name, ex.Message)));
                    }
                }

                XElement categories = new XElement("categories");
                root.Add(categories);
                foreach (IRecipeCategory cat in data.Categories)
                {
                    try
                    {
                        categories.Add(((RecipeCategoryBase)cat).ToXElement());
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting {0}: {1}", cat.Name, ex.Message)));
                    }
                }

                XElement mappings = new XElement("usdamappings");
                root.Add(mappings);
                foreach (var mapping in data.USDAMappings)
                {
                    try
                    {
                        // Each entry's key is the ingredient name, HTML-encoded into a child
                        // element, and its value becomes the foodid attribute. A key "butter" with
                        // value 1001 is written as mapping foodid="1001" containing ingredient
                        // "butter".
                        mappings.Add(new XElement("mapping", new XAttribute("foodid", mapping.Value), new XElement("ingredient", HtmlUtils.HtmlEncode(mapping.Key))));
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting ingredient mapping for {0}: {1}", mapping.Key, ex.Message), ex));
                    }
                }

                XElement definitions = new XElement("dictionary");
                root.Add(definitions);
                foreach (IDefinition d in data.Definitions)
                {
                    try
                    {
                        definitions.Add(((DefinitionBase)d).ToXElement());
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting definition '{0}': {1}", d.Term, ex.Message), ex));
                    }
                }

                XElement wineRegions = new XElement("wineregions");
                root.Add(wineRegions);
                // This r is a separate loop variable, scoped to this loop only, and is not the
                // recipe variable used earlier.
                foreach (IWineRegion r in data.WineRegions)
                {
                    try
                    {
                        wineRegions.Add(r.ToXElement());
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting wine region '{0}': {1}", r.RegionName, ex.Message), ex));
                    }
                }

                XElement suppliers = new XElement("suppliers");
                root.Add(suppliers);
                foreach (ISupplier s in data.Suppliers)
                {
                    try
                    {
                        suppliers.Add(((SupplierBase)s).ToXElement());
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting supplier '{0}': {1}", s.Company, ex.Message), ex));
                    }
                }

                XElement glasses = new XElement("glasses");
                root.Add(glasses);
                foreach (IGlass g in data.Glasses)
                {
                    try
                    {
                        glasses.Add(g.ToXElement());
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting glass {0}: {1}", g.Name, ex.Message)));
                    }
                }

                XElement wines = new XElement("wines");
                root.Add(wines);
                foreach (IWine w in data.Wines)
                {
                    try
                    {
                        XElement wine = ((WineBase)w).ToXElement();
                        wines.Add(wine);
                        
                        // copy the images in here, too
                        foreach (IWineImage image in w.Images)
                        {
                            try
                            {
                                // Wine images are located with the same SnapshotBLL path helpers
                                // as recipe snapshots, keyed by WineID and image ID. They are
                                // stored under "wineimages" in the archive.
                                string path = SnapshotBLL.GetFullsizePath(w.WineID, image.ID);
                                if (File.Exists(path))
                                {
                                    string zipPath = "wineimages" + '\\' + Path.GetFileName(path);
                                    // use zip stream
                                    FileStream imgStream = new FileStream(path, FileMode.Open, FileAccess.Read);

                                    var entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(zipPath);
                                    entry.DateTime = DateTime.Now;
                                    zipStream.PutNextEntry(entry);

                                    int bytesRead;
                                    while ((bytesRead = imgStream.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        zipStream.Write(buffer, 0, bytesRead);
                                    }

                                    imgStream.Close();
                                }

                                string thumbpath = SnapshotBLL.GetThumbnailPath(w.WineID, image.ID);
                                if (File.Exists(thumbpath))
                                {
                                    string zipPath = "wineimages" + '\\' + Path.GetFileName(thumbpath);
                                    // use zip stream
                                    FileStream imgStream = new FileStream(thumbpath, FileMode.Open, FileAccess.Read);
                                    var entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(zipPath);
                                    entry.DateTime = DateTime.Now;
                                    zipStream.PutNextEntry(entry);

                                    int bytesRead;
                                    while ((bytesRead = imgStream.Read(buffer, 0, buffer.Length)) > 0)
                                    {
                                        zipStream.Write(buffer, 0, bytesRead);
                                    }

                                    imgStream.Close();
                                }
                            }
                            catch (Exception ex)
                            {
                                exceptions.Add(new PelteDexException(string.Format("Error adding image for wine {0}: {1}", w.Name, ex.Message)));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting {0}: {1}", w.Name, ex.Message)));
                    }
                }

                XElement winesBottles = new XElement("winebottles");
                root.Add(winesBottles);
                foreach (IWineBottle b in data.WineBottles)
                {
                    try
                    {
                        // The bottle's image path is the data directory combined with ImageName.
                        // It is computed before the XML so the image step below can use it.
                        string path = Path.Combine(DalConfigurationManager.DataDirectory, b.ImageName);

                        XElement bottle = ((WineBottleBase)b).ToXElement();
                        winesBottles.Add(bottle);

                        try
                        {
                            // The continue here only skips the image copy, because the bottle's
                            // XML element has already been added. A bottle with no image file is
                            // still backed up.
                            if(!File.Exists(path)) continue;

                            // Bottle images are stored under "winebottles" by file name only.
                            string zipPath = "winebottles" + '\\' + Path.GetFileName(path);
                            // use zip stream
                            FileStream imgStream = new FileStream(path, FileMode.Open, FileAccess.Read);

                            var entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(zipPath);
                            entry.DateTime = DateTime.Now;
                            zipStream.PutNextEntry(entry);

                            int bytesRead;
                            while ((bytesRead = imgStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                zipStream.Write(buffer, 0, bytesRead);
                            }

                            imgStream.Close();
                        }
                        catch (Exception ex)
                        {
                            exceptions.Add(new PelteDexException(string.Format("Error adding bottle image for bottle {0}: {1}", b.Name, ex.Message)));
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting {0}: {1}", b.Name, ex.Message)));
                    }
                }

                // cellars
                XElement cellarLayouts = new XElement("cellarlayouts");
                root.Add(cellarLayouts);
                foreach (ICellarLayout layout in data.CellarLayouts)
                {
                    try
                    {
                        // Cellar layouts are written before cellar locations.
                        cellarLayouts.Add(((CellarLayoutBase)layout).ToXElement());
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting cellar layout '{0}': {1}", layout.Name, ex.Message), ex));
                    }
                }
                XElement cellarLocations = new XElement("cellarlocations");
                root.Add(cellarLocations);
                foreach (ICellarLocation location in data.CellarLocations)
                {
                    try
                    {
                        cellarLocations.Add(((CellarLocationBase)location).ToXElement());
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting cellar location '{0}': {1}", location.Name, ex.Message), ex));
                    }
                }

                // tesco baskets
                XElement baskets = new XElement("tescobaskets");
                root.Add(baskets);
                // Baskets are iterated as TescoBasketBase directly, so every item in data.Baskets
                // must already be of that type.
                foreach (TescoBasketBase basket in data.Baskets)
                {
                    try
                    {
                        baskets.Add(basket.ToXElement());
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting tesco basket '{0}': {1}", basket.Name, ex.Message), ex));
                    }
                }

                // mix components
                XElement mixComponents = new XElement("mixcomponents");
                root.Add(mixComponents);
                foreach (IMixComponent c in data.MixComponents)
                {
                    try
                    {
                        // The component's image path is the data directory combined with
                        // ImageName.
                        string path = Path.Combine(DalConfigurationManager.DataDirectory, c.ImageName);
                        
                        XElement component = ((MixComponentBase)c).ToXElement();
                        mixComponents.Add(component);

                        // As with bottles, this check runs after the XML is built. A mix component
                        // whose image file is missing is still backed up, without an image.
                        if(!File.Exists(path)) continue;

                        // The name of a built-in icon is derived from the image name. For example,
                        // ImageName "lime" gives "lime_32.png", which is looked up under
                        // resources/images/cocktails/components/ in the executing assembly.
                        string origImagePath = String.Format("{0}_32.png", Path.GetFileName(c.ImageName));
                        // The image is copied into the archive only when no such embedded resource
                        // exists. Components whose icon ships inside the assembly contribute XML
                        // alone.
                        if (!WPFUtils.ResourceExists(System.Reflection.Assembly.GetExecutingAssembly(), "resources/images/cocktails/components/" + origImagePath))
                        {
                            try
                            {
                                string zipPath = "mixcomponents" + '\\' + Path.GetFileName(path);
                                // use zip stream
                                FileStream imgStream = new FileStream(path, FileMode.Open, FileAccess.Read);

                                var entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(zipPath);
                                entry.DateTime = DateTime.Now;
                                zipStream.PutNextEntry(entry);

                                int bytesRead;
                                while ((bytesRead = imgStream.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    zipStream.Write(buffer, 0, bytesRead);
                                }

                                imgStream.Close();

                            }
                            catch (Exception ex)
                            {
                                exceptions.Add(new PelteDexException(string.Format("Error adding image for mix component {0}: {1}", c.Name, ex.Message)));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting {0}: {1}", c.Name, ex.Message)));
                    }
                }

                // mixeddrinks
                XElement mixedDrinks = new XElement("mixeddrinks");
                root.Add(mixedDrinks);
                foreach (IMixedDrink d in data.MixedDrinks)
                {
                    try
                    {
                        // The drink's XML is added first, so the image checks below never remove
                        // it from the backup.
                        XElement mixedDrink = ((MixedDrinkBase)d).ToXElement();
                        mixedDrinks.Add(mixedDrink);

                        string origImagePath = String.Format("{0}_32.png", Path.GetFileName(d.ImageName));
                        // Drinks use the same "_32.png" rule under resources/images/cocktails/. A
                        // drink with a built-in icon is backed up without any image file.
                        if (!WPFUtils.ResourceExists(System.Reflection.Assembly.GetExecutingAssembly(), "resources/images/cocktails/" + origImagePath))
                        {
                            try
                            {
                                string path = Path.Combine(DalConfigurationManager.DataDirectory, d.ImageName);
                                // The continue leaves this iteration once the XML is already
                                // added, so only the image is skipped when the file is missing.
                                if (!File.Exists(path)) continue;

                                // Drink images are stored under "drinks" by file name only.
                                string zipPath = "drinks" + '\\' + Path.GetFileName(path);
                                // use zip stream
                                FileStream imgStream = new FileStream(path, FileMode.Open, FileAccess.Read);

                                var entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(zipPath);
                                entry.DateTime = DateTime.Now;
                                zipStream.PutNextEntry(entry);

                                int bytesRead;
                                while ((bytesRead = imgStream.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    zipStream.Write(buffer, 0, bytesRead);
                                }

                                imgStream.Close();
                            }
                            catch (Exception ex)
                            {
                                exceptions.Add(new PelteDexException(string.Format("Error adding image for mixed drink {0}: {1}", d.Name, ex.Message)));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting {0}: {1}", d.Name, ex.Message)));
                    }
                }

                XElement nutList = new XElement("nutrients");
                root.Add(nutList);
                foreach (CommonFoodNutrient n in data.Nutrients)
                {
                    try
                    {
                        nutList.Add(n.ToXElement());
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting nutrient '{0}': {1}", n.Name, ex.Message), ex));
                    }
                }

                XElement foods = new XElement("foods");
                root.Add(foods);
                foreach (CommonFood f in data.Foods)
                {
                    try
                    {
                        foods.Add(f.ToXElement());
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting food '{0}': {1}", f.Name, ex.Message), ex));
                    }
                }

                XElement rdas = new XElement("rdas");
                root.Add(rdas);
                foreach (RDA rda in data.RDAs)
                {
                    try
                    {
                        rdas.Add(rda.ToXElement());
                    }
                    catch (Exception ex)
                    {
                        // A failed RDA is reported by the name of its nutrient.
                        exceptions.Add(new PelteDexException(string.Format("Error exporting rda for nutrient '{0}': {1}", rda.Nutrient.Name, ex.Message), ex));
                    }
                }

                XElement images = new XElement("itemimages");
                root.Add(images);
                foreach (ItemImage i in data.ItemImages)
                {
                    try
                    {
                        // Item images are written as XML elements only. No files are added to the
                        // archive for them.
                        images.Add(i.ToXElement());
                    }
                    catch (Exception ex)
                    {
                        exceptions.Add(new PelteDexException(string.Format("Error exporting item image '{0}': {1}", i.Filename, ex.Message), ex));
                    }
                }

                // The XML is serialised only after every section has been built, so data.xml
                // reflects everything that succeeded.
                byte[] xmldata;
                using (var stream = new MemoryStream())
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    // Closing the writer flushes its output into the memory stream, which must
                    // happen before ToArray captures the bytes.
                    XmlWriter writer = XmlWriter.Create(stream, settings);
                    doc.Save(writer);
                    writer.Close();
                    xmldata = stream.ToArray();
                    stream.Close();
                }

                // use zip stream
                var outEntry = new ICSharpCode.SharpZipLib.Zip.ZipEntry("data.xml");
                // data.xml is the last entry in the archive. Its size is known up front and is set
                // on the entry before writing.
                outEntry.DateTime = DateTime.Now;
                outEntry.Size = xmldata.Length;
                zipStream.PutNextEntry(outEntry);
                zipStream.Write(xmldata, 0, xmldata.Length);
                // Finish writes the zip's closing directory but leaves the memory stream open, so
                // its contents can still be copied out below.
                zipStream.Finish();

                FileInfo file = new FileInfo(FileName);
                // FileInfo.Create creates the file, or overwrites one that already exists at that
                // path.
                var fs = file.Create();
                // GetBuffer returns the whole internal buffer, which can be longer than the data.
                // The stream's position after Finish marks the end of the written bytes, so only
                // that many are copied.
                fs.Write(ms.GetBuffer(), 0, (int)ms.Position);
                fs.Close();
                ms.Close();
            }
            // The archive is already on disk when this throws, so a backup with failed items is
            // still saved, minus those items.
            if (exceptions.Count > 0)
                throw new MultipleException(exceptions);
        }

        /// <summary>
        /// Renders one recipe to an HTML string with the package's recipe.spark template. It writes
        /// no files and embeds no images.
        /// </summary>
        public string ToHtml(IRecipe recipe, HtmlTemplate template)
        {
            // Template packages are zip files in the "templates" folder under the application
            // path, named by the template's PackageName.
            string templateFile = Path.Combine(WPFUtils.GetApplicationPath(), "templates", template.PackageName);

            // The package is read into a dictionary of entry name to bytes. Both the template and
            // any referenced images or stylesheets are looked up in it by exact name.
            Dictionary<string, byte[]> contents = WPFUtils.GetZipContents(templateFile);

            // The package must contain an entry named exactly recipe.spark, or the dictionary
            // lookup throws KeyNotFoundException.
            string stylesheet = System.Text.Encoding.UTF8.GetString(contents["recipe.spark"]);

            return FormatTemplate(stylesheet, recipe);
        }

        /// <summary>
        /// Writes one HTML file per recipe into the FileName folder. The template package is read
        /// once and reused for every recipe. With embedImages set, each page is self-contained;
        /// otherwise the package files are copied next to the pages.
        /// </summary>
        public void ExportToHTML(IEnumerable<IRecipe> recipes, HtmlTemplate template, bool embedImages)
        {
            string templateFile = Path.Combine(WPFUtils.GetApplicationPath(), "templates", template.PackageName);

            Dictionary<string, byte[]> contents = WPFUtils.GetZipContents(templateFile);

            string stylesheet = System.Text.Encoding.UTF8.GetString(contents["recipe.spark"]);

            foreach (IRecipe r in recipes)
            {
                var html = FormatTemplate(stylesheet, r);

                if (embedImages)
                {
                    var doc = new HtmlAgilityPack.HtmlDocument();
                    doc.LoadHtml(html);

                    // HtmlAgilityPack's SelectNodes returns null rather than an empty list when
                    // nothing matches, which the following check covers.
                    var nodeList = doc.DocumentNode.SelectNodes("//img");

                    if (nodeList != null && nodeList.Any())
                    {
                        // The matches are copied to a list before any attributes are modified.
                        foreach (var node in nodeList.ToList())
                        {
                            try
                            {
                                var attr = node.Attributes["src"];
                                if (attr == null)
                                {
                                    continue;
                                }
                                var imgPath = attr.Value;

                                byte[] imageData = null;
                                // The src value must match a package entry name exactly, such as
                                // "images/logo.png". External or unmatched images are left
                                // pointing where they were.
                                if (!contents.TryGetValue(imgPath, out imageData))
                                {
                                    continue;
                                }

                                // The image's file extension is passed along with its bytes to
                                // build the data URL.
                                node.SetAttributeValue("src", WPFUtils.GetDataURL(Path.GetExtension(imgPath), imageData));
                            }
                            catch (Exception)
                            {
                                // ignored
                            }
                        }
                    }

                    // Every element with a rel attribute is selected, but only those whose href
                    // names a package entry are inlined.
                    var styleNodes = doc.DocumentNode.SelectNodes("//*[@rel]");

                    if (styleNodes != null && styleNodes.Any())
                    {
                        foreach (var node in styleNodes.ToList())
                        {
                            var attr = node.Attributes["href"];
                            if (attr == null || !contents.ContainsKey(attr.Value))
                            {
                                continue;
                            }
                            
                            // The stylesheet bytes are decoded as UTF-8 and processed one line at
                            // a time.
                            string stylesheetContents = System.Text.Encoding.UTF8.GetString(contents[attr.Value]);
                            var sb = new StringBuilder();
                            using (var reader = new StringReader(stylesheetContents))
                            {
                                string line;
                                while ((line = reader.ReadLine()) != null)
                                {
                                    bool replaced = false;
                                    // RgxImage.Match finds only the first url() reference on each
                                    // line.
                                    var m = RgxImage.Match(line);
                                    var imgPath = m.Groups[1].Value;
                                    byte[] imageData = null;

                                    // The && ensures the dictionary is consulted only for a real
                                    // match; on failure the group value is empty.
                                    if (m.Success && contents.TryGetValue(imgPath, out imageData))
                                    {
                                        var data = WPFUtils.GetDataURL(Path.GetExtension(imgPath), imageData);
                                        // Replace swaps every occurrence of that file name on the
                                        // line for the data URL.
                                        sb.Append(line.Replace(imgPath, data));
                                        replaced = true;
                                    }

                                    if (!replaced)
                                    {
                                        sb.Append(line);
                                    }
                                }
                            }

                            // The inlined CSS goes into a new style element appended at the end of
                            // the document node. The original element with the href is left in
                            // place.
                            var style = doc.CreateElement("style");
                            style.Attributes.Add("type", "text/css");
                            var styleText = doc.CreateTextNode(sb.ToString());
                            style.AppendChild(styleText);
                            doc.DocumentNode.AppendChild(style);
                        }
                    }

                    // The page is saved under the sanitised recipe name with a .html extension,
                    // replacing any file of that name.
                    var filename = WPFUtils.SanitizeFilename(r.Name);
                    var path = Path.Combine(FileName, filename + ".html");

                    doc.Save(path, System.Text.Encoding.UTF8);
                }
                else
                {
                    // write out the html file
                    foreach (var file in contents)
                    {
                        // The template source itself is not copied; the name comparison is
                        // case-insensitive.
                        if (file.Key.ToLowerInvariant() == "recipe.spark")
                        {
                            continue;
                        }
                        var path = Path.Combine(FileName, file.Key);
                        // Entries whose names resolve outside the output folder, such as
                        // "..\x.css", are skipped rather than written.
                        if (!IsWithinFolder(FileName, path))
                        {
                            continue;
                        }
                        // All package files are written again for every recipe, overwriting the
                        // copies left by the previous one.
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        File.WriteAllBytes(path, file.Value);
                    }

                    var filename = WPFUtils.SanitizeFilename(r.Name);
                    var tempFile = Path.Combine(FileName, filename + ".html");

                    // write it out
                    File.WriteAllText(tempFile, html, System.Text.Encoding.UTF8);
                }
            }
        }

        /// <summary>
        /// Returns true when path resolves to a location inside baseFolder. For example, base
        /// "C:\out" with "C:\out\css\a.css" is true, while "C:\out\..\a.css" resolves to "C:\a.css"
        /// and is false.
        /// </summary>
        private static bool IsWithinFolder(string baseFolder, string path)
        {
            // An empty or null base means the current directory. Appending one separator after
            // trimming stops a sibling such as "C:\out2" from passing for base "C:\out".
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            // The comparison ignores case and uses ordinal rules.
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Writes the template text to a new temporary file so Spark can load it from a file-system
        /// view folder, renders it with the recipe as the model, and returns the resulting markup.
        /// </summary>
        private string FormatTemplate(string templateBody, IRecipe recipe)
        {
            var filename = Path.GetTempFileName();
            File.WriteAllText(filename, templateBody, System.Text.Encoding.UTF8);

            // The view folder is the temp file's own directory, and TemplateBase is the base type
            // of the compiled page.
            var settings = new SparkSettings()
                .SetPageBaseType(typeof(TemplateBase))
                .AddViewFolder(ViewFolderType.FileSystem, new Dictionary<string, string>()
                                                              {
                                                                  {"basePath", Path.GetDirectoryName(filename)}
                                                              });



            var engine = new SparkViewEngine(settings);

            var writer = new StringWriter();

            var templateFilename = Path.GetFileName(filename);

            var desc = new SparkViewDescriptor();
            // The descriptor names only the file name, which is resolved against the basePath
            // given above.
            desc.AddTemplate(templateFilename);

            // The instance is released in the finally block, whether or not rendering throws.
            TemplateBase instance = (TemplateBase)engine.CreateInstance(desc);
            // Every line-break style is first normalised to "\r", then each "\r" becomes "<br/>"
            // for rendering. For example, "a\r\nb\nc" becomes "a<br/>b<br/>c". The caller's
            // Directions is restored afterwards.
            var originalDirections = recipe.Directions;
            try
            {
                recipe.Directions = recipe.Directions.Replace("\r\n", "\r").Replace("\n", "\r").Replace("\r", "<br/>");
                // ViewDataDictionary's constructor makes the recipe the view's Model.
                instance.ViewData = new System.Web.Mvc.ViewDataDictionary(recipe);
                instance.RenderView(writer);
            }
            finally
            {
                recipe.Directions = originalDirections;
                engine.ReleaseInstance(instance);
                File.Delete(filename);
            }

            // After rendering, each "@Generator" marker in the output is replaced with a "Created
            // by Peltedex" credit link that includes the application version.
            var result = writer.ToString().Replace("@Generator", string.Format(
                "<a href=\"http://recipes.example/\">Created by Peltedex {0}</a>", WPFUtils.GetVersion()));

            return result;
        }

        /// <summary>
        /// Captures the name inside url(...), with optional single or double quotes. The name may
        /// contain only word characters, hyphens, dots and spaces. For example, url('bg-top.png')
        /// captures "bg-top.png", while a name containing a slash does not match.
        /// </summary>
        private static readonly Regex RgxImage = new Regex(@"url\(['""]?([\w\d_\-\. ]+)['""]?\)", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        public static string DataEncodeStylesheet(string stylesheetContents)
        {
            var sb = new StringBuilder();
            using (var reader = new StringReader(stylesheetContents))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var m = RgxImage.Match(line);
                    if (m.Success)
                    {
                        var path = m.Groups[1].Value;
                        var data = WPFUtils.GetDataURL(path);
                    }
                }
            }
            return sb.ToString();
        }
    }
}
