/*
 * Provides one static, process-wide lookup from a food group code to its display name, which
 * USDAFood.CategoryName reads through the indexer.
 */
using System.Collections.Generic;

namespace PelteDex.Shared.USDA
{
    /// <summary>
    /// The USDA food groups, keyed by their four-digit food group code.
    /// </summary>
    public class USDADatabaseBase
    {
        /// <summary>
        /// The readonly modifier fixes only the reference, so the contents can still be changed.
        /// Keys are strings, so a code must keep its leading zero, as in "0100". The "-1" key
        /// stands for all groups. An absent key makes the indexer throw KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<string, string> FoodGroupsByID = new Dictionary<string, string>
        {
            {"-1", "All Food Groups"},
            {"0100", "Dairy and Egg Products"},
            {"0200", "Spices and Herbs"},
            {"0300", "Baby Foods"},
            {"0400", "Fats and Oils"},
            {"0500", "Poultry Products"},
            {"0600", "Soups, Sauces, and Gravies"},
            {"0700", "Sausages and Luncheon Meats"},
            {"0800", "Breakfast Cereals"},
            {"0900", "Fruits and Fruit Juices"},
            {"1000", "Pork Products"},
            {"1100", "Vegetables and Vegetable Products"},
            {"1200", "Nut and Seed Products"},
            {"1300", "Beef Products"},
            {"1400", "Beverages"},
            {"1500", "Finfish and Shellfish Products"},
            {"1600", "Legumes and Legume Products"},
            {"1700", "Lamb, Veal, and Game Products"},
            {"1800", "Baked Products"},
            {"1900", "Sweets"},
            {"2000", "Cereal Grains and Pasta"},
            {"2100", "Fast Foods"},
            {"2200", "Meals, Entrees, and Sidedishes"},
            {"2500", "Snacks"},
            {"3500", "Ethnic Foods"}
        };
    }
}
