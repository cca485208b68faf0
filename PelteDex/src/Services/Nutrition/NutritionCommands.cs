/*
 * Defines the shared routed UI commands, for finding foods, getting measurements, getting
 * nutrition, starting over and converting units, that windows can bind handlers to and raise.
 */
using System.Windows.Input;

namespace PelteDex.Services.Nutrition
{
    public static class NutritionCommands
    {
        public static RoutedUICommand FindFoodsCommand = new RoutedUICommand("FindFoods", "FindFoodsCommand", typeof(NutritionCommands));
        public static RoutedUICommand GetMeasurementsCommand = new RoutedUICommand("GetMeasurements", "GetMeasurementsCommand", typeof(NutritionCommands));
        public static RoutedUICommand GetNutritionCommand = new RoutedUICommand("GetNutrition", "GetNutritionCommand", typeof(NutritionCommands));
        public static RoutedUICommand RestartCommand = new RoutedUICommand("Restart", "RestartCommand", typeof(NutritionCommands));
        public static RoutedUICommand ConvertUnitsCommand = new RoutedUICommand("ConvertUnits", "ConvertUnitsCommand", typeof(NutritionCommands));
    }
}
