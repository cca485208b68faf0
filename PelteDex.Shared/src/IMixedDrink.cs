/*
 * Contract for a mixed drink recipe: descriptive text, categories, a list of mixed components, a
 * mix method and a glass. UsedPercentage is read-only here, and how it is worked out is left to
 * the implementation.
 */
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
    public interface IMixedDrink : IDbItem
    {
        String DrinkID { get; set; }

        String Name { get; set; }
        String Description { get; set; }
        String Notes { get; set; }
        String ImageName { get; set; }
        String Extras { get; set; }

        Double UsedPercentage { get; }

        IList<IRecipeCategory> Categories { get; set; }

        IList<IMixedComponent> Components { get; set; }

        MixMethod MixMethod { get; set; }

        IGlass Glass { get; set; }
        
        new IMixedDrink Clone();
    }
}
