/*
 * Describes a food and its servings, where each serving keeps its nutrients keyed by name, and
 * converts the food to and from a food XML element with HTML-encoded text and invariant-culture
 * numbers. FromXElement rebuilds the servings and nutrients and points each one back at its
 * parent. ToXElement writes the same element names, and Clone copies images and servings through
 * their own Clone. Foods compare by case-insensitive name with hash codes as a tie break, while
 * FoodComparer orders and matches them by name alone.
 */
using System.Globalization;
using System.Xml.Linq;
using System;
using System.Collections.Generic;
using Galrador;

namespace PelteDex.Shared
{
	public class CommonFood: IFood, IPelteDexSerializable
	{
		public virtual string FoodID { get; set; }

		public virtual string Name { get; set; }

		public virtual string CategoryID { get; set; }

		public virtual string Description { get; set; }

		public PairingTypes ItemType { get { return PairingTypes.Food; } }

		public virtual IList<CommonFoodServing> Servings { get; set; }

		public virtual IList<ItemImage> Images { get; set; }

		/// <value>The URI of the food's source, typically an HTTP URI.</value>
		public virtual string Url { get; set; }

		/// <summary>
		/// A new food gets a fresh ID, empty text fields and empty image and serving lists, so none
		/// of these starts out null.
		/// </summary>
		public CommonFood()
		{
			this.FoodID = Utils.GenID(true);
			this.Name = String.Empty;
			this.Description = String.Empty;
			this.CategoryID = String.Empty;
			this.Url = String.Empty;
			this.Images = new List<ItemImage>();
			this.Servings = new List<CommonFoodServing>();
		}

		/// <summary>
		/// this() runs first, so Servings is an empty list and Images is swapped for another empty
		/// one. A null name is accepted here, but it makes ToString return null and makes CompareTo
		/// throw.
		/// </summary>
		public CommonFood(string foodId, string name, string categoryId, string description, string url):this()
		{
			this.FoodID = foodId;
			this.Name = name;
			this.Description = description;
			this.CategoryID = categoryId;
			this.Images = new List<ItemImage>();
			this.Url = url;
		}

		/// <summary>
		/// Only Name is taken from the other food. The ID is freshly generated and the servings,
		/// images and other text fields start empty.
		/// </summary>
		protected CommonFood(IFood food): this()
		{
			this.Name = food.Name;
		}

		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// The clone keeps the same FoodID. Each image and serving is cloned separately into the
		/// clone's own lists.
		/// </summary>
		public virtual IFood Clone()
		{
			var clone = new CommonFood(this.FoodID, this.Name, this.CategoryID,
				this.Description, this.Url);

			foreach (var image in this.Images) { clone.Images.Add((ItemImage)image.Clone()); }
			foreach (var dish in this.Servings) { clone.Servings.Add(dish.Clone()); }

			return clone;
		}

		/// <summary>
		/// A missing servings or nutrients element counts as empty. Any other missing element or
		/// unparsable number raises PelteDexException("Invalid food").
		/// </summary>
		public static CommonFood FromXElement(XElement element)
		{
			try {
				var food = new CommonFood(
					HtmlUtils.HtmlDecode(element.Element("id").Value),
					HtmlUtils.HtmlDecode(element.Element("name").Value),
					HtmlUtils.HtmlDecode(element.Element("categoryid").Value),
					HtmlUtils.HtmlDecode(element.Element("description").Value),
					HtmlUtils.HtmlDecode(element.Element("url").Value));

				foreach (var servingElement in (element.Element("servings") ?? new XElement("servings")).Elements("serving")) {
					var serving = new CommonFoodServing(
						double.Parse(servingElement.Element("amount").Value, CultureInfo.InvariantCulture),
						HtmlUtils.HtmlDecode(servingElement.Element("name").Value),
						double.Parse(servingElement.Element("gramweightperserving").Value, CultureInfo.InvariantCulture)) {
						ServingID = HtmlUtils.HtmlDecode(servingElement.Element("id").Value),
						Calories = double.Parse(servingElement.Element("calories").Value, CultureInfo.InvariantCulture),
						Unit = HtmlUtils.HtmlDecode(servingElement.Element("unit").Value),
						URL = HtmlUtils.HtmlDecode(servingElement.Element("url").Value),
						Food = food
					};
					foreach (var nutrientElement in (servingElement.Element("nutrients") ?? new XElement("nutrients")).Elements("nutrient")) {
						var nutrient = new ServingNutrient(
							HtmlUtils.HtmlDecode(nutrientElement.Element("name").Value),
							HtmlUtils.HtmlDecode(nutrientElement.Element("unit").Value),
							double.Parse(nutrientElement.Element("amount").Value, CultureInfo.InvariantCulture)) {
							NutrientID = HtmlUtils.HtmlDecode(nutrientElement.Element("id").Value),
							Serving = serving
						};
						// Nutrients are keyed by name, so a later nutrient with the same name
						// replaces an earlier one. Two "Protein" entries of 3 and 4 leave only 4.
						serving.NutritionProperties[nutrient.Name] = nutrient;
					}
					food.Servings.Add(serving);
				}
				return food;
			} catch {
				throw new PelteDexException("Invalid food");
			}
		}

