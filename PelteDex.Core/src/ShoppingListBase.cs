/*
 * Holds a named, dated shopping list of items and converts it to and from a list element.
 * FromXElement needs id and name, fills a missing lastmod with the current time and skips items
 * that fail to parse. ToXElement writes the same children, leaving out items whose export throws.
 * Lists compare by name, and enumeration goes over Items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Xml.Linq;
using PelteDex.Shared;
using Galrador;

namespace PelteDex.Core
{
    public class ShoppingListBase : IShoppingList, IEnumerable, IDbItem, IPelteDexSerializable
    {
        #region Properties
        public virtual int RowIndex { get; set; }

        public virtual string ID { get; set; }

        public virtual string Name { get; set; }

        public virtual IList<IShoppingListItem> Items { get; set; }

        public virtual DateTime LastModified
        {
            get;
            set;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// New lists get a generated ID, no items and the current local time; the three-argument
        /// constructor overwrites all but Items.
        /// </summary>
        public ShoppingListBase()
        {
            ID = Utils.GenID(true);
            Name = string.Empty;
            Items = new List<IShoppingListItem>();
            LastModified = DateTime.Now;
        }

        public ShoppingListBase(string id, string name, DateTime lastModified) : this()
        {
            ID = id;
            Name = name;
            LastModified = lastModified;
        }
        #endregion

        #region Methods
        public override string ToString()
        {
            // A list named Weekly with one item shows "Weekly (1 item)"; with none it shows
            // "Weekly (0 items)".
            return string.Format("{0} ({1} {2})", Name, Items.Count,  Items.Count == 1 ? "item" : "items");
        }

        public int CompareTo(object obj)
        {
            // Null and anything that is not a shopping list give 1. Names compare with the current
            // culture and case, unlike ShoppingListComparer, which ignores case.
            if(!(obj is IShoppingList))
                return 1;
 
            return this.Name.CompareTo(((IShoppingList)obj).Name);
        }

        /// <summary>
        /// Converts this shopping list to an XML representation
        /// </summary>
        /// <returns></returns>
        public virtual XElement ToXElement()
        {
            XElement itemsElem = new XElement("items");

            foreach(IShoppingListItem item in Items)
            {
                try 
                {
                    // Each item must also implement IPelteDexSerializable; one that does not, or
                    // whose export throws, is logged and left out.
                    itemsElem.Add(((IPelteDexSerializable)item).ToXElement());
                }
                catch(Exception e)
                {
                    Console.WriteLine("Error exporting item {0} in list '{1}': {2}", item.Name, Name, e.Message);
                }
            }

            // lastmod is written in UTC with the RFC 1123 pattern, which DateTime.Parse in
            // FromXElement reads.
            return new XElement("list",
                new XElement("id", HtmlUtils.HtmlEncode(ID.ToString())),
                new XElement("name", HtmlUtils.HtmlEncode(Name)),
                new XElement("lastmod", LastModified.ToUniversalTime().ToString("R")),
                itemsElem
            );
        }

        /// <summary>
        /// Creates a shopping list from an XML representation 
        /// </summary>
        /// <param name="element">the XML representation</param>
        /// <returns>a new ShoppingListBase</returns>
        public static ShoppingListBase FromXElement(XElement element)
        {
            ShoppingListBase list;
            IEnumerable<XElement> itemElems;

            try
            {
                list = new ShoppingListBase();
                list.ID = HtmlUtils.HtmlDecode(element.Element("id").Value);
                list.Name = HtmlUtils.HtmlDecode(element.Element("name").Value);
                // A missing lastmod becomes the current UTC time, formatted and parsed back like a
                // stored value.
                list.LastModified = DateTime.Parse((element.Element("lastmod") ?? new XElement("lastmod", DateTime.UtcNow.ToString("R"))).Value);
                itemElems = (element.Element("items") ?? new XElement("items")).Elements("item");

                foreach (XElement itemElem in itemElems)
                {
                    try
                    {
                        list.Items.Add(new ShoppingListItemBase(itemElem));
                    }
                    catch
                    {
                        Console.WriteLine("Invalid item in shopping list {0}", list.Name);
                        // skip the item
                    }
                }
            }
            catch
            {
                // A missing id or name, or unreadable lastmod text, ends here; item errors do not,
                // as the inner catch has handled them.
                throw new PelteDexException("Invalid shopping list");
            }

            return list;
        }
        #endregion

        #region IEnumerable Members

        public IEnumerator GetEnumerator()
        {
            return new ShoppingListEnumerator(Items);
        }

        #endregion
    }
}
