/*
 * Describes a named group of ingredients tied to a recipe by RecipeID and placed among other
 * sections by the integer SortOrder, with Clone and Duplicate both returning a section.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
    public interface IRecipeSection
    {
        String SectionID { get; set; }

        String RecipeID { get; set; }

        Int32 SortOrder { get; set; }

        String Name {
            get;
            set;
        }

        IList<IIngredient> Ingredients {
            get;
            set;
        }

        IRecipeSection Clone();

        IRecipeSection Duplicate();
    }
}
