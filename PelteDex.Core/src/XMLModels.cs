using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;

namespace PelteDex.Core
{
    /// <summary>
    /// Represents a Definition XML Model
    /// </summary>
    public interface IDefinition
    {
        /// <summary>
        /// Numeric key for a glossary entry, unlike the string IDs used by recipes and shopping
        /// lists.
        /// </summary>
        Int32 DefinitionID { get; set; }
        String Term { get; set; }
        String Definition { get; set; }


        /// <summary>
        /// Converts this Definition class to an XElement suitable for recall via the XMLDataAccessLayer API
        /// </summary>
        /// <returns>An XElement with the properties of this instance</returns>
        XElement ToXElement();
    }
    /// <summary>
    /// Represents the base for any Ingredient XML Model
    /// </summary>
    public interface IIngredient
    {
        /// <summary>
        /// Name is the key used to merge shopping-list entries, so two ingredients with the same
        /// Name are treated as the same item.
        /// </summary>
        String Name { get; set; }
        /// <summary>
        /// Free text. Only values MeasurementConverter recognises can be merged, and others are
        /// listed separately.
        /// </summary>
        String Measurement { get; set; }
        /// <summary>
        /// Stored in the unit named by Measurement. Merging converts the incoming amount into this
        /// unit before adding.
        /// </summary>
        Double Quantity { get; set; }

        /// <summary>
        /// Read-only text form of Quantity for display, separate from the numeric value used in
        /// arithmetic.
        /// </summary>
        String DisplayedQuantity { get; }
        String Comment { get; set; }
        /// <summary>
        /// Used when the owning recipe's IngredientSorting is SortOrder. Otherwise ordering falls
        /// back to Name.
        /// </summary>
        Int32 SortOrder { get; set; }

        /// <summary>
        /// Converts the class into an appropriate shopping list item
        /// </summary>
        /// <param name="listId">ID of the shopping list that this ingredient will be a part of</param>
        /// <returns>An IShoppingListItem instance with the properties of this class</returns>
        IShoppingListItem ToShoppingListItem(String listId);



        /// <summary>
        /// Returns the detailed string representation of this instance
        /// </summary>
        /// <returns>The detailed string representation of this instance</returns>
        string ToString();



        ///<summary>
        ///Creates a new object that is a copy of the current instance.
        ///</summary>
        ///<returns>A new object that is a copy of this instance.</returns>
        IIngredient Clone();

        /// <summary>
        /// Converts this Ingredient class to an XElement suitable for recall via the XMLDataAccessLayer API
        /// </summary>
        /// <returns>An XElement with the properties of this instance</returns>
        XElement ToXElement();
    }
    /// <summary>
    /// Represents a Planned Meal XML Model
    /// </summary>
    public interface IPlannedMeal : IComparable<PlannedMealBase>, IComparable
    {
        /// <summary>
        /// String identifier for this scheduled meal, distinct from the ID of the recipe it refers
        /// to.
        /// </summary>
        String MealID { get; set; }
        /// <summary>
        /// CreateShoppingList reads Recipe.Ingredients from every meal, so a null Recipe or
        /// Ingredients list there throws.
        /// </summary>
        IRecipe Recipe { get; set; }
        /// <summary>
        /// Servings planned for this meal, kept apart from the recipe's own Servings.
        /// </summary>
        Double Servings { get; set; }
        DateTime Date { get; set; }
        /// <summary>
        /// Together with Date, this places the meal in the plan, such as a slot within a given day.
        /// </summary>
        Constants.MealTimes MealTime { get; set; }

        ///<summary>
        ///Creates a new object that is a copy of the current instance.
        ///</summary>
        ///<returns>A new object that is a copy of this instance.</returns>
        IPlannedMeal Clone();


