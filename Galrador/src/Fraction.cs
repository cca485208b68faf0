using System;
using System.Globalization;

namespace Galrador
{
    /// <summary>
    /// A quantity written as a whole number, a fraction ("3/4"), a mixed number ("1 1/2") or a decimal ("0.25").
    /// </summary>
    public class Fraction
    {
        private readonly decimal numerator;
        private readonly decimal denominator;

        /// <summary>
        /// Parses a whole number, a fraction, a mixed number or a decimal, with '.' as the decimal point.
        /// </summary>
        /// <param name="value">The text to parse, such as "2", "3/4", "1 1/2" or "0.25".</param>
        /// <exception cref="FormatException">The text is none of these, or its denominator is 0.</exception>
        public Fraction(string value)
        {
            string[] parts = (value ?? string.Empty).Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length == 2 && !parts[0].Contains("/") && parts[1].Contains("/"))
            {
                // mixed number: a whole number, then a fraction
                ParseFraction(parts[1], out numerator, out denominator);
                numerator += ParseWhole(parts[0]) * denominator;
            }
            else if (parts.Length == 1 && parts[0].Contains("/"))
            {
                ParseFraction(parts[0], out numerator, out denominator);
            }
            else if (parts.Length == 1)
            {
                decimal number;
                if (!decimal.TryParse(parts[0], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
                    throw new FormatException(string.Format("'{0}' is not a number or a fraction", value));

                numerator = number;
                denominator = 1;
            }
            else
            {
                throw new FormatException(string.Format("'{0}' is not a number or a fraction", value));
            }
        }

        /// <summary>
        /// Parses a whole number, a fraction, a mixed number or a decimal.
        /// </summary>
        /// <param name="value">The text to parse, such as "2", "3/4", "1 1/2" or "0.25".</param>
        /// <returns>The parsed fraction.</returns>
        /// <exception cref="FormatException">The text is none of these, or its denominator is 0.</exception>
        public static Fraction ToFraction(string value)
        {
            return new Fraction(value);
        }

        /// <summary>
        /// Returns the value of the fraction as a decimal number, so "1 1/2" gives 1.5.
        /// </summary>
        public double ToDouble()
        {
            return (double)(numerator / denominator);
        }

        private static void ParseFraction(string text, out decimal numerator, out decimal denominator)
        {
            string[] halves = text.Split('/');
            if (halves.Length != 2)
                throw new FormatException(string.Format("'{0}' is not a fraction", text));

            numerator = ParseWhole(halves[0]);
            denominator = ParseWhole(halves[1]);

            if (denominator == 0)
                throw new FormatException(string.Format("'{0}' has a denominator of 0", text));
        }

        private static decimal ParseWhole(string text)
        {
            decimal number;
            if (!decimal.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out number))
                throw new FormatException(string.Format("'{0}' is not a whole number", text));

            return number;
        }
    }
}
