/*
 * Holds a named shopping list with its items and last-modified time, and converts it to and from a
 * list XML element. Its items are written by each item's own ToXElement and read back as
 * ShoppingListItemBase. A bad item is logged to the console and skipped in both directions, while
 * a list without a readable id or name fails as a whole.
 */
using System.Xml.Linq;
using Galrador;
using System;
using System.Collections;
using System.Collections.Generic;

namespace PelteDex.Shared
{
	public class ShoppingListBase : IShoppingList, IEnumerable, IDbItem, IPelteDexSerializable
	{
		#region Public properties
		public virtual int RowIndex { get; set; }
		public virtual string ID { get; set; }
		public virtual string Name { get; set; }
		public virtual IList<IShoppingListItem> Items { get; set; }
		public virtual DateTime LastModified { get; set; }
		#endregion
		
		#region Constructors
		public ShoppingListBase()
		{
			ID = Galrador.Utils.GenID(true);
			Name = String.Empty;
			Items = new List<IShoppingListItem>();
			// LastModified starts at local time; ToXElement converts it to UTC before writing it.
			LastModified = DateTime.Now;
		}
		
		public ShoppingListBase(string id, string name, DateTime lastModified)
			: this()
		{
			ID = id;
			Name = name;
			LastModified = lastModified;
		}
		#endregion

		public override string ToString()
		{
			// Uses the singular only for exactly one item: "Groceries (1 item)", "Groceries (3
			// items)".
			return String.Format("{0} ({1} {2})", Name, Items.Count, Items.Count == 1 ? "item" : "items");
		}

		public int CompareTo(object obj)
		{
			IShoppingList list = obj as IShoppingList;
			if (list == null) {
				// A null or non-list argument sorts before this list; unlike ShoppingListComparer,
				// the name comparison below does not ignore case.
				return 1;
			}

			return Name.CompareTo(list.Name);
		}

		public IEnumerator GetEnumerator()
		{
			return new ShoppingListEnumerator(Items);
		}

		/// <summary>
		/// Converts this shopping list to an XML representation
		/// </summary>
		public virtual XElement ToXElement()
		{
			XElement itemsElem = new XElement("items");

			foreach(IShoppingListItem item in Items)
			{
				try 
				{
					// An item that is not IPelteDexSerializable or fails to serialize is logged
					// and left out, so the exported list can have fewer items than Items.
					itemsElem.Add(((IPelteDexSerializable)item).ToXElement());
				}
				catch(Exception e)
				{
					Console.WriteLine("Error exporting item {0} in list '{1}': {2}", item.Name, Name, e.Message);
				}
			}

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
		public static ShoppingListBase FromXElement(XElement element)
		{
			ShoppingListBase list;
			IEnumerable<XElement> itemElems;

			try
			{
				list = new ShoppingListBase();
				list.ID = HtmlUtils.HtmlDecode(element.Element("id").Value);
				list.Name = HtmlUtils.HtmlDecode(element.Element("name").Value);
				// A list without lastmod gets the current UTC time, and one without items gets an
				// empty list, instead of failing.
				list.LastModified = DateTime.Parse((element.Element("lastmod") ?? new XElement("lastmod", DateTime.UtcNow.ToString("R"))).Value);
				itemElems = (element.Element("items") ?? new XElement("items")).Elements("item");

				foreach (XElement itemElem in itemElems)
				{
					try
					{
						var item = new ShoppingListItemBase(itemElem);
						item.ListID = list.ID;
						list.Items.Add(item);
					}
					catch
					{
						Console.WriteLine("Invalid item in shopping list {0}", list.Name);
					}
				}
			}
			catch
			{
				throw new PelteDexException("Invalid shopping list");
			}

			return list;
		}
	}
}