        /// <summary>
        /// Converts this PlannedMeal class to an XElement suitable for recall via the XMLDataAccessLayer API
        /// </summary>
        /// <returns>An XElement with the properties of this instance</returns>
        XElement ToXElement();
    }
    /// <summary>
    /// Represents a Recipe XML Model. Contains reference to many other elements (Ingredients, Snapshots)
    /// </summary>
    public interface IRecipe
    {
        /// <summary>
        /// String key that snapshots refer back to through ISnapshot.Recipe.
        /// </summary>
        String ID { get; set; }
        String Name { get; set; }
        String Description { get; set; }
        String Note { get; set; }
        /// <summary>
        /// A whole number with no unit stated in the type. Callers must agree on the unit.
        /// </summary>
        Int32 PrepTime { get; set; }
        String Directions { get; set; }
        /// <summary>
        /// A summary element keeps Categories but leaves out Ingredients and Snapshots.
        /// </summary>
        IList<String> Categories { get; set; }
        IList<ISnapshot> Snapshots { get; set; }
        /// <summary>
        /// Double so fractional yields are allowed, for example 2.5.
        /// </summary>
        Double Servings { get; set; }
        Int32 Rating { get; set; }
        /// <summary>
        /// Whole-number preheat setting, with no unit stated in the type.
        /// </summary>
        Int32 Preheat { get; set; }
        /// <summary>
        /// Shared with the shopping-list builder, which clones each entry before changing
        /// quantities so this list stays untouched.
        /// </summary>
        IList<IIngredient> Ingredients { get; set; }
        String Icon { get; set; }
        /// <summary>
        /// Kept separately from IShoppingList.LastModified. Each model tracks its own change time.
        /// </summary>
        DateTime LastModified { get; set; }
        /// <summary>
        /// Current home of the author value. Username is the obsolete alias kept for archived data.
        /// </summary>
        String Author { get; set; }


        /// <summary>
        /// Storing the author in the "Username" attribute in archived versions. This reference is to 
        /// support both older calls (reference to Username should be removed over time, this is legacy
        /// </summary>
        [Browsable(false), Obsolete("User Author property instead")]
        String Username { get; set; }

        /// <summary>
        /// Defines the way ingredients are sorted for this recipe, using the Enum IngredientSortingOptions
        /// </summary>
        IngredientSortingOptions IngredientSorting { get; set; }


        /// <summary>
        /// Identifies if the Recipe matches the provided search
        /// </summary>
        /// <param name="ingredientName">name of the ingredient to search for</param>
        /// <returns>A bool indicating if the recipe matches or not</returns>
        Boolean HasIngredient(String ingredientName);




        ///<summary>
        ///Creates a new object that is a copy of the current instance.
        ///</summary>
        ///<returns>A new object that is a copy of this instance.</returns>
        IRecipe Clone();


        /// <summary>
        /// Converts this Recipe class to an XElement suitable for recall via the XMLDataAccessLayer API
        /// </summary>
        /// <returns>An XElement with the properties of this instance</returns>
        XElement ToXElement();


        /// <summary>
        /// Converts this Recipe class to an XElement i.e no snapshots,ingreadients but has categories
        /// </summary>
        /// <returns>An XElement without snapsot,ingredients for search and caching API</returns>
        XElement ToSummaryXElement();
    }
    /// <summary>
    /// Represents a Shopping List XML Model
    /// </summary>
    public interface IShoppingList : IEnumerable
    {
        /// <summary>
        /// Lookup key for the list. Shopping list items carry it in ListID to link back.
        /// </summary>
        String ID { get; set; }
        String Name { get; set; }
        /// <summary>
        /// Holds IShoppingListItem rather than IIngredient. Ingredients are turned into items
        /// through ToShoppingListItem(listId).
        /// </summary>
        IList<IShoppingListItem> Items { get; set; }
        DateTime LastModified { get; set; }




        /// <summary>
        /// Comparable to the base object comparing using the ID of the object compared to the ID of this instance
        /// </summary>
        /// <param name="obj">the base object</param>
        /// <returns>a "int" stating if the object is less that , greater than or equal to this instance. Sorted by name for display</returns>
        int CompareTo(Object obj);

