using System.Windows.Controls;
using System.Globalization;

namespace PelteDex.Validators
{
    /// <summary>
    /// WPF validation rule that accepts only integers within MinValue and MaxValue.
    /// </summary>
    public class IntegerRangeValidationRule : ValidationRule
    {
        private int min = int.MinValue;
        private int max = int.MaxValue;
        private string errorMessage;
        private bool isGeneric;

        public IntegerRangeValidationRule()
        { }

        public int MinValue
        {
            get
            {
                return min;
            }
            set
            {
                min = value;
            }
        }

        public int MaxValue
        {
            get
            {
                return max;
            }
            set
            {
                max = value;
            }
        }

        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                errorMessage = value;
            }
        }

        public bool IsGeneric
        {
            get
            {
                return isGeneric;
            }
            set
            {
                isGeneric = value;
            }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int i;
            string message = null;
            // The cast throws if the bound value is not a string, so this rule fits only text
            // input.
            if (string.IsNullOrEmpty((string)value))
            {
                message = "You must enter an integer.";                
            }
            else if (!int.TryParse((string)value, NumberStyles.Integer, cultureInfo.NumberFormat, out i))
            {
                message = "You must enter an integer.";                
            }
            else if (i < MinValue || i > MaxValue)
            {
                // Both bounds are inclusive; by default they span the whole int range, so any
                // integer passes.
                message = string.Format("Value must be between {0} and {1}", MinValue, MaxValue);                
            }
            if (message != null)
            {
                // The built-in message is used when IsGeneric is set or no ErrorMessage was given;
                // otherwise the custom message replaces every failure reason.
                if (isGeneric || ErrorMessage == null)
                {
                    return new ValidationResult(false,message);
                }
                return new ValidationResult(false,errorMessage);
            }
            return new ValidationResult(true, null);
        }
    }
}
