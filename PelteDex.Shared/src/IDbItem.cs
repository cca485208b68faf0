namespace PelteDex.Shared
{
    /// <summary>
    /// An item stored in a database table, known there by its row index.
    /// </summary>
    public interface IDbItem
    {
        int RowIndex { get; set; }
    }
}
