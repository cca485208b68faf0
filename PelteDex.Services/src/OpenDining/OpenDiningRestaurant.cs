/*
 * One restaurant of the OpenDining API, read from an item of its JSON "results" array (given as
 * the XML that JsonReaderWriterFactory makes of JSON): a location with the restaurant's phone,
 * e-mail and picture.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

using PelteDex.Shared;

namespace PelteDex.Services
{
    [Serializable]
    public class OpenDiningRestaurant : LocationBase
    {
        public OpenDiningRestaurant() { }

        public OpenDiningRestaurant(XElement serialized) : this()
        {
            LocationID = Value(serialized, "id");
            Name = Value(serialized, "name");
            Description = Value(serialized, "description");
            Url = Value(serialized, "url");
            Phone = Value(serialized, "phone");
            Email = Value(serialized, "email");
            Address = Value(serialized, "address");
            County = Value(serialized, "county");
            Country = Value(serialized, "country");
            PostCode = Value(serialized, "postcode");
            Latitude = double.Parse(Value(serialized, "lat"), CultureInfo.InvariantCulture);
            Longitude = double.Parse(Value(serialized, "lng"), CultureInfo.InvariantCulture);
            Image_Url = Value(serialized, "image_url");
        }

        private static string Value(XElement element, string name)
        {
            return (element.Element(name) ?? new XElement(name)).Value;
        }
    }
}
