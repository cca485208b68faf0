/*
 * Two USDA search methods for a caller to pick from.
 */
namespace PelteDex.Services.Nutrition.USDA
{
    public enum UsdaSearchMethod
    {
        /// <summary>
        /// Value 0, so an unset field defaults to this.
        /// </summary>
        LocalDB,
        Service
    }
}
