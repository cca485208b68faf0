/*
 * Orders cellar layouts by name, ignoring case under the invariant culture; a null sorts after any
 * non-null layout, two nulls are equal, and a failed comparison is printed and yields -1.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using PelteDex.Shared;

namespace PelteDex.Core
{
    public class CellarLayoutComparer : IComparer<ICellarLayout> {
        #region IComparer<ICellarLayout> Members

        public int Compare(ICellarLayout x, ICellarLayout y) {
            if (x != null && y != null)
                try {
                    return String.Compare(x.Name, y.Name, true, CultureInfo.InvariantCulture);
                } catch (Exception ex) {
                    Console.WriteLine(ex.Message);
                    return -1;
                }

            if (x == null)
                return y == null ? 0 : 1;

            return -1;
        }

        #endregion
    }
}
