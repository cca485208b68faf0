/*
 * Backs one editable shopping-list row: each setter writes through the base class and raises
 * PropertyChanged, the IEditableObject methods let a grid cancel an edit, and IDataErrorInfo
 * reports a missing name. BeginEdit stores a Clone in the copy field, CancelEdit writes it back
 * with CopyFrom, and EndEdit drops it. The methods are meant to be called in that order.
 */
using System;
using System.ComponentModel;

using PelteDex.Shared;
using PelteDex.Core;

namespace PelteDex
{
	public class ObservableShoppingListItem : ShoppingListItemBase, IEditableObject, INotifyPropertyChanged, IDataErrorInfo
	{
		/// <summary>
		/// Snapshot taken by BeginEdit and restored by CancelEdit; EndEdit sets it back to null.
		/// </summary>
		ObservableShoppingListItem copy;

		public override int RowIndex {
			get { return base.RowIndex ; }
			set { base.RowIndex = value; OnPropertyChanged("RowIndex"); }
		}

		public override string ListID {
			get { return base.ListID; }
			set { base.ListID = value; OnPropertyChanged("ListID"); }
		}

		public override string IngredientID {
			get { return base.IngredientID; }
			set { base.IngredientID = value; OnPropertyChanged("IngredientID"); }
		}

		[Obsolete("Use Name instead")]
		public string Ingredient {
			get { return Name; }
			set { Name = value; }
		}

		public override string Name {
			get { return base.Name; }
			set { base.Name = value; OnPropertyChanged("Name"); }
		}

		public override double Quantity {
			get { return base.Quantity; }
			// UpdateQuantityString runs before the notification, so a handler reacting to
			// "Quantity" already reads the new DisplayedQuantity text.
			set { base.Quantity = value; UpdateQuantityString(); OnPropertyChanged("Quantity"); OnPropertyChanged("DisplayedQuantity"); }
		}

		public string DisplayedQuantity {
			get { return quantityString; }
		}

		public override string Measurement {
			get { return base.Measurement; }
			set { base.Measurement = value; OnPropertyChanged("Measurement"); }
		}

		public override string Comment {
			get { return base.Comment; }
			set { base.Comment = value; OnPropertyChanged("Comment"); }
		}

		public override bool IsInBasket {
			get { return base.IsInBasket; }
			set { base.IsInBasket = value; OnPropertyChanged("IsInBasket"); }
		}

		public ObservableShoppingListItem() : base()
		{
		}
		
		public ObservableShoppingListItem(IIngredientBase item) : this()
		{
			Name = item.Name;
			Measurement = item.Measurement;
			Quantity = item.Quantity;
			Comment = item.Comment;
			
			UpdateQuantityString();
		}

		/// <summary>
		/// Copies the list and ingredient IDs, name, measurement, quantity and comment; any other
		/// field keeps what the parameterless base constructor gives it.
		/// </summary>
		public ObservableShoppingListItem(IShoppingListItem item)
		{
			ListID = item.ListID;
			IngredientID = item.IngredientID;
			Name = item.Name;
			Measurement = item.Measurement;
			Quantity = item.Quantity;
			Comment = item.Comment;
			
			UpdateQuantityString();
		}

		public ObservableShoppingListItem(string listId, string ingredientId, string ingredient, string measurement, double quantity, string comment, DateTime lastMod, bool isInBasket) : base(listId, ingredientId, ingredient, measurement, quantity, comment, lastMod, isInBasket)
		{
			UpdateQuantityString();
		}

		#region IEditableObject Members

		public void BeginEdit()
		{
			if (copy != null) {
				return;
			}
			
			// The snapshot is a separate object, so later edits to this row leave it untouched
			// until CancelEdit reads from it.
			copy = (ObservableShoppingListItem)Clone();
		}

		public void CancelEdit()
		{
			CopyFrom(copy);
			copy = null;
		}

		public void EndEdit()
		{
			copy = null;
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			// Wraps the base class's copy in a new ObservableShoppingListItem, so the result
			// raises notifications like the original but has none of its handlers.
			return new ObservableShoppingListItem(base.Clone());
		}

		#endregion

		#region IDataErrorInfo Members

		/// <summary>
		/// Null reports no error for the object as a whole; all checks are made per property in the
		/// indexer below.
		/// </summary>
		string IDataErrorInfo.Error {
			get { return null; }
		}

		/// <summary>
		/// WPF bindings that validate with IDataErrorInfo ask this indexer once per property name.
		/// Only "Name" is checked: if it is null or empty, the localized IngredientNameRequired
		/// text from the Errors resources is returned. A null result means the value is valid.
		/// </summary>
		string IDataErrorInfo.this[string columnName] {
			get {
				// Validate property and return a string if there is an error
				if (columnName == "Name") {
					if (String.IsNullOrEmpty(Name)) {
						return I18nUtils.GetString("Errors", "IngredientNameRequired");
					}
				}
				return null;
			}
		}

		#endregion

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			if (PropertyChanged != null) {
				PropertyChanged (this, new PropertyChangedEventArgs (strPropertyName));
			}
		}
	}
}
