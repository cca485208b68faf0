using System;
using System.Collections.Generic;
using System.Linq;
using PelteDex.Core;

namespace PelteDex.Services.Nutrition
{
    /// <summary>
    /// Recipe-wide totals, recalculated from IngredientNutrition on every read rather than cached.
    /// </summary>
    public class RecipeNutritionData
    {
        public IRecipe Recipe { get; set; }
        public List<NutritionData> IngredientNutrition { get; set; }

        /// <summary>
        /// Builds a new dictionary on each read; with two ingredients holding 5 and 3 of a
        /// nutrient, the entry totals 8 and takes the first ingredient's unit.
        /// </summary>
        public Dictionary<string, NutrientUnit> NutritionProperties
        {
            get
            {
                var nutritionProperties = new Dictionary<string, NutrientUnit>();
                foreach (NutritionData ingredientData in IngredientNutrition)
                {
                    foreach (var property in ingredientData.NutritionProperties)
                    {
                        // Units are not compared, so quantities in different units are added as
                        // plain numbers.
                        if (nutritionProperties.ContainsKey(property.Key))
                        {
                            // If the first entry for a key was stored as null, this line throws
                            // when a later ingredient has the same key.
                            nutritionProperties[property.Key].Quantity += property.Value.Quantity;
                        }
                        else
                        {
                            // Creates a copy, so adding to the total leaves the ingredient's own
                            // NutrientUnit unchanged.
                            var total = (property.Value == null) ? null : new NutrientUnit(property.Value.Unit, property.Value.Quantity);
                            nutritionProperties.Add(property.Key, total);
                        }
                    }
                }
                return nutritionProperties;
            }
        }

        public double Calories { get { return IngredientNutrition.Sum(food => food.Calories); } }

        /// <summary>
        /// Works like the per-ingredient version, but applied to the summed fat and summed
        /// calories.
        /// </summary>
        public double CaloriesFromFat
        {
            get
            {
                if (Fat == null)
                    return 0;
                // With 4 g and 6 g of fat, Fat totals 10 and this gives 90, capped at the summed
                // Calories.
                double caloriesFromFat = (Fat.Quantity * 9);
                return (caloriesFromFat <= Calories) ? caloriesFromFat : Calories;
            }
        }

        /// <summary>
        /// Every nutrient getter sums the quantities and takes the unit from the first ingredient
        /// only; an empty list gives 0 with an empty unit.
        /// </summary>
        public NutrientUnit Protein
        {
            get
            {
                var quantity = IngredientNutrition.Sum(food => food.Protein.Quantity);
                var firstFood = IngredientNutrition.FirstOrDefault();
                var unit = (firstFood == null) ? String.Empty : firstFood.Protein.Unit;
                return new NutrientUnit(unit, quantity);
            }
        }

        public NutrientUnit Fat
        {
            get
            {
                var quantity = IngredientNutrition.Sum(food => food.Fat.Quantity);
                var firstFood = IngredientNutrition.FirstOrDefault();
                var unit = (firstFood == null) ? String.Empty : firstFood.Fat.Unit;
                return new NutrientUnit(unit, quantity);
            }
        }

        public NutrientUnit SaturatedFat
        {
            get
            {
                var quantity = IngredientNutrition.Sum(food => food.SaturatedFat.Quantity);
                var firstFood = IngredientNutrition.FirstOrDefault();
                var unit = (firstFood == null) ? String.Empty : firstFood.SaturatedFat.Unit;
                return new NutrientUnit(unit, quantity);
            }
        }

        public NutrientUnit Carbohydrate
        {
            get
            {
                var quantity = IngredientNutrition.Sum(food => food.Carbohydrate.Quantity);
                var firstFood = IngredientNutrition.FirstOrDefault();
                var unit = (firstFood == null) ? String.Empty : firstFood.Carbohydrate.Unit;
                return new NutrientUnit(unit, quantity);
            }
        }

        public NutrientUnit Sugars
        {
            get
            {
                var quantity = IngredientNutrition.Sum(food => food.Sugars.Quantity);
                var firstFood = IngredientNutrition.FirstOrDefault();
                var unit = (firstFood == null) ? String.Empty : firstFood.Sugars.Unit;
                return new NutrientUnit(unit, quantity);
            }
        }

        public NutrientUnit Fiber
        {
            get
            {
                var quantity = IngredientNutrition.Sum(food => food.Fiber.Quantity);
                var firstFood = IngredientNutrition.FirstOrDefault();
                // With no ingredients, Fiber reports "N/A" as its unit, while the other nutrients
                // report an empty string.
                var unit = (firstFood == null) ? "N/A" : firstFood.Fiber.Unit;
                return new NutrientUnit(unit, quantity);
            }
        }

        public NutrientUnit Sodium
        {
            get
            {
                var quantity = IngredientNutrition.Sum(food => food.Sodium.Quantity);
                var firstFood = IngredientNutrition.FirstOrDefault();
                var unit = (firstFood == null) ? String.Empty : firstFood.Sodium.Unit;
                return new NutrientUnit(unit, quantity);
            }
        }

        public RecipeNutritionData()
        {
            IngredientNutrition = new List<NutritionData>();
        }
    }
}
