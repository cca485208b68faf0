using System;
using System.Collections.Generic;

namespace Galrador
{
    /// <summary>
    /// Extension methods for strings, string lists and numbers.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Encodes the string for HTML/XML content, as HtmlUtils.HtmlEncode does.
        /// </summary>
        public static string HtmlEncode(this string text)
        {
            return HtmlUtils.HtmlEncode(text);
        }

        /// <summary>
        /// Decodes the HTML entities in the string, as HtmlUtils.HtmlDecode does.
        /// </summary>
        public static string HtmlDecode(this string text)
        {
            return HtmlUtils.HtmlDecode(text);
        }

        /// <summary>
        /// Joins the strings with the separator, as Utils.Implode does.
        /// </summary>
        public static string Implode(this IEnumerable<string> list, string separator, bool trim)
        {
            return Utils.Implode(list, separator, trim);
        }

        /// <summary>
        /// Fills the format string's placeholders, as string.Format does.
        /// </summary>
        public static string FormatString(this string format, params object[] args)
        {
            return string.Format(format, args);
        }

        /// <summary>
        /// Writes a number as a whole number and the nearest fraction for display, such as 1.5 as "1 1/2" or 0.333 as "1/3".
        /// The fraction is the nearest multiple of 1/denominator, reduced, or a third where a third is nearer.
        /// </summary>
        /// <param name="value">The number to write (not negative).</param>
        /// <param name="denominator">The finest fraction to use, such as 8 for eighths.</param>
        /// <returns>The number as text, such as "2", "3/4" or "1 1/3".</returns>
        public static string ToFraction(this double value, int denominator)
        {
            int whole = (int)value;
            double rest = value - whole;

            int numerator = (int)Math.Round(rest * denominator);
            int thirds = (int)Math.Round(rest * 3);
            if (Math.Abs(rest - (double)thirds / 3) < Math.Abs(rest - (double)numerator / denominator))
            {
                numerator = thirds;
                denominator = 3;
            }

            if (numerator == denominator)
            {
                whole++;
                numerator = 0;
            }

            if (numerator == 0)
                return whole.ToString();

            int divisor = GreatestCommonDivisor(numerator, denominator);
            numerator /= divisor;
            denominator /= divisor;

            return whole > 0 ? string.Format("{0} {1}/{2}", whole, numerator, denominator) : string.Format("{0}/{1}", numerator, denominator);
        }

        private static int GreatestCommonDivisor(int a, int b)
        {
            return b == 0 ? a : GreatestCommonDivisor(b, a % b);
        }
    }
}
