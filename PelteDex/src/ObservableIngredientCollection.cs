/*
 * A list of ObservableIngredient that raises collection change notices when items are added,
 * removed or moved, so bound views follow it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Shared = PelteDex.Shared;

namespace PelteDex
{
	public class ObservableIngredientCollection : ObservableCollection<ObservableIngredient>
	{
		public ObservableIngredientCollection()
			: base()
		{
		}

		public ObservableIngredientCollection(IEnumerable<ObservableIngredient> ingredients)
			: base(ingredients)
		{
		}
	}
}
