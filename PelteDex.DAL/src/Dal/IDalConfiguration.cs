/*
 * Contract for data-access settings, exposing one readable and writable file path.
 */
namespace PelteDex.DAL
{
    public interface IDalConfiguration
    {
        string FilePath { get; set; }

    }
}
