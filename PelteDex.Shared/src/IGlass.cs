/*
 * Contract for a drinking glass record with id, name, description, image name and a copy method.
 */
namespace PelteDex.Shared
{
    public interface IGlass : IDbItem
    {
        string GlassID { get; set; }
        string Name { get; set; }
        string Description { get; set; }
        string ImageName { get; set; }

        IGlass Clone();
    }
}
