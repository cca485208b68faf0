using System;
using System.Collections.Generic;
using System.Linq;

namespace PelteDex.Core
{
    /// <summary>
    /// The shared helpers, with those that work on stored items' names.
    /// </summary>
    public class Utils : PelteDex.Shared.Utils
    {
        /// <summary>
        /// Returns name when no existing name matches it (ignoring case); otherwise name followed
        /// by the first number from 2 up that makes it unique, e.g. "Dinner2".
        /// </summary>
        public static string GetNextAvailableName(string name, IEnumerable<string> existingNames)
        {
            var taken = new HashSet<string>(existingNames.Where(n => n != null), StringComparer.CurrentCultureIgnoreCase);
            if (!taken.Contains(name))
                return name;

            int suffix = 2;
            while (taken.Contains(name + suffix))
                suffix++;
            return name + suffix;
        }
    }
}
