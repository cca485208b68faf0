using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    public class ToolsTests
    {
        // job 20: WinConverter reads the unit from the typed box's name and fills every box from
        // MeasurementConverter.Convert; weight to volume goes through the ingredient's multiplier.
        [Fact]
        public void ConvertsFromTheTypedBoxToEveryUnit()
        {
            MeasurementConverter.Unit? unit = MeasurementConverter.GetSupportedMeasurement("kg");

            var water = MeasurementConverter.Convert(2, "Water", unit.Value);
            var almonds = MeasurementConverter.Convert(2, "Almonds, ground", unit.Value);

            Assert.Equal(2, water["kg"]);
            Assert.Equal(2000, water["g"], 3);
            Assert.Equal(4.409, water["lb"], 3);
            Assert.Equal(2000, water["ml"], 3);
            Assert.Equal(2000 / 0.36, almonds["ml"], 3);
        }
    }
}
