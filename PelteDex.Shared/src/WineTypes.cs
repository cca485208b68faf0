/*
 * Wine kinds with Unspecified first, so an unset value of 0 means no type. Values follow the order
 * of declaration, so inserting a member shifts the numbers of every member after it.
 */
namespace PelteDex.Shared
{
    public enum WineTypes
    {
        Unspecified,
        White,
        Red,
        Rose,
        Claret,
        Madeira,
        Sparkling,
        Dessert,
        Champagne,
        Sherry,
        Fortified,
        IceWine,
        Port,
        Cuvee,
        Fruit,
        Federweisser,
        Mead
    }
}
