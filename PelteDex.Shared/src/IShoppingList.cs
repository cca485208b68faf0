/*
 * A named shopping list with its items and a last-modified time. It is enumerable through the
 * non-generic IEnumerable and declares CompareTo(Object) directly on the interface.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace PelteDex.Shared
{
    public interface IShoppingList : IEnumerable, IDbItem
    {
        String ID {
            get;
            set;
        }

        String Name {
            get;
            set;
        }

        IList<IShoppingListItem> Items {
            get;
            set;
        }

        DateTime LastModified {
            get;
            set;
        }

        Int32 CompareTo( Object obj );
    }
}
