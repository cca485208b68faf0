/*
 * Returns RecipeTemplate for an IRecipe item and WineTemplate for an IWine item, with the recipe
 * test done first. Any other item gets null, which leaves WPF to use its default presentation.
 */
using System.Windows;
using System.Windows.Controls;
using PelteDex.Shared;

namespace PelteDex
{
    public class PairedItemSelector : DataTemplateSelector
    {
        public DataTemplate WineTemplate { get; set; }
        public DataTemplate RecipeTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate template = null;

            if (item is IRecipe)
            {
                template = RecipeTemplate;
            }
            else if (item is IWine)
            {
                template = WineTemplate;
            }

            return template;
        }
    }
}
