/*
 * Each request is routed in this order: a recipe page path goes to Page, and any other path except
 * the API path is declined. API calls take their parameters from the form body on POST and from
 * the query string otherwise. The OAuth parameters and the signature method are then checked
 * before the method name picks profile creation, search or recipe lookup. All answers are built
 * from one recipe tree loaded when the handler is made.
 */
using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace PelteDex.StandInServer
{
    /// <summary>
    /// The FatSecret REST API (platform.fatsecret.com/rest/server.api?method=NAME&amp;format=xml&amp;oauth_...):
    /// every call must carry the OAuth 1.0 parameters (the signature is not checked: the stand-in does not know
    /// the application's consumer secret). profile.create makes a profile and answers its auth_token and
    /// auth_secret; recipes.search (search_expression, page_number from 0, max_results up to 50) and recipe.get
    /// (recipe_id) answer from Data/fatsecret.xml in the API's XML; /recipes/ID is the recipe's web page.
    /// Failures answer the API's error element with its code.
    /// </summary>
    public class FatSecretHandler : IHostHandler
    {
        private static readonly XNamespace Ns = "http://platform.fatsecret.com/api/1.0/";
        private const string RecipePage = "/recipes/";
        private static readonly string[] OAuthParameters = { "oauth_consumer_key", "oauth_signature_method", "oauth_timestamp", "oauth_nonce", "oauth_version", "oauth_signature" };

        /// <summary>
        /// The data file is parsed once per handler instance, so edits to it show only in a new
        /// handler.
        /// </summary>
        private readonly XElement data = XElement.Parse(StandInServer.ReadData("fatsecret.xml"));

        public bool Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            // Tested before the API path, so a page address never reaches OAuth checks; Page
            // declining an unknown id leaves the request unhandled.
            if (path.StartsWith(RecipePage))
                return Page(context, path.Substring(RecipePage.Length).Trim('/'));
            if (path != "/rest/server.api")
                return false;

            // Both sources give a NameValueCollection, so the lookups below are the same for GET
            // and POST.
            var parms = request.HttpMethod == "POST"
                ? System.Web.HttpUtility.ParseQueryString(StandInServer.ReadBody(request))
                : request.QueryString;

            // The first absent or empty name in the list's order is reported, e.g. a call lacking
            // only oauth_nonce gets code 2 naming oauth_nonce.
            string missing = OAuthParameters.FirstOrDefault(p => string.IsNullOrEmpty(parms[p]));
            if (missing != null)
                return Error(context, 2, "Missing required oauth parameter: " + missing);
            // Only the exact text HMAC-SHA1 passes; any other method, whatever its case, gets code
            // 3.
            if (parms["oauth_signature_method"] != "HMAC-SHA1")
                return Error(context, 3, "Unsupported oauth parameter: oauth_signature_method");

            switch (parms["method"])
            {
                // Token and secret are fresh 32-hex-digit GUIDs on each call and are not kept, so
                // nothing later compares them.
                case "profile.create":
                    return Answer(context, new XElement(Ns + "profile",
                        new XElement(Ns + "auth_token", Guid.NewGuid().ToString("N")),
                        new XElement(Ns + "auth_secret", Guid.NewGuid().ToString("N"))));

                case "recipes.search":
                    // Absent or non-numeric values fall back to page 0 and 20 results; range
                    // checks happen in Search.
                    return Search(context, parms["search_expression"], IntOf(parms["page_number"], 0), IntOf(parms["max_results"], 20));

                case "recipe.get":
                    // Ids are compared as exact strings against the recipe's id attribute.
                    XElement recipe = data.Elements("recipe").FirstOrDefault(r => (string)r.Attribute("id") == parms["recipe_id"]);
                    if (recipe == null)
                        return Error(context, 106, "Invalid ID: recipe_id '" + parms["recipe_id"] + "' does not exist");
                    return Answer(context, Recipe(context, recipe));

                default:
                    // An absent method parameter also lands here, giving a message with empty
                    // quotes.
                    return Error(context, 13, "Invalid method: '" + parms["method"] + "'");
            }
        }

        private bool Search(HttpListenerContext context, string term, int page, int max)
        {
            if (string.IsNullOrWhiteSpace(term))
                return Error(context, 101, "Missing required parameter: search_expression");
            // The term is checked first, so a call missing both gets code 101, not 107.
            if (max < 1 || max > 50)
                return Error(context, 107, "Value out of range: max_results");

            var found = data.Elements("recipe")
                .Where(r => StandInServer.Matches((string)r.Attribute("name") + " " + (string)r.Element("description"), term))
                .ToList();

            // total_results counts every match while only one page is listed: with 23 matches, max
            // 10 and page 2, Skip(20) leaves 3 recipes. A page past the end lists none, and a
            // negative page skips nothing, so it lists the first page.
            return Answer(context, new XElement(Ns + "recipes",
                new XElement(Ns + "max_results", max),
                new XElement(Ns + "total_results", found.Count),
                new XElement(Ns + "page_number", page),
                found.Skip(page * max).Take(max).Select(r => new XElement(Ns + "recipe",
                    new XElement(Ns + "recipe_id", (string)r.Attribute("id")),
                    new XElement(Ns + "recipe_name", (string)r.Attribute("name")),
                    new XElement(Ns + "recipe_description", (string)r.Element("description")),
                    new XElement(Ns + "recipe_url", Url(context, r))))));
        }

        /// <summary>
        /// Builds the full recipe.get element; number_of_units is parsed and printed invariantly
        /// with three decimals, so "1.5" becomes "1.500", and a recipe ingredient without a units
        /// attribute makes double.Parse throw.
        /// </summary>
        private static XElement Recipe(HttpListenerContext context, XElement r)
        {
            // The direction lambda increments this counter as the constructor enumerates the
            // directions, numbering them 1, 2, 3 in document order afresh on each call.
            int number = 0;
            return new XElement(Ns + "recipe",
                new XElement(Ns + "recipe_id", (string)r.Attribute("id")),
                new XElement(Ns + "recipe_name", (string)r.Attribute("name")),
                new XElement(Ns + "recipe_url", Url(context, r)),
                new XElement(Ns + "recipe_description", (string)r.Element("description")),
                new XElement(Ns + "number_of_servings", (string)r.Attribute("servings")),
                new XElement(Ns + "preparation_time_min", (string)r.Attribute("prep")),
                new XElement(Ns + "cooking_time_min", (string)r.Attribute("cook")),
                new XElement(Ns + "rating", (string)r.Attribute("rating")),
                new XElement(Ns + "recipe_types", new XElement(Ns + "recipe_type", (string)r.Attribute("type"))),
                new XElement(Ns + "ingredients", r.Elements("ingredient").Select(i => new XElement(Ns + "ingredient",
                    new XElement(Ns + "food_id", (string)i.Attribute("food_id")),
                    new XElement(Ns + "food_name", (string)i.Attribute("food")),
                    new XElement(Ns + "number_of_units", double.Parse((string)i.Attribute("units"), System.Globalization.CultureInfo.InvariantCulture).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture)),
                    new XElement(Ns + "measurement_description", (string)i.Attribute("measure")),
                    new XElement(Ns + "ingredient_description", i.Value)))),
                new XElement(Ns + "directions", r.Elements("direction").Select(d => new XElement(Ns + "direction",
                    new XElement(Ns + "direction_number", ++number),
                    new XElement(Ns + "direction_description", d.Value)))));
        }

        /// <summary>
        /// Gives false for an unknown id, so the request can fall through to other handlers instead
        /// of getting a 404 here.
        /// </summary>
        private bool Page(HttpListenerContext context, string id)
        {
            XElement r = data.Elements("recipe").FirstOrDefault(x => (string)x.Attribute("id") == id);
            if (r == null)
                return false;

            // Built with XElement so names and text from the data are escaped as markup.
            var html = new XElement("html", new XElement("body",
                new XElement("h1", (string)r.Attribute("name")),
                new XElement("p", (string)r.Element("description")),
                new XElement("ul", r.Elements("ingredient").Select(i => new XElement("li", i.Value))),
                new XElement("ol", r.Elements("direction").Select(d => new XElement("li", d.Value)))));
            StandInServer.Write(context, 200, "text/html", html.ToString());
            return true;
        }

        /// <summary>
        /// Gives the same address that Page serves, so a recipe_url in search or recipe.get answers
        /// leads to its page.
        /// </summary>
        private static string Url(HttpListenerContext context, XElement recipe)
        {
            return WineData.HostOf(context) + RecipePage + (string)recipe.Attribute("id");
        }

        /// <summary>
        /// Overflowing or malformed numbers also take the default.
        /// </summary>
        private static int IntOf(string value, int defaultValue)
        {
            int number;
            return int.TryParse(value, out number) ? number : defaultValue;
        }

        /// <summary>
        /// The XDeclaration renders as an XML declaration line ahead of the root, which carries the
        /// API namespace.
        /// </summary>
        private static bool Answer(HttpListenerContext context, XElement root)
        {
            StandInServer.Write(context, 200, "text/xml", new XDeclaration("1.0", "utf-8", null) + "\n" + root);
            return true;
        }

        /// <summary>
        /// Errors still go out with status 200, the code and message living only in the XML body.
        /// </summary>
        private static bool Error(HttpListenerContext context, int code, string message)
        {
            return Answer(context, new XElement(Ns + "error", new XElement(Ns + "code", code), new XElement(Ns + "message", message)));
        }
    }
}
