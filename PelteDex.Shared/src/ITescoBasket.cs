/*
 * A named basket of product items with a row index and a basket ID. It can be cloned and written
 * out as an XElement. It can be compared either with any object or with another basket.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace PelteDex.Shared
{
    public interface ITescoBasket
    {
        Int32 RowIndex {
            get;
            set;
        }

        String BasketID {
            get;
            set;
        }

        String Name {
            get;
            set;
        }

        IList<ITescoProduct> Items {
            get;
            set;
        }

        ITescoBasket Clone();

        XElement ToXElement();

        Int32 CompareTo( Object obj );

        Int32 CompareTo( ITescoBasket other );
    }
}
