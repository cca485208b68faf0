/*
 * Searches the GeoNames place-name web service (searchJSON) for places matching a term, one page
 * at a time, for the map's location search. The answer is {"totalResultsCount": n, "geonames":
 * [place, ...]}, or {"status": {"message": ..., "value": n}} on an error, which becomes a
 * PelteDexException. Pages count from 0, as the window asks for them.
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
    public class GeoNamesSearch : ILocationServiceProvider
    {
        private const string Username = "YOUR_GEONAMES_USERNAME";

        #region ILocationServiceProvider Implementation

        public string Name { get { return "GeoNames"; } }
        public string Image { get { return null; } }
        public string LargeBanner { get { return null; } }
        public string LinkUrl { get { return "http://www.geonames.org"; } }

        public ILocationSearchResult FindLocation(string searchExpression, int pageNumber, int maxResults)
        {
            var parms = new Dictionary<string, string>
            {
                { "q", searchExpression },
                { "startRow", (pageNumber * maxResults).ToString(CultureInfo.InvariantCulture) },
                { "maxRows", maxResults.ToString(CultureInfo.InvariantCulture) },
                { "username", Username }
            };
            string json = HttpRequestUtility.MakeRequest(ServiceConfigurationManager.GeoNamesServiceUrl + "/searchJSON", parms);

            XElement response;
            using (XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max))
                response = XElement.Load(reader);

            if (response.Element("status") != null)
                throw new PelteDexException(string.Format("GeoNames: {0}", response.Element("status").Element("message").Value));

            List<IMapLocation> locations = response.Element("geonames").Elements("item")
                .Select(x => (IMapLocation)new GeoName(x)).ToList();

            return new GeoNameSearchResult(int.Parse(response.Element("totalResultsCount").Value), locations, pageNumber, maxResults);
        }

        #endregion

        public override string ToString()
        {
            return Name;
        }
    }
}
