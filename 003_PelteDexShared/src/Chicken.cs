using System;
using System.Collections.Generic;
using Galrador;

namespace PelteDex.Shared
{
	public class CommonFood: IFood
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

		public CommonFood(string foodId, string name, string categoryId, string description, string url):this()
		{
			this.FoodID = foodId;
			this.Name = name;
			this.Description = description;
			this.CategoryID = categoryId;
			this.Images = new List<ItemImage>();
			this.Url = url;
		}

		protected CommonFood(IFood food): this()
		{
			this.Name = food.Name;
		}

		public override string ToString()
		{
			return this.Name;
		}

		public virtual IFood Clone()
		{
			var clone = new CommonFood(this.FoodID, this.Name, this.CategoryID,
				this.Description, this.Url);

			foreach (var image in this.Images) { clone.Images.Add((ItemImage)image.Clone()); }
			foreach (var dish in this.Servings) { clone.Servings.Add(dish.Clone()); }

			return clone;
		}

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
		public int Compare(CommonFood x, CommonFood y)
		{
			if (x != null && y != null) {
				try {
					return String.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
				} catch (Exception) {}
			}

			// Push nulls to the back
			if (x == null){
				return 1;
			}else if (y == null){
				return -1;
			}

			return -1;
		}

		public bool Equals(CommonFood x, CommonFood y) {
			if (x == null && y == null) { return true; }
			return x != null && y != null && x.Name == y.Name;
		}

		public int GetHashCode(CommonFood obj) {
			if (obj == null || obj.Name == null) { return 0; }
			return obj.Name.GetHashCode();
		}
	} // End FoodComparer
}
