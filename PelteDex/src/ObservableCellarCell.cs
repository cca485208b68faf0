/*
 * Holds one bottle slot of a wine cellar layout: its identifiers, position, rotation and size in
 * pixels, the bottle type it takes and the wine it holds. Every setter raises PropertyChanged so
 * bound views update. The copy paths (the copy constructor, Clone, CreateInstanceCore and
 * FromXElement) all go through the seven-value constructor. Cells sort by X, then by Y.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.ComponentModel;
using System.Windows;
using PelteDex.Core;
using PelteDex.Shared;

namespace PelteDex
{
	public class ObservableCellarCell : Freezable, Shared.ICellarCell, Shared.IDbItem, IComparable<Shared.ICellarCell>, IComparable, INotifyPropertyChanged
	{
		private int _rowIndex;
		private string _cellId, _layoutId;
		private double _x, _y, _rotation, _width, _height;
		private Shared.IWineBottle _bottleType;
		private Shared.IWine _contents;
		
		public int RowIndex
		{
			get { return _rowIndex; }
			set
			{
				_rowIndex = value;
				OnPropertyChanged("RowIndex");
			}
		}

		public string CellID
		{
			get { return _cellId; }
			set
			{
				_cellId = value;
				OnPropertyChanged("CellID");
			}
		}

		/// <summary>
		/// Get/set the LayoutID
		/// </summary>
		public string LayoutID
		{
			get { return _layoutId; }
			set
			{
				_layoutId = value;
				OnPropertyChanged("LayoutID");
			}
		}

		/// <summary>
		/// Get/set the X-axis
		/// </summary>
		public double X
		{
			get { return _x; }
			set
			{
				_x = value;
				OnPropertyChanged("X");
			}
		}

		/// <summary>
		/// Get/set the Y-axis
		/// </summary>
		public double Y
		{
			get { return _y; }
			set
			{
				_y = value;
				OnPropertyChanged("Y");
			}
		}

		/// <summary>
		/// Get/set the rotation (in degrees)
		/// </summary>
		public double Rotation
		{
			get { return _rotation; }
			set
			{
				_rotation = value;
				OnPropertyChanged("Rotation");
			}
		}

		/// <summary>
		/// Get/set the cell width (in pixels)
		/// </summary>
		public double Width
		{
			get { return _width; }
			set
			{
				_width = value;
				OnPropertyChanged("Width");
			}
		}

		/// <summary>
		/// Get/set the cell height (in pixels)
		/// </summary>
		public double Height
		{
			get { return _height; }
			set
			{
				_height = value;
				OnPropertyChanged("Height");
			}
		}

		/// <summary>
		/// Get/set the type of wine bottle that fits in this cell
		/// </summary>
		public Shared.IWineBottle BottleType
		{
			get { return _bottleType; }
			set
			{
				_bottleType = value;
				OnPropertyChanged("BottleType");
			}
		}

		/// <summary>
		/// Get/set the bottle that is stored in this cell
		/// </summary>
		public Shared.IWine Contents
		{
			get { return _contents; }
			set
			{
				_contents = value;
				OnPropertyChanged("Contents");
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public ObservableCellarCell()
		{
			// The other constructors chain here, so this runs on every construction. Their own
			// values then replace these defaults, which means a generated CellID is kept only when
			// the default constructor is used directly.
			CellID = Galrador.Utils.GenID(true);
			LayoutID = string.Empty;
			X = 0.0d;
			Y = 0.0d;
			Rotation = 0.0d;
			// A new cell is 100 by 100 pixels until it is given other values.
			Width = 100.0d;
			Height = 100.0d;
		}

		/// <summary>
		/// Creates an object based on an existing ICellarCell
		/// </summary>
		/// <param name="cell">The cell to copy</param>
		public ObservableCellarCell(Shared.ICellarCell cell)
			: this(cell.CellID, cell.LayoutID, cell.X, cell.Y, cell.Rotation, cell.Width, cell.Height)
		{
			// Nested values are wrapped in their observable types, so the bottle type and wine of
			// the new cell raise change notices as well. A null source value leaves the property
			// null.
			if(cell.BottleType != null)
			{
				BottleType = new ObservableWineBottle(cell.BottleType);
			}

			if(cell.Contents != null)
			{
				Contents = new ObservableWine(cell.Contents);
			}
		}

		/// <summary>
		/// Constructs a cell
		/// </summary>
		public ObservableCellarCell(string cellId, string layoutId, double x, double y, double rotation,
			double width, double height)
			: this()
		{
			this.CellID = cellId;
			this.LayoutID = layoutId;
			this.X = x;
			this.Y = y;
			this.Rotation = rotation;
			this.Width = width;
			this.Height = height;
		}
				
		/// <summary>
		/// Returns a new cell object from an XML element
		/// </summary>
		/// <param name="element">An XML element</param>
		/// <returns>A new cell object</returns>
		public static ObservableCellarCell FromXElement(XElement element)
		{
			// Any failure while parsing the element or copying the cell, whatever its type,
			// reaches the caller as a PelteDexException with the message "Invalid cell".
			try
			{
				var c = element.ToCellarCell();
				var conv = new ObservableCellarCell(c);
				return conv;
			}
			catch
			{
				throw new PelteDexException("Invalid cell");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			// With no subscribers the event is null and nothing is raised. This is always so while
			// the constructors set their starting values.
			if(PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
		}
		
		public Shared.ICellarCell Clone()
		{
			// RowIndex is set by the initializer after the constructor has run. Contents is copied
			// through its own Clone rather than shared with this cell.
			Shared.ICellarCell cell = new ObservableCellarCell(CellID, LayoutID, X, Y, Rotation, Width, Height)
				{ RowIndex = RowIndex };
			
			if(BottleType != null)
				cell.BottleType = new ObservableWineBottle(BottleType);
			
			if(Contents != null)
				cell.Contents = Contents.Clone();
			
			return cell;
		}
		
		protected override Freezable CreateInstanceCore()
		{
			// Freezable calls this when it clones, to get a fresh instance; the copy constructor
			// fills that instance with this cell's values.
			return new ObservableCellarCell(this);
		}

		public override string ToString()
		{
			return string.Format("Cell {0},{1} ({2} degrees)", X, Y, Rotation);
		}

		public int CompareTo(object obj)
		{
			// A null object, or one that is not an ICellarCell, counts as smaller, so this cell
			// sorts after it.
			Shared.ICellarCell o = obj as Shared.ICellarCell;
			if(object.ReferenceEquals(o, null))
			{
				return 1;
			}
			return this.CompareTo(o);
		}

		public int CompareTo(Shared.ICellarCell other)
		{
			int ret;

			if(object.ReferenceEquals(other, null))
			{
				return 1;
			}

			// Example: a cell at X 10, Y 5 compared with one at X 10, Y 8 has equal X, so the Y
			// comparison decides and returns -1. Compared with a cell at X 4, it returns 1
			// straight away.
			ret = this.X.CompareTo(other.X);
			if(ret != 0)
			{
				return ret;
			}

			ret = this.Y.CompareTo(other.Y);
			return ret;
		}
	}
}
