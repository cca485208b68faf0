/*
 * Rejects a value whose string form is empty or only whitespace, giving the localized
 * IngredientNameRequired error; every other value is valid.
 */
using System;
using System.Windows.Controls;
using PelteDex.Shared;
 
namespace PelteDex.Validators {
    public class WineRegionValidationRule : ValidationRule {
        public string ErrorMessage { get; set; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo) {
            // Null turns into an empty string here, and text such as "  " also counts as missing.
            string vStr = Convert.ToString(value);
            if (String.IsNullOrWhiteSpace(vStr)) {
                return new ValidationResult(false, I18nUtils.GetString("Errors", "IngredientNameRequired"));
            } else {
                return ValidationResult.ValidResult;
            }
        }
    }
}
