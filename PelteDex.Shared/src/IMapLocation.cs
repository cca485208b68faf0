/*
 * A geographic search result with a geo name id, a name, a country name and coordinates.
 */
namespace PelteDex.Shared
{
    public interface IMapLocation
    {
        string GeoNameID { get; set; }
        string Name { get; set; }
        string CountryName { get; set; }
        double Latitude { get; set; }
        double Longitude { get; set; }
    }
}
