/*
 * Shared enums: combinable allergen bit flags, which pairings to display, and email provider
 * choices.
 */
using System;

namespace PelteDex.Shared
{
    /// <summary>
    /// Each allergen is a distinct bit, so Dairy | Nuts is 0x11, and None (0) means no flag is set.
    /// </summary>
    [Flags]
    public enum Allergens
    {
        None = 0x0,
        Dairy = 0x1,
        Gluten = 0x2,
        Meat = 0x4,
        MeatByProducts = 0x8,
        Nuts = 0x10,
        Salt = 0x20,
        Egg = 0x40,
        Wheat = 0x80,
        Peanut = 0x100
    }

    public enum AvailablePairingsDisplayMode
    {
        All, Food, Beverage
    }

    public enum EmailProviders
    {
        Google,
        Yahoo,
        Generic
    }

    
}
