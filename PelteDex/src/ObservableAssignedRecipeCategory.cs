/*
 * Makes an assigned recipe category bindable. The IsSelected and RecipeID setters store through
 * the base class, then raise PropertyChanged with the property name, so checkboxes and lists bound
 * to them refresh.
 */
#region

using System.ComponentModel;
using PelteDex.Shared;

#endregion

namespace PelteDex
{
    /// <summary>
    /// An observable version of AssignedRecipeCategory
    /// </summary>
    public class ObservableAssignedRecipeCategory
        : AssignedRecipeCategoryBase, INotifyPropertyChanged
    {
        #region Public Properties

        public override bool IsSelected
        {
            get { return base.IsSelected; }
            set
            {
                // The event is raised on every set, even when the value is unchanged.
                base.IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public override string RecipeID
        {
            get { return base.RecipeID; }
            set
            {
                base.RecipeID = value;
                OnPropertyChanged("RecipeID");
            }
        }

        #endregion;

        #region Public Constructors

        public ObservableAssignedRecipeCategory():base()
        {
        }

        public ObservableAssignedRecipeCategory(string id, string name, string parentId)
            : base(id, name, parentId)
        {
        }

        public ObservableAssignedRecipeCategory(IRecipeCategory baseCategory)
            : base(baseCategory)
        {
        }

        #endregion

        #region Overriden Methods

        public override string ToString()
        {
            // Lists and combo boxes without an item template show the category name.
            return Name;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        #endregion

        #region IRecipeCategory Members

        public override IRecipeCategory Clone()
        {
            // The clone is an ObservableRecipeCategory built from CategoryID, Name and ParentID
            // only, so IsSelected and RecipeID are not carried over.
            IRecipeCategory clone = new ObservableRecipeCategory(CategoryID, Name, ParentID);
            return clone;
        }

        #endregion

    }
}
