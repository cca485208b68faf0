/*
 * Builds WPF FlowDocuments from paragraphs and lists. Every public method starts from
 * NewDocument's shared font and padding, then adds blocks through AddRecipe, AddMealDay or
 * ShoppingListDocument. AddRecipe serves both the single-recipe view and the meal views, and
 * ItemList turns any sequence of strings into a WPF List. Meal documents go day by day, and each
 * day gets a date heading. Within a day, each group gets a meal-time heading and a list of recipe
 * names with servings, optionally followed by the full scaled recipes. Only PrintShoppingList
 * prints; the other methods return the document to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PelteDex.Shared;

namespace PelteDex
{
    /// <summary>
    /// Builds the printable FlowDocuments of the print previews (recipe, shopping list, meals) and
    /// prints a shopping list.
    /// </summary>
    public class FlowDocumentPrinter
    {
        private static FlowDocument NewDocument()
        {
            // The body text is Segoe UI at size 12, and headings set their own FontSize: 20 for
            // titles, 18 for days and 14 for sections.
            return new FlowDocument { FontFamily = new System.Windows.Media.FontFamily("Segoe UI"), FontSize = 12, PagePadding = new Thickness(40) };
        }

        /// <summary>
        /// A recipe as a document: name, description, servings and time, each section's
        /// ingredients, the directions and the note.
        /// </summary>
        public static FlowDocument GenerateRecipeView(IRecipe recipe)
        {
            var doc = NewDocument();
            AddRecipe(doc.Blocks, recipe);
            return doc;
        }

        private static void AddRecipe(BlockCollection blocks, IRecipe recipe)
        {
            blocks.Add(new Paragraph(new Bold(new Run(recipe.Name))) { FontSize = 20 });
            // The description and the note are skipped when null or empty, so no blank paragraph
            // appears.
            if (!String.IsNullOrEmpty(recipe.Description))
            {
                blocks.Add(new Paragraph(new Italic(new Run(recipe.Description))));
            }
            // PrepTime is read as seconds and shown in TimeSpan's default format, so 5400 prints
            // as 01:30:00.
            blocks.Add(new Paragraph(new Run(String.Format("{0}: {1}    {2}: {3}",
                I18nUtils.GetString("Strings", "Servings"), recipe.Servings,
                I18nUtils.GetString("Strings", "PrepTime"), TimeSpan.FromSeconds(recipe.PrepTime)))));

            foreach (IRecipeSection section in recipe.Sections)
            {
                // A section with no ingredients gets no heading at all.
                if (section.Ingredients.Count == 0)
                {
                    continue;
                }
                blocks.Add(new Paragraph(new Bold(new Run(section.Name))) { FontSize = 14 });
                blocks.Add(ItemList(section.Ingredients.Select(i => i.ToString())));
            }

            blocks.Add(new Paragraph(new Bold(new Run(I18nUtils.GetString("Strings", "Directions")))) { FontSize = 14 });
            // The directions form one paragraph, and the Directions heading is added even when
            // they are empty.
            blocks.Add(new Paragraph(new Run(recipe.Directions)));
            if (!String.IsNullOrEmpty(recipe.Note))
            {
                blocks.Add(new Paragraph(new Italic(new Run(recipe.Note))));
            }
        }

        private static List ItemList(IEnumerable<string> lines)
        {
            var list = new List();
            foreach (string line in lines)
            {
                list.ListItems.Add(new ListItem(new Paragraph(new Run(line))));
            }
            return list;
        }

        private static FlowDocument ShoppingListDocument(string title, IEnumerable<IShoppingListItem> items)
        {
            var doc = NewDocument();
            doc.Blocks.Add(new Paragraph(new Bold(new Run(title))) { FontSize = 20 });
            doc.Blocks.Add(ItemList(items.Select(i => i.ToString())));
            return doc;
        }

        /// <summary>
        /// A shopping list in columns of the given width.
        /// </summary>
        public static FlowDocument GenerateView(IShoppingList list, int columnWidth)
        {
            var doc = ShoppingListDocument(list.Name, list.Items);
            // ColumnWidth sets the width of each column, and the document flows into as many
            // columns as the viewer can fit.
            doc.ColumnWidth = columnWidth;
            return doc;
        }

        /// <summary>
        /// Prints the items under the title through the print dialog.
        /// </summary>
        public static void PrintShoppingList(IEnumerable<IShoppingListItem> items, string title)
        {
            var dialog = new PrintDialog();
            // ShowDialog returns a nullable bool, so a cancelled or closed dialog prints nothing.
            if (dialog.ShowDialog() == true)
            {
                var doc = ShoppingListDocument(title, items);
                // Page width and column width both take the printable width, so the list prints in
                // one column per page.
                doc.PageWidth = dialog.PrintableAreaWidth;
                doc.PageHeight = dialog.PrintableAreaHeight;
                doc.ColumnWidth = dialog.PrintableAreaWidth;
                // FlowDocument exposes its paginator only through the IDocumentPaginatorSource
                // interface, and the title also names the print job.
                dialog.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator, title);
            }
        }

        /// <summary>
        /// The meals of each day, by meal time; with includeRecipes, each meal's recipe scaled to
        /// its servings follows.
        /// </summary>
        public static FlowDocument GenerateMealList(Dictionary<DateTime, IEnumerable<PlannedMealGroup>> meals, bool includeRecipes)
        {
            var doc = NewDocument();
            // Days are added in date order whatever the dictionary's order, while groups within a
            // day keep the order they are given.
            foreach (var day in meals.OrderBy(d => d.Key))
            {
                AddMealDay(doc.Blocks, day.Key, day.Value, includeRecipes);
            }
            return doc;
        }

        /// <summary>
        /// The meals of one day, by meal time; with includeRecipes, each meal's recipe follows.
        /// </summary>
        public static FlowDocument GenerateMealDayView(DateTime date, IEnumerable<PlannedMealGroup> groups, bool includeRecipes)
        {
            var doc = NewDocument();
            AddMealDay(doc.Blocks, date, groups, includeRecipes);
            return doc;
        }

        private static void AddMealDay(BlockCollection blocks, DateTime date, IEnumerable<PlannedMealGroup> groups, bool includeRecipes)
        {
            blocks.Add(new Paragraph(new Bold(new Run(date.ToLongDateString()))) { FontSize = 18 });
            foreach (PlannedMealGroup group in groups)
            {
                // The heading is the MealTime value's ToString text.
                blocks.Add(new Paragraph(new Bold(new Run(group.MealTime.ToString()))) { FontSize = 14 });
                // Each meal appears as its recipe name with servings, for example "Pancakes (4)".
                blocks.Add(ItemList(group.Meals.Select(m => String.Format("{0} ({1})", m.Recipe.Name, m.Servings))));
                if (includeRecipes)
                {
                    foreach (IPlannedMeal meal in group.Meals)
                    {
                        // Each scaled recipe follows its group's list in full, in the same layout
                        // as GenerateRecipeView.
                        AddRecipe(blocks, meal.ScaledRecipe);
                    }
                }
            }
        }
    }
}
