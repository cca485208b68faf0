/*
 * Describes an amount of a food in servings. GramWeight is derived as servings times grams per
 * serving, and ServingSize builds display text from Amount, Description and GramWeight.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace PelteDex.Shared.Nutrition
{
    [KnownType(typeof(USDA.USDAServiceMeasurement))]
    [DataContract]
	public partial class FoodMeasurement : IFoodMeasurement, INotifyPropertyChanged
	{
		/// <summary>
		/// For example, Amount 2 with GramWeightPerServing 120 gives 240.
		/// </summary>
		public double GramWeight
		{
			get
			{
				return GramWeightPerServing * Amount;
			}
		}

		public string ServingSize
		{
			get
			{
				// Result when Amount is 2, Description is "cup" and GramWeight is 240: "2 x cup
				// (240g)". When Description is empty and Amount is 0, only "0g"-style text
				// remains.
				string result = null;
				if (string.IsNullOrEmpty(Description))
				{
					if (Amount > 0)
					{
						// This number is formatted as "0.##", but the described branch below uses
						// the default format.
						result = Amount.ToString("0.##");
					}
				}
				else
				{
					if (Amount > 0)
						result = string.Format("{0} x {1}", Amount, Description);
					else
						result = this.Food.Name;
				}
				string parenText = result == null ? GramWeight.ToString("0.#") + "g" : string.Format(" ({0:0.#}g)", GramWeight); // when we don't know the amount.
				return result + parenText;
			}
		}

		public FoodMeasurement()
		{
			Amount = 0;
			GramWeightPerServing = 0;
			Description = string.Empty;
		}

		public FoodMeasurement(double amount, string description, double gramWeightPerSeving)
		{
			Amount = amount;
			Description = description;
			GramWeightPerServing = gramWeightPerSeving;
		}

		public virtual FoodMeasurement Clone()
		{
			return new FoodMeasurement(Amount, Description, GramWeightPerServing) { Food = Food.Clone() };
		}
	}
}
