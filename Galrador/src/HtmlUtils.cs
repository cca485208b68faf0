using System;
using System.Net;

namespace Galrador
{
    /// <summary>
    /// Encodes and decodes text for HTML/XML content and URLs.
    /// </summary>
    public class HtmlUtils
    {
        /// <summary>
        /// Replaces the characters that have a meaning in HTML (&lt; &gt; &amp; and quotes) with their entities.
        /// </summary>
        /// <param name="text">The text to encode. null stays null.</param>
        /// <returns>The encoded text.</returns>
        public static string HtmlEncode(string text)
        {
            return WebUtility.HtmlEncode(text);
        }

        /// <summary>
        /// Turns HTML entities (named and numeric) back into the characters they stand for.
        /// </summary>
        /// <param name="text">The text to decode. null stays null.</param>
        /// <returns>The decoded text.</returns>
        public static string HtmlDecode(string text)
        {
            return WebUtility.HtmlDecode(text);
        }

        /// <summary>
        /// Encodes text for use as one part of a URL (spaces become '+', other unsafe characters %XX).
        /// </summary>
        /// <param name="text">The text to encode. null stays null.</param>
        /// <returns>The encoded text.</returns>
        public static string UrlEncode(string text)
        {
            return WebUtility.UrlEncode(text);
        }
    }
}
