/*
 * Lets callers read and change the measurement type, unit system and default author.
 */
using PelteDex.Shared;

namespace PelteDex.Core
{
    public interface ICoreConfiguration
    {
        Constants.MeasurementTypes Measures { get; set; }
        UnitSystems Units { get; set; }
        string DefaultAuthor { get; set; }
    }
}
