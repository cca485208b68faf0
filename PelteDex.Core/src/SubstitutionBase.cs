/*
 * Models one ingredient substitution and moves it between objects, text and XML. The constructors
 * fill every string with empty text, so ToString can test lengths. Clone copies all five values
 * into a new instance. ToXElement and FromXElement write and read the same four child elements,
 * and FromXElement decodes and trims the text as it reads it. The nested comparer orders
 * substitutions by ingredient, then by substitutes, ignoring case.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using PelteDex.Shared;
using System.Globalization;
using Galrador;

namespace PelteDex.Core
{
    public class SubstitutionBase : ISubstitution, IDbItem
    {
        #region ISubstitution Members
        /// <summary>
        /// Alias for ID, so reading or setting either one changes the same value.
        /// </summary>
        public virtual int RowIndex { get => ID; set => ID = value; }

        public virtual int ID { get; set; }
        public virtual string Ingredient { get; set; }
        public virtual string Measurement { get; set; }
        public virtual double? Quantity { get; set; }
        public virtual string Substitutes { get; set; }
        #endregion
        #region Constructors
        public SubstitutionBase()
        {
            // A new item starts with ID -1 and empty strings rather than nulls, which ToString
            // relies on when it reads Length.
            ID = -1;
            Ingredient = string.Empty;
            Measurement = string.Empty;
            Quantity = null;
            Substitutes = string.Empty;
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
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Joins only the parts that are present, each followed by a space, and always adds the " -
        /// " separator. For example, quantity 2, measurement cups, ingredient milk and substitutes
        /// water give "2 cups milk - water". With no quantity and no measurement the result is
        /// "milk - water".
        /// </summary>
        public override string ToString() => $"{(Quantity.HasValue ? Quantity.Value.ToString() + ' ' : "")}{(Measurement.Length == 0 ? "" : Measurement + ' ')}{(Ingredient.Length == 0 ? "" : Ingredient) + " - "}{(Substitutes.Length == 0 ? "" : Substitutes)}";

        #region ISubstitution Members

        public ISubstitution Clone()
        {
            // Builds a separate instance through the full constructor, so ID and quantity are
            // kept. The result is a SubstitutionBase even when Clone is called on a derived type.
            var sub = new SubstitutionBase(ID, Ingredient, Quantity, Measurement, Substitutes);
            return sub;
        }

        public static SubstitutionBase FromXElement(XElement element)
        {
            string quantity;
            SubstitutionBase sub;
            try
            {
                // An empty quantity element becomes a null Quantity; any other text must parse as
                // an invariant-culture number.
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
                // A missing child element, which makes the Value access throw, and an unparsable
                // quantity both end here, so callers only see PelteDexException.
                throw new PelteDexException("Invalid substitution");
            }

            return sub;
        }

        /// <summary>
        /// A null Quantity writes an empty quantity element, which FromXElement reads back as null.
        /// </summary>
        public virtual XElement ToXElement() => new XElement("substitution",
                new XElement("ingredient", HtmlUtils.HtmlEncode(Ingredient)),
                new XElement("quantity", HtmlUtils.HtmlEncode(Quantity.HasValue ? Quantity.Value.ToString(CultureInfo.InvariantCulture) : string.Empty)),
                new XElement("measurement", HtmlUtils.HtmlEncode(Measurement)),
                new XElement("substitutes", HtmlUtils.HtmlEncode(Substitutes)));
        #endregion
        #endregion
        #region Nested Classes
        public class SubstitutionComparer : IComparer<ISubstitution>
        {
            #region IComparer<ISubstitution> Members

            public int Compare(ISubstitution x, ISubstitution y)
            {
                // Orders by ingredient ignoring case and breaks ties by substitutes; a null item
                // sorts after any non-null one.
                if (x != null && y != null)
                {
                    int sign = string.Compare(x.Ingredient, y.Ingredient, true,
                    CultureInfo.InvariantCulture);
                    if (sign != 0)
                        return sign;
                    else
                        return string.Compare(x.Substitutes, y.Substitutes, true,
                            CultureInfo.InvariantCulture);
                }
                else if (x == null)
                    return y == null ? 0 : 1;
                else
                    return -1;
            }

            #endregion
        }
        #endregion
    }
}
