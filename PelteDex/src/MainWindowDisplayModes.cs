/*
 * The lists the main window shows, one tab each; the quick search bar sets up its fields and
 * providers for the current one.
 */
namespace PelteDex
{
    public enum MainWindowDisplayModes
    {
        Recipes,
        Wines,
        Cocktails
    }

    /// <summary>
    /// The recipe fields the quick search bar can search.
    /// </summary>
    public enum RecipeSearchFields
    {
        All,
        Name,
        Author,
        Ingredients
    }

    /// <summary>
    /// The wine fields the quick search bar can search.
    /// </summary>
    public enum WineSearchFields
    {
        All,
        Name,
        Notes,
        HowToServe
    }
}
