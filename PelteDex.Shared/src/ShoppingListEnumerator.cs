/*
 * Walks a fixed snapshot of shopping list items. The items are copied into an array at
 * construction, so later changes to the source collection are not seen. Position starts before the
 * first item, and MoveNext must be called before Current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PelteDex.Shared
{
	public class ShoppingListEnumerator : IEnumerator
	{
		IShoppingListItem[] items;
		private int position = -1;
		
		public ShoppingListEnumerator(IEnumerable<IShoppingListItem> items)
		{
			// ToArray enumerates the source once here, and a null source throws.
			this.items = items.ToArray();;
		}
		
		public bool MoveNext()
		{
			position++;
			return (position < items.Length);
		}
		
		public void Reset()
		{
			position = -1;
		}
		
		public object Current {
			get {
				try {
					return items[position];
				} catch (IndexOutOfRangeException ) {
					// Reading Current before the first MoveNext or after the last item surfaces as
					// InvalidOperationException instead of an index error.
					throw new InvalidOperationException();
				}
			}
		}
	}
}
