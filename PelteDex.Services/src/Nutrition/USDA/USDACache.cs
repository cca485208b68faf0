using System.Collections.Generic;
using PelteDex.Shared;
using PelteDex.Shared.USDA;

namespace PelteDex.Services.Nutrition.USDA
{
    /// <summary>
    /// Looks foods, their servings and their nutrition up in the local nutrition database or on the USDA
    /// nutrient database's web pages, as the search method says.
    /// </summary>
    public class USDACache
    {
        public IEnumerable<USDAFood> GetFoods(string food, string categoryId, UsdaSearchMethod method)
        {
            if (method == UsdaSearchMethod.LocalDB)
                return new USDADatabase().SearchFoods(food, categoryId);
            return USDASearchService.SearchFoods(food, categoryId);
        }

        public IEnumerable<USDAServiceServing> GetMeasurements(USDAFood food)
        {
            return GetMeasurements(food, UsdaSearchMethod.LocalDB);
        }

        public IEnumerable<USDAServiceServing> GetMeasurements(USDAFood food, UsdaSearchMethod method)
        {
            if (method == UsdaSearchMethod.LocalDB)
                return new USDADatabase().GetMeasurements(food);
            return USDASearchService.GetMeasurements(food);
        }

        public CommonFoodServing GetNutrition(CommonFoodServing serving, double amount, UsdaSearchMethod method)
        {
            if (method == UsdaSearchMethod.LocalDB)
                return new USDADatabase().GetNutrition(serving, amount);
            return USDASearchService.GetNutrition(serving, amount);
        }
    }
}
