/*
 * Tests for logic that needs no database: BMI, ingredient text parsing, scaling by servings, the
 * e-mail body and the choice of emailer. Each test builds its own inputs and checks static helpers
 * or plain objects. The class has no fields and no collection, so its tests share no state.
 */
using System;
using System.Linq;
using System.Reflection;
using PelteDex.Core;
using PelteDex.Core.Emailers;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    public class CoreTests
    {
        // BMI. The calculator recomputes from WPF property callbacks, which do not run
        // under Mono, so its calculation is called directly.
        [Theory]
        [InlineData(UnitSystems.Metric, 1.75, 70, 22.86)]
        [InlineData(UnitSystems.Imperial, 65, 150, 24.96)]
        public void CalculatesBmiInMetricAndImperialUnits(UnitSystems units, double height, double weight, double bmi)
        {
            // CalculateBmi is private and static, so it is found by name. Renaming it makes
            // GetMethod return null, and changing its parameters makes Invoke fail. The argument
            // array must stay in the order units, height, weight.
            var calculate = typeof(BmiCalculator).GetMethod("CalculateBmi", BindingFlags.NonPublic | BindingFlags.Static);

            // Precision 2 compares after rounding to two places. Metric: 70 / 1.75² = 70 / 3.0625
            // = 22.857, which rounds to 22.86. Imperial: the expected value is what 703 × 150 /
            // 65² gives, 105450 / 4225 = 24.959.
            Assert.Equal(bmi, (double)calculate.Invoke(null, new object[] { units, height, weight }), 2);
        }

        // Ingredients parsed from text
        [Fact]
        public void ParsesIngredientsIntoSections()
        {
            // Sections are headed by "--Name--" lines, lines end in CRLF, and a blank line sits
            // between sections. "cups" is expected back as "cup", and the mixed number "1 1/2" as
            // 1.5.
            IngredientParseResult result = IngredientParser.ParseFromText("--Dough--\r\n2 cups flour\r\n1 1/2 tsp salt\r\n\r\n--Topping--\r\n3 eggs");

            Assert.Empty(result.Errors);
            Assert.Equal(new[] { "Dough", "Topping" }, result.Sections.Select(s => s.Name));
            var flour = result.Sections[0].Ingredients[0];
            Assert.Equal("flour", flour.Name);
            Assert.Equal("cup", flour.Measurement);
            Assert.Equal(2, flour.Quantity);
            // Each parsed ingredient carries the ID of the section it was read under.
            Assert.Equal(result.Sections[0].SectionID, flour.SectionID);
            Assert.Equal(1.5, result.Sections[0].Ingredients[1].Quantity);
            Assert.Equal("eggs", result.Sections[1].Ingredients.Single().Name);
        }

        [Fact]
        public void IngredientsWithoutHeaderGoIntoOneMainSection()
        {
            // With no header line, everything goes into one section named "Main". Plain LF line
            // ends are accepted, and a line with no number ("salt") gets quantity 1.
            IngredientParseResult result = IngredientParser.ParseFromText("salt\n250 g butter");

            var section = result.Sections.Single();
            Assert.Equal("Main", section.Name);
            Assert.Equal(1, section.Ingredients[0].Quantity);
            Assert.Equal(250, section.Ingredients[1].Quantity);
        }

        [Fact]
        public void QuantityRangeGivesItsMiddle()
        {
            // A range gives its midpoint, (1 + 2) / 2 = 1.5, and a mixed number gives 2 + 3/4 =
            // 2.75.
            Assert.Equal(1.5, IngredientParser.ParseQuantity("1-2"));
            Assert.Equal(2.75, IngredientParser.ParseQuantity("2 3/4"));
        }

        // Scaling a recipe, as RecipeView lists the shown recipe's ingredients from its
        // servings to RequiredServings
        [Fact]
        public void ScalesIngredientsToTheWantedServings()
        {
            // A new recipe already has a first section, so Sections[0] can be filled without
            // adding one.
            var recipe = new ObservableRecipe(new RecipeBase { Servings = 4 });
            string sectionId = recipe.Sections[0].SectionID;
            recipe.Sections[0].Ingredients.Add(new IngredientBase(recipe.ID, "flour", "g", string.Empty, 300, 0, sectionId));
            recipe.Sections[0].Ingredients.Add(new IngredientBase(recipe.ID, "eggs", string.Empty, string.Empty, 1, 1, sectionId));

            // The factor is 6 / 4 = 1.5, so 300 g becomes 450 and 1 egg becomes 1.5. The scaled
            // items keep their section ID.
            var scaled = IngredientBase.ScaleIngredients(recipe.Ingredients, recipe.Servings, 6).ToList();

            Assert.Equal(450, scaled[0].Quantity);
            Assert.Equal(1.5, scaled[1].Quantity);
            Assert.Equal(sectionId, scaled[1].SectionID);
            // a recipe stored with 0 servings (shown at its own servings) keeps its amounts
            Assert.Equal(300, IngredientBase.ScaleIngredients(recipe.Ingredients, 0, 0).First().Quantity);
        }

        [Fact]
        public void PlannedMealScalesItsRecipe()
        {
            var recipe = new RecipeBase { Servings = 4 };
            recipe.Sections[0].Ingredients.Add(new IngredientBase(recipe.ID, "rice", "g", string.Empty, 400, 0, recipe.Sections[0].SectionID));
            // The meal serves 1 of the recipe's 4, so 400 g × 1/4 = 100 g.
            var meal = new PlannedMealBase(recipe) { Servings = 1 };

            IRecipe scaled = meal.ScaledRecipe;

            Assert.Equal(100, scaled.Ingredients.Single().Quantity);
            // The source recipe still holds 400, so ScaledRecipe must not change the recipe it was
            // built from.
            Assert.Equal(400, recipe.Ingredients.Single().Quantity);
        }

        // E-mail a recipe
        [Fact]
        public void EmailBodyShowsTheRecipe()
        {
            var recipe = new RecipeBase { Name = "Soup", Description = "Warm", Author = "Ann", Directions = "<p>Boil.</p>" };
            recipe.Sections[0].Ingredients.Add(new IngredientBase(recipe.ID, "leeks", string.Empty, string.Empty, 2, 0, recipe.Sections[0].SectionID));

            string body = EmailerBase.GetHtmlBody("<p>Try this</p>", recipe);

            // The message follows the recipe's name heading directly.
            Assert.Contains("<h1>Soup</h1><p>Try this</p>", body);
            Assert.Contains("- by <strong>Ann</strong>", body);
            // Only the start and end of the list item are checked, so the text between the
            // quantity and the name is left free.
            Assert.Contains("<li>2 ", body);
            Assert.Contains("leeks</li>", body);
            Assert.Contains("Boil.", body);
        }

        [Fact]
        public void EmailerIsChosenByProvider()
        {
            // Google is given only an address, while the generic mailer also gets a host and port.
            Assert.IsType<GMailer>(EmailerBase.GetInstance(new EmailParameters { Provider = EmailProviders.Google, Address = "a@example.org" }));
            Assert.IsType<GenericMailer>(EmailerBase.GetInstance(new EmailParameters { Provider = EmailProviders.Generic, Address = "a@example.org", Host = "localhost", Port = 25 }));
        }
    }
}
