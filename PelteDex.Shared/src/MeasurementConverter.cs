/*
 * Converts cooking quantities between volume and weight units using static lookup tables.
 * Free-text unit names become a Unit through GetSupportedMeasurement, and ClosestIngredient maps
 * free text onto an IngredientMultipliers key; the Convert and ConvertMeasurement methods take
 * those results. Each conversion reads a direct factor from the source unit's EquivalentValues in
 * SupportedMeasurements. Only when the source and target differ in MeasureType does it scale that
 * factor by the ingredient's multiplier. The tables and multipliers are public static fields
 * shared by every caller, and no method here modifies them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelteDex.Shared
{
    /// <summary>
    /// All data and methods are static, so no instance is needed to convert.
    /// </summary>
    public class MeasurementConverter
    {
        #region Public Data Members

        /// <summary>
        /// Holds one zero entry for each of the 15 Unit member names, spelled exactly as in the
        /// enum. It is a single shared static instance, so a value written into it is seen by every
        /// other reader.
        /// </summary>
        public static Dictionary<string, double> EmptyQuantities = new Dictionary<string, double>()
        {
            { "Cup", 0},
            { "Floz", 0 },
            { "l", 0 },
            { "Mcup", 0 },
            { "ml", 0 },
            { "Mtbsp", 0 },
            { "Mtsp", 0 },
            { "Pint", 0 },
            { "Quart", 0 },
            { "tbsp", 0 },
            { "tsp", 0 },
            { "g", 0 },
            { "Kg", 0 },
            { "lb", 0 },
            { "oz", 0 }
        };

        /// <summary>
        /// Maps each of the 15 distinct Unit values to its Measure. Every EquivalentValues table
        /// lists the other 14 units and never its own. Each value is the amount in the key unit
        /// that equals one of the source unit: for example, 1 lb gives 16 under oz. The
        /// weight-to-volume entries are the base that the ingredient multiplier scales in the
        /// conversion methods. A Measure's Name must stay a Unit member name ignoring case, because
        /// Convert parses it back with Enum.Parse.
        /// </summary>
        public static Dictionary<MeasurementConverter.Unit, MeasurementConverter.Measure> SupportedMeasurements = new Dictionary<MeasurementConverter.Unit, MeasurementConverter.Measure>()
        {
            { Unit.lb, new Measure("lb", MeasureType.Weight, UnitSystems.Imperial){ EquivalentValues = new Dictionary<Unit,double>() {
                { MeasurementConverter.Unit.Cup ,  1.9172228}, 
                { MeasurementConverter.Unit.Floz ,  15.337783}, 
                { MeasurementConverter.Unit.l ,  0.45359237}, 
                { MeasurementConverter.Unit.Mcup ,  1.81436948}, 
                { MeasurementConverter.Unit.ml ,  453.59237}, 
                { MeasurementConverter.Unit.Mtbsp ,  30.239491}, 
                { MeasurementConverter.Unit.Mtsp ,  90.718474}, 
                { MeasurementConverter.Unit.Pint ,  0.95861142}, 
                { MeasurementConverter.Unit.Quart ,  0.47930571}, 
                { MeasurementConverter.Unit.tbsp ,  30.675565}, 
                { MeasurementConverter.Unit.tsp ,  92.026696}, 
                { MeasurementConverter.Unit.g ,  453.59237}, 
                { MeasurementConverter.Unit.Kg ,  0.45359237}, 
                { MeasurementConverter.Unit.oz ,  16}
        }}},
            { Unit.oz, new Measure("oz", MeasureType.Weight, UnitSystems.Imperial){ EquivalentValues = new Dictionary<Unit,double>() {
                { MeasurementConverter.Unit.Cup ,  0.11982643}, 
                { MeasurementConverter.Unit.Floz ,  0.95861142}, 
                { MeasurementConverter.Unit.l ,  0.028349523}, 
                { MeasurementConverter.Unit.Mcup ,  0.1133980925}, 
                { MeasurementConverter.Unit.ml ,  28.349523}, 
                { MeasurementConverter.Unit.Mtbsp ,  1.8899682}, 
                { MeasurementConverter.Unit.Mtsp ,  5.6699046}, 
                { MeasurementConverter.Unit.Pint ,  0.059913214}, 
                { MeasurementConverter.Unit.Quart ,  0.029956607}, 
                { MeasurementConverter.Unit.tbsp ,  1.9172228}, 
                { MeasurementConverter.Unit.tsp ,  5.7516685}, 
                { MeasurementConverter.Unit.g ,  28.349523}, 
                { MeasurementConverter.Unit.Kg ,  0.028349523}, 
                { MeasurementConverter.Unit.lb ,  0.0625}
        }}},

            { Unit.Quart, new Measure("quart", MeasureType.Volume, UnitSystems.Imperial){ EquivalentValues = new Dictionary<Unit,double>(){
                { MeasurementConverter.Unit.Cup , 4.0}, 
                { MeasurementConverter.Unit.Floz ,  32.0}, 
                { MeasurementConverter.Unit.l ,   0.94635294}, 
                { MeasurementConverter.Unit.Mcup ,  3.785411784}, 
                { MeasurementConverter.Unit.ml ,  946.35294}, 
                { MeasurementConverter.Unit.Mtbsp ,  63.090196}, 
                { MeasurementConverter.Unit.Mtsp ,  189.27059}, 
                { MeasurementConverter.Unit.Pint ,  2.0}, 
                { MeasurementConverter.Unit.tbsp ,  64.0}, 
                { MeasurementConverter.Unit.tsp ,  192.0}, 
                { MeasurementConverter.Unit.g ,  946.35294}, 
                { MeasurementConverter.Unit.Kg ,  0.94635294}, 
                { MeasurementConverter.Unit.oz ,  33.38161761777626}, 
                { MeasurementConverter.Unit.lb ,  2.086351109816738}
        }}},
            { Unit.Pint, new Measure("pint", MeasureType.Volume, UnitSystems.Imperial){EquivalentValues = new Dictionary<Unit,double>(){ 
                { MeasurementConverter.Unit.Cup ,  2.0}, 
                { MeasurementConverter.Unit.Floz ,  16.0}, 
                { MeasurementConverter.Unit.l ,  0.47317647}, 
                { MeasurementConverter.Unit.Mcup ,  1.892705892}, 
                { MeasurementConverter.Unit.ml ,  473.17647}, 
                { MeasurementConverter.Unit.Mtbsp ,  31.545098}, 
                { MeasurementConverter.Unit.Mtsp ,  94.635295}, 
                { MeasurementConverter.Unit.Quart ,  0.5}, 
                { MeasurementConverter.Unit.tbsp , 32.0}, 
                { MeasurementConverter.Unit.tsp ,  96.0}, 
                { MeasurementConverter.Unit.g ,  473.17647}, 
                { MeasurementConverter.Unit.Kg ,  0.47317647}, 
                { MeasurementConverter.Unit.oz ,  16.690808808888136}, 
                { MeasurementConverter.Unit.lb ,  1.0431755549083694}
        }}},

            { Unit.Floz, new Measure("floz", MeasureType.Volume, UnitSystems.Imperial){EquivalentValues = new Dictionary<Unit,double>(){
                { MeasurementConverter.Unit.Cup ,  0.125}, 
                { MeasurementConverter.Unit.l ,  0.02957353}, 
                { MeasurementConverter.Unit.Mcup ,  0.1182941184}, 
                { MeasurementConverter.Unit.ml ,  29.57353}, 
                { MeasurementConverter.Unit.Mtbsp ,  1.9715686}, 
                { MeasurementConverter.Unit.Mtsp ,  5.9147059}, 
                { MeasurementConverter.Unit.Pint ,  0.0625}, 
                { MeasurementConverter.Unit.Quart ,  0.03125}, 
                { MeasurementConverter.Unit.tbsp ,  2.0}, 
                { MeasurementConverter.Unit.tsp ,  6.0}, 
                { MeasurementConverter.Unit.g ,  29.57353}, 
                { MeasurementConverter.Unit.Kg ,  0.02957353}, 
                { MeasurementConverter.Unit.oz ,  1.0431755549083694}, 
                { MeasurementConverter.Unit.lb ,  0.0651984709915377}
        }}},
            { Unit.Cup, new Measure("cup", MeasureType.Volume, UnitSystems.Imperial){EquivalentValues = new Dictionary<Unit,double>(){
                 { MeasurementConverter.Unit.Floz ,  8.0}, 
                { MeasurementConverter.Unit.l ,  0.23658824}, 
                { MeasurementConverter.Unit.Mcup ,  0.946352946}, 
                { MeasurementConverter.Unit.ml ,  236.58824}, 
                { MeasurementConverter.Unit.Mtbsp ,  15.772549}, 
                { MeasurementConverter.Unit.Mtsp ,  47.317647}, 
                { MeasurementConverter.Unit.Pint ,  0.5}, 
                { MeasurementConverter.Unit.Quart, 0.25}, 
                { MeasurementConverter.Unit.tbsp ,  16.0}, 
                { MeasurementConverter.Unit.tsp ,  48.0}, 
                { MeasurementConverter.Unit.g ,  236.58824}, 
                { MeasurementConverter.Unit.Kg ,  0.23658824}, 
                { MeasurementConverter.Unit.oz ,  8.34540426515252}, 
                { MeasurementConverter.Unit.lb ,  0.5215877883363373}
            }}},

            { Unit.tbsp, new Measure("tbsp", MeasureType.Volume, UnitSystems.Imperial){EquivalentValues = new Dictionary<Unit,double>(){
                { MeasurementConverter.Unit.Cup ,  0.0625}, 
                { MeasurementConverter.Unit.Floz ,  0.5}, 
                { MeasurementConverter.Unit.l ,  0.014786765}, 
                { MeasurementConverter.Unit.Mcup ,  0.0591470592}, 
                { MeasurementConverter.Unit.ml ,  14.786765}, 
                { MeasurementConverter.Unit.Mtbsp ,  0.98578432}, 
                { MeasurementConverter.Unit.Mtsp ,  2.957353}, 
                { MeasurementConverter.Unit.Pint ,  0.03125}, 
                { MeasurementConverter.Unit.Quart ,  0.015625}, 
                { MeasurementConverter.Unit.tsp ,  3.0}, 
                { MeasurementConverter.Unit.g ,  14.786765}, 
                { MeasurementConverter.Unit.Kg ,  0.014786765}, 
                { MeasurementConverter.Unit.oz ,  0.5215877883363373}, 
                { MeasurementConverter.Unit.lb ,  0.03259923655847904}
            }}},
            { Unit.tsp, new Measure("tsp", MeasureType.Volume, UnitSystems.Imperial){EquivalentValues = new Dictionary<Unit,double>(){
                { MeasurementConverter.Unit.Cup ,  (1d/48d)}, 
                { MeasurementConverter.Unit.Floz ,  (1d/6d)}, 
                { MeasurementConverter.Unit.l ,  0.0049289216}, 
                { MeasurementConverter.Unit.Mcup ,  0.0197156864}, 
                { MeasurementConverter.Unit.ml ,  4.9289216}, 
                { MeasurementConverter.Unit.Mtbsp ,  0.32859477}, 
                { MeasurementConverter.Unit.Mtsp ,  0.98578432}, 
                { MeasurementConverter.Unit.Pint , (1d/96d)}, 
                { MeasurementConverter.Unit.Quart ,  0.0052083333333333}, 
                { MeasurementConverter.Unit.tbsp ,  (1d/3d)}, 
                { MeasurementConverter.Unit.g ,  4.9289216}, 
                { MeasurementConverter.Unit.Kg ,  0.0049289216}, 
                { MeasurementConverter.Unit.oz ,  0.17386259308929225}, 
                { MeasurementConverter.Unit.lb ,  0.010866412068080766}
        }}},
            #endregion



            { Unit.Kg, new Measure("kg", MeasureType.Weight, UnitSystems.Metric){

                EquivalentValues = new Dictionary<Unit,double>(){ 
                         { MeasurementConverter.Unit.Cup , 4.226752775201337}, 
                        { MeasurementConverter.Unit.Floz , 33.8140222016107}, 
                        { MeasurementConverter.Unit.l , 1d} , 
                        { MeasurementConverter.Unit.Mcup , 4.0}, 
                        { MeasurementConverter.Unit.ml , 1000},  
                        { MeasurementConverter.Unit.Mtbsp , 66.666667},  
                        { MeasurementConverter.Unit.Mtsp ,  200d}, 
                        { MeasurementConverter.Unit.Pint , 2.113376432264267}, 
                        { MeasurementConverter.Unit.Quart , 1.056688216132134}, 
                        { MeasurementConverter.Unit.tbsp , 67.6280444032214}, 
                        { MeasurementConverter.Unit.tsp , 202.88413595379564}, 
                        { MeasurementConverter.Unit.g , 1000}, 
                        { MeasurementConverter.Unit.oz ,  35.27396210511196}, 
                        { MeasurementConverter.Unit.lb ,  2.2046226218487757}
        }}},

            { Unit.g, new Measure("g", MeasureType.Weight, UnitSystems.Metric){

                EquivalentValues = new Dictionary<Unit,double>(){ 
                         { MeasurementConverter.Unit.Cup , 0.004226752775201337}, 
                        { MeasurementConverter.Unit.Floz , 0.03381402220161069}, 
                        { MeasurementConverter.Unit.l , 0.001} , 
                        { MeasurementConverter.Unit.Mcup , 0.004}, 
                        { MeasurementConverter.Unit.ml , 1},  
                        { MeasurementConverter.Unit.Mtbsp , 0.066666667},  
                        { MeasurementConverter.Unit.Mtsp ,  0.2}, 
                        { MeasurementConverter.Unit.Pint , 0.002113376432264267}, 
                        { MeasurementConverter.Unit.Quart , 0.0010566882161321}, 
                        { MeasurementConverter.Unit.tbsp , 0.06762804440322139}, 
                        { MeasurementConverter.Unit.tsp , 0.20288413595379567}, 
                        { MeasurementConverter.Unit.Kg , 0.001}, 
                        { MeasurementConverter.Unit.oz ,  0.03527396210511196}, 
                        { MeasurementConverter.Unit.lb ,  0.002204622621848776}
        }}},
            { Unit.l, new Measure("l", MeasureType.Volume, UnitSystems.Metric){
                EquivalentValues = new Dictionary<Unit,double>(){ 
                       { MeasurementConverter.Unit.Cup , 4.226752775201337}, 
                        { MeasurementConverter.Unit.Floz , 33.8140222016107}, 
                        { MeasurementConverter.Unit.Mcup , 4.0}, 
                        { MeasurementConverter.Unit.ml , 1000},  
                        { MeasurementConverter.Unit.Mtbsp , 66.666667},  
                        { MeasurementConverter.Unit.Mtsp ,  200d}, 
                        { MeasurementConverter.Unit.Pint , 2.113376432264267}, 
                        { MeasurementConverter.Unit.Quart , 1.056688216132134}, 
                        { MeasurementConverter.Unit.tbsp , 67.6280444032214}, 
                        { MeasurementConverter.Unit.tsp , 202.88413595379564}, 
                        { MeasurementConverter.Unit.g , 1000}, 
                        { MeasurementConverter.Unit.Kg , 1d}, 
                        { MeasurementConverter.Unit.oz ,  35.27396210511196}, 
                        { MeasurementConverter.Unit.lb ,  2.2046226218487757}
        }}},
            { Unit.ml, new Measure("ml", MeasureType.Volume, UnitSystems.Metric){
                EquivalentValues = new Dictionary<Unit,double>(){
                    { MeasurementConverter.Unit.Cup , 0.004226752775201337}, 
                    { MeasurementConverter.Unit.Floz , 0.03381402220161069}, 
                    { MeasurementConverter.Unit.l , 0.001} , 
                    { MeasurementConverter.Unit.Mcup , 0.004}, 
                    { MeasurementConverter.Unit.Mtbsp , 0.066666667},  
                    { MeasurementConverter.Unit.Mtsp ,  0.2}, 
                    { MeasurementConverter.Unit.Pint , 0.002113376432264267}, 
                    { MeasurementConverter.Unit.Quart , 0.0010566882161321}, 
                    { MeasurementConverter.Unit.tbsp , 0.06762804440322139}, 
                    { MeasurementConverter.Unit.tsp , 0.20288413595379567}, 
                    { MeasurementConverter.Unit.g , 1}, 
                    { MeasurementConverter.Unit.Kg , 0.001}, 
                    { MeasurementConverter.Unit.oz ,  0.03527396210511196}, 
                    { MeasurementConverter.Unit.lb ,  0.002204622621848776}
        }}},
            { Unit.Mcup, new Measure("mcup", "cup", MeasureType.Volume, UnitSystems.Metric){
                EquivalentValues = new Dictionary<Unit,double>(){
                    { MeasurementConverter.Unit.Floz , 8.4535056647 }, 
                    { MeasurementConverter.Unit.l , 0.25 }, 
                    { MeasurementConverter.Unit.Cup , 1.0566882094},
                    { MeasurementConverter.Unit.ml , 250.0}, 
                    { MeasurementConverter.Unit.Mtbsp , 16.6666666667 },  
                    { MeasurementConverter.Unit.Mtsp ,  50.0}, 
                    { MeasurementConverter.Unit.Pint , 0.5283441047}, 
                    { MeasurementConverter.Unit.Quart , 0.2641720524}, 
                    { MeasurementConverter.Unit.tbsp , 16.9070113295}, 
                    { MeasurementConverter.Unit.tsp , 50.7210340914}, 
                    { MeasurementConverter.Unit.g , 250.0}, 
                    { MeasurementConverter.Unit.Kg , 0.25}, 
                    { MeasurementConverter.Unit.oz ,  8.8184904874}, 
                    { MeasurementConverter.Unit.lb ,  0.5511556555}
        }}},
            { Unit.Mtbsp, new Measure("mtbsp", "tbsp", MeasureType.Volume, UnitSystems.Metric){
                EquivalentValues = new Dictionary<Unit,double>(){
                    { MeasurementConverter.Unit.Cup , 0.06340129296792801 },
                    { MeasurementConverter.Unit.Floz , 0.5072103501749825}, 
                    { MeasurementConverter.Unit.l , 0.014999999925 }, 
                    { MeasurementConverter.Unit.Mcup ,  0.06}, 
                    { MeasurementConverter.Unit.ml , 14.999999925000001 }, 
                    { MeasurementConverter.Unit.Mtsp , 3.0 }, 
                    { MeasurementConverter.Unit.Pint , 0.03170064648396401}, 
                    { MeasurementConverter.Unit.Quart , 0.015850323241982}, 
                    { MeasurementConverter.Unit.tbsp , 1.0144206797689783 }, 
                    { MeasurementConverter.Unit.tsp , 3.0432620701784145 }, 
                    { MeasurementConverter.Unit.g , 14.999999925000001 }, 
                    { MeasurementConverter.Unit.Kg , 0.014999999925 }, 
                    { MeasurementConverter.Unit.oz ,  0.5291094315766794}, 
                    { MeasurementConverter.Unit.lb ,  0.033069339692258705}
        }}},
            { Unit.Mtsp, new Measure("mtsp", "tsp", MeasureType.Volume, UnitSystems.Metric){
                EquivalentValues = new Dictionary<Unit,double>(){
                    { MeasurementConverter.Unit.Cup , 0.02113376432264267},
                    { MeasurementConverter.Unit.Floz , 0.16907011386652376}, 
                    { MeasurementConverter.Unit.l , 0.005 }, 
                    { MeasurementConverter.Unit.Mcup ,  0.02}, 
                    { MeasurementConverter.Unit.ml , 5d }, 
                    { MeasurementConverter.Unit.Mtbsp , (1d/3d) }, 
                    { MeasurementConverter.Unit.Pint , 0.010566882049662338}, 
                    { MeasurementConverter.Unit.Quart ,  0.0052834410248312}, 
                    { MeasurementConverter.Unit.tbsp , 0.338140222016107 }, 
                    { MeasurementConverter.Unit.tsp , 1.0144206797689783 }, 
                    { MeasurementConverter.Unit.g , 5d }, 
                    { MeasurementConverter.Unit.Kg ,  0.005}, 
                    { MeasurementConverter.Unit.oz ,  0.17636981052555983}, 
                    { MeasurementConverter.Unit.lb ,  0.011023113109243879}
        }}},
        };

        #region Unit conversion

        /// <summary>
        /// Turns a free-text unit label into a Unit, or returns null when the label is not
        /// recognized. The argument must not be null, because EndsWith is called on it. The spoon
        /// words map to the metric spoons Mtsp and Mtbsp, not to the tsp and tbsp members.
        /// </summary>
        public static Unit? GetSupportedMeasurement(string unit)
        {
            // Stays null unless one of the cases below matches.
            Unit? result = null;

            // Strip a trailing 's' from a pluralized unit name
            var trimmedUnit = unit.EndsWith("s") && unit.Length > 2 ? unit.Substring(0, unit.Length -1) : unit;

            // The trailing "s" is removed before lowercasing, and only from labels longer than two
            // characters. "Cups" becomes "Cup" and then "cup". "tbs" becomes "tb", which maps to
            // Mtbsp. "Ts" keeps its "s" and matches "ts".
            switch (trimmedUnit.ToLowerInvariant())
            {
                // A bare T or t is told apart only by its case in the untrimmed input. Exactly "T"
                // gives a tablespoon, and "t" gives a teaspoon.
                case "t":
                    if (unit == "T")
                        result = Unit.Mtbsp;
                    else
                        result = Unit.Mtsp;
                    break;
                // Every teaspoon spelling, including the English, abbreviated and Spanish forms,
                // gives the metric teaspoon Mtsp.
                case "ts":
                case "tsp":
                case "mtsp":
                case "tspn":
                case "teaspoon":
                case "cdta":
                case "cucharadita":
                    result = Unit.Mtsp;
                    break;
                // Every tablespoon spelling gives the metric tablespoon Mtbsp.
                case "tb":
                case "tbsp":
                case "mtbsp":
                case "tblspn":
                case "tablespoon":
                case "cda":
                case "cucharada":
                    result = Unit.Mtbsp;
                    break;
                // A plain "cup" is the imperial Cup; only the explicit "mcup" label gives the
                // metric cup.
                case "cup":
                    result = Unit.Cup;
                    break;
                case "mcup":
                    result = Unit.Mcup;
                    break;
                case "ml":
                    result = Unit.ml;
                    break;
                // "liters" and "litres" reach here after the "s" is trimmed.
                case "l":
                case "litre":
                case "liter":
                case "litro":
                    result = Unit.l;
                    break;
                // A lone "p" is read as a pint.
                case "pint":
                case "p":
                    result = Unit.Pint;
                    break;
                // The trimming turns "fluid ounces" into "fluid ounce" before it is matched here.
                // A label with internal spaces must match one of these spellings exactly after
                // lowercasing.
                case "floz":
                case "fl oz":
                case "fl. oz.":
                case "fluid oz":
                case "fluid ounce":
                    result = Unit.Floz;
                    break;
                case "quart":
                case "quarts":
                    result = Unit.Quart;
                    break;
                // "grams" and "gramos" reach these cases as "gram" and "gramo".
                case "g":
                case "gram":
                case "gramo":
                    result = Unit.g;
                    break;
                case "kg":
                case "kilo":
                case "kilogram":
                    result = Unit.Kg;
                    break;
                // "lbs" and "pounds" arrive trimmed to "lb" and "pound".
                case "lb":
                case "lbm":
                case "pound":
                case "libra":
                    result = Unit.lb;
                    break;
                case "oz":
                case "ounce":
                case "onza":
                    result = Unit.oz;
                    break;
            }
            // Callers must handle null, which is returned for any label not listed, such as
            // "pinch".
            return result;
        }

        /// <summary>
        /// Maps a free-text ingredient name onto a key of IngredientMultipliers, so the conversion
        /// methods can find a multiplier. It falls back to "Water", whose multiplier is 1, meaning
        /// no density adjustment. The argument must not be null, because Length is read first.
        /// </summary>
        public static string ClosestIngredient(string ingredientName)
        {
            // An empty name cannot be matched, so it goes straight to the neutral "Water".
            if (ingredientName.Length == 0)
                return "Water";

            // An exact, case-sensitive key match is returned unchanged.
            if (IngredientMultipliers.ContainsKey(ingredientName))
                return ingredientName;

            // Returns the first entry, in the dictionary's enumeration order, for which either
            // string contains the other, so when several keys qualify the result depends on that
            // order.
            var compare = IngredientMultipliers.FirstOrDefault(ing =>
                            {
                                // For a key such as "Sugar, brown", only the head before the first
                                // comma ("Sugar") is compared. Keys without a comma, like
                                // "Garlic", are compared whole.
                                var splitOn = ing.Key.IndexOf(',');
                                // The containment test runs both ways and ignores case. "brown
                                // sugar" contains the head "Sugar", so it matches a "Sugar, ..."
                                // key. "steak" contains "tea", so it matches "Tea".
                                return (splitOn > 0 ? ing.Key.Substring(0, splitOn) : ing.Key).ToLowerInvariant().Contains(ingredientName.ToLowerInvariant()) || ingredientName.ToLowerInvariant().Contains((splitOn > 0 ? ing.Key.Substring(0, splitOn) : ing.Key).ToLowerInvariant());
                            }
                     );

            // When nothing matches, FirstOrDefault returns a default pair whose Key is null, and
            // the check falls through to the Water fallback.
            if(!string.IsNullOrEmpty(compare.Key))
                return compare.Key;

            // General case; just use water
            return "Water";
        }

        /// <summary>
        /// Converts an amount in fromUnit into every unit that fromUnit's table lists, plus
        /// fromUnit itself. The result is keyed by Measure.Name, such as "floz" or "kg". For
        /// example, 2 Cup gives floz 16, ml 473.17648, and so on, and "cup" 2, making 15 entries in
        /// all.
        /// </summary>
        public static Dictionary<string, double> Convert(double amount, string ingredient, Unit fromUnit)
        {
            // Every defined Unit value, aliases included, has an entry, so this lookup succeeds
            // for any named member.
            var measure = SupportedMeasurements[fromUnit];

            Dictionary<string, double> result = new Dictionary<string, double>();

            double multiplier = 1d;

            // Only an exact key gives a multiplier. An empty, null or unknown ingredient keeps 1,
            // so volume and weight convert with the table factors alone.
            if (!string.IsNullOrEmpty(ingredient) && IngredientMultipliers.ContainsKey(ingredient))
                multiplier = IngredientMultipliers[ingredient];


            // toMod is recomputed on each pass, because the targets mix volume and weight units,
            // and a factor set for one target must not carry over to the next.
            double toMod = 1d;
            foreach (var i in measure.EquivalentValues)
            {
                var targetMeasure = SupportedMeasurements[i.Key];
                #region ingredient multiplier
                // The multiplier applies only across kinds. A volume source multiplies by it, and
                // a weight source divides by it. For 1 Cup of "Honey" (1.44), the factor to g is
                // 236.58824 × 1.44 ≈ 340.69. For 100 g of "Butter" (0.97), the factor to Cup is
                // 0.4226752775 ÷ 0.97 ≈ 0.4357. Cup to floz stays 8, because both are volumes.
                if (multiplier != 1d &&  targetMeasure.MeasureType != measure.MeasureType)
                {
                    if (measure.MeasureType == MeasureType.Volume)
                        toMod = multiplier;
                    else
                        toMod = (1d / multiplier);
                }
                else
                    toMod = 1d;
                #endregion ingredient multiplier

                // Each table omits its own unit, so this branch does not fire for the stored
                // tables. The source unit's entry is added after the loop instead.
                if(targetMeasure.Name == measure.Name)
                    result[targetMeasure.Name] = amount;
                else
                {
                    // The Measure name is parsed back into a Unit ignoring case, so "quart" gives
                    // Quart and "kg" gives Kg. A Name that is not a Unit member name would throw
                    // ArgumentException here.
                    var supported = (Unit)Enum.Parse(typeof(Unit), targetMeasure.Name, true);
                    // A factor missing from the source table would be reported as -1 instead of
                    // throwing.
                    result[targetMeasure.Name] = measure.EquivalentValues.ContainsKey(supported) ? (measure.EquivalentValues[supported] * amount) * toMod : -1;
                }

            }

            // Adds the unchanged amount under the source unit's own name, since no table lists its
            // own unit.
            if (!result.ContainsKey(measure.Name))
                result[measure.Name] = amount;

            return result;
        }

        /// <summary>
        /// Converts an amount from one unit to one other unit, using the same multiplier rule as
        /// Convert. For 3 tsp to tbsp, the tsp table gives 1/3, so the result is 1. The same unit
        /// in and out returns the amount unchanged.
        /// </summary>
        public static double ConvertMeasurement(double amount, string ingredient, Unit fromUnit, Unit toUnit)
        {
            var measure = SupportedMeasurements[fromUnit];

            double multiplier = 1d;

            if (!string.IsNullOrEmpty(ingredient) && IngredientMultipliers.ContainsKey(ingredient))
                multiplier = IngredientMultipliers[ingredient];

            double toMod = 1d;

            var targetMeasure = SupportedMeasurements[toUnit];
            #region ingredient multiplier
            // The ingredient multiplier is used only between volume and weight. A volume source
            // multiplies by it, and a weight source divides by it, so a known ingredient with a
            // multiplier below 1 gives fewer grams than the table alone.
            if (multiplier != 1d && targetMeasure.MeasureType != measure.MeasureType)
            {
                if (measure.MeasureType == MeasureType.Volume)
                    toMod = multiplier;
                else
                    toMod = (1d / multiplier);
            }
            else
                toMod = 1d;
            #endregion ingredient multiplier

            double result = 0;

            // Two units with the same Measure name count as the same unit, so the amount is
            // returned without a lookup.
            if (targetMeasure.Name == measure.Name)
                result = amount;
            else
            {
                // Returns -1 when the source table has no entry for toUnit, so callers can tell a
                // missing factor from a real result.
                result = measure.EquivalentValues.ContainsKey(toUnit) ? (measure.EquivalentValues[toUnit] * amount) * toMod : -1;
            }

            return result;
        }


        /// <summary>
        /// Re-expresses an amount in the requested unit system and returns the new amount with the
        /// display abbreviation of its unit. Units that have no counterpart in the target system
        /// come back unchanged, with their own abbreviation.
        /// </summary>
        public static KeyValuePair<double, string> ConvertMeasurement(double amount, string ingredient, Unit fromUnit, UnitSystems unitSystem)
        {
            KeyValuePair<double, string> result;

            // denominated in target system already
            var measure = SupportedMeasurements[fromUnit];
            // The amount is already in the right form only for a metric target and a metric
            // source, except the metric cup, whose abbreviation is "cup". For example, 500 ml to
            // Metric returns (500, "ml") at once. An imperial target never takes this shortcut.
            if (measure.UnitSystem == unitSystem && unitSystem == UnitSystems.Metric && measure.Abbreviation != "cup")
                result = new KeyValuePair<double, string>(amount, measure.Abbreviation);
            else
            {

                // Convert units to match the desired system
                Unit toUnit = fromUnit;
                // toUnit starts as fromUnit. Any unit not listed below keeps it, and since no
                // table lists its own unit, the lookup at the end then falls back to the original
                // amount and abbreviation.
                switch (unitSystem)
                {
                    case UnitSystems.Imperial:
                        switch (fromUnit)
                        {
                            
                            // For an imperial target, the metric cup keeps toUnit Mcup and so
                            // comes back unchanged, labelled "cup". The metric spoons and every
                            // imperial unit also have no case here and are returned as they are.
                            case Unit.Mcup:
                                break;

                            // For example, 1 l becomes about 2.1134 "pint", using the l table's
                            // Pint factor.
                            case Unit.l:/* 1 l = 2 Pint*/
                                toUnit = Unit.Pint;
                                break;

                            case Unit.ml: /* 1 ml = 0.033814 Floz*/
                                toUnit = Unit.Floz;
                                break;

                            case Unit.Kg: /* 1 kg = 2.20462262 lb */
                                toUnit = Unit.lb;
                                break;

                            // For example, 250 g becomes 0.03527396210511196 × 250 ≈ 8.818 "oz".
                            case Unit.g: /* 1 g = 0.035274 oz */
                                toUnit = Unit.oz;
                                break;
                        }
                        break;

                    // This branch covers the Metric target and any other UnitSystems value.
                    default:
                        switch (fromUnit)
                        {
                            case Unit.Pint: /* 1 Pint = 0.473 l */
                                toUnit = Unit.l;
                                break;

                            case Unit.Floz: /* 1 Floz = 29.57353ml */
                                toUnit = Unit.ml;
                                break;

                            // For example, 2 lb becomes 0.45359237 × 2 = 0.90718474 "kg".
                            case Unit.lb: /* 1 lb = 0.453592 Kg */
                                toUnit = Unit.Kg;
                                break;

                            // Every unit without its own case, including Cup, Quart, tbsp, tsp and
                            // the metric cup that reaches here, goes to grams. A volume source
                            // then crosses kinds, so a known ingredient scales the result: 1 Mcup
                            // gives 250 g, or 360 g for "Honey".
                            case Unit.oz: /* 1 oz = 28.3495g */
                            default:
                                toUnit = Unit.g;
                                break;
                        }
                        break;
                }

                // The ingredient lookup is the same exact-key lookup the other conversion methods
                // use. A free-text name should be passed through ClosestIngredient first to get a
                // multiplier.
                double multiplier = 1d;

                if (!string.IsNullOrEmpty(ingredient) && IngredientMultipliers.ContainsKey(ingredient))
                    multiplier = IngredientMultipliers[ingredient];

                double toMod = 1d;

                var targetMeasure = SupportedMeasurements[toUnit];
                #region ingredient multiplier
                // The multiplier applies only when the chosen target is of the other kind, such as
                // an oz or g target for a volume source.
                if (multiplier != 1d && targetMeasure.MeasureType != measure.MeasureType)
                {
                    if (measure.MeasureType == MeasureType.Volume)
                        toMod = multiplier;
                    else
                        toMod = (1d / multiplier);
                }
                else
                    toMod = 1d;
                #endregion ingredient multiplier

                // When toUnit is still the source unit, it is not in its own table, and the pair
                // keeps the original amount and the source abbreviation.
                if (measure.EquivalentValues.ContainsKey(toUnit))
                    result = new KeyValuePair<double, string>(measure.EquivalentValues[toUnit] * amount * toMod, targetMeasure.Abbreviation);
                else
                    result = new KeyValuePair<double, string>( amount, measure.Abbreviation);
            }
            return result;
        }
        #endregion Unit conversion

        /// <summary>
        /// The first 15 members take the values 0 to 14 and are the keys of SupportedMeasurements.
        /// Their names also match the EmptyQuantities keys and the Measure names ignoring case. The
        /// later members only reuse those values, so they add no table entries.
        /// </summary>
        public enum Unit
        {
            Cup,
            Floz,
            l,
            Mcup,
            ml,
            Mtbsp,
            Mtsp,
            Pint,
            Quart,
            tbsp,
            tsp,
            g,
            Kg,

            lb,
            oz,

            // the longer names the converter window uses for the same units
            Teaspoon = Mtsp,
            Tablespoon = Mtbsp,
            Milliliter = ml,
            Liter = l,
            FluidOunce = Floz,
            Gram = g,
            Kilogram = Kg,
            /// <summary>
            /// The "Dry" names point at the imperial spoon and cup members, while Teaspoon and
            /// Tablespoon point at the metric spoons. An alias looks up the same Measure as the
            /// member it equals: Gram finds the g entry.
            /// </summary>
            TeaspoonDry = tsp,
            TablespoonDry = tbsp,
            CupDry = Cup,
            Pound = lb,
            Ounce = oz
        }

        /// <summary>
        /// Describes one unit: its kind (volume or weight), its system, its display label, and its
        /// direct factors to other units. Conversion reads EquivalentValues[target] as the amount
        /// of the target unit equal to one of this unit.
        /// </summary>
        public class Measure
        {
            /// <summary>
            /// The abbreviation defaults to the name, and the factor table starts empty.
            /// SupportedMeasurements fills the table through an object initializer.
            /// </summary>
            public Measure(string name, MeasureType measureType, UnitSystems unitSystem)
            {
                Name = name;
                Abbreviation = name;
                this.MeasureType = measureType;
                this.EquivalentValues = new Dictionary<Unit, double>();
                this.UnitSystem = unitSystem;
            }

            /// <summary>
            /// A separate abbreviation lets the metric cup and spoons display as "cup", "tbsp" and
            /// "tsp" while keeping the distinct names "mcup", "mtbsp" and "mtsp".
            /// </summary>
            public Measure(string name, string abbreviation, MeasureType measureType, UnitSystems unitSystem) : this(name, measureType, unitSystem)
            {
                Abbreviation = abbreviation;
            }

            /// <summary>
            /// Used as the key in Convert's result and parsed back into a Unit ignoring case, so it
            /// must stay a Unit member name.
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// The label that the unit-system overload of ConvertMeasurement returns with the
            /// amount. The metric shortcut also tests it against "cup".
            /// </summary>
            public string Abbreviation { get; set; }
            public MeasureType MeasureType { get; set; }
            /// <summary>
            /// Tested by the unit-system overload to decide whether an amount is already metric.
            /// </summary>
            public UnitSystems UnitSystem { get; set; }
            // Equivalent Unit -> Multiple
            public Dictionary<Unit, double> EquivalentValues { get; set; }

            /// <summary>
            /// The kg entry gives "kg (Weight), 14 conversions possible". A null Name prints as
            /// empty, but a null EquivalentValues would throw.
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0} ({1}), {2} conversions possible", Name ?? string.Empty, MeasureType.ToString(), EquivalentValues.Count);
            }
        }

        /// <summary>
        /// Maps an ingredient name to the factor applied when converting between volume and weight.
        /// The table's weight-to-volume result is multiplied by it for a volume source and divided
        /// by it for a weight source. Keys are matched exactly and case-sensitively by the
        /// conversion methods. "Water" is 1, so it leaves the table factors unchanged. It is one
        /// shared static instance.
        /// </summary>
        public static Dictionary<string, double> IngredientMultipliers = new Dictionary<string, double>
        {
            {"Allspice", 0.42},
            {"Almonds, ground", 0.36},
            {"Almonds, whole", 0.72},
            {"Anchovies", 1.02},
            {"Apples, dried", 0.38},
            {"Apples, sliced", 0.76},
            {"Apricots, dried", 0.64},
            {"Arrowroot", 0.95},
            {"Bacon fat", 0.76},
            {"Baking powder", 0.76},
            {"Baking soda", 0.87},
            {"Bamboo shoots", 1.14},
            {"Bananas, mashed", 0.97},
            {"Bananas, sliced", 0.76},
            {"Barley, uncooked", 0.78},
            {"Basil, dried", 0.11},
            {"Beans, dried", 0.85},
            {"Beef, cooked", 0.97},
            {"Beef, raw", 0.93},
            {"Biscuit mix (Bisquick)", 0.55},
            {"Blue corn meal", 0.51},
            {"Bran, unsifted", 0.23},
            {"Brazil nuts, whole", 0.64},
            {"Bread crumbs, fresh", 0.25},
            {"Bread crumbs, packaged", 0.51},
            {"Buckwheat groats", 0.72},
            {"Butter", 0.97},
            {"Cabbage, shredded", 1.44},
            {"Cake crumbs, fresh", 0.38},
            {"Candied lemon peel", 0.57},
            {"Candied orange peel", 0.53},
            {"Cashews, oil roasted", 0.47},
            {"Castor oil", 0.95},
            {"Cauliflower fleurets", 0.97},
            {"Celery seed", 0.51},
            {"Cereal, Rice Krispies", 0.09},
            {"Cheese, cheddar, grated", 0.51},
            {"Cheese, colby, grated", 0.47},
            {"Cheese, cottage", 0.97},
            {"Cheese, cream", 1.02},
            {"Cheese, grated parmesan", 0.76},
            {"Cheese, jack, grated", 0.55},
            {"Chives, chopped dried", 0.03},
            {"Chives, chopped fresh", 0.21},
            {"Chocolate chips", 0.76},
            {"Chocolate, cocoa powder", 0.47},
            {"Chocolate, grated", 0.42},
            {"Chocolate, melted", 1.02},
            {"Cinnamon, ground", 0.51},
            {"Cloves, ground", 0.40},
            {"Cloves, whole", 0.38},
            {"Coconut, shredded", 0.32},
            {"Coffee, ground", 0.38},
            {"Coffee, instant", 0.23},
            {"Cornmeal", 0.72},
            {"Cornstarch (cornflour)", 0.64},
            {"Cracker crumbs", 0.25},
            {"Cranberries", 0.42},
            {"Cream of tartar", 0.64},
            {"Cream of wheat", 0.76},
            {"Crisco, melted", 0.89},
            {"Crisco, solid", 0.93},
            {"Currants", 0.64},
            {"Dates, chopped", 0.64},
            {"Egg whites", 0.93},
            {"Egg yolks", 1.14},
            {"Eggs, beaten", 0.97},
            {"Farina", 0.76},
            {"Figs, dried", 0.70},
            {"Flour, Deaf Smith", 0.55},
            {"Flour, U.K. self-raising", 0.47},
            {"Flour, U.S. all-purpose", 0.42},
            {"Flour, buckwheat", 0.72},
            {"Flour, cake", 0.38},
            {"Flour, legume", 0.55},
            {"Flour, potato", 0.72},
            {"Flour, rice", 0.64},
            {"Flour, rye", 0.38},
            {"Flour, semolina", 0.74},
            {"Flour, wheat bread", 0.42},
            {"Flour, whole wheat", 0.55},
            {"Fungus, wood ear", 0.42},
            {"Garlic", 0.68},
            {"Garlic, minced", 0.64},
            {"Gelatin", 0.93},
            {"Ginger, crystal", 1.02},
            {"Ginger, fresh", 0.97},
            {"Ginger, ground", 0.51},
            {"Graham cracker crumbs", 0.38},
            {"Grape nuts", 0.51},
            {"Gumdrops", 0.68},
            {"Gazelnuts, whole", 0.72},
            {"Honey", 1.44},
            {"Kasha", 0.72},
            {"Lard", 0.93},
            {"Lemon rind, grated", 0.64},
            {"Lentils", 0.85},
            {"Margarine", 0.93},
            {"Marshmallows, small", 0.21},
            {"Mayonnaise", 0.93},
            {"Milk", 1.03},
            {"Milk, evaporated", 0.93},
            {"Milk, powdered", 0.49},
            {"Molasses", 1.48},
            {"Mushrooms, Chinese black", 0.21},
            {"Mushrooms, chopped", 0.32},
            {"Mushrooms, sliced", 0.28},
            {"Mushrooms, whole", 0.25},
            {"Mustard seed", 0.64},
            {"Mustard, dry", 0.49},
            {"Mustard, prepared", 1.06},
            {"Oatmeal, uncooked", 0.34},
            {"Oats, rolled", 0.34},
            {"Oats, steel-cut", 0.68},
            {"Oil, vegetable", 0.89},
            {"Olive oil", 0.91},
            {"Olives, chopped", 0.76},
            {"Onion, chopped", 0.64},
            {"Onion, minced", 0.85},
            {"Onion, sliced", 0.55},
            {"Orange rind, grated", 0.38},
            {"Palm oil", 0.92},
            {"Paprika", 0.49},
            {"Parsley, fresh", 0.17},
            {"Pasta, egg noodles", 0.38},
            {"Pasta, macaroni", 0.49},
            {"Peanut butter", 0.76},
            {"Peanut oil", 0.92},
            {"Peanuts, chopped", 0.68},
            {"Peanuts, oil roasted", 0.64},
            {"Peas, uncooked", 0.64},
            {"Pecans, chopped", 0.51},
            {"Pecans, ground", 0.42},
            {"Pecans, shelled", 0.51},
            {"Peppercorns, black", 0.57},
            {"Peppercorns, white", 0.64},
            {"Peppers, chopped chili", 0.72},
            {"Pignolias (pine nuts)", 0.53},
            {"Poppy seeds", 0.57},
            {"Potatoes, cooked diced", 0.85},
            {"Potatoes, mashed", 0.89},
            {"Potatoes, sliced raw", 0.76},
            {"Pumpkin, cooked", 0.76},
            {"Raisins", 0.64},
            {"Rice, steamed", 0.68},
            {"Rice, uncooked", 0.89},
            {"Rice, wild", 0.61},
            {"Salt", 1.02},
            {"Scallions (green onions)", 0.21},
            {"Sesame seeds", 0.68},
            {"Sour cream", 0.51},
            {"Spaghetti, uncooked", 0.51},
            {"Spinach, cooked", 0.76},
            {"Split peas", 0.85},
            {"Strawberries", 0.64},
            {"Sugar, brown", 0.85},
            {"Sugar, castor", 0.81},
            {"Sugar, confectioner's", 0.55},
            {"Sugar, granulated", 0.81},
            {"Sugar, powdered", 0.55},
            {"Sultanas", 0.64},
            {"Sweet potatoes, cooked", 1.02},
            {"Sweet potatoes, raw", 0.76},
            {"Syrup, corn", 1.48},
            {"Tea", 0.32},
            {"Tiger lily blossoms", 0.17},
            {"Tomatoes, chopped", 0.68},
            {"Tuna, canned", 0.85},
            {"Turmeric, ground", 0.59},
            {"Vanilla wafers, crushed", 0.68},
            {"Walnuts, chopped", 0.49},
            {"Walnuts, ground", 0.36},
            {"Walnuts, shelled", 0.51},
            {"Water", 1},
            {"Wheat germ", 0.53},
            {"Yeast, active dry", 1.23}
        };
    }

}
