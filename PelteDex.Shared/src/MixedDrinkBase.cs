/*
 * Models a mixed drink with its components, categories, glass and mix method. Drinks can be
 * deep-copied, round-tripped through XML and ordered by name. XML reading is strict for the
 * drink's own fields but lenient for each component and category: a bad child is logged and
 * skipped rather than failing the whole drink. MixedDrinkComparer orders drinks by name alone,
 * case-insensitively, with nulls placed last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using PelteDex.Shared;
using Galrador;

namespace PelteDex.Shared
{
    public class MixedDrinkBase : IMixedDrink, IPelteDexSerializable
    {
    	public virtual string DrinkID { get; set; }
    	public int RowIndex { get; set; }
    	
        public virtual string Name { get; set; }
		public virtual string Description { get; set; }
		public virtual string ImageName { get; set; }
        public virtual string Notes { get; set; }
        public virtual string Extras { get; set; }
		public virtual IList<IRecipeCategory> Categories { get; set; }
		public virtual IList<IMixedComponent> Components { get; set; }
        public virtual MixMethod MixMethod { get; set; }
		public virtual IGlass Glass { get; set; }
        /// <summary>
        /// The sum is recomputed on every read. Three components at 40, 30 and 30 give 100, and no
        /// components give 0.
        /// </summary>
        public virtual double UsedPercentage { get { return Components.Sum(c => c.Percentage); }}
        
		/// <summary>
		/// A new drink gets a generated ID, RowIndex -1, empty text, the "cocktail" image and empty
		/// lists. Glass starts null and MixMethod takes its enum default.
		/// </summary>
		public MixedDrinkBase()
		{
			DrinkID = Galrador.Utils.GenID(true);
			RowIndex = -1;
			
			Name = string.Empty;
			Description = string.Empty;
			Notes = string.Empty;
			Extras = string.Empty;
			ImageName = "cocktail";

			Components = new List<IMixedComponent>();
			Categories = new List<IRecipeCategory>();
		}

        public MixedDrinkBase(string drinkId, string name, string description, string notes, string imageName, MixMethod mixMethod, string extras)
            : this()
        {
        	DrinkID = drinkId;
			Name = name;
            Description = description;
            MixMethod = mixMethod;
            ImageName = imageName;
            Notes = notes;
            Extras = extras;
        }

        /// <summary>
        /// This is a deep copy: the glass, every component and every category are cloned. RowIndex
        /// is carried over, unlike in Clone. The source's Components and Categories must be
        /// non-null.
        /// </summary>
        protected MixedDrinkBase(IMixedDrink drink) : this()
        {
            DrinkID = drink.DrinkID;
			Name = drink.Name;
            Description = drink.Description;
            MixMethod = drink.MixMethod;
            Notes = drink.Notes;
            RowIndex = drink.RowIndex;
			ImageName = drink.ImageName;
			Extras = drink.Extras;
            Glass = drink.Glass == null ? null : drink.Glass.Clone();
            
            foreach (IMixedComponent component in drink.Components)
            {
                Components.Add(component.Clone());
            }

            foreach (IRecipeCategory cat in drink.Categories)
            {
                Categories.Add(cat.Clone());
            }
        }

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// RowIndex is not copied, so the clone keeps -1 from the default constructor.
		/// </summary>
		public virtual IMixedDrink Clone()
		{
			var clone = new MixedDrinkBase(DrinkID, Name, Description,
                                      Notes, ImageName, MixMethod, Extras);

			foreach (IMixedComponent comp in Components)
			{
				clone.Components.Add(comp.Clone());
			}

			foreach (IRecipeCategory cat in Categories)
			{
				clone.Categories.Add(cat.Clone());
			}

		    clone.Glass = Glass == null ? null : Glass.Clone();

			return clone;
		}

        /// <summary>
        /// The id, name, description, notes, imagename, mixmethod, glass and extras elements are
        /// all required. If any is missing, or the mix method name does not parse, the call throws
        /// PelteDexException.
        /// </summary>
        public static MixedDrinkBase FromXElement(XElement element)
        {
            MixedDrinkBase drink;

            try
            {
                drink = new MixedDrinkBase()
                       	{
                       		DrinkID = element.Element("id").Value.HtmlDecode(),
                       		Name = element.Element("name").Value.HtmlDecode(),
                       		Description = element.Element("description").Value.HtmlDecode(),
                       		Notes = element.Element("notes").Value.HtmlDecode(),
                       		ImageName = element.Element("imagename").Value.HtmlDecode(),
                       		MixMethod = (MixMethod) Enum.Parse(typeof (MixMethod), element.Element("mixmethod").Value),
							Glass = new GlassBase {GlassID = element.Element("glass").Value.HtmlDecode()},
                       		Extras = element.Element("extras").Value.HtmlDecode(),
                       	};

                // Every child element is read as a component whatever its name, while categories
                // below are filtered to "category" elements.
                var components = element.Element("components") ?? new XElement("components");
                foreach (XElement drinkElement in components.Elements())
                {
                    try
                    {
                        drink.Components.Add(MixedComponentBase.FromXElement(drinkElement));
                    }
                    catch
                    {
                        Console.WriteLine("Invalid component in drink {0}", drink.Name);
                    }
                }

				var categories = element.Element("categories") ?? new XElement("categories");
				var cats = categories.Elements("category");
				if (cats.Any())
				{
					foreach (var cat in cats)
					{
						try
						{
							// Each parsed category is wrapped in AssignedRecipeCategoryBase before
							// it is stored.
							drink.Categories.Add(new AssignedRecipeCategoryBase(new RecipeCategoryBase(cat) as IRecipeCategory));
						}
						catch
						{
							Console.WriteLine("Invalid category in drink {0}", drink.Name);
						}
					}
				}
            }
            catch
            {
                throw new PelteDexException("Invalid drink");
            }

            return drink;
        }

        /// <summary>
        /// Categories must implement IPelteDexSerializable and components must be
        /// MixedComponentBase. Any item whose cast or export throws is logged and left out of the
        /// output. Element order differs from the order in FromXElement, but reading looks elements
        /// up by name.
        /// </summary>
        public virtual XElement ToXElement()
        {
            var cats = new XElement("categories");
            foreach (IRecipeCategory category in Categories)
            {
                try
                {
                    cats.Add(((IPelteDexSerializable)category).ToXElement ());
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error exporting category: {0}", e.Message);
                }
            }

            var components = new XElement("components");
            foreach (IMixedComponent component in Components)
            {
                try
                {
                    var comp = ((MixedComponentBase)component).ToXElement();
                    components.Add(comp);
                }
                catch(Exception e)
                {
                    Console.WriteLine("Error exporting component: {0}", e.Message);
                }
            }

            return new XElement("mixeddrink",
            	new XElement("id", DrinkID.HtmlEncode()),
                new XElement("name", Name.HtmlEncode()),
                new XElement("description", Description.HtmlEncode()),
                new XElement("notes", Notes.HtmlEncode()),
                new XElement("extras", Extras.HtmlEncode()),
                new XElement("imagename", ImageName.HtmlEncode()),
                new XElement("glass", Glass == null ? string.Empty : Glass.GlassID.HtmlEncode()),
                new XElement("mixmethod", MixMethod),
                components,
                cats);
        }

        /// <summary>
        /// The comparison is first by invariant lower-cased name, so "Mojito" and "mojito" tie.
        /// Ties are then broken by hash code, which orders distinct same-named drinks but still
        /// returns 0 when the hashes match.
        /// </summary>
        public int CompareTo(Object obj)
        {
            var other = obj as IMixedDrink;
            if (other == null)
                return 1;

            int result;
            result = Name.ToLower(CultureInfo.InvariantCulture).CompareTo(other.Name.ToLower(CultureInfo.InvariantCulture));
            if (result != 0) // not the same as anything else
                return result;

            // But in case it is, we'll need to attempt to make the results consistent with .Equals
            result = GetHashCode().CompareTo(obj.GetHashCode());
            return result;
        }

        public int CompareTo(IMixedDrink other)
        {
            if (other == null)
                return 1;

            int result;
            result = Name.ToLower(CultureInfo.InvariantCulture).CompareTo(other.Name.ToLower(CultureInfo.InvariantCulture));
            if (result != 0) // not the same as anything else
                return result;

            // But in case it is, we'll need to attempt to make the results consistent with .Equals
            result = GetHashCode().CompareTo(other.GetHashCode());
            return result;
        }
	}

    /// <summary>
    /// Compares names only, case-insensitively with the invariant culture. Two nulls compare equal,
    /// a null x returns 1 and a null y returns -1, so nulls sort last.
    /// </summary>
    public class MixedDrinkComparer : IComparer<IMixedDrink>
	{
		#region IComparer<IMixedDrink> Members

		public int Compare(IMixedDrink x, IMixedDrink y)
		{
			if (x != null && y != null)
			{
				try
				{
					return String.Compare(x.Name, y.Name, StringComparison.InvariantCultureIgnoreCase);
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex.Message);
				}
			}

			if (x == null)
				return y == null ? 0 : 1;
			else if (y == null)
				return -1;

			// This is reached only after a logged exception from the name comparison, and it
			// reports x as first.
			return -1;
		}
		#endregion
	}
}
