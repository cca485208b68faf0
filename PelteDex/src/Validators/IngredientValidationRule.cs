/*
 * Validation rule that rejects a value whose string form is empty or only whitespace, giving the
 * localized IngredientNameRequired error; every other value is valid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PelteDex.Core;
using PelteDex.Shared;
 
namespace PelteDex.Validators {
    public class IngredientValidationRule : ValidationRule {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo) {
            // Convert.ToString returns an empty string for null, so a null value also fails.
            string vStr = Convert.ToString(value);
            if (String.IsNullOrWhiteSpace(vStr)) {
                return new ValidationResult(false, I18nUtils.GetString("Errors", "IngredientNameRequired"));
            } else {
                return ValidationResult.ValidResult;
            }
        }
    }
}
