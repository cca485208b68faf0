using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
    /// <summary>
    /// A recipe or wine the user has marked as a favorite.
    /// </summary>
    public class FavoriteItem
    {
        public int FavoriteID { get; set; }

        public string ItemID { get; set; }

        public PairingTypes ItemType { get; set; }

        public FavoriteItem(string itemId, PairingTypes itemType)
        {
            FavoriteID = -1;
            ItemID = itemId;
            ItemType = itemType;
        }

        public override string ToString()
        {
            return String.Format("{0} {1}", ItemType, ItemID);
        }
    }

    /// <summary>
    /// Orders favorites by item type, then by item ID.
    /// </summary>
    public class FavoriteComparer : IComparer<FavoriteItem>
    {
        public int Compare(FavoriteItem x, FavoriteItem y)
        {
            if (x != null && y != null) {
                int result = x.ItemType.CompareTo(y.ItemType);
                if (result != 0) {
                    return result;
                }
                return string.Compare(x.ItemID, y.ItemID, StringComparison.Ordinal);
            }
            if (x == null) {
                return y == null ? 0 : 1;
            }
            return -1;
        }
    }
}
