using System;
using System.Collections.Generic;
using System.Text;

namespace Galrador
{
    /// <summary>
    /// Cuts pieces out of text (such as a web page) by the markers around them.
    /// All matches are exact (case sensitive) and find the first occurrence.
    /// </summary>
    public class StringParser
    {
        /// <summary>
        /// Returns the text between the first occurrence of start and the first occurrence of end after it.
        /// </summary>
        /// <param name="start">The marker before the wanted text.</param>
        /// <param name="end">The marker after the wanted text.</param>
        /// <param name="text">The text to search.</param>
        /// <returns>The text between the markers, without them, or an empty string when either marker is missing.</returns>
        public static string Parse(string start, string end, string text)
        {
            int from = text.IndexOf(start, StringComparison.Ordinal);
            if (from < 0)
                return string.Empty;

            from += start.Length;
            int to = text.IndexOf(end, from, StringComparison.Ordinal);
            if (to < 0)
                return string.Empty;

            return text.Substring(from, to - from);
        }

        /// <summary>
        /// Returns every piece of text that stands between start and the next end, in order.
        /// </summary>
        /// <param name="start">The marker before each item.</param>
        /// <param name="end">The marker after each item.</param>
        /// <param name="text">The text to search.</param>
        /// <returns>The items, without their markers. A start without an end after it ends the list.</returns>
        public static IEnumerable<string> ParseItemsList(string start, string end, string text)
        {
            var items = new List<string>();
            int position = 0;

            while (true)
            {
                int from = text.IndexOf(start, position, StringComparison.Ordinal);
                if (from < 0)
                    break;

                from += start.Length;
                int to = text.IndexOf(end, from, StringComparison.Ordinal);
                if (to < 0)
                    break;

                items.Add(text.Substring(from, to - from));
                position = to + end.Length;
            }
            return items;
        }

        /// <summary>
        /// Returns the text to the left of the first occurrence of delimiter.
        /// </summary>
        /// <returns>The text before the delimiter, or an empty string when the delimiter is missing.</returns>
        public static string ExtractLeft(string delimiter, string text)
        {
            int index = text.IndexOf(delimiter, StringComparison.Ordinal);
            return index < 0 ? string.Empty : text.Substring(0, index);
        }

        /// <summary>
        /// Returns the text to the right of the first occurrence of delimiter, so "Title: Soup: hot" split at ":" gives " Soup: hot".
        /// </summary>
        /// <returns>The text after the delimiter, or an empty string when the delimiter is missing.</returns>
        public static string ExtractRight(string delimiter, string text)
        {
            int index = text.IndexOf(delimiter, StringComparison.Ordinal);
            return index < 0 ? string.Empty : text.Substring(index + delimiter.Length);
        }

        /// <summary>
        /// Removes every piece of text from start up to and including the next end, such as all tags with "&lt;" and "&gt;".
        /// </summary>
        /// <returns>The text without those pieces. A start without an end after it is kept, with the rest of the text.</returns>
        public static string RemoveAll(string start, string end, string text)
        {
            var sb = new StringBuilder();
            int position = 0;

            while (position < text.Length)
            {
                int from = text.IndexOf(start, position, StringComparison.Ordinal);
                if (from < 0)
                    break;

                int to = text.IndexOf(end, from + start.Length, StringComparison.Ordinal);
                if (to < 0)
                    break;

                sb.Append(text, position, from - position);
                position = to + end.Length;
            }

            if (position < text.Length)
                sb.Append(text, position, text.Length - position);

            return sb.ToString();
        }
    }
}
