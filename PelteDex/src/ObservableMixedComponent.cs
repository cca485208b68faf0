/*
 * Extends a mix component with the drink it belongs to and its percentage in that drink, raising
 * PropertyChanged for every property. It can be built from another mixed component, from a plain
 * mix component or from full values, and it loads from XML through ToMixedComponent.
 */
using Shared=PelteDex.Shared;
using System.Xml.Linq;
using PelteDex.Core;

namespace PelteDex
{
	public class ObservableMixedComponent : Shared.MixedComponentBase, System.ComponentModel.INotifyPropertyChanged
	{
		public override string ComponentID
		{
			get { return base.ComponentID; }
			set
			{
				base.ComponentID = value;
				OnPropertyChanged ("ComponentID");
			}
		}

		public override string Description
		{
			get { return base.Description; }
			set
			{
				base.Description = value;
				OnPropertyChanged ("Description");
			}
		}
		
		public override string ImageName
		{
			get { return base.ImageName; }
			set
			{
				base.ImageName = value;
				OnPropertyChanged ("ImageName");
			}
		}
		
		
		public override string Name
		{
			get { return base.Name; }
			set
			{
				base.Name = value;
				OnPropertyChanged ("Name");
			}
		}
		
		public override double Proof
		{
			get { return base.Proof; }
			set
			{
				base.Proof = value;
				OnPropertyChanged ("Proof");
			}
		}
		
		public override string DrinkID
		{
			get { return base.DrinkID; }
			set
			{
				base.DrinkID = value;
				OnPropertyChanged ("DrinkID");
			}
		}
		
		public override double Percentage
		{
			get { return base.Percentage; }
			set
			{
				base.Percentage = value;
				OnPropertyChanged ("Percentage");
			}
		}
		
		#region Constructors
		public ObservableMixedComponent()
			: base()
		{
		}

		public ObservableMixedComponent (Shared.IMixedComponent comp)
			: base(comp)
		{
		}

		/// <summary>
		/// Starts from a plain mix component, which has no drink or percentage; DrinkID and
		/// Percentage take whatever the base constructor gives them.
		/// </summary>
		public ObservableMixedComponent (Shared.IMixComponent comp)
			: base(comp)
		{
		}

		public ObservableMixedComponent(string componentId, string name, string description, string imageName, double proof, string drinkId, double percentage)
			: base(componentId, name, description, imageName, proof, drinkId, percentage)
		{
		}
		#endregion	//	Constructors

		/// <summary>
		/// The new modifier hides a static FromXElement of the base, so calls made through this
		/// class get the observable type. Failures from ToMixedComponent reach the caller
		/// unchanged.
		/// </summary>
		public static new ObservableMixedComponent FromXElement(XElement element)
		{
			var c = element.ToMixedComponent();
			var conv = new ObservableMixedComponent(c);
			return conv;
		}

		#region INotifyPropertyChanged Members

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			if(PropertyChanged != null)
			    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(strPropertyName));
		}
		#endregion

		public override Shared.IMixedComponent Clone()
		{
			// Copies by passing itself to a copy constructor, so the clone is a new observable
			// object without this one's subscribers.
			var o = new ObservableMixedComponent(this);
			return o;
		}
	}
}
