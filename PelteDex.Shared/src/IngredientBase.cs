/*
 * Holds one recipe ingredient: name, measurement, quantity, comment and ordering data. It keeps a
 * cached display string of quantity and unit that is rebuilt whenever Name, Measurement or
 * Quantity is set. That string follows the shared unit-system and fraction/decimal settings. The
 * class round-trips through XML with HTML-encoded text and invariant-culture numbers. It also
 * provides servings scaling, cloning and conversion to a shopping-list item.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using PelteDex.Shared;
using Galrador;

namespace PelteDex.Shared
{
    public class IngredientBase : IIngredient, IPelteDexSerializable
    {
		/// <summary>
		/// These backing fields are reached through setters that each call UpdateQuantityString.
		/// Assigning any one of the three properties therefore refreshes DisplayedQuantity.
		/// </summary>
		protected string _name;
		protected string _measurement;
		protected double _quantity;

		public virtual int RowIndex { get; set; }

    	public virtual string RecipeID { get; set; }
        public virtual string Name 
        { 
        	get { return _name; }
        	set
			{
				_name = value;
				UpdateQuantityString();
			}
        }
        public virtual string Measurement 	
        { 
        	get { return _measurement; }
        	set
			{
				_measurement = value;
				UpdateQuantityString();
			}
        }
		public virtual double Quantity 		
		{ 
			get { return _quantity; }
			set
			{
				_quantity = value;
				UpdateQuantityString();
			}
        }
        public virtual string DisplayedQuantity
        {
            get { return quantityString; }
        }
        public virtual string Comment 		{ get; set; }
        public virtual int SortOrder 		{ get; set; }
        public virtual string SectionID 	{ get; set; }
        /// <summary>
        /// This initializer runs before any constructor body. DisplayedQuantity returns an empty
        /// string until the first setter call.
        /// </summary>
        protected string quantityString = string.Empty;

        /// <summary>
        /// Setting Name while _measurement is still null is harmless here. Quantity is 0 at that
        /// point, so UpdateQuantityString never reads Measurement.Length.
        /// </summary>
        public IngredientBase()
        {
            RecipeID = string.Empty;
            Name = string.Empty;
            Measurement = string.Empty;
            Quantity = 0;
            Comment = string.Empty;
            SortOrder = 0;
            SectionID = string.Empty;
        }

        public IngredientBase(String name, String measurement) : this()
        {
            Name = name;
            Measurement = measurement;
        }

        /// <summary>
        /// Only Name, Measurement, Quantity, Comment and RowIndex are copied. RecipeID, SortOrder
        /// and SectionID keep the empty or zero defaults from the parameterless constructor.
        /// </summary>
        public IngredientBase(IIngredientBase ingredient) : this(ingredient.Name, ingredient.Measurement)
        {
            Quantity = ingredient.Quantity;
            Comment = ingredient.Comment;
            RowIndex = ingredient.RowIndex;
        }

        public IngredientBase(String recipeId, String name, string measurement, string comment,
            double quantity, int sortOrder, string sectionId) : this()
        {
            RecipeID = recipeId;
            Name = name;
            Measurement = measurement;
            Comment = comment;
            Quantity = quantity;
            SortOrder = sortOrder;
            SectionID = sectionId;
            UpdateQuantityString();
        }

        /// <summary>
        /// This constructor does not chain to this(), so RecipeID stays null and RowIndex stays 0.
        /// A missing name, measurement, comment or quantity element throws inside the try and is
        /// reported as PelteDexException. Sortorder and sectionid are optional and default to 0 and
        /// an empty string.
        /// </summary>
        public IngredientBase(XElement element)
        {
            try
            {
                Name = element.Element("name").Value.HtmlDecode();
                Measurement = element.Element("measurement").Value.HtmlDecode();
                Comment = element.Element("comment").Value.HtmlDecode();
                // The quantity is parsed with the invariant culture to match ToXElement. For
                // example, "1.5" reads as one and a half on any machine locale.
                Quantity = Double.Parse(element.Element("quantity").Value.HtmlDecode(),
                    CultureInfo.InvariantCulture);
                UpdateQuantityString();

                var s = element.Element("sortorder");
                SortOrder = s == null ? 0 : Convert.ToInt32(s.Value);

                SectionID = (element.Element("sectionid") ?? new XElement("sectionid", string.Empty)).Value.HtmlDecode();
            }
            catch
            {
                throw new PelteDexException("Invalid Ingredient");
            }
        }

        /// <summary>
        /// Builds the text shown before the ingredient name. A zero or negative quantity gives an
        /// empty string. A recognised unit, with a configured system other than Auto, is converted
        /// into that system and formatted. Otherwise the raw quantity and measurement are used. For
        /// example, Quantity 1.5, "cup" and Decimal give "1.5 cup ". The trailing space lets
        /// ToString append the name directly.
        /// </summary>
        protected void UpdateQuantityString()
        {
            try
            {
                quantityString = string.Empty;

                if (Quantity > 0) // allow 'empty' quantities
                {
                    if (Measurement.Length > 0 && SharedConfigurationManager.Units != UnitSystems.Auto)
                    {
                        MeasurementConverter.Unit? unit = MeasurementConverter.GetSupportedMeasurement(Measurement);
                        if (unit.HasValue)
                        {
                            KeyValuePair<double, string> converted =
                                MeasurementConverter.ConvertMeasurement(Quantity, "Water", unit.Value,
                                    SharedConfigurationManager.Units);
                            switch (SharedConfigurationManager.Measures)
                            {
                                case Constants.MeasurementTypes.Fractional:
                                    quantityString = converted.Key.ToFraction(8) + " " + converted.Value + " ";
                                    break;
                                case Constants.MeasurementTypes.Decimal:
                                    // The "0.##" format drops trailing zeros: 2.0 becomes "2" and
                                    // 0.333 becomes "0.33".
                                    quantityString = converted.Key.ToString("0.##") + " " + converted.Value + " ";
                                    break;
                            }
                        }
                    }

                    // This fallback also covers a converted result that matched neither Fractional
                    // nor Decimal, because quantityString is still empty then.
                    if (quantityString.Length == 0)
                    {
                        switch (SharedConfigurationManager.Measures)
                        {
                            case Constants.MeasurementTypes.Fractional:
                                quantityString = Quantity.ToFraction(8) + " " + Measurement + " ";
                                break;
                            case Constants.MeasurementTypes.Decimal:
                                quantityString = Quantity.ToString("0.##") + " " + Measurement + " ";
                                break;
                        }                         
                    }
                }
                else
                {
                    quantityString = string.Empty;
                }
            }
            catch
            {
                // Any failure during conversion or formatting falls back to the plain decimal form
                // of the unconverted values.
                quantityString = Quantity.ToString("0.##") + " " + Measurement + " ";
            }
        }

        /// <summary>
        /// Multiplies each quantity by desired/original servings and rounds to two decimals. Zero
        /// original servings counts as 1, and zero desired servings leaves the ratio at 1. For
        /// example, 3 servings scaled to 1 turns 1 cup into 0.33. New IngredientBase copies are
        /// returned, with RowIndex not carried over.
        /// </summary>
        public static IEnumerable<IIngredient> ScaleIngredients(IEnumerable<IIngredient> originalIngredients,
                                                       double originalServings, double desiredServings)
        {
            if (originalServings == 0) originalServings = 1;
            if (desiredServings == 0) desiredServings = originalServings;

            double ratio = desiredServings / originalServings;

            var scaledIngredients = new List<IIngredient>();
            IIngredient tmpIngredient;

            foreach (IIngredient ingredient in originalIngredients)
            {
                tmpIngredient = new IngredientBase(ingredient.RecipeID, ingredient.Name, ingredient.Measurement, ingredient.Comment,
                                               Math.Round(ingredient.Quantity * ratio, 2), ingredient.SortOrder, ingredient.SectionID);
                scaledIngredients.Add(tmpIngredient);
            }

            return scaledIngredients;
        }

        /// <summary>
        /// The ingredient's text and quantity are copied into a new item that belongs to the given
        /// list. Recipe and ordering fields are not carried.
        /// </summary>
        public virtual IShoppingListItem ToShoppingListItem(String listId)
        {
            return new ShoppingListItemBase
                       {
                           ListID = listId,
                           Comment = Comment,
                           Name = Name,
                           Measurement = Measurement,
                           Quantity = Quantity
                       };
        }

		/// <summary>
		/// The comma appears only when both name and comment are non-empty. For example, "2 cup ",
		/// "flour" and "sifted" give "2 cup flour, sifted".
		/// </summary>
		public override string ToString()
		{
			return String.Format("{0}{1}{2}", 
				quantityString, 
				Name.Length == 0 ? "" : Name + (Comment.Length == 0 ? "" : ", "),
				Comment.Length == 0 ? "" : Comment);
		}
		
		/// <summary>
		/// RowIndex is not passed to the clone, so it is 0 there.
		/// </summary>
		public virtual IIngredient Clone()
		{
			var clone = new IngredientBase(RecipeID, Name, Measurement, Comment, Quantity, SortOrder, SectionID);
			
			return clone;
		}

        /// <summary>
        /// The output has the same element names, encoding and invariant-culture quantity that the
        /// XElement constructor reads back.
        /// </summary>
        public virtual XElement ToXElement()
        {
            return new XElement("ingredient",
                            new XElement("name", Name.HtmlEncode()),
                            new XElement("measurement", Measurement.HtmlEncode()),
                            new XElement("comment", Comment.HtmlEncode()),
                            new XElement("quantity", Quantity.ToString(CultureInfo.InvariantCulture).HtmlEncode()),
                            new XElement("sortorder", SortOrder.ToString()),
                            new XElement("sectionid", SectionID.HtmlEncode()));
        }
    }
}
