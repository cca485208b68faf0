/*
 * Maps USDA food group codes to display names. Real groups are multiples of 100, and -1 is an
 * extra entry covering all groups.
 */
using System.Collections.Generic;

namespace PelteDex.Shared.Nutrition.USDA
{
	public class USDADatabaseBase
	{
        /// <summary>
        /// The table is static and readonly, but only the reference is fixed: callers can still add
        /// or remove entries and change the list for the whole app. The codes have gaps, for
        /// example 2300, 2400 and 2600 to 3400, so valid codes cannot be produced by stepping by
        /// 100.
        /// </summary>
        public static readonly Dictionary<int, string> FoodGroups = new Dictionary<int, string> {
            {-1,"All Food Groups"},
            {100,"Dairy and Egg Products"},
            {200,"Spices and Herbs"},
            {300,"Baby Foods"},
            {400,"Fats and Oils"},
            {500,"Poultry Products"},
            {600,"Soups, Sauces, and Gravies"},
            {700,"Sausages and Luncheon Meats"},
            {800,"Breakfast Cereals"},
            {900,"Fruits and Fruit Juices"},
            {1000,"Pork Products"},
            {1100,"Vegetables and Vegetable Products"},
            {1200,"Nut and Seed Products"},
            {1300,"Beef Products"},
            {1400,"Beverages"},
            {1500,"Finfish and Shellfish Products"},
            {1600,"Legumes and Legume Products"},
            {1700,"Lamb, Veal, and Game Products"},
            {1800,"Baked Products"},
            {1900,"Sweets"},
            {2000,"Cereal Grains and Pasta"},
            {2100,"Fast Foods"},
            {2200,"Meals, Entrees, and Sidedishes"},
            {2500,"Snacks"},
            {3500,"Ethnic Foods"},
        };
    }
}
