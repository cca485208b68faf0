/*
 * WPF validation rule that fails when the value's text is shorter than MinimumLength or, when
 * MaximumLength is positive, longer than it, and then reports ErrorMessage.
 */
using System;
using System.Windows.Controls;
using PelteDex.Core;
using PelteDex.Shared;

namespace PelteDex.Validators {
    public class StringValidationRule : ValidationRule {
        /// <summary>
        /// The -1 defaults turn both checks off, because every length is at least -1 and a maximum
        /// that is not positive is ignored.
        /// </summary>
        private int minLength = -1;
        private int maxLength = -1;
        private string errorMessage = String.Empty;

        public StringValidationRule() {
        }

        public StringValidationRule(int minLength, int maxLength, string errorMessage) {
            this.minLength = minLength;
            this.maxLength = maxLength;
            this.errorMessage = errorMessage;
        }

        public int MinimumLength {
            get { return minLength; }
            set { minLength = value; }
        }

        public int MaximumLength {
            get { return maxLength; }
            set { maxLength = value; }
        }

        public string ErrorMessage {
            get { return errorMessage; }
            set { errorMessage = value; }
        }

        public override ValidationResult Validate(Object value, System.Globalization.CultureInfo cultureInfo) {
            ValidationResult result = new ValidationResult(true, null);

            // Null is treated as empty text, so with MinimumLength 1 a null value fails.
            string input = (value ?? string.Empty).ToString();

            // For example, with minimum 2 and maximum 5, "a" fails, "abcd" passes and "abcdef"
            // fails; a maximum of 0 means there is no upper bound.
            if ((input.Length < this.MinimumLength) ||
                ((this.MaximumLength > 0) && (input.Length > this.MaximumLength))) {
                result = new ValidationResult(false, this.ErrorMessage);
            }

            return result;
        }
    }
}
