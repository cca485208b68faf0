/*
 * Extends CommonFoodServing with a result number and ID string from the nutrition service, and
 * marks both for data-contract serialization. Constructors build a serving from its amount,
 * description and gram weight, or copy the shared members from another serving.
 */
using System.Runtime.Serialization;
using Galrador;

using System.Xml.Serialization;

namespace PelteDex.Shared.USDA
{
	[DataContract]
	public class USDAServiceServing : CommonFoodServing
	{
		[DataMember]
		public int ResultNumber { get; set; }

		[DataMember]
		public string IDString { get; set; }

		public USDAServiceServing()
		{
		}

		public USDAServiceServing(double amount, string description, double weight, string idString, int resultNumber) :
			base(amount, description, weight)
		{
			IDString = idString;
			ResultNumber = resultNumber;
		}

		public USDAServiceServing(double amount, string description, double weight) :
			base(amount, description, weight)
		{
		}

		public USDAServiceServing(CommonFoodServing measurement)
		{
			// Copying from a base serving leaves IDString null and ResultNumber 0.
			Amount = measurement.Amount;
			Calories = measurement.Calories;
			Food = measurement.Food;
			GramWeightPerServing = measurement.GramWeightPerServing;
			Name = measurement.Name;
			NutritionProperties = measurement.NutritionProperties;
			URL = measurement.URL;
			Unit = measurement.Unit;
		}

		public USDAServiceServing(USDAServiceServing measurement)
		{
			// This is the same member copy as above, plus IDString and ResultNumber.
			Amount = measurement.Amount;
			Calories = measurement.Calories;
			Food = measurement.Food;
			GramWeightPerServing = measurement.GramWeightPerServing;
			IDString = measurement.IDString;
			Name = measurement.Name;
			NutritionProperties = measurement.NutritionProperties;
			ResultNumber = measurement.ResultNumber;
			URL = measurement.URL;
			Unit = measurement.Unit;
		}

		public USDAServiceServing Clone()
		{
			// The copy goes through the five-argument constructor and is then given the same Food.
			return new USDAServiceServing(Amount, Name, GramWeight, IDString, ResultNumber) { Food = Food };
		}
	}
}
