namespace PelteDex.Shared
{
    public enum SearchProviders
    {
        FatSecret,
        RecipeLocal,
        WineLocal,
        WineCom,
        Snooth
    }
}
