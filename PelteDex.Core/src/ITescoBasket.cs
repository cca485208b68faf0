/*
 * Declares the contract for a named, identified basket that holds a list of product items, with a
 * row index, cloning, XML export and two CompareTo overloads.
 */
using System.Collections.Generic;
using PelteDex.Shared;
using System.Xml.Linq;

namespace PelteDex.Core
{
    public interface ITescoBasket
    {
        int RowIndex { get; set; }
        string BasketID { get; set; }
        string Name { get; set; }
        IList<ITescoProduct> Items { get; set; }

        ITescoBasket Clone();
        XElement ToXElement();
        int CompareTo(object obj);
        int CompareTo(ITescoBasket other);
    }
}
