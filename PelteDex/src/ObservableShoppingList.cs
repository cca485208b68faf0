/*
 * Wraps a shopping list so bindings see its changes: each overridden property stores through the
 * base class and then raises PropertyChanged with its own name. Items is held in an
 * ObservableCollection, so adding or removing items is also observed. A list can be copied from
 * another IShoppingList, or read from XML by FromXElement, which parses with ToShoppingList and
 * then copies.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Linq;

using PelteDex.Shared;
using PelteDex.Core;

namespace PelteDex
{
	public class ObservableShoppingList : ShoppingListBase, INotifyPropertyChanged
	{
		public override int RowIndex {
			get { return base.RowIndex ; }
			set { base.RowIndex = value; OnPropertyChanged("RowIndex"); }
		}

		public override string ID {
			get { return base.ID; }
			set { base.ID = value; OnPropertyChanged("ID"); }
		}

		public override string Name {
			get { return base.Name; }
			set { base.Name = value; OnPropertyChanged("Name"); }
		}

		public override System.Collections.Generic.IList<IShoppingListItem> Items {
			get { return base.Items; }
			set { base.Items = value; OnPropertyChanged("Items"); }
		}

		public ObservableShoppingList() : base()
		{
			// Replaces the collection the base set up, so each later Add raises a
			// collection-change event.
			Items = new ObservableCollection<IShoppingListItem>();
		}

		public ObservableShoppingList(IShoppingList list) : this()
		{
			ID = list.ID;
			Name = list.Name;

			// Adds the same item objects, not copies, so an edit to an item shows in both lists.
			foreach (IShoppingListItem i in list.Items) {
				Items.Add(i);
			}
		}

		public ObservableShoppingList(string id, string name)
		{
			Items = new ObservableCollection<IShoppingListItem>();
			ID = id;
			Name = name;
		}

		public static ObservableShoppingList FromXElement(XElement element)
		{
			// Any failure here, whether in parsing or copying, is rethrown as
			// PelteDexException, so callers only need to catch that type.
			try {
				IShoppingList list = element.ToShoppingList();
				var shoppingList = new ObservableShoppingList(list);
				return shoppingList;
			}
			catch {
				throw new PelteDexException("Invalid shopping list");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			if (PropertyChanged != null) {
				PropertyChanged (this, new PropertyChangedEventArgs (strPropertyName));
			}
		}
	}
}
