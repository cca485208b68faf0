/*
 * Describes a recipe category with its own CategoryID, a name and a ParentID string, plus a Clone
 * method that returns another category.
 */
using System;

namespace PelteDex.Shared
{
    public interface IRecipeCategory : IDbItem
    {
        String CategoryID {
            get;
            set;
        }

        String Name {
            get;
            set;
        }

        String ParentID {
            get;
            set;
        }

        IRecipeCategory Clone();
    }
}
