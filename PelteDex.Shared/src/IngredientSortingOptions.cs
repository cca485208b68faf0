/*
 * The two ways IRecipe.IngredientSorting can order ingredients: by name or by sort order.
 */
namespace PelteDex.Shared
{
    public enum IngredientSortingOptions
    {
        Name,
        SortOrder
    }
}
