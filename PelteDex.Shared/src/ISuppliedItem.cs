/*
 * Common base for the items that ISupplier.SuppliedItems can hold, which IRecipe and IWine extend.
 * It carries an ID, a read-only pairing type, a name and an icon.
 */
using System;

namespace PelteDex.Shared
{
    public interface ISuppliedItem : IDbItem
    {
        String ItemID
        {
            get;
            set;
        }

        PairingTypes ItemType
        {
            get;
        }

        String Name
        {
            get;
            set;
        }

        String Icon
        {
            get;
            set;
        }
    }
}
