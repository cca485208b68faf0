/*
 * Checks three online searches (FatSecret recipes, OpenDining restaurants and GeoNames locations)
 * against the server started by the ServicesStandIn fixture. The constructor points each service's
 * static address setting at that server. xUnit builds a new instance of the test class for each
 * test, so the settings are set again before every test. The FatSecret test also stores the
 * downloaded recipe the way a saved search result is stored.
 */
using System.IO;
using System.Linq;
using PelteDex.DAL;
using PelteDex.Services;
using PelteDex.Services.FatSecret;
using PelteDex.Shared;
using Xunit;

namespace PelteDex.Tests
{
    [Collection("Services")]
    public class ServicesOnlineTests
    {
        public ServicesOnlineTests(ServicesStandIn standIn)
        {
            // FatSecret and OpenDining get a path appended to the base address; GeoNames uses the
            // base address as it is.
            ServiceConfigurationManager.FatSecretEndpoint = standIn.Server.BaseAddress + "/rest/server.api";
            ServiceConfigurationManager.OpenDiningServiceUrl = standIn.Server.BaseAddress + "/api/v1";
            ServiceConfigurationManager.GeoNamesServiceUrl = standIn.Server.BaseAddress;
        }

        [Fact]
        public void FatSecretFindsRecipesAndDownloadsOne()
        {
            var provider = new FatSecretSearch();
            // GenerateAuthSecret gives a key/value pair, used as the token and secret for the
            // calls that follow.
            var secrets = provider.GenerateAuthSecret();
            provider.AuthToken = secrets.Key;
            provider.AuthSecret = secrets.Value;

            SearchResult found = provider.FindRecipes("lemon", 1, 2);
            // This page holds a single recipe, although TotalResults counts three; its ID fetches
            // the full recipe.
            IRecipe recipe = provider.DownloadRecipe(found.Recipes.Single().ID);
            // as WinOnlineSearch.SaveRecipe: a recipe the database doesn't hold is stored
            var dal = new SqLiteDal(Path.Combine(ServicesStandIn.NewFolder(), "recipes.db3"));
            dal.CreateDatabase(false);
            // The recipe is added only if its ID isn't already stored, so saving it again adds no
            // second copy.
            if (dal.GetRecipe(recipe.ID) == null)
                dal.AddRecipes(new IRecipe[] { recipe }, null);
            IRecipe stored = dal.GetRecipe(recipe.ID);

            Assert.Equal(3, found.TotalResults);
            Assert.Equal(1, found.PageNumber);
            Assert.Equal("Lemon Drizzle Cake", recipe.Name);
            Assert.Equal(8, recipe.Servings);
            Assert.Equal(65, recipe.PrepTime);
            // The ingredient order of the download must be kept, since sequence equality compares
            // position by position.
            Assert.Equal(new[] { "Butter", "Sugar", "Egg", "Self-Raising Flour", "Lemon" }, recipe.Ingredients.Select(i => i.Name));
            Assert.Equal(225, recipe.Ingredients.First().Quantity);
            Assert.StartsWith("Cream the butter", recipe.Directions);
            Assert.Equal("Lemon Drizzle Cake", stored.Name);
            Assert.Equal(recipe.Ingredients.Select(i => i.Name), stored.Ingredients.Select(i => i.Name));
        }

        [Fact]
        public void OpenDiningFindsRestaurantsNearAPosition()
        {
            var found = new OpenDiningSearch().SearchRestaurants("italian", 51.5, -0.12, 1, 20);

            ILocation restaurant = found.Single();
            Assert.Equal("Trattoria Soho", restaurant.Name);
            Assert.Equal("W1F 0AA", restaurant.PostCode);
            Assert.Equal(51.5136, restaurant.Latitude);
        }

        [Fact]
        public void GeoNamesFindsLocationsPageByPage()
        {
            ILocationSearchResult found = new GeoNamesSearch().FindLocation("london", 1, 2);

            Assert.Equal(4, found.TotalResults);
            // Page 1 holds two of the four matches, in the order the service gives them.
            Assert.Equal(new[] { "London", "City of London" }, found.Locations.Select(l => l.Name));
            Assert.Equal("United States", found.Locations[0].CountryName);
        }
    }
}
