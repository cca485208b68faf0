/*
 * Lays out shopping lists and planned meals as FlowDocuments for the print previews, and prints
 * them. Only the members the meal planner and shopping list windows call.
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
    public static class FlowDocumentPrinter
    {
        /// <summary>
        /// A title and one line an item; items already in the basket are struck through.
        /// </summary>
        public static FlowDocument GenerateView(IShoppingList list, int columnWidth)
        {
            FlowDocument doc = GenerateShoppingList(list.Items, list.Name);
            doc.ColumnWidth = columnWidth;
            return doc;
        }

        public static void PrintShoppingList(IEnumerable<IShoppingListItem> items, string title)
        {
            Print(GenerateShoppingList(items, title), title);
        }

        /// <summary>
        /// Every day in date order, its meal times, and the meals of each.
        /// </summary>
        public static FlowDocument GenerateMealList(Dictionary<DateTime, IEnumerable<PlannedMealGroup>> meals, bool includeRecipes)
        {
            FlowDocument doc = new FlowDocument();
            foreach (var day in meals.OrderBy(d => d.Key))
            {
                AddDay(doc, day.Key, day.Value, includeRecipes);
            }
            return doc;
        }

        public static FlowDocument GenerateMealDayView(DateTime day, IEnumerable<PlannedMealGroup> groups, bool includeRecipes)
        {
            FlowDocument doc = new FlowDocument();
            AddDay(doc, day, groups, includeRecipes);
            return doc;
        }

        private static FlowDocument GenerateShoppingList(IEnumerable<IShoppingListItem> items, string title)
        {
            FlowDocument doc = new FlowDocument();
            doc.Blocks.Add(new Paragraph(new Run(title)) { FontSize = 18, FontWeight = FontWeights.Bold });
            List list = new List { MarkerStyle = TextMarkerStyle.Box };
            foreach (IShoppingListItem item in items)
            {
                Paragraph line = new Paragraph(new Run(String.Format("{0:0.##} {1} {2}", item.Quantity, item.Measurement, item.Name)));
                if (item.IsInBasket)
                {
                    line.TextDecorations = TextDecorations.Strikethrough;
                }
                list.ListItems.Add(new ListItem(line));
            }
            doc.Blocks.Add(list);
            return doc;
        }

        private static void AddDay(FlowDocument doc, DateTime day, IEnumerable<PlannedMealGroup> groups, bool includeRecipes)
        {
            doc.Blocks.Add(new Paragraph(new Run(day.ToLongDateString())) { FontSize = 18, FontWeight = FontWeights.Bold });
            foreach (PlannedMealGroup group in groups)
            {
                doc.Blocks.Add(new Paragraph(new Run(group.ToString())) { FontSize = 14, FontWeight = FontWeights.Bold });
                foreach (IPlannedMeal meal in group.Meals)
                {
                    doc.Blocks.Add(new Paragraph(new Run(String.Format("{0} ({1:0.##})", meal.Recipe.Name, meal.Servings))));
                    if (includeRecipes)
                    {
                        IRecipe recipe = meal.ScaledRecipe;
                        List ingredients = new List();
                        foreach (IIngredient ing in recipe.Ingredients)
                        {
                            ingredients.ListItems.Add(new ListItem(new Paragraph(new Run(ing.ToString()))));
                        }
                        doc.Blocks.Add(ingredients);
                        doc.Blocks.Add(new Paragraph(new Run(recipe.Directions)));
                    }
                }
            }
        }

        private static void Print(FlowDocument doc, string title)
        {
            PrintDialog dlg = new PrintDialog();
            if (dlg.ShowDialog() == true)
            {
                doc.PageHeight = dlg.PrintableAreaHeight;
                doc.PageWidth = dlg.PrintableAreaWidth;
                doc.ColumnWidth = dlg.PrintableAreaWidth;
                dlg.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator, title);
            }
        }
    }
}
