/*
 * Answers food, serving and nutrient lookups from the local copy of the USDA nutrient database
 * with SQLite queries, each run inside a callback handed to Execute. SearchFoods finds foods by
 * description, GetMeasurements lists the servings of one food, and GetNutrition scales that food's
 * nutrient rows to a chosen serving and amount. Food numbers are matched as five-digit,
 * zero-padded text, so each method pads the ID before it queries. Each instance reads the database
 * file named in the service configuration.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

using USDAFood = PelteDex.Shared.USDA.USDAFood;
using USDAServiceServing = PelteDex.Shared.USDA.USDAServiceServing;
using SearchMatchComparer = PelteDex.Shared.USDA.SearchMatchComparer;

namespace PelteDex.Services.Nutrition.USDA
{
    public class USDADatabase : global::ADONETBase
    {
        public USDADatabase() { 
            FileName = ServiceConfigurationManager.USDANutritionDatabasePath; 
        }

        public USDAFood GetFoodByID(string foodId)
        {
            USDAFood food = null;
            // A short ID gains leading zeros, so 123 becomes 00123; a null ID throws here.
            foodId = foodId.PadLeft(5, '0'); // saved mappings keep the NDB number as an integer
            Execute(conn => {
                using (SQLiteCommand c = conn.CreateCommand())
                {
                    c.CommandText = "SELECT Long_Desc, FdGrp_Cd FROM FOOD_DES WHERE NDB_No = @foodId";
                    c.Parameters.AddWithValue("@foodId", foodId);

                    using (SQLiteDataReader r = c.ExecuteReader())
                    if (r.Read())
                        food = new USDAFood(foodId, Convert.ToString(r["Long_Desc"]), Convert.ToString(r["FdGrp_Cd"]));
                }
            });

            // Stays null when no row has this number.
            return food;
        }

        public IEnumerable<USDAFood> SearchFoods(string food)
        {
            return SearchFoods(food, null);
        }

        public IEnumerable<USDAFood> SearchFoods(string food, string categoryId)
        {
            List<USDAFood> matches = new List<USDAFood>();
            
            Execute(conn =>
            {
                using (SQLiteCommand c = conn.CreateCommand())
                {
                    c.CommandText = "SELECT NDB_No, Long_Desc, FdGrp_Cd FROM FOOD_DES WHERE Long_Desc LIKE @food";
                    // Spaces become wildcards, so "raw egg" gives "%raw%egg%", which matches
                    // descriptions holding both words in that order; a null term throws here.
                    c.Parameters.AddWithValue("@food", '%' + food.Replace(' ', '%') + '%');
                    
                    // A null, empty or -1 category leaves the search across all food groups.
                    if (!String.IsNullOrEmpty(categoryId) && categoryId != "-1")
                    {
                        c.CommandText += " AND FdGrp_Cd = @category";
                        c.Parameters.AddWithValue("@category", categoryId);
                    }
                    
                    using (SQLiteDataReader r = c.ExecuteReader())
                    while (r.Read())
                        matches.Add(new USDAFood(Convert.ToString(r["NDB_No"]), r["Long_Desc"].ToString(), Convert.ToString(r["FdGrp_Cd"])));
                }
            });

            // Sorting uses the term as given, so names that start with it, and above all names
            // equal to it, move ahead of plain alphabetical order.
            matches.Sort(new SearchMatchComparer(food));

            return matches;
        }

        public IEnumerable<USDAServiceServing> GetMeasurements(USDAFood food) {
            int foodId = -1;
            // The ID must parse as an integer and is then written with "00000", so the query
            // matches the zero-padded number.
            if (!Int32.TryParse(food.FoodID, out foodId))
                throw new Exception("Invalid food");

            List<USDAServiceServing> matches = new List<USDAServiceServing>();
            // This serving has amount 1 and a weight of 1 gram, and is always first in the list;
            // GetNutrition scales a serving named grams by its amount alone.
            matches.Add(new USDAServiceServing(1, "grams", 1) { Food = food }); // default measurement

            Execute(conn =>
            {
                using (SQLiteCommand c = conn.CreateCommand())
                {
                    c.CommandText = "SELECT * FROM WEIGHT WHERE NDB_No = @foodId";
                    c.Parameters.AddWithValue("@foodId", foodId.ToString("00000"));

                    using (SQLiteDataReader r = c.ExecuteReader())
                    while (r.Read())
                        matches.Add(new USDAServiceServing(
                            Convert.ToDouble(r["Amount"]),
                            r["Msre_Desc"].ToString(),
                            Convert.ToDouble(r["Gm_Wgt"]))
                        { Food = food });
                }
            });

            return matches;
        }

        public PelteDex.Shared.CommonFoodServing GetNutrition(PelteDex.Shared.CommonFoodServing foodMeasurement, double amount)
        {
            if (foodMeasurement.Food == null)
                throw new PelteDex.Shared.PelteDexException("Food must be specified");

            var nutrition = new PelteDex.Shared.CommonFoodServing(foodMeasurement);

            USDAFood food = foodMeasurement.Food as USDAFood;

            // A serving whose Amount is zero comes back as a plain copy, and no nutrients are
            // read.
            if (foodMeasurement.Amount == 0)
                return nutrition; // default measurement (grams)

            int foodId = -1;
            if (!Int32.TryParse(food.FoodID, out foodId))
                throw new Exception("Invalid food");

            nutrition.Amount = amount;

            Execute(conn =>
            {
                using (SQLiteCommand c = conn.CreateCommand())
                {
                    c.CommandText = "SELECT Nutr_Val, Units, NutrDesc FROM nut_data AS n LEFT JOIN NUTR_DEF AS d ON n.Nutr_No = d.Nutr_No WHERE NDB_No = @foodId";
                    c.Parameters.AddWithValue("@foodId", foodId.ToString("00000"));

                    using (SQLiteDataReader r = c.ExecuteReader())
                    {

                    double multiplier = 1;

                    // The database stores nutrient values per 100 g. For grams, 250 gives a
                    // multiplier of 2.5; for any other serving, 2 servings of 240 g give 2 * 2.4 =
                    // 4.8.
                    if (foodMeasurement.Name == "grams")
                        multiplier = amount / 100;
                    else
                        multiplier = amount * (foodMeasurement.GramWeightPerServing / 100); // they're normalized to 100g

                    Dictionary<string, PelteDex.Shared.ServingNutrient> p = new Dictionary<string, PelteDex.Shared.ServingNutrient>();
                    while (r.Read())
                    {
                        PelteDex.Shared.ServingNutrient nut = new PelteDex.Shared.ServingNutrient(
                            r["NutrDesc"].ToString(),
                            r["Units"].ToString(),
                            Convert.ToDouble(r["Nutr_Val"]) * multiplier);

                        // Each nutrient points back to the serving it belongs to.
                        nut.Serving = nutrition;

                        string nutName;
                        switch (nut.Name)
                        {
                            // Energy is keyed with its unit, for example "Energy (kcal)" and
                            // "Energy (kJ)", so both rows pass the duplicate check; only the kcal
                            // row sets Calories.
                            case "Energy":
                                if (nut.Unit.ToLowerInvariant() == "kcal")
                                    nutrition.Calories = nut.Amount;

                                nutName = String.Format("{0} ({1})", nut.Name, nut.Unit);
                                break;
                            default:
                                nutName = nut.Name;
                                break;
                        }

                        // When names repeat, the first row read is kept, including rows whose
                        // missing definition leaves an empty name.
                        if (!p.ContainsKey(nutName))
                            p.Add(nutName, nut);
                    }
                    // The entries are sorted by name before they are copied into the new
                    // dictionary.
                    nutrition.NutritionProperties = p.OrderBy(o => o.Key).ToDictionary(o => o.Key, o => o.Value);
                    }
                }
            });

            return nutrition;
        }
    }
}
