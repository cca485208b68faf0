using System;

namespace PelteDex.Shared
{
    [Flags]
    public enum Allergens
    {
        None = 0x0,
        DairyFree = 0x1,
        GlutenFree = 0x2,
        Vegetarian = 0x4,
        Vegan = 0x8,
        NutFree = 0x10,
        LowSalt = 0x20
    }

    public enum AvailablePairingsDisplayMode
    {
        All, Recipe, Wine
    }

    public enum EmailProviders
    {
        GMail,
        Yahoo,
        Custom
    }

    
}
