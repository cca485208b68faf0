/*
 * Searches the retailer's catalogue web service and turns the XML reply into one page of wine
 * summaries, then copies a chosen summary into a local wine record. FindWines turns the page
 * number and page size into offset and size query values, and reads the Products block of the
 * reply. DownloadWine needs a summary that implements IServiceWine and saves each of its labels
 * through SnapshotBLL under the summary's ID. The service URLs are filled in from one template in
 * static fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Galrador;
using Utils = Galrador.Utils;

using PelteDex.Shared;
using PelteDex.Core;

namespace PelteDex.Services.WineCom
{
    public class WineComSearch : IWineServiceProvider
    {
        private const string ApiKey = "YOUR_WINECOM_API_KEY";
        private const int _defaultMaxResults = 40;

        #region Implementation of IWineServiceProvider

        public string Name { get { return "Wine.Com"; } }
        public string Image { get { return @"pack://application:,,,/PelteDex.Services;component/WineCom/winecom.gif"; } }
        public string LargeBanner { get { return @"pack://application:,,,/PelteDex.Services;component/WineCom/winecom.gif"; } }

        public string LinkUrl { get { return "http://www.wine.com"; } }

        public WineSearchResult FindWines(string searchExpression, int? pageNumber, int? maxResults)
        {
            Dictionary<string, string> searchCriteria = new Dictionary<string, string>();
            searchCriteria.Add("search", searchExpression);
            // The offset is the page number times the page size, so page 2 with no maxResults
            // gives 2 × 40 = 80, and no page number gives 0.
            int pageSize = Math.Min(maxResults.GetValueOrDefault(_defaultMaxResults), _defaultMaxResults);
            searchCriteria.Add("offset", pageNumber.HasValue ? (pageNumber.Value * pageSize).ToString() : "0");
            // The size is maxResults only when it is below 40, so a request for 100 still sends
            // 40.
            searchCriteria.Add("size", pageSize.ToString());

            var s = Galrador.HttpRequestUtility.MakeRequest(CatalogUrl, searchCriteria);
            // The i:nil="true" markers are cut out of the raw text before it is parsed.
            XDocument doc = Utils.RemoveNamespace(XDocument.Parse(s.Replace("i:nil=\"true\"", String.Empty)));
            var results = doc.Element("Catalog");

            int offset = int.Parse(results.Element("Products").Element("Offset").Value);
            int numResults = int.Parse(results.Element("Products").Element("Total").Value);
            // The page is worked out again from the offset the service returns, so an offset of 80
            // at 40 per page gives page 2.
            int currentPage = offset / pageSize;
            int perPage = pageSize;

            // create Wine Objects
            var wines = from x in results.Element("Products").Element("List").Elements("Product")
                        select new WineComWine(x);

            return new WineSearchResult(wines.ToArray(), currentPage, perPage, numResults);
        }

        public IWine DownloadWine(object wineSummary)
        {
            // The argument must implement IServiceWine, or s is null and the first member read
            // throws.
            var s = wineSummary as IServiceWine;
            var wine = new WineBase()
            {
                WineID = s.ID,
                Name = s.Name,
                BottleCost = s.BottleCost,
                Notes = s.Description,
                Url = s.Url,
                Vintage = s.Vintage,
                Region = s.Region,
                Suppliers = s.Suppliers
            };

            foreach (string category in s.CategoryNames)
                wine.Categories.Add(new AssignedRecipeCategoryBase() { Name = category });

            foreach( OnlineWineLabel img in s.Labels )
            {
                // Each label is downloaded and stored under the wine's ID, and the images keep the
                // order of Labels.
                IItemImage image = SnapshotBLL.AddSnapshotFromURL(wine.WineID, img.Url, img.Name);
                wine.Images.Add(new WineImageBase(image) { IsBottleLabel = true });
            }
            return wine;
        }

        #endregion

        /// <summary>
        /// The doubled braces leave {0} in place for the second format, so CatalogUrl ends in
        /// xml/catalog?apikey=…&amp;. Static initializers run in text order, so this field must
        /// stay above the ones that use it.
        /// </summary>
        private static string ServiceBaseUrl = string.Format("{1}/api/beta/service.svc/xml/{{0}}?apikey={0}&", ApiKey, ServiceConfigurationManager.WineComServiceUrl);
        private static string CatalogUrl = string.Format( ServiceBaseUrl, "catalog");
        private static string CatalogMapUrl = string.Format(ServiceBaseUrl, "catalogmap");
        private static string ReferenceUrl = string.Format(ServiceBaseUrl, "reference");
    }
}
