/*
 * Turns the import history setting, file names joined by '|', into the list WinImport's file box
 * shows.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PelteDex.Converters
{
    public class ImportHistoryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as string ?? string.Empty).Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
