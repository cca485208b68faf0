/*
 * Extends CommonFood with a refuse percentage, a serving-size description and a category name
 * looked up from the category ID in USDADatabaseBase.FoodGroupsByID. An instance can be built
 * empty, from an ID, name and category, or by copying another CommonFood. When the source of a
 * copy is itself a USDAFood, its USDA-only fields are copied too.
 */
using System;
using System.ComponentModel;
using Galrador;

namespace PelteDex.Shared.USDA
{
	/// <summary>
	/// Single food item with all nutrition facts
	/// </summary>
	public class USDAFood : CommonFood
	{
		/// <summary>
		/// Food group name
		/// </summary>
		public string CategoryName
		{
			get
			{
				// An unset or empty CategoryID yields null instead of a lookup.
				if (!string.IsNullOrEmpty(CategoryID))
					return USDADatabaseBase.FoodGroupsByID[CategoryID];
				return null;
			}
		}

		/// <summary>
		/// The food's refuse percentage. The portion of a food's gram weight that should be treated as waste.
		/// </summary>
		public double Refuse { get; set; }

		/// <summary>
		/// The fullest description of this food's serving size.
		/// </summary>
		public string ServingSize { get; set; }

		public USDAFood()
		{
			Refuse = 0;
		}

		public USDAFood(string id, string name, string category) : this()
		{
			// A null id or category throws NullReferenceException here because ToString is called
			// on it.
			FoodID = id.ToString();
			Name = name;
			CategoryID = category.ToString();
		}

		public USDAFood(CommonFood baseFood)
		{
			CategoryID = baseFood.CategoryID;
			Description = baseFood.Description;
			FoodID = baseFood.FoodID;
			Images = baseFood.Images;
			Name = baseFood.Name;

			Servings = baseFood.Servings;
			Url = baseFood.Url;

			// check for USDA-specific type
			var usdaFood = baseFood as USDAFood;
			// A plain CommonFood source leaves Refuse at 0 and ServingSize null.
			if (usdaFood != null)
			{
				Refuse = usdaFood.Refuse;
				ServingSize = usdaFood.ServingSize;
			}
		}

		public override string ToString()
		{
			return string.Format("#{0} {1}, {2}", FoodID.ToString(), Name, ServingSize);
		}

		public override IFood Clone()
		{
			return new USDAFood(this);
		}
	}
}
