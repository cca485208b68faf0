/*
 * Holds one ingredient substitution (an ingredient with an optional quantity and measurement, plus
 * its substitutes text) and converts it to and from XML. FromXElement and ToXElement work as a
 * pair. Text fields are HTML-encoded on write, then decoded and trimmed on read. The quantity uses
 * the invariant culture both ways, so a value like 1.5 reads back the same in any locale. RowIndex
 * and ID name one stored value.
 */
using System.Globalization;
using System.Xml.Linq;
using Galrador;
using System;

namespace PelteDex.Shared
{
	public class SubstitutionBase : ISubstitution, IDbItem, IPelteDexSerializable
	{
		#region Public properties
		/// <summary>
		/// Setting RowIndex to 7 sets ID to 7, and the reverse also holds.
		/// </summary>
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
			// The other two constructors chain here first, so any string field they leave unset is
			// empty rather than null when ToString checks its Length.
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
			// Example: Quantity 2, Measurement "cups", Ingredient "milk", Substitutes "cream"
			// gives "2 cups milk - cream". The " - " separator is always written, even when
			// Ingredient is empty. The quantity is formatted in the current culture here, unlike
			// in ToXElement.
			return string.Format("{0}{1}{2}{3}",
		                     Quantity.HasValue ? Quantity.Value.ToString() + ' ' : "",
		                     Measurement.Length == 0 ? "" : Measurement + ' ',
		                     (Ingredient.Length == 0 ? "" : Ingredient) + " - ",
		                     Substitutes.Length == 0 ? "" : Substitutes);
		}

		public ISubstitution Clone()
		{
			// All five fields are strings or values, so the copy shares no mutable state with the
			// original.
			return new SubstitutionBase(ID, Ingredient, Quantity, Measurement, Substitutes);
		}

		public static SubstitutionBase FromXElement(XElement element)
		{
			string quantity;
			SubstitutionBase sub;
			try
			{
				// A missing child element makes .Value throw. The catch turns that, and any
				// quantity parse failure, into a PelteDexException. ID is never read, so it stays
				// -1.
				quantity = element.Element("quantity").Value;
				sub = new SubstitutionBase
				{
					Ingredient = HtmlUtils.HtmlDecode(element.Element("ingredient").Value).Trim(),
					Quantity = !string.IsNullOrEmpty(quantity) ? double.Parse(quantity, CultureInfo.InvariantCulture) : (double?)null,
					Measurement = HtmlUtils.HtmlDecode(element.Element("measurement").Value).Trim(),
					Substitutes = HtmlUtils.HtmlDecode(element.Element("substitutes").Value).Trim()
				};
			}
			catch
			{
				throw new PelteDexException("Invalid substitution");
			}

			return sub;
		}

		/// <summary>
		/// A null Quantity writes an empty quantity element, which FromXElement reads back as null.
		/// </summary>
		public virtual XElement ToXElement() => new XElement("substitution",
				new XElement("ingredient", HtmlUtils.HtmlEncode(Ingredient)),
				new XElement("quantity", Quantity.HasValue ? Quantity.Value.ToString(CultureInfo.InvariantCulture) : string.Empty),
				new XElement("measurement", HtmlUtils.HtmlEncode(Measurement)),
				new XElement("substitutes", HtmlUtils.HtmlEncode(Substitutes)));
	}
}
