/*
 * Represents one shopping list line and keeps a cached display string of its quantity and unit.
 * Setting Name, Measurement or Quantity rebuilds that string from the current unit-system and
 * measure-style settings. ToString joins it with the name and comment. The class also reads and
 * writes XML, clones itself, sorts by name and converts to an ingredient.
 */
using System.Globalization;
using System.Xml.Linq;
using System;
using Galrador;

namespace PelteDex.Shared
{
	public class ShoppingListItemBase : IShoppingListItem, IIngredientBase, IDbItem, IPelteDexSerializable
	{
		#region Protected fields
		protected string _name;
		protected string _measurement;
		protected double _quantity;
		#endregion
		
		#region Public properties
		public virtual int RowIndex { get; set; }
		public virtual string ListID { get; set; }
		public virtual string IngredientID { get; set; }
		
		public virtual string Name {
			get {
				return _name;
			}
			set {
				_name = value;
				// Each of these setters rebuilds quantityString. A later change to the unit or
				// measure settings therefore shows only after one of them is set again.
				UpdateQuantityString();
			}
		}
		
		public virtual string Measurement {
			get {
				return _measurement;
			}
			set {
				_measurement = value;
				UpdateQuantityString();
			}
		}
		
		public virtual double Quantity {
			get {
				return _quantity;
			}
			set {
				_quantity = value;
				UpdateQuantityString();
			}
		}

		public virtual string DisplayedQuantity {
			get {
				return quantityString;
			}
		}
		
		public virtual string Comment { get; set; }
		public virtual DateTime LastModified { get; set; }
		public virtual bool IsInBasket { get; set; }
		#endregion
		
		#region Private fields
		/// <summary>
		/// Cached text behind DisplayedQuantity, written only by UpdateQuantityString.
		/// </summary>
		protected string quantityString = String.Empty;
		#endregion

		#region Constructors
		public ShoppingListItemBase()
		{
			IngredientID = Galrador.Utils.GenID(true);
			ListID = String.Empty;
			Name = String.Empty;
			Measurement = String.Empty;
			Quantity = 1.0;
			Comment = String.Empty;
			LastModified = DateTime.Now;
			// The setters above have already rebuilt the string; with Quantity 1 and an empty
			// Measurement it ends up as "1" followed by two spaces when the style is Decimal.
			UpdateQuantityString();
		}
		
		public ShoppingListItemBase(string listId, string ingredientId, string ingredient, string measurement, double quantity,
		                            string comment, DateTime lastModified, bool isInBasket)
			: this()
		{
			ListID = listId;
			IngredientID = ingredientId;
			Name = ingredient;
			Measurement = measurement;
			Quantity = quantity;
			Comment = comment;
			LastModified = lastModified;
			IsInBasket = isInBasket;
			UpdateQuantityString();
		}

		public ShoppingListItemBase(XElement element)
			: this()
		{
			try {
				Name = element.Element("name").Value.HtmlDecode();
				Measurement = element.Element("measurement").Value.HtmlDecode();
				Comment = element.Element("comment").Value.HtmlDecode();
				// Quantity is read with the invariant culture, matching ToXElement, so the decimal
				// separator is always '.'.
				Quantity = Double.Parse(element.Element("quantity").Value, CultureInfo.InvariantCulture);
				// ingredientid, isinbasket and lastmod are optional. When one is absent, the
				// generated ID, false and the construction time set by the default constructor are
				// kept.
				var id = element.Element("ingredientid");
				if (id != null) {
					IngredientID = id.Value.HtmlDecode();
				}
				var basket = element.Element("isinbasket");
				IsInBasket = basket != null && Convert.ToBoolean(basket.Value);
				var lastMod = element.Element("lastmod");
				if (lastMod != null) {
					LastModified = DateTime.Parse(lastMod.Value, CultureInfo.InvariantCulture);
				}
			} catch {
				throw new PelteDexException("Invalid shopping list item");
			}
		}
		#endregion
		
