/*
 * The nutrition label WinUSDANutritionMultiple shows for a whole recipe: a NutritionLabel whose
 * Nutrition is the recipe's RecipeNutritionData.
 */
namespace PelteDex
{
    public class RecipeNutritionLabel : NutritionLabel
    {
    }
}
