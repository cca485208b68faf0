/*
 * A cellar cell that also carries its row, column and location, and can be ordered against other
 * located cells.
 */
using System;

namespace PelteDex.Shared
{
    public interface ILocatedCellarCell : ICellarCell, IComparable<ILocatedCellarCell>
    {
        Int32 Row { get; set; }
        Int32 Column { get; set; }
        ICellarLocation Location { get; set; }

        new ILocatedCellarCell Clone();
    }
}
