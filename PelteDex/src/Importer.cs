/*
 * Reads recipe files into memory, parses them with a format-specific parser, and restores a full
 * XML backup into the local database. ReadFiles opens each path, expands a zip into one entry per
 * archived file, and tags every entry with a detected or forced format. Import then passes each
 * entry's text to the parser chosen from that tag. For backups, ImportXml calls ParseXml, which
 * copies files out of a zip, loads the data document, converts each section into typed lists
 * bundled in XmlImportData, and then writes those lists to the database in a fixed order. Failures
 * are counted or logged through the supplied ILogProvider, so one bad item or file does not stop
 * the rest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using PelteDex.Core;
using PelteDex.DAL;
using PelteDex.Parsers;
using PelteDex.Shared;
using ICSharpCode.SharpZipLib.Zip;
using Galrador;
using static Galrador.Utils;
using Galrador.WPF;
using WPFLocalizeExtension.Extensions;
using XmlReader = System.Xml.XmlReader;
using PelteDex;

namespace Importer
{
	/// <summary>
	/// Stateless static helpers: each method works only on its arguments, configuration and the
	/// database layer, so calls share no fields and need no setup order.
	/// </summary>
	public static class Importer
	{
		/// <summary>
		/// Returns one ImportFile per plain file and one per zip entry, in input order. Any
		/// exception for a path, such as a missing file, an unreadable archive or an unknown forced
		/// type, is caught, and that path contributes nothing more. The result can therefore be
		/// shorter than the input, or empty. forceDataType is either the literal "auto", which asks
		/// FormatIdentifier to classify each ImportFile, or a DataType member name.
		/// </summary>
		public static IEnumerable<ImportFile> ReadFiles(IEnumerable<string> fileNames, string forceDataType)
		{
			var errorList = new List<Exception>();
			var result = new List<ImportFile>();

			foreach (string fileName in fileNames)
			{
				try
				{
					var sb = new StringBuilder();
					var fileInfo = new FileInfo(fileName);
					// Thrown only to reach the catch below, which records it and continues with
					// the next path.
					if (!fileInfo.Exists) throw new Exception(string.Format("{0} does not exist", fileName));

					// Lower-cased so that ".ZIP" and ".zip" both take the archive branch.
					string extension = fileInfo.Extension.ToLowerInvariant();
					using (var stream = new MemoryStream())
					{

						ImportFile importFile = null;

						if (extension == ".zip")
						{
							using (var fs = fileInfo.OpenRead())
							using (var zis = new ZipInputStream(fs))
							{
							ZipEntry entry;
							// Each GetNextEntry positions zis at the next entry, and reading zis
							// stops at that entry's end, so ReadToEnd below returns one archived
							// file's text. Directory entries are not skipped and become
							// ImportFiles with empty contents.
							while ((entry = zis.GetNextEntry()) != null)
							{
								sb.Remove(0, sb.Length);
								var streamReader = new StreamReader(zis);

								// The reader's default encoding is used here. Unlike the
								// plain-file branch, carriage returns are kept, so a CRLF entry
								// keeps its \r characters.
								string t = streamReader.ReadToEnd();

								// FileName is the entry's path inside the archive, e.g.
								// "recipes/a.txt", not the name of the zip; only a backup's
								// data.xml is named by the zip, which ImportXml restores whole.
								importFile = new ImportFile { FileName = entry.Name, FileContents = t };
								if (forceDataType == "auto")
								{
									importFile.FileType = FormatIdentifier.DetectFileType(importFile);
									if (importFile.FileType == Constants.DataType.PelteDexXML) importFile.FileName = fileName;
								}
								else
								{
									// Enum.Parse with ignoreCase true accepts any casing of a
									// member name, e.g. "reml" gives DataType.REML. An unknown
									// name throws, and because the catch sits outside the entry
									// loop, the remaining entries of this archive are skipped.
									// Entries already added stay in the result.
									importFile.FileType = (Constants.DataType)Enum.Parse(typeof(Constants.DataType), forceDataType, true);
								}

								result.Add(importFile);
							}
							}
						}
						else
						{
							// Read as UTF-8. Replace("\r", "") turns "a\r\nb" into "a\nb", so
							// parsers of plain files see only line feeds.
							using (var sr = new StreamReader(fileInfo.OpenRead(), Encoding.UTF8))
							{
								importFile = new ImportFile { FileName = fileInfo.Name, FileContents = sr.ReadToEnd().Replace("\r", "") };
								if (forceDataType == "auto")
								{
									importFile.FileType = FormatIdentifier.DetectFileType(importFile);
									if (importFile.FileType == Constants.DataType.PelteDexXML) importFile.FileName = fileName;
								}
								else
								{
									importFile.FileType = (Constants.DataType)Enum.Parse(typeof(Constants.DataType), forceDataType, true);
								}

								result.Add(importFile);
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Collected instead of rethrown, so one failing path does not stop the others.
					errorList.Add(ex);
				}
			}

			return result;
		}

		/// <summary>
		/// Parses each ImportFile with the parser that matches its FileType and writes nothing to
		/// the database (AddParsedRecipes does). The value returned holds the recipes of every file
		/// whose parse did not throw. It is null when the sequence is empty or every parse threw.
		/// </summary>
		public static RecipeParseResult Import(IEnumerable<ImportFile> selectedFiles, bool clearDatabaseFirst, bool autoAssignIcons, ILogProvider logger)
		{
			RecipeParseResult parseResult = null;
			IRecipeParser parser = null;
			logger.Log(I18nUtils.GetString("Strings", "ReadingFiles") + "...", StatusMessage.StatusMessageType.Status);
			// A fresh parser is built for every file. All parsers receive the logger except the
			// RecipeML fallback.
			foreach (var importFile in selectedFiles)
			{
				// detect type and instantiate parser
				switch (importFile.FileType)
				{
					case Constants.DataType.MasterCookMX2:
						parser = new MasterCookMX2Parser(logger);
						break;
					case Constants.DataType.MasterCookPlainText:
						parser = new MasterCookPlainTextParser(logger);
						break;
					case Constants.DataType.MealMaster:
						parser = new MealMasterParser(logger);
						break;
					case Constants.DataType.FoodDataExchange:
						parser = new FoodDataExchangeParser(logger);
						break;
					case Constants.DataType.REML:
						parser = new RemlParser(logger);
						break;
					// Unknown, and every enum value without its own case, ends up with the
					// RecipeML parser, so an undetected file is still tried in that format.
					case Constants.DataType.Unknown:
					default:
						parser = new RecipeMLParser();
						break;

				}
				try
				{
					// An exception from parsing or from icon assignment is logged with the file
					// name and message, and the loop continues with the next file.
					var fileResult = parser.ParseRecipes(importFile.FileContents);

					// do some random icon assignment if the user requested it
					if (autoAssignIcons)
						foreach (SelectableRecipe recipe in fileResult.Recipes)
						{
							// Each recipe gets its own draw from RandomSeed, so two recipes can
							// share an icon, and any icon set by the parser is replaced.
							recipe.Icon = Constants.Icons[RandomSeed.Next(Constants.Icons.Length)];
						}

					// every file's recipes are kept; a category already met in an earlier file is not added twice
					parseResult = parseResult ?? new RecipeParseResult();
					parseResult.Recipes.AddRange(fileResult.Recipes);
					parseResult.Categories.AddRange(fileResult.Categories.Where(c => !parseResult.Categories.Any(k => k.Name == c.Name)));

				}
				catch (Exception ex)
				{
					logger.Log(I18nUtils.GetString("Errors", "ErrorImportingFileNameDescFmt", importFile.FileName, ex.Message), StatusMessage.StatusMessageType.Error);
				}
			}

			// These two messages are logged after the loop, whatever the per-file outcomes were.
			logger.Log(I18nUtils.GetString("Strings", "ParsingRecipes") + "...", StatusMessage.StatusMessageType.Status);

			logger.Log(I18nUtils.GetString("Strings", "Done"), StatusMessage.StatusMessageType.Status);

			return parseResult;
		}

		/// <summary>
		/// Saves what Import parsed, as ImportXml saves a backup: the chosen new categories first,
		/// then the chosen recipes.
		/// </summary>
		public static List<AddRecipeResult> AddParsedRecipes(RecipeParseResult parseResult, ILogProvider logger)
		{
			var sqLiteDal = new SqLiteDal();
			StatusChangedEventHandler eventHandler =
				message => logger.Log(message);

			sqLiteDal.AddCategories(parseResult.Categories.Where(c => c.IsSelected).Cast<IRecipeCategory>(), eventHandler);
			return sqLiteDal.AddRecipes(parseResult.Recipes.Where(r => r.IsSelected).Cast<IRecipe>(), eventHandler);
		}

		/// <summary>
		/// Restores a backup named by the first selected file only; First throws
		/// InvalidOperationException when the sequence is empty. The same clearDatabaseFirst flag
		/// goes to ParseXml, so clearing the database also deletes the existing snapshot files.
		/// Parsing runs before ClearDatabase. If loading the document throws, the database is
		/// untouched, although snapshot files may already be deleted.
		/// </summary>
		public static void ImportXml(IEnumerable<ImportFile> selectedFiles, bool clearDatabaseFirst, bool autoAssignIcons, ILogProvider logger)
		{
			var rdr = ParseXml(selectedFiles.First().FileName, logger, clearDatabaseFirst);
			var sqLiteDal = new SqLiteDal();

			if (clearDatabaseFirst)
			{
				// All eleven flags are passed as true; what each flag covers is decided inside
				// SqLiteDal.
				sqLiteDal.ClearDatabase(true, true, true, true, true, true, true, true, true, true, true);
			}

			// Adapts the logger to the callback type taken by the category, recipe and
			// substitution writers.
			StatusChangedEventHandler eventHandler =
				message => logger.Log(message);

			// Writes run in a fixed sequence: categories before recipes, glasses and suppliers
			// before wine regions, regions before wines, wines before bottles, layouts before
			// locations, mix components before drinks, and nutrients before foods. Reordering
			// changes what each writer finds already stored.
			sqLiteDal.AddCategories(rdr.Categories, eventHandler);
			sqLiteDal.AddRecipes(rdr.Recipes, eventHandler);
			sqLiteDal.AddSubstitutions(rdr.Substitutions, eventHandler);
			sqLiteDal.AddShoppingLists(rdr.ShoppingLists);
			sqLiteDal.AddPlannedMeals(rdr.PlannedMeals);

			// From here on, the writers receive either the ILogProvider itself or no logger at
			// all.
			sqLiteDal.AddDefinitions(rdr.Definitions, logger);
			sqLiteDal.UpdateUSDAMappings(rdr.USDAMappings);
			sqLiteDal.AddItemImages(rdr.ItemImages);

			sqLiteDal.AddGlasses(rdr.Glasses, logger);
			sqLiteDal.AddSuppliers(rdr.Suppliers, logger);
			sqLiteDal.AddWineRegions(rdr.WineRegions, logger);
			sqLiteDal.AddWines(rdr.Wines, logger);
			sqLiteDal.AddWineBottles(rdr.WineBottles, logger);
			sqLiteDal.AddCellarLayouts(rdr.CellarLayouts, logger);
			sqLiteDal.AddCellarLocations(rdr.CellarLocations, logger);
			sqLiteDal.AddSavedBaskets(rdr.Baskets);
			sqLiteDal.AddMixComponents(rdr.MixComponents, logger);
			sqLiteDal.AddMixedDrinks(rdr.MixedDrinks, logger);

			sqLiteDal.AddNutrients(rdr.Nutrients, logger);
			sqLiteDal.AddFoods(rdr.Foods, logger);
			sqLiteDal.AddRDAs(rdr.RDAs);
		}

		/// <summary>
		/// Value type returned by ParseXml that carries one collection per backup section into
		/// ImportXml. When ParseXml builds it, every property holds a List that is empty rather
		/// than null if its section was missing or all of its items failed. USDAMappings maps
		/// decoded ingredient text to a food id.
		/// </summary>
		public struct XmlImportData
		{
			public IEnumerable<IRecipe> Recipes { get; set; }
			public IEnumerable<ISubstitution> Substitutions { get; set; }
			public IEnumerable<IPlannedMeal> PlannedMeals { get; set; }
			public IEnumerable<IShoppingList> ShoppingLists { get; set; }
			public IEnumerable<IDefinition> Definitions { get; set; }
			public IEnumerable<IRecipeCategory> Categories { get; set; }
			public Dictionary<string,string> USDAMappings { get; set; }
			public IEnumerable<IWine> Wines { get; set; }
			public IEnumerable<IWineRegion> WineRegions { get; set; }
			public IEnumerable<ISupplier> Suppliers { get; set; }
			public IEnumerable<IWineBottle> WineBottles { get; set; }
			public IEnumerable<ICellarLayout> CellarLayouts { get; set; }
			public IEnumerable<ICellarLocation> CellarLocations { get; set; }
			public IEnumerable<TescoBasketBase> Baskets { get; set; }
			public IEnumerable<IMixComponent> MixComponents { get; set; }
			public IEnumerable<IMixedDrink> MixedDrinks { get; set; }
			public IEnumerable<IGlass> Glasses { get; set; }
			public IEnumerable<ItemImage> ItemImages { get; set; }
			public IEnumerable<CommonFoodNutrient> Nutrients { get; set; }
			public IEnumerable<CommonFood> Foods { get; set; }
			public IEnumerable<RDA> RDAs { get; set; }
		}

		/// <summary>
		/// Turns a backup, either a zip or a bare XML file, into XmlImportData. For a zip, the
		/// entry whose file name is data.xml becomes the document, and every other file entry is
		/// copied to disk. Each section under the root element is then read independently. Per-item
		/// failures in a section are counted and logged as one message, so the result holds
		/// whatever converted.
		/// </summary>
		public static XmlImportData ParseXml(string path, ILogProvider logger, bool removeSnapshotsFirst)
		{
			var recipes = new List<IRecipe>();
			var substitutions = new List<ISubstitution>();
			var plannedMeals = new List<IPlannedMeal>();
			var shoppingLists = new List<IShoppingList>();
			var definitions = new List<IDefinition>();
			var categories = new List<IRecipeCategory>();

			var wines = new List<IWine>();
			var wineRegions = new List<IWineRegion>();
			var suppliers = new List<ISupplier>();
			var wineBottles = new List<IWineBottle>();
			var cellarLayouts = new List<ICellarLayout>();
			var cellarLocations = new List<ICellarLocation>();
			var baskets = new List<TescoBasketBase>();

			var mixComponents = new List<IMixComponent>();
			var mixedDrinks = new List<IMixedDrink>();
			var glasses = new List<IGlass>();

			var commonFoodsNutrients = new List<CommonFoodNutrient>();
			var commonFoods = new List<CommonFood>();
			var recommendedDailyAllowances = new List<RDA>();

			var itemImages = new List<ItemImage>();

			var usdaMappings = new Dictionary<string, string>();

			var wpfConfig = WPFConfiguration.GetConfig();

			// Only files directly inside the snapshots folder are deleted, because GetFiles
			// without a search option lists the top level only. Subfolders and their contents
			// stay.
			if (removeSnapshotsFirst && Directory.Exists(wpfConfig.SnapshotsPath))
			{
				var files = Directory.GetFiles(wpfConfig.SnapshotsPath);
				foreach (var file in files)
				{
					File.Delete(file);
				}
			}

			// Created before extraction so the FileStreams below have a target directory.
			if (!Directory.Exists(wpfConfig.SnapshotsPath)) Directory.CreateDirectory(wpfConfig.SnapshotsPath);

			XDocument node = null;
			Console.WriteLine(Path.GetFileNameWithoutExtension(path).ToLowerInvariant());
			// The extension check ignores case; any extension other than .zip is treated as a bare
			// XML file.
			if (Path.GetExtension(path).ToLowerInvariant() == ".zip")
			{
				using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					using (var zis = new ZipInputStream(fs))
					{
						ZipEntry entry;
						// Shared copy buffer. A 5000-byte entry is written as 2048 + 2048 + 904
						// bytes, and Read returns 0 at the end of the current entry.
						var buf = new byte[2048];
						while ((entry = zis.GetNextEntry()) != null)
						{
							try
							{
								var fileName = Path.GetFileName(entry.Name);

								// Matched on the file name alone, so a data.xml inside any folder
								// of the archive becomes the document. If several entries match,
								// the last one read wins.
								if (fileName == "data.xml")
								{
									// Reads directly from the zip stream, which ends at this
									// entry, with default XmlReaderSettings rather than the
									// settings used for bare files.
									var reader = XmlReader.Create(zis);
									node = XDocument.Load(reader);
								}
								else if (!entry.IsDirectory)
								{
									// Only the folder part decides the target. No folder,
									// "snapshots" or "wineimages" goes to the snapshots path;
									// anything else goes to DalConfigurationManager.DataDirectory.
									// The folder is then dropped: "wineimages/b.png" becomes b.png
									// in the snapshots path, and "db/x.dat" becomes x.dat in the
									// data directory. Same-named files from different folders
									// therefore land on one path.
									var dirName = Path.GetDirectoryName(entry.Name);
									if (string.IsNullOrEmpty(dirName) || dirName == "snapshots" || dirName == "wineimages")
									{
										using (var outfile = new FileStream(Path.Combine(wpfConfig.SnapshotsPath, fileName), FileMode.Create, FileAccess.Write))
										{
											int len;
											while ((len = zis.Read(buf, 0, buf.Length)) > 0)
											{
												outfile.Write(buf, 0, len);
											}
											outfile.Close();
										}


										logger.Log(new StatusMessage(string.Format("Imported snapshot {0}", entry.Name), StatusMessage.StatusMessageType.Status));
									}
									else
									{
										using (var outfile = new FileStream(Path.Combine(DalConfigurationManager.DataDirectory, fileName), FileMode.Create, FileAccess.Write))
										{
											int len;
											while ((len = zis.Read(buf, 0, buf.Length)) > 0)
											{
												outfile.Write(buf, 0, len);
											}
											outfile.Close();
										}


										logger.Log(new StatusMessage(string.Format("Imported snapshot {0}", entry.Name), StatusMessage.StatusMessageType.Status));
									}


								}
							}
							catch (Exception e)
							{
								// Errors are handled per entry, and the loop continues with the
								// next GetNextEntry call.
								logger.Log(new StatusMessage(string.Format("Error importing {0}: {1}", entry.Name, e.Message), StatusMessage.StatusMessageType.Error));
							}
						};
						zis.Close();
					}
					fs.Close();
				}
			}
			else
			{
				// For a bare file, DTDs are prohibited and no resolver is set, so a document with
				// a DOCTYPE makes Load throw. That exception is not caught in this method.
				using (var reader = XmlReader.Create(path, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
				{
					node = XDocument.Load(reader);
				}
			}

			// node stays null when a zip held no data.xml entry.
			if (node == null)
			{
				logger.Log(new StatusMessage(string.Format("Error #503: {0}", "No data was found in the backup"), StatusMessage.StatusMessageType.Error));
				throw new InvalidDataException("No data was found in the backup");
			}

			// Every section below is looked up as a direct child of this root element.
			var backupElement = node.Element("peltedex");
			if (backupElement == null)
			{
				logger.Log(new StatusMessage(string.Format("Error #504: {0}", "Invalid data in XML backup"), StatusMessage.StatusMessageType.Error));
				throw new InvalidDataException("Invalid data in XML backup");
			}

			// ?? substitutes an empty element for a missing section, so its loop runs zero times
			// and logs nothing. Every section below follows the same pattern.
			var recipesElement = backupElement.Element("recipes") ?? new XElement("recipes");
			var recipeNodes = recipesElement.Elements("recipe");
			// An empty recipe list is reported as an error, but the remaining sections are still
			// read.
			if (recipeNodes.Count() == 0)
			{
				logger.Log(new StatusMessage(string.Format("Error #505: {0}", "No recipes were found"), StatusMessage.StatusMessageType.Error));
			}
			var recipeImportErrors = 0;

			// Recipes are the only section that logs each failing item with its exception message,
			// in addition to the total.
			foreach (var recipeNode in recipeNodes)
			{
				try
				{
					recipes.Add(ObservableRecipe.FromXElement(recipeNode));
				}
				catch (Exception ex)
				{
					logger.Log(new StatusMessage(string.Format("Invalid recipe: {0}", ex.Message), StatusMessage.StatusMessageType.Error));
					recipeImportErrors++;
				}
			}

			if (recipeImportErrors > 0)
			{
				logger.Log(new StatusMessage(string.Format("{0} recipes failed to import", recipeImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var substitutionsElement = backupElement.Element("substitutions") ?? new XElement("substitutions");
			var substitutionNodes = substitutionsElement.Elements("substitution");
			var substitutionImportErrors = 0;
			// From here on, each section swallows the exception, counts it and logs one total
			// after its loop. The failing items are simply absent from the list.
			foreach (var substitutionNode in substitutionNodes)
			{
				try
				{
					substitutions.Add(ObservableSubstitution.FromXElement(substitutionNode));
				}
				catch
				{
					substitutionImportErrors++;
				}
			}
			if (substitutionImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} substitutions failed to import", substitutionImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var shoppingListsElement = backupElement.Element("shoppinglists") ?? new XElement("shoppinglists");
			// Shopping lists are read from "list" children, not "shoppinglist" children.
			var shoppingListNodes = shoppingListsElement.Elements("list");
			var shoppingListImportErrors = 0;
			foreach (var shoppingListNode in shoppingListNodes)
			{
				try
				{
					shoppingLists.Add(ObservableShoppingList.FromXElement(shoppingListNode));
				}
				catch
				{
					shoppingListImportErrors++;
				}
			}
			if (shoppingListImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} shopping lists failed to import", shoppingListImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var plannedMealsElement = backupElement.Element("meals") ?? new XElement("meals");
			var mealNodes = plannedMealsElement.Elements("meal");
			var mealImportErrors = 0;
			foreach (var mealNode in mealNodes)
			{
				try
				{
					// Meals are converted by the ToPlannedMeal extension; anything it throws
					// counts as one failed meal.
					plannedMeals.Add(mealNode.ToPlannedMeal());
				}
				catch
				{
					mealImportErrors++;
				}
			}
			if (mealImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} planned meals failed to import", mealImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var categoriesElement = backupElement.Element("categories") ?? new XElement("categories");
			var categoryNodes = categoriesElement.Elements("category");
			var categoryImportErrors = 0;
			foreach (var categoryNode in categoryNodes)
			{
				try
				{
					categories.Add(categoryNode.ToRecipeCategory());
				}
				catch
				{
					categoryImportErrors++;
				}
			}
			if (categoryImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} categories failed to import", categoryImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var usdaMappingsElement = backupElement.Element("usdamappings") ?? new XElement("usdamappings");
			var usdaMappingNodes = usdaMappingsElement.Elements("mapping");
			var usdaMappingImportErrors = 0;
			foreach (var usdaMappingNode in usdaMappingNodes)
			{
				try
				{
					// A missing foodid attribute or ingredient element makes .Value throw
					// NullReferenceException, which is counted as a failure.
					var foodId = usdaMappingNode.Attribute("foodid").Value;
					var ingredient = usdaMappingNode.Element("ingredient").Value.HtmlDecode();
					// An item with an empty food id or an empty decoded ingredient is skipped
					// without counting as a failure. Dictionary.Add throws on a repeated
					// ingredient, so for two mappings of "salt" the first is kept and the second
					// is counted as a failure.
					if (!string.IsNullOrEmpty(foodId) && ingredient.Length > 0)
						usdaMappings.Add(ingredient, foodId);
				}
				catch
				{
					usdaMappingImportErrors++;
				}
			}
			if (usdaMappingImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} USDA mappings failed to import", usdaMappingImportErrors), StatusMessage.StatusMessageType.Error));
			}

			// Definitions are stored under "dictionary" in the backup, not under "definitions".
			var dictionaryElement = backupElement.Element("dictionary") ?? new XElement("dictionary");
			var definitionNodes = dictionaryElement.Elements("definition");
			var definitionImportErrors = 0;
			foreach (var definitionNode in definitionNodes)
			{
				try
				{
					definitions.Add(definitionNode.ToDefinition());
				}
				catch
				{
					definitionImportErrors++;
				}
			}
			if (definitionImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} definition failed to import", definitionImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var winesElement = backupElement.Element("wines") ?? new XElement("wines");
			var wineNodes = winesElement.Elements("wine");
			var wineImportErrors = 0;
			foreach (var wineNode in wineNodes)
			{
				try
				{
					wines.Add(wineNode.ToWine());
				}
				catch
				{
					wineImportErrors++;
				}
			}
			if (wineImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} wines failed to import", wineImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var wineregionsElement = backupElement.Element("wineregions") ?? new XElement("wineregions");
			// Region elements are named "wineregion" inside "wineregions"; a different child name
			// would be ignored without any error.
			var wineregionNodes = wineregionsElement.Elements("wineregion");
			var wineregionImportErrors = 0;
			foreach (var wineregionNode in wineregionNodes)
			{
				try
				{
					wineRegions.Add(wineregionNode.ToWineRegion());
				}
				catch
				{
					wineregionImportErrors++;
				}
			}
			if (wineregionImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} wine regions failed to import", wineregionImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var suppliersElement = backupElement.Element("suppliers") ?? new XElement("suppliers");
			var supplierNodes = suppliersElement.Elements("supplier");
			var supplierImportErrors = 0;
			foreach (var supplierNode in supplierNodes)
			{
				try
				{
					suppliers.Add(supplierNode.ToSupplier());
				}
				catch
				{
					supplierImportErrors++;
				}
			}
			if (supplierImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} suppliers failed to import", supplierImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var winebottlesElement = backupElement.Element("winebottles") ?? new XElement("winebottles");
			var winebottleNodes = winebottlesElement.Elements("winebottle");
			var winebottleImportErrors = 0;
			foreach (var winebottleNode in winebottleNodes)
			{
				try
				{
					wineBottles.Add(winebottleNode.ToWineBottle());
				}
				catch
				{
					winebottleImportErrors++;
				}
			}
			if (winebottleImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} wine bottle templates failed to import", winebottleImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var cellarLayoutsElement = backupElement.Element("cellarlayouts") ?? new XElement("cellarlayouts");
			// Layouts use "layout" children and locations use "location" children, unlike most
			// sections, whose child name is the singular of the section name.
			var cellarLayoutNodes = cellarLayoutsElement.Elements("layout");
			var cellarLayoutImportErrors = 0;
			foreach (var cellarLayoutNode in cellarLayoutNodes)
			{
				try
				{
					cellarLayouts.Add(cellarLayoutNode.ToCellarLayout());
				}
				catch
				{
					cellarLayoutImportErrors++;
				}
			}
			if (cellarLayoutImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} cellar layouts failed to import", cellarLayoutImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var cellarLocationsElement = backupElement.Element("cellarlocations") ?? new XElement("cellarlocations");
			var cellarLocationNodes = cellarLocationsElement.Elements("location");
			var cellarLocationImportErrors = 0;
			foreach (var cellarLocationNode in cellarLocationNodes)
			{
				try
				{
					cellarLocations.Add(cellarLocationNode.ToCellarLocation());
				}
				catch
				{
					cellarLocationImportErrors++;
				}
			}
			if (cellarLocationImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} cellar locations failed to import", cellarLocationImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var tescoBasketsElement = backupElement.Element("tescobaskets") ?? new XElement("tescobaskets");
			var tescoBasketNodes = tescoBasketsElement.Elements("basket");
			var tescoBasketImportErrors = 0;
			foreach (var tescoBasketNode in tescoBasketNodes)
			{
				try
				{
					// Baskets are converted by a static FromXElement on the basket base type
					// instead of an extension method.
					baskets.Add(TescoBasketBase.FromXElement(tescoBasketNode));
				}
				catch
				{
					tescoBasketImportErrors++;
				}
			}
			if (tescoBasketImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} Tesco baskets failed to import", tescoBasketImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var mixComponentsElement = backupElement.Element("mixcomponents") ?? new XElement("mixcomponents");
			var mixComponentNodes = mixComponentsElement.Elements("mixcomponent");
			var mixComponentImportErrors = 0;
			foreach (var mixComponentNode in mixComponentNodes)
			{
				try
				{
					mixComponents.Add(mixComponentNode.ToMixComponent());
				}
				catch
				{
					mixComponentImportErrors++;
				}
			}
			if (mixComponentImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} mixed drink components failed to import", mixComponentImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var mixedDrinksElement = backupElement.Element("mixeddrinks") ?? new XElement("mixeddrinks");
			var mixedDrinkNodes = mixedDrinksElement.Elements("mixeddrink");
			var mixedDrinkImportErrors = 0;
			foreach (var mixedDrinkNode in mixedDrinkNodes)
			{
				try
				{
					mixedDrinks.Add(mixedDrinkNode.ToMixedDrink());
				}
				catch
				{
					mixedDrinkImportErrors++;
				}
			}
			if (mixedDrinkImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} cocktails failed to import", mixedDrinkImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var glassesElement = backupElement.Element("glasses") ?? new XElement("glasses");
			var glassNodes = glassesElement.Elements("glass");
			var glassImportErrors = 0;
			foreach (var glassNode in glassNodes)
			{
				try
				{
					glasses.Add(glassNode.ToGlass());
				}
				catch
				{
					glassImportErrors++;
				}
			}
			if (glassImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} glasses failed to import", glassImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var nutrientsElement = backupElement.Element("nutrients") ?? new XElement("nutrients");
			var nutrientNodes = nutrientsElement.Elements("nutrient");
			var nutrientImportErrors = 0;
			foreach (var nutrientNode in nutrientNodes)
			{
				try
				{
					// Nutrient elements become CommonFoodNutrient objects in commonFoodsNutrients,
					// which is returned as Nutrients.
					commonFoodsNutrients.Add(nutrientNode.ToNutrient());
				}
				catch
				{
					nutrientImportErrors++;
				}
			}
			if (nutrientImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} nutrients failed to import", nutrientImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var foodsElement = backupElement.Element("foods") ?? new XElement("foods");
			var foodNodes = foodsElement.Elements("food");
			var foodImportErrors = 0;
			foreach (var foodNode in foodNodes)
			{
				try
				{
					commonFoods.Add(foodNode.ToFood());
				}
				catch
				{
					foodImportErrors++;
				}
			}
			if (foodImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} foods failed to import", foodImportErrors), StatusMessage.StatusMessageType.Error));
			}

			var rdasElement = backupElement.Element("rdas") ?? new XElement("rdas");
			var rdaNodes = rdasElement.Elements("rda");
			var rdaImportErrors = 0;
			foreach (var rdaNode in rdaNodes)
			{
				try
				{
					recommendedDailyAllowances.Add(rdaNode.ToRda());
				}
				catch
				{
					rdaImportErrors++;
				}
			}
			if (rdaImportErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} RDAs failed to import", rdaImportErrors), StatusMessage.StatusMessageType.Error));
			}

			// These item-image records come from the XML document and are separate from the files
			// copied out of the zip above. ImportXml stores them with AddItemImages.
			var itemImagesElement = backupElement.Element("itemimages") ?? new XElement("itemimages");
			var itemImageNodes = itemImagesElement.Elements("itemimage");
			var itemImageErrors = 0;
			foreach (var itemImageNode in itemImageNodes)
			{
				try
				{
					itemImages.Add(itemImageNode.ToItemImage());
				}
				catch
				{
					itemImageErrors++;
				}
			}
			if (itemImageErrors > 0)
			{
				logger.Log(new StatusMessage(String.Format("{0} item images failed to import", itemImageErrors), StatusMessage.StatusMessageType.Error));
			}

			// Every list is returned even when it is empty. The struct is copied by value to the
			// caller, but the lists inside are shared references.
			return new XmlImportData
			{
				Recipes = recipes,
				Substitutions = substitutions,
				ShoppingLists = shoppingLists,
				PlannedMeals = plannedMeals,
				USDAMappings = usdaMappings,
				Definitions = definitions,
				Categories = categories,
				ItemImages = itemImages,

				Wines = wines,
				WineRegions = wineRegions,
				Suppliers = suppliers,
				WineBottles = wineBottles,
				CellarLayouts = cellarLayouts,
				CellarLocations = cellarLocations,
				Baskets = baskets,

				MixComponents = mixComponents,
				MixedDrinks = mixedDrinks,
				Glasses = glasses,

				Nutrients = commonFoodsNutrients,
				Foods = commonFoods,
				RDAs = recommendedDailyAllowances
			};
		}
	}

		/// <summary>
		/// Holds one file or zip entry read by ReadFiles: its name, its whole text, and the format
		/// tag that Import uses to choose a parser.
		/// </summary>
		public class ImportFile
		{
			public string FileName { get; set; }
			public string FileContents { get; set; }
			/// <summary>
			/// Set by ReadFiles from detection or the forced type; until then it holds the enum's
			/// default value.
			/// </summary>
			public Constants.DataType FileType { get; set; }
		}
}
