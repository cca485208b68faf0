/*
 * A one-way WPF value converter that adds a numeric binding parameter to the bound value. For
 * example, a value of 10 with parameter 2.5 gives 12.5. Converting back always throws
 * NotSupportedException.
 */
using System;
using System.Windows.Data;
using PelteDex.Shared;


namespace PelteDex.Converters.Math
{
    #region A - G

    public class AdditionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //must include parameter
            if (value == null || parameter == null)
                return value;
            // If either side cannot be converted to double, the original value is returned and the
            // binding does not fail.
            try
            {
                double v1 = System.Convert.ToDouble(value);
                double v2 = System.Convert.ToDouble(parameter);
                return v1 + v2;
            }
            catch
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    #endregion
}
