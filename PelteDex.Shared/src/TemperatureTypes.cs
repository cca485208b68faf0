/*
 * Temperature scales plus Auto, used by ITemperature.UnitType and by
 * ISharedConfiguration.TemperatureDisplay.
 */
namespace PelteDex.Shared
{
    public enum TemperatureTypes
    {
        Celcius,
        Fahrenheit,
        GasMark,
        Auto
    }

}
