/*
 * Holds the measurement style, unit system and default author for the whole core library, copied
 * in by Configure; until then they keep their default values.
 */
using PelteDex.Shared;

namespace PelteDex.Core
{
  public static class CoreConfigurationManager
  {
    internal static Constants.MeasurementTypes Measures { get; set; }
    internal static UnitSystems Units { get; set; }
    internal static string DefaultAuthor { get; set; }

    public static void Configure(ICoreConfiguration configuration)
    {
      Measures = configuration.Measures;
      Units = configuration.Units;
      DefaultAuthor = configuration.DefaultAuthor;
    }
  }
}
