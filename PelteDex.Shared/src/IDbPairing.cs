/*
 * Contract for one pairing row: an item id, a name, a row index and a read-only pairing type.
 */
namespace PelteDex.Shared
{
    public interface IDbPairing
    {
        int RowIndex { get; set; }
        string ItemID { get; set; }
        string Name { get; set; }
        PairingTypes ItemType { get; }

        IDbPairing Clone();
    }
}
