/*
 * The recipe share web service at Settings.ShareUrl (RecipeService.asmx), which the program reaches
 * through its generated proxy PelteDex.PelteDexDownload.RecipeService. SOAP 1.1, document/literal,
 * wrapped; namespace http://recipes.example/, SOAPAction "http://recipes.example/OPERATION". The
 * contract, each operation's request and response elements, is written down in
 * notes/share-service-contract.md:
 *   PutRecipe(recipe: the recipe element, snapshots: base64Binary*) -> results (result: recipeid, name, status, url, message)
 *   GetRecipeCount() -> int
 *   GetRecipes(count: int) -> peltedex (recipes of recipe summaries, cats)
 *   FindRecipes(searchTerm: string, searchMode: int 0 starts with / 1 ends with / 2 contains, maxResults: int) -> peltedex
 *   GetRecipe(id: string) -> recipe (the full recipe element) or error
 * A payload element (results, peltedex, recipe, error) stands directly in the OPERATIONResponse element,
 * in no namespace. Shared recipes are kept while the stand-in runs; /recipe/ID is a shared recipe's page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace PelteDex.StandInServer
{
    /// <summary>
    /// Keeps shared recipes in memory for the life of the handler, answers the recipe service's
    /// SOAP operations and serves GET /recipe/ID pages. Handle parses the first Body element, runs
    /// the operation under a lock on the recipes dictionary and wraps the payload in an
    /// OPERATIONResponse element. An unknown operation gets a SOAP fault with status 500. PutRecipe
    /// strips namespaces from each sent recipe and stores it by id with the request's snapshots,
    /// replacing any earlier entry. GetRecipes takes a random selection, and FindRecipes matches
    /// lower-cased names by start, end or containment and sorts them by name. Both return summaries
    /// plus the distinct category names joined by commas. GetRecipe returns a copy with an empty
    /// snapshots element in place of the stored one.
    /// </summary>
    public class RecipeShareHandler : IHostHandler
    {
        private static readonly XNamespace Ns = "http://recipes.example/";
        private static readonly XNamespace SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string RecipePage = "/recipe/";

        private readonly Dictionary<string, SharedRecipe> recipes = new Dictionary<string, SharedRecipe>();
        private readonly Random random = new Random();

        private class SharedRecipe
        {
            public XElement Recipe;
            public List<byte[]> Snapshots;
        }

        public bool Handle(HttpListenerContext context)
        {
            if (context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath.StartsWith(RecipePage))
                return Page(context, context.Request.Url.AbsolutePath.Substring(RecipePage.Length).Trim('/'));

            string action = (context.Request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
            if (context.Request.HttpMethod != "POST" || !action.StartsWith(Ns.NamespaceName))
                return false;

            XElement request = XDocument.Parse(StandInServer.ReadBody(context.Request)).Root
                .Element(SoapNs + "Body").Elements().First();
            object payload;
            lock (recipes)
            {
                switch (request.Name.LocalName)
                {
                    case "PutRecipe":
                        payload = PutRecipe(context, request);
                        break;
                    case "GetRecipeCount":
                        payload = new XElement(Ns + "GetRecipeCountResult", recipes.Count);
                        break;
                    case "GetRecipes":
                        int count = Int(request, "count");
                        payload = Summaries(recipes.Values.OrderBy(r => random.Next()).Take(count));
                        break;
                    case "FindRecipes":
                        payload = FindRecipes(Parameter(request, "searchTerm"), Int(request, "searchMode"), Int(request, "maxResults"));
                        break;
                    case "GetRecipe":
                        payload = GetRecipe(Parameter(request, "id"));
                        break;
                    default:
                        Fault(context, "The recipe service does not offer " + request.Name.LocalName);
                        return true;
                }
            }

            var envelope = new XElement(SoapNs + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", SoapNs),
                new XElement(SoapNs + "Body", new XElement(Ns + (request.Name.LocalName + "Response"), payload)));
            StandInServer.Write(context, 200, "text/xml", new XDeclaration("1.0", "utf-8", null) + "\n" + envelope);
            return true;
        }

        /// <summary>
        /// Keeps each recipe sent (a recipe sent again under its id replaces the old one) and answers one
        /// result a recipe.
        /// </summary>
        private XElement PutRecipe(HttpListenerContext context, XElement request)
        {
            XElement parameter = request.Element(Ns + "recipe") ?? request.Element("recipe");
            if (parameter == null)
                return new XElement("error", "No recipe was sent");

            // the parameter holds the recipe element, or several in one container, or is the recipe itself
            XElement inner = parameter.Elements().FirstOrDefault();
            IEnumerable<XElement> sent = inner == null || inner.Name.LocalName != "recipe" && inner.Element("recipe") == null
                ? new[] { parameter }
                : inner.Name.LocalName == "recipe" ? parameter.Elements() : inner.Elements();

            var snapshots = (request.Element(Ns + "snapshots") ?? new XElement("snapshots")).Elements()
                .Select(s => Convert.FromBase64String(s.Value)).ToList();

            return new XElement("results", sent.Select(r =>
            {
                XElement recipe = NoNamespace(r);
                string id = (string)recipe.Element("id") ?? string.Empty;
                string name = WebUtility.HtmlDecode((string)recipe.Element("name") ?? string.Empty);
                if (id.Length == 0 || name.Trim().Length == 0)
                    return Result(id, name, "Failure", string.Empty, "A shared recipe needs an id and a name");

                bool replaced = recipes.ContainsKey(id);
                recipes[id] = new SharedRecipe { Recipe = recipe, Snapshots = snapshots };
                return Result(id, name, "Success", WineData.HostOf(context) + RecipePage + id,
                    string.Format("{0} with {1} snapshot(s)", replaced ? "Updated" : "Shared", snapshots.Count));
            }));
        }

        private XElement FindRecipes(string term, int mode, int max)
        {
            string lower = (term ?? string.Empty).Trim().ToLowerInvariant();
            Func<string, bool> matches = mode == 0 ? (Func<string, bool>)(n => n.StartsWith(lower))
                : mode == 1 ? (Func<string, bool>)(n => n.EndsWith(lower))
                : n => n.Contains(lower);

            return Summaries(recipes.Values
                .Where(r => matches(Name(r.Recipe).ToLowerInvariant()))
                .OrderBy(r => Name(r.Recipe))
                .Take(max));
        }

        /// <summary>
        /// The full recipe, without its snapshots element's entries: the pictures stay with the service.
        /// </summary>
        private XElement GetRecipe(string id)
        {
            SharedRecipe shared;
            if (id == null || !recipes.TryGetValue(id, out shared))
                return new XElement("error", "No shared recipe " + id);

            var recipe = new XElement(shared.Recipe);
            recipe.SetElementValue("snapshots", null);
            recipe.Add(new XElement("snapshots"));
            return recipe;
        }

        private static XElement Summaries(IEnumerable<SharedRecipe> found)
        {
            var list = found.ToList();
            var categories = list.SelectMany(r => (r.Recipe.Element("categories") ?? new XElement("categories")).Elements("category"))
                .Select(c => WebUtility.HtmlDecode((string)c.Element("name"))).Where(n => !string.IsNullOrEmpty(n)).Distinct();

            return new XElement("peltedex",
                new XElement("recipes", list.Select(r => new XElement("recipe",
                    r.Recipe.Element("id"),
                    r.Recipe.Element("name"),
                    r.Recipe.Element("icon") ?? new XElement("icon"),
                    r.Recipe.Element("user") ?? new XElement("user"),
                    r.Recipe.Element("categories") ?? new XElement("categories")))),
                new XElement("cats", string.Join(",", categories.ToArray())));
        }

        private bool Page(HttpListenerContext context, string id)
        {
            SharedRecipe shared;
            lock (recipes)
                if (!recipes.TryGetValue(id, out shared))
                    return false;

            var html = new XElement("html", new XElement("body",
                new XElement("h1", Name(shared.Recipe)),
                new XElement("p", WebUtility.HtmlDecode((string)shared.Recipe.Element("description") ?? string.Empty)),
                new XElement("pre", WebUtility.HtmlDecode((string)shared.Recipe.Element("directions") ?? string.Empty))));
            StandInServer.Write(context, 200, "text/html", html.ToString());
            return true;
        }

        private static XElement Result(string id, string name, string status, string url, string message)
        {
            return new XElement("result",
                new XElement("recipeid", id),
                new XElement("name", WebUtility.HtmlEncode(name)),
                new XElement("status", status),
                new XElement("url", url),
                new XElement("message", WebUtility.HtmlEncode(message)));
        }

        private static string Name(XElement recipe)
        {
            return WebUtility.HtmlDecode((string)recipe.Element("name") ?? string.Empty);
        }

        private static XElement NoNamespace(XElement element)
        {
            return new XElement(element.Name.LocalName,
                element.Attributes().Where(a => !a.IsNamespaceDeclaration),
                element.Nodes().Select(n => n is XElement ? NoNamespace((XElement)n) : n));
        }

        private static string Parameter(XElement request, string name)
        {
            return (string)(request.Element(Ns + name) ?? request.Element(name));
        }

        private static int Int(XElement request, string name)
        {
            int value;
            return int.TryParse(Parameter(request, name), out value) ? value : 0;
        }

        private static void Fault(HttpListenerContext context, string message)
        {
            var fault = new XElement(SoapNs + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", SoapNs),
                new XElement(SoapNs + "Body",
                    new XElement(SoapNs + "Fault",
                        new XElement("faultcode", "soap:Client"),
                        new XElement("faultstring", message))));
            StandInServer.Write(context, 500, "text/xml", fault.ToString());
        }
    }
}
