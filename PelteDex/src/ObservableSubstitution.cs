/*
 * Wraps an ingredient substitution for binding: ID, Ingredient, Measurement, Quantity and
 * Substitutes hide the SubstitutionBase members with new, write through to the base and then raise
 * PropertyChanged. ToSubstitution converts to a plain SubstitutionBase, FromXElement reads from
 * XML through ToSubstitution, and Clone makes an independent observable copy.
 */
using System.ComponentModel;
using System.Xml.Linq;

using PelteDex.Shared;
using PelteDex.Core;

namespace PelteDex
{
	public class ObservableSubstitution : SubstitutionBase, INotifyPropertyChanged
	{
		public override int RowIndex {
			get { return base.RowIndex ; }
			set { base.RowIndex = value; OnPropertyChanged("RowIndex"); }
		}

		/// <summary>
		/// These members hide rather than override, so notifications fire only when a value is set
		/// through a reference typed as ObservableSubstitution. A write through a SubstitutionBase
		/// reference goes straight to the base property and raises nothing.
		/// </summary>
		public new int ID {
			get { return base.ID ; }
			set { base.ID = value; OnPropertyChanged("ID"); }
		}

		public new string Ingredient {
			get { return base.Ingredient ; }
			set { base.Ingredient = value; OnPropertyChanged("Ingredient"); }
		}

		public new string Measurement {
			get { return base.Measurement; }
			set { base.Measurement = value; OnPropertyChanged("Measurement"); }
		}

		public new double? Quantity {
			get { return base.Quantity; }
			set { base.Quantity = value; OnPropertyChanged("Quantity"); }
		}

		public new string Substitutes {
			get { return base.Substitutes ; }
			set { base.Substitutes = value; OnPropertyChanged("Substitutes"); }
		}

		public ObservableSubstitution() : base()
		{
		}
		
		/// <summary>
		/// Each assignment goes through the hiding setters above, so every field raises its
		/// notification while being copied.
		/// </summary>
		public ObservableSubstitution(ISubstitution sub)
		{
			ID = sub.ID;
			Ingredient = sub.Ingredient;
			Measurement = sub.Measurement;
			Quantity = sub.Quantity;
			Substitutes = sub.Substitutes;
		}

		public ObservableSubstitution(string ingredient, string substitutes) : base(ingredient, substitutes)
		{
		}
		
		public ObservableSubstitution(int id, string ingredient, double? quantity, string measurement, string substitutes) : base(id, ingredient, quantity, measurement, substitutes)
		{
		}

		/// <summary>
		/// Builds a detached SubstitutionBase that raises no notifications, copying every field
		/// except RowIndex.
		/// </summary>
		public SubstitutionBase ToSubstitution()
		{
			SubstitutionBase sub = new SubstitutionBase();
			sub.ID = ID;
			sub.Ingredient = Ingredient;
			sub.Measurement = Measurement;
			sub.Quantity = Quantity;
			sub.Substitutes = Substitutes;
			return sub;
		}

		public static ObservableSubstitution FromXElement(XElement element)
		{
			// Failures from parsing or copying are rethrown as PelteDexException with a fixed
			// message, so callers only need to catch that type.
			try {
				ISubstitution sub = element.ToSubstitution();
				var retSub = new ObservableSubstitution(sub);
				return retSub;
			}
			catch {
				throw new PelteDexException("Invalid substitution");
			}
		}

		/// <summary>
		/// Passes the values in the constructor's order (id, ingredient, quantity, measurement,
		/// substitutes); RowIndex and the event handlers are not carried to the copy.
		/// </summary>
		public new ObservableSubstitution Clone()
		{
			ObservableSubstitution sub = new ObservableSubstitution(ID, Ingredient, Quantity, Measurement, Substitutes);
			return sub;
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
