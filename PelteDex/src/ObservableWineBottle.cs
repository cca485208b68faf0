/*
 * Wraps the shared wine bottle data so WPF bindings refresh: each property here stores its value
 * in the base class, then raises PropertyChanged with its own name. Instances come from the base
 * constructors, from a saved XML element through FromXElement, or from Clone, which copies the
 * values but not the event subscribers.
 */
using System.ComponentModel;
using System.Xml.Linq;
using PelteDex.Shared;
using PelteDex.Core;
namespace PelteDex
{
    public class ObservableWineBottle : WineBottleBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Each setter writes to the base first and only then raises the event, so a handler that
        /// reads the property sees the new value; the event fires even when the value is unchanged.
        /// </summary>
        public override int RowIndex
        {
            get
            {
                return base.RowIndex;
            }
            set
            {
                base.RowIndex = value;
                OnPropertyChanged("RowIndex");
            }
        }
        public override string BottleID
        {
            get
            {
                return base.BottleID;
            }
            set
            {
                base.BottleID = value;
                OnPropertyChanged("BottleID");
            }
        }
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
                OnPropertyChanged("Name");
            }
        }
        public override string ImageName
        {
            get
            {
                return base.ImageName;
            }
            set
            {
                base.ImageName = value;
                OnPropertyChanged("ImageName");
            }
        }
        public double Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
                OnPropertyChanged("Width");
            }
        }
        public double Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                base.Height = value;
                OnPropertyChanged("Height");
            }
        }

        public ObservableWineBottle() { }
        public ObservableWineBottle(IWineBottle cell)
            : base(cell)
        {
        }
        public ObservableWineBottle(string bottleId, string name, string image, double rotation, double width,double height)
            : base(bottleId, name, image, rotation, width, height)
        {
        }

        /// <summary>
        /// Any exception from the XML conversion or from the copy is replaced by a
        /// PelteDexException, so callers catch a single type but lose the original message and
        /// stack.
        /// </summary>
        public static ObservableWineBottle FromXElement(XElement element)
        {
            try
            {
                IWineBottle cell = element.ToWineBottle();
                ObservableWineBottle observableCell = new ObservableWineBottle(cell);
                return observableCell;
            }
            catch
            {
                throw new PelteDexException("Invalid cell");
            }
        }
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// With no subscribers the event field is null and nothing is raised, as happens inside
        /// Clone.
        /// </summary>
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
        #endregion

        public override IWineBottle Clone()
        {
            // RowIndex is not a constructor argument, so it is set afterwards; the new object has
            // no subscribers yet, so that setter raises nothing.
            IWineBottle cell = new ObservableWineBottle(BottleID, Name, ImageName, Rotation, Width, Height) { RowIndex = this.RowIndex };
            return cell;
        }
    }
}
