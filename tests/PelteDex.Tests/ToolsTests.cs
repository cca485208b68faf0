using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    public class ToolsTests
    {
        // WinConverter fills every box from MeasurementConverter.Convert for the typed
        // box's unit; weight to volume goes through the ingredient's multiplier.
        [Fact]
        public void ConvertsFromTheTypedBoxToEveryUnit()
        {
            var water = MeasurementConverter.Convert(2, "Water", MeasurementConverter.Unit.Kg);
            var almonds = MeasurementConverter.Convert(2, "Almonds, ground", MeasurementConverter.Unit.Kg);

            Assert.Equal(2, water["kg"]);
            Assert.Equal(2000, water["g"], 3);
            Assert.Equal(4.409, water["lb"], 3);
            Assert.Equal(2000, water["ml"], 3);
            Assert.Equal(2000 / 0.36, almonds["ml"], 3);
        }

        // WinConverter selects the ingredient ClosestIngredient names; an exact name is
        // kept and no name falls back to water.
        [Fact]
        public void ClosestIngredientKeepsTheExactNameAndTakesWaterForNoName()
        {
            Assert.Equal("Almonds, whole", MeasurementConverter.ClosestIngredient("Almonds, whole"));
            Assert.Equal("Water", MeasurementConverter.ClosestIngredient(""));
        }
    }
}
