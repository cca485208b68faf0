/*
 * Holds a list of strings for an ObjectDataProvider: controls bind to its Collection, and
 * replacing the Collection notifies them.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Galrador.WPF
{
    public class CollectionBinder : INotifyPropertyChanged
    {
        private ObservableCollection<string> collection = new ObservableCollection<string>();

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<string> Collection
        {
            get { return collection; }
            set
            {
                collection = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Collection"));
            }
        }
    }
}
