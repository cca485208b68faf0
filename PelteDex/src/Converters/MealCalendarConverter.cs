/*
 * Two multi-value converters for the day cells of a MealCalendar. One yields a day's nonempty meal
 * groups for a tooltip. The other yields true when the meal dictionary has an entry for the day.
 * Both return null when there is nothing to show, and both work in one direction only.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using PelteDex.Shared;
using System.Windows;
using System.Windows.Controls;
using Galrador.WPF;
using System.Linq;

namespace PelteDex.Converters
{
    public class MealCalendarToolTipConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IEnumerable<PlannedMealGroup> meals = null;
            // Expects the day's date first and an element inside the calendar second; the
            // MealCalendar is found by walking up the visual tree from that element.
            if (values != null && values.Length == 2 && values[0] is DateTime)
            {
                try
                {
                    DateTime date = (DateTime)values[0];
                    MealCalendar mc =
                        WPFUtils.FindVisualParent<MealCalendar>(values[1] as FrameworkElement);
                    if (mc != null)
                    {
                        var meals2 = mc.Meals;
                        // The lookup needs an exact DateTime match, so a date with a time of day
                        // finds no entry; a missing key and an empty list both give no tooltip.
                        if (!meals2.TryGetValue(date, out meals) || !meals.Any())
                            meals = null;
                    }
                }
                catch { }
            }

            if (meals != null)
            {
                // only return groups that have meals
                return meals.Where(g => g.Meals.Any());
            }
            else
            {
                return null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class MealCalendarConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // values[0] - day
            // values[1] - meals
            if (values == null || values.Length != 2 || !(values[0] is DateTime))
            {
                return null;
            }

            try
            {
                DateTime dt = (DateTime)values[0];
                var meals = values[1] as Dictionary<DateTime, IEnumerable<PlannedMealGroup>>;
                // Returns true or null, never false, so a day with an empty meal list still counts
                // as marked.
                if (meals != null && meals.ContainsKey(dt))
                    return true;
            }
            catch { }

            // Exceptions from the cast or the lookup are swallowed and treated as an unmarked day.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, 
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
