/*
 * Converts cooking quantities between volume and weight units, metric and imperial. The static
 * SupportedMeasurements table maps every Unit to a Measure whose EquivalentValues hold the factor
 * that turns one of that unit into each other unit; volume-to-weight factors there treat one
 * millilitre as one gram. IngredientMultipliers scales those cross-type factors for a named
 * ingredient: volume to weight multiplies by it, weight to volume divides by it. Free text reaches
 * a Unit through GetSupportedMeasurement and an ingredient key through ClosestIngredient, then one
 * of three methods converts an amount to every unit, to one unit, or into a unit system.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelteDex.Core
{
    /// <summary>
    /// Holds no instance state; the tables and methods are static, so every caller shares the same
    /// table objects and reads them in place on each call.
    /// </summary>
    public class MeasurementConverter
    {
        /// <summary>
        /// One row of the conversion table: a display name and abbreviation, its kind (volume or
        /// weight), its unit system, and factors to other units. The Name must parse, ignoring
        /// case, as a Unit member, because Convert turns it back into a Unit with Enum.Parse.
        /// </summary>
        public class Measure
        {
            public string Name { get; set; }
            public string Abbreviation { get; set; }
            public MeasureType MeasureType { get; set; }
            public UnitSystems UnitSystem { get; set; }
            /// <summary>
            /// Factor to multiply an amount of this unit by to get the keyed unit, e.g. the lb row
            /// maps oz to 16 and g to 453.59237. Table rows never list their own unit, so a lookup
            /// of the unit itself finds no key; the conversion methods handle that case separately.
            /// </summary>
            public Dictionary<Unit, double> EquivalentValues { get; set; } 

            public Measure(string name, MeasureType measureType, UnitSystems unitSystem)
            {
                Name = name;
                // The abbreviation starts as the name; the four-argument constructor replaces it,
                // which is how mcup, mtbsp and mtsp show as cup, tbsp and tsp.
                Abbreviation = name;
                this.MeasureType = measureType;
                // Starts empty; every table row replaces this dictionary through its object
                // initializer, which runs after the constructor.
                EquivalentValues = new Dictionary<Unit, double>();
                UnitSystem = unitSystem;
            }

            public Measure(string name, string abbreviation, MeasureType measureType, UnitSystems unitSystem)
                : this(name, measureType, unitSystem)
            {
                Abbreviation = abbreviation;
            }

            public override string ToString()
            {
                // For the cup row this gives "cup (Volume), 14 conversions possible"; a null Name
                // prints as empty text.
                return String.Format(
                    "{0} ({1}), {2} conversions possible", Name ?? string.Empty, MeasureType, EquivalentValues.Count
                );
            }
        }

        /// <summary>
        /// Only Volume and Weight appear in the table. The conversion methods take the volume
        /// branch for Volume and the division branch for anything else, so NA would be treated like
        /// weight.
        /// </summary>
        public enum MeasureType
        {
            Volume,
            Weight,
            NA
        }

        /// <summary>
        /// No table row uses Auto. In the unit-system conversion Auto falls into the metric mapping
        /// but skips the early metric return, so even metric units get converted, e.g. litres to
        /// grams.
        /// </summary>
        public enum UnitSystems
        {
            Metric,
            Imperial,
            Auto
        }

        /// <summary>
        /// Member names matter: Convert parses Measure.Name back into a Unit ignoring case, so
        /// renaming a member or a name without the other makes that parse throw. Mcup, Mtbsp and
        /// Mtsp are the metric cup, tablespoon and teaspoon; Cup, tbsp and tsp are the imperial
        /// ones.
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
            oz
        }

        // Unit, Measure instance
        public static Dictionary<Unit, Measure> SupportedMeasurements = new Dictionary<Unit, Measure>{
            { Unit.lb, new Measure("lb", MeasureType.Weight, UnitSystems.Imperial
                ) { EquivalentValues = new Dictionary<Unit, double>{
                        { Unit.Cup,   1.9172228 },
                        { Unit.Floz,  15.337783 },
                        { Unit.l,     0.45359237 },
                        { Unit.Mcup,  1.8899682 },
                        { Unit.ml,    453.59237 },
                        { Unit.Mtbsp, 30.239491 },
                        { Unit.Mtsp,  90.718474 },
                        { Unit.Pint,  0.95861142 },
                        { Unit.Quart, 0.47930571 },
                        { Unit.tbsp,  30.675565 },
                        { Unit.tsp,   92.026696 },
                        { Unit.g,     453.59237 },
                        { Unit.Kg,    0.45359237 },
                        { Unit.oz,    16 }
                    }
                } },
            { Unit.oz, new Measure("oz", MeasureType.Weight, UnitSystems.Imperial
                ) { EquivalentValues = new Dictionary<Unit, double>{
                        { Unit.Cup,   0.11982643 },
                        { Unit.Floz,  0.95861142 },
                        { Unit.l,     0.028349523 },
                        { Unit.Mcup,  0.11812301 },
                        { Unit.ml,    28.349523 },
                        { Unit.Mtbsp, 1.8899682 },
                        { Unit.Mtsp,  5.6699046 },
                        { Unit.Pint,  0.059913214 },
                        { Unit.Quart, 0.029956607 },
                        { Unit.tbsp,  1.9172228 },
                        { Unit.tsp,   5.7516685 },
                        { Unit.g,     28.349523 },
                        { Unit.Kg,    0.028349523 },
                        { Unit.lb,    0.0625 }
                    }
                } },
            { Unit.Quart, new Measure("quart", MeasureType.Volume, UnitSystems.Imperial
                ) { EquivalentValues = new Dictionary<Unit, double>{
                        { Unit.Cup,   4 },
                        { Unit.Floz,  32 },
                        { Unit.l,     0.94635294 },
                        { Unit.Mcup,  3.9431372 },
                        { Unit.ml,    946.35294 },
                        { Unit.Mtbsp, 63.090196 },
                        { Unit.Mtsp,  189.27059 },
                        { Unit.Pint,  2 },
                        { Unit.tbsp,  64 },
                        { Unit.tsp,   192 },
                        { Unit.g,     946.35294 },
                        { Unit.Kg,    0.94635294 },
                        { Unit.oz,    33.38161761777626 },
                        { Unit.lb,    2.086351109816738 }
                    }
                } },
            { Unit.Pint, new Measure("pint", MeasureType.Volume, UnitSystems.Imperial
                ) { EquivalentValues = new Dictionary<Unit, double>{
                        { Unit.Cup,   2 },
                        { Unit.Floz,  16 },
                        { Unit.l,     0.47317647 },
                        { Unit.Mcup,  1.9715686 },
                        { Unit.ml,    473.17647 },
                        { Unit.Mtbsp, 31.545098 },
                        { Unit.Mtsp,  94.635295 },
                        { Unit.Quart, 0.5 },
                        { Unit.tbsp,  32 },
                        { Unit.tsp,   96 },
                        { Unit.g,     473.17647 },
                        { Unit.Kg,    0.47317647 },
                        { Unit.oz,    16.690808808888136 },
                        { Unit.lb,    1.0431755549083694 }
                    }
                } },
            { Unit.Floz, new Measure("floz", MeasureType.Volume, UnitSystems.Imperial
                ) { EquivalentValues = new Dictionary<Unit, double>{
                        { Unit.Cup,   .125 },
                        { Unit.l,     0.02957353 },
                        { Unit.Mcup,  0.12322304 },
                        { Unit.ml,    29.57353 },
                        { Unit.Mtbsp, 1.9715686 },
                        { Unit.Mtsp,  5.9147059 },
                        { Unit.Pint,  0.0625 },
                        { Unit.Quart, .03125 },
                        { Unit.tbsp,  2 },
                        { Unit.tsp,   6 },
                        { Unit.g,     29.57353 },
                        { Unit.Kg,    0.02957353 },
                        { Unit.oz,    1.0431755549083694 },
                        { Unit.lb,    0.0651984709915377 }
                    }
                } },
            { Unit.Cup, new Measure("cup", MeasureType.Volume, UnitSystems.Imperial
                ) { EquivalentValues = new Dictionary<Unit, double>{
                        { Unit.Floz,  8 },
                        { Unit.l,     0.23658824 },
                        { Unit.Mcup,  0.98578432 },
                        { Unit.ml,    236.58824 },
                        { Unit.Mtbsp, 15.772549 },
                        { Unit.Mtsp,  47.317647 },
                        { Unit.Pint,  0.5 },
                        { Unit.Quart, .25 },
                        { Unit.tbsp,  16 },
                        { Unit.tsp,   48 },
                        { Unit.g,     236.58824 },
                        { Unit.Kg,    0.23658824 },
                        { Unit.oz,    8.34540426515252 },
                        { Unit.lb,    0.5215877883363373 }
                    }
                } },
            { Unit.tbsp, new Measure("tbsp", MeasureType.Volume, UnitSystems.Imperial
                ) { EquivalentValues = new Dictionary<Unit, double>{
                        { Unit.Cup,   0.0625 },
                        { Unit.Floz,  .5 },
                        { Unit.l,     0.014786765 },
                        { Unit.Mcup,  0.06161152 },
                        { Unit.ml,    14.786765 },
                        { Unit.Mtbsp, 0.98578432 },
                        { Unit.Mtsp,  2.957353 },
                        { Unit.Pint,  .03125 },
                        { Unit.Quart, .015625 },
                        { Unit.tsp,   3 },
                        { Unit.g,     14.786765 },
                        { Unit.Kg,    0.014786765 },
                        { Unit.oz,    0.5215877883363373 },
                        { Unit.lb,    0.03259923655847904 }
                    }
                } },
            { Unit.tsp, new Measure("tsp", MeasureType.Volume, UnitSystems.Imperial
                ) { EquivalentValues = new Dictionary<Unit, double>{
                        { Unit.Cup,   0.020833333333333332 },
                        { Unit.Floz,  0.16666666666666666 },
                        { Unit.l,     0.0049289216 },
                        { Unit.Mcup,  0.020537173 },
                        { Unit.ml,    4.9289216 },
                        { Unit.Mtbsp, 0.32859477 },
                        { Unit.Mtsp,  0.98578432 },
                        { Unit.Pint,  0.010416666666666666 },
                        { Unit.Quart, 0.0052083333333333 },
                        { Unit.tbsp,  0.3333333333333333 },
                        { Unit.g,     4.9289216 },
                        { Unit.Kg,    0.0049289216 },
                        { Unit.oz,    0.17386259308929225 },
                        { Unit.lb,    0.010866412068080766 }
                    }
                } },
            { Unit.Kg, new Measure("kg", MeasureType.Weight, UnitSystems.Metric
                ) { EquivalentValues = new Dictionary<Unit, double>{
                        { Unit.Cup,   4.226752775201337 },
                        { Unit.Floz,  33.8140222016107 },
                        { Unit.l,     1 },
                        { Unit.Mcup,  4.1666667 },
                        { Unit.ml,    1000 },
                        { Unit.Mtbsp, 66.666667 },
                        { Unit.Mtsp,  200 },
                        { Unit.Pint,  2.113376432264267 },
                        { Unit.Quart, 1.056688216132134 },
                        { Unit.tbsp,  67.6280444032214 },
                        { Unit.tsp,   202.88413595379564 },
                        { Unit.g,     1000 },
                        { Unit.oz,    35.27396210511196 },
                        { Unit.lb,    2.2046226218487757 }
                    }
                } },
            { Unit.g, new Measure("g", MeasureType.Weight, UnitSystems.Metric
                ) { EquivalentValues = new Dictionary<Unit, double>{
                        { Unit.Cup,   0.004226752775201337 },
                        { Unit.Floz,  0.03381402220161069 },
                        { Unit.l,     0.001 },
                        { Unit.Mcup,  0.0041666667 },
                        { Unit.ml,    1 },
                        { Unit.Mtbsp, 0.066666667 },
                        { Unit.Mtsp,  0.2 },
                        { Unit.Pint,  0.002113376432264267 },
                        { Unit.Quart, 0.0010566882161321 },
                        { Unit.tbsp,  0.06762804440322139 },
                        { Unit.tsp,   0.20288413595379567 },
                        { Unit.Kg,    0.001 },
                        { Unit.oz,    0.03527396210511196 },
                        { Unit.lb,    0.002204622621848776 }
                    }
                } },
            { Unit.l, new Measure("l", MeasureType.Volume, UnitSystems.Metric
                ) { EquivalentValues = new Dictionary<Unit, double>{
                        { Unit.Cup,   4.226752775201337 },
                        { Unit.Floz,  33.8140222016107 },
                        { Unit.Mcup,  4.1666667 },
                        { Unit.ml,    1000 },
                        { Unit.Mtbsp, 66.666667 },
                        { Unit.Mtsp,  200 },
                        { Unit.Pint,  2.113376432264267 },
                        { Unit.Quart, 1.056688216132134 },
                        { Unit.tbsp,  67.6280444032214 },
                        { Unit.tsp,   202.88413595379564 },
                        { Unit.g,     1000 },
                        { Unit.Kg,    1 },
                        { Unit.oz,    35.27396210511196 },
                        { Unit.lb,    2.2046226218487757 }
                    }
                } },
            { Unit.ml, new Measure("ml", MeasureType.Volume, UnitSystems.Metric
                ) { EquivalentValues = new Dictionary<Unit, double>{
                        { Unit.Cup,   0.004226752775201337 },
                        { Unit.Floz,  0.03381402220161069 },
                        { Unit.l,     0.001 },
                        { Unit.Mcup,  0.0041666667 },
                        { Unit.Mtbsp, 0.066666667 },
                        { Unit.Mtsp,  0.2 },
                        { Unit.Pint,  0.002113376432264267 },
                        { Unit.Quart, 0.0010566882161321 },
                        { Unit.tbsp,  0.06762804440322139 },
                        { Unit.tsp,   0.20288413595379567 },
                        { Unit.g,     1 },
                        { Unit.Kg,    0.001 },
                        { Unit.oz,    0.03527396210511196 },
                        { Unit.lb,    0.002204622621848776 }
                    }
                } },
            { Unit.Mcup, new Measure("mcup", "cup", MeasureType.Volume, UnitSystems.Metric
                ) { EquivalentValues = new Dictionary<Unit, double>{
                        { Unit.Floz,  8.115365438151827 },
                        { Unit.l,     .23999999808 },
                        { Unit.Cup,   1.0144206797689783 },
                        { Unit.ml,    239.99999808 },
                        { Unit.Mtbsp, 16 },
                        { Unit.Mtsp,  48 },
                        { Unit.Pint,  0.5072103501749825 },
                        { Unit.Quart, 0.2536051750874913 },
                        { Unit.tbsp,  16.230730876303653 },
                        { Unit.tsp,   48.69219341922085 },
                        { Unit.g,     239.99999808 },
                        { Unit.Kg,    .23999999808 },
                        { Unit.oz,    8.465751084399221 },
                        { Unit.lb,    0.5291094315766794 }
                    }
                } },
            { Unit.Mtbsp, new Measure("mtbsp", "tbsp", MeasureType.Volume, UnitSystems.Metric
                ) { EquivalentValues = new Dictionary<Unit, double>{
                        { Unit.Cup,   0.06340129296792801 },
                        { Unit.Floz,  0.5072103501749825 },
                        { Unit.l,     .014999999925 },
                        { Unit.Mcup,  .0625 },
                        { Unit.ml,    14.999999925000001 },
                        { Unit.Mtsp,  3 },
                        { Unit.Pint,  0.03170064648396401 },
                        { Unit.Quart, 0.015850323241982 },
                        { Unit.tbsp,  1.0144206797689783 },
                        { Unit.tsp,   3.0432620701784145 },
                        { Unit.g,     14.999999925000001 },
                        { Unit.Kg,    .014999999925 },
                        { Unit.oz,    .5291094315766794 },
                        { Unit.lb,    .033069339692258705 }
                    }
                } },
            { Unit.Mtsp, new Measure("mtsp", "tsp", MeasureType.Volume, UnitSystems.Metric
                ) { EquivalentValues = new Dictionary<Unit, double>{
                        { Unit.Cup,   0.02113376432264267 },
                        { Unit.Floz,  .16907011386652376 },
                        { Unit.l,     0.005 },
                        { Unit.Mcup,  0.020833333333333332 },
                        { Unit.ml,    5 },
                        { Unit.Mtbsp, 0.3333333333333333 },
                        { Unit.Pint,  0.010566882049662338 },
                        { Unit.Quart, 0.0052834410248312 },
                        { Unit.tbsp,  .338140222016107 },
                        { Unit.tsp,   1.0144206797689783 },
                        { Unit.g,     5 },
                        { Unit.Kg,    .005 },
                        { Unit.oz,    0.17636981052555983 },
                        { Unit.lb,    .011023113109243879 }
                    }
                } }
        };

        // Ingredient name, multiplier (fraction of a cup by weight in grams)
        public static Dictionary<string, double> IngredientMultipliers = new Dictionary<string, double>
        {
            {"Allspice", .42},
            {"Almonds, ground", .36},
            {"Almonds, whole", .72},
            {"Anchovies", 1.02},
            {"Apples, dried", .38},
            {"Apples, sliced", .76},
            {"Apricots, dried", .64},
            {"Arrowroot", .95},
            {"Bacon fat", .76},
            {"Baking powder", .76},
            {"Baking soda", .87},
            {"Bamboo shoots", 1.14},
            {"Bananas, mashed", .97},
            {"Bananas, sliced", .76},
            {"Barley, uncooked", .78},
            {"Basil, dried", .11},
            {"Beans, dried", .85},
            {"Beef, cooked", .97},
            {"Beef, raw", .93},
            {"Biscuit mix (Bisquick)", .55},
            {"Blue corn meal", .51},
            {"Bran, unsifted", .23},
            {"Brazil nuts, whole", .64},
            {"Bread crumbs, fresh", .25},
            {"Bread crumbs, packaged", .51},
            {"Buckwheat groats", .72},
            {"Butter", .97},
            {"Cabbage, shredded", 1.44},
            {"Cake crumbs, fresh", .38},
            {"Candied lemon peel", .57},
            {"Candied orange peel", .53},
            {"Cashews, oil roasted", .47},
            {"Castor oil", .95},
            {"Cauliflower fleurets", .97},
            {"Celery seed", .51},
            {"Cereal, Rice Krispies", .09},
            {"Cheese, cheddar, grated", .51},
            {"Cheese, colby, grated", .47},
            {"Cheese, cottage", .97},
            {"Cheese, cream", 1.02},
            {"Cheese, grated parmesan", .76},
            {"Cheese, jack, grated", .55},
            {"Chives, chopped dried", .03},
            {"Chives, chopped fresh", .21},
            {"Chocolate chips", .76},
            {"Chocolate, cocoa powder", .47},
            {"Chocolate, grated", .42},
            {"Chocolate, melted", 1.02},
            {"Cinnamon, ground", .51},
            {"Cloves, ground", .4},
            {"Cloves, whole", .38},
            {"Coconut, shredded", .32},
            {"Coffee, ground", .38},
            {"Coffee, instant", .23},
            {"Cornmeal", .72},
            {"Cornstarch (cornflour)", .64},
            {"Cracker crumbs", .25},
            {"Cranberries", .42},
            {"Cream of tartar", .64},
            {"Cream of wheat", .76},
            {"Crisco, melted", .89},
            {"Crisco, solid", .93},
            {"Currants", .64},
            {"Dates, chopped", .64},
            {"Egg whites", .93},
            {"Egg yolks", 1.14},
            {"Eggs, beaten", .97},
            {"Farina", .76},
            {"Figs, dried", .7},
            {"Flour, Deaf Smith", .55},
            {"Flour, U.K. self-raising", .47},
            {"Flour, U.S. all-purpose", .42},
            {"Flour, buckwheat", .72},
            {"Flour, cake", .38},
            {"Flour, legume", .55},
            {"Flour, potato", .72},
            {"Flour, rice", .64},
            {"Flour, rye", .38},
            {"Flour, semolina", .74},
            {"Flour, wheat bread", .42},
            {"Flour, whole wheat", .55},
            {"Fungus, wood ear", .42},
            {"Garlic", .68},
            {"Garlic, minced", .64},
            {"Gelatin", .93},
            {"Ginger, crystal", 1.02},
            {"Ginger, fresh", .97},
            {"Ginger, ground", .51},
            {"Graham cracker crumbs", .38},
            {"Grape nuts", .51},
            {"Gumdrops", .68},
            {"Hazelnuts, whole", .72},
            {"Honey", 1.44},
            {"Kasha", .72},
            {"Lard", .93},
            {"Lemon rind, grated", .64},
            {"Lentils", .85},
            {"Margarine", .93},
            {"Marshmallows, small", .21},
            {"Mayonnaise", .93},
            {"Milk", 1.03},
            {"Milk, evaporated", .93},
            {"Milk, powdered", .49},
            {"Molasses", 1.48},
            {"Mushrooms, Chinese black", .21},
            {"Mushrooms, chopped", .32},
            {"Mushrooms, sliced", .28},
            {"Mushrooms, whole", .25},
            {"Mustard seed", .64},
            {"Mustard, dry", .49},
            {"Mustard, prepared", 1.06},
            {"Oatmeal, uncooked", .34},
            {"Oats, rolled", .34},
            {"Oats, steel-cut", .68},
            {"Oil, vegetable", .89},
            {"Olive oil", .91},
            {"Olives, chopped", .76},
            {"Onion, chopped", .64},
            {"Onion, minced", .85},
            {"Onion, sliced", .55},
            {"Orange rind, grated", .38},
            {"Palm oil", .92},
            {"Paprika", .49},
            {"Parsley, fresh", .17},
            {"Pasta, egg noodles", .38},
            {"Pasta, macaroni", .49},
            {"Peanut butter", .76},
            {"Peanut oil", .92},
            {"Peanuts, chopped", .68},
            {"Peanuts, oil roasted", .64},
            {"Peas, uncooked", .64},
            {"Pecans, chopped", .51},
            {"Pecans, ground", .42},
            {"Pecans, shelled", .51},
            {"Peppercorns, black", .57},
            {"Peppercorns, white", .64},
            {"Peppers, chopped chili", .72},
            {"Pignolias (pine nuts)", .53},
            {"Poppy seeds", .57},
            {"Potatoes, cooked diced", .85},
            {"Potatoes, mashed", .89},
            {"Potatoes, sliced raw", .76},
            {"Pumpkin, cooked", .76},
            {"Raisins", .64},
            {"Rice, steamed", .68},
            {"Rice, uncooked", .89},
            {"Rice, wild", .61},
            {"Salt", 1.02},
            {"Scallions (green onions)", .21},
            {"Sesame seeds", .68},
            {"Sour cream", .51},
            {"Spaghetti, uncooked", .51},
            {"Spinach, cooked", .76},
            {"Split peas", .85},
            {"Strawberries", .64},
            {"Sugar, brown", .85},
            {"Sugar, castor", .81},
            {"Sugar, confectioner's", .55},
            {"Sugar, granulated", .81},
            {"Sugar, powdered", .55},
            {"Sultanas", .64},
            {"Sweet potatoes, cooked", 1.02},
            {"Sweet potatoes, raw", .76},
            {"Syrup, corn", 1.48},
            {"Tea", .32},
            {"Tiger lily blossoms", .17},
            {"Tomatoes, chopped", .68},
            {"Tuna, canned", .85},
            {"Turmeric, ground", .59},
            {"Vanilla wafers, crushed", .68},
            {"Walnuts, chopped", .49},
            {"Walnuts, ground", .36},
            {"Walnuts, shelled", .51},
            {"Water", 1},
            {"Wheat germ", .53},
            {"Yeast, active dry", 1.23},
        };

        // Accepts a parsed/trimmed unit symbol
        public static Unit? GetSupportedMeasurement(string unit)
        {
            // Stays null when no case matches, so an unknown unit returns null rather than
            // throwing; a null argument does throw, at EndsWith.
            Unit? retVal = null;
            // Strips one trailing lowercase s from units longer than two characters: "cups"
            // becomes "cup", "lbs" becomes "lb", "Tbs" becomes "Tb". Two-character units such as
            // "ts" keep their s, and an uppercase S is not stripped, so "CUPS" finds no case.
            string removedPluralUnit = unit.EndsWith("s") && unit.Length > 2
                ? unit.Substring(0, unit.Length - 1)
                : unit;

            // Matching is case-insensitive after the strip, and every spoon word maps to the
            // metric Mtsp or Mtbsp; no text here yields the imperial tsp or tbsp.
            switch (removedPluralUnit.ToLowerInvariant())
            {
                case "t": // Ambiguous unit, stands for tsp or mtbsp
                    // This tests the original, unlowered text, so only an exact single "T" gives a
                    // tablespoon; "t" gives a teaspoon.
                    if (unit == "T") // Large 'T' stands for 'tbsp' normally
                    {
                        retVal = Unit.Mtbsp;
                    }
                    else
                    {
                        retVal = Unit.Mtsp;
                    }
                    break;
                // Short forms and the Spanish words all land on the metric teaspoon, as does the
                // explicit "mtsp"; "tsps" is stripped to "tsp" first.
                case "ts":
                case "tsp":
                case "mtsp":
                case "tspn":
                case "teaspoon":
                case "cdta":
                case "cucharadita":
                    retVal = Unit.Mtsp;
                    break;
                // Likewise for tablespoons: "tbs", "Tbs" and "tbsp" reach this group, "tbs" by way
                // of the plural strip to "tb".
                case "tb":
                case "tbsp":
                case "mtbsp":
                case "tblspn":
                case "tablespoon":
                case "cda":
                case "cucharada":
                    retVal = Unit.Mtbsp;
                    break;
                // Plain "cup" gives the imperial Cup; the metric cup needs "mcup".
                case "cup":
                    retVal = Unit.Cup;
                    break;
                case "mcup":
                    retVal = Unit.Mcup;
                    break;
                case "ml":
                    retVal = Unit.ml;
                    break;
                // "l" matches only a lone l; "ls" keeps its s under the length rule and finds no
                // case.
                case "l":
                case "litre":
                case "liter":
                case "litro":
                    retVal = Unit.l;
                    break;
                // The single letter "p" also counts as a pint.
                case "pint":
                case "p":
                    retVal = Unit.Pint;
                    break;
                // Only these exact spellings match; "fl oz" with two spaces, or "fl.oz", finds no
                // case.
                case "floz":
                case "fl oz":
                case "fl. oz.":
                case "fluid oz":
                case "fluid ounce":
                    retVal = Unit.Floz;
                    break;
                case "quart":
                case "quarts":
                    retVal = Unit.Quart;
                    break;
                // Gram spellings; "grams" is stripped to "gram" first, but "gs" is too short to
                // strip and returns null.
                case "g":
                case "gram":
                case "gramo":
                    retVal = Unit.g;
                    break;
                case "kg":
                case "kilo":
                case "kilogram":
                    retVal = Unit.Kg;
                    break;
                // "lbs" and "pounds" reach here after the strip.
                case "lb":
                case "lbm":
                case "pound":
                case "libra":
                    retVal = Unit.lb;
                    break;
                // "ounces" strips to "ounce"; fluid ounces are matched by their own spellings
                // above, so "oz" alone always gives the weight ounce.
                case "oz":
                case "ounce":
                case "onza":
                    retVal = Unit.oz;
                    break;
                default:
                    break;
            }

            return retVal;
        }

        public static string ClosestIngredient(string ingredientName)
        {
            // An empty name falls back to Water, whose multiplier is 1.0 and so leaves conversions
            // unscaled; a null name throws at Length.
            if (ingredientName.Length == 0)
            {
                return "Water";
            }

            // An exact key, matched with case, is returned as is.
            if (IngredientMultipliers.ContainsKey(ingredientName))
            {
                return ingredientName;
            }

            // Attempt to match quantified "portion" of an ingredient
            var match = IngredientMultipliers.FirstOrDefault(
                ing =>
                {
                    // Compares only the part of each key before its first comma, lowercased, in
                    // both directions: "eggs" matches the prefix of "Eggs, beaten". A very short
                    // name such as "a" matches the first key whose prefix contains that letter,
                    // and which of several matching keys wins depends on the dictionary's
                    // enumeration order.
                    var index = ing.Key.IndexOf(',');
                    var givenName = ingredientName.ToLowerInvariant();
                    var ingName = (index > 0 ? ing.Key.Substring(0, index) : ing.Key).ToLowerInvariant();
                    return (ingName.Contains(givenName) || givenName.Contains(ingName));
                }
            );

            // With no match, FirstOrDefault gives a default pair whose Key is null, and that also
            // falls back to Water.
            return string.IsNullOrEmpty(match.Key) ? "Water" : match.Key;
        }

        public static Dictionary<string, double> Convert(double amount, string ingredient, Unit fromUnit)
        {
            // Every Unit member has a table row, so this lookup succeeds for any defined member; a
            // Unit value cast from an integer outside the enum has no row and throws
            // KeyNotFoundException.
            Measure fromUnitMeasure = SupportedMeasurements[fromUnit];
            Dictionary<string, double> convertedValues = new Dictionary<string, double>();

            // The ingredient must be an exact, case-sensitive key, e.g. from ClosestIngredient;
            // anything else leaves 1.0, which means no scaling.
            double ingredientMultiplier = 1.0;
            if (!string.IsNullOrEmpty(ingredient) && IngredientMultipliers.ContainsKey(ingredient))
            {
                ingredientMultiplier = IngredientMultipliers[ingredient];
            }

            // Let's us denote when ingredient multiplier cannot be used
            double multiplier = 1.0;

            // One result per unit in the source row's table; keys are Measure.Name values such as
            // "quart" and "mcup", not abbreviations, so the metric and imperial cups stay
            // distinct. For 2 tbsp with no ingredient the result holds "tsp" 6, "cup" 0.125 and
            // "tbsp" 2, fifteen entries in all.
            foreach (var conversion in fromUnitMeasure.EquivalentValues)
            {
                var measureValue = SupportedMeasurements[conversion.Key];

                // Scaling applies only when the ingredient has a multiplier other than 1.0 and
                // this target is of the other kind; Water's 1.0 therefore behaves like no
                // ingredient, and volume-to-volume results never change with the ingredient.
                if ((ingredientMultiplier != 1.0) && (measureValue.MeasureType != fromUnitMeasure.MeasureType))
                {
                    // Consider "portion/serving" multiplier when appropriate
                    switch (fromUnitMeasure.MeasureType)
                    {
                        // Volume converted to weight
                        case MeasureType.Volume:
                            // Volume to weight: 1 cup of "Flour, U.S. all-purpose" (0.42) to g
                            // gives 236.58824 × 0.42 ≈ 99.37.
                            multiplier = ingredientMultiplier;
                            break;

                        // Weight converted to volume
                        default:
                            // Weight to volume divides: 100 g of that flour to cup gives
                            // 0.0042267528 × 100 ÷ 0.42 ≈ 1.006.
                            multiplier = (1 / ingredientMultiplier);
                            break;
                    }
                }
                else
                {
                    // The reset is needed because multiplier lives outside the loop; without it a
                    // cross-type factor from one target would carry into the next same-kind
                    // target.
                    multiplier = 1.0;
                }

                // Compares names rather than units; a target with the source's own name just keeps
                // the amount.
                if (measureValue.Name == fromUnitMeasure.Name)
                {
                    convertedValues[measureValue.Name] = amount;
                }
                else
                {
                    // Turns the row's Name back into a Unit ignoring case, e.g. "quart" to Quart,
                    // to look up the factor; a name that is no Unit member throws
                    // ArgumentException here.
                    Unit unit = (Unit)Enum.Parse(typeof(Unit), measureValue.Name, true);
                    // A value of -1 in the result marks a unit the source row has no factor for,
                    // so a negative entry means missing rather than an amount.
                    if (fromUnitMeasure.EquivalentValues.ContainsKey(unit))
                    {
                        convertedValues[measureValue.Name] = fromUnitMeasure.EquivalentValues[unit] * amount * multiplier;
                    }
                    else
                    {
                        // Not found
                        convertedValues[measureValue.Name] = -1;
                    }
                }
            }

            // Rows never list their own unit, so the loop never adds the source; this adds it with
            // the unchanged amount.
            if (!convertedValues.ContainsKey(fromUnitMeasure.Name))
            {
                convertedValues[fromUnitMeasure.Name] = amount;
            }

            return convertedValues;
        }

        public static double ConvertMeasurement(double amount, string ingredient, Unit fromUnit, Unit toUnit)
        {
            // The lookup succeeds for any defined Unit, since every member has a row.
            Measure fromUnitMeasure = SupportedMeasurements[fromUnit];

            double ingredientMultiplier = 1.0;
            if (!string.IsNullOrEmpty(ingredient) && IngredientMultipliers.ContainsKey(ingredient))
            {
                ingredientMultiplier = IngredientMultipliers[ingredient];
            }

            // Let's us denote when ingredient multiplier cannot be used
            double multiplier = 1.0;

            // The target row supplies only the kind and name used in the scaling and same-unit
            // checks; the factor itself comes from the source row.
            Measure toUnitMeasure = SupportedMeasurements[toUnit];

            // Same scaling rule as Convert, but judged once against the single target: 3 tbsp of
            // Honey (1.44) to g gives 14.786765 × 3 × 1.44 ≈ 63.88.
            if ((ingredientMultiplier != 1.0) && (toUnitMeasure.MeasureType != fromUnitMeasure.MeasureType))
            {
                // Consider "portion/serving" multiplier when appropriate
                switch (fromUnitMeasure.MeasureType)
                {
                    // Volume converted to weight
                    case MeasureType.Volume:
                        multiplier = ingredientMultiplier;
                        break;

                    // Weight converted to volume
                    default:
                        multiplier = (1 / ingredientMultiplier);
                        break;
                }
            }
            else
            {
                multiplier = 1.0;
            }

            double result = 0;
            // Converting a unit to itself returns the amount, because rows hold no factor for
            // their own unit.
            if (toUnitMeasure.Name == fromUnitMeasure.Name)
            {
                result = amount;
            }
            else
            {
                // Otherwise the result is factor × amount × multiplier, e.g. 3 tsp to tbsp is
                // 0.3333333333333333 × 3 = 1.
                if (fromUnitMeasure.EquivalentValues.ContainsKey(toUnit))
                {
                    // With no ingredient, 1 lb to g is 453.59237 × 1 × 1.0 = 453.59237.
                    result = fromUnitMeasure.EquivalentValues[toUnit] * amount * multiplier;
                }
                else
                {
                    // Not found
                    result = -1;
                }
            }

            // So the caller gets the amount, a converted value, or -1 when the source row has no
            // factor for the target.
            return result;
        }

        public static KeyValuePair<double, string> ConvertMeasurement(double amount, string ingredient, Unit fromUnit,
                                                                      UnitSystems unitSystem)
        {
            // Holds the number as the key and the abbreviation to show beside it as the value, not
            // a Unit; e.g. 1 kg to Imperial gives (2.2046226218487757, "lb").
            KeyValuePair<double, string> convertedValue;

            Measure fromUnitMeasure = SupportedMeasurements[fromUnit];

            // A metric source asked for in metric comes back unchanged with its abbreviation, e.g.
            // 2 Mtbsp gives (2, "tbsp"). The metric cup is excluded and goes on to be converted,
            // to grams.
            if (fromUnitMeasure.UnitSystem == unitSystem && unitSystem == UnitSystems.Metric && fromUnitMeasure.Abbreviation != "cup")
            {
                convertedValue = new KeyValuePair<double, string>(amount, fromUnitMeasure.Abbreviation);
            }
            else
            {
                // Get equivalent, unit system-translating unit
                Unit systemUnit = fromUnit;
                // Picks the unit to convert to; any source not mapped below keeps its own unit,
                // which has no factor in its own row and so ends in the fallback that returns the
                // amount unchanged.
                switch (unitSystem)
                {
                    // Imperial maps only the four metric units kg, g, l and ml; imperial sources
                    // and the metric cup and spoons stay as they are.
                    case UnitSystems.Imperial:
                        switch (fromUnit)
                        {
                            case Unit.Kg:
                                systemUnit = Unit.lb;
                                break;

                            case Unit.g:
                                systemUnit = Unit.oz;
                                break;

                            case Unit.l:
                                // Litres become pints, 1 l giving about 2.11 pints, not quarts.
                                systemUnit = Unit.Pint;
                                break;

                            case Unit.ml:
                                // Millilitres become fluid ounces: 100 ml gives about 3.38 floz.
                                systemUnit = Unit.Floz;
                                break;

                            // The metric cup stays Mcup, so 1 Mcup to Imperial returns (1, "cup")
                            // unconverted.
                            case Unit.Mcup:
                                break;
                        }
                        break;

                    // Metric, Auto and any other value share this mapping; Auto reaches it even
                    // for metric sources, since the early return above needs Metric.
                    case UnitSystems.Metric:
                    default:
                        switch (fromUnit)
                        {
                            case Unit.lb:
                                // 1 lb gives (0.45359237, "kg").
                                systemUnit = Unit.Kg;
                                break;

                            case Unit.Pint:
                                systemUnit = Unit.l;
                                break;

                            case Unit.Floz:
                                systemUnit = Unit.ml;
                                break;

                            // Every unit not listed, cup, quart, spoons, the metric cup and, under
                            // Auto, kg, l and ml, becomes grams. 1 Mcup with no ingredient gives
                            // (239.99999808, "g"); with 0.42 flour it gives about 100.8 g.
                            case Unit.oz:
                            default:
                                systemUnit = Unit.g;
                                break;
                        }
                        break;
                }

                // Consider ingredient (weight/volume) multiplier
                double ingredientMultiplier = 1.0;
                // As in the other methods, the ingredient has to be an exact key for its
                // multiplier to count.
                if (!string.IsNullOrEmpty(ingredient) && IngredientMultipliers.ContainsKey(ingredient))
                {
                    ingredientMultiplier = IngredientMultipliers[ingredient];
                }

                double multiplier = 1.0;

                // Its abbreviation, not its name, labels the result, so grams read "g" and pints
                // "pint".
                var translatedUnitMeasure = SupportedMeasurements[systemUnit];

                // Scaling compares the source with the mapped unit: 2 tbsp of Butter (0.97) in
                // metric gives 14.786765 × 2 × 0.97 ≈ 28.69 g, while l to Pint keeps multiplier
                // 1.0 as both are volumes.
                if ((ingredientMultiplier != 1.0) && (translatedUnitMeasure.MeasureType != fromUnitMeasure.MeasureType))
                {
                    // Consider "portion/serving" multiplier when appropriate
                    switch (fromUnitMeasure.MeasureType)
                    {
                        // Volume converted to weight
                        case MeasureType.Volume:
                            multiplier = ingredientMultiplier;
                            break;

                        // Weight converted to volume
                        default:
                            multiplier = (1 / ingredientMultiplier);
                            break;
                    }
                }
                else
                {
                    multiplier = 1.0;
                }

                // Perform conversion
                if (fromUnitMeasure.EquivalentValues.ContainsKey(systemUnit))
                {
                    // Under Auto, 1 l of Milk (1.03) becomes 1000 × 1.03 = 1030 g, since the
                    // mapping sends l to grams.
                    convertedValue = new KeyValuePair<double, string>(
                        fromUnitMeasure.EquivalentValues[systemUnit] * amount * multiplier, translatedUnitMeasure.Abbreviation
                    );
                }
                else
                {
                    // Reached when the mapped unit is the source itself, e.g. Cup or Mtsp to
                    // Imperial or g under Auto: the amount comes back with the source's
                    // abbreviation.
                    convertedValue = new KeyValuePair<double, string>(
                        amount, fromUnitMeasure.Abbreviation
                    );
                }
            }

            // convertedValue is assigned on every path above: unchanged, converted or fallback.
            return convertedValue;
        }
    }
}
