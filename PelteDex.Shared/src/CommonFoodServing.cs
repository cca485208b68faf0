/*
 * Describes one serving of a food: a count of servings, a gram weight per serving and a dictionary
 * of nutrient amounts keyed by name. Derived values such as total grams, the display string and
 * calories from fat are computed on every read from the stored fields. Setters raise change
 * notifications for the derived properties that depend on them. Nutrient lookups accept several
 * alternative names and fall back to a zero-amount placeholder, so the named nutrient properties
 * never return null. Scale rewrites the amount and multiplies every stored nutrient in place.
 */
using System.Collections.Generic;
using System.Linq;
using Galrador;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace PelteDex.Shared
{
	[KnownType(typeof(PelteDex.Shared.USDA.USDAFood))]
	[KnownType(typeof(PelteDex.Shared.USDA.USDAServiceServing))]
	[DataContract]
	public class CommonFoodServing : INotifyPropertyChanged
	{
		[DataMemberAttribute]
		virtual public string ServingID
		{
			get { return servingId; }
			set
			{
				servingId = value;
				OnPropertyChanged("ServingID");
			}
		}
		private string servingId;
		[DataMemberAttribute]
		virtual public IFood Food
		{
			get { return food; }
			set
			{
				food = value;
				OnPropertyChanged("Food");
				// ServingSize depends on Food, Amount, Name and the gram weight, so each of their
				// setters also announces it.
				OnPropertyChanged("ServingSize");
			}
		}
		private IFood food;
		[DataMemberAttribute]
		virtual public double Amount
		{
			get { return amount; }
			set
			{
				amount = value;
				OnPropertyChanged("Amount");
				OnPropertyChanged("ServingSize");
			}
		}
		private double amount;
		[DataMemberAttribute]
		virtual public double GramWeightPerServing
		{
			get { return gramWeightPerServing; }
			set
			{
				gramWeightPerServing = value;
				OnPropertyChanged("GramWeightPerServing");
				OnPropertyChanged("GramWeight");
				OnPropertyChanged("ServingSize");
			}
		}

		/// <summary>
		/// Total grams for the whole amount; for example 2 servings of 30 g give 60.
		/// </summary>
		public double GramWeight { get { return GramWeightPerServing * Amount; } }

		public string ServingSize
		{
			get
			{
				string s = null;
				// With no name, only a positive amount is shown, rounded to two decimals; for
				// example 2.5 servings at 30 g give "2.5 (75g)".
				if (string.IsNullOrEmpty(Name))
				{
					if (Amount > 0)
					{
						double tempDouble = Amount;
						s = tempDouble.ToString("0.##");
					}
				}
				else
				{
					if (Amount > 0)
						s = string.Format("{0} x {1}", Amount, Name);
					else
						s = (Food == null) ? Name : Food.Name;
				}

				// Without a label the grams stand alone, for example "0g" when Amount is 0.
				// Otherwise they are appended in brackets, so Amount 2, Name "cup" and 30 g per
				// serving give "2 x cup (60g)".
				string gramWeight = (s == null) ? GramWeight.ToString("0.#") + "g" : string.Format(" ({0:0.#}g)", GramWeight);
				return s + gramWeight;
			}
		}

		private double gramWeightPerServing;

		[DataMemberAttribute]
		virtual public string Name
		{
			get { return name; }
			set
			{
				name = value;
				OnPropertyChanged("Name");
				OnPropertyChanged("ServingSize");
			}
		}
		private string name;

		[DataMemberAttribute]
		virtual public string Unit
		{
			get { return unit; }
			set
			{
				unit = value;
				OnPropertyChanged("Unit");
			}
		}
		private string unit;

		[DataMemberAttribute]
		virtual public string URL
		{
			get { return url; }
			set
			{
				url = value;
				OnPropertyChanged("URL");
			}
		}
		private string url;

		public Dictionary<string, ServingNutrient> NutritionProperties { get; set; }

		public double Calories { get; set; }

		public double CaloriesFromFat
		{
			get
			{
				if (Fat == null) return 0;
				// Fat is taken as grams at 9 calories each, capped at total Calories; 12 g of fat
				// gives 108, but with Calories at 100 the result is 100.
				var cFromFat = Fat.Amount * 9; //9 calories per gram of fat
				return (cFromFat > Calories) ? Calories : cFromFat;
			}
		}

		public ServingNutrient Protein { get { return GetNutrient("Protein"); } }
		/// <summary>
		/// Each list holds alternative labels for the same nutrient, and the first label present in
		/// NutritionProperties wins.
		/// </summary>
		public ServingNutrient Fat { get { return GetNutrient(new[] { "Fat", "Total lipid (fat)", "Total lipid fat" }); } }
		public ServingNutrient SaturatedFat { get { return GetNutrient(new[] { "Saturated Fat", "Fatty acids, total saturated", "Fatty acids total saturated" }); } }
		public ServingNutrient Carbohydrate { get { return GetNutrient(new[] { "Carbohydrate", "Carbohydrate, by difference", "Carbohydrate by difference" }); } }
		public ServingNutrient Sugars { get { return GetNutrient(new[] { "Sugars", "Sugars, total", "Sugars total" }); } }
		public ServingNutrient Fiber { get { return GetNutrient(new[] { "Fiber", "Fiber, total dietary", "Fiber total dietary" }); } }
		public ServingNutrient Sodium { get { return GetNutrient(new[] { "Sodium", "Sodium, Na", "Sodium Na" }); } }

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the PropertyChanged event
		/// </summary>
		/// <param name="strPropertyName">The property that has changed</param>
		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
		}
		#endregion

		public CommonFoodServing()
		{
			// Name goes through its setter while unit and url are set on their fields, so all
			// three strings start non-null.
			servingId = Utils.GenID(true);
			Name = string.Empty;
			NutritionProperties = new Dictionary<string, ServingNutrient>();
			unit = string.Empty;
			url = string.Empty;
		}

		public CommonFoodServing(double amount, string description, double gramWeightPerSeving) : this()
		{
			Amount = amount;
			Name = description;
			GramWeightPerServing = gramWeightPerSeving;
		}

		/// <summary>
		/// Copies the source's values, but the copy holds the same NutritionProperties dictionary
		/// instance, and so the same ServingNutrient objects, while Food is replaced by a clone.
		/// </summary>
		public CommonFoodServing(CommonFoodServing measurement) : this()
		{
			Amount = measurement.amount;
			Calories = measurement.Calories;
			Food = (measurement.Food == null) ? null : measurement.Food.Clone();
			GramWeightPerServing = measurement.gramWeightPerServing;
			Name = measurement.name;
			NutritionProperties = measurement.NutritionProperties;
			servingId = measurement.servingId;
			url = measurement.url;
			unit = measurement.unit;
		}

		public override string ToString()
		{
			return string.Format("{0} {1}{2} ({0}x{3})", amount, name ?? string.Empty, (food == null) ? "" : " - " + food.Name, gramWeightPerServing);
		}

		public ServingNutrient GetNutrient(string nutrientName)
		{
			return GetNutrient(new[] { nutrientName });
		}

		public ServingNutrient GetNutrient(string[] nutrientNames)
		{
			ServingNutrient nutrient = null;
			for (int i = 0; i < nutrientNames.Length; i++)
			{
				// Names are tried in order and the loop stops at the first key found.
				if (NutritionProperties.TryGetValue(nutrientNames[i], out nutrient))
					break;
			}

			// When no name matches, a placeholder built from the first name, "N/A" and 0 is
			// returned without being added to the dictionary; an empty array gives it a null name.
			if (nutrient == null)
			{
				nutrient = new ServingNutrient(nutrientNames.FirstOrDefault(), "N/A", 0);
			}

			return nutrient;
		}

		public void Scale(double newAmount)
		{
			// Ratio of new to old amount: scaling an amount of 2 to 3 multiplies every nutrient by
			// 1.5. A zero amount keeps nutrients unchanged and only sets the new amount.
			double multiplier = (amount == 0) ? 1 : newAmount / amount;
			// The field is written directly, so no PropertyChanged is raised for Amount or
			// ServingSize, and Calories is left as it was.
			amount = newAmount;
			foreach (var nutrient in NutritionProperties)
				nutrient.Value.Amount *= multiplier;
		}

		public virtual CommonFoodServing Clone()
		{
			// The clone carries amount, name, gram weight and a cloned Food, but gets a newly
			// generated ID, zero Calories and an empty nutrient dictionary.
			return new CommonFoodServing(Amount, Name, GramWeightPerServing)
			{
				Food = (Food == null) ? null : Food.Clone()
			};
		}
	}
}
