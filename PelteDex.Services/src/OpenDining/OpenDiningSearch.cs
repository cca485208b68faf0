/*
 * Searches the OpenDining restaurant API for restaurants matching a term near a latitude and
 * longitude, one page at a time, and fetches one restaurant by its id. The API answers JSON:
 * a search gives {"results": [restaurant, ...], "facets": [string, ...], "count": total}, read
 * into a RestaurantSearchResult; a restaurant gives the restaurant object. The JSON is read
 * through JsonReaderWriterFactory's XML view of it. Pages count from 1, as in the window.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using Galrador;

using PelteDex.Shared;

namespace PelteDex.Services
{
    public class OpenDiningSearch : IRestaurantServiceProvider
    {
        private const string ApiKey = "YOUR_OPENDINING_API_KEY";

        #region IRestaurantServiceProvider Implementation

        public string Name { get { return "OpenDining"; } }
        public string Image { get { return null; } }
        public string LargeBanner { get { return null; } }
        public string LinkUrl { get { return "http://www.opendining.net"; } }

        public List<ILocation> SearchRestaurants(string searchTerm, double? lat, double? longitude, int pageNumber, int limit)
        {
            var parms = new Dictionary<string, string> { { "key", ApiKey }, { "q", searchTerm } };
            if (lat.HasValue && longitude.HasValue)
            {
                parms.Add("lat", lat.Value.ToString(CultureInfo.InvariantCulture));
                parms.Add("lng", longitude.Value.ToString(CultureInfo.InvariantCulture));
            }
            parms.Add("offset", (System.Math.Max(pageNumber - 1, 0) * limit).ToString(CultureInfo.InvariantCulture));
            parms.Add("limit", limit.ToString(CultureInfo.InvariantCulture));

            XElement response = ReadJson(HttpRequestUtility.MakeRequest(ServiceConfigurationManager.OpenDiningServiceUrl + "/restaurants", parms));
            var result = new RestaurantSearchResult
            {
                Results = response.Element("results").Elements("item").Select(x => new OpenDiningRestaurant(x)).ToArray(),
                Facets = (response.Element("facets") ?? new XElement("facets")).Elements("item").Select(x => x.Value).ToList(),
                Count = double.Parse(response.Element("count").Value, CultureInfo.InvariantCulture)
            };

            return result.Results.Cast<ILocation>().ToList();
        }

        public ILocation FindRestaurantDetails(string restaurantId)
        {
            string url = string.Format("{0}/restaurants/{1}", ServiceConfigurationManager.OpenDiningServiceUrl, HtmlUtils.UrlEncode(restaurantId));
            return new OpenDiningRestaurant(ReadJson(HttpRequestUtility.MakeRequest(url, new Dictionary<string, string> { { "key", ApiKey } })));
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The JSON answer as XML (an object's members become elements, an array's items "item"
        /// elements); an "error" member becomes a PelteDexException with its text.
        /// </summary>
        private static XElement ReadJson(string json)
        {
            XElement root;
            using (XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max))
                root = XElement.Load(reader);

            if (root.Element("error") != null)
                throw new PelteDexException(string.Format("OpenDining: {0}", root.Element("error").Value));

            return root;
        }
    }
}
