/*
 * Reads food, serving and nutrient data from a nutrition.db3 SQLite file in the application
 * folder. Callers search foods by description text and optional group code, then pick one of the
 * measurements returned for that food. They pass that measurement with an amount to get nutrient
 * values scaled from the database's per-100-gram figures. Each call opens its own connection, runs
 * one parameterized query, rethrows any error and closes the connection in a finally block,
 * ignoring errors from the close. Food IDs are stored as five-digit zero-padded text, so every
 * lookup formats the integer ID that way.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

using PelteDex.Core;

namespace PelteDex.NutritionLookup
{
    public class USDADatabase
    {
        /// <summary>
        /// Maps group codes to display names; the -1 entry stands for no filter, matching GetFoods,
        /// which only adds a group condition for codes of zero or more.
        /// </summary>
        public static readonly Dictionary<int, string> FoodGroups = new Dictionary<int, string>()
        {
            {-1, "All Food Groups"},
	        {100, "Dairy and Egg Products"},
	        {200, "Spices and Herbs"},
	        {300, "Baby Foods"},
	        {400, "Fats and Oils"},
	        {500, "Poultry Products"},
	        {600, "Soups, Sauces, and Gravies"},
	        {700, "Sausages and Luncheon Meats"},
	        {800, "Breakfast Cereals"},
	        {900, "Fruits and Fruit Juices"},
	        {1000, "Pork Products"},
	        {1100, "Vegetables and Vegetable Products"},
	        {1200, "Nut and Seed Products"},
	        {1300, "Beef Products"},
	        {1400, "Beverages"},
	        {1500, "Finfish and Shellfish Products"},
	        {1600, "Legumes and Legume Products"},
	        {1700, "Lamb, Veal, and Game Products"},
	        {1800, "Baked Products"},
	        {1900, "Sweets"},
	        {2000, "Cereal Grains and Pasta"},
	        {2100, "Fast Foods"},
	        {2200, "Meals, Entrees, and Sidedishes"},
	        {2500, "Snacks"},
	        {3500, "Ethnic Foods"}
        };


        /// <summary>
        /// Returns the first matching row as a USDAFood, or null when none matches; the caller's
        /// integer ID is kept rather than the stored text.
        /// </summary>
        public static USDAFood GetFoodByID(int foodId)
        {
            USDAFood food = null;

            SQLiteConnection db = null;
            try
            {
                db = new SQLiteConnection(string.Format("Data Source={0}",
                    Path.Combine(Utils.GetApplicationPath(), "nutrition.db3")));
                db.Open();

                using (SQLiteCommand c = db.CreateCommand())
                {
                    c.CommandText = "SELECT Long_Desc, FdGrp_Cd FROM FOOD_DES WHERE NDB_No = @foodId";
                    // Formats the ID with leading zeros, e.g. 1001 becomes 01001, to match the
                    // stored text key.
                    c.Parameters.AddWithValue("@foodId", foodId.ToString("00000"));

                    SQLiteDataReader r = c.ExecuteReader();

                    if (r.Read())
                    {
                        food = new USDAFood(
                            foodId,
                            r["Long_Desc"].ToString(),
                            System.Convert.ToInt32(r["FdGrp_Cd"]));
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Close only runs if Open succeeded; a failure while closing is swallowed so it
                // cannot replace an exception already thrown from the try block.
                if (db != null && db.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        db.Close();
                    }
                    catch
                    { }
                }
            }

            return food;
        }

        public static IEnumerable<USDAFood> GetFoods(string food, int categoryId)
        {
            List<USDAFood> results = new List<USDAFood>();

            SQLiteConnection db = null;
            try
            {
                db = new SQLiteConnection(string.Format("Data Source={0}",
                    Path.Combine(Utils.GetApplicationPath(), "nutrition.db3")));
                db.Open();

                using (SQLiteCommand c = db.CreateCommand())
                {
                    c.CommandText = "SELECT NDB_No, Long_Desc, FdGrp_Cd FROM FOOD_DES WHERE Long_Desc LIKE @food";
                    // Wraps the term in wildcards so it matches anywhere in the description; an
                    // empty term matches every row that has a description.
                    c.Parameters.AddWithValue("@food", '%' + food + '%');

                    // A negative code such as the -1 all-groups entry leaves the search
                    // unfiltered; otherwise the group condition is appended with its own
                    // parameter.
                    if (categoryId >= 0)
                    {
                        c.CommandText += " AND FdGrp_Cd = @category";
                        c.Parameters.AddWithValue("@category", categoryId);
                    }

                    SQLiteDataReader r = c.ExecuteReader();

                    while (r.Read())
                    {
                        results.Add(new USDAFood(
                            System.Convert.ToInt32(r["NDB_No"]),
                            r["Long_Desc"].ToString(),
                            System.Convert.ToInt32(r["FdGrp_Cd"])));
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (db != null && db.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        db.Close();
                    }
                    catch
                    { }
                }
            }

            // Sorting happens after the connection closes, ordering the list with a comparer built
            // from the same search term.
            results.Sort(new SearchMatchComparer(food));

            return results;
        }


        public static IEnumerable<FoodMeasurement> GetMeasurements(USDAFood food)
        {
            List<FoodMeasurement> measurements = new List<FoodMeasurement>();

            // Always puts a one-gram measure first, with gram weight 1 and description grams,
            // which GetNutrition recognises by that description to scale by weight alone.
            measurements.Add(new FoodMeasurement(1, "grams", 1) {Food=food});

            SQLiteConnection db = null;
            try
            {
                db = new SQLiteConnection(string.Format("Data Source={0}",
                    Path.Combine(Utils.GetApplicationPath(), "nutrition.db3")));
                db.Open();

                using (SQLiteCommand c = db.CreateCommand())
                {
                    c.CommandText = "SELECT * FROM WEIGHT WHERE NDB_No = @foodId";
                    c.Parameters.AddWithValue("@foodId", food.ID.ToString("00000"));
                    SQLiteDataReader r = c.ExecuteReader();

                    while (r.Read())
                    {
                        // Each WEIGHT row gives a household amount, its description and the grams
                        // that amount weighs; every measure carries the food so it can be passed
                        // straight to GetNutrition.
                        measurements.Add(new FoodMeasurement(
                            System.Convert.ToDouble(r["Amount"]),
                            r["Msre_Desc"].ToString(),
                            System.Convert.ToDouble(r["Gm_Wgt"])) { Food = food });
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (db != null && db.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        db.Close();
                    }
                    catch
                    { }
                }
            }

            return measurements;
        }


        /// <summary>
        /// Builds the nutrient totals for a chosen measure. The Food must be a USDAFood, since its
        /// ID is read after an as cast with no further check. The passed measurement is changed:
        /// its Amount is overwritten with amount before the query.
        /// </summary>
        public static NutritionData GetNutrition(FoodMeasurement foodMeasurement, double amount)
        {
            if (foodMeasurement.Food == null)
            {
                throw new PelteDexException("Food must be specified");
            }

            SQLiteConnection db = null;
            NutritionData data = new NutritionData(foodMeasurement);
            USDAFood food = foodMeasurement.Food as USDAFood;

            // An amount of zero returns the bare NutritionData with no nutrients read.
            if (amount == 0)
                return data;

            foodMeasurement.Amount = amount;

            try
            {
                db = new SQLiteConnection(string.Format("Data Source={0}",
                    Path.Combine(Utils.GetApplicationPath(), "nutrition.db3")));
                db.Open();

                using (SQLiteCommand c = db.CreateCommand())
                {
                    // The left join keeps nutrient values even when no matching definition row
                    // exists.
                    c.CommandText = "SELECT Nutr_Val, Units, NutrDesc "
                        + "FROM nut_data AS n "
                        + "LEFT JOIN NUTR_DEF AS d ON n.Nutr_No = d.Nutr_No "
                        + "WHERE NDB_No = @foodId";

                    c.Parameters.AddWithValue("@foodId", food.ID.ToString("00000"));
                    SQLiteDataReader r = c.ExecuteReader();

                    // multiplier for converting per 100g value to product's weight
                    double multiplier = 1;

                    // Database values are per 100 g. For the grams measure the amount is the
                    // weight itself: 250 gives 250 / 100 = 2.5. For other measures the amount
                    // counts servings: 2 servings of a 240 g cup give 2 * (240 / 100) = 4.8.
                    if (foodMeasurement.Description == "grams")
                    {
                        multiplier = (foodMeasurement.Amount / 100);
                    }
                    else
                    {
                        multiplier = (foodMeasurement.Amount * (foodMeasurement.GramWeightPerServing / 100));
                    }

                    // The multiplier is fixed before the loop, so every nutrient row for the food
                    // is scaled by the same factor.
                    while (r.Read())
                    {
                        NutrientUnit n = new NutrientUnit(
                            r["Units"].ToString(),
                            System.Convert.ToDouble(r["Nutr_Val"]) * multiplier);

                        string nutrDesc = r["NutrDesc"].ToString();

                        switch (nutrDesc)
                        {
                            // Calories take only the kcal row, while every Energy row is also
                            // stored under a key that includes its unit, so rows in different
                            // units get distinct keys.
                            case "Energy":
                                if (n.Unit.ToLowerInvariant() == "kcal")
                                    data.Calories = n.Quantity;

                                data.NutritionProperties.Add(string.Format("{0} ({1})", nutrDesc, n.Unit), n);
                                break;

                            // The named nutrients fill dedicated fields and are not added to
                            // NutritionProperties; any other description goes there under its own
                            // name.
                            case "Protein":
                                data.Protein = n;
                                break;

                            case "Total lipid (fat)":
                                data.Fat = n;
                                break;

                            case "Fatty acids, total saturated":
                                data.SaturatedFat = n;
                                break;

                            case "Carbohydrate, by difference":
                                data.Carbohydrate = n;
                                break;

                            case "Sugars, total":
                                data.Sugars = n;
                                break;

                            case "Fiber, total dietary":
                                data.Fiber = n;
                                break;

                            case "Sodium, Na":
                                data.Sodium = n;
                                break;

                            default:
                                data.NutritionProperties.Add(nutrDesc, n);
                                break;
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (db != null && db.State == System.Data.ConnectionState.Open)
                {
                    try
                    {
                        db.Close();
                    }
                    catch
                    { }
                }
            }

            return data;
        }
    }
}
