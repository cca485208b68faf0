/*
 * Makes a recipe observable: each property override stores into RecipeBase and then raises
 * PropertyChanged, and the categories, snapshots, sections and pairings are held in
 * ObservableCollections so bound lists see additions. Recipes come in through the copy
 * constructor, which converts sections, snapshots and pairings into their observable types. They
 * also come from the XML loaders, which either parse a full recipe and copy it or build a light
 * summary with only ID, name, icon, author and categories. Clone builds a new instance from the
 * scalar values and then copies each collection item by item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using PelteDex.Core;
using PelteDex.Shared;
using Galrador;

namespace PelteDex
{
    public class ObservableRecipe : RecipeBase, INotifyPropertyChanged
    {
        #region yucky hacks
        public delegate void IngredientAddedDelegate(object sender, IIngredient ingredient);
        public event IngredientAddedDelegate IngredientAdded;
        #endregion

        public override int RowIndex
        {
            get { return base.RowIndex; }
            set
            {
                base.RowIndex = value;
                OnPropertyChanged("RowIndex");
            }
        }

        public override string ID
        {
            get { return base.ID; }
            set
            {
                base.ID = value;
                OnPropertyChanged("ID");
            }
        }

        public override string Name
        {
            get { return base.Name; }
            set
            {
                base.Name = value;
                OnPropertyChanged("Name");
            }
        }

        public override string Description
        {
            get { return base.Description; }
            set
            {
                base.Description = value;
                OnPropertyChanged("Description");
            }
        }

        public override string Note
        {
            get { return base.Note; }
            set
            {
                base.Note = value;
                OnPropertyChanged("Note");
            }
        }

        public override int PrepTime
        {
            get { return base.PrepTime; }
            set
            {
                base.PrepTime = value;
                OnPropertyChanged("PrepTime");
            }
        }

        public override string Directions
        {
            get { return base.Directions; }
            set
            {
                base.Directions = value;
                OnPropertyChanged("Directions");
            }
        }

        public override System.Collections.Generic.IList<IAssignedRecipeCategory> Categories
        {
            get { return base.Categories; }
            set
            {
                base.Categories = value;
                OnPropertyChanged("Categories");
            }
        }

        public override IList<ISnapshot> Snapshots
        {
            get { return base.Snapshots; }
            set
            {
                base.Snapshots = value;
                OnPropertyChanged("Snapshots");
            }
        }

        public override double Servings
        {
            get { return base.Servings; }
            set
            {
                base.Servings = value;
                OnPropertyChanged("Servings");
            }
        }

        public override int Rating
        {
            get { return base.Rating; }
            set
            {
                base.Rating = value;
                OnPropertyChanged("Rating");
            }
        }

        public override bool IsRated
        {
            get { return base.IsRated; }
            set
            {
                base.IsRated = value;
                OnPropertyChanged("IsRated");
            }
        }

        public override ITemperature Preheat
        {
            get { return base.Preheat; }
            set
            {
                base.Preheat = value;
                OnPropertyChanged("Preheat");
            }
        }

        public override IList<IRecipeSection> Sections
        {
            get { return base.Sections; }
            set
            {
                base.Sections = value;
                OnPropertyChanged("Sections");
            }
        }

        public override string Icon
        {
            get { return base.Icon; }
            set
            {
                base.Icon = value;
                OnPropertyChanged("Icon");
            }
        }

        public override DateTime Created
        {
            get { return base.Created; }
            set
            {
                base.Created = value;
                OnPropertyChanged("Created");
            }
        }

        public override DateTime LastModified
        {
            get { return base.LastModified; }
            set
            {
                base.LastModified = value;
                OnPropertyChanged("LastModified");
            }
        }

        public override string Author
        {
            get { return base.Author; }
            set
            {
                base.Author = value;
                // Both names are raised so that bindings on Author or on the obsolete Username
                // refresh whichever of the two setters is called.
                OnPropertyChanged("Username");
                OnPropertyChanged("Author");
            }
        }

        [Obsolete("User Author property instead")]
        public override string Username
        {
            get { return base.Username; }
            set
            {
                base.Username = value;
                OnPropertyChanged("Username");
                OnPropertyChanged("Author");
            }
        }

        public override IngredientSortingOptions IngredientSorting
        {
            get { return base.IngredientSorting; }
            set
            {
                base.IngredientSorting = value;
                OnPropertyChanged("IngredientSorting");
            }
        }

        public override string Url
        {
            get { return base.Url; }
            set
            {
                base.Url = value;
                OnPropertyChanged("Url");
            }
        }

        public override Allergens Allergens
        {
            get { return base.Allergens; }
            set
            {
                base.Allergens = value;
                OnPropertyChanged("Allergens");
            }
        }

        public ObservableRecipe()
        {
            // Every collection is replaced by an observable one so bound lists track changes;
            // Sections keeps whatever the base constructor put there, falling back to an empty
            // array when that is null.
            Categories = new ObservableCollection<IAssignedRecipeCategory>();
            Snapshots = new ObservableCollection<ISnapshot>();
            Sections = new ObservableCollection<IRecipeSection>(Sections ?? new IRecipeSection[] {});
            Pairings = new ObservableCollection<IDbPairing>();
        }

        /// <summary>
        /// Runs the default constructor first so the four observable collections exist before items
        /// are copied in; the scalar assignments below go through the overridden setters, which
        /// notify but have no listeners yet.
        /// </summary>
        public ObservableRecipe(IRecipe recipe) : this()
        {
            foreach (var category in recipe.Categories)
                Categories.Add(category);

            // Drops any sections left from construction so the list ends up with exactly the
            // source's sections.
            Sections.Clear();

            foreach (var section in recipe.Sections)
                Sections.Add(new ObservableRecipeSection(section));

            foreach (var snapshot in recipe.Snapshots)
                Snapshots.Add(new ObservableSnapshot(snapshot));

            foreach (var pair in recipe.Pairings)
            {
                // Only beverage and recipe pairings are copied; a pairing with any other ItemType
                // is skipped.
                switch (pair.ItemType)
                {
                    case PairingTypes.Wine:
                        Pairings.Add(new ObservableWinePairing(pair));
                        break;

                    case PairingTypes.Recipe:
                        Pairings.Add(new ObservableRecipePairing(pair));
                        break;
                }
            }

            this.Description = recipe.Description;
            this.PrepTime = recipe.PrepTime;

            // The source's Preheat must be non-null because Clone is called on it directly; the
            // wrapper then holds the clone and not the source's object.
            var preheat = recipe.Preheat.Clone();
            this.Preheat = new ObservableTemperature(preheat);
            this.Directions = recipe.Directions;
            this.Icon = recipe.Icon;
            this.ID = recipe.ID;
            this.Created = recipe.Created;
            this.LastModified = recipe.LastModified;
            this.Name = recipe.Name;
            this.Note = recipe.Note;
            this.Rating = recipe.Rating;
            this.Servings = recipe.Servings;
            this.Author = recipe.Author;
            this.IngredientSorting = recipe.IngredientSorting;
            this.Url = recipe.Url;
            this.IsRated = recipe.IsRated;
            this.IsFavorite = recipe.IsFavorite;
            this.Allergens = recipe.Allergens;
        }

        public ObservableRecipe(string id, string name, string description, string note, int prepTime,
            string directions, double servings, int rating, ITemperature preheat, string icon, DateTime created,
            DateTime lastModified, string author, IngredientSortingOptions sortMethod, string url, bool israted,
            bool isFavorite, Allergens allergens)
            : base(
                id, name, description, note, prepTime, directions, servings, rating, preheat, icon, created, lastModified,
                author, sortMethod, url, israted, isFavorite, allergens)
        {
            // Same collection setup as the default constructor, done after the base constructor
            // has stored the scalar values.
            Categories = new ObservableCollection<IAssignedRecipeCategory>();
            Snapshots = new ObservableCollection<ISnapshot>();
            Sections = new ObservableCollection<IRecipeSection>(Sections ?? new IRecipeSection[] {});
            Pairings = new ObservableCollection<IDbPairing>();
        }

        public static ObservableRecipe FromXElement(XElement element)
        {
            // Any failure while parsing or copying is replaced by a PelteDexException with the
            // message "Invalid recipe", so callers get one exception type but lose the original
            // cause.
            try
            {
                var oldRecipe = element.ToRecipe();
                var recipe = new ObservableRecipe(oldRecipe);
                return recipe;
            }
            catch
            {
                throw new PelteDexException("Invalid recipe");
            }
        }

        public static ObservableRecipe FromXElementSummary(XElement element)
        {
            // Reads only the summary fields, and each of id, name, icon and user must be present,
            // because Element returns null for a missing child and Value is then read on it.
            // Values are HTML-decoded, so "Fish &amp; Chips" becomes "Fish & Chips".
            var recipe = new ObservableRecipe
                             {
                                 ID = HtmlUtils.HtmlDecode(element.Element("id").Value),
                                 Name = HtmlUtils.HtmlDecode(element.Element("name").Value),
                                 Icon = HtmlUtils.HtmlDecode(element.Element("icon").Value),
                                 Author = HtmlUtils.HtmlDecode(element.Element("user").Value)
                             };

            // A missing categories element is treated as an empty one, which sends the code down
            // the comma-separated branch.
            var xCategories = element.Element("categories") ?? new XElement("categories");
            // Two summary formats are accepted: child category elements, or plain comma-separated
            // text inside categories.
            if (xCategories.Elements().Any())
            {
                // Only children named category are parsed, and children with other names are
                // ignored.
                foreach (var xCat in xCategories.Elements("category"))
                {
                    // A bad category is logged to the console and skipped, so one malformed entry
                    // does not stop the rest of the summary from loading.
                    try
                    {
                        var cat = ObservableRecipeCategory.FromXElement(xCat);
                        recipe.Categories.Add(new ObservableAssignedRecipeCategory(cat));
                    }
                    catch
                    {
                        Console.WriteLine("Invalid category in {0}", recipe.Name);
                    }
                }
            }
            else
            {
                // For the text "Soup,Vegan" this yields two assigned categories named Soup and
                // Vegan, each marked selected and tied to the recipe's ID, which was already set
                // above. The query is lazy and runs once in the foreach below.
                var cats = from c in xCategories.Value.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries)
                           select new ObservableAssignedRecipeCategory
                                      {
                                          Name = HtmlUtils.HtmlDecode(c),
                                          IsSelected = true,
                                          RecipeID = recipe.ID
                                      };

                foreach (var cat in cats)
                    recipe.Categories.Add(cat);
            }

            return recipe;
        }

        public static ObservableRecipe FromXDocument(XDocument doc)
        {
            // Uses the document's root element, so the root must itself be the recipe element.
            return FromXElement(doc.Root);
        }

        public override bool HasIngredient(string ingredientName)
        {
            // Both sides are lowercased with the invariant culture, so the check is a
            // case-insensitive substring match: searching "egg" matches an ingredient named
            // "Eggplant".
            var ingLower = ingredientName.ToLowerInvariant();
            foreach (
                var ingredient in
                    this.Ingredients.Where(ingredient => ingredient.Name.ToLowerInvariant().Contains(ingLower)))
            {
                // Returns on the first match, so the search stops early; with no ingredients the
                // result is false.
                return true;
            }
            return false;
        }

        #region INotifyPropertyChanged

        // Declare the PropertyChanged event
        public event PropertyChangedEventHandler PropertyChanged;

        // NotifyPropertyChanged will raise the PropertyChanged event passing the
        // source property that is being updated.
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            // Null when nothing is subscribed, and property changes then only update the stored
            // value.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        #endregion

        public override IRecipe Clone()
        {
            // Scalar values go through the full constructor, and Preheat is cloned so the copy has
            // its own temperature object.
            IRecipe recipe = new ObservableRecipe(ID, Name, Description, Note, PrepTime, Directions, Servings, Rating,
                                                  Preheat.Clone(), Icon, Created, LastModified,
                                                  Author, IngredientSorting, Url, IsRated, IsFavorite, Allergens);

            // Each category is cast to IRecipeCategory, cloned and rewrapped as a new assigned
            // category.
            foreach (IRecipeCategory category in Categories)
                recipe.Categories.Add(new ObservableAssignedRecipeCategory(category.Clone()));

            // Snapshots are added as the same objects, so the clone and the original share them.
            foreach (var snapshot in Snapshots)
                recipe.Snapshots.Add(snapshot);

            // Sections are rebuilt as new ObservableRecipeSection objects with rewrapped
            // ingredients.
            foreach (var section in Sections)
                recipe.Sections.Add(new ObservableRecipeSection(section));

            // Each pairing clones itself, and for a recipe pairing that builds a full recipe copy
            // and then wraps it again.
            foreach (var pair in Pairings)
                recipe.Pairings.Add(pair.Clone());

            return recipe;
        }
    

        /// <summary>
        /// The recipe element as shared under the given user name (WinShareRecipe).
        /// </summary>
        public XElement ToXElement(string user)
        {
            XElement element = ToXElement();
            element.SetElementValue("user", HtmlUtils.HtmlEncode(user));
            return element;
        }
    }
}
