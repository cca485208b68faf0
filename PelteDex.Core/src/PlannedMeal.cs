/* MealPlan.cs
 * The root MealPlan class.
 * This class contains all members that allow a user to define all parts of a meal plan that the program needs. This is the root class where it all happens.
 * */
using System;
using System.Globalization;
using System.Xml.Linq;
using System.Security.Cryptography;
using Galrador;

namespace PelteDex.Core
{
	/// <summary>
	/// Schedules one recipe for a date and meal time with a serving count, and can be copied,
	/// sorted, and written to or read from a "meal" XML element. FromXElement gives a Recipe that
	/// carries only its ID, so the rest of the recipe has to be filled in elsewhere.
	/// </summary>
	public class PlannedMeal : IComparable<PlannedMeal>, IComparable
	{
		private string mealId;
		private Recipe recipe;
		private DateTime date;
		private Constants.MealTimes mealTime;
		private double servings;
		public string MealID {
			get { return mealId; }
			set { mealId = value; }
		}
		public Recipe Recipe {
			get { return recipe; }
			set { recipe = value; }
		}
		public double Servings {
			get { return servings; }
			set { servings = value; }
		}
		public DateTime Date {
			get { return date; }
			set { date = value; }
		}
		public Constants.MealTimes MealTime {
			get { return mealTime; }
			set { mealTime = value;}
		}
		public PlannedMeal()
		{
			mealId = Utils.GenID(true);
			date = DateTime.Now;
			mealTime = Constants.MealTimes.Snacks;
			servings = 1;
		}
		public PlannedMeal(Recipe recipe) : this()
		{
			this.recipe = recipe;
			date = DateTime.Now;
			mealTime = Constants.MealTimes.Snacks;
			servings = 1;
		}
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(strPropertyName));
			}
		}
		public PlannedMeal Clone()
		{
			PlannedMeal clone = new PlannedMeal();
			// The generated id is overwritten, so the copy shares the original's MealID.
			clone.MealID = mealId;
			clone.Recipe = (recipe == null ? null : recipe.Clone());
			clone.Servings = servings;
			clone.Date = date;
			clone.MealTime = mealTime;
			return clone;
		}
		/// <summary>
		/// Orders by meal time, then by the full DateTime including the time of day, then by recipe
		/// name lower-cased with the invariant culture. A null other returns 1. A null Recipe on
		/// either side throws inside the try, so the message is printed and 1 is returned.
		/// </summary>
		public int CompareTo(PlannedMeal other)
		{
			if (other != null)
			{
				try
				{
					int mealTimeCompare = MealTime.CompareTo(other.MealTime);
					if (mealTimeCompare != 0) return mealTimeCompare;
					int dateCompare = Date.CompareTo(other.Date);
					if (dateCompare != 0) return dateCompare;
					string thisName = this.Recipe.Name == null ? null : this.Recipe.Name.ToLower(CultureInfo.InvariantCulture);
					string otherName = other.Recipe.Name == null ? null : other.Recipe.Name.ToLower(CultureInfo.InvariantCulture);
					int nameCompare = string.Compare(thisName, otherName);
					if (nameCompare != 0) return nameCompare;
					// Hash codes break the last tie, so two meals with equal time, date and name
					// can still differ in order between runs.
					return this.GetHashCode().CompareTo(other.GetHashCode());
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
				}
			}
			return 1;
		}
		int IComparable.CompareTo(object obj)
		{
			// Anything that is not a PlannedMeal casts to null and gets 1.
			return CompareTo(obj as PlannedMeal);
		}

		//###################
		// Serialization
		//###################

		public XElement ToXElement()
		{
			// Recipe must be set, or reading recipe.ID throws. The date is written as yyyy-MM-dd
			// only, so its time of day is lost on a round trip.
			return new XElement("meal",
				new XElement("id", HtmlUtils.HtmlEncode(mealId)),
				new XElement("recipeid", HtmlUtils.HtmlEncode(recipe.ID)),
				new XElement("date", HtmlUtils.HtmlEncode(date.ToString("yyyy-MM-dd"))),
				new XElement("mealtime", HtmlUtils.HtmlEncode(mealTime.ToString())),
				new XElement("servings", servings)
			);
		}
		public static PlannedMeal FromXElement(XElement element)
		{
			// Any failure, such as a missing child element, a bad date or an unknown meal time
			// name, ends up as PelteDexException "Invalid meal" with Code -1, and the cause is not
			// kept as the inner exception.
			try
			{
				return new PlannedMeal()
				{
					MealID = HtmlUtils.HtmlDecode(element.Element("id").Value).Trim().ToString(),
					Recipe = new Recipe()
					{
						ID = HtmlUtils.HtmlDecode(element.Element("recipeid").Value).Trim().ToString()
					},
					Date = DateTime.Parse(element.Element("date").Value),
					MealTime = (Constants.MealTimes) Enum.Parse(typeof(Constants.MealTimes), element.Element("mealtime").Value),
					Servings = Convert.ToDouble(element.Element("servings").Value, CultureInfo.InvariantCulture),
				};
			}
			catch
			{
				throw new PelteDexException("Invalid meal");
			}
		}
	}
}
