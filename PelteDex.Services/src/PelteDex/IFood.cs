namespace PelteDex
{
    /// <summary>
    /// Minimum contract for a food; Clone returns IFood so each implementation copies its own
    /// fields.
    /// </summary>
    public interface IFood
    {
        string Name { get; set; }

        IFood Clone();
    }
}
