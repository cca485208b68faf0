namespace PelteDex.Core
{
    public interface ICoreConfiguration
    {
        Constants.MeasurementTypes Measures { get; set; }
        MeasurementConverter.UnitSystems Units { get; set; }
        string DefaultAuthor { get; set; }
    }
}
