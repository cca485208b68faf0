/*
 * Defines three shared routed UI commands, for finding foods, getting measurements and getting
 * nutrition, that windows can bind handlers to and raise.
 */
using System.Windows.Input;

namespace PelteDex.Services.Nutrition
{
    public static class NutritionCommands
    {
        public static RoutedUICommand FindFoodsCommand = new RoutedUICommand("FindFoods", "FindFoodsCommand", typeof(NutritionCommands));
        public static RoutedUICommand GetMeasurementsCommand = new RoutedUICommand("GetMeasurements", "GetMeasurementsCommand", typeof(NutritionCommands));
        public static RoutedUICommand GetNutritionCommand = new RoutedUICommand("GetNutrition", "GetNutritionCommand", typeof(NutritionCommands));
    }
}
