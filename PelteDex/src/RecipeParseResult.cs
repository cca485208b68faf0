/*
 * What a recipe parser gives back: the recipes it read and the categories it met that the database
 * doesn't hold yet, each with a tick the import window shows so the user can choose what to keep.
 */
using System.Collections.Generic;
using PelteDex.Shared;

namespace PelteDex.Parsers
{
    public class RecipeParseResult
    {
        public List<SelectableRecipe> Recipes { get; set; }
        public List<SelectableCategory> Categories { get; set; }

        public RecipeParseResult()
        {
            Recipes = new List<SelectableRecipe>();
            Categories = new List<SelectableCategory>();
        }
    }
}

namespace PelteDex
{
    /// <summary>
    /// Reads the recipes of one file's contents.
    /// </summary>
    public interface IRecipeParser
    {
        Parsers.RecipeParseResult ParseRecipes(string contents);
    }

    /// <summary>
    /// A parsed recipe the user can choose to import; chosen by default.
    /// </summary>
    public class SelectableRecipe : ObservableRecipe
    {
        public bool IsSelected { get; set; }

        public SelectableRecipe(IRecipe recipe) : base(recipe)
        {
            IsSelected = true;
        }
    }

    /// <summary>
    /// A newly found category the user can choose to import; chosen by default.
    /// </summary>
    public class SelectableCategory : ObservableRecipeCategory
    {
        public bool IsSelected { get; set; }

        public SelectableCategory(IRecipeCategory category) : base(category)
        {
            IsSelected = true;
        }
    }
}
