/*
 * Serving temperatures with fixed values 0 to 3; Any is the default value 0.
 */
namespace PelteDex.Shared
{
    public enum WineTemperature
    {
        Any = 0,
        Chilled = 1,
        RoomTemperature = 2,
        Warm = 3
    }
}
