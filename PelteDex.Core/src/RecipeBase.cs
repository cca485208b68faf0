/*
 * Models a recipe with its ingredients, categories, snapshots and pairings, and converts it to and
 * from XML. FromXElement rebuilds a recipe from a recipe element, filling optional children with
 * defaults and skipping child items that fail to parse. ToXElement writes the full form and
 * ToSummaryXElement a short one, and ToXmlDocument loads ToXElement's output into an XmlDocument.
 * The parameterless constructor supplies the defaults every other constructor and the parser start
 * from. Recipes compare by name ignoring case, with hash codes breaking ties.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using System.Xml;

using Galrador;

using PelteDex.Shared;

namespace PelteDex.Core {
	public class RecipeBase : IRecipe, IComparable<IRecipe>, IComparable, IPelteDexSerializable {
		#region IDbItem Members
		public virtual int RowIndex { get; set; }
		#endregion

		#region ISuppliedItem Members
		public virtual string ID { get; set; }
		/// <summary>
		/// Alias for ID, so setting ItemID replaces the recipe's identifier;
		/// SupplierBase.FromXElement uses this to build a recipe that carries only a referenced ID.
		/// </summary>
		public string ItemID { get { return ID; } set { ID = value; } }
		public PairingTypes ItemType { get { return PairingTypes.Recipe; } }

		public virtual string Name { get; set; }
		public virtual string Description { get; set; }
		#endregion

		#region IRecipe Members
		public virtual string Note { get; set; }
		public virtual int PrepTime { get; set; }
		public virtual string Directions { get; set; }

		public virtual IList<IAssignedRecipeCategory> Categories { get; set; }
		public virtual IList<ISnapshot> Snapshots { get; set; }

		/// <summary>
		/// The number of servings the recipe makes
		/// </summary>
		public virtual double Servings { get; set; }

		/// <summary>
		/// The recipe's rating on a scale of 1 to 5
		/// </summary>
		public virtual int Rating { get; set; }
		public virtual bool IsRated { get; set; }

		public virtual ITemperature Preheat { get; set; }

		public virtual IList<IIngredient> Ingredients { get; set; }
		public IList<IDbPairing> Pairings { get; set; }

		public virtual string Icon { get; set; }
		public virtual DateTime LastModified { get; set; }
		public virtual DateTime Created { get; set; }
		public virtual string Author { get; set; }
		#endregion

		#region Private Response Members
		/// <summary>
		/// Reads and writes Author; the Browsable attribute hides it from property grids.
		/// </summary>
		[Obsolete("User Author property instead")]
		[System.ComponentModel.Browsable(false) ]
		public virtual string Username { get { return Author; } set { Author = value; } }
		#endregion

		#region New Members
		public virtual IngredientSortingOptions IngredientSorting { get; set; }
		public virtual string Url { get; set; }
		#endregion

		/// <summary>
		/// A generated ID, empty strings, one serving, rating 3 with IsRated false, a new
		/// temperature, empty lists, the drumstick icon and both timestamps at the current local
		/// time.
		/// </summary>
		public RecipeBase ()
		{
			ID = Utils.GenID(true);
		  Name = string.Empty;
      Description = string.Empty;
			Note = string.Empty;
			PrepTime = 0;
			Directions = string.Empty;
			Categories = new List<IAssignedRecipeCategory>();
			Snapshots = new List<ISnapshot>();
			Servings = 1;
			Rating = 3;
			Preheat = new TemperatureBase();
			Ingredients = new List<IIngredient>();
			Icon = "drumstick";
			Created = DateTime.Now;
			LastModified = DateTime.Now;
			Author = string.Empty;
			IngredientSorting = IngredientSortingOptions.SortOrder;
			Url = string.Empty;
			IsRated = false;
			Pairings = new List<IDbPairing>();
		}

		/// <summary>
		/// Copies the scalar values and the Preheat reference, so both recipes share one
		/// temperature object; the lists are not copied and stay empty from the parameterless
		/// constructor.
		/// </summary>
		public RecipeBase(IRecipe recipe)
			: this()
		{
			ID = recipe.ID;
			Author = recipe.Author;
			Created = recipe.Created;
			Description = recipe.Description;
			Directions = recipe.Directions;
			Icon = recipe.Icon;
			IngredientSorting = recipe.IngredientSorting;
			IsRated = recipe.IsRated;
			LastModified = recipe.LastModified;
			Name = recipe.Name;
			Note = recipe.Note;
			Preheat = recipe.Preheat;
			PrepTime = recipe.PrepTime;
			Rating = recipe.Rating;
			RowIndex = recipe.RowIndex;
			Servings = recipe.Servings;
			Url = recipe.Url;
		}

		public RecipeBase( string id, string name, string description, string note, int prepTime, string directions, double servings, int rating, ITemperature preheat, string icon, DateTime created, DateTime lastModified, string author, IngredientSortingOptions sortMethod, string url, bool isRated )
		: this()
		{
			ID = id;
			Name = name;
			Description = description;
			Note = note;
			PrepTime = prepTime;
			Directions = directions;
			Servings = servings;
			Rating = rating;
			Preheat = preheat;
			Icon = icon;
			Created = created;
			LastModified = lastModified;
			Author = author;
			IngredientSorting = sortMethod;
			Url = url;
			IsRated = isRated;
		}

		/// <summary>
		/// Same as the ITemperature overload except that the preheat text goes through
		/// TemperatureBase.SafeParse; in both, the lists stay empty for the caller to fill.
		/// </summary>
		public RecipeBase( string id, string name, string description, string note, int prepTime, string directions, double servings, int rating, string preheatString, string icon, DateTime created, DateTime lastModified, string author, IngredientSortingOptions sortMethod, string url, bool isRated )
		: this()
		{
			ID = id;
			Name = name;
			Description = description;
			Note = note;
			PrepTime = prepTime;
			Directions = directions;
			Servings = servings;
			Preheat = TemperatureBase.SafeParse(preheatString);
			Rating = rating;
			Icon = icon;
			Created = created;
			LastModified = lastModified;
			Author = author;
			IngredientSorting = sortMethod;
			Url = url;
			IsRated = isRated;
		}

		#region IRecipe Members
		/// <summary>
		/// Case-insensitive substring match using the invariant culture, so "egg" matches an
		/// ingredient named "Eggplant". Each ingredient is cast to IngredientBase while looping,
		/// and an empty list gives false.
		/// </summary>
		public virtual bool HasIngredient(string ingredientName)
		{
			string name = ingredientName.ToLower(CultureInfo.InvariantCulture);
			foreach (IngredientBase i in Ingredients)
				if (i.Name.ToLower(CultureInfo.InvariantCulture).Contains(name))
					return true;
			return false;
		}
		#endregion

		#region Object Member Overrides
		public override string ToString()
		{
			return Name;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Ingredients, categories and Preheat are cloned, while snapshots and pairings are added
		/// as the same objects, so changes to those show in both recipes. RowIndex is not passed,
		/// so the copy keeps its default.
		/// </summary>
		public virtual IRecipe Clone()
		{
			IRecipe clone = new RecipeBase(ID, Name, Description, Note, PrepTime, Directions, Servings, Rating, Preheat.Clone(), Icon, Created, LastModified, Author, IngredientSorting, Url, IsRated);
			foreach (SnapshotBase s in Snapshots)
				clone.Snapshots.Add(s);
			foreach (IngredientBase i in Ingredients)
				clone.Ingredients.Add(i.Clone());
			foreach (IAssignedRecipeCategory c in Categories)
				clone.Categories.Add(c.Clone());
			foreach (IDbPairing p in Pairings)
				clone.Pairings.Add(p);
			return clone;
		}
		#endregion

		#region IPelteDexSerializable Members

		/// <summary>
		/// The id, name, description, note, directions, servings, rating, icon and preheat children
		/// must exist, because reading Value from a missing one throws. Any exception outside the
		/// per-item loops becomes PelteDexException.
		/// </summary>
		public static RecipeBase FromXElement(XElement element)
		{
			XElement ingsort;
			try {
				// For an optional child a temporary element with the default text is built, giving
				// preptime 0, lastmod the current UTC time in RFC 1123 form, user and url empty
				// and israted false. Servings and dates parse with the current culture.
				RecipeBase recipe = new RecipeBase() {
					ID = HtmlUtils.HtmlDecode(element.Element("id").Value),
					Name = HtmlUtils.HtmlDecode(element.Element("name").Value),
					Description = HtmlUtils.HtmlDecode(element.Element("description").Value).Trim(),
					Note = HtmlUtils.HtmlDecode(element.Element("note").Value),
					PrepTime = Convert.ToInt32((element.Element("preptime") ?? new XElement("preptime", "0")).Value),
					Directions = HtmlUtils.HtmlDecode(element.Element("directions").Value),
					Servings = Convert.ToDouble(element.Element("servings").Value),
					Rating = Convert.ToInt32(element.Element("rating").Value),
					Icon = HtmlUtils.HtmlDecode(element.Element("icon").Value),
					LastModified = DateTime.Parse((element.Element("lastmod") ?? new XElement("lastmod", DateTime.UtcNow.ToString("R"))).Value),
					Author = HtmlUtils.HtmlDecode((element.Element("user") ?? new XElement("user", string.Empty)).Value),
					Preheat = TemperatureBase.SafeParse(element.Element("preheat").Value),
					Url = HtmlUtils.HtmlDecode((element.Element("url") ?? new XElement("url", string.Empty)).Value),
					IsRated = Convert.ToBoolean((element.Element("israted") ?? new XElement("israted", "false")).Value),
				};
				// Kept in a local because the ingredient loop tests it too; when absent,
				// IngredientSorting keeps its SortOrder default. The parse ignores case.
				ingsort = element.Element("ingredientsorting");
				if (ingsort != null)
					recipe.IngredientSorting = (IngredientSortingOptions)Enum.Parse(typeof(IngredientSortingOptions), ingsort.Value, true);
				// Each snapshot, pairing, ingredient and category is parsed in its own try, so one
				// bad child is logged and skipped rather than rejecting the recipe.
				foreach (XElement item in (element.Element("snapshots") ?? new XElement("snapshots")).Elements("snapshot")) {
					try {
						recipe.Snapshots.Add(new SnapshotBase(item));
					} catch {
						Console.WriteLine("Invalid snapshot in {0}", recipe.Name);
					}
				}
				foreach (XElement item in (element.Element("pairings") ?? new XElement("pairings")).Elements("pairing")) {
					try {
						// Only Recipe and Wine pairings are kept; any other parsed type falls
						// through the switch and is dropped without a message.
						PairingTypes ptype = (PairingTypes)Enum.Parse(typeof(PairingTypes), item.Element("type").Value, true);
						string piid = item.Element("id").Value;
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
				foreach (XElement item in (element.Element("ingredients") ?? new XElement("ingredients")).Elements("ingredient")) {
					try {
						IngredientBase ingredient = new IngredientBase(item);
						// Without an ingredientsorting element, ingredients are numbered in file
						// order: three ingredients get SortOrder 0, 1 and 2, since Count is read
						// before each Add.
						if (ingsort == null)
							ingredient.SortOrder = recipe.Ingredients.Count;
						recipe.Ingredients.Add(ingredient);
					} catch {
						Console.WriteLine("Invalid ingredient in {0}", recipe.Name);
					}
				}

				XElement cats = element.Element("categories") ?? new XElement("categories");
				IEnumerable<XElement> catElements = cats.Elements("category");
				// Accepts either child category elements or, when there are none, the element's
				// text as a comma-separated list of names.
				if (catElements.Any()) {
			
					foreach (XElement item in catElements) {
						try {
							recipe.Categories.Add(new AssignedRecipeCategoryBase(new RecipeCategoryBase(item)));
						} catch {
							Console.WriteLine("Invalid category in {0}", recipe.Name);
						}
					}
				} else {
					// Empty entries are dropped and names are not trimmed: "Soup,,Dinner" gives
					// Soup and Dinner, while "Soup, Dinner" keeps the leading space. Each category
					// is selected and tied to this recipe's ID, and a missing categories element
					// yields none.
					string[] names = cats.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					IEnumerable<AssignedRecipeCategoryBase> assignedCats = (from n in names
						select new AssignedRecipeCategoryBase() {
							IsSelected = true,
							Name = HtmlUtils.HtmlDecode(n),
							RecipeID = recipe.ID,
						});
					recipe.Categories = new List<IAssignedRecipeCategory>(assignedCats.ToArray());
				}

				// Without a created element the recipe takes LastModified, which may itself be the
				// fallback current time.
				XElement created = element.Element("created");
				if (created == null) {
					recipe.Created = recipe.LastModified;
				} else {
					recipe.Created = Convert.ToDateTime(created.Value);
				}

				return recipe;
			} catch {
				throw new PelteDexException("Invalid recipe");
			}
		}

		/// <summary>
		/// Each item is exported in its own try, so one that fails, including one that is not of
		/// the cast type, is logged and left out; the result can hold fewer children than the
		/// lists.
		/// </summary>
		public virtual XElement ToXElement()
		{
			XElement ingredientElement = new XElement("ingredients");
			foreach (IIngredient i in Ingredients) {
				try {
					ingredientElement.Add(((IngredientBase)i).ToXElement());
				} catch (Exception ex) {
					Console.WriteLine("Error exporting ingredient {0}: {1}", i.Name, ex.Message);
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

			// Text fields are HTML-encoded to match FromXElement's decoding. Dates are written in
			// UTC with the RFC 1123 pattern, servings and rating with the current culture, preheat
			// as the text of the temperature's own element, and IngredientSorting and IsRated by
			// their ToString forms such as True.
			return new XElement("recipe",
				new XElement("id", HtmlUtils.HtmlEncode(ID.ToString())),
				new XElement("name", HtmlUtils.HtmlEncode(Name)),
				new XElement("description", HtmlUtils.HtmlEncode(Description)),
				new XElement("note", HtmlUtils.HtmlEncode(Note)),
				new XElement("preptime", HtmlUtils.HtmlEncode(PrepTime.ToString())),
				new XElement("directions", HtmlUtils.HtmlEncode(Directions)),
				new XElement("servings", HtmlUtils.HtmlEncode(Servings.ToString())),
				new XElement("rating", HtmlUtils.HtmlEncode(Rating.ToString())),
				new XElement("preheat", ((TemperatureBase)Preheat).ToXElement().ToString()),
				new XElement("icon", HtmlUtils.HtmlEncode(Icon)),
				new XElement("created", Created.ToUniversalTime().ToString("R")),
				new XElement("lastmod", LastModified.ToUniversalTime().ToString("R")),
				new XElement("user", HtmlUtils.HtmlEncode(Author)),
				new XElement("ingredientsorting", IngredientSorting),
				new XElement("url", HtmlUtils.HtmlEncode(Url)),
				new XElement("israted", IsRated),
				categoryElement,
				ingredientElement,
				snapshotElement,
				pairingElement);
		}

		/// <summary>
		/// Holds only id, name, icon, user and categories, so FromXElement cannot read it back.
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

		/// <summary>
		/// Overwrites this recipe's Author with the given name before serializing, and the change
		/// remains after the call.
		/// </summary>
		public virtual XmlDocument ToXmlDocument(string author)
		{
			Author = author;
			XmlDocument xmlDoc = new XmlDocument();
			XElement element = this.ToXElement();
			xmlDoc.Load(element.CreateReader());
			return xmlDoc;
		}
		#endregion

		#region  IComparable<IRecipe> Members
		/// <summary>
		/// Lowercases both names with the invariant culture, so "apple" sorts before "Banana"; a
		/// null or non-recipe argument returns 1. Equal names fall back to hash codes, and the
		/// typed overload below follows the same steps.
		/// </summary>
		public int CompareTo(object obj)
		{
			IRecipe other = obj as IRecipe;
			if (other == null)
				return 1;

			int ret = Name.ToLower(CultureInfo.InvariantCulture).CompareTo(other.Name.ToLower(CultureInfo.InvariantCulture));
			if (ret != 0)
				return ret;

			ret = this.GetHashCode().CompareTo(obj.GetHashCode());
			return ret;
		}

		public int CompareTo(IRecipe other)
		{
			if (other == null)
				return 1;

			int ret = Name.ToLower(CultureInfo.InvariantCulture).CompareTo(other.Name.ToLower(CultureInfo.InvariantCulture));
			if (ret != 0)
				return ret;

			ret = this.GetHashCode().CompareTo(other.GetHashCode());
			return ret;
		}
		#endregion
	}
}
