/*
 * Holds a food's nutrition facts for one measurement of that food. The food itself is read through
 * the measurement rather than stored separately. Only Measurement and NutritionProperties are
 * DataMembers, so Calories and the named nutrients are not serialized and start from the
 * constructor's defaults after deserialization.
 */
using PelteDex.Shared.Nutrition.USDA;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace PelteDex.Shared.Nutrition
{
    [KnownType(typeof(USDAFood))]
    [KnownType(typeof(USDAServiceMeasurement))]
    [DataContract]
    public class NutritionData
    {
        /// <summary>
        /// Returns null whenever no measurement is set.
        /// </summary>
        public IFood Food
        {
            get
            {
                if (Measurement != null)
                    return Measurement.Food;
                else
                    return null;
            }
        }

        [DataMember]
        public IFoodMeasurement Measurement { get; set; }
        [DataMember]
        public Dictionary<string, NutrientUnit> NutritionProperties { get; set; }

        public double Calories { get; set; }
        /// <summary>
        /// This is a the calories that come from "Fat" (for now).
        /// </summary>
        public double CaloriesFromFat
        {
            // Fat is counted at 9 calories per unit of Fat.Quantity, and the result never exceeds
            // Calories. For example, Fat 10 gives 90, but with Calories 80 the result is 80.
            get
            {
                // Fat is set in the constructor, but the setter can still make it null, which
                // yields 0.
                if (Fat == null)
                    return 0;

                double fatCals = Fat.Quantity * 9;

                if (fatCals > this.Calories)
                    return this.Calories;
                else
                    return fatCals;
            }
        }
        public NutrientUnit Protein { get; set; }
        public NutrientUnit Fat { get; set; }
        public NutrientUnit SaturatedFat { get; set; }
        public NutrientUnit Carbohydrate { get; set; }
        public NutrientUnit Sugars { get; set; }
        public NutrientUnit Fiber { get; set; }
        public NutrientUnit Sodium { get; set; }
        

        /// <summary>
        /// Every nutrient starts as a fresh NutrientUnit, and the property dictionary starts empty,
        /// so readers such as CaloriesFromFat and GetNutrient do not meet null in a newly built
        /// instance.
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

        public NutritionData(IFoodMeasurement measurement) : this() {
            Measurement = measurement;
        }

        /// <summary>
        /// A name missing from NutritionProperties yields a new NutrientUnit("N/A", 0) instead of
        /// null. That fallback is not added to the dictionary.
        /// </summary>
        private NutrientUnit GetNutrient(string nutrientName)
        {
            NutrientUnit retPropery;

            if (!NutritionProperties.TryGetValue(nutrientName, out retPropery))
                retPropery = new NutrientUnit("N/A", 0);

            return retPropery;
        }

        public void SetOverriddenCalories(int? calories) {
            if (calories.HasValue)
            {
            }
        }
    }
}
