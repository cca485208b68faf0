/*
 * Represents one named section of a recipe that owns a list of ingredients. It can be built empty,
 * from fields, from another section or from XML written by ToXElement. Clone keeps the section's
 * ID, while Duplicate gives the copy a fresh one. Both deep-copy the ingredients through their own
 * Clone.
 */
using System.Xml.Linq;
using Galrador;
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
	public class RecipeSectionBase : IRecipeSection, IPelteDexSerializable
	{
		#region Public properties
		public virtual string SectionID { get; set; }
		public virtual string RecipeID { get; set; }
		public virtual int SortOrder { get; set; }
		public virtual string Name { get; set; }
		public virtual IList<IIngredient> Ingredients { get; set; }
		#endregion
		
		#region Constructors
		public RecipeSectionBase()
		{
			// Every construction path runs this constructor first, so a section always starts with
			// a generated ID, an empty ingredient list and the localized "Main" name before other
			// constructors overwrite them.
			SectionID = Galrador.Utils.GenID(true);
			RecipeID = String.Empty;
			Name = I18nUtils.GetString("Strings", "Main");
			SortOrder = 0;
			Ingredients = new List<IIngredient>();
		}
		
		public RecipeSectionBase(string recipeId, string name)
			: this()
		{
			Name = name;
			RecipeID = recipeId;
		}
		
		// Copy constructor
		public RecipeSectionBase(IRecipeSection baseSection)
			: this()
		{
			// SectionID is copied as well, so the new object has the same identity as the source.
			// Only the ingredient objects are cloned.
			Name = baseSection.Name;
			RecipeID = baseSection.RecipeID;
			SectionID = baseSection.SectionID;
			SortOrder = baseSection.SortOrder;
			foreach (IIngredient sect in baseSection.Ingredients) {
				Ingredients.Add(sect.Clone());
			}
		}
		
		public RecipeSectionBase(string recipeId, string sectionId, string name, int sortOrder)
			: this()
		{
			RecipeID = recipeId;
			Name = name;
			SortOrder = sortOrder;
			SectionID = sectionId;
		}

		/// <summary>
		/// Reads name, sectionid and recipeid, which must be present, plus an optional sortorder
		/// and every ingredient element at any depth. Any failure, including one inside
		/// IngredientBase, is rethrown as PelteDexException.
		/// </summary>
		public RecipeSectionBase(XElement element) : this()
		{
			try
			{
				Name = HtmlUtils.HtmlDecode(element.Element("name").Value);
				SectionID = HtmlUtils.HtmlDecode(element.Element("sectionid").Value);
				RecipeID = HtmlUtils.HtmlDecode(element.Element("recipeid").Value);

				var sortOrder = element.Element("sortorder");
				// A missing sortorder gives 0. Text that is not an integer throws, and the catch
				// below turns that into a PelteDexException.
				SortOrder = (sortOrder == null) ? 0 : Convert.ToInt32(sortOrder.Value);

				var ingrEls = element.Descendants("ingredient");

				foreach (var e in ingrEls)
				{
					var i = new IngredientBase(e);
					Ingredients.Add(i);
				}
			}
			catch
			{
				throw new PelteDexException("Invalid ingredient section");
			}
		}
		#endregion
		
		/// <summary>
		/// Returns a copy with a new SectionID but the same RecipeID, name and sort order. The
		/// copy's ingredients are retagged with that ID and then cloned again into a new list.
		/// </summary>
		public IRecipeSection Duplicate()
		{
			IRecipeSection sect = Clone();
			sect.SectionID = Galrador.Utils.GenID(true);
			List<IIngredient> ings = new List<IIngredient>();
			foreach (IIngredient ing in sect.Ingredients) {
				// The ID is written before the clone is taken, so each clone is made from an
				// ingredient that already carries the new section ID.
				ing.SectionID = sect.SectionID;
				ings.Add(ing.Clone());
			}
			sect.Ingredients = ings;
			return sect;
		}
		
		public override string ToString()
		{
			// Pluralises by count: one ingredient gives "Section Main (1 ingredient)", and three
			// give "(3 ingredients)".
			return string.Format("Section {0} ({1} ingredient{2})", Name, Ingredients.Count, Ingredients.Count == 1 ? "" : "s");
		}
		
		public virtual IRecipeSection Clone()
		{
			// Keeps the same SectionID; use Duplicate when a distinct section is needed.
			RecipeSectionBase sect = new RecipeSectionBase(RecipeID, SectionID, Name, SortOrder);
			foreach (IIngredient ing in Ingredients) {
				sect.Ingredients.Add(ing.Clone());
			}
			return sect;
		}
		
		/// <summary>
		/// Overwrites the four scalar fields but appends cloned ingredients to whatever Ingredients
		/// already holds.
		/// </summary>
		protected void CopyFrom(IRecipeSection sect)
		{
			RecipeID = sect.RecipeID;
			Name = sect.Name;
			SortOrder = sect.SortOrder;
			SectionID = sect.SectionID;
			foreach (IIngredient ing in sect.Ingredients) {
				Ingredients.Add(ing.Clone());
			}
		}

		public virtual XElement ToXElement()
		{
			var ingrEl = new XElement("ingredients");

			foreach (IIngredient i in Ingredients)
			{
				// Every ingredient must implement IPelteDexSerializable, or the cast throws
				// InvalidCastException.
				ingrEl.Add(((IPelteDexSerializable)i).ToXElement());
			}

			var el = new XElement("section",
				new XElement("name", HtmlUtils.HtmlEncode(Name)),
				new XElement("recipeid", HtmlUtils.HtmlEncode(RecipeID)),
				new XElement("sectionid", HtmlUtils.HtmlEncode(SectionID)),
				new XElement("sortorder", SortOrder.ToString()),
				ingrEl);

			return el;
		}
	}
}
