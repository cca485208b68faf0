/*
 * Holds the fixed set of interface languages offered by the application, keyed by culture name.
 */
using System.Globalization;
using Galrador;
using Galrador.WPF;
using PelteDex.Core;

namespace PelteDex {
    public class WPFConstants {
        /// <summary>
        /// Static and shared, so every reader sees the same eight cultures; the second comparer
        /// makes the string keys case-insensitive.
        /// </summary>
        public static ObservableSortedDictionary<string, CultureInfo> Languages = new ObservableSortedDictionary<string, CultureInfo>(new Comparers.CultureInfoEnglishNameComparer(), new Comparers.CaseInsensitiveStringComparer()) {
            { "de-DE", CultureInfo.GetCultureInfo("de-DE") },
            { "en-GB", CultureInfo.GetCultureInfo("en-GB") },
            { "es-ES", CultureInfo.GetCultureInfo("es-ES") },
            { "es-MX", CultureInfo.GetCultureInfo("es-MX") },
            { "fr-CA", CultureInfo.GetCultureInfo("fr-CA") },
            { "fr-FR", CultureInfo.GetCultureInfo("fr-FR") },
            { "hu-HU", CultureInfo.GetCultureInfo("hu-HU") },
            { "pl-PL", CultureInfo.GetCultureInfo("pl-PL") }
        };
    }
}
