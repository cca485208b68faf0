/*
 * Represents one drink mix ingredient, with its name, description, image name and proof held by
 * the base class. Each property override stores the value in the base and raises PropertyChanged.
 * FromXElement builds the plain component through ToMixComponent and then wraps it with the copy
 * constructor.
 */
using Shared=PelteDex.Shared;
using System.Xml.Linq;
using PelteDex.Core;

namespace PelteDex
{
	public class ObservableMixComponent : Shared.MixComponentBase, System.ComponentModel.INotifyPropertyChanged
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
		
		#region Constructors
		public ObservableMixComponent()
			: base()
		{
		}

		public ObservableMixComponent (Shared.IMixComponent comp)
			: base(comp)
		{
		}

		public ObservableMixComponent(string componentId, string name, string description, string imageName, double proof)
			: base(componentId, name, description, imageName, proof)
		{
		}
		#endregion	//	Constructors

		public static ObservableMixComponent FromXElement(XElement element)
		{
			// There is no exception handling here, so a failure in ToMixComponent reaches the
			// caller with its own type and message.
			var c = element.ToMixComponent();
			var conv = new ObservableMixComponent(c);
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

		public override Shared.IMixComponent Clone()
		{
			// The clone gets the same ComponentID and values through the five-value constructor.
			// It is a new object, so it has none of this one's subscribers.
			var o = new ObservableMixComponent(ComponentID, Name, Description, ImageName, Proof);
			return o;
		}
	}
}
