/*
 * Describes a whole cellar layout: its name, description, size and the cells placed on it, with
 * the stored values kept by the base class. Each override writes through to the base value and
 * then raises PropertyChanged. Every constructor ends by putting an ObservableCollection in Cells,
 * so bound lists see cells being added or removed. Copies made from another layout, from XML or by
 * Clone build new cell objects instead of sharing the source's cells.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PelteDex.Core;
using PelteDex.Shared;

namespace PelteDex
{
	public class ObservableCellarLayout : Shared.CellarLayoutBase, INotifyPropertyChanged
	{
		/// <summary>
		/// Get/set the RowIndex (for local storage)
		/// </summary>
		public override int RowIndex
		{
			get { return base.RowIndex; }
			set
			{
				base.RowIndex = value;
				OnPropertyChanged("RowIndex");
			}
		}

		/// <summary>
		/// Get/set the LayoutID
		/// </summary>
		public override string LayoutID
		{
			get { return base.LayoutID; }
			set
			{
				base.LayoutID = value;
				OnPropertyChanged("LayoutID");
			}
		}

		/// <summary>
		/// Get/set the name of the layout
		/// </summary>
		public override string Name 
		{
			get { return base.Name; }
			set
			{
				base.Name = value;
				OnPropertyChanged("Name");
			}
		}
		
		/// <summary>
		/// Get/set the description fo the layout
		/// </summary>
		public override string Description
		{
			get { return base.Description; }
			set
			{
				base.Description = value;
				OnPropertyChanged("Description");
			}
		}

		/// <summary>
		/// Get/set the layout width
		/// </summary>
		public override double Width
		{
			get { return base.Width; }
			set
			{
				base.Width = value;
				OnPropertyChanged("Width");
			}
		}

		/// <summary>
		/// Get/set the layout height
		/// </summary>
		public override double Height
		{
			get { return base.Height; }
			set
			{
				base.Height = value;
				OnPropertyChanged("Height");
			}
		}
		
		/// <summary>
		/// Get/set the CellarCells in this layout
		/// </summary>
		public override IList<Shared.ICellarCell> Cells
		{
			get { return base.Cells; }
			// Assigning a new list raises a notice for Cells. Changes inside the list are reported
			// only if the list itself reports them, as the ObservableCollection set by the
			// constructors does.
			set
			{
				base.Cells = value;
				OnPropertyChanged("Cells");
			}
		}
		
		/// <summary>
		/// Constructor
		/// </summary>
		public ObservableCellarLayout()
			: base()
		{
			Cells = new ObservableCollection<Shared.ICellarCell>();
		}

		/// <summary>
		/// Constructs a copy of an existing layout
		/// </summary>
		/// <param name="layout">The existing layout</param>
		public ObservableCellarLayout(Shared.ICellarLayout layout)
			: base(layout)
		{
			// Each source cell goes through the ObservableCellarCell copy constructor, so a plain
			// ICellarCell becomes observable. An empty source gives an empty collection.
			Cells = new ObservableCollection<Shared.ICellarCell>(layout.Cells.Select(c =>
				new ObservableCellarCell(c)));
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="width">Layout width (in pixels)</param>
		/// <param name="height">Layout height (in pixels)</param>	
		public ObservableCellarLayout(string layoutId, string name, string description, double width, double height)
			: base(layoutId, name, description, width, height)
		{
			Cells = new ObservableCollection<Shared.ICellarCell>();
		}
		
		/// <summary>
		/// Returns a new layout object from an XML element
		/// </summary>
		/// <param name="element">An XML element</param>
		/// <returns>A new layout object</returns>
		public static ObservableCellarLayout FromXElement(XElement element)
		{
			// Errors from parsing the layout or from copying its cells reach the caller as
			// PelteDexException "Invalid layout".
			try
			{
				var l = element.ToCellarLayout();
				var conv = new ObservableCellarLayout(l);
				return conv;
			}
			catch
			{
				throw new PelteDexException("Invalid layout");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			if(PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
		}
		
		public override Shared.ICellarLayout Clone()
		{
			// The five-value constructor supplies an empty ObservableCollection. The loop then
			// fills it with a Clone of each cell, keeping their order, and the initializer copies
			// RowIndex.
			Shared.ICellarLayout layout = new ObservableCellarLayout(LayoutID, Name, Description, Width, Height)
				{ RowIndex = RowIndex };

			foreach(Shared.ICellarCell c in Cells)
			{
				layout.Cells.Add(c.Clone());
			}

			return layout;
		}
	}
}
