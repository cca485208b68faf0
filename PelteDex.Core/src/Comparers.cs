/*
 * Supplies comparers for sorting and matching text without regard to case. One sorts dictionary
 * entries that hold cultures by each culture's English name. The other treats strings as equal
 * when their lower-invariant forms match, and orders them with invariant-culture, case-insensitive
 * comparison, placing nulls last.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace PelteDex.Core
{
    public class Comparers
    {
        #region CultureInfoEnglishNameComparer
        public class CultureInfoEnglishNameComparer : IComparer<DictionaryEntry>
        {
            CaseInsensitiveComparer comp = new CaseInsensitiveComparer();
            #region IComparer<DictionaryEntry> Members

            /// <summary>
            /// An entry whose Value is not a CultureInfo is compared as if it held the invariant
            /// culture.
            /// </summary>
            public int Compare(DictionaryEntry x, DictionaryEntry y) => comp.Compare((x.Value as CultureInfo ?? CultureInfo.InvariantCulture).EnglishName, 
                                (y.Value as CultureInfo ?? CultureInfo.InvariantCulture).EnglishName);

            #endregion
        }
        #endregion
        #region CaseInsensitiveStringComparer
        public class CaseInsensitiveStringComparer : IEqualityComparer<string>, IComparer<string>
        {
            #region IEqualityComparer<string> Members

            public bool Equals(string x, string y) => x == null || y == null ? x == y : x.ToLowerInvariant().Equals(y.ToLowerInvariant());
            

            /// <summary>
            /// Hashes the lower-invariant form, matching Equals, so strings that differ only in
            /// case produce the same hash.
            /// </summary>
            public int GetHashCode(string obj) => obj?.ToLowerInvariant().GetHashCode() ?? 0;

            #endregion

            #region IComparer<string> Members

            public int Compare(string x, string y)
            {
                if (x != null && y != null)
                {
                    try
                    {
                        return string.Compare(x, y, true,
                            CultureInfo.InvariantCulture);
                    }
                    catch (System.Exception ex)
                    {
                        // If the comparison throws, the message goes to the console and x is
                        // reported as sorting first.
                        System.Console.WriteLine(ex.Message);
                        return -1;
                    }
                }
                else if (x == null)
                    return y == null ? 0 : 1;
                else if (y == null)
                    return -1;
                return -1;
            }

            #endregion
        }
        #endregion
    }
}
