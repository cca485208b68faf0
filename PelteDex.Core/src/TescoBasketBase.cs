/*
 * Holds a named list of Tesco products under an identifier and converts it to and from a basket
 * XML element with id, name and items children. Clone copies the fields and builds a new list from
 * each item's own Clone. Ordering compares names case-insensitively under the current culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galrador;
using PelteDex.Shared;

namespace PelteDex.Core
{
    /// <summary>
    /// A saved list of Tesco products that can be put into the online basket in one go.
    /// </summary>
    public class TescoBasketBase : ITescoBasket
    {
        public virtual int RowIndex { get; set; }

        public virtual string BasketID { get; set; }

        public virtual string Name { get; set; }

        public virtual IList<ITescoProduct> Items { get; set; }

        public TescoBasketBase()
        {
            BasketID = Utils.GenID(true);
            Name = String.Empty;
            Items = new List<ITescoProduct>();
        }

        public override string ToString()
        {
            return Name;
        }

        public virtual ITescoBasket Clone()
        {
            // The copy keeps the same BasketID, so the original and the copy carry one identity.
            return new TescoBasketBase
            {
                RowIndex = RowIndex,
                BasketID = BasketID,
                Name = Name,
                Items = Items.Select(i => i.Clone()).ToList()
            };
        }

        public static TescoBasketBase FromXElement(XElement element)
        {
            try
            {
                var basket = new TescoBasketBase
                {
                    BasketID = element.Element("id").Value.HtmlDecode(),
                    Name = element.Element("name").Value.HtmlDecode()
                };
                // A missing items element is read as an empty one, so a basket with no items still
                // loads.
                foreach (var item in (element.Element("items") ?? new XElement("items")).Elements("item"))
                {
                    basket.Items.Add(new TescoProductBase(item));
                }
                return basket;
            }
            catch
            {
                // Any failure is replaced by this exception, including a missing id or name
                // element or an error from TescoProductBase.
                throw new PelteDexException("Invalid basket");
            }
        }

        public virtual XElement ToXElement()
        {
            var items = new XElement("items");
            foreach (var item in Items)
            {
                // Each item must implement IPelteDexSerializable, or this cast throws
                // InvalidCastException.
                items.Add(((IPelteDexSerializable)item).ToXElement());
            }
            // FromXElement applies HtmlDecode to these same two fields.
            return new XElement("basket",
                new XElement("id", BasketID.HtmlEncode()),
                new XElement("name", Name.HtmlEncode()),
                items);
        }

        public int CompareTo(object obj)
        {
            // An object that is not an ITescoBasket becomes null through as, so this returns 1.
            return CompareTo(obj as ITescoBasket);
        }

        public int CompareTo(ITescoBasket other)
        {
            // A null basket sorts before any real one.
            if (other == null) return 1;
            return string.Compare(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
