/*
 * Represents a named cellar location that may carry a layout. Every property writes through to the
 * base class and raises PropertyChanged after each change. The copy constructor and FromXElement
 * turn a plain location into an observable one, and replace its layout with an
 * ObservableCellarLayout so that the cells inside become observable too.
 */
using System.Linq;
using System.Xml.Linq;
using System.ComponentModel;
using PelteDex.Core;
using PelteDex.Shared;

namespace PelteDex
{
	public class ObservableCellarLocation : Shared.CellarLocationBase, INotifyPropertyChanged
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
		/// Get/set the LocationID
		/// </summary>
		public override string LocationID
		{
			get { return base.LocationID; }
			set
			{
				base.LocationID = value;
				OnPropertyChanged("LocationID");
			}
		}

		/// <summary>
		/// Get/set the layout of this location
		/// </summary>
		public override Shared.ICellarLayout Layout
		{
			get { return base.Layout; }
			// Assigning a layout raises a notice only for Layout itself; changes made inside the
			// layout are reported by that layout's own events.
			set
			{
				base.Layout = value;
				OnPropertyChanged("Layout");
			}
		}

		/// <summary>
		/// Get/set the name of the location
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
		/// Get/set the description fo the location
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
		/// Constructor
		/// </summary>
		public ObservableCellarLocation()
			: base()
		{
		}
		
		/// <summary>
		/// Constructs a copy of an existing location
		/// </summary>
		/// <param name="location">The existing location</param>
		public ObservableCellarLocation(Shared.ICellarLocation location)
			: base(location)
		{
			// A location without a layout keeps a null Layout rather than getting an empty one.
			if(location.Layout != null)
			{
				Layout = new ObservableCellarLayout(location.Layout);
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="locationId">Location ID</param>
		/// <param name="name">Location name</param>
		public ObservableCellarLocation(string locationId, string name, string description)
			: base(locationId, name, description)
		{
		}
		
		/// <summary>
		/// Returns a new location object from an XML element
		/// </summary>
		/// <param name="element">An XML element</param>
		/// <returns>A new location object</returns>
		public static ObservableCellarLocation FromXElement(XElement element)
		{
			// Any exception from parsing or copying the location reaches the caller as
			// PelteDexException "Invalid location".
			try
			{
				var l = element.ToCellarLocation();
				var conv = new ObservableCellarLocation(l);
				return conv;
			}
			catch
			{
				throw new PelteDexException("Invalid location");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			if(PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
		}
		
		public override Shared.ICellarLocation Clone()
		{
			// The clone is built from the ID, name and description, and RowIndex and a copy of the
			// layout are then set through the initializer.
			Shared.ICellarLocation location = new ObservableCellarLocation(LocationID, Name, Description)
				{ RowIndex = RowIndex, Layout = Layout != null ? new ObservableCellarLayout(Layout) : null };
			
			return location;
		}
	}
}
