/*
 * Validation rule that parses the value as a culture-aware integer and checks that it lies in the
 * inclusive MinValue to MaxValue range, which by default covers all of Int32.
 */
using System;
using System.Windows.Controls;
using PelteDex.Core;
using PelteDex.Shared;

namespace PelteDex.Validators {
    public class IntegerRangeValidationRule : ValidationRule {
        private int min = Int32.MinValue;
        private int max = Int32.MaxValue;
        private string errorMessage;
        private bool isGeneric = false;

        public int MinValue {
            get { return min; }
            set { min = value; }
        }

        public int MaxValue {
            get { return max; }
            set { max = value; }
        }

        public string ErrorMessage {
            get { return errorMessage; }
            set { errorMessage = value; }
        }

        public bool IsGeneric {
            get { return isGeneric; }
            set { isGeneric = value; }
        }

        public override ValidationResult Validate(Object value, System.Globalization.CultureInfo cultureInfo) {
            int outvalue;
            string error = null;

            // Empty input and unparsable text both produce the same built-in message.
            if (string.IsNullOrEmpty((string)value)) {
                error = "You must enter an integer.";
            } else if (!Int32.TryParse((string)value, System.Globalization.NumberStyles.Integer, cultureInfo.NumberFormat, out outvalue)) {
                error = "You must enter an integer.";
            } else if (outvalue < this.MinValue || outvalue > this.MaxValue) {
                error = String.Format("Value must be between {0} and {1}", this.MinValue, this.MaxValue);
            }

            if (error != null) {
                // The || binds before ?:, so the built-in message is used when IsGeneric is set or
                // no ErrorMessage exists; otherwise the custom ErrorMessage replaces it for every
                // kind of failure.
                return new ValidationResult(false, isGeneric || (ErrorMessage == null) ? error : errorMessage);
            } else {
                return new ValidationResult(true, null);
            }
        }
    }
}
