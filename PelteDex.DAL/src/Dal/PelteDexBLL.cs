using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Galrador.Exceptions;
using ICSharpCode.SharpZipLib.Zip;
using System.Reflection;
using PelteDex.Shared;
using Galrador;
using System.Windows.Documents;
using System.Xml;
using PelteDex.Core;
using Utils = PelteDex.Core.Utils;
using System.Xml.Linq;
using Galrador.WPF;
namespace PelteDex.DAL
{
    public class PelteDexBLL
    {
        public static List<IIngredient> CreateShoppingList(IEnumerable<IPlannedMeal>meals)
        {
            List<IIngredient> flattened = new List<IIngredient>();
            Dictionary<string, IIngredient> foo = new Dictionary<string, IIngredient>();

            // Ingredients are merged by exact name only; a copy of the first occurrence of a name
            // becomes the accumulator, so the recipe's own ingredient is not changed.
            var list = meals.SelectMany(m => m.ScaledRecipe.Ingredients);
            foreach (IIngredient ing in list)
            {
                if (foo.ContainsKey(ing.Name))
                {
                    IIngredient ing2 = foo[ing.Name];
                    MeasurementConverter.Unit? meas1 = MeasurementConverter.GetSupportedMeasurement(ing2.Measurement);
                    MeasurementConverter.Unit? meas2 = MeasurementConverter.GetSupportedMeasurement(ing.Measurement);
                    // When either measurement is unsupported the quantities can't be summed, so
                    // the later ingredient is kept as a separate line and the list can hold the
                    // same name more than once.
                    if (meas1.HasValue && meas2.HasValue)
                    {
                        // The conversion uses "Water" as the substance for every ingredient, so
                        // any density-dependent conversion treats all ingredients alike.
                        double converted = MeasurementConverter.ConvertMeasurement(ing.Quantity, "Water", meas2.Value, meas1.Value);
                        foo[ing.Name].Quantity += converted;
                    }
                    else flattened.Add(ing);
                }
                else foo.Add(ing.Name, ing.Clone());
            }

            // Unmerged duplicates come first, followed by one merged entry per distinct name; an
            // empty meal list gives an empty list.
            flattened.AddRange(foo.Values);
            return flattened;
        }



		/// <summary>
		/// Zips every custom icon into one archive held in memory and writes it to exportPath. The
		/// returned count is the number of 2048-byte buffers written, not the number of icons.
		/// Per-icon failures are gathered and thrown together after the archive has been written.
		/// </summary>
		public static int ExportIcons(string exportPath)
		{
			int retval = 0;
			List<Exception> exceptions = new List<Exception>();

			using (MemoryStream zipArchive = new MemoryStream())
			using (ZipOutputStream zipStream = new ZipOutputStream(zipArchive))
			{
				zipStream.SetLevel(9);
				byte[] buffer = new byte[2048];

				IEnumerable<string> iconNames = GetCustomIconNames();
				
				string baseDir = GetCustomIconsBaseDirectory();

				foreach (string iconName in iconNames)
				{
					try
					{
						string iconPath = Path.Combine(baseDir, iconName + ".png");
						using (FileStream inputStream = new FileStream(iconPath, FileMode.Open, FileAccess.Read))
						{
							ZipEntry entry = new ZipEntry(iconName + ".png");
							entry.DateTime = DateTime.Now;
							zipStream.PutNextEntry(entry);
							
							int bytesRead;

							while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) > 0)
							{
								zipStream.Write(buffer, 0, bytesRead);
								// Counts buffer reads, so a 5000-byte icon adds 3 to the result.
								retval++;
							}
							inputStream.Close();
						}

					}
					catch (Exception ex)
					{
						exceptions.Add(new PelteDexException(String.Format("Error adding icon {0}: {1}", iconName + ".png", ex.Message)));
					}
				}
				
				// Finish must run before the buffer is copied out, or the archive's central
				// directory is missing and the file can't be opened as a zip.
				zipStream.Finish();

				FileInfo fileInfo = new FileInfo(exportPath);
				using (FileStream outputStream = fileInfo.Create())
				{
					// GetBuffer returns the whole backing array, which can be longer than the
					// data, so only Position bytes are written.
					outputStream.Write(zipArchive.GetBuffer(), 0, (int)zipArchive.Position);
					outputStream.Close();
				}
				zipArchive.Close();
			}
			
			if(exceptions.Any())
			{
				throw new MultipleException(exceptions);
			}
			
