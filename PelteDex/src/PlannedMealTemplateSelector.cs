/*
 * Returns GroupTemplate for a PlannedMealGroup item and MealTemplate for a PlannedMealBase item,
 * with the group test done first. Any other item gets null, which leaves WPF to use its default
 * presentation.
 */
using System.Windows;
using System.Windows.Controls;
using PelteDex.Shared;

namespace PelteDex
{
   public class PlannedMealTemplateSelector : DataTemplateSelector
    {
        public DataTemplate GroupTemplate { get; set; }
        public DataTemplate MealTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate template = null;

            if (item is PlannedMealGroup)
            {
                template = GroupTemplate;
            }
            else if (item is PlannedMealBase)
            {
                template = MealTemplate;
            }

            return template;
        }
    }
}