		public virtual XElement ToXElement()
		{
			var servings = new XElement("servings");
			foreach (var serving in this.Servings) {
				var nutrients = new XElement("nutrients");
				// Nutrients are written in the dictionary's enumeration order, and FromXElement
				// keys them by name again on the way back in.
				foreach (var nutrient in serving.NutritionProperties.Values) {
					nutrients.Add(new XElement("nutrient",
						new XElement("id", HtmlUtils.HtmlEncode(nutrient.NutrientID)),
						new XElement("name", HtmlUtils.HtmlEncode(nutrient.Name)),
						new XElement("unit", HtmlUtils.HtmlEncode(nutrient.Unit)),
						new XElement("amount", nutrient.Amount.ToString(CultureInfo.InvariantCulture))));
				}
				servings.Add(new XElement("serving",
					new XElement("id", HtmlUtils.HtmlEncode(serving.ServingID)),
					new XElement("name", HtmlUtils.HtmlEncode(serving.Name)),
					new XElement("amount", serving.Amount.ToString(CultureInfo.InvariantCulture)),
					new XElement("gramweightperserving", serving.GramWeightPerServing.ToString(CultureInfo.InvariantCulture)),
					new XElement("calories", serving.Calories.ToString(CultureInfo.InvariantCulture)),
					new XElement("unit", HtmlUtils.HtmlEncode(serving.Unit)),
					new XElement("url", HtmlUtils.HtmlEncode(serving.URL)),
					nutrients));
			}

			return new XElement("food",
				new XElement("id", HtmlUtils.HtmlEncode(this.FoodID)),
				new XElement("name", HtmlUtils.HtmlEncode(this.Name)),
				new XElement("categoryid", HtmlUtils.HtmlEncode(this.CategoryID)),
				new XElement("description", HtmlUtils.HtmlEncode(this.Description)),
				new XElement("url", HtmlUtils.HtmlEncode(this.Url)),
				servings);
		}

		/// <summary>
		/// Anything that is not an IFood sorts before this food. When names match apart from case,
		/// such as "Salt" and "salt", hash codes decide the order, so two distinct foods are not
		/// reported as equal.
		/// </summary>
		public int CompareTo(object obj)
		{
			var recipe = obj as IFood;
			if (recipe == null) {return 1;}

			var c = this.Name.ToLowerInvariant().CompareTo(recipe.Name.ToLowerInvariant());
			if (c != 0) { return c; }

			c = this.GetHashCode().CompareTo(obj.GetHashCode());
			return c;
		}

		public int CompareTo(IFood other)
		{
			if (other == null) {return 1;}

			var c = this.Name.ToLowerInvariant().CompareTo(other.Name.ToLowerInvariant());
			if (c != 0) { return c; }

			c = this.GetHashCode().CompareTo(other.GetHashCode());
			return c;
		}
	} // End FoodBase

	/// <summary>
	/// Used by systems such as Windows Forms which don't sort items themselves
	/// </summary>
	public class FoodComparer: IComparer<CommonFood>, IEqualityComparer<CommonFood>
	{
		/// <summary>
		/// When both are non-null, names are compared ignoring case. Null foods sort after all
		/// others, and two nulls are equal.
		/// </summary>
		public int Compare(CommonFood x, CommonFood y)
		{
			if (x != null && y != null) {
				try {
					return String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
				} catch (Exception) {}
			}

			// Push nulls to the back
			if (x == null){
				return y == null ? 0 : 1;
			}else if (y == null){
				return -1;
			}

			// Reached only when both foods are non-null and the name comparison threw, in which
			// case x is put first.
			return -1;
		}

		/// <summary>
		/// Names must match exactly, including case, unlike in Compare. So "Salt" and "salt" sort
		/// as equal but are not Equal.
		/// </summary>
		public bool Equals(CommonFood x, CommonFood y) {
			if (x == null && y == null) { return true; }
			return x != null && y != null && x.Name == y.Name;
		}

		public int GetHashCode(CommonFood obj) {
			// A null food or a null name hashes to 0, which agrees with Equals treating two null
			// names as equal.
			if (obj == null || obj.Name == null) { return 0; }
			return obj.Name.GetHashCode();
		}
	} // End FoodComparer
}
