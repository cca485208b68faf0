using System;
using System.Windows;
using System.Windows.Documents;
using PelteDex.Shared;

namespace PelteDex
{
    /// <summary>
    /// Builds the printable FlowDocuments of the print previews.
    /// </summary>
    public class FlowDocumentPrinter
    {
        /// <summary>
        /// A recipe as a document: name, description, servings and time, each section's
        /// ingredients, the directions and the note.
        /// </summary>
        public static FlowDocument GenerateRecipeView(IRecipe recipe)
        {
            var doc = new FlowDocument { FontFamily = new System.Windows.Media.FontFamily("Segoe UI"), FontSize = 12, PagePadding = new Thickness(40) };
            doc.Blocks.Add(new Paragraph(new Bold(new Run(recipe.Name))) { FontSize = 20 });
            if (!String.IsNullOrEmpty(recipe.Description))
            {
                doc.Blocks.Add(new Paragraph(new Italic(new Run(recipe.Description))));
            }
            doc.Blocks.Add(new Paragraph(new Run(String.Format("{0}: {1}    {2}: {3}",
                I18nUtils.GetString("Strings", "Servings"), recipe.Servings,
                I18nUtils.GetString("Strings", "PrepTime"), TimeSpan.FromSeconds(recipe.PrepTime)))));

            foreach (IRecipeSection section in recipe.Sections)
            {
                if (section.Ingredients.Count == 0)
                {
                    continue;
                }
                doc.Blocks.Add(new Paragraph(new Bold(new Run(section.Name))) { FontSize = 14 });
                var list = new List();
                foreach (IIngredient ingredient in section.Ingredients)
                {
                    list.ListItems.Add(new ListItem(new Paragraph(new Run(ingredient.ToString()))));
                }
                doc.Blocks.Add(list);
            }

            doc.Blocks.Add(new Paragraph(new Bold(new Run(I18nUtils.GetString("Strings", "Directions")))) { FontSize = 14 });
            doc.Blocks.Add(new Paragraph(new Run(recipe.Directions)));
            if (!String.IsNullOrEmpty(recipe.Note))
            {
                doc.Blocks.Add(new Paragraph(new Italic(new Run(recipe.Note))));
            }
            return doc;
        }
    }
}
