/*
 * Metric or Imperial units, or Auto; ISharedConfiguration.Units holds one of these.
 */
namespace PelteDex.Shared
{
    public enum UnitSystems
    {
        Metric,
        Imperial,
        Auto
    }
}
