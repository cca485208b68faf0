/*
 * Exposes a settable path setting for a USDA nutrition database.
 */
namespace PelteDex.Services
{
    public interface IServiceConfiguration
    {
        string USDANutritionDatabasePath { get; set; }
    }
}
