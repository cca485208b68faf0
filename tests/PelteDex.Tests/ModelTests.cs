/*
 * Tests model code that needs no database: unit and temperature conversion, reading written units,
 * describing temperatures from string resources, and the XML form of recipes, wines and cellar
 * layouts. It also tests how cells move and turn inside a cellar layout. Each test calls static
 * converters or model methods directly, and most doubles are compared to a fixed number of decimal
 * places.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using PelteDex.Core;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    public class ModelTests
    {
        // Convert measurements
        [Fact]
        public void ConvertsBetweenVolumeUnits()
        {
            // 1 tbsp is 3 tsp and a metric cup is 250 ml, and 3 tsp go back to 1 tbsp; water is
            // the ingredient in each case.
            Assert.Equal(3, MeasurementConverter.ConvertMeasurement(1, "Water", MeasurementConverter.Unit.tbsp, MeasurementConverter.Unit.tsp), 6);
            Assert.Equal(250, MeasurementConverter.ConvertMeasurement(1, "Water", MeasurementConverter.Unit.Mcup, MeasurementConverter.Unit.ml), 6);
            Assert.Equal(1, MeasurementConverter.ConvertMeasurement(3, "Water", MeasurementConverter.Unit.tsp, MeasurementConverter.Unit.tbsp), 6);
        }

        [Fact]
        public void IngredientDensityTurnsVolumeIntoWeightAndBack()
        {
            const string flour = "Flour, U.S. all-purpose";

            // Moving between volume and weight depends on the named ingredient. Here one metric
            // cup of this flour is expected to weigh 105 g, and those grams must convert back to
            // exactly one cup.
            double grams = MeasurementConverter.ConvertMeasurement(1, flour, MeasurementConverter.Unit.Mcup, MeasurementConverter.Unit.g);
            Assert.Equal(105, grams, 6);
            Assert.Equal(1, MeasurementConverter.ConvertMeasurement(grams, flour, MeasurementConverter.Unit.g, MeasurementConverter.Unit.Mcup), 6);
        }

        [Fact]
        public void MetricAmountsStayMetricAndImperialOnesAreTranslated()
        {
            // With a Metric target a metric amount keeps both its unit and its value, so 250 ml
            // stays 250 ml.
            var ml = MeasurementConverter.ConvertMeasurement(250, "Water", MeasurementConverter.Unit.ml, UnitSystems.Metric);
            Assert.Equal(250, ml.Key);
            Assert.Equal("ml", ml.Value);

            var pints = MeasurementConverter.ConvertMeasurement(2, "Water", MeasurementConverter.Unit.l, UnitSystems.Imperial);
            Assert.Equal("pint", pints.Value);
            // 2 l is 2000 ml, and dividing by a pint of about 473 ml gives the expected 4.23,
            // compared to two places.
            Assert.Equal(4.23, pints.Key, 2);
        }

        /// <summary>
        /// Written units are matched with case, so "T" is the tablespoon and "t" the teaspoon, and
        /// plural and spelled-out forms are recognised too.
        /// </summary>
        [Theory]
        [InlineData("cups", MeasurementConverter.Unit.Cup)]
        [InlineData("T", MeasurementConverter.Unit.Mtbsp)]
        [InlineData("t", MeasurementConverter.Unit.Mtsp)]
        [InlineData("kilogram", MeasurementConverter.Unit.Kg)]
        public void RecognisesWrittenUnits(string written, MeasurementConverter.Unit unit)
        {
            Assert.Equal(unit, MeasurementConverter.GetSupportedMeasurement(written));
        }

        [Fact]
        public void UnknownUnitIsNotSupported()
        {
            // An unknown unit gives null rather than an exception.
            Assert.Null(MeasurementConverter.GetSupportedMeasurement("pinch"));
        }

        // temperature conversion
        [Fact]
        public void ConvertsOvenTemperatures()
        {
            // 180 °C is 180 × 9/5 + 32 = 356 °F. Gas mark 4 is expected to be 350 °F, which is
            // (350 − 32) × 5/9 ≈ 176.67 °C, and 350 °F converts back to mark 4.
            Assert.Equal(356, TemperatureConverter.Convert(180, TemperatureTypes.Celcius, TemperatureTypes.Fahrenheit), 6);
            Assert.Equal(350, TemperatureConverter.Convert(4, TemperatureTypes.GasMark, TemperatureTypes.Fahrenheit), 6);
            Assert.Equal(176.67, TemperatureConverter.Convert(4, TemperatureTypes.GasMark, TemperatureTypes.Celcius), 2);
            Assert.Equal(4, TemperatureConverter.Convert(350, TemperatureTypes.Fahrenheit, TemperatureTypes.GasMark), 6);
        }

        [Fact]
        public void LowOvenTemperaturesGiveFractionalGasMarks()
        {
            // Cooler ovens give fractional marks: 260 °F gives 0.5, and 150 °F, cooler still,
            // gives 0.
            Assert.Equal(0.5, TemperatureConverter.Convert(260, TemperatureTypes.Fahrenheit, TemperatureTypes.GasMark));
            Assert.Equal(0, TemperatureConverter.Convert(150, TemperatureTypes.Fahrenheit, TemperatureTypes.GasMark));
        }

        [Fact]
        public void TemperatureIsDescribedFromTheStringResources()
        {
            Assert.Equal("180 ºC", TemperatureBase.GetLongDescription(180, TemperatureTypes.Celcius));
            Assert.Equal("Gas mark 4", TemperatureBase.GetLongDescription(4, TemperatureTypes.GasMark));
            // GetString takes a resource table name and a key, and the test expects the English
            // text for each.
            Assert.Equal("File does not exist.", I18nUtils.GetString("Errors", "FileDoesNotExist"));
            Assert.Equal("Device connected.", I18nUtils.GetString("DeviceSynchronization", "DeviceConnected"));
        }

        // The XML backup of a recipe
        [Fact]
        public void RecipeWithSectionsSurvivesTheXmlRoundTrip()
        {
            var recipe = new RecipeBase { Name = "Pizza", Servings = 4, Author = "Ann", Preheat = new TemperatureBase(220, TemperatureTypes.Celcius) };
            var dough = recipe.Sections[0];
            dough.Name = "Dough";
            dough.Ingredients.Add(new IngredientBase(recipe.ID, "flour", "g", "strong", 500, 0, dough.SectionID));
            var topping = new RecipeSectionBase(recipe.ID, "Topping") { SortOrder = 1 };
            topping.Ingredients.Add(new IngredientBase(recipe.ID, "mozzarella", "g", string.Empty, 125.5, 0, topping.SectionID));
            recipe.Sections.Add(topping);
            recipe.Categories.Add(new AssignedRecipeCategoryBase("c1", "Italian", null));

            // The XML is turned into text and parsed again, so the round trip covers both writing
            // and reading, not only the element tree.
            IRecipe copy = XElement.Parse(recipe.ToXElement().ToString()).ToRecipe();

            Assert.Equal("Pizza", copy.Name);
            Assert.Equal(new[] { "Dough", "Topping" }, copy.Sections.Select(s => s.Name));
            var flour = copy.Sections[0].Ingredients.Single();
            Assert.Equal("flour", flour.Name);
            Assert.Equal(500, flour.Quantity);
            Assert.Equal("strong", flour.Comment);
            // The read ingredient's SectionID must match the rebuilt section's ID, so each
            // ingredient stays linked to its section after reading.
            Assert.Equal(copy.Sections[0].SectionID, flour.SectionID);
            Assert.Equal(125.5, copy.Sections[1].Ingredients.Single().Quantity);
            Assert.Equal(220, copy.Preheat.Value);
            Assert.Equal(TemperatureTypes.Celcius, copy.Preheat.UnitType);
            Assert.Equal("Italian", copy.Categories.Single().Name);
            // ToXmlDocument is only called here: the test expects it to run without throwing and
            // to leave the author on the recipe.
            recipe.ToXmlDocument();
            Assert.Equal("Ann", recipe.Author);
        }

        [Fact]
        public void WineAndLayoutNumbersSurviveTheXmlRoundTripWhereTheCommaIsTheDecimalMark()
        {
            var wine = new WineBase { Name = "Rioja", BottleSize = 37.5, BottleCost = 12.5, StockQuantity = 1.5 };
            var layout = new CellarLayoutBase("l1", "Rack", string.Empty, 100.5, 50.25);
            // Both XML texts are written under the thread's starting culture, before the switch
            // below.
            string wineXml = wine.ToXElement().ToString(), layoutXml = layout.ToXElement().ToString();
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE the comma is the decimal mark. For 37.5 or 50.25 to come back unchanged,
            // reading the numbers must not depend on the thread's culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                WineBase wineCopy = XElement.Parse(wineXml).ToWine();
                CellarLayoutBase layoutCopy = XElement.Parse(layoutXml).ToCellarLayout();

                Assert.Equal(new[] { 37.5, 12.5, 1.5 }, new[] { wineCopy.BottleSize, wineCopy.BottleCost, wineCopy.StockQuantity });
                Assert.Equal(new[] { 100.5, 50.25 }, new[] { layoutCopy.Width, layoutCopy.Height });
            }
            finally
            {
                // Restoring the culture in finally keeps a failed assertion from leaving de-DE on
                // the thread for later tests.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RecipeWithoutSectionsHasItsIngredientsReadIntoTheMainSection()
        {
            // This XML has no sections: the ingredients sit directly under the recipe element.
            var element = XElement.Parse(@"<recipe><id>r1</id><name>Tea</name><description/><note/><directions/>
                <servings>1</servings><rating>3</rating><icon>cup</icon><preheat/>
                <ingredients><ingredient><name>tea</name><measurement>tsp</measurement><comment/><quantity>2</quantity></ingredient></ingredients>
                </recipe>");

            IRecipe recipe = element.ToRecipe();

            // Such ingredients are expected in a single section named Main, and the recipe's own
            // Ingredients list sees them as well.
            var section = recipe.Sections.Single();
            Assert.Equal("Main", section.Name);
            Assert.Equal("tea", section.Ingredients.Single().Name);
            Assert.Equal(2, recipe.Ingredients.Single().Quantity);
        }

        [Fact]
        public void InvalidRecipeXmlIsRefused()
        {
            // A recipe element that holds only a name is refused with PelteDexException.
            Assert.Throws<PelteDexException>(() => XElement.Parse("<recipe><name>x</name></recipe>").ToRecipe());
        }

        // Cellar layouts
        [Fact]
        public void CellsMoveAndTurnWithinTheLayout()
        {
            var layout = new CellarLayoutBase("l1", "Rack", string.Empty, 500, 400);
            // The cell starts at X 10 and Y 10 with rotation 0 and is 100 by 100, inside a 500 by
            // 400 layout.
            var cell = new CellarCellBase("c1", "l1", 10, 10, 0, 100, 100);

            // Moves add to the position, so 10 + 50 = 60 and 10 + 20 = 30, and two turns of 45
            // give 90.
            layout.MoveCellRight(cell, 50);
            layout.MoveCellDown(cell, 20);
            Assert.Equal(60, cell.X);
            Assert.Equal(30, cell.Y);

            layout.RotateCell(cell, 45);
            layout.RotateCell(cell, 45);
            Assert.Equal(90, cell.Rotation);
        }

        [Fact]
        public void CellsStopAtTheLayoutEdgesAndRotationAtOneTurn()
        {
            var layout = new CellarLayoutBase("l1", "Rack", string.Empty, 500, 400);
            var cell = new CellarCellBase("c1", "l1", 10, 10, 350, 100, 100);

            // A move past an edge stops at the edge: 10 − 50 would be −40, so X and Y both stop at
            // 0.
            layout.MoveCellUp(cell, 50);
            layout.MoveCellLeft(cell, 50);
            Assert.Equal(0, cell.X);
            Assert.Equal(0, cell.Y);

            // The far edges allow for the cell's size, so X stops at 500 − 100 = 400 and Y at 400
            // − 100 = 300.
            layout.MoveCellRight(cell, 1000);
            layout.MoveCellDown(cell, 1000);
            Assert.Equal(400, cell.X);
            Assert.Equal(300, cell.Y);

            // Rotation stops at one full turn: 350 + 90 would be 440, so the cell stops at 360.
            layout.RotateCell(cell, 90);
            Assert.Equal(360, cell.Rotation);
        }
    }
}
