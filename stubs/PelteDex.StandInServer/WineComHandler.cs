/*
 * Answers only the catalog path, writing nothing and returning false for any other path. A missing
 * or empty apikey gets an HTTP 200 Catalog that holds just a Status with ReturnCode 400. Otherwise
 * the shared wine search is paged by offset and size, with size defaulting to 25, and each wine
 * becomes a Product. Total counts every match before paging.
 */
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace PelteDex.StandInServer
{
    /// <summary>
    /// The Wine.com catalogue API (services.wine.com): /api/beta/service.svc/xml/catalog?apikey=KEY&amp;search=TERM
    /// &amp;offset=N&amp;size=N. Answers the Catalog/Products XML with its namespaces and i:nil markers.
    /// </summary>
    public class WineComHandler : IHostHandler
    {
        private static readonly XNamespace Ns = "http://api.wine.com/beta";
        private static readonly XNamespace I = "http://www.w3.org/2001/XMLSchema-instance";

        public bool Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            if (request.Url.AbsolutePath != "/api/beta/service.svc/xml/catalog")
                return false;

            if (string.IsNullOrEmpty(request.QueryString["apikey"]))
            {
                StandInServer.Write(context, 200, "text/xml", new XElement(Ns + "Catalog", Status(400, "Missing api key")).ToString());
                return true;
            }

            var found = WineData.Search(request.QueryString["search"]).ToList();
            int offset = StandInServer.IntParam(request, "offset", 0);
            var page = found.Skip(offset).Take(StandInServer.IntParam(request, "size", 25)).ToList();
            string host = WineData.HostOf(context);

            var xml = new XElement(Ns + "Catalog",
                new XAttribute(XNamespace.Xmlns + "i", I),
                Status(0, null),
                new XElement(Ns + "Products",
                    new XElement(Ns + "List", page.Select(w => new XElement(Ns + "Product",
                        new XElement(Ns + "Id", (string)w.Attribute("id")),
                        new XElement(Ns + "Name", (string)w.Element("name")),
                        new XElement(Ns + "Url", host + "/product/" + (string)w.Attribute("id")),
                        new XElement(Ns + "Appellation",
                            new XElement(Ns + "Id", (string)w.Attribute("id") + "1"),
                            new XElement(Ns + "Name", (string)w.Attribute("appellation")),
                            new XElement(Ns + "Url", string.Empty),
                            new XElement(Ns + "Region",
                                new XElement(Ns + "Id", (string)w.Attribute("id") + "2"),
                                new XElement(Ns + "Name", (string)w.Attribute("region")),
                                new XElement(Ns + "Url", string.Empty),
                                new XElement(Ns + "Area", new XAttribute(I + "nil", "true")))),
                        new XElement(Ns + "Labels",
                            new XElement(Ns + "Label",
                                new XElement(Ns + "Id", (string)w.Attribute("id") + "m"),
                                new XElement(Ns + "Name", "thumbnail"),
                                new XElement(Ns + "Url", WineData.LabelUrl(context, w)))),
                        new XElement(Ns + "Type", (string)w.Attribute("type")),
                        new XElement(Ns + "Varietal", new XElement(Ns + "Name", (string)w.Attribute("varietal"))),
                        new XElement(Ns + "Vineyard",
                            new XElement(Ns + "Id", (string)w.Attribute("wineryId")),
                            new XElement(Ns + "Name", (string)w.Attribute("winery")),
                            new XElement(Ns + "Url", host + "/vineyard/" + (string)w.Attribute("wineryId")),
                            new XElement(Ns + "ImageUrl", string.Empty)),
                        new XElement(Ns + "Vintage", ((string)w.Attribute("vintage")).Trim('N', 'V')),
                        new XElement(Ns + "Description", (string)w.Element("description")),
                        new XElement(Ns + "PriceMax", (string)w.Attribute("price")),
                        new XElement(Ns + "PriceMin", (string)w.Attribute("price")),
                        new XElement(Ns + "PriceRetail", (string)w.Attribute("price")),
                        new XElement(Ns + "ProductAttributes",
                            new XElement(Ns + "ProductAttribute",
                                new XElement(Ns + "Id", (string)w.Attribute("id") + "3"),
                                new XElement(Ns + "Name", (string)w.Attribute("type")),
                                new XElement(Ns + "Url", string.Empty))),
                        new XElement(Ns + "Retail", new XAttribute(I + "nil", "true"))))),
                    new XElement(Ns + "Offset", offset),
                    new XElement(Ns + "Total", found.Count),
                    new XElement(Ns + "Url", string.Empty)));

            StandInServer.Write(context, 200, "text/xml", xml.ToString());
            return true;
        }

        private static XElement Status(int code, string message)
        {
            return new XElement(Ns + "Status",
                new XElement(Ns + "Messages", message == null ? null : new XElement(Ns + "Message", message)),
                new XElement(Ns + "ReturnCode", code));
        }
    }
}
