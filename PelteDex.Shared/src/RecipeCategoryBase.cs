/*
 * Holds one category's ID, name and optional parent ID, sorts categories by name ignoring case,
 * and turns a category into a category XML element and back. The XML constructor reads the same
 * id, name and parentid elements that ToXElement writes, so the two must change together.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using Galrador;

namespace PelteDex.Shared
{
    /// <summary>
    /// A category that recipes, wines and drinks can be filed under. Categories can be nested
    /// through ParentID.
    /// </summary>
    public class RecipeCategoryBase : IRecipeCategory, IComparable, IPelteDexSerializable
    {
        public virtual int RowIndex { get; set; }

        public virtual string CategoryID { get; set; }

        public virtual string Name { get; set; }

        public virtual string ParentID { get; set; }

        public RecipeCategoryBase()
        {
            // Assigns an ID from Utils.GenID, so a category built with no arguments still has one;
            // the other constructors run this first and then overwrite it.
            CategoryID = Utils.GenID(true);
            Name = String.Empty;
        }

        public RecipeCategoryBase(string categoryId, string name, string parentId) : this()
        {
            CategoryID = categoryId;
            Name = name;
            ParentID = parentId;
        }

        public RecipeCategoryBase(XElement element) : this()
        {
            try {
                CategoryID = HtmlUtils.HtmlDecode(element.Element("id").Value);
                Name = HtmlUtils.HtmlDecode(element.Element("name").Value);
                var parent = element.Element("parentid");
                // An absent or empty parentid gives null, matching ToXElement, which writes an
                // empty element for a null ParentID, so a top-level category keeps a null parent
                // through a round trip.
                ParentID = (parent == null || parent.Value.Length == 0) ? null : HtmlUtils.HtmlDecode(parent.Value);
            } catch {
                // A missing id or name element makes Value throw, and that failure reaches callers
                // as this PelteDexException.
                throw new PelteDexException("Invalid category");
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public virtual IRecipeCategory Clone()
        {
            return new RecipeCategoryBase(CategoryID, Name, ParentID) { RowIndex = RowIndex };
        }

        public virtual XElement ToXElement()
        {
            return new XElement("category",
                new XElement("id", HtmlUtils.HtmlEncode(CategoryID)),
                new XElement("name", HtmlUtils.HtmlEncode(Name)),
                new XElement("parentid", HtmlUtils.HtmlEncode(ParentID ?? String.Empty)));
        }

        public virtual int CompareTo(object obj)
        {
            var other = obj as IRecipeCategory;
            if (other == null) {
                return 1;
            }

            // Lowercasing both names first makes case irrelevant: "fish" against "Apple" compares
            // "fish" with "apple" and gives a positive result.
            return Name.ToLower(CultureInfo.InvariantCulture).CompareTo(other.Name.ToLower(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Orders categories by name, ignoring case.
    /// </summary>
    public class RecipeCategoryComparer : IComparer<IRecipeCategory>
    {
        public int Compare(IRecipeCategory x, IRecipeCategory y)
        {
            if (x != null && y != null) {
                return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
            }
            // Null categories sort after any non-null one, and two nulls count as equal.
            if (x == null) {
                return y == null ? 0 : 1;
            }
            return -1;
        }
    }
}
