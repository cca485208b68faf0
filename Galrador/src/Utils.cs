using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Xml;
using System.Xml.Linq;

namespace Galrador
{
    public class Utils
    {
        public static readonly Random RandomSeed = new Random(DateTime.Now.Second);

        /// <summary>
        /// Implodes a bunch of strings into one concatenated string seperated by the given character
        /// </summary>
        /// <param name="list">A list of strings</param>
        /// <param name="separator">string to use as a separator</param>
        /// <param name="trim">Should the method trim each white space each string in 'list'?</param>
        /// <returns></returns>
        public static string Implode(IEnumerable<string> list, string separator, bool trim)
        {
            return Implode(list, separator, trim, null);
        }

        ///<summary>
        /// Implode method that can use a different separator for the last item
        ///</summary>
        public static string Implode(IEnumerable<string> list, string separator, bool trim, string lastSeparator) {
            var sb = new StringBuilder();
            int length = list.Count();
            int counter = 0;

            foreach (string item in list)
            {

                if (trim)
                    sb.Append(item.Trim());
                else
                    sb.Append(item);

                if (counter+1 < length) {
                    if (counter == length - 2 && lastSeparator != null)
                        sb.Append(lastSeparator);
                    else
                        sb.Append(separator);
                }
                counter++;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns a minute, second or hour aware time string for display purposes.
        /// </summary>
        /// <param name="time">a TimeSpan object.</param>
        /// <returns>A nice look-at-able time string.</returns>
        public static string PrettyTimeSpan(TimeSpan time)
        {
            if (time.TotalSeconds < 60)
                return string.Format("{0} seconds", Math.Round(time.TotalSeconds, 1));

            if (time.TotalSeconds < 3600)
                return string.Format("{0} minutes, {1} seconds", Math.Floor(time.TotalMinutes), time.Seconds, 1);

            return string.Format("{0} hours, {1} minutes, {2} seconds", Math.Floor(time.TotalHours), time.Minutes, time.Seconds);
        }

        /// <summary>
        /// Returns a byte, kilobyte, megabyte or gigabyte aware file size string for display purposes.
        /// </summary>
        /// <param name="bytes">An integer pulled from a FileInfo object's Length property.</param>
        /// <returns></returns>
        public static string PrettyFileSize(long bytes)
        {
            if(bytes == 0) {
                return "0 Bytes";
            }

            if (bytes < 1024)
            {
                return bytes + "B";
            }

            if (bytes < (1024 * 1024))
            { // b to kb
                return Math.Round((double)bytes / 1024) + "KB";
            }

            if (bytes < (1024 * 1024 * 1024))
            { // kb to mb
                return Math.Round((double)bytes / (1024 * 1024), 2) + "MB";
            }

            if (bytes < ((long)1024 * 1024 * 1024 * 1024))
            { // mb to gb
                return Math.Round((double)bytes / (1024 * 1024 * 1024)) + "GB";
            }

            return "Too damn big";
        }

        /// <summary>
        /// Generates a (mostly) unique 10 character long ID.
        /// Suggested use: html 'id' attributes
        /// </summary>
        /// <param name="HTMLSafe">Set to true to ensure that the ID is safe to use as an HTML attribute.  This excludes quote marks, spaces and other such characters from the ID.</param>
        /// <returns>An alphanumeric ID</returns>
        public static string GenID(bool HTMLSafe)
        {
            return GenID(HTMLSafe, 10);
        }

        /// <summary>
        /// Generates a (mostly) unique ID of the given length.
        /// Suggested use: html 'id' attributes
        /// </summary>
        /// <param name="HTMLSafe">Set to true to ensure that the ID is safe to use as an HTML attribute.  This excludes quote marks, spaces and other such characters from the ID.</param>
        /// <returns>An alphanumeric ID</returns>
        public static string GenID(bool HTMLSafe, int length)
        {
            StringBuilder s = new StringBuilder();

            if (HTMLSafe)
            {
                //so long as about 1 in  52 382 307 112 are identical, we're still unique :)
                var safeChars = ("ABCEDFGHIJKLMNOPQRSTUVWXYZ0123456789_-");
                var alpha = "ABCEDFGHIJKLMNOPQRSTUVWXYZ";
                s.Append(safeChars.ElementAt(RandomSeed.Next(alpha.Count() - 1)));

                for (int i = 1; i < length; ++i)
                    s.Append(safeChars.ElementAt(RandomSeed.Next(safeChars.Count() - 1)));

            }
            else {
                var specialChars = "ABCEDFGHIJKLMNOPQRSTUVWXYZ0123456789%£$!*/#~][{}|=_-^";
                for (int i = 0; i < length; ++i)
                    s.Append(specialChars.ElementAt(RandomSeed.Next(specialChars.Count() - 1)));
            }
            return s.ToString();
        }

        /// <summary>
        /// Opens the URL with the program the system uses for it (usually the web browser).
        /// </summary>
        /// <param name="url">The address to open.</param>
        public static void OpenUrl(string url)
        {
            Process.Start(url);
        }

        /// <summary>
        /// Strips the namespaces from every element and attribute of the document and drops the namespace declarations,
        /// so that elements can be found by their local names alone.
        /// </summary>
        /// <param name="document">The document to change.</param>
        /// <returns>The same document, changed.</returns>
        public static XDocument RemoveNamespace(XDocument document)
        {
            foreach (XElement element in document.Root.DescendantsAndSelf())
            {
                element.Name = element.Name.LocalName;
                element.ReplaceAttributes(element.Attributes()
                    .Where(a => !a.IsNamespaceDeclaration)
                    .Select(a => new XAttribute(a.Name.LocalName, a.Value))
                    .ToArray());
            }
            return document;
        }

        /// <summary>
        /// Converts an XmlNode (such as one returned by a web service) to an XElement.
        /// </summary>
        /// <param name="node">The node to convert.</param>
        /// <returns>A new XElement holding the node's element and its content.</returns>
        public static XElement GetXElement(XmlNode node)
        {
            using (var reader = new XmlNodeReader(node))
            {
                return XElement.Load(reader);
            }
        }

    }
}
