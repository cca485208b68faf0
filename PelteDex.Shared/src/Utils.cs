using System;
using System.Text.RegularExpressions;

namespace PelteDex.Shared
{
    public class Utils : Galrador.Utils
    {
        static public Random RandomSeed = new Random();

        public struct SnapshotSize
        {
            public int Width;
            public int Height;

            public SnapshotSize(int width, int height)
            {
                Width = width;
                Height = height;
            }
        }

        /// <summary>
        /// Converts a decimal number to a string representation of its fractional equivalent.
        /// </summary>
        /// <param name="value">The decimal value to convert.</param>
        /// <returns>A string representation of value in fractional form.</returns>
        public static string ToFraction(double value)
        {
            return ToFraction(value, 16);
        }

        /// <summary>
        /// Converts a decimal number to a string representation of its fractional equivalent.
        /// </summary>
        /// <param name="value">The decimal value to convert.</param>
        /// <param name="denominator">The denominator of the maximum resolution to use.</param>
        /// <returns>A string representation of value in fractional form.</returns>
        public static string ToFraction(double value, Int32 denominator)
        {
            int whole = (int)value;
            int numerator;

            if (value - whole >= 0.31 && value - whole <= 0.36)
            {
                numerator = 1;
                denominator = 3;
            }
            else if (value - whole >= 0.62 && value - whole <= 0.69)
            {
                numerator = 2;
                denominator = 3;
            }
            else
            {
                numerator = (int)((value - whole) * denominator);

                if (numerator == 0)
                    return whole.ToString();

                while ((numerator % 2) == 0)
                {
                    numerator /= 2;
                    denominator /= 2;
                }
            }

            return String.Format("{0}{1}/{2}", whole > 0 ? whole.ToString() + " " : "", numerator, denominator);
        }

        public static SnapshotSize CalculateDimensions(int maxWidth, int maxHeight, int originalWidth, int originalHeight)
        {
            int newWidth = originalWidth;
            int newHeight = originalHeight;

            if (newHeight <= maxHeight && newWidth <= maxWidth)
                return new SnapshotSize(newWidth, newHeight);

            float aspectRatio = maxWidth / (float)newWidth;

            if (newHeight * aspectRatio <= maxHeight)
            {
                newHeight = (int)(newHeight * aspectRatio);
                return new SnapshotSize(maxWidth, newHeight);
            }

            aspectRatio = maxHeight / (float)newHeight;
            newWidth = (int)(newWidth * aspectRatio);
            return new SnapshotSize(newWidth, maxHeight);
        }

        /// <summary>
        /// Strips the root directory from the given path so that full paths to files can be shortened.
        /// </summary>
        /// <param name="rootToStrip">The portion of the path to strip, can be null in which case all but
        /// the everything after the first directory is removed.</param>
        /// <param name="path">The path from which to strip the root.</param>
        /// <returns>The given path without the root.</returns>
        public static string StripRoot(string rootToStrip, string path)
        {
            if (rootToStrip == null)
            {
                // remove leading slashes
                string strippedPath = path.Trim('/');

                // find the first slash
                int slashLoc = strippedPath.IndexOf('/');

                // forward slash not found, look for back slash
                if (slashLoc < 0)
                    slashLoc = strippedPath.IndexOf('\\');

                // get the substring from the first slash
                string finalShortenedPath = slashLoc < 0 ? strippedPath : strippedPath.Substring(slashLoc);

                // return the path minus the root
                return finalShortenedPath;
            }

            return path.Replace(rootToStrip, string.Empty);
        }

        /// <summary>
        /// Removes HTML tags from the text and, if it's over this length, trims it and adds three trailing periods.
        /// </summary>
        public static string TrimText(string text, int length)
        {
            return TrimText(text, length, "...");
        }

        /// <summary>
        /// Removes HTML tags from the text and, if it's over this length, trims it and appends the continuation text.
        /// </summary>
        public static string TrimText(string text, int length, string continuationText)
        {
            if (text == null)
                return "";

            // First get rid of the formatting

            string displayText = Regex.Replace(text, @"<(.|\n)*?>", string.Empty);

            if (displayText.Length > length)
            {
                int letters = length - 3;

                if (letters < 0)
                    letters = 0;

                return displayText.Substring(0, letters).Trim() + continuationText;
            }
            return displayText;
        }
    }
}