		/// <summary>
		/// Builds the quantity text, ending in a space, that ToString puts in front of the name.
		/// </summary>
		protected void UpdateQuantityString ()
		{
			try {
				quantityString = String.Empty;
				// Zero or negative quantities give an empty string, so only the name and comment
				// are shown.
				if (Quantity > 0) {
					// Conversion is tried only when a unit is given, the unit system is not Auto
					// and the converter recognises the unit; it converts as if the ingredient were
					// water.
					if (!String.IsNullOrEmpty(Measurement) && SharedConfigurationManager.Units != UnitSystems.Auto) {
						var unit = MeasurementConverter.GetSupportedMeasurement(Measurement);
						if (unit != null) {
							var newMeas = MeasurementConverter.ConvertMeasurement(Quantity, "Water", unit.Value, SharedConfigurationManager.Units);
		                     switch (SharedConfigurationManager.Measures) {
		                        case Constants.MeasurementTypes.Decimal:
	                                 // Decimal style drops trailing zeros and keeps at most two
	                                 // places; for example, 1.5 converted to cups gives "1.5 cup
	                                 // ".
	                                 this.quantityString = string.Concat(newMeas.Key.ToString("0.##"), ' ', newMeas.Value, ' ');
		                             break;
		                         case Constants.MeasurementTypes.Fractional:
		                             quantityString = Utils.ToFraction(newMeas.Key, 8) + ' ' + newMeas.Value + ' ';
		                             break;
		                     }
						}
					}

                     // An empty string here means no conversion took place: Auto units, no or
                     // unknown unit, or a measure style matching neither case. The original
                     // quantity and unit are then shown. For example, 1.5 with "tbsp" in Decimal
                     // style gives "1.5 tbsp ".
                     if (quantityString.Length == 0) {
                        switch (SharedConfigurationManager.Measures) {
                           case Constants.MeasurementTypes.Decimal:
                              quantityString = Quantity.ToString("0.##") + ' ' + (Measurement ?? String.Empty) + ' ';
                              break;
                           case Constants.MeasurementTypes.Fractional:
                              quantityString = Utils.ToFraction(Quantity, 8) + ' ' + (Measurement ?? String.Empty) + ' ';
                              break;
                        }
                     }

				} else {
					quantityString = String.Empty;
				}
			} catch {
				// Any exception from the converter or settings falls back to the decimal form; a
				// null Measurement simply adds nothing between the two spaces.
				quantityString = String.Concat(Quantity.ToString("0.##"), ' ', Measurement, ' ');
			}
		}

		/// <summary>
		/// Carries over name, measurement, comment, quantity and RowIndex only. ListID,
		/// IngredientID, IsInBasket and LastModified are not passed to the ingredient.
		/// </summary>
		public IIngredient ToIngredient()
		{
			var ing = new IngredientBase(null, Name, Measurement, Comment, Quantity, 0, String.Empty);
			ing.RowIndex = RowIndex;
			return ing;
		}
		
		public virtual IShoppingListItem Clone()
		{
			// The copy keeps the same IngredientID and ListID.
			return new ShoppingListItemBase(ListID, IngredientID, Name, Measurement, Quantity, Comment, LastModified, IsInBasket);
		}
		
		/// <summary>
		/// Copies every field except IngredientID and RowIndex.
		/// </summary>
		protected void CopyFrom(IShoppingListItem ing)
		{
			ListID = ing.ListID;
			Name = ing.Name;
			Measurement = ing.Measurement;
			Comment = ing.Comment;
			Quantity = ing.Quantity;
			LastModified = ing.LastModified;
			IsInBasket = ing.IsInBasket;
		}
		
		public override string ToString()
		{
			// With quantity text "2 cup ", Name "flour" and Comment "sifted", this gives "2 cup
			// flour, sifted"; the comma appears only when both name and comment are non-empty.
			return string.Format("{0}{1}{2}",
		                     quantityString,
		                     Name.Length == 0 ? "" : Name + (Comment.Length == 0 ? "" : ", "),
		                     Comment.Length == 0 ? "" : Comment);
		}
		
		public int CompareTo(object obj)
		{
			// Null or any object not derived from ShoppingListItemBase sorts after this one;
			// otherwise the order is a culture-sensitive comparison of Name.
			ShoppingListItemBase item = obj as ShoppingListItemBase;
			if (item == null) {
				return 1;
			}

			return Name.CompareTo(item.Name);
		}

		public virtual XElement ToXElement()
		{
			// LastModified is written in UTC using the "R" pattern, and IsInBasket as "true" or
			// "false", which the XML constructor reads back with Convert.ToBoolean.
			return new XElement("item",
				new XElement("ingredientid", IngredientID.HtmlEncode()),
				new XElement("name", Name.HtmlEncode()),
				new XElement("measurement", Measurement.HtmlEncode()),
				new XElement("comment", Comment.HtmlEncode()),
				new XElement("quantity", Quantity.ToString(CultureInfo.InvariantCulture)),
				new XElement("isinbasket", IsInBasket),
				new XElement("lastmod", LastModified.ToUniversalTime().ToString("R")));
		}
	}
}
