/*
 * Queries the Snooth wine API for a page of results and turns a chosen result into a local wine
 * record. FindWines builds query parameters from the search text and paging values and sends them
 * to a URL carrying the API key and the caller's external IP. It then strips XML namespaces, reads
 * the result counts from the meta element and wraps each wine element in a SnoothSummary.
 * DownloadWine expects one of those summaries back, copies its fields into a WineBase, then adds
 * categories and label images.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using PelteDex.Core;
using PelteDex.Shared;
using Galrador;
using Utils = Galrador.Utils;
using DropNet;

using HtmlAgilityPack;

namespace PelteDex.Services.Snooth
{
    public class SnoothSearch : IWineServiceProvider
    {
        private const string ApiKey = "YOUR_SNOOTH_API_KEY";

        private static string ServiceUrl
        {
            // Rebuilt on every read, so each search asks HttpRequestUtility for the external IP
            // again.
            get { return string.Format("{2}/wines/?akey={0}&format=xml&ip={1}", ApiKey, HttpRequestUtility.GetExternalIP(), ServiceConfigurationManager.SnoothServiceUrl); }
        }

        #region IWineServiceProvider Implementation

        public string Name
        {
            get { return "Snooth"; }
        }

        public string Image
        {
            get { return @"pack://application:,,,/PelteDex.Services;component/Snooth/snooth.png"; }
        }

        public string LargeBanner
        {
            get { return @"pack://application:,,,/PelteDex.Services;component/Snooth/snoothbanner.png"; }
        }

        public string LinkUrl
        {
            get { return "http://www.snooth.com"; }
        }

        public WineSearchResult FindWines(string searchExpression, int? pageNumber, int? maxResults)
        {
            // f is the first result, counting from 1: page 1 (pages count from 0) with 10 per page
            // gives "11", and no page gives "1".
            // n is the page size, taken from maxResults only when it is below 40, so 25 stays 25
            // while 50 or null falls back to 10.
            var parms = new Dictionary<string, string> { {"format", "xml"}, {"q", searchExpression} };

            // f
            int pageSize = (maxResults != null && maxResults < 40) ? maxResults.Value : 10;
            parms.Add("f", pageNumber == null ? "1" : (pageNumber.Value * pageSize + 1).ToString());
            // n
            parms.Add("n", pageSize.ToString());

            var url = ServiceUrl;
            var result = HttpRequestUtility.MakeRequest(url, parms);

            // Namespaces are removed so the unqualified Element lookups below match.
            var snoothResponse = Utils.RemoveNamespace(XDocument.Parse(result));

            var wines = snoothResponse.Element("snooth");
            var meta = wines.Element("meta");

            // int.Parse throws if returned or results is missing or is not a number.
            int numReturned = int.Parse(meta.Element("returned").Value);
            int numAvailable = int.Parse(meta.Element("results").Value);
            int pg = pageNumber ?? 1;

            var snoothWines = wines.Element("wines")
                .Elements("wine")
                .Select(x => new SnoothSummary(x));

            // ToArray runs the lazy Select, building every summary before the result is returned.
            return new WineSearchResult(snoothWines.ToArray(), pg, numReturned, numAvailable);
        }

        public IWine DownloadWine(object wineSummary)
        {
            // The argument must be a SnoothSummary, as FindWines returns; anything else makes this
            // null and the initializer below throws.
            var serviceWine = wineSummary as SnoothSummary;

            var wine = new WineBase
            {
                WineID = serviceWine.ID,
                Name = serviceWine.Name,
                BottleCost = serviceWine.BottleCost,
                Notes = serviceWine.Description,
                Url = serviceWine.Url,
                Vintage = serviceWine.Vintage,
                Region = serviceWine.Region,
                Suppliers = serviceWine.Suppliers,
                Rating = serviceWine.Rating,
                IsRated = serviceWine.IsRated,
            };

            foreach (var type in serviceWine.CategoryNames)
                wine.Categories.Add(new AssignedRecipeCategoryBase { Name = type });

            // 
            // Add the labels
            // 
            foreach (var labelUrl in serviceWine.Labels)
            {
                // Each label URL is passed to SnapshotBLL under the wine's ID, and the returned
                // image is flagged as a bottle label.
                IItemImage img = SnapshotBLL.AddSnapshotFromURL(wine.WineID, labelUrl.Url, labelUrl.Name);
                var wineImage = new WineImageBase(img) { IsBottleLabel = true };
                wine.Images.Add(wineImage);
            }

            return wine;
        }

        #endregion
    }
}
