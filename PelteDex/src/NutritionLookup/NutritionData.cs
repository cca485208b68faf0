using System.Collections.Generic;

namespace PelteDex.NutritionLookup {
	/// <summary>
	/// Represents the nutrition information for a particular food.
	/// </summary>
	public class NutritionData {
		#region Public Properties

		/// <summary>
		/// Gets the food represented by this class. If no Food is found, returns null.
		/// </summary>
		public IFood Food {
			get {
				if (Measurement != null) {
					return Measurement.Food;
				}

				return null;
			}
		}

		/// <summary>
		/// Gets or sets the measurement, i.e. the food and a quantity like 1/2 cup. Can be null if no nutrition data was found.
		/// </summary>
		/// <remarks>
		/// If the measurement property is actually set, all the other properties of this class are populated.n
		/// </remarks>
		public IFoodMeasurement Measurement { get; set; }

		/// <summary>
		/// Gets or sets a dictionary of additional nutrition properties for this food. All the standard
		/// properties also have slots here. If all of this data isn't available, this dictionary will be empty.
		/// </summary>
		public Dictionary<string, NutrientUnit> NutritionProperties { get; set; }

		/// <summary>
		/// Gets or sets the calories.
		/// </summary>
		public double Calories { get; set; }

		/// <summary>
		/// Gets the calories from fat.
		/// </summary>
		/// <remarks>
		/// This is Fat * 9 unless it exceeds the total Calories, in which case it is capped at the calories total.
		/// </remarks>
		public double CaloriesFromFat {
			get {
				if (Fat == null) {
					return 0;
				}

				double fatCal = Fat.Quantity * 9;

				if (fatCal > Calories) {
					return Calories;
				} else {
					return fatCal;
				}
			}
		}


		/// <summary>
		/// Gets or sets the protein in grams.
		/// </summary>
		public NutrientUnit Protein { get; set; }

		/// <summary>
		/// Gets or sets the fat in grams.
		/// </summary>
		public NutrientUnit Fat { get; set; }

		/// <summary>
		/// Gets or sets the saturated fat in grams.
		/// </summary>
		public NutrientUnit SaturatedFat { get; set; }

		/// <summary>
		/// Gets or sets the carbohydrate in grams.
		/// </summary>
		public NutrientUnit Carbohydrate { get; set; }

		/// <summary>
		/// Gets or sets the sugars in grams.
		/// </summary>
		public NutrientUnit Sugars { get; set; }

		/// <summary>
		/// Gets or sets the fiber in grams.
		/// </summary>
		public NutrientUnit Fiber { get; set; }

		/// <summary>
		/// Gets or sets the sodium in mg.
		/// </summary>
		public NutrientUnit Sodium { get; set; }
		#endregion Public Properties

		public NutritionData() {
			this.NutritionProperties = new Dictionary<string, NutrientUnit>();
			this.Calories = 0;
			this.Protein = new NutrientUnit();
			this.Fat = new NutrientUnit();
			this.SaturatedFat = new NutrientUnit();
			this.Carbohydrate = new NutrientUnit();
			this.Sugars = new NutrientUnit();
			this.Fiber = new NutrientUnit();
			this.Sodium = new NutrientUnit();
		}

		public NutritionData(IFoodMeasurement measurement) : this() {
			this.Measurement = measurement;
		}

		/// <summary>
		/// Gets the value of a specific nutrition item by name; used when loading generic food item info
		/// from an external data source. Returns 0 if the nutrient is not found.
		/// </summary>
		/// <param name="nutrientName">Name of the nutrient.</param>
		/// <returns></returns>
		private NutrientUnit GetNutrient(string nutrientName){
			NutrientUnit toReturn = null;

			if (!this.NutritionProperties.TryGetValue(nutrientName, out toReturn)) {
				toReturn = new NutrientUnit("N/A", 0);
			}

			return toReturn;
		}

		/// <summary>
		/// Overridden calories are not applied; this method has no effect.
		/// </summary>
		/// <param name="calories"></param>
		public void SetOverriddenCalories(int? calories) {
		}
	}
}
