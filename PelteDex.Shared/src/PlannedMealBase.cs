/*
 * Represents a recipe planned for a date and meal time with a servings count. The type supports
 * sorting, deep cloning, servings-scaled recipes, and a round trip through a "meal" XML element.
 * The XML form stores only the recipe ID, so reading it back gives a stub recipe.
 * PlannedMealComparer sorts by date and then meal time, while CompareTo puts meal time first.
 */
namespace PelteDex.Shared
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml.Linq;
    using Galrador;
    using PelteDex.Shared;

    public class PlannedMealBase : IPlannedMeal, IComparable<IPlannedMeal>, IComparable, IDbItem, IPelteDexSerializable
	{
		public virtual int RowIndex { get; set; }

		public virtual string MealID { get; set; }

		public virtual IRecipe Recipe { get; set; }
		public virtual double Servings { get; set; }
		public virtual DateTime Date { get; set; }
		public virtual Constants.MealTimes MealTime { get; set; }

		public PlannedMealBase()
		{
			// Each new meal gets a fresh ID and defaults to now, dinner, and one serving.
			MealID = Utils.GenID(true);
			Date = DateTime.Now;
			MealTime = Constants.MealTimes.Dinner;
			Servings = 1;
		}

		public PlannedMealBase(IRecipe recipe) : this()
		{
			// The recipe is kept by reference; use Clone or ScaledRecipe to get a copy.
			Recipe = recipe;
			Date = DateTime.Now;
			MealTime = Constants.MealTimes.Dinner;
			Servings = 1;
		}

        /// <summary>
        /// A copy of the recipe whose ingredients are scaled to this meal's servings.
        /// </summary>
        public virtual IRecipe ScaledRecipe
        {
            get
            {
                // With no recipe there is nothing to scale, so the result is null.
                if (Recipe == null)
                    return null;

                // Works on a clone so the shared Recipe is unchanged. For a recipe with 4 servings
                // and a meal with 2, each section's ingredients go through ScaleIngredients(…, 4,
                // 2).
                IRecipe scaled = Recipe.Clone();
                foreach (IRecipeSection section in scaled.Sections)
                {
                    section.Ingredients = new List<IIngredient>(
                        IngredientBase.ScaleIngredients(section.Ingredients, Recipe.Servings, Servings));
                }
                scaled.Servings = Servings;
                return scaled;
            }
        }

        public virtual IPlannedMeal Clone()
        {
            // Keeps the same MealID instead of the freshly generated one and deep-clones the
            // recipe. RowIndex is not copied and stays 0.
            return new PlannedMealBase()
            {
                MealID = MealID,
                Recipe = Recipe == null ? null : Recipe.Clone(),
                Servings = Servings,
                Date = Date,
                MealTime = MealTime
            };
        }
    
        public int CompareTo(IPlannedMeal other)
        {
            // A null other sorts before this meal.
            if (other == null)
                { return 1;}
            try
            {
                int i = MealTime.CompareTo(other.MealTime);
                if (i != 0) { return i; }
                i = Date.CompareTo(other.Date);
                if (i != 0) { return i; }
                // Names are compared lowercased with the invariant culture, and a missing recipe
                // compares as a null string, which sorts first.
                i = string.Compare(Recipe == null ? null : Recipe.Name.ToLower(CultureInfo.InvariantCulture), other.Recipe == null ? null : other.Recipe.Name.ToLower(CultureInfo.InvariantCulture));
                if (i != 0) { return i; }
                // Meals that agree on meal time, date and recipe name are then ordered by their
                // GetHashCode values.
                return GetHashCode().CompareTo(other.GetHashCode());
            }
            catch (Exception ex)
            {
                // Any exception, such as a recipe with a null Name, is written to the console and
                // the result becomes 1.
                Console.WriteLine(ex.Message);
            }
            return 1;
        }

        int IComparable.CompareTo(Object obj)
        {
            // An object that is not a PlannedMealBase becomes null here, so the result is 1.
            return CompareTo(obj as PlannedMealBase);
        }


        public XElement ToXElement()
        {
            // Recipe must be non-null, because only its ID is written. The date keeps only
            // yyyy-MM-dd, so the time of day is lost.
            return new XElement("meal",
                              new XElement("id", HtmlUtils.HtmlEncode(MealID)),
                              new XElement("recipeid", HtmlUtils.HtmlEncode(Recipe.ID)),
                              new XElement("date", HtmlUtils.HtmlEncode(Date.ToString("yyyy-MM-dd"))),
                              new XElement("mealtime", HtmlUtils.HtmlEncode(MealTime.ToString())),
                              new XElement("servings", Servings)
                              );
        }

        public static PlannedMealBase FromXElement(XElement element)
        {
            // Any missing element or unparsable value is reported as a PelteDexException "Invalid
            // meal". For example, mealtime must match an enum name such as Dinner, and servings
            // such as "1.5" are read with the invariant culture.
            try
            {
                PlannedMealBase newmeal = new PlannedMealBase
                {
                    MealID = HtmlUtils.HtmlDecode((element.Element("id")).Value).Trim(),
                    Recipe = new RecipeBase {ID = HtmlUtils.HtmlDecode(element.Element("recipeid").Value).Trim()},
                    Date = DateTime.Parse(element.Element("date").Value),

                    MealTime = (Constants.MealTimes)Enum.Parse(typeof(Constants.MealTimes), element.Element("mealtime").Value),
                    Servings = Convert.ToDouble(element.Element("servings").Value, CultureInfo.InvariantCulture)
                };
                return newmeal;
            }
            catch
            {
                throw new PelteDexException("Invalid meal");
            }
        }
	}

    /// <summary>
    /// Sorts meals by Date and then by MealTime, placing nulls after non-null meals.
    /// </summary>
    public class PlannedMealComparer : IComparer<IPlannedMeal>
    {
        public int Compare(IPlannedMeal x, IPlannedMeal y)
        {
            if (x != null && y != null)
            {
                int i = x.Date.CompareTo(y.Date);
                if (i == 0)
                {
                    return x.MealTime.CompareTo(y.MealTime);
                }
                return i;
            }
            if (x == null)
            {
                // Two nulls compare as equal. A null x with a non-null y returns 1, so x goes
                // after y.
                return y == null ? 0 : 1;
            }
            if (y == null)
            {
                return -1;
            }
            return -1;
        }
    }
}
