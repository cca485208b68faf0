/*
 * Item kinds that a pairing can refer to; ISuppliedItem.ItemType returns one of these.
 */
namespace PelteDex.Shared
{
    public enum PairingTypes
    {
        Recipe,
        Wine,
        Food
    }
}
