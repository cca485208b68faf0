/*
 * Searches the FatSecret REST API (one endpoint, server.api, whose method parameter names the call)
 * for recipes and turns a chosen one into a local recipe. Every request is signed with OAuth 1.0
 * (HMAC-SHA1) by the application's consumer key and secret and, once the window has them, the
 * profile's AuthToken and AuthSecret; GenerateAuthSecret makes that profile (profile.create).
 * Answers are XML in the API's namespace, which is stripped before reading; an error element
 * becomes a PelteDexException with its message. Pages count from 0, as in the API.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

using Galrador;
using Utils = Galrador.Utils;

using PelteDex.Shared;

namespace PelteDex.Services.FatSecret
{
    public class FatSecretSearch : IRecipeServiceProvider
    {
        private const string ConsumerKey = "YOUR_FATSECRET_CONSUMER_KEY";
        private const string ConsumerSecret = "YOUR_FATSECRET_CONSUMER_SECRET";
        private const int _defaultMaxResults = 20;

        public string AuthToken { get; set; }
        public string AuthSecret { get; set; }

        #region IRecipeServiceProvider Implementation

        public string Name { get { return "FatSecret"; } }
        public string Image { get { return null; } }
        public string LargeBanner { get { return null; } }
        public string LinkUrl { get { return "http://www.fatsecret.com"; } }

        public SearchResult FindRecipes(string searchExpression, int? pageNumber, int? maxResults)
        {
            var response = Call("recipes.search", new Dictionary<string, string>
            {
                { "search_expression", searchExpression },
                { "page_number", pageNumber.GetValueOrDefault().ToString(CultureInfo.InvariantCulture) },
                { "max_results", maxResults.GetValueOrDefault(_defaultMaxResults).ToString(CultureInfo.InvariantCulture) }
            });

            var recipes = response.Elements("recipe").Select(x => new FatSecretRecipeSummary(x));

            return new SearchResult(recipes.ToArray(),
                int.Parse(response.Element("page_number").Value),
                int.Parse(response.Element("max_results").Value),
                int.Parse(response.Element("total_results").Value));
        }

        public IRecipe DownloadRecipe(object recipeId)
        {
            var response = Call("recipe.get", new Dictionary<string, string> { { "recipe_id", Convert.ToString(recipeId) } });

            // The recipe keeps FatSecret's id, so a second download of it is found as the same recipe.
            var recipe = new RecipeBase
            {
                ID = response.Element("recipe_id").Value,
                Name = response.Element("recipe_name").Value,
                Description = Value(response, "recipe_description"),
                Url = Value(response, "recipe_url"),
                PrepTime = Minutes(response, "preparation_time_min") + Minutes(response, "cooking_time_min"),
                IngredientSorting = IngredientSortingOptions.SortOrder
            };

            double servings;
            if (double.TryParse(Value(response, "number_of_servings"), NumberStyles.Float, CultureInfo.InvariantCulture, out servings) && servings > 0)
                recipe.Servings = servings;

            int rating;
            if (int.TryParse(Value(response, "rating"), out rating) && rating > 0)
            {
                recipe.Rating = rating;
                recipe.IsRated = true;
            }

            // the ingredients go into the recipe's main section
            IRecipeSection section = recipe.Sections[0];
            section.RecipeID = recipe.ID;
            int sortOrder = 0;
            foreach (var x in (response.Element("ingredients") ?? new XElement("ingredients")).Elements("ingredient"))
            {
                double quantity;
                double.TryParse(Value(x, "number_of_units"), NumberStyles.Float, CultureInfo.InvariantCulture, out quantity);
                section.Ingredients.Add(new IngredientBase(recipe.ID, Value(x, "food_name"), Value(x, "measurement_description"),
                    string.Empty, quantity, sortOrder++, section.SectionID));
            }

            var directions = (response.Element("directions") ?? new XElement("directions")).Elements("direction")
                .OrderBy(x => int.Parse(Value(x, "direction_number")))
                .Select(x => Value(x, "direction_description"));
            recipe.Directions = string.Join("\n\n", directions.ToArray());

            return recipe;
        }

        #endregion

        /// <summary>
        /// Makes a FatSecret profile for this installation; its token and secret sign the later calls.
        /// </summary>
        /// <returns>Key is the auth token, Value the auth secret</returns>
        public KeyValuePair<string, string> GenerateAuthSecret()
        {
            var response = Call("profile.create", new Dictionary<string, string>());
            return new KeyValuePair<string, string>(response.Element("auth_token").Value, response.Element("auth_secret").Value);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Calls one API method and returns the root of its answer, namespaces removed.
        /// </summary>
        private XElement Call(string method, IDictionary<string, string> parameters)
        {
            string url = ServiceConfigurationManager.FatSecretEndpoint;
            var parms = new SortedDictionary<string, string>(parameters, StringComparer.Ordinal)
            {
                { "method", method },
                { "format", "xml" },
                { "oauth_consumer_key", ConsumerKey },
                { "oauth_nonce", Guid.NewGuid().ToString("N") },
                { "oauth_signature_method", "HMAC-SHA1" },
                { "oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString(CultureInfo.InvariantCulture) },
                { "oauth_version", "1.0" }
            };
            if (!string.IsNullOrEmpty(AuthToken))
                parms.Add("oauth_token", AuthToken);

            // OAuth 1.0: the signature base string is the method, the address and the sorted,
            // encoded parameters; the key is the consumer secret and the token secret
            string normalized = string.Join("&", parms.Select(p => Encode(p.Key) + "=" + Encode(p.Value)).ToArray());
            string baseString = "GET&" + Encode(url) + "&" + Encode(normalized);
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(ConsumerSecret) + "&" + Encode(AuthSecret ?? string.Empty))))
                parms.Add("oauth_signature", Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString))));

            string result = HttpRequestUtility.MakeRequest(url, parms);
            XElement response = Utils.RemoveNamespace(XDocument.Parse(result)).Root;
            if (response.Name == "error")
                throw new PelteDexException(string.Format("FatSecret: {0}", Value(response, "message")));

            return response;
        }

        private static string Encode(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        private static string Value(XElement element, string name)
        {
            return (element.Element(name) ?? new XElement(name)).Value;
        }

        private static int Minutes(XElement element, string name)
        {
            int minutes;
            return int.TryParse(Value(element, name), out minutes) ? minutes : 0;
        }
    }
}
