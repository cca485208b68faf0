using System;
using System.Collections;
using System.Collections.Generic;

namespace PelteDex.Shared
{
	public class ShoppingListBase : IShoppingList, IEnumerable, IDbItem
	{
		#region Public properties
		public virtual int RowIndex { get; set; }
		public virtual string ID { get; set; }
		public virtual string Name { get; set; }
		public virtual IList<IShoppingListItem> Items { get; set; }
		public virtual DateTime LastModified { get; set; }
		#endregion
		
		#region Constructors
		public ShoppingListBase()
		{
			ID = Galrador.Utils.GenID(true);
			Name = String.Empty;
			Items = new List<IShoppingListItem>();
			LastModified = DateTime.Now;
		}
		
		public ShoppingListBase(string id, string name, DateTime lastModified)
			: this()
		{
			ID = id;
			Name = name;
			LastModified = lastModified;
		}
		#endregion

		public override string ToString()
		{
			return String.Format("{0} ({1} {2})", Name, Items.Count, Items.Count == 1 ? "item" : "items");
		}

		public int CompareTo(object obj)
		{
			IShoppingList list = obj as IShoppingList;
			if (list == null) {
				return 1;
			}

			return Name.CompareTo(list.Name);
		}

		public IEnumerator GetEnumerator()
		{
			return new ShoppingListEnumerator(Items);
		}
	}
}
