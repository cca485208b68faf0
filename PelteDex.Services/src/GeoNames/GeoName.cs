/*
 * One place of the GeoNames search, read from an item of its JSON "geonames" array (given as the
 * XML that JsonReaderWriterFactory makes of JSON).
 */
using System.Globalization;
using System.Xml.Linq;

using PelteDex.Shared;

namespace PelteDex.Services
{
    public class GeoName : IMapLocation
    {
        public string GeoNameID { get; set; }
        public string Name { get; set; }
        public string CountryName { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public GeoName() { }

        public GeoName(XElement serialized) : this()
        {
            GeoNameID = serialized.Element("geonameId").Value;
            Name = serialized.Element("name").Value;
            CountryName = (serialized.Element("countryName") ?? new XElement("countryName")).Value;
            Latitude = double.Parse(serialized.Element("lat").Value, CultureInfo.InvariantCulture);
            Longitude = double.Parse(serialized.Element("lng").Value, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(CountryName) ? Name : string.Format("{0}, {1}", Name, CountryName);
        }
    }
}
