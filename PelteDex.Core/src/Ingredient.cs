/* Ingredient.cs
 * Defines an Ingredient class.
 * Recipe objects have a set of these Ingredient objects that make up the ingredients list for that recipe.
 * */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;


namespace PelteDex.Core
{
	public class Ingredient
	{
		public string Name { get { return name; } set { name = value; } }
		/// <summary>
		/// Setting Measurement rebuilds the display string; Name and Comment setters leave it
		/// untouched.
		/// </summary>
		public string Measurement { get { return measurement; } set { measurement = value; UpdateQuantityString(); } }
		public double Quantity
		{
			get { return quantity; }
			set
			{
				quantity = value;
				UpdateQuantityString();
			}
		}
		public string DisplayedQuantity { get { return quantityString; } }
		public string Comment { get { return comment; } set { comment = value; } }

		protected string name, measurement, comment;
		protected double quantity;
		/// <summary>
		/// Cached text for DisplayedQuantity and ToString; the parameterless and two-argument
		/// constructors leave it empty until Quantity or Measurement is set.
		/// </summary>
		protected string quantityString = string.Empty;

		public Ingredient()
		{
			name = string.Empty;
			measurement = string.Empty;
			quantity = 0.0;
			comment = string.Empty;
		}
		public Ingredient(string name, string measurement) : this()
		{
			this.name = name;
			this.measurement = measurement;
		}
		public Ingredient(string name, string measurement, string comment, double quantity) : this()
		{
			this.name = name;
			this.measurement = measurement;
			this.comment = comment;
			this.quantity = quantity;
			// Only this constructor builds the display string, since it is the only one given a
			// quantity.
			UpdateQuantityString();
		}

		protected void UpdateQuantityString()
		{
			try
			{
				quantityString = string.Empty;

				// A zero or negative quantity yields an empty string, so ToString shows just the
				// name and comment.
				if (quantity > 0)
				{
					// quantity could be interpreted as any unit, so convert to a measurement the user actually recognizes
					if (measurement.Length > 0 && CoreConfigurationManager.Units != MeasurementConverter.UnitSystems.Auto)
					{
						// An unrecognised measurement leaves quantityString empty, which sends
						// control to the unconverted fallback below.
						MeasurementConverter.Unit? measureUnit = MeasurementConverter.GetSupportedMeasurement(measurement);
						if (measureUnit.HasValue)
						{
							KeyValuePair<double, string> measured = MeasurementConverter.ConvertMeasurement(quantity, "Water", measureUnit.Value, CoreConfigurationManager.Units);
							switch (CoreConfigurationManager.Measures)
							{
								case Constants.MeasurementTypes.Decimal:
									// The "0.##" format keeps at most two decimals, so 2.0 prints
									// "2" and 1.25 prints "1.25". The trailing space lets ToString
									// append the name directly.
									quantityString = measured.Key.ToString("0.##") + ' ' + measured.Value + ' ';
									break;
								case Constants.MeasurementTypes.Fractional:
									quantityString = Utils.ToFraction(measured.Key, 8) + ' ' + measured.Value + ' ';
									break;
							}
						}
					}
					// Also reached when Measures matches neither case in the converted branch.
					if (quantityString.Length == 0)
					{
						switch (CoreConfigurationManager.Measures)
						{
							case Constants.MeasurementTypes.Decimal:
								quantityString = quantity.ToString("0.##") + ' ' + measurement + ' ';
								break;
							case Constants.MeasurementTypes.Fractional:
								quantityString = Utils.ToFraction(quantity, 8) + ' ' + measurement + ' ';
								break;
						}
					}
				}
				else
					quantityString = string.Empty;
			}
			catch
			{
				// Any failure during conversion or formatting falls back to the plain decimal form
				// of the stored quantity and measurement.
				quantityString = quantity.ToString("0.##") + ' ' + measurement + ' ';
			}
		}
		public ShoppingListItem ToShoppingListItem()
		{
			return new ShoppingListItem(-1, Name, Measurement, Quantity, Comment);
		}
		override public string ToString()
		{
			// With a display string of "2 cups ", a name of "flour" and a comment of "sifted",
			// this returns "2 cups flour, sifted". The comma appears only when both name and
			// comment are non-empty.
			return string.Format("{0}{1}{2}", quantityString,
				(name.Length == 0 ? "" : name + (comment.Length == 0 ? "": ", ")),
				(comment.Length == 0 ? "" : comment)
			);
		}
		public Ingredient Clone()
		{
			// The display string is rebuilt under the current unit settings rather than copied.
			return new Ingredient(name, measurement, comment, quantity);
		}
	}
}
