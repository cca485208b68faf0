/*
 * Wraps the mixed-drink model so that every settable property stores its value in MixedDrinkBase
 * and then raises PropertyChanged, letting bound screens refresh on edits. Storage stays in the
 * base class, and each override only forwards to it and then notifies with the property's own
 * name. Components is held as an ObservableCollection so that additions and removals are seen too.
 * Drinks arrive from XML through FromXElement, which parses and then copies into this type, and
 * Clone goes back through the copy constructor.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Linq;
using PelteDex.Core;
using PelteDex.Shared;
using Galrador;

namespace PelteDex
{
    public class ObservableMixedDrink : MixedDrinkBase, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        // Declare the PropertyChanged event
        public event PropertyChangedEventHandler PropertyChanged;

        // NotifyPropertyChanged will raise the PropertyChanged event passing the
        // source property that is being updated.
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            // The event is null until something subscribes, so notifications raised during
            // construction go nowhere.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        #endregion

        public override string Description
        {
            get { return base.Description; }
            set
            {
                // The value is stored before the event fires, so handlers that read Description
                // back get the new value.
                base.Description = value;
                OnPropertyChanged("Description");
            }
        }

        public override string DrinkID
        {
            get { return base.DrinkID; }
            set
            {
                base.DrinkID = value;
                OnPropertyChanged("DrinkID");
            }
        }

        public override MixMethod MixMethod
        {
            get { return base.MixMethod; }
            set
            {
                base.MixMethod = value;
                OnPropertyChanged("MixMethod");
            }
        }

        public override string Name
        {
            get { return base.Name; }
            set
            {
                base.Name = value;
                OnPropertyChanged("Name");
            }
        }

        public override string Notes
        {
            get { return base.Notes; }
            set
            {
                base.Notes = value;
                OnPropertyChanged("Notes");
            }
        }

        public override string ImageName
        {
            get { return base.ImageName; }
            set
            {
                base.ImageName = value;
                OnPropertyChanged("ImageName");
            }
        }

        public override string Extras
        {
            get { return base.Extras; }
            set
            {
                base.Extras = value;
                OnPropertyChanged("Extras");
            }
        }

        public override IGlass Glass
        {
            get { return base.Glass; }
            set
            {
                base.Glass = value;
                OnPropertyChanged("Glass");
            }
        }

        public override System.Collections.Generic.IList<IMixedComponent> Components
        {
            get { return base.Components; }
            set
            {
                base.Components = value;
                // Replacing the whole list raises Components, while changes inside the list are
                // reported by the collection itself only when it is an ObservableCollection.
                OnPropertyChanged("Components");
            }
        }

        public ObservableMixedDrink()
        {
            // A new drink has no ID until PelteDexBLL.AddMixedDrink gives it one, so
            // WinAddMixedDrink takes its add path for it.
            DrinkID = string.Empty;
            Components = new ObservableCollection<IMixedComponent>();
        }

        public ObservableMixedDrink(IMixedDrink drink)
            : base(drink)
        {
            // Copies the source's component references into a new list, so adding or removing
            // components here leaves the source's list untouched, though the component objects
            // stay shared.
            Components = new ObservableCollection<IMixedComponent>(drink.Components);
        }

        public ObservableMixedDrink(string drinkId, string name, string description, string notes, string imageName,
            MixMethod mixMethod, string extras)
            : base(drinkId, name, description, notes, imageName, mixMethod, extras)
        {
            Components = base.Components == null
                ? new ObservableCollection<IMixedComponent>()
                : new ObservableCollection<IMixedComponent>(base.Components);
        }

        public static ObservableMixedDrink FromXElement(XElement element)
        {
            // Parsing is done by the ToMixedDrink extension, and the result is then copied into an
            // observable drink.
            var drink = element.ToMixedDrink();
            return new ObservableMixedDrink(drink);
        }

        public override IMixedDrink Clone()
        {
            // The copy constructor gives the clone its own component list holding the same
            // component objects.
            var drink = new ObservableMixedDrink(this);

            return drink;
        }
    }
}
