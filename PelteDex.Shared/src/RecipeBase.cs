/*
 * Holds a recipe and converts it to and from a "recipe" XML element. Ingredients live inside
 * Sections, and the Ingredients property flattens them. The parameterless constructor sets
 * defaults and one main section tied to a generated ID; the other constructors chain to it and
 * point that section at the ID they set. Clone copies the fields and clones the preheat, sections
 * and categories, while Duplicate builds on Clone and gives the copy a new ID. FromXElement fills
 * in defaults for optional elements and skips bad child items with a console message;
 * RecipePairing wraps a recipe for the pairing API.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Galrador;
using PelteDex.Core;
using PelteDex.Shared;

namespace PelteDex.Shared
{
	/// <summary>
	/// Defines the basic properties of a generic recipe.
	/// </summary>
	/// <seealso cref="System.IComparable{PelteDex.Shared.IRecipe}"/>
	public class RecipeBase: IRecipe, IPelteDexSerializable
	{
		/// <summary>
		/// Not written by ToXElement or read by FromXElement, so it is 0 after loading from XML.
		/// </summary>
		public virtual int RowIndex { get; set; }

		public virtual string  ID { get; set; }

		/// <summary>
		/// Another name for ID; setting either changes both.
		/// </summary>
		public string ItemID {
			get { return ID; }
			set { ID = value; }
		}

		public PairingTypes ItemType { get { return PairingTypes.Recipe; } }

		public virtual string Name { get; set; }

		public virtual string Description { get; set; }
		public virtual string Note { get; set; }

		public virtual int PrepTime { get; set; }

		public virtual string Directions { get; set; }

		public virtual IList<IAssignedRecipeCategory> Categories { get; set; }

		public virtual IList<string> CategoryNames
		{
			get
			{
				// A new list on each read, so changes to it do not reach Categories; null
				// Categories gives an empty list.
				return Categories == null
					? Enumerable.Empty<string>().ToList()
					: Categories.Select(c => c.Name).ToList();
			}
		}

		public virtual IList<ISnapshot> Snapshots { get; set; }

		public virtual double Servings { get; set; }

		public virtual int Rating { get; set; }
		public virtual bool IsRated { get; set; }
		public virtual bool IsFavorite { get; set; }

		public virtual ITemperature Preheat { get; set; }

		public virtual IList<IRecipeSection> Sections { get; set; }

		public virtual IList<IIngredient> Ingredients
		{
			// A flattened copy in section order; adding to it does not add an ingredient to the
			// recipe, and null Sections makes it throw.
			get { return this.Sections.SelectMany(s => s.Ingredients).ToList(); }
		}

		public IList<IDbPairing> Pairings { get; set; }

		public virtual string Icon { get; set; }

		public virtual DateTime LastModified { get; set; }
		public virtual DateTime Created { get; set; }

		public virtual string Author { get; set; }

        [Obsolete("User Author property instead")]
		public virtual string Username {
			// Reads and writes Author, so both names always show the same value.
			get { return Author; }
			set { Author = value; }
		}

		public virtual IngredientSortingOptions IngredientSorting { get; set; }

		public virtual string Url { get; set; }
		public virtual Allergens Allergens { get; set; }

		/// <summary>
		/// Default ctor which sets Name, Description, Note, Directions, and Author equal to
		/// the empty string, and PrepTime equal to zero. The ID will be set to a generated
		/// hexadecimal string. 1 serving is set by default.
		/// </summary>
		public RecipeBase()
		{
			// Set before the main section is created below, because that section takes this ID as
			// its RecipeID.
			this.ID = Utils.GenID(true);
			this.Name = String.Empty;
			this.Description = String.Empty;
			this.Note = String.Empty;
			this.PrepTime = 0;
			this.Directions = String.Empty;
			this.Categories = new List<IAssignedRecipeCategory>();
			this.Snapshots = new List<ISnapshot>();
			this.Servings = 1;
			// A default rating of 3 is paired with IsRated false to show that no user has rated
			// it.
			this.Rating = 3;
			this.Preheat = new TemperatureBase();
			this.Sections = new List<IRecipeSection>();
			// Every new recipe starts with one section whose name is looked up as the localized
			// "Main" string; FromXElement puts older ingredients there.
			this.Sections.Add(new RecipeSectionBase(this.ID, I18nUtils.GetString("Strings", "Main")));
			this.Icon = "carrot.png";
			// Set in local time here; ToXElement converts both dates to UTC when writing.
			this.Created = DateTime.Now;
			this.LastModified = DateTime.Now;
			this.Author = String.Empty;
			this.IngredientSorting = IngredientSortingOptions.Name;
            this.Url = String.Empty;
			this.IsRated = false;
			this.IsFavorite = false;
			this.Allergens = PelteDex.Shared.Allergens.None;
			this.Pairings = new List<IDbPairing>();
		}

		/// <summary>
		/// Constructs a new recipe from an IRecipe
		/// </summary>
		/// <param name="recipe">IRecipe source</param>
		public RecipeBase(IRecipe recipe): this()
		{
			this.ID = recipe.ID;
			// The main section was made with the generated ID in this(), so it must be pointed at
			// the copied ID.
			this.Sections[0].RecipeID = this.ID;
			this.Author = recipe.Author;
			this.Created = recipe.Created;
			this.Description = recipe.Description;
			this.Directions = recipe.Directions;
			this.Icon = recipe.Icon;
			this.IngredientSorting = recipe.IngredientSorting;
			this.IsRated = recipe.IsRated;
			this.IsFavorite = recipe.IsFavorite;
			this.LastModified = recipe.LastModified;
			this.Name = recipe.Name;
			this.Note = recipe.Note;
			// Sections, categories, snapshots and pairings are not copied: the new recipe has one
			// empty main section, and Preheat is assigned as it is rather than cloned as in Clone.
			this.Preheat = recipe.Preheat;
			this.PrepTime = recipe.PrepTime;
			this.Rating = recipe.Rating;
			this.Servings = recipe.Servings;
			this.Url = recipe.Url;
			this.Allergens = recipe.Allergens;
		}

		/// <summary>
		/// Constructs a new recipe with the given paramters for use as a programatic
		/// template.
		/// </summary>
		/// <param name="id">The ID of the recipe</param>
		/// <param name="name">The name of the recipe</param>
		/// <param name="prepTime">The time that the recipe takes to prepare in minutes</param>
		/// <param name="directions">The prepartion directions as a monoline string</param>
		/// <param name="servings">The number of servings the recipe makes</param>
		/// <param name="rating">The recipe's user defined rating</param>
		/// <param name="preheat">The temperature to which the oven should be preheated</param>
		/// <param name="icon">The recipe's icon</param>
		/// <param name="created">The date on which the recipe was created</param>
		/// <param name="lastModified">The date on which the recipe was last modified</param>
		/// <param name="author">The author of the recipe</param>
		/// <param name="sortMethod">The sorting method for the recipe's ingredients</param>
		/// <param name="url">The URL of the recipe's source</param>
		/// <param name="isRated">Is the Rating property set by the end user?</param>
		/// <param name="isFavorite">Is the recipe flagged as a favorite?</param>
		public RecipeBase(string id, string name, string description, string note, int prepTime,
			string directions, double servings, int rating,
			ITemperature preheat, string icon, DateTime created, DateTime lastModified,
			string author, IngredientSortingOptions sortMethod, string url, bool isRated, bool isFavorite, Allergens allergens):this()
		{
			this.ID = id;
			this.Sections[0].RecipeID = this.ID;
			this.Name = name;
			this.Description = description;
			this.Note = note;
			this.PrepTime = prepTime;
			this.Directions = directions;
			this.Servings = servings;
			this.Rating = rating;
			this.Preheat = preheat;
			this.Icon = icon;
			this.Created = created;
			this.LastModified = lastModified;
			this.Author = author;
			this.IngredientSorting = sortMethod;
			this.Url = url;
			this.IsRated = isRated;
			this.IsFavorite = isFavorite;
			this.Allergens = allergens;
		}

		/// <summary>
		/// Returns true if the current recipe contains an ingredient whose name
		/// matches ingredientName; otherwise returns false. Comparison is not case sensistive.
		/// </summary>
		/// <param name="ingredientName">The name of the ingredient to test for</param>
		/// <returns>True if the ingredient is found in the recipe; otherwise false.</returns>
		public virtual bool HasIngredient(string ingredientName)
		{
			// A substring match with both sides lowercased: "egg" finds "Eggplant". A null
			// ingredientName throws.
			var name = ingredientName.ToLowerInvariant();
			foreach (var section in this.Sections) {
				foreach (var i in section.Ingredients) {
					if (i.Name.ToLowerInvariant().Contains(name)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Duplicates the current recipe with a new recipe ID and section IDs.
		/// </summary>
		/// <returns>The new RecipeBase</returns>
		public IRecipe Duplicate()
		{
			var rcp = this.Clone();
			// Only the recipe gets a new ID here; each section gets its new IDs from its own
			// Duplicate call below.
			rcp.ID = Utils.GenID(true);
			var list = new List<IRecipeSection>();

			foreach (var s in rcp.Sections) {
				// Set before the section is duplicated, so the duplicate is made from a section
				// that already points at the new ID.
				s.RecipeID = rcp.ID;
				list.Add(s.Duplicate());
			}
			rcp.Sections = list;
			return rcp;
		}

		public override string ToString()
		{
			return this.Name;
		}

		public virtual IRecipe Clone() {
			// Keeps the same ID, so a clone stands for the same recipe; only Preheat is cloned
			// among the constructor arguments.
			var clone = new RecipeBase(this.ID, this.Name, this.Description, this.Note,
				this.PrepTime, this.Directions, this.Servings, this.Rating, this.Preheat.Clone(),
				this.Icon, this.Created, this.LastModified, this.Author, this.IngredientSorting, this.Url,
				this.IsRated, this.IsFavorite, this.Allergens);

			// Removes the main section the constructor added, so the copied sections replace it
			// rather than follow it.
			clone.Sections.Clear();
			foreach (var shot in this.Snapshots) {
                // Snapshots are added as the same objects, while sections and categories below are
                // cloned; Pairings stays the new empty list.
                clone.Snapshots.Add(shot);
			}

			foreach (var section in this.Sections) {
				clone.Sections.Add(section.Clone());
			}

			foreach (var cat in this.Categories) {
				clone.Categories.Add(cat.Clone());
			}

			return clone;
		}

		public static RecipeBase FromXElement(XElement element)
		{
			// Declared outside the try because the legacy ingredient loop reads it to decide on
			// sort order.
			XElement ingsort;
			try {
				// id, name, description, note, directions, servings, rating, icon and preheat must
				// be present, or reading Value throws and the recipe fails; the other fields fall
				// back to defaults, such as PrepTime 0 and LastModified now in UTC.
				RecipeBase recipe = new RecipeBase() {
					ID = HtmlUtils.HtmlDecode(element.Element("id").Value),
					Name = HtmlUtils.HtmlDecode(element.Element("name").Value),
					Description = HtmlUtils.HtmlDecode(element.Element("description").Value).Trim(),
					Note = HtmlUtils.HtmlDecode(element.Element("note").Value),
					PrepTime = Convert.ToInt32((element.Element("preptime") ?? new XElement("preptime", "0")).Value),
					Directions = HtmlUtils.HtmlDecode(element.Element("directions").Value),
					Servings = Convert.ToDouble(element.Element("servings").Value, CultureInfo.InvariantCulture),
					Rating = Convert.ToInt32(element.Element("rating").Value),
					Icon = HtmlUtils.HtmlDecode(element.Element("icon").Value),
					LastModified = DateTime.Parse((element.Element("lastmod") ?? new XElement("lastmod", DateTime.UtcNow.ToString("R"))).Value),
					Author = HtmlUtils.HtmlDecode((element.Element("user") ?? new XElement("user", string.Empty)).Value),
					Preheat = TemperatureBase.SafeParse(element.Element("preheat").Value),
					Url = HtmlUtils.HtmlDecode((element.Element("url") ?? new XElement("url", string.Empty)).Value),
					IsRated = Convert.ToBoolean((element.Element("israted") ?? new XElement("israted", "false")).Value),
					IsFavorite = Convert.ToBoolean((element.Element("isfavorite") ?? new XElement("isfavorite", "false")).Value),
					Allergens = (Allergens)Convert.ToInt32((element.Element("allergens") ?? new XElement("allergens", "0")).Value),
				};
				ingsort = element.Element("ingredientsorting");
				// Parsed ignoring case, so "name" and "Name" both match; when absent, the default
				// from the constructor stays.
				if (ingsort != null)
					recipe.IngredientSorting = (IngredientSortingOptions)Enum.Parse(typeof(IngredientSortingOptions), ingsort.Value, true);
				foreach (XElement item in (element.Element("snapshots") ?? new XElement("snapshots")).Elements("snapshot")) {
					// Each snapshot has its own try, so a bad one is logged and skipped while the
					// rest of the recipe still loads.
					try {
						var snapshot = new SnapshotBase(item);
						snapshot.RecipeID = recipe.ID;
						recipe.Snapshots.Add(snapshot);
					} catch {
						Console.WriteLine("Invalid snapshot in {0}", recipe.Name);
					}
				}
				foreach (XElement item in (element.Element("pairings") ?? new XElement("pairings")).Elements("pairing")) {
					try {
						PairingTypes ptype = (PairingTypes)Enum.Parse(typeof(PairingTypes), item.Element("type").Value, true);
						string piid = item.Element("id").Value;
						// Types other than Recipe and Wine parse but are silently left out.
						switch (ptype) {
							case PairingTypes.Recipe:
								recipe.Pairings.Add(new RecipePairing() { ItemID = piid });
								break;
							case PairingTypes.Wine:
								recipe.Pairings.Add(new WinePairing() { ItemID = piid });
								break;
						}
					} catch {
						Console.WriteLine("Invalid pairing in {0}", recipe.Name);
					}
				}

				// Sections hold the ingredients; a recipe written before sections existed has its
				// ingredients directly under the recipe, and they go into the main section.
				var sectionElements = (element.Element("sections") ?? new XElement("sections")).Elements("section");
				if (sectionElements.Any()) {
					// The default main section is removed only when the XML has sections; if every
					// section then fails, Sections stays empty.
					recipe.Sections.Clear();
					foreach (XElement item in sectionElements) {
						try {
							var section = new RecipeSectionBase(item);
							section.RecipeID = recipe.ID;
							recipe.Sections.Add(section);
						} catch {
							Console.WriteLine("Invalid section in {0}", recipe.Name);
						}
					}
				}
				// Throws when Sections is empty, and the outer catch turns that into "Invalid
				// recipe".
				var mainSection = recipe.Sections.First();
				foreach (XElement item in (element.Element("ingredients") ?? new XElement("ingredients")).Elements("ingredient")) {
					try {
						IngredientBase ingredient = new IngredientBase(item);
						// Without a saved sorting option, ingredients keep file order: the first
						// gets SortOrder 0, the next 1, and so on.
						if (ingsort == null)
							ingredient.SortOrder = mainSection.Ingredients.Count;
						ingredient.RecipeID = recipe.ID;
						ingredient.SectionID = mainSection.SectionID;
						mainSection.Ingredients.Add(ingredient);
					} catch {
						Console.WriteLine("Invalid ingredient in {0}", recipe.Name);
					}
				}

				XElement cats = element.Element("categories") ?? new XElement("categories");
				IEnumerable<XElement> catElements = cats.Elements("category");
				if (catElements.Any()) {
			
					foreach (XElement item in catElements) {
						try {
							recipe.Categories.Add(new AssignedRecipeCategoryBase(new RecipeCategoryBase(item)) { RecipeID = recipe.ID, IsSelected = true });
						} catch {
							Console.WriteLine("Invalid category in {0}", recipe.Name);
						}
					}
				} else if (cats.Value.Length > 0) {
					// Older files keep categories as comma-separated text: "Dessert,Quick" gives
					// two categories, and names are not trimmed, so "Dessert, Quick" gives "
					// Quick".
					string[] names = cats.Value.Split(',');
					IEnumerable<AssignedRecipeCategoryBase> assignedCats = (from n in names
						select new AssignedRecipeCategoryBase() {
							IsSelected = true,
							Name = HtmlUtils.HtmlDecode(n),
							RecipeID = recipe.ID,
						});
					recipe.Categories = new List<IAssignedRecipeCategory>(assignedCats.ToArray());
				}

				XElement created = element.Element("created");
				if (created == null) {
					// A file without a created date uses LastModified, which is already set above.
					recipe.Created = recipe.LastModified;
				} else {
					recipe.Created = Convert.ToDateTime(created.Value);
				}

				return recipe;
			} catch {
				// Any failure outside the per-item tries, such as a bad rating number or sorting
				// name, loses its details and becomes this exception with Code -1.
				throw new PelteDexException("Invalid recipe");
			}
		}

		public virtual XElement ToXElement()
		{
			// Each section, snapshot, category and pairing has its own try, so one that fails is
			// logged and left out while the rest are still written.
			XElement sectionElement = new XElement("sections");
			foreach (IRecipeSection s in Sections) {
				try {
					sectionElement.Add(((IPelteDexSerializable)s).ToXElement());
				} catch (Exception ex) {
					Console.WriteLine("Error exporting section {0}: {1}", s.Name, ex.Message);
				}
			}

			XElement snapshotElement = new XElement("snapshots");
			foreach (ISnapshot s in Snapshots) {
				try {
					snapshotElement.Add(((SnapshotBase)s).ToXElement(false));
				} catch (Exception ex) {
					Console.WriteLine("Error exporting snapshot: {0}", ex.Message);
				}
			}

			XElement categoryElement = new XElement("categories");
			foreach (IRecipeCategory c in Categories) {
				try {
					// Each category must be a RecipeCategoryBase; any other type fails the cast
					// and is logged and skipped.
					categoryElement.Add(((RecipeCategoryBase)c).ToXElement());
				} catch (Exception ex) {
					Console.WriteLine("Error exporting category: {0}", ex.Message);
				}
			}

			XElement pairingElement = new XElement("pairings");
			foreach (IDbPairing p in Pairings) {
				try {
					var pElem = new XElement("pairing",
						new XElement("id", p.ItemID),
						new XElement("type", p.ItemType));
					pairingElement.Add(pElem);
				} catch (Exception ex) {
					Console.WriteLine("Error exporting category: {0}", ex.Message);
				}
			}

			// Ingredients are written only inside their sections; preheat is the temperature's own
			// XML stored as text, which FromXElement hands to TemperatureBase.SafeParse.
			return new XElement("recipe",
				new XElement("id", HtmlUtils.HtmlEncode(ID.ToString())),
				new XElement("name", HtmlUtils.HtmlEncode(Name)),
				new XElement("description", HtmlUtils.HtmlEncode(Description)),
				new XElement("note", HtmlUtils.HtmlEncode(Note)),
				new XElement("preptime", HtmlUtils.HtmlEncode(PrepTime.ToString())),
				new XElement("directions", HtmlUtils.HtmlEncode(Directions)),
				new XElement("servings", HtmlUtils.HtmlEncode(Servings.ToString(CultureInfo.InvariantCulture))),
				new XElement("rating", HtmlUtils.HtmlEncode(Rating.ToString())),
				new XElement("preheat", ((IPelteDexSerializable)Preheat).ToXElement().ToString()),
				new XElement("icon", HtmlUtils.HtmlEncode(Icon)),
				new XElement("created", Created.ToUniversalTime().ToString("R")),
				new XElement("lastmod", LastModified.ToUniversalTime().ToString("R")),
				new XElement("user", HtmlUtils.HtmlEncode(Author)),
				new XElement("ingredientsorting", IngredientSorting),
				new XElement("url", HtmlUtils.HtmlEncode(Url)),
				new XElement("israted", IsRated),
				new XElement("isfavorite", IsFavorite),
				new XElement("allergens", (int)Allergens),
				categoryElement,
				sectionElement,
				snapshotElement,
				pairingElement);
		}

		/// <summary>
		/// Writes only id, name, icon, user and categories, so FromXElement cannot read this back
		/// as a full recipe and throws for the missing elements.
		/// </summary>
		public virtual XElement ToSummaryXElement() {
			XElement categoryElement = new XElement("categories");
			foreach (IRecipeCategory c in Categories) {
				try {
					categoryElement.Add(((IPelteDexSerializable)c).ToXElement());
				} catch (Exception ex) {
					Console.WriteLine("Error exporting category: {0}", ex.Message);
				}
			}

			return new XElement("recipe",
				new XElement("id", HtmlUtils.HtmlEncode(ID.ToString())),
				new XElement("name", HtmlUtils.HtmlEncode(Name)),
				new XElement("icon", HtmlUtils.HtmlEncode(Icon)),
				new XElement("user", HtmlUtils.HtmlEncode(Author)),
				categoryElement);
		}

		public virtual XmlDocument ToXmlDocument() {
			return ToXmlDocument(Author);
		}

		public virtual XmlDocument ToXmlDocument(string author)
		{
			// Changes Author on this recipe, not only in the output, and the change stays after
			// the call.
			Author = author;
			XmlDocument xmlDoc = new XmlDocument();
			XElement element = this.ToXElement();
			xmlDoc.Load(element.CreateReader());
			return xmlDoc;
		}

		public int CompareTo(object obj)
		{
			var recipe = obj as IRecipe;
			if (recipe == null) {return 1;}

			// Names are compared case-insensitively by lowercasing: "apple" comes before "Banana".
			var c = this.Name.ToLowerInvariant().CompareTo(recipe.Name.ToLowerInvariant());
			if (c != 0) { return c; }

			// Same-named recipes are ordered by hash code, so two different objects with the same
			// name usually do not compare as 0.
			c = this.GetHashCode().CompareTo(obj.GetHashCode());
			return c;
		}

		public int CompareTo(IRecipe other)
		{
			if (other == null) {return 1;}

			var c = this.Name.ToLowerInvariant().CompareTo(other.Name.ToLowerInvariant());
			if (c != 0) { return c; }

			c = this.GetHashCode().CompareTo(other.GetHashCode());
			return c;
		}
	} // End RecipeBase
}

namespace PelteDex.Core
{
	/// <summary>
	/// Concrete version of RecipeBase for internal use with the Pairing API.
	/// </summary>
	public class RecipePairing: RecipeBase, IDbPairing
	{
		public RecipePairing() {}
		public RecipePairing(IRecipe recipe): base(recipe) {}

		/// <summary>
		/// Declares its own alias of ID alongside the inherited ItemID; both read and write the
		/// same ID.
		/// </summary>
		public string ItemID {
			get { return this.ID; }
			set { this.ID = value; }
		}

		public IDbPairing Clone() {
			// The base clone holds cloned sections and categories; RecipePairing(item) copies only
			// the scalar fields, so the lists are taken over from the clone below.
			RecipeBase item = (RecipeBase)base.Clone();
			var pairing = new RecipePairing(item);
			pairing.Sections = item.Sections;
			pairing.Categories = item.Categories;
			pairing.Snapshots = item.Snapshots;
			// A new list holding the same pairing objects, so adding to either list does not
			// change the other.
			pairing.Pairings = new List<IDbPairing>(this.Pairings);
			return pairing;
		}
	}
}
