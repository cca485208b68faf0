using PelteDex.Core;

namespace PelteDex.Services
{
    public interface IRecipeServiceProvider
    {
        string Name { get; }
        string Image { get; }
        string LinkUrl { get; }

        /// <summary>
        /// pageNumber and maxResults may be null, leaving paging to the provider's own defaults.
        /// </summary>
        SearchResult FindRecipes(string searchExpression, int? pageNumber, int? maxResults);
        /// <summary>
        /// The recipe ID is an object, so each provider decides which key type it accepts.
        /// </summary>
        IRecipe DownloadRecipe(object recipeId);
    }

    public interface IRecipeSummary
    {
        string ID { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        string Image { get; set; }
        string URL { get; set; }
    }
}
