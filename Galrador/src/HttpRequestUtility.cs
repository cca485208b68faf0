using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Galrador
{
    /// <summary>
    /// Sends simple GET and POST requests and returns the response text.
    /// </summary>
    public class HttpRequestUtility
    {
        public enum RequestType
        {
            GET,
            POST
        }

        private static readonly Regex RgxIPAddress = new Regex(@"\b\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}\b");

        /// <summary>
        /// The page GetExternalIP reads this machine's public address from. Any page that holds the address as text will do.
        /// </summary>
        public static string ExternalIPServiceUrl = "http://checkip.dyndns.org/";

        /// <summary>
        /// Sends a GET request with the given parameters added to the URL's query string, their values URL encoded.
        /// </summary>
        /// <returns>The response text.</returns>
        public static string MakeRequest(string url, IEnumerable<KeyValuePair<string, string>> parameters)
        {
            return MakeRequest(url, parameters, RequestType.GET);
        }

        /// <summary>
        /// Sends a GET or POST request with the given parameters, their values URL encoded.
        /// </summary>
        /// <returns>The response text.</returns>
        public static string MakeRequest(string url, IEnumerable<KeyValuePair<string, string>> parameters, RequestType type)
        {
            return MakeRequest(url, parameters, type, true);
        }

        /// <summary>
        /// Sends a GET or POST request. GET adds the parameters to the URL's query string, POST sends them as form data.
        /// </summary>
        /// <param name="url">The address to request. For GET it may already hold a query string.</param>
        /// <param name="parameters">The names and values to send.</param>
        /// <param name="type">GET or POST.</param>
        /// <param name="urlEncode">Whether to URL encode the names and values.</param>
        /// <returns>The response text.</returns>
        public static string MakeRequest(string url, IEnumerable<KeyValuePair<string, string>> parameters, RequestType type, bool urlEncode)
        {
            string data = string.Join("&", parameters.Select(p => urlEncode
                ? HtmlUtils.UrlEncode(p.Key) + "=" + HtmlUtils.UrlEncode(p.Value ?? string.Empty)
                : p.Key + "=" + p.Value).ToArray());

            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;

                if (type == RequestType.POST)
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    return client.UploadString(url, data);
                }

                // a URL with a query string of its own gets the parameters after it
                if (data.Length > 0)
                    url += !url.Contains("?") ? "?" + data : url.EndsWith("?") || url.EndsWith("&") ? data : "&" + data;

                return client.DownloadString(url);
            }
        }

        /// <summary>
        /// Sends a GET request to url followed by queryString, which is added as given (such as "?app=x&amp;version=1").
        /// </summary>
        /// <returns>The response text.</returns>
        public static string MakeGetRequest(string url, string queryString)
        {
            using (var client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                return client.DownloadString(url + queryString);
            }
        }

        /// <summary>
        /// Finds this machine's public IP address by asking the page at ExternalIPServiceUrl.
        /// </summary>
        /// <returns>The first IPv4 address in that page.</returns>
        /// <exception cref="WebException">The page could not be had or holds no address.</exception>
        public static string GetExternalIP()
        {
            string page = MakeGetRequest(ExternalIPServiceUrl, string.Empty);
            Match match = RgxIPAddress.Match(page);
            if (!match.Success)
                throw new WebException(string.Format("{0} gave no IP address", ExternalIPServiceUrl));

            return match.Value;
        }
    }
}
