/*
 * Two WPF value converters that turn a bound value into a Visibility: the first hides an element
 * when a bool is true, and the second hides it for empty, unset, negative-number or
 * nameless-region values.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace PelteDex.Converters {
    public class BoolToInvertedVisibilityConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try {
                // True maps to Collapsed and false to Visible, which is the reverse of a plain
                // bool-to-visibility mapping.
                bool boolValue = (bool)value;
                if (boolValue) return Visibility.Collapsed;
                return Visibility.Visible;
            }
            catch {
                return 1;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Only source-to-target conversion is supported, so a two-way binding would throw
            // here.
            throw new NotImplementedException();
        }
    }

    public class VisibleIfNotNullConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            try {
                var stringValue = System.Convert.ToString(value);
                int intValue = -1;
                // Collapsed for null, unset, blank text, a negative integer such as "-1", or an
                // IWineRegion whose RegionName is blank; "0" and "abc" stay Visible.
                if (value == null || string.IsNullOrWhiteSpace(stringValue) || value == System.Windows.DependencyProperty.UnsetValue
                    || ((int.TryParse(stringValue, out intValue) && intValue < 0) || 
                        ((value is PelteDex.Shared.IWineRegion) && string.IsNullOrWhiteSpace(((PelteDex.Shared.IWineRegion)value).RegionName))))
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
            catch {
                return 1;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
