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
        DessertWine,
        Champagne,
        Sherry,
        Fortified,
        IceWine,
        Port,
        Cuvee,
        FruitWine,
        Federweisser
    }
}
