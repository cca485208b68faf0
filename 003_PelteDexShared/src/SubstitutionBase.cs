using System;

namespace PelteDex.Shared
{
	public class SubstitutionBase : ISubstitution, IDbItem
	{
		#region Public properties
		public virtual int RowIndex {
			get {
				return ID;
			}
			set {
				ID = value;
			}
		}
		
		public virtual int ID { get; set; }
		public virtual string Ingredient { get; set; }
		public virtual string Measurement { get; set; }
		public virtual double? Quantity { get; set; }
		public virtual string Substitutes { get; set; }
		#endregion
		
		#region Constructors
		public SubstitutionBase ()
		{
			ID = -1;
			Ingredient = String.Empty;
			Measurement = String.Empty;
			Quantity = null;
			Substitutes = String.Empty;
		}
		
		public SubstitutionBase(string ingredient, string substitutes) : this()
		{
			Ingredient = ingredient;
			Substitutes = substitutes;
		}
		
		public SubstitutionBase(int id, string ingredient, double? quantity, string measurement, string substitutes) : this()
		{
			ID = id;
			Ingredient = ingredient;
			Measurement = measurement;
			Substitutes = substitutes;
			Quantity = quantity;
		}
		#endregion
		
		public override string ToString()
		{
			return string.Format("{0}{1}{2}{3}",
		                     Quantity.HasValue ? Quantity.Value.ToString() + ' ' : "",
		                     Measurement.Length == 0 ? "" : Measurement + ' ',
		                     (Ingredient.Length == 0 ? "" : Ingredient) + " - ",
		                     Substitutes.Length == 0 ? "" : Substitutes);
		}

		public ISubstitution Clone()
		{
			SubstitutionBase sub = new SubstitutionBase(ID, Ingredient, Quantity, Measurement, Substitutes);
			return sub;
		}
	}
}
