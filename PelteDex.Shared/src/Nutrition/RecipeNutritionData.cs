/*
 * Totals the nutrition of a recipe's ingredients, summing each nutrient across the NutritionData
 * entries in IngredientNutrition. Every property is computed again on each read from the list's
 * current contents, so nothing is cached and changes to the list show at once. Fixed nutrients sum
 * their quantities and take their unit from the first ingredient; NutritionProperties does the
 * same key by key for whatever nutrients the ingredients carry. CaloriesFromFat builds on Fat and
 * Calories.
 */
using System.Collections.Generic;
using System.Linq;
using PelteDex.Shared.Nutrition.USDA;

namespace PelteDex.Shared.Nutrition
{
    public class RecipeNutritionData
    {
        /// <summary>
        /// No member of this class reads Recipe; it only travels with the data.
        /// </summary>
        public IRecipe Recipe { get; set; }
        public List<NutritionData> IngredientNutrition { get; set; }

        /// <summary>
        /// A dictionary of nutrition data for a recipe that contains only which nutrition properties
        /// this recipe's ingredients possess values/units for and tallies of the total across ingredients
        /// </summary>
        public Dictionary<string, NutrientUnit> NutritionProperties
        {
            get
            {
                // Rebuilt from scratch on every get, so callers should keep the result rather than
                // reading the property in a loop.
                var properties = new Dictionary<string, NutrientUnit>();

                foreach (var nutr in IngredientNutrition)
                {
                    foreach (var pair in nutr.NutritionProperties)
                    {
                        if (properties.ContainsKey(pair.Key))
                        {
                            // The total is added to the unit object made below, so the
                            // ingredient's own NutrientUnit is left unchanged.
                            properties[pair.Key].Quantity += pair.Value.Quantity;
                        }
                        else
                        {
                            // The unit comes from the first ingredient that has the key, and later
                            // quantities are added without checking their units: Iron at 1.5 mg
                            // and then at 2 mg gives 3.5 mg.
                            properties.Add(pair.Key, new NutrientUnit(pair.Value.Unit, pair.Value.Quantity));
                        }
                    }
                }

                return properties;
            }
        }

        #region Nutrition Data Properties
        public double Calories
        {
            get
            {
                // An empty list sums to 0.
                return IngredientNutrition.Sum(food => food.Calories);
            }
        }

        public double CaloriesFromFat
        {
            get
            {
                // Fat always returns a new NutrientUnit, so in practice the result comes from the
                // lines below.
                if (Fat == null)
                    return 0;

                // Uses 9 calories per unit of fat: 10 of fat gives 90.
                double val = Fat.Quantity * 9;

                // Capped at the recipe's total, so with 10 of fat but Calories of 80 the result is
                // 80.
                if(val > Calories)
                    return Calories;

                return val;
            }
        }

        public NutrientUnit Protein
        {
            get
            {
                // Each entry and its Protein must be non-null, or the sum throws; the same holds
                // for every nutrient property below.
                var val = IngredientNutrition.Sum(food => food.Protein.Quantity);
                var first = IngredientNutrition.FirstOrDefault();
                // With no ingredients the result is an empty unit and a quantity of 0.
                var unit = first == null ? string.Empty : first.Protein.Unit;
                return new NutrientUnit(unit, val);
            }
        }

        public NutrientUnit Fat
        {
            get
            {
                var val = IngredientNutrition.Sum(food => food.Fat.Quantity);
                var first = IngredientNutrition.FirstOrDefault();
                var unit = first == null ? string.Empty : first.Fat.Unit;
                return new NutrientUnit(unit, val);
            }
        }

        public NutrientUnit SaturatedFat
        {
            get
            {
                var val = IngredientNutrition.Sum(food => food.SaturatedFat.Quantity);
                var first = IngredientNutrition.FirstOrDefault();
                var unit = first == null ? string.Empty : first.SaturatedFat.Unit;
                return new NutrientUnit(unit, val);
            }
        }

        public NutrientUnit Carbohydrate
        {
            get
            {
                var val = IngredientNutrition.Sum(food => food.Carbohydrate.Quantity);
                var first = IngredientNutrition.FirstOrDefault();
                var unit = first == null ? string.Empty : first.Carbohydrate.Unit;
                return new NutrientUnit(unit, val);
            }
        }

        public NutrientUnit Sugars
        {
            get
            {
                var val = IngredientNutrition.Sum(food => food.Sugars.Quantity);
                var first = IngredientNutrition.FirstOrDefault();
                var unit = first == null ? string.Empty : first.Sugars.Unit;
                return new NutrientUnit(unit, val);
            }
        }

        public NutrientUnit Fiber
        {
            get
            {
                var val = IngredientNutrition.Sum(food => food.Fiber.Quantity);
                var first = IngredientNutrition.FirstOrDefault();
                // Unlike the other nutrients, an empty list gives the unit "N/A" instead of an
                // empty string.
                var unit = first == null ? "N/A" : first.Fiber.Unit;
                return new NutrientUnit(unit, val);
            }
        }

        public NutrientUnit Sodium
        {
            get
            {
                var val = IngredientNutrition.Sum(food => food.Sodium.Quantity);
                var first = IngredientNutrition.FirstOrDefault();
                var unit = first == null ? string.Empty : first.Sodium.Unit;
                return new NutrientUnit(unit, val);
            }
        }
        #endregion

        public RecipeNutritionData()
        {
            // The list starts empty, so every property works before any ingredient is added, while
            // Recipe stays null.
            IngredientNutrition = new List<NutritionData>();
        }
    }
}
