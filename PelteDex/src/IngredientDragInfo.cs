/*
 * Holds the recipe section and the ingredient that a drag of an ingredient starts from; both stay
 * null until set.
 */
using System.Xml.Serialization;
using PelteDex.Shared;

namespace PelteDex
{
    public class IngredientDragInfo
    {
        public IRecipeSection SourceSection { get; set; }
        public IIngredient SourceIngredient { get; set; }

        public IngredientDragInfo()
        {
        }
    }

}