			return retval;
		}

		/// <summary>
		/// Extracts every file entry from the archive into the custom icons directory, overwriting
		/// files of the same name. Like export, the returned count is buffer reads rather than
		/// files.
		/// </summary>
		public static int ImportIcons(string iconPath)
		{
			int iconCount = 0;
			
			FileInfo iconArchive = new FileInfo(iconPath);
			using (MemoryStream inMs = new MemoryStream())
			{
				StringBuilder entryName = new StringBuilder();
				using (FileStream streamReader = iconArchive.OpenRead())
				using (ZipInputStream zipStream = new ZipInputStream(streamReader))
				{
					ZipEntry zipEntry;

					string customIconsDir = GetCustomIconsBaseDirectory();

					while ((zipEntry = zipStream.GetNextEntry()) != null)
					{
						if (!String.IsNullOrEmpty(zipEntry.Name) && !zipEntry.Name.EndsWith("/"))
						{
							entryName.Remove(0, entryName.Length);
							// Only the file name part of an entry is kept, so folders inside the
							// archive are flattened.
							string strippedName = Path.GetFileName(zipEntry.Name);
							if (String.IsNullOrEmpty(strippedName))
							{
								continue;
							}
							string outputPath = Path.Combine(customIconsDir, strippedName);
							string outputDir = Path.GetDirectoryName(Path.GetFullPath(outputPath));
							string baseDir = Path.GetFullPath(customIconsDir);
							// Skips any entry whose resolved directory isn't exactly the icons
							// directory, so names that resolve elsewhere are never written.
							if (outputDir == null || !String.Equals(outputDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), baseDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar), StringComparison.OrdinalIgnoreCase))
							{
								continue;
							}

							using (FileStream iconStream = File.Create(outputPath))
							{
								int bufferSize = 2048;
								byte[] data = new byte[bufferSize];
								while ((bufferSize = zipStream.Read(data, 0, data.Length)) > 0)
								{
									iconStream.Write(data, 0, bufferSize);
									iconCount++;
								}
							}
						}
					}

					zipStream.Close();
				}
			}

			return iconCount;
		}

		public static string GetCustomIconsBaseDirectory()
		{
			return Path.Combine(DalConfigurationManager.DataDirectory, "icons");
		}

        /// <summary>
        /// Icon files are named base_size.png. A base name is listed only when all of 16, 24 and 32
        /// exist. With a sizeSuffix that the base has, the bare base name is returned; otherwise
        /// one base_size entry is returned per size found.
        /// </summary>
        public static IEnumerable<string> GetCustomIconNames(int? sizeSuffix = default(int?))
		{
			string baseDir = GetCustomIconsBaseDirectory();			
			Dictionary<string, IconInfo> iconInfos = new Dictionary<string, IconInfo>();

			if(Directory.Exists(baseDir))
			{
				string[] iconFiles = Directory.GetFiles(baseDir, "*.png");
				foreach(string iconFile in iconFiles)
				{
					try
					{
						string filenameWithoutExt = Path.GetFileNameWithoutExtension(iconFile);
						string[] parts = filenameWithoutExt.Split(new char[]{'_'}, StringSplitOptions.RemoveEmptyEntries);
						// The first underscore part is the base name and the last must be an
						// integer size, so "glass_24" gives base "glass" and size 24.
						string baseName = parts[0];
						int size;
						if(!Int32.TryParse(parts.Last(), out size))
						{
							// Icon name doesn't conform to the naming convention
							continue;
						}
                        IconInfo info;
                        if (!iconInfos.TryGetValue(baseName, out info))
                        {
                            info = new IconInfo(baseName);
                            iconInfos.Add(baseName, info);
                        }
                        info.Sizes.Add(size);
					}
					catch
					{ }
				}
			}

            List<string> customIcons = new List<string>();
            foreach (IconInfo baseName in iconInfos.Values)
            {
                if (baseName.Sizes.Contains(16) && baseName.Sizes.Contains(24) && baseName.Sizes.Contains(32))
                {
                    if (sizeSuffix.HasValue && baseName.Sizes.Contains(sizeSuffix.Value))
                    {
                        customIcons.Add(baseName.BaseName);
                    }
                    else
                    {
                        foreach (int size in baseName.Sizes)
                        {
                            customIcons.Add(baseName.BaseName + "_" + size);
                        }
                    }
                }
            }

			return customIcons;
		}

		/// <summary>
		/// Removes the 16, 24 and 32 pixel files for the base name before the first underscore; any
		/// other sizes are left, and deletion errors are ignored.
		/// </summary>
		public static void DeleteCustomIcon(string fileNameWithoutExtension)
		{
			string iconDir = GetCustomIconsBaseDirectory();

			string[] parts = fileNameWithoutExtension.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
			string iconName = parts[0];

			int[] sizes = new int[] { 16, 24, 32 };
			foreach(int size in sizes)
			{
				string iconPath = Path.Combine(iconDir, iconName + '_' + size + ".png");
				try
				{
					if(File.Exists(iconPath))
					{
						File.Delete(iconPath);
					}
				}
				catch
				{ }
			}
		}

		#region Wine Bottles
		public static IWineBottle AddWineBottle(IWineBottle bottle)
		{
			bottle.BottleID = Utils.GenID(true);
			bottle.ImageName = EnsureBottleImage(bottle);

			SqLiteDal dal = new SqLiteDal();
			dal.AddWineBottles(new IWineBottle[] { bottle }, null);
			return bottle;
		}

		public static IWineBottle EditWineBottle(IWineBottle bottle)
		{
			// An ImageName with no directory part already refers to a file in the data directory
			// and is left as it is.
			string dir = Path.GetDirectoryName(bottle.ImageName);
			if(!String.IsNullOrEmpty(dir))
			{
				// Copy the image file into our directory and replace its name with just the filename with no path
				if(!File.Exists(bottle.ImageName) || dir != DalConfigurationManager.DataDirectory)
				{
					bottle.ImageName = EnsureBottleImage(bottle);
				}
			}

			SqLiteDal dal = new SqLiteDal();
			dal.EditWineBottle(bottle);
			return bottle;
		}

		private static string EnsureBottleImage(IWineBottle bottle)
		{
			string filename = Path.GetFileName(bottle.ImageName);
			// Generate a random ID to prepend to the image name so multiple bottles can re-use the same image filename
			string imageName = Utils.GenID(true, 5) + filename;
			string imagePath = Path.Combine(DalConfigurationManager.DataDirectory, imageName);
			
			// Ensure the image isn't already present in the data directory
			if (!File.Exists(imagePath))
			{
				File.Copy(bottle.ImageName, imagePath);
				bottle.ImageName = imageName;
			}

			return bottle.ImageName;
		}

		public static void DeleteWineBottle(IWineBottle bottle)
		{
			SqLiteDal dal = new SqLiteDal();
			// ImageName can be either a full path or a bare name relative to the data directory,
			// so both places are checked.
			if(File.Exists(bottle.ImageName))
			{
				File.Delete(bottle.ImageName);
			}
			else
			{
				string imagePath = Path.Combine(DalConfigurationManager.DataDirectory, bottle.ImageName);
				if(File.Exists(imagePath))
				{
					File.Delete(imagePath);
				}
			}
			
			dal.DeleteWineBottle(bottle);
		}
		#endregion

		#region Wines
		public static FlowDocument GetWineLocationSummary(List<ILocatedCellarCell> currentLocations, IWine contents)
		{
			FlowDocument doc = new FlowDocument();
			doc.Blocks.Add(new Paragraph(new Run(I18nUtils.GetString("Strings", "WineStockQtyWarningDesc", contents.StockQuantity.ToString()))));

			List list = new List();
			foreach(ILocatedCellarCell cell in currentLocations)
			{
				list.ListItems.Add(new ListItem(new Paragraph(new Run(I18nUtils.GetString("Strings", "StockLocationRowColFmt", cell.Location.Name, cell.Row.ToString(), cell.Column.ToString())))));
			}
			doc.Blocks.Add(list);

			return doc;
		} 
		#endregion

		#region Mix Components
		public static IMixComponent AddMixComponent(IMixComponent comp)
		{
			comp.ComponentID = Utils.GenID(true);
			comp.ImageName = EnsureMixComponentImage(comp);

			SqLiteDal dal = new SqLiteDal();
			dal.AddMixComponents(new IMixComponent[] { comp }, null);
			return comp;
		}

		public static IMixComponent EditMixComponent(IMixComponent comp)
		{
			string dir = Path.GetDirectoryName(comp.ImageName);
			if (!String.IsNullOrEmpty(dir))
			{
				// Copy the image file into our directory and replace its name with just the filename with no path
				if (!File.Exists(comp.ImageName) || dir != DalConfigurationManager.DataDirectory)
				{
					comp.ImageName = EnsureMixComponentImage(comp);
				}
			}

			SqLiteDal dal = new SqLiteDal();
			dal.EditMixComponent(comp);
			return comp;
		}
		
        private static string EnsureMixComponentImage(IMixComponent comp)
        {
            string filename = Path.GetFileName(comp.ImageName);
            // Generate a random ID to prepend to the image name so multiple components can re-use the same image filename
            string imageName = Utils.GenID(true, 5) + filename + ".png";
            string imagePath = Path.Combine(DalConfigurationManager.DataDirectory, imageName);

            // Ensure the image isn't already present in the data directory
            if (!File.Exists(imagePath))
            {
                if (File.Exists(comp.ImageName))
                {
                    File.Copy(comp.ImageName, imagePath);
                    comp.ImageName = imageName;
                }
                else
                {
                    //check default icons
                    string biglogo_resource = "resources/images/cocktails/components/" + comp.ImageName;
                    string logo_resource = String.Format("resources/images/cocktails/components/{0}_128.png", comp.ImageName);

                    if (WPFUtils.ResourceExists(Assembly.GetEntryAssembly(), biglogo_resource))
                    {
                        using (Stream sourceStream = Assembly.GetEntryAssembly().GetManifestResourceStream(biglogo_resource))
                        using (Stream destStream = File.Create(imagePath))
                        {
                            sourceStream.CopyTo(destStream);
                            comp.ImageName = imageName;
                        }
                    }
                    else if (WPFUtils.ResourceExists(Assembly.GetEntryAssembly(), logo_resource))
                    {
                        using (Stream sourceStream = System.Windows.Application.GetResourceStream(new Uri(String.Format("pack://application:,,,/{0}", logo_resource), UriKind.RelativeOrAbsolute)).Stream)
                        using (Stream destStream = File.Create(imagePath))
                        {
                            sourceStream.CopyTo(destStream);
                            comp.ImageName = imageName;
                        }
                    }
                }
            }

            return comp.ImageName;
        }

		public static void DeleteMixComponent(IMixComponent comp)
		{
			SqLiteDal dal = new SqLiteDal();
			if (File.Exists(comp.ImageName))
			{
				File.Delete(comp.ImageName);
			}
			else
			{
				string imagePath = Path.Combine(DalConfigurationManager.DataDirectory, comp.ImageName);
				if (File.Exists(imagePath))
				{
					File.Delete(imagePath);
				}
			}

			dal.DeleteMixComponent(comp);
		}
		#endregion

		/// <summary>
		/// Returns the sized "name_size.png" when it is found, otherwise "name.png", otherwise
		/// null. Relative names are tried against the working directory first and then the data
		/// directory.
		/// </summary>
		public static string GetMixComponentImageFilename(string imageBaseName, int size)
		{
			string dataDir = String.Format(String.Format("{0}_{1}.png", Path.GetFileName(imageBaseName), size));
			string sizedAbsolutePath = File.Exists(dataDir) ? dataDir : DalConfigurationManager.DataDirectory + '/' + dataDir;
			
			string biggerImage = imageBaseName + ".png";
			string biggerAbsolutePath = File.Exists(biggerImage) ? biggerImage : DalConfigurationManager.DataDirectory + '/' + biggerImage;
			
			if (File.Exists(sizedAbsolutePath))
			{
				return sizedAbsolutePath;
			}
			else if (File.Exists(biggerAbsolutePath))
			{
				return biggerAbsolutePath;
			}
			return null;
		}

		#region Mixed Drinks
		public static IMixedDrink AddMixedDrink(IMixedDrink drink)
		{
			drink.DrinkID = Utils.GenID(true);
			// Components must carry the new drink ID before saving so they are stored against this
			// drink.
			foreach(IMixedComponent comp in drink.Components)
			{
				comp.DrinkID = drink.DrinkID;
			}
			drink.ImageName = EnsureMixedDrinkImage(drink);

			SqLiteDal dal = new SqLiteDal();
			dal.AddMixedDrinks(new IMixedDrink[] { drink }, null);

			return drink;
		}

		public static IMixedDrink EditMixedDrink(IMixedDrink drink)
		{
			string dir = Path.GetDirectoryName(drink.ImageName);
			if (!String.IsNullOrEmpty(dir))
			{
				// Copy the image file into our directory and replace its name with just the filename with no path
				if (!File.Exists(drink.ImageName) || dir != DalConfigurationManager.DataDirectory)
				{
					drink.ImageName = EnsureMixedDrinkImage(drink);
				}
			}

			SqLiteDal dal = new SqLiteDal();
			dal.EditMixedDrink(drink, true);
			return drink;
		}
		
		private static string EnsureMixedDrinkImage(IMixedDrink drink)
		{
			string filename = Path.GetFileName(drink.ImageName);
			// Generate a random ID to prepend to the image name so multiple drinks can re-use the same image filename
			string imageName = Utils.GenID(true, 5) + filename;
			string internalImageName = String.Format("{0}_32.png", drink.ImageName);
			string imagePath = Path.Combine(DalConfigurationManager.DataDirectory, imageName);

			// Ensure the image isn't already present in the data directory
			if (!File.Exists(imagePath) && !WPFUtils.ResourceExists(Assembly.GetEntryAssembly(), "resources/images/" + internalImageName))
			{
				if (File.Exists(drink.ImageName))
				{
					File.Copy(drink.ImageName, imagePath);
				}
				else
				{
					// A bare name is resolved against the data directory; if that file is absent
					// too (no picture was chosen), the drink keeps its image name.
					string srcPath = Path.Combine(DalConfigurationManager.DataDirectory, drink.ImageName);
					if (!File.Exists(srcPath))
					{
						return drink.ImageName;
					}
					File.Copy(srcPath, imagePath);
				}
				drink.ImageName = imageName;
			}

			return drink.ImageName;
		}

		public static void DeleteMixedDrink(IMixedDrink drink)
		{
			SqLiteDal dal = new SqLiteDal();
			if (File.Exists(drink.ImageName))
			{
				File.Delete(drink.ImageName);
			}
			else
			{
				string imagePath = Path.Combine(DalConfigurationManager.DataDirectory, drink.ImageName);
				if (File.Exists(imagePath))
				{
					File.Delete(imagePath);
				}
			}

			dal.DeleteMixedDrink(drink);
		} 
		#endregion

		/// <summary>
		/// Only snapshot JPEGs under the snapshots folder are removed; files that can't be deleted
		/// are skipped.
		/// </summary>
		public static void ClearDataDirectory()
		{
			string snapshotsDir = Path.Combine(DalConfigurationManager.DataDirectory, "snapshots");
			if (!Directory.Exists(snapshotsDir))
			{
				return;
			}
			IEnumerable<string> files = Directory.EnumerateFiles(snapshotsDir, "*.jpg", SearchOption.AllDirectories);
			foreach (string f in files)
			{
				try
				{
					File.Delete(f);
				}
				catch (Exception)
				{ }
			}
		}

        public static IEnumerable<HtmlTemplate> GetHtmlTemplates()
        {
            List<HtmlTemplate> templates = new List<HtmlTemplate>();

            // Every zip in the templates folder with a template.xml manifest becomes one template;
            // packages that can't be read or parsed are skipped.
            string templateDir = Path.Combine(Galrador.WPF.WPFUtils.GetApplicationPath(), "templates");
            if(Directory.Exists(templateDir))
            {
                List<string> templateFiles = Directory.GetFiles(templateDir, "*.zip", SearchOption.TopDirectoryOnly).ToList();
                foreach(string templateFile in templateFiles)
                {
                    try
                    {
                        Dictionary<string, byte[]> contents = Galrador.WPF.WPFUtils.GetZipContents(templateFile);
                        byte[] manifestContents = null;
                        if (!contents.TryGetValue("template.xml", out manifestContents))
                        {
                            // Invalid template package
                            continue;
                        }

                        HtmlTemplate template = null;
                        using (MemoryStream ms = new MemoryStream(manifestContents))
                        {
                            XmlReader reader = XmlReader.Create(ms);
                            var xml = XElement.Load(reader);
                            template = xml.ToHtmlTemplate();
                            template.PackageName = Path.GetFileName(templateFile);
                        }

                        byte[] imageBytes = null;
                        // The preview image is optional and must be an entry in the same zip under
                        // the name given by the manifest.
                        if (!String.IsNullOrWhiteSpace(template.ImageName) && contents.TryGetValue(template.ImageName, out imageBytes))
                        {
                            template.Image = imageBytes;
                        }
                        if (template != null)
                        {
                            templates.Add(template);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return templates;
        }
    }
}
