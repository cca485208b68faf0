/*
 * Unit tests of Galrador helpers with no database and no shared state: Utils.Implode joining words
 * into a list, Fraction reading quantities as text, the ToFraction extension writing doubles as
 * fractions, and StringParser pulling items out of markup, stripping tags and splitting at a
 * delimiter.
 */
using System;
using System.Linq;
using Galrador;
using Xunit;

namespace PelteDex.Tests
{
    public class GalradorTests
    {
        [Fact]
        public void ImplodeUsesLastSeparatorBeforeLastItem()
        {
            // The items come back trimmed (" eggs", "milk "), and the last pair is joined by " and
            // " instead of ", ".
            Assert.Equal("eggs, milk and flour", Utils.Implode(new[] { " eggs", "milk ", "flour" }, ", ", true, " and "));
        }

        [Theory]
        [InlineData("1 1/2", 1.5)]
        [InlineData("3/4", 0.75)]
        [InlineData("0.25", 0.25)]
        [InlineData("2", 2.0)]
        public void FractionParsesMixedNumbersFractionsAndDecimals(string text, double expected)
        {
            // "1 1/2" is the whole part 1 plus 1/2, giving 1.5; plain fractions, decimals and
            // whole numbers are read too.
            Assert.Equal(expected, Fraction.ToFraction(text).ToDouble());
        }

        [Theory]
        [InlineData("pinch")]
        [InlineData("1-2")]
        [InlineData("1/0")]
        public void FractionRejectsWhatIsNoQuantity(string text)
        {
            // A word, a range with a dash and a zero denominator each throw FormatException from
            // the constructor.
            Assert.Throws<FormatException>(() => new Fraction(text));
        }

        [Theory]
        [InlineData(1.5, "1 1/2")]
        [InlineData(0.333, "1/3")]
        [InlineData(0.625, "5/8")]
        [InlineData(2.99, "3")]
        public void ToFractionWritesTheNearestEighthOrThird(double value, string expected)
        {
            // 0.333 is nearest to 1/3, closer than 3/8 (0.375) or 1/4; 0.625 is exactly 5/8; 2.99
            // rounds to the whole 3, written with no fraction part.
            Assert.Equal(expected, value.ToFraction(8));
        }

        [Fact]
        public void ParseItemsListTakesEachItemBetweenMarkersAndRemoveAllStripsTags()
        {
            // Two complete pairs of markers, then a trailing "<td>cut off" with no closing marker,
            // which yields no item.
            string page = "<tr><td><b>Milk</b> </td></tr><tr><td>Eggs</td></tr><tr><td>cut off";
            // RemoveAll strips every span from "<" to ">", so "<b>Milk</b> " becomes "Milk " with
            // its trailing space kept.
            var items = StringParser.ParseItemsList("<td>", "</td>", page).Select(i => StringParser.RemoveAll("<", ">", i));
            Assert.Equal(new[] { "Milk ", "Eggs" }, items);
        }

        [Fact]
        public void ExtractRightKeepsWhatFollowsTheFirstDelimiter()
        {
            // Only the first ":" splits the text; the space after it and the later colon stay in
            // the result.
            Assert.Equal(" Soup: hot", StringParser.ExtractRight(":", "Title: Soup: hot"));
        }
    }
}
