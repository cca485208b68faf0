/*
 * Describes a substitution for an ingredient, with an integer ID, a measurement string and the
 * substitutes as one string. Quantity is nullable, so callers must handle a missing amount.
 */
using System;

namespace PelteDex.Shared
{
    public interface ISubstitution : IDbItem
    {
        Int32 ID {
            get;
            set;
        }

        String Ingredient {
            get;
            set;
        }

        String Measurement {
            get;
            set;
        }

        Double? Quantity {
            get;
            set;
        }

        String Substitutes { get; set; }

        ISubstitution Clone();
    }
}
