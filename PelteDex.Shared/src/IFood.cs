/*
 * Minimal food contract: an id, a name and a copy method.
 */
namespace PelteDex.Shared
{
    public interface IFood
    {
        string FoodID { get; set; }
        string Name { get; set; }

        IFood Clone();
    }

}
