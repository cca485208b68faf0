/*
 * Serves /api/v1/restaurants from an embedded XML file as JSON. An empty key gives a 403 error,
 * and a path ending in an id answers that restaurant or a 404. Otherwise the handler keeps the
 * restaurants whose name, description and cuisine hold every search word. When both lat and lng
 * parse, it also keeps only those within 50 km by haversine distance, nearest first. Results are
 * paged by offset and limit, while facets and count cover all matches.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace PelteDex.StandInServer
{
    /// <summary>
    /// The OpenDining restaurant API (opendining.net/api/v1), JSON: /api/v1/restaurants?key=KEY&amp;q=TERM
    /// &amp;lat=LAT&amp;lng=LNG&amp;offset=N&amp;limit=N answers {"results": [...], "facets": [cuisines], "count": total}
    /// with the restaurants of Data/restaurants.xml that match the term (name, description or cuisine), within
    /// 50 km of the position when one is given, nearest first; /api/v1/restaurants/ID?key=KEY answers one
    /// restaurant. A missing key or an unknown id answers {"error": message}.
    /// </summary>
    public class OpenDiningHandler : IHostHandler
    {
        private const string Path = "/api/v1/restaurants";
        private const double RadiusKm = 50;

        private readonly XElement data = XElement.Parse(StandInServer.ReadData("restaurants.xml"));

        public bool Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            if (!path.StartsWith(Path))
                return false;

            if (string.IsNullOrEmpty(request.QueryString["key"]))
            {
                Json.Write(context, 403, Json.Object("root", new XElement("error", "Missing API key")));
                return true;
            }

            if (path.Length > Path.Length)
            {
                string id = path.Substring(Path.Length + 1);
                XElement restaurant = data.Elements("restaurant").FirstOrDefault(r => (string)r.Attribute("id") == id);
                if (restaurant == null)
                    Json.Write(context, 404, Json.Object("root", new XElement("error", "No restaurant " + id)));
                else
                    Json.Write(context, 200, Restaurant("root", restaurant));
                return true;
            }

            double lat, lng;
            bool near = double.TryParse(request.QueryString["lat"], NumberStyles.Float, CultureInfo.InvariantCulture, out lat) &
                        double.TryParse(request.QueryString["lng"], NumberStyles.Float, CultureInfo.InvariantCulture, out lng);

            var found = data.Elements("restaurant")
                .Where(r => StandInServer.Matches(string.Join(" ", (string)r.Element("name"), (string)r.Element("description"), (string)r.Attribute("cuisine")), request.QueryString["q"]))
                .Select(r => new { Restaurant = r, Distance = near ? Distance(lat, lng, (double)r.Attribute("lat"), (double)r.Attribute("lng")) : 0 })
                .Where(r => r.Distance <= RadiusKm)
                .OrderBy(r => r.Distance)
                .Select(r => r.Restaurant)
                .ToList();
            var page = found.Skip(StandInServer.IntParam(request, "offset", 0)).Take(StandInServer.IntParam(request, "limit", 20));

            Json.Write(context, 200, Json.Object("root",
                Json.Array("results", page.Select(r => Restaurant("item", r))),
                Json.Array("facets", found.Select(r => (string)r.Attribute("cuisine")).Distinct().Select(c => new XElement("item", c))),
                Json.Number("count", found.Count)));
            return true;
        }

        private static XElement Restaurant(string name, XElement r)
        {
            return Json.Object(name,
                new XElement("id", (string)r.Attribute("id")),
                new XElement("name", (string)r.Element("name")),
                new XElement("description", (string)r.Element("description")),
                new XElement("cuisine", (string)r.Attribute("cuisine")),
                new XElement("url", "http://www.opendining.net/restaurants/" + (string)r.Attribute("id")),
                new XElement("phone", (string)r.Attribute("phone")),
                new XElement("email", (string)r.Attribute("email")),
                new XElement("address", (string)r.Element("address")),
                new XElement("county", (string)r.Attribute("county")),
                new XElement("country", (string)r.Attribute("country")),
                new XElement("postcode", (string)r.Attribute("postcode")),
                Json.Number("lat", (string)r.Attribute("lat")),
                Json.Number("lng", (string)r.Attribute("lng")));
        }

        /// <summary>
        /// The great-circle distance in kilometres (haversine).
        /// </summary>
        private static double Distance(double lat1, double lng1, double lat2, double lng2)
        {
            double dLat = (lat2 - lat1) * Math.PI / 180, dLng = (lng2 - lng1) * Math.PI / 180;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }
}
