/*
 * Stand-in for Xceed DataGrid for WPF's cell validation rules: the base of the project's rules, and the
 * context a rule is given with the cell it checks.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Xceed.Wpf.DataGrid.ValidationRules
{
    public abstract class CellValidationRule
    {
        public abstract ValidationResult Validate(object value, CultureInfo culture, CellValidationContext context);
    }

    public class CellValidationContext
    {
    }
}
