/*
 * Carries the data for an add-to-shopping-list request: the ID of the target list, the supplied
 * items to append and an optional ingredient used to build suggestions. The ID constructor chains
 * to the parameterless one, so both always start with an empty Items list.
 */
using System;
using System.Collections.Generic;
using PelteDex.Shared;

namespace PelteDex
{
    /// <summary>
    /// Event arguments for the event that is raised on "Add to Shopping List".
    /// </summary>
    public class AddToShoppingListEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the ID of the shopping list the item should be appended to.
        /// </summary>
        /// <value>The shopping list ID.</value>
        public String ShoppingListID { get; set; }

        /// <summary>
        /// Gets or sets the list of items to add.
        /// </summary>
        /// <value>The list of items to add.</value>
        public List<ISuppliedItem> Items { get; set; }

        /// <summary>
        /// Gets or sets the ingredient to add to the shopping list. When present, this is used
        /// to generate a suggestion list.
        /// </summary>
        /// <value>Ingredient to add.</value>
        public IIngredient Ingredient { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddToShoppingListEventArgs" /> class.
        /// </summary>
        public AddToShoppingListEventArgs()
        {
            // Because Items starts as an empty list rather than null, handlers can call Items.Add
            // right after construction, unless a caller later assigns null.
            this.Items = new List<ISuppliedItem>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddToShoppingListEventArgs" /> class.
        /// </summary>
        public AddToShoppingListEventArgs(String listId)
            : this()
        {
            this.ShoppingListID = listId;
        }


    }
}
