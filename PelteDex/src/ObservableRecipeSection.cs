/*
 * Gives a recipe section cancellable editing and name validation for bound editors. Property
 * overrides store into RecipeSectionBase and then raise PropertyChanged, and ingredients sit in an
 * ObservableCollection of ObservableIngredient wrappers. BeginEdit saves a clone in the copy
 * field, CancelEdit restores from it and EndEdit discards it, so BeginEdit must come before
 * CancelEdit. The indexer reports an error only when Name is empty.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PelteDex.Core;
using PelteDex.Shared;
using Galrador;

namespace PelteDex
{
    public class ObservableRecipeSection : RecipeSectionBase, INotifyPropertyChanged, IEditableObject, IDataErrorInfo
    {
        /// <summary>
        /// Holds the snapshot taken by BeginEdit for CancelEdit; it is null before the first
        /// BeginEdit and after EndEdit.
        /// </summary>
        private ObservableRecipeSection copy;

        public override string Name
        {
            get { return base.Name; }
            set
            {
                base.Name = value;
                OnPropertyChanged("Name");
            }
        }

        public override string SectionID
        {
            get { return base.SectionID; }
            set
            {
                base.SectionID = value;
                OnPropertyChanged("SectionID");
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

        public override int SortOrder
        {
            get { return base.SortOrder; }
            set
            {
                base.SortOrder = value;
                OnPropertyChanged("SortOrder");
            }
        }

        public override System.Collections.Generic.IList<IIngredient> Ingredients
        {
            get { return base.Ingredients; }
            set
            {
                base.Ingredients = value;
                OnPropertyChanged("Ingredients");
            }
        }

        public ObservableRecipeSection()
        {
            Ingredients = new ObservableCollection<IIngredient>();
        }

        public ObservableRecipeSection(string recipeId)
        {
            RecipeID = recipeId;
            // The default name comes from the localized Strings resource under the Main key.
            Name = I18nUtils.GetString("Strings", "Main");
        }

        public ObservableRecipeSection(string recipeId, string name) : base(recipeId, name)
        {
            Ingredients = new ObservableCollection<IIngredient>();
        }

        public ObservableRecipeSection(IRecipeSection baseSection) : base(baseSection)
        {
            // Replaces whatever list the base constructor set with a new observable one holding an
            // ObservableIngredient wrapper per source ingredient, so changes to this list leave
            // the source section's list alone.
            Ingredients = new ObservableCollection<IIngredient>();

            foreach (var i in baseSection.Ingredients)
                Ingredients.Add(new ObservableIngredient(i));
        }

        public ObservableRecipeSection(string recipeId, string sectionId, string name, int sortOrder)
            : base(recipeId, sectionId, name, sortOrder)
        {
            Ingredients = new ObservableCollection<IIngredient>();
        }

        #region IEditableObject

        public void BeginEdit()
        {
            // A repeated BeginEdit during the same edit keeps the first snapshot.
            if (copy == null)
                copy = (ObservableRecipeSection) this.Clone();
        }

        public void CancelEdit()
        {
            // Restores this same instance from the snapshot rather than swapping in a new object,
            // so bindings to it stay attached.
            this.CopyFrom(copy);
            copy = null;
        }

        public void EndEdit()
        {
            copy = null;
        }

        public object Clone()
        {
            // Wraps the base clone in the copy constructor, which rebuilds the ingredients as new
            // observable wrappers.
            return new ObservableRecipeSection(base.Clone());
        }

        #endregion

        #region IDataErrorInfo Members

        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                // Only the Name column is validated: a blank Name yields the localized
                // NameIsRequired message, and any other column yields null.
                if (columnName == "Name" && string.IsNullOrEmpty(Name))
                    return I18nUtils.GetString("Errors", "NameIsRequired");
                return null;
            }
        }

        #endregion

        #region INotifyPropertyChanged

        // Declare the PropertyChanged event
        public event PropertyChangedEventHandler PropertyChanged;

        // NotifyPropertyChanged will raise the PropertyChanged event passing the
        // source property that is being updated.
        protected virtual void OnPropertyChanged(string strPropertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        #endregion
    }
}
