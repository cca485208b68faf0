/*
 * Models a wine with descriptive, cellar and dating fields plus lists of categories, suppliers,
 * pairings and images, and converts it to and from XML. WinePairing reuses the class as a pairing
 * entry. Every constructor runs the default constructor first, which fills in defaults and creates
 * empty lists, and the other constructors then overwrite fields. Clone deep-copies each list
 * element through that element's own Clone, while the protected copy constructor copies list
 * contents by reference. On read, every scalar field must be present, but the region and the four
 * lists are optional, and a bad entry in them is logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Galrador;
using PelteDex.Core;
using PelteDex.Shared;

namespace PelteDex.Shared
{
	public class WineBase: IWine, IPelteDexSerializable
	{
		public virtual int RowIndex { get; set; }

		public virtual string WineID { get; set; }

		/// <summary>
		/// ItemID and WineID are one value, so code that handles items generically can read the
		/// wine's ID.
		/// </summary>
		public string ItemID {
			get { return this.WineID; }
			set { this.WineID = value; }
		}

		/// <summary>
		/// Always Wine. SupplierBase.ToXElement uses this to name and tag the item it writes.
		/// </summary>
		public PairingTypes ItemType { get { return PairingTypes.Wine; } }

		public virtual string Name { get; set; }

		public virtual IList<ISupplier> Suppliers { get; set; }

		public virtual IList<IWineImage> Images { get; set; }

		public virtual string Style { get; set; }

		public virtual WineTypes Type { get; set; }

		public virtual IWineRegion Region { get; set; }

		public virtual string Country { get; set; }

		public virtual string HowToServe { get; set; }

		public virtual string Notes { get; set; }

		public virtual double BottleSize { get; set; }

		public virtual double BottleCost { get; set; }

		public virtual double StockQuantity { get; set; }

		public virtual IList<IAssignedRecipeCategory> Categories { get; set; }

		public virtual IList<IDbPairing> Pairings { get; set; }

		public virtual int Rating { get; set; }

		public virtual bool IsRated { get; set; }

		public virtual WineAttributes Attributes { get; set; }

		public virtual string BestWith { get; set; }

		public virtual DateTime DrinkFrom { get; set; }

		public virtual DateTime DrinkTo { get; set; }

		public virtual DateTime Vintage { get; set; }

		public virtual double Servings { get; set; }

		public virtual WineTemperature Temperature { get; set; }

		public virtual string Icon { get; set; }

		public virtual DateTime LastModified { get; set; }

		public virtual DateTime Created { get; set; }

		public virtual string Url { get; set; }

		public WineBase()
		{
			// New wines get a fresh ID and a 750 bottle size, with a rating of 3, one serving and
			// one bottle in stock. All date fields start at the current local time. Region is not
			// set here, so it starts null.
			this.WineID = Utils.GenID(true);
			this.Name = String.Empty;
			this.Attributes = WineAttributes.None;
			this.BestWith = String.Empty;
			this.BottleCost = 0.0;
			this.BottleSize = 750;
			this.Categories = new List<IAssignedRecipeCategory>();
			this.Images = new List<IWineImage>();
			this.Country = String.Empty;
			this.DrinkFrom = DateTime.Now;
			this.DrinkTo = DateTime.Now;
			this.HowToServe = String.Empty;
			this.Icon = "wine.png";
			this.IsRated = false;
			this.Rating = 3;
			this.LastModified = DateTime.Now;
			this.Created = DateTime.Now;
			this.Notes = String.Empty;
			this.Pairings = new List<IDbPairing>();
			this.Suppliers = new List<ISupplier>();
			this.Servings = 1;
			this.StockQuantity = 1;
			this.Temperature = WineTemperature.Any;
			this.Type = WineTypes.Unspecified;
			this.Style = String.Empty;
			this.Url = String.Empty;
			this.Vintage = DateTime.Now;
		}

		/// <summary>
		/// After this() runs, Categories, Images and Suppliers are replaced with new empty lists.
		/// Pairings keeps the empty list this() created. All four lists therefore start empty for
		/// Clone to fill.
		/// </summary>
		public WineBase(string wineId, string name, WineAttributes attributes, string bestWith, double bottleSize,
			double bottleCost, double quantity, DateTime drinkFrom, DateTime drinkTo, DateTime vintage, string howToServe,
			double servings, int rating, WineTemperature temperature, string icon, DateTime created, DateTime lastModified,
			string notes, IWineRegion region, string country, string style, string url, bool isRated,
			WineTypes type):this()
		{
			this.WineID = wineId;
			this.Name = name;
			this.Attributes = attributes;
			this.BestWith = bestWith;
			this.BottleCost = bottleCost;
			this.BottleSize = bottleSize;
			this.Categories = new List<IAssignedRecipeCategory>();
			this.Images = new List<IWineImage>();
			this.Country = country;
			this.DrinkFrom = drinkFrom;
			this.DrinkTo = drinkTo;
			this.Vintage = vintage;
			this.HowToServe = howToServe;
			this.Icon = icon;
			this.IsRated = isRated;
			this.Rating = rating;
			this.Region = region;
			this.Servings = servings;
			this.LastModified = lastModified;
			this.Created = created;
			this.Notes = notes;
			this.StockQuantity = quantity;
			this.Suppliers = new List<ISupplier>();
			this.Temperature = temperature;
			this.Style = style;
			this.Url = url;
			this.Type = type;
		}

		/// <summary>
		/// Each list is copied into a new list of the same references, so the source's lists must
		/// not be null. Changing membership in either list later does not affect the other, but the
		/// elements and Region are shared.
		/// </summary>
		protected WineBase(IWine wine): this()
		{
			this.WineID = wine.WineID;
			this.Name = wine.Name;
			this.Attributes = wine.Attributes;
			this.BestWith = wine.BestWith;
			this.BottleCost = wine.BottleCost;
			this.BottleSize = wine.BottleSize;
			this.Country = wine.Country;
			this.Categories = new List<IAssignedRecipeCategory>(wine.Categories);
			this.Suppliers = new List<ISupplier>(wine.Suppliers);
			this.Images = new List<IWineImage>(wine.Images);
			this.Pairings = new List<IDbPairing>(wine.Pairings);
			this.DrinkFrom = wine.DrinkFrom;
			this.DrinkTo = wine.DrinkTo;
			this.Vintage = wine.Vintage;
			this.HowToServe = wine.HowToServe;
			this.Icon = wine.Icon;
			this.IsRated = wine.IsRated;
			this.Rating = wine.Rating;
			this.Servings = wine.Servings;
			this.LastModified = wine.LastModified;
			this.Created = wine.Created;
			this.Notes = wine.Notes;
			this.Region = wine.Region;
			this.StockQuantity = wine.StockQuantity;
			this.Temperature = wine.Temperature;
			this.Style = wine.Style;
			this.Url = wine.Url;
			this.Type = wine.Type;
		}

		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// The constructor leaves all four lists empty, and each element is then added through its
		/// own Clone, so the copy shares no list elements with the original. Region is passed as a
		/// reference and stays shared.
		/// </summary>
		public virtual IWine Clone() {
			var clone = new WineBase(this.WineID, this.Name, this.Attributes, this.BestWith,
				this.BottleSize, this.BottleCost, this.StockQuantity, this.DrinkFrom,
				this.DrinkTo, this.Vintage, this.HowToServe, this.Servings, this.Rating,
				this.Temperature, this.Icon, this.Created, this.LastModified, this.Notes,
				this.Region, this.Country, this.Style, this.Url, this.IsRated, this.Type);

			foreach (var cat in this.Categories) { clone.Categories.Add(cat.Clone()); }
			foreach (var supp in this.Suppliers) { clone.Suppliers.Add(supp.Clone()); }
			foreach (var dish in this.Pairings) { clone.Pairings.Add(dish.Clone()); }
			foreach (var image in this.Images) { clone.Images.Add((IWineImage)image.Clone()); }

			return clone;
		}

		/// <summary>
		/// Deserialise to new instance.
		/// </summary>
		public static WineBase FromXElement(XElement element)
		{
			// Each scalar child is required, and any missing or unparsable value ends in
			// PelteDexException("Invalid wine"). Bottle size, cost and stock quantity are parsed
			// with the invariant culture. Servings uses the current culture, matching how
			// ToXElement writes it. Attributes and Temperature are read as integers, and Type is
			// read as a case-insensitive enum name.
			try
			{
				WineBase wine = new WineBase
				{
					WineID = HtmlUtils.HtmlDecode(element.Element("id").Value),
					Name = HtmlUtils.HtmlDecode(element.Element("name").Value),
					Attributes = (WineAttributes)Convert.ToInt32(element.Element("attributes").Value),
					BestWith = HtmlUtils.HtmlDecode(element.Element("bestwith").Value),
					BottleSize = Convert.ToDouble(element.Element("bottlesize").Value, CultureInfo.InvariantCulture),
					BottleCost = Convert.ToDouble(element.Element("bottlecost").Value, CultureInfo.InvariantCulture),
					Country = HtmlUtils.HtmlDecode(element.Element("country").Value),
					DrinkFrom = Convert.ToDateTime(element.Element("drinkfrom").Value),
					DrinkTo = Convert.ToDateTime(element.Element("drinkto").Value),
					Vintage = Convert.ToDateTime(element.Element("vintage").Value),
					HowToServe = HtmlUtils.HtmlDecode(element.Element("howtoserve").Value),
					Icon = HtmlUtils.HtmlDecode(element.Element("icon").Value),
					IsRated = Convert.ToBoolean(element.Element("israted").Value),
					Rating = Int32.Parse(element.Element("rating").Value),
					Servings = Convert.ToDouble(element.Element("servings").Value),
					LastModified = DateTime.Parse(element.Element("lastmod").Value),
					Created = DateTime.Parse(element.Element("created").Value),
					Notes = HtmlUtils.HtmlDecode(element.Element("notes").Value),
					StockQuantity = Convert.ToDouble(element.Element("stockquantity").Value, CultureInfo.InvariantCulture),
					Temperature = (WineTemperature)Convert.ToInt32(element.Element("temperature").Value),
					Style = HtmlUtils.HtmlDecode(element.Element("style").Value),
					Type = (WineTypes)Enum.Parse(typeof(WineTypes), element.Element("type").Value, true),
					Url = HtmlUtils.HtmlDecode(element.Element("url").Value)
				};

				// A null Region is written as an empty region element. HasElements is false for
				// that element, so Region stays null on read.
				var region = element.Element("region");
				if (region != null && region.HasElements)
					wine.Region = WineRegionBase.FromXElement(region);

				var categories = element.Element("categories") ?? new XElement("categories");
				var catelements = categories.Elements("category");
				if (catelements.Any())
					foreach (XElement cat in catelements)
					{
						try
						{
							// Each category element is parsed as a RecipeCategoryBase and wrapped
							// as an assigned category. A category that throws is logged and
							// skipped.
							wine.Categories.Add(new AssignedRecipeCategoryBase((new RecipeCategoryBase(cat))));
						}
						catch
						{
							Console.WriteLine("Invalid category in {0}", wine.Name);
						}
					}

				var suppliers = element.Element("suppliers") ?? new XElement("suppliers");
				var subelements = suppliers.Elements("supplier");
				if (subelements.Any())
					foreach (XElement sup in subelements)
					{
						try
						{
							// Suppliers reuse SupplierBase.FromXElement. Its PelteDexException is
							// caught here, so one bad supplier does not fail the whole wine.
							wine.Suppliers.Add(SupplierBase.FromXElement(sup));
						}
						catch
						{
							Console.WriteLine("Invalid supplier in {0}", wine.Name);
						}
					}

				var pairings = element.Element("pairings") ?? new XElement("pairings");
				foreach (XElement pair in pairings.Elements("pairing"))
				{
					try
					{
						// Pairings store their ID in an id child, unlike the itemid child used in
						// supplier items. Types other than Recipe and Wine fall through the switch
						// and are ignored.
						PairingTypes _type = (PairingTypes)Enum.Parse(typeof(PairingTypes), pair.Element("type").Value, true);
						string _id = pair.Element("id").Value;
						switch (_type)
						{
							case PairingTypes.Recipe:
								wine.Pairings.Add(new RecipePairing { ItemID = _id });
								break;

							case PairingTypes.Wine:
								wine.Pairings.Add(new WinePairing() { ItemID = _id });
								break;
						}
					}
					catch
					{
						Console.WriteLine("Invalid pairing in {0}", wine.Name);
					}
				}

				var images = element.Element("images") ?? new XElement("images");
				var imageelements = images.Elements("wineimage");
				if (imageelements.Any())
					foreach (XElement z in imageelements)
					{
						try
						{
							// An image that fails to parse is logged and skipped, and the
							// remaining images still load.
							wine.Images.Add(new WineImageBase(z));
						}
						catch
						{
							Console.WriteLine("Invalid category in {0}", wine.Name);
						}
					}

				return wine;
			}
			catch
			{
				// Failures inside the list loops are caught there. This catch sees only failures
				// in the scalar fields, in the region, or in reading the list containers.
				throw new PelteDexException("Invalid wine");
			}
		}

		/// <summary>
		/// Each list is exported element by element, and an element that throws, including on a
		/// failed cast, is logged and left out. The wine itself is still written.
		/// </summary>
		public virtual XElement ToXElement()
		{
			XElement _categories = new XElement("categories");
			foreach (var cat in Categories)
			{
				try
				{
					// Categories, suppliers and the region must implement IPelteDexSerializable.
					// Otherwise the cast throws and that entry is dropped.
					_categories.Add(((IPelteDexSerializable)cat).ToXElement());
				}
				catch (Exception e) { Console.WriteLine("Error exporting category: {0}", e.Message); }
			}

			XElement _suppliers = new XElement("suppliers");
			foreach (var sup in Suppliers)
			{
				try
				{
					_suppliers.Add(((IPelteDexSerializable)sup).ToXElement());
				}
				catch (Exception e) { Console.WriteLine("Error exporting supplier: {0}", e.Message); }
			}

			XElement _pairings = new XElement("pairings");
			foreach (var rec in Pairings)
			{
				try
				{
					_pairings.Add(new XElement("pairing",
						new XElement("id", rec.ItemID),
						new XElement("type", rec.ItemType)));
				}
				catch (Exception e) { Console.WriteLine("Error exporting pairing: {0}", e.Message); }
			}

			XElement _images = new XElement("images");
			foreach (var img in Images)
			{
				try
				{
					// Images must be WineImageBase instances to be exported. Any other IWineImage
					// fails the cast and is skipped.
					_images.Add(((WineImageBase)img).ToXElement(true));
				}
				catch (Exception e) { Console.WriteLine("Error exporting image: {0}", e.Message); }
			}

			// Numbers and enums are written in forms FromXElement parses back: attributes and
			// temperature as integers, type as its name, and dates as UTC in the RFC 1123 "R"
			// pattern.
			XElement _element = new XElement("wine",
					new XElement("id", HtmlUtils.HtmlEncode(WineID.ToString())),
					new XElement("name", HtmlUtils.HtmlEncode(Name)),
					new XElement("attributes", (int)Attributes),
					new XElement("bestwith", HtmlUtils.HtmlEncode(BestWith)),
					new XElement("bottlesize", BottleSize),
					new XElement("bottlecost", BottleCost),
					new XElement("country", HtmlUtils.HtmlEncode(Country)),
					new XElement("drinkfrom", DrinkFrom.ToUniversalTime().ToString("R")),
					new XElement("drinkto", DrinkTo.ToUniversalTime().ToString("R")),
					new XElement("vintage", Vintage.ToUniversalTime().ToString("R")),
					new XElement("howtoserve", HtmlUtils.HtmlEncode(HowToServe)),
					new XElement("icon", HtmlUtils.HtmlEncode(Icon)),
					new XElement("israted", IsRated),
					new XElement("rating", HtmlUtils.HtmlEncode(Rating.ToString())),
					new XElement("servings", HtmlUtils.HtmlEncode(Servings.ToString())),
					new XElement("created", Created.ToUniversalTime().ToString("R")),
					new XElement("lastmod", LastModified.ToUniversalTime().ToString("R")),
					new XElement("notes", HtmlUtils.HtmlEncode(Notes)),
					new XElement("stockquantity", StockQuantity),
					new XElement("temperature", (int)Temperature),
					new XElement("style", HtmlUtils.HtmlEncode(Style)),
					new XElement("type", HtmlUtils.HtmlEncode(Type.ToString())),
					new XElement("url", HtmlUtils.HtmlEncode(Url)),
					_categories,
					_suppliers,
					_pairings,
					_images);

			// Writes an empty region rather than omitting it, which FromXElement reads back as a
			// null Region.
			if (Region == null)
				_element.Add(new XElement("region", String.Empty));
			else
				_element.Add(new XElement("region", ((IPelteDexSerializable)Region).ToXElement()));

			return _element;
		}

		/// <summary>
		/// Orders by name, ignoring case. Any object that is not an IWine, including null, returns
		/// 1. Equal names fall back to hash codes, so the result is 0 only when both the names and
		/// the hash codes match.
		/// </summary>
		public int CompareTo(object obj)
		{
			var recipe = obj as IWine;
			if (recipe == null) {return 1;}

			var c = this.Name.ToLowerInvariant().CompareTo(recipe.Name.ToLowerInvariant());
			if (c != 0) { return c; }

			c = this.GetHashCode().CompareTo(obj.GetHashCode());
			return c;
		}

		/// <summary>
		/// Same ordering as the object overload. A null argument returns 1.
		/// </summary>
		public int CompareTo(IWine other)
		{
			if (other == null) {return 1;}

			var c = this.Name.ToLowerInvariant().CompareTo(other.Name.ToLowerInvariant());
			if (c != 0) { return c; }

			c = this.GetHashCode().CompareTo(other.GetHashCode());
			return c;
		}
	} // End WineBase
}

namespace PelteDex.Core
{
	/// <summary>
	/// Concrete version of WineBase for internal use with the Pairing API.
	/// </summary>
	public class WinePairing: WineBase, IDbPairing
	{
		public WinePairing() {}
		/// <summary>
		/// Wraps an existing wine through the copying constructor, sharing its list elements and
		/// Region.
		/// </summary>
		public WinePairing(IWine wine): base(wine) {}

		/// <summary>
		/// Reads and writes the same WineID as the ItemID inherited from WineBase.
		/// </summary>
		public string ItemID {
			get { return this.WineID; }
			set { this.WineID = value; }
		}

		/// <summary>
		/// WineBase.Clone first builds a deep copy, then the copying constructor moves that copy's
		/// fields into a WinePairing. The result holds freshly cloned list elements, and the
		/// intermediate WineBase is discarded.
		/// </summary>
		public IDbPairing Clone() {
			IWine item = base.Clone();
			return new WinePairing(item);
		}
	}
}
