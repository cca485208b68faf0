/*
 * Models one recipe ingredient so it can be edited in bound grids. Property overrides write
 * through to the base class and raise PropertyChanged, and Quantity also refreshes the quantity
 * text through UpdateQuantityString before its notice. BeginEdit, CancelEdit and EndEdit keep a
 * snapshot in the copy field so an edit can be undone. The data error check reports an empty name.
 */
using System.Xml.Linq;
using PelteDex.Core;
using Shared = PelteDex.Shared;

namespace PelteDex
{
	public class ObservableIngredient : Shared.IngredientBase, System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IEditableObject, System.ComponentModel.IDataErrorInfo
	{
		/// <summary>
		/// Holds the values saved by the last BeginEdit; EndEdit sets it back to null.
		/// </summary>
		private ObservableIngredient copy;

		public override int RowIndex
		{
			get { return base.RowIndex; }
			set
			{
				base.RowIndex = value;
				OnPropertyChanged("RowIndex");
			}
		}

		public override string Name
		{
			get { return base.Name; }
			set
			{
				base.Name = value;
				OnPropertyChanged("Name");
			}
		}

		public override string Measurement
		{
			get { return base.Measurement; }
			set
			{
				base.Measurement = value;
				OnPropertyChanged("Measurement");
			}
		}

		public override double Quantity
		{
			get { return base.Quantity; }
			set
			{
				base.Quantity = value;
				// The quantity text is refreshed before the notice, so it is already current when
				// Quantity listeners run.
				UpdateQuantityString();
				OnPropertyChanged("Quantity");
			}
		}

		public override string Comment
		{
			get { return base.Comment; }
			set
			{
				base.Comment = value;
				OnPropertyChanged("Comment");
			}
		}

		public override int SortOrder
		{
			get { return base.SortOrder; }
			set
			{
				base.SortOrder = value;
				OnPropertyChanged("SortOrder");
			}
		}

		public override string SectionID
		{
			get { return base.SectionID; }
			set
			{
				base.SectionID = value;
				OnPropertyChanged("SectionID");
			}
		}

		public ObservableIngredient()
			: base()
		{
			UpdateQuantityString();
		}

		public ObservableIngredient(Shared.IIngredient ingredient)
			: base()
		{
			Comment = ingredient.Comment;
			Measurement = ingredient.Measurement;
			Name = ingredient.Name;
			Quantity = ingredient.Quantity;
			SortOrder = ingredient.SortOrder;
			SectionID = ingredient.SectionID;
			
			UpdateQuantityString();
		}

		public ObservableIngredient(Shared.IIngredientBase ingredient)
			: base(ingredient)
		{
			// RecipeID, SortOrder and SectionID are carried over here only when the source is
			// another ObservableIngredient. This is in addition to whatever the base constructor
			// copies.
			ObservableIngredient obsIngr = ingredient as ObservableIngredient;
			if(obsIngr != null)
			{
				RecipeID = obsIngr.RecipeID;
				SortOrder = obsIngr.SortOrder;
				SectionID = obsIngr.SectionID;
			}

			UpdateQuantityString();
		}

		public ObservableIngredient(string name, string measurement)
			: base(name, measurement)
		{
			UpdateQuantityString();
		}

		public ObservableIngredient(string recipe, string name, string measurement, string comment,
			double quantity, int sortOrder, string sectionId)
			: base(recipe, name, measurement, comment, quantity, sortOrder, sectionId)
		{
			UpdateQuantityString();
		}

		public ObservableIngredient(XElement element)
			: this()
		{
			// Reads the element through the ToIngredient extension and then copies the fields
			// across. Parsing errors reach the caller unchanged.
			var i = element.ToIngredient();
			Name = i.Name;
			Measurement = i.Measurement;
			Comment = i.Comment;
			Quantity = i.Quantity;
			SortOrder = i.SortOrder;
			SectionID = i.SectionID;

			UpdateQuantityString();
		}

		public void BeginEdit()
		{
			// A repeated BeginEdit during the same edit keeps the first snapshot.
			if(copy == null)
			{
				copy = (ObservableIngredient)this.Clone();
			}
		}

		public void CancelEdit()
		{
			// Hands the snapshot taken by BeginEdit to CopyFrom so the saved values are put back.
			CopyFrom(copy);
			copy = null;
		}

		public void EndEdit()
		{
			copy = null;
		}

		/// <summary>
		/// Puts back every value of the given ingredient.
		/// </summary>
		private void CopyFrom(Shared.IIngredient ingredient)
		{
			RecipeID = ingredient.RecipeID;
			Name = ingredient.Name;
			Measurement = ingredient.Measurement;
			Comment = ingredient.Comment;
			Quantity = ingredient.Quantity;
			SortOrder = ingredient.SortOrder;
			SectionID = ingredient.SectionID;
		}

		public object Clone()
		{
			// The base copy is wrapped in a new ObservableIngredient, so the result raises change
			// notices like the original.
			return new ObservableIngredient(base.Clone());
		}

		#region IDataErrorInfo Members

		string System.ComponentModel.IDataErrorInfo.Error
		{
			// Null means the ingredient as a whole has no error.
			get { return null; }
		}

		string System.ComponentModel.IDataErrorInfo.this[string columnName]
		{
			get
			{
				// Only Name is checked. A null or empty name returns the localized
				// IngredientNameRequired message from the Errors table, and every other column
				// returns null.
				if(columnName == "Name" && string.IsNullOrEmpty(Name))
					return Shared.I18nUtils.GetString("Errors", "IngredientNameRequired");

				return null;
			}
		}
		#endregion

		#region INotifyPropertyChanged Members

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			if(PropertyChanged != null)
			    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(strPropertyName));
		}
		#endregion
	}
}