        /// <summary>
        /// Converts this ShoppingList class to an XElement suitable for recall via the XMLDataAccessLayer API
        /// </summary>
        /// <returns>An XElement with the properties of this instance</returns>
        XElement ToXElement();
    }
    /// <summary>
    /// Represents a Shopping List Item XML Model
    /// </summary>
    public interface IShoppingListItem
    {
        /// <summary>
        /// Must match the ID of the shopping list that owns this item.
        /// </summary>
        String ListID { get; set; }
        /// <summary>
        /// Numeric ID scoped within a list, unlike the list's string ID.
        /// </summary>
        Int32 ID { get; set; }
        /// <summary>
        /// Holds the ingredient name as plain text rather than a reference to an IIngredient.
        /// </summary>
        String Ingredient { get; set; }
        /// <summary>
        /// Quantity, Measurement and Comment mirror the matching IIngredient fields so ToIngredient
        /// can rebuild one.
        /// </summary>
        Double Quantity { get; set; }
        String Measurement { get; set; }
        String Comment { get; set; }
        DateTime LastModified { get; set; }

        /// <summary>
        /// Converts the class into an appropriate ingredient
        /// </summary>
        /// <returns>An Ingredient instance with the properties of this class</returns>
        IngredientBase ToIngredient();

        /// <summary>
        /// Converts this ShoppingListItem class to an XElement suitable for recall via the XMLDataAccessLayer API
        /// </summary>
        /// <returns>An XElement with the properties of this instance</returns>
        XElement ToXElement();
    }
    /// <summary>
    /// Represents a Snapshot XML Model
    /// </summary>
    public interface ISnapshot
    {
        /// <summary>
        /// Holds the owning recipe's identifier as text. ToXElement(true) writes this
        /// back-reference, and false leaves it out.
        /// </summary>
        String Recipe { get; set; }
        String ID { get; set; }
        String Caption { get; set; }
        /// <summary>
        /// Two optional external photo references. Either may be empty if the image is stored in
        /// the other service only.
        /// </summary>
        String FlickrID { get; set; }
        String PicasaUri { get; set; }


        ///<summary>
        ///Creates a new object that is a copy of the current instance.
        ///</summary>
        ///<returns>A new object that is a copy of this instance.</returns>
        ISnapshot Clone();

        /// <summary>
        /// Converts this Snapshot class to an element suitable for recall via the XMLDataAccessLayer API
        /// </summary>
        /// <param name="recipeName">Indicates if we should include the reference to the parent recipe</param>
        /// <returns>An XElement with the properties of this instance</returns>
        XElement ToXElement(Boolean recipeName);
    }
    /// <summary>
    /// Represents a Substitution XML Model
    /// </summary>
    public interface ISubstitution
    {
        /// <summary>
        /// Numeric key for the substitution entry.
        /// </summary>
        Int32 ID { get; set; }
        String Ingredient { get; set; }
        String Measurement { get; set; }
        /// <summary>
        /// Nullable, so a substitution can be stored with no amount, unlike the required Quantity
        /// on IIngredient.
        /// </summary>
        Double? Quantity { get; set; }
        /// <summary>
        /// Substitutes are held as a single string rather than a list of ingredients.
        /// </summary>
        String Substitutes { get; set; }


        /// <summary>
        /// Creates a new object that is the copy of the current instance. This shallow copy is used to eliminate edit ramifications during delgate execution.
        /// </summary>
        /// <returns>A new object (SubstituionBase) as an ISubstitution implementor that is a copy of this instance.</returns>
        SubstitutionBase Clone();

        /// <summary>
        /// Converts this Substitution class to an XElement suitable for recall via the XMLDataAccessLayer API
        /// </summary>
        /// <returns>An XElement with the properties of this instance</returns>
        XElement ToXElement();
    }
    /// <summary>
    /// Defines the ways the ingredients of a recipe can be sorted
    /// </summary>
    public enum IngredientSortingOptions
    {
        /// <summary>
        /// The explicit values keep this enum stable if it is stored as a number. Reordering the
        /// members must not change them.
        /// </summary>
        Name = 0,
        SortOrder = 1,
    }
}
