namespace PelteDex.Services.Nutrition.USDA
{
    public enum UsdaSearchMethod
    {
        Database,
        WebService
    }
}
