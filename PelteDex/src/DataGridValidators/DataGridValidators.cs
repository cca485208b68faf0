/*
 * Supplies Xceed DataGrid cell validation rules for the grid to run on each edited value: one
 * checks text length, one whole numbers and one decimal numbers. Each rule turns the value into a
 * string, treating null as empty. Each returns a ValidationResult that is valid with no content or
 * invalid with an error text. The number rules check emptiness, then parsing with the culture
 * passed in, then the inclusive range, and stop at the first failure. IsGeneric or a null
 * ErrorMessage selects the built-in text over the custom one.
 */
using System.Windows.Controls;
using System.Globalization;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.ValidationRules;

namespace PelteDex.DataGridValidators
{
    public class StringValidationRule : CellValidationRule
    {
        public int MinimumLength
        {
            get { return minLength; }
            set { minLength = value; }
        }

        public int MaximumLength
        {
            get { return maxLength; }
            set { maxLength = value; }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }

        /// <summary>
        /// The -1 defaults turn both length checks off. No length is at or below -1, and the
        /// maximum is only checked when it is positive.
        /// </summary>
        private int minLength = -1;
        private int maxLength = -1;
        /// <summary>
        /// Empty by default, so a failing cell reports empty error content unless ErrorMessage is
        /// set.
        /// </summary>
        private string errorMessage = string.Empty;

        public StringValidationRule()
        {
        }

        public StringValidationRule(int minLength, int maxLength, string errorMessage)
        {
            this.minLength = minLength;
            this.maxLength = maxLength;
            this.errorMessage = errorMessage;
        }

        public override ValidationResult Validate(object value, CultureInfo culture, CellValidationContext context)
        {
            ValidationResult result =
              new ValidationResult(true, null);

            string strValue = (value ?? string.Empty).ToString();
            // The length must be strictly greater than MinimumLength and, when MaximumLength is
            // positive, no greater than it. With 0 and 5, "" fails, "abc" passes and "abcdef"
            // fails.
            if ((strValue.Length <= MinimumLength) ||
                (MaximumLength > 0 && strValue.Length > MaximumLength))
            {
                result = new ValidationResult(false, ErrorMessage);
                return result;
            }

            return result;
        }

    }

    public class IntegerRangeValidationRule : CellValidationRule
    {
        public int MinValue
        {
            get { return min; }
            set { min = value; }
        }

        public int MaxValue
        {
            get { return max; }
            set { max = value; }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }

        /// <summary>
        /// Null by default, which makes Validate report its built-in message.
        /// </summary>
        private string errorMessage;

        public bool IsGeneric
        {
            get { return isGeneric; }
            set { isGeneric = value; }
        }

        public bool AllowsEmptyString
        {
            get { return allowsEmptyString; }
            set { allowsEmptyString = value; }
        }

        /// <summary>
        /// The three checks are exclusive branches, so at most one message is set. An empty value
        /// that is allowed skips every branch and is valid.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo culture, CellValidationContext context)
        {
            int intValue = 0;
            string strValue = (value ?? string.Empty).ToString();
            string message = null;

            // Check for empty string
            if (!allowsEmptyString && string.IsNullOrEmpty(strValue))
            {
                message = "You must enter an integer.";
            }
            // Check if the string is a valid integer
            else if (!string.IsNullOrEmpty(strValue) && !int.TryParse(strValue, NumberStyles.Integer, culture.NumberFormat, out intValue))
            {
                message = "You must enter an integer.";
            }
            // Check if the value is in range
            else if (!string.IsNullOrEmpty(strValue) && (intValue < MinValue || intValue > MaxValue))
            {
                message = string.Format("Value must be between {0} and {1}", MinValue, MaxValue);
            }

            if (message != null)
            {
                // Unless IsGeneric is set, a non-null ErrorMessage replaces the built-in text,
                // whichever check failed.
                if (isGeneric || ErrorMessage == null)
                {
                    return new ValidationResult(false, message);
                }
                else
                {
                    return new ValidationResult(false, errorMessage);
                }
            }

            return new ValidationResult(true, null);
        }

        private bool isGeneric;
        private bool allowsEmptyString;

        #region MinValue & MaxValue

        /// <summary>
        /// The full int range is the default, so only non-integers and, unless allowed, empty cells
        /// fail.
        /// </summary>
        private int min = int.MinValue;
        private int max = int.MaxValue;

        #endregion
    }

    public class DoubleRangeValidationRule : CellValidationRule
    {
        public double MinValue
        {
            get { return min; }
            set { min = value; }
        }

        public double MaxValue
        {
            get { return max; }
            set { max = value; }
        }

        public string ErrorMessage
        {
            get { return errorMessage; }
            set { errorMessage = value; }
        }

        private string errorMessage;

        public bool IsGeneric
        {
            get { return isGeneric; }
            set { isGeneric = value; }
        }

        public bool AllowsEmptyString
        {
            get { return allowsEmptyString; }
            set { allowsEmptyString = value; }
        }

        /// <summary>
        /// Works like the integer rule, but parses a double and uses number wording in its
        /// messages.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo culture, CellValidationContext context)
        {
            double doubleValue = 0;
            string strValue = (value ?? string.Empty).ToString();
            string message = null;

            // Check for empty string
            if (!allowsEmptyString && string.IsNullOrEmpty(strValue))
            {
                message = "You must enter a number.";
            }
            // Check if the string is a valid number
            else if (!string.IsNullOrEmpty(strValue) && !double.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, culture.NumberFormat, out doubleValue))
            {
                message = "You must enter a number.";
            }
            // Check if the value is in range
            else if (!string.IsNullOrEmpty(strValue) && (doubleValue < MinValue || doubleValue > MaxValue))
            {
                // string.Format here uses the current thread culture, so the bounds in the message
                // may be formatted differently from the culture used to parse the input.
                message = string.Format("Value must be between {0} and {1}", MinValue, MaxValue);
            }

            if (message != null)
            {
                // Same choice as the integer rule: IsGeneric or a null ErrorMessage keeps the
                // built-in text.
                if (isGeneric || ErrorMessage == null)
                {
                    return new ValidationResult(false, message);
                }
                else
                {
                    return new ValidationResult(false, errorMessage);
                }
            }

            return new ValidationResult(true, null);
        }

        private bool isGeneric;
        private bool allowsEmptyString;

        #region MinValue & MaxValue

        /// <summary>
        /// The extreme double values are the defaults, so any finite parsed number passes the range
        /// check.
        /// </summary>
        private double min = double.MinValue;
        private double max = double.MaxValue;

        #endregion
    }
}
