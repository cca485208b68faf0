/*
 * Holds one substitution record (ID, ingredient, optional quantity, measurement and substitute
 * text) and formats it as a single line. The other constructors chain to the parameterless one, so
 * any field they don't set keeps its default: ID -1, empty strings and no quantity.
 * SubstitutionComparer orders records by ingredient, then by substitutes, ignoring case under the
 * invariant culture, and puts null entries after non-null ones.
 */
using System.Globalization;
using System.Collections.Generic;

namespace PelteDex.Core
{
    public class Substitution
    {
        protected int id;
        protected string ingredient;
        protected string measurement;
        protected string substitutes;
        protected double? quantity;

        public int ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Ingredient
        {
            get { return ingredient; }
            set { ingredient = value; }
        }

        public string Measurement
        {
            get { return measurement; }
            set { measurement = value; }
        }

        public double? Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }

        public string Substitutes
        {
            get { return substitutes; }
            set { substitutes = value; }
        }

        public Substitution()
        {
            id = -1;
            ingredient = string.Empty;
            measurement = string.Empty;
            quantity = null;
            substitutes = string.Empty;
        }

        public Substitution(string ingredient, string substitutes) : this()
        {
            this.ingredient = ingredient;
            this.substitutes = substitutes;
        }

        public Substitution(int id, string ingredient, double? quantity, string measurement, string substitutes) : this()
        {
            this.id = id;
            this.ingredient = ingredient;
            this.measurement = measurement;
            this.substitutes = substitutes;
            this.quantity = quantity;
        }

        /// <summary>
        /// Empty parts are skipped, but the " - " separator is always written, and the quantity
        /// uses the current culture's number format. For example, quantity 2, measurement "cups",
        /// ingredient "milk" and substitutes "water" give "2 cups milk - water", while a record
        /// with only an ingredient and substitutes gives "milk - water".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}{1}{2}{3}",
                quantity != null ? quantity.Value.ToString() + ' ' : "",
                measurement.Length == 0 ? "" : measurement + ' ',
                (ingredient.Length == 0 ? "" : ingredient) + " - ",
                substitutes.Length == 0 ? "" : substitutes);
        }

        /// <summary>
        /// Builds a new instance from all five fields, so setting properties on the copy leaves the
        /// original unchanged.
        /// </summary>
        public Substitution Clone()
        {
            Substitution value = new Substitution(id, ingredient, quantity, measurement, substitutes);
            return value;
        }
    }

    public class SubstitutionComparer : IComparer<Substitution>
    {
        /// <summary>
        /// Two nulls compare equal. A null x returns 1 and a null y returns -1, so ascending sorts
        /// place nulls last.
        /// </summary>
        public int Compare(Substitution x, Substitution y)
        {
            if (x != null && y != null)
            {
                // "Butter" and "butter" tie here, so records with the same ingredient fall through
                // and are ordered by their Substitutes text, also ignoring case.
                int comp = string.Compare(x.Ingredient, y.Ingredient, true, CultureInfo.InvariantCulture);
                if (comp != 0)
                    return comp;
                else
                    return string.Compare(x.Substitutes, y.Substitutes, true, CultureInfo.InvariantCulture);
            }
            else if (x == null)
                return y == null ? 0 : 1;
            else if (y == null)
                return -1;
            else
                return -1;
        }
    }
}
