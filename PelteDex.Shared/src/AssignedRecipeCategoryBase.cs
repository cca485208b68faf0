/*
 * A recipe category as assigned to one recipe, mapped through LINQ to SQL attributes onto the
 * Recipecategories table, with RecipeID and CategoryID as columns. It can be built empty, from any
 * IRecipeCategory, or from raw id, name and parent values. Both Clone methods copy the assignment
 * data as well as the category fields. Sorting is by lowercased name, and the object-based
 * comparison falls back to hash codes when names match.
 */
using System;
using System.Data.Linq.Mapping;
using System.Globalization;
using PelteDex.Shared;

namespace PelteDex.Shared
{
    [Table(Name = "Recipecategories")]
    public class AssignedRecipeCategoryBase : RecipeCategoryBase,
                                      IAssignedRecipeCategory, IComparable<AssignedRecipeCategoryBase> {
        #region c'tors

        public AssignedRecipeCategoryBase() {
        }


        /// <summary>
        /// Copies only the category fields; RecipeID and IsSelected keep their defaults, so the
        /// caller sets them when assigning the category to a recipe.
        /// </summary>
        public AssignedRecipeCategoryBase(IRecipeCategory baseCategory) {
            CategoryID = baseCategory.CategoryID;
            Name = baseCategory.Name;
            ParentID = baseCategory.ParentID;
        }


        public AssignedRecipeCategoryBase(string categoryId, string name, string parentId) : base(categoryId, name, parentId) {}

        #endregion

        #region IComparable<AssignedRecipeCategoryBase> Members

        /// <summary>
        /// Compares lowercased names with string.CompareTo, so differing names are still ordered by
        /// the current culture; other must not be null.
        /// </summary>
        public int CompareTo(AssignedRecipeCategoryBase other) {
            return Name.ToLowerInvariant().CompareTo(other.Name.ToLowerInvariant());
        }

        #endregion

        #region IAssignedRecipeCategory Members

        [Column]
        public virtual string RecipeID { get; set; }


        [Column]
        public override string CategoryID {
            get { return base.CategoryID; }
            set { base.CategoryID = value; }
        }


        /// <summary>
        /// Not marked as a column, so selection state lives only in memory.
        /// </summary>
        public virtual bool IsSelected { get; set; }

        #endregion

        #region Object Members

        public override string ToString() {
            return Name;
        }

        #endregion

        #region IRecipeCategory Members

        public override IRecipeCategory Clone() {
            AssignedRecipeCategoryBase clone = new AssignedRecipeCategoryBase(CategoryID, Name, ParentID) {
                IsSelected = IsSelected,
                RecipeID = RecipeID
            };

            return clone;
        }

        #endregion
        #region IAssignedRecipeCategory Members

        IAssignedRecipeCategory IAssignedRecipeCategory.Clone() {
            AssignedRecipeCategoryBase clone = new AssignedRecipeCategoryBase(CategoryID, Name, ParentID) {
                IsSelected = IsSelected,
                RecipeID = RecipeID
            };

            return clone;
        }

        #endregion
        #region Overridden Methods

        public override int CompareTo(Object obj) {
            AssignedRecipeCategoryBase other = obj as AssignedRecipeCategoryBase;
            if (other == null) return 1;

            int nameBasedSort = Name.ToLower(CultureInfo.InvariantCulture).CompareTo(other.Name.ToLower(CultureInfo.InvariantCulture));
            if (nameBasedSort != 0) return nameBasedSort;

            return GetHashCode().CompareTo(obj.GetHashCode());
        }

        #endregion
    }
}
