/*
 * The commands WinMealPlanner.xaml binds, declared the way PelteDexCommands declares its own, and
 * the views the planner switches between (ChangeView's parameter names one).
 */
using System.Windows.Input;

namespace PelteDex
{
    public class MealPlannerCommands
    {
        public static RoutedUICommand ChangeServings = new RoutedUICommand("ChangeServings", "ChangeServings", typeof(MealPlannerCommands));
        public static RoutedUICommand ChangeView = new RoutedUICommand("ChangeView", "ChangeView", typeof(MealPlannerCommands));
        public static RoutedUICommand CopyToDate = new RoutedUICommand("CopyToDate", "CopyToDate", typeof(MealPlannerCommands));
        public static RoutedUICommand CreateShoppingList = new RoutedUICommand("CreateShoppingList", "CreateShoppingList", typeof(MealPlannerCommands));
        public static RoutedUICommand ViewRecipe = new RoutedUICommand("ViewRecipe", "ViewRecipe", typeof(MealPlannerCommands));
    }

    public enum ViewType
    {
        List,
        Day,
        Week,
        Month
    }
}
