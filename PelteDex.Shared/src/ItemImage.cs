/*
 * Holds one image file linked to an item by ItemID and ItemType, and moves it to and from XML. The
 * default constructor sets a generated ID, ItemTypes.None and empty strings. The five-argument
 * constructor runs it first and then overwrites every field. ToXElement writes the child elements
 * id, itemid, itemtype, filename and caption; FromXElement reads the same names back. Every text
 * field is HTML-encoded on write and decoded on read, except itemtype, which is stored as the enum
 * name. ItemImageComparer groups images by item and then orders them by file name.
 */
using System.Xml.Linq;
using Galrador;
using System;
using System.Collections.Generic;

namespace PelteDex.Shared
{
    /// <summary>
    /// An image file attached to an item (a recipe, wine, food, serving or nutrient).
    /// </summary>
    public class ItemImage : IItemImage, IPelteDexSerializable
    {
        public virtual int RowIndex { get; set; }

        public virtual string ImageID { get; set; }

        public virtual string ItemID { get; set; }

        public virtual ItemTypes ItemType { get; set; }

        public virtual string Filename { get; set; }

        public virtual string Caption { get; set; }

        /// <summary>
        /// The image's ID, the same as ImageID.
        /// </summary>
        public string ID
        {
            get { return ImageID; }
            set { ImageID = value; }
        }

        public ItemImage()
        {
            // The generated ID is overwritten when the five-argument constructor runs after this
            // one.
            ImageID = Galrador.Utils.GenID(true);
            ItemID = String.Empty;
            ItemType = ItemTypes.None;
            Filename = String.Empty;
            Caption = String.Empty;
        }

        public ItemImage(string imageId, string itemId, ItemTypes itemType, string filename, string caption) : this()
        {
            ImageID = imageId;
            ItemID = itemId;
            ItemType = itemType;
            Filename = filename;
            Caption = caption;
        }

        public override string ToString()
        {
            // A caption "Front" with the file "a.jpg" gives "Front (a.jpg)". An empty caption
            // leaves a leading space.
            return String.Format("{0} ({1})", Caption, Filename);
        }

        public virtual IItemImage Clone()
        {
            // RowIndex is not a constructor parameter, so it is copied in the initializer to keep
            // the clone tied to the same table row.
            return new ItemImage(ImageID, ItemID, ItemType, Filename, Caption) { RowIndex = RowIndex };
        }

        public static ItemImage FromXElement(XElement element)
        {
            try {
                // The itemtype text is not HTML-decoded. Enum.Parse matches it to an ItemTypes
                // name case-insensitively, and it also accepts a numeric string. An unknown name,
                // or any missing child element (null Value access), ends in the catch below.
                return new ItemImage(
                    HtmlUtils.HtmlDecode(element.Element("id").Value),
                    HtmlUtils.HtmlDecode(element.Element("itemid").Value),
                    (ItemTypes)Enum.Parse(typeof(ItemTypes), element.Element("itemtype").Value, true),
                    HtmlUtils.HtmlDecode(element.Element("filename").Value),
                    HtmlUtils.HtmlDecode(element.Element("caption").Value));
            } catch {
                throw new PelteDexException("Invalid item image");
            }
        }

        public virtual XElement ToXElement()
        {
            // The itemtype element gets the enum's name through ToString, which is the form
            // FromXElement parses back. RowIndex is not written.
            return new XElement("itemimage",
                new XElement("id", HtmlUtils.HtmlEncode(ImageID)),
                new XElement("itemid", HtmlUtils.HtmlEncode(ItemID)),
                new XElement("itemtype", ItemType),
                new XElement("filename", HtmlUtils.HtmlEncode(Filename)),
                new XElement("caption", HtmlUtils.HtmlEncode(Caption)));
        }
    }

    /// <summary>
    /// Orders item images by the item they belong to, then by file name.
    /// </summary>
    public class ItemImageComparer : IComparer<ItemImage>
    {
        /// <summary>
        /// ItemID is compared ordinally, so case matters: "B" sorts before "a". File names are
        /// compared ordinally but ignoring case. Non-null images sort before nulls, and two nulls
        /// are equal.
        /// </summary>
        public int Compare(ItemImage x, ItemImage y)
        {
            if (x != null && y != null) {
                int result = string.Compare(x.ItemID, y.ItemID, StringComparison.Ordinal);
                if (result != 0) {
                    return result;
                }
                return string.Compare(x.Filename, y.Filename, StringComparison.OrdinalIgnoreCase);
            }
            if (x == null) {
                return y == null ? 0 : 1;
            }
            return -1;
        }
    }
}
