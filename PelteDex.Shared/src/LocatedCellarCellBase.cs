/*
 * Extends a cellar layout cell with a 1-based row and column and an optional location. Copying and
 * cloning carry geometry, bottle type and contents. Ordering is left to the base cell comparison.
 */
using System;
using System.Xml.Linq;
using PelteDex.Shared;
using Galrador;

namespace PelteDex.Shared
{
	public class LocatedCellarCellBase : CellarCellBase, ILocatedCellarCell, IComparable<ILocatedCellarCell>
	{
		public virtual int Row { get; set; }
		public virtual int Column { get; set; }
		public virtual ICellarLocation Location { get; set; }

		public LocatedCellarCellBase()
			: base()
		{
			// Each default-constructed cell gets a freshly generated ID and a 100 by 100 size at
			// the origin.
			CellID = Galrador.Utils.GenID(true);
			X = 0;
			Y = 0;
			Rotation = 0;
			Width = 100;
			Height = 100;
			Row = 1;
			Column = 1;
		}
		
		public LocatedCellarCellBase(string cellId, string layoutId, 
            double x, double y,
			double rotation, double width, double height,
			int row, int column)
			: base(cellId, layoutId, x, y, rotation, width, height)
		{
			Row = row;
			Column = column;
		}

		/// <summary>
		/// A cell without grid data is placed at row 1, column 1.
		/// </summary>
		protected LocatedCellarCellBase(ICellarCell cell)
			: base(cell)
		{
			Row = 1;
			Column = 1;
		}
	
	
		protected LocatedCellarCellBase(ILocatedCellarCell cell)
			: base(cell)
		{
			Row = cell.Row;
			Column = cell.Column;
		}	
	
		public override string ToString()
		{
			return string.Format("Cell {0},{1} ({2} degrees) in location {3} (Row {4}, Col {5})",
				X, Y, Rotation, Location == null ? "Unlocated" : Location.Name, Row, Column);
		}

		/// <summary>
		/// BottleType and Contents are cloned, but Location is shared by reference between the
		/// original and the clone.
		/// </summary>
		public virtual ILocatedCellarCell Clone()
		{
			var clone = new LocatedCellarCellBase(CellID, LayoutID, X, Y, Rotation, Width, Height, Row, Column);

			if (BottleType != null)
				clone.BottleType = BottleType.Clone();

			if (Contents != null)
				clone.Contents = Contents.Clone();

            if (Location != null)
                clone.Location = Location;

            return clone;
		}

		/// <summary>
		/// A null or non-located object returns 1, so this cell sorts after it.
		/// </summary>
		public int CompareTo(Object obj)
		{
			var other = obj as ILocatedCellarCell;
			if (other == null)
				return 1;	

			return CompareTo(other);
		}

		/// <summary>
		/// Row and Column play no part in the ordering; it comes from the base cell comparison.
		/// </summary>
		public int CompareTo(ILocatedCellarCell other)
		{
			return base.CompareTo(other);
		}
	}
}
