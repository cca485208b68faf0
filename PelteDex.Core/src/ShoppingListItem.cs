/*
 * Holds one shopping list entry (ingredient, amount, unit, comment) and builds the text shown for
 * it. UpdateQuantityString turns the amount into a display prefix from the global
 * CoreConfigurationManager settings, converting the unit through MeasurementConverter when a unit
 * system is chosen. ToString joins that prefix with the measurement, ingredient and comment.
 * ToIngredient maps the entry back to a recipe Ingredient, and CompareTo orders entries by
 * ingredient name.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Core
{

  public class ShoppingListItem
  {

    #region Variables

    protected int id;
    protected string ingredient;
    protected string measurement;
    protected string comment;
    /// <summary>
    /// Display prefix built by UpdateQuantityString; it stays null until that runs, and
    /// String.Format in ToString prints null as nothing.
    /// </summary>
    protected string quantityString;
    protected double quantity;

    #endregion // Variables

    #region Properties

    public int ID
    { get { return id; } set { id = value; } }

    public string Ingredient
    { get { return ingredient; } set { ingredient = value; } }

    public double Quantity
    { get { return quantity; } set { quantity = value; } }

    public string Measurement
    { get { return measurement; } set { measurement = value; } }

    public string Comment
    { get { return comment; } set { comment = value; } }

    #endregion // Properties

    public ShoppingListItem()
    {
      id = -1;
      ingredient = String.Empty;
      measurement = String.Empty;
      quantity = 1.0;
      comment = String.Empty;
    }

    /// <summary>
    /// Values are stored as given; ToString reads the Length of measurement, ingredient and
    /// comment, so null strings here make it throw.
    /// </summary>
    public ShoppingListItem(int id, string ingredient, string measurement, double quantity, string comment)
    {
      this.id = id;
      this.ingredient = ingredient;
      this.measurement = measurement;
      this.quantity = quantity;
      this.comment = comment;
    }

    protected void UpdateQuantityString()
    {
      try
      {
        quantityString = "";
        // Zero or negative amounts produce an empty prefix.
        if(quantity > 0.0)
        {
          // See if we can convert the measurement to a known unit
          if(measurement.Length > 0 && CoreConfigurationManager.Units != MeasurementConverter.UnitSystems.Auto)
          {
            // Conversion is tried only for a non-empty measurement when Units is not Auto; an
            // unrecognised unit leaves the prefix empty so the fallback below runs.
            MeasurementConverter.Unit? unit = MeasurementConverter.GetSupportedMeasurement(measurement);
            if(unit != null)
            {
              KeyValuePair<double, string> m = MeasurementConverter.ConvertMeasurement(quantity, "Water", unit.Value, CoreConfigurationManager.Units);
              switch(CoreConfigurationManager.Measures)
              {
                case Constants.MeasurementTypes.Decimal:
                  quantityString = m.Key.ToString("0.##") + ' ' + m.Value + ' ';
                  break;
                case Constants.MeasurementTypes.Fractional:
                  quantityString = Utils.ToFraction(m.Key, 8) + ' ' + m.Value + ' ';
                  break;
              }
            }
          }
          // The fallback keeps the original amount and unit, e.g. Decimal with 2.5 and "cup" gives
          // "2.5 cup " and 2.0 gives "2 cup "; if Measures matches neither case the prefix stays
          // empty.
          if(quantityString.Length == 0)
            switch(CoreConfigurationManager.Measures)
            {
              case Constants.MeasurementTypes.Decimal:
                quantityString = quantity.ToString("0.##") + ' ' + measurement + ' ';
                break;
              case Constants.MeasurementTypes.Fractional:
                quantityString = Utils.ToFraction(quantity, 8) + ' ' + measurement + ' ';
                break;
            }
        }
        else
          quantityString = string.Empty;
      }
      catch
      {
        // Any exception from conversion or formatting is swallowed here, so building the display
        // text never throws.
        quantityString = quantity.ToString("0.##") + ' ' + measurement + ' ';
      }
    }

    public Ingredient ToIngredient()
    {
      return new Ingredient(Ingredient, Measurement, Comment, Quantity);
    }

    public override string ToString()
    {
      return String.Format("{0}{1}{2}{3}", quantityString, measurement.Length == 0 || !String.IsNullOrEmpty(quantityString) ? "" : measurement + ' ', ingredient.Length == 0 ? "" : ingredient + (comment.Length == 0 ? "" : ", "), comment.Length == 0 ? "" : comment);
    }

    public int CompareTo(object obj)
    {
      ShoppingListItem v = obj as ShoppingListItem;
      // Anything that is not a ShoppingListItem, including null, sorts before this item; otherwise
      // ingredient names decide, and this item's Ingredient must not be null.
      if(v == null)
        return 1;
      return Ingredient.CompareTo(v.Ingredient);
    }
  } // ShoppingListItem

} // Namespace PelteDex.Core
