using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelteDex.Shared;

namespace PelteDex.Services
{
    /// <summary>
    /// The nutrition of a whole recipe: one serving whose calories, grams and nutrients are the totals of
    /// the ingredients' servings, summed again whenever IngredientNutrition changes. A nutrient keeps the
    /// unit of the first ingredient that has it.
    /// </summary>
    public class RecipeNutritionData : CommonFoodServing
    {
        public IRecipe Recipe { get; set; }
        public ObservableCollection<CommonFoodServing> IngredientNutrition { get; private set; }

        public RecipeNutritionData() : base(1, string.Empty, 0)
        {
            IngredientNutrition = new ObservableCollection<CommonFoodServing>();
            IngredientNutrition.CollectionChanged += (s, e) => Total();
        }

        private void Total()
        {
            var totals = new Dictionary<string, ServingNutrient>();
            foreach (CommonFoodServing ingredient in IngredientNutrition)
            {
                foreach (var nutrient in ingredient.NutritionProperties)
                {
                    ServingNutrient total;
                    if (totals.TryGetValue(nutrient.Key, out total))
                        total.Amount += nutrient.Value.Amount;
                    else
                        totals.Add(nutrient.Key, new ServingNutrient(nutrient.Value.Name, nutrient.Value.Unit, nutrient.Value.Amount) { Serving = this });
                }
            }

            NutritionProperties = totals;
            Calories = IngredientNutrition.Sum(i => i.Calories);
            GramWeightPerServing = IngredientNutrition.Sum(i => i.GramWeight);
        }
    }
}
