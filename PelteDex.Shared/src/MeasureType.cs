/*
 * Says whether a measurement is by volume or by weight, with NA for neither.
 */
namespace PelteDex.Shared
{
    public enum MeasureType
    {
        Volume,
        Weight,
        NA
    }
}
