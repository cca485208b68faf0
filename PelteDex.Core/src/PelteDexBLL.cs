using System;
using System.Collections.Generic;
using System.Linq;

namespace PelteDex.Core
{
    /// <summary>
    /// Builds shopping lists from planned meals. Ingredients are matched by exact Name, so names
    /// differing only in case or spacing stay separate.
    /// </summary>
    public class PelteDexBLL
    {
        // define the body of the method
        public static List<IIngredient>
            CreateShoppingList(IEnumerable<IPlannedMeal> meals)
        {
            // define the list to hold the shopping list
            List<IIngredient> shoppingList = new List<IIngredient>();

            // define a Dictionary for merging the ingredients together
            Dictionary<String, IIngredient> ingredients =
                new Dictionary<String, IIngredient>();

            // define a collection of the ingredients for all of the meals
            IEnumerable<IIngredient> mealIngredients = meals.SelectMany((m) => m.Recipe.Ingredients);

            // define the variables used while merging the ingredients
            IIngredient ingredient;
            // Nullable because GetSupportedMeasurement yields no value for a measurement it cannot
            // convert, such as "whole" or "cloves".
            MeasurementConverter.Unit? unit;
            MeasurementConverter.Unit? newUnit;
            double newQuantity;

            // loop through the ingredients, adding them to the dictionary
            foreach (IIngredient ing in mealIngredients)
            {
                // check to see if the collection already has the ingredient
                if (ingredients.ContainsKey(ing.Name))
                {
                    // get the ingredient
                    ingredient = ingredients[ing.Name];

                    // get the unit's
                    unit = MeasurementConverter.GetSupportedMeasurement(ingredient.Measurement);
                    // Both units must resolve before merging. If either is unknown, the incoming
                    // ingredient goes to the list as its own entry and the merged one keeps its
                    // quantity.
                    newUnit = MeasurementConverter.GetSupportedMeasurement(ing.Measurement);

                    // try to add the two together
                    if (unit.HasValue && newUnit.HasValue)
                    {
                        // convert new unit to the old unit
                        newQuantity = MeasurementConverter.ConvertMeasurement(ing.Quantity, "Water", unit.Value, newUnit.Value);
                        // The dictionary holds a clone, so adding here never changes the recipe's
                        // own ingredient. Servings on the planned meal are not applied, so
                        // quantities are per recipe as written.
                        ingredients[ing.Name].Quantity += newQuantity;
                    }
                    else
                    {
                        // we don't know how to merge the unit's, add the ingredient as is. E.g. 1 whole, 4 cloves
                        shoppingList.Add(ing);
                    }
                }
                else
                {
                    // add a copy of the ingredient to the list so the recipe itself is not changed
                    ingredients.Add(ing.Name, ing.Clone());
                }
            }

            // assign the merged ingredients to the shopping list
            shoppingList.AddRange(ingredients.Values);

            // return the shopping list
            return shoppingList;
        }


    }
}
