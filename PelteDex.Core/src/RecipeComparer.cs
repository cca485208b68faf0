/*
 * Orders recipes by name, ignoring case under the invariant culture, and sorts null recipes after
 * all others.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using PelteDex.Shared;

namespace PelteDex.Core {
	public class RecipeComparer : IComparer<IRecipe> {
		#region IComparer<IRecipe> Members

		public int Compare(IRecipe x, IRecipe y)
		{
			if (x != null && y != null) {
				try {
					return String.Compare(x.Name, y.Name, true, CultureInfo.InvariantCulture);
				} catch (Exception ex) {
					Console.WriteLine(ex.Message);
				}
			} else {
				if (x == null && y == null)
					return 0;
				if (x == null)
					return 1;
				if (y == null)
					return -1;
			}

			// Reached only when String.Compare throws, and the pair is then ordered as x before y.
			return -1;
		}
		#endregion
	}
}
