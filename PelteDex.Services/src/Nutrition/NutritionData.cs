using System.Collections.Generic;
using System.Linq;

namespace PelteDex.Services.Nutrition
{
    /// <summary>
    /// Nutrition facts for one ingredient at the serving size given by Measurement.
    /// </summary>
    public class NutritionData
    {
        /// <summary>
        /// Returns null when no measurement has been assigned, as with the parameterless
        /// constructor.
        /// </summary>
        public IFood Food
        {
            get
            {
                if (Measurement != null)
                    return Measurement.Food;
                return null;
            }
        }
        public IFoodMeasurement Measurement { get; set; }

        public Dictionary<string, NutrientUnit> NutritionProperties { get; set; }

        /// <summary>
        /// The number of calories associated with this food at the current serving size.
        /// </summary>
        public double Calories { get; set; }

        /// <summary>
        /// The number of calories from fat associated with this food at the current serving size.
        /// </summary>
        public double CaloriesFromFat
        {
            get
            {
                // The constructor sets Fat, so this branch only runs if a caller later assigns
                // null.
                if (Fat == null)
                    return 0;
                // Fat gives 9 calories per gram, so 10 g of fat gives 90 calories.
                double caloriesFromFat = (Fat.Quantity * 9);
                // Capped at Calories so fat calories never exceed the total; with 10 g of fat and
                // Calories of 80 this returns 80, and with Calories left at 0 it returns 0.
                return (caloriesFromFat <= Calories) ? caloriesFromFat : Calories;
            }
        }

        /// <summary>
        /// The protein in the current serving size.
        /// </summary>
        public NutrientUnit Protein { get; set; }

        /// <summary>
        /// The fat in the current serving size.
        /// </summary>
        public NutrientUnit Fat { get; set; }

        /// <summary>
        /// The saturated fats contained in the current serving size.
        /// </summary>
        public NutrientUnit SaturatedFat { get; set; }

        /// <summary>
        /// The carbohydrate in the current serving size.
        /// </summary>
        public NutrientUnit Carbohydrate { get; set; }

        /// <summary>
        /// The sugars in the current serving size.
        /// </summary>
        public NutrientUnit Sugars { get; set; }

        /// <summary>
        /// The fiber in the current serving size.
        /// </summary>
        public NutrientUnit Fiber { get; set; }

        /// <summary>
        /// The sodium in the current serving size.
        /// </summary>
        public NutrientUnit Sodium { get; set; }

        /// <summary>
        /// Every nutrient starts as a zero quantity with an empty unit rather than null, so totals
        /// can sum over any ingredient without null checks.
        /// </summary>
        public NutritionData()
        {
            NutritionProperties = new Dictionary<string, NutrientUnit>();
            Calories = 0;
            Protein = new NutrientUnit();
            Fat = new NutrientUnit();
            SaturatedFat = new NutrientUnit();
            Carbohydrate = new NutrientUnit();
            Sugars = new NutrientUnit();
            Fiber = new NutrientUnit();
            Sodium = new NutrientUnit();
        }

        public NutritionData(IFoodMeasurement measurement)
            : this()
        {
            Measurement = measurement;
        }

        private NutrientUnit GetNutrient(string nutrientName)
        {
            NutrientUnit nutrient;
            if (!NutritionProperties.TryGetValue(nutrientName, out nutrient))
            {
                // A missing nutrient comes back as a zero quantity with unit "N/A" and is not
                // added to the dictionary.
                nutrient = new NutrientUnit("N/A", 0);
            }
            return nutrient;
        }

        public void SetOverriddenCalories(int? calories)
        {
            if (calories.HasValue)
            {
            }
        }
    }
}
