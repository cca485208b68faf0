/*
 * Extends the shared provider contract with paged recipe search and single-recipe download by an
 * untyped ID.
 */
using System;

namespace PelteDex.Shared
{
    public interface IRecipeServiceProvider : IServiceProvider
    {
        SearchResult FindRecipes( String searchExpression, Int32? pageNumber, Int32? maxResults );

        IRecipe DownloadRecipe( Object recipeId );
    }
}
