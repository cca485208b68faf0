/*
 * Makes a recipe category observable: the ID, name, parent ID and row index overrides store into
 * RecipeCategoryBase and then raise PropertyChanged so bound views refresh. Instances come from
 * the XML loaders, which parse with ToRecipeCategory and then copy through the IRecipeCategory
 * constructor. They also come from the three-value constructor, which Clone uses as well.
 */
using System.ComponentModel;
using System.Xml.Linq;
using PelteDex.Core;
using PelteDex.Shared;

namespace PelteDex
{
    public class ObservableRecipeCategory : RecipeCategoryBase, INotifyPropertyChanged
    {
        public override int RowIndex
        {
            get { return base.RowIndex; }
            set
            {
                base.RowIndex = value;
                OnPropertyChanged("RowIndex");
            }
        }

        public override string CategoryID
        {
            get { return base.CategoryID; }
            set
            {
                base.CategoryID = value;
                OnPropertyChanged("CategoryID");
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

        public override string ParentID
        {
            get { return base.ParentID; }
            set
            {
                base.ParentID = value;
                OnPropertyChanged("ParentID");
            }
        }

        public ObservableRecipeCategory() {}

        public ObservableRecipeCategory(IRecipeCategory category)
            : this()
        {
            // Each assignment goes through an overridden setter and so raises PropertyChanged,
            // which during construction reaches no subscriber.
            Name = category.Name;
            CategoryID = category.CategoryID;
            ParentID = category.ParentID;
        }

        public ObservableRecipeCategory(string id, string name, string parentId)
            : base(id, name, parentId) {}

        public static ObservableRecipeCategory FromXElement(XElement element)
        {
            var category = element.ToRecipeCategory();
            return new ObservableRecipeCategory(category);
        }

        public static ObservableRecipeCategory FromXDocument(XDocument doc)
        {
            // Expects the category element to be the document root.
            return FromXElement(doc.Root);
        }

        #region INotifyPropertyChanged

        // Declare the PropertyChanged event
        public event PropertyChangedEventHandler PropertyChanged;

        // NotifyPropertyChanged will raise the PropertyChanged event passing the
        // source property that is being updated.
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            // The event is null until something subscribes, so notifications before then are
            // dropped.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        #endregion

        public virtual IRecipeCategory Clone()
        {
            // The clone is built from only the category ID, name and parent ID, and starts with no
            // PropertyChanged subscribers.
            IRecipeCategory cat = new ObservableRecipeCategory(CategoryID, Name, ParentID);

            return cat;
        }
    }
}
