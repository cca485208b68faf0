/*
 * Kinds of items, with None as the default value 0, before Recipe, Wine, Food, Serving and
 * Nutrient.
 */
namespace PelteDex.Shared
{
    public enum ItemTypes
    {
        None,
        Recipe,
        Wine,
        Food,
        Serving,
        Nutrient
    }
}
