/*
 * Defines the contract for a recipe. Through ISuppliedItem it also carries an item ID, a pairing
 * type, a name and an icon. A recipe groups its ingredients into Sections and holds lists of
 * Categories, Snapshots and Pairings. It also keeps timing, serving, rating and allergen data
 * beside its creation and last-modified times.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PelteDex.Shared
{
    public interface IRecipe : ISuppliedItem
    {
        String ID {
            get;
            set;
        }

        String Description {
            get;
            set;
        }

        String Note {
            get;
            set;
        }

        Int32 PrepTime {
            get;
            set;
        }

        String Directions {
            get;
            set;
        }

        IList<IAssignedRecipeCategory> Categories {
            get;
            set;
        }

        IList<ISnapshot> Snapshots {
            get;
            set;
        }

        Double Servings {
            get;
            set;
        }

        Int32 Rating {
            get;
            set;
        }

        Boolean IsRated {
            get;
            set;
        }

        Boolean IsFavorite {
            get;
            set;
        }

        ITemperature Preheat {
            get;
            set;
        }

        IList<IRecipeSection> Sections {
            get;
            set;
        }

        /// <summary>
        /// Unlike Sections, Ingredients has no setter here, so callers can read this list but can't
        /// assign a new one through the interface.
        /// </summary>
        IList<IIngredient> Ingredients {
            get;
        }

        IList<IDbPairing> Pairings {
            get;
            set;
        }

        DateTime Created {
            get;
            set;
        }

        DateTime LastModified {
            get;
            set;
        }

        String Author {
            get;
            set;
        }

        /// <summary>
        /// Marked obsolete with a message pointing to Author, so new code should set and read
        /// Author instead.
        /// </summary>
        [Obsolete("User Author property instead")]
        String Username {
            get;
            set;
        }

        IngredientSortingOptions IngredientSorting {
            get;
            set;
        }

        String Url {
            get;
            set;
        }

        Allergens Allergens {
            get;
            set;
        }

        /// <summary>
        /// Matching rules for ingredientName, such as how case is handled, are left to each
        /// implementation.
        /// </summary>
        Boolean HasIngredient( String ingredientName );

        /// <summary>
        /// Clone and Duplicate both return an IRecipe, and how their results differ is set by each
        /// implementation.
        /// </summary>
        IRecipe Clone();

        IRecipe Duplicate();
    }
}
