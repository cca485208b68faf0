using System.Windows.Controls;
using System.Globalization;

namespace PelteDex.Validators
{
    /// <summary>
    /// WPF validation rule that accepts text whose length lies between MinimumLength and
    /// MaximumLength.
    /// </summary>
    public class StringValidationRule : ValidationRule
    {
        private int minLength = -1;
        private int maxLength = -1;
        private string errorMessage = string.Empty;

        public StringValidationRule()
        { }

        public StringValidationRule(int minLength, int maxLength, string errorMessage)
        {
            this.minLength = minLength;
            this.maxLength = maxLength;
            this.errorMessage = errorMessage;
        }

        public int MinimumLength
        {
            get
            {
                return minLength;
            }
            set
            {
                minLength = value;
            }
        }

        public int MaximumLength
        {
            get
            {
                return maxLength;
            }
            set
            {
                maxLength = value;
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

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // return success by default
            ValidationResult r = new ValidationResult(true, null);
            // A null value is checked as an empty string, so it fails only when MinimumLength is
            // above zero.
            string val = (value ?? string.Empty).ToString();
            // A limit of zero or less disables its check; with the default of -1 on both, any text
            // passes.
            if ((val.Length < MinimumLength) || (MaximumLength > 0 && val.Length > MaximumLength))
            {
                // The message is shown as given, and stays empty unless set.
                r = new ValidationResult(false, ErrorMessage);
            }
            return r;
        }

    }
}
