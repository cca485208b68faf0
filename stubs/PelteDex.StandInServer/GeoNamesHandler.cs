/*
 * Answers place searches at /searchJSON from an embedded XML file. An empty username gives a
 * status object. Otherwise the places whose name and country, taken together, hold every search
 * word are sorted by population, largest first, then paged by startRow and maxRows and written as
 * JSON.
 */
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace PelteDex.StandInServer
{
    /// <summary>
    /// The GeoNames place search (api.geonames.org/searchJSON?q=TERM&amp;startRow=N&amp;maxRows=N&amp;username=USER),
    /// JSON: {"totalResultsCount": n, "geonames": [{"geonameId", "name", "countryName", "countryCode", "lat",
    /// "lng", "fcode", "population"}]} from Data/geonames.xml, the places whose name or country hold the term,
    /// the most populous first. A missing username answers the API's {"status": {"message", "value"}}.
    /// </summary>
    public class GeoNamesHandler : IHostHandler
    {
        private readonly XElement data = XElement.Parse(StandInServer.ReadData("geonames.xml"));

        public bool Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            if (request.Url.AbsolutePath != "/searchJSON")
                return false;

            if (string.IsNullOrEmpty(request.QueryString["username"]))
            {
                Json.Write(context, 200, Json.Object("root", Json.Object("status",
                    new XElement("message", "user account not enabled to use the free webservice."), Json.Number("value", 10))));
                return true;
            }

            var found = data.Elements("place")
                .Where(p => StandInServer.Matches((string)p.Attribute("name") + " " + (string)p.Attribute("countryName"), request.QueryString["q"]))
                .OrderByDescending(p => (long)p.Attribute("population"))
                .ToList();
            var page = found.Skip(StandInServer.IntParam(request, "startRow", 0)).Take(StandInServer.IntParam(request, "maxRows", 100));

            Json.Write(context, 200, Json.Object("root",
                Json.Number("totalResultsCount", found.Count),
                Json.Array("geonames", page.Select(p => Json.Object("item",
                    Json.Number("geonameId", (string)p.Attribute("geonameId")),
                    new XElement("name", (string)p.Attribute("name")),
                    new XElement("countryName", (string)p.Attribute("countryName")),
                    new XElement("countryCode", (string)p.Attribute("countryCode")),
                    new XElement("lat", (string)p.Attribute("lat")),
                    new XElement("lng", (string)p.Attribute("lng")),
                    new XElement("fcode", (string)p.Attribute("fcode")),
                    Json.Number("population", (string)p.Attribute("population")))))));
            return true;
        }
    }
}
