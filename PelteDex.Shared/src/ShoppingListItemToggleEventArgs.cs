/*
 * Event data that carries a shopping list item and a basket flag. Both have private setters, so
 * only the constructor fills them in.
 */
using System;

namespace PelteDex.Shared
{
    public class ShoppingListItemToggleEventArgs : EventArgs
    {
        public new IShoppingListItem ShoppingListItem { get; private set; }
        public new Boolean IsInBasket { get; private set; }
        public ShoppingListItemToggleEventArgs(IShoppingListItem item, Boolean isInBasket)
        {
            ShoppingListItem = item;
            IsInBasket = isInBasket;
        }
    }
}
