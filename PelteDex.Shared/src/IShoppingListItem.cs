/*
 * An ingredient line on a shopping list, with ListID and IngredientID strings, an in-basket flag,
 * and a conversion back to IIngredient through ToIngredient.
 */
using System;

namespace PelteDex.Shared
{
    public interface IShoppingListItem : IIngredientBase
    {
        String ListID {
            get;
            set;
        }

        String IngredientID {
            get;
            set;
        }

        DateTime LastModified {
            get;
            set;
        }

        Boolean IsInBasket {
            get;
            set;
        }

        IIngredient ToIngredient();
    }
}
