/*
 * Describes one slot in a cellar layout, with position, rotation and size, that can hold a bottle
 * type and a wine, be ordered against other cells and be copied.
 */
using System;

namespace PelteDex.Shared
{
    public interface ICellarCell : IDbItem, IComparable<ICellarCell>, IComparable
    {
        String CellID { get; set; }
        String LayoutID { get; set; }
        Double X { get; set; }
        Double Y { get; set; }
        Double Rotation { get; set; }
        Double Width { get; set; }
        Double Height { get; set; }

        IWineBottle BottleType { get; set; }
        IWine Contents { get; set; }

        ICellarCell Clone();
    }
}
