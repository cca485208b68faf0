/*
 * Defines a named food that can produce an independent copy of itself.
 */
namespace PelteDex.Shared.Nutrition
{
    public interface IFood
    {
        string Name { get; set; }

        IFood Clone();
    }
}
