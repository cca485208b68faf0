/*
 * Answers /wines searches with XML built from WineData.Search. An empty akey gives a meta block
 * with status 0. Otherwise f (counted from 1 and raised to at least 1) and n page the matches.
 * Every wine is listed with fixed availability, merchant and review counts of 1, 1 and 0.
 */
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace PelteDex.StandInServer
{
    /// <summary>
    /// The Snooth wine search API (api.snooth.com): /wines/?akey=KEY&amp;format=xml&amp;ip=IP&amp;q=TERM&amp;f=FIRST&amp;n=COUNT,
    /// f counting from 1. Answers the snooth/meta/wines XML.
    /// </summary>
    public class SnoothHandler : IHostHandler
    {
        public bool Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            if (request.Url.AbsolutePath.TrimEnd('/') != "/wines")
                return false;

            if (string.IsNullOrEmpty(request.QueryString["akey"]))
            {
                StandInServer.Write(context, 200, "text/xml", new XElement("snooth", new XElement("meta",
                    new XElement("status", 0), new XElement("errmsg", "Missing API key"), new XElement("returned", 0), new XElement("results", 0))).ToString());
                return true;
            }

            var found = WineData.Search(request.QueryString["q"]).ToList();
            int first = System.Math.Max(StandInServer.IntParam(request, "f", 1), 1);
            var page = found.Skip(first - 1).Take(StandInServer.IntParam(request, "n", 10)).ToList();

            var xml = new XElement("snooth",
                new XElement("meta",
                    new XElement("status", 1),
                    new XElement("errmsg"),
                    new XElement("returned", page.Count),
                    new XElement("results", found.Count)),
                new XElement("wines", page.Select(w => new XElement("wine",
                    new XElement("name", (string)w.Element("name")),
                    new XElement("code", (string)w.Attribute("code")),
                    new XElement("region", (string)w.Attribute("region")),
                    new XElement("winery", (string)w.Attribute("winery")),
                    new XElement("winery_id", (string)w.Attribute("wineryId")),
                    new XElement("varietal", (string)w.Attribute("varietal")),
                    new XElement("price", (string)w.Attribute("price")),
                    new XElement("vintage", (string)w.Attribute("vintage")),
                    new XElement("type", (string)w.Attribute("type")),
                    new XElement("link", WineData.HostOf(context) + "/wine/" + (string)w.Attribute("code") + "/"),
                    new XElement("tags", string.Join(", ", (string)w.Attribute("type"), (string)w.Attribute("varietal"))),
                    new XElement("image", WineData.LabelUrl(context, w)),
                    new XElement("snoothrank", (string)w.Attribute("rating")),
                    new XElement("available", 1),
                    new XElement("num_merchants", 1),
                    new XElement("num_reviews", 0)))));

            StandInServer.Write(context, 200, "text/xml", new XDeclaration("1.0", "utf-8", null) + "\n" + xml);
            return true;
        }
    }
}
