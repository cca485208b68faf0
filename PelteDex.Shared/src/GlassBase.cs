/*
 * Holds one drinking-glass record and moves it to and from XML. The default constructor sets a
 * freshly generated ID and empty strings. The four-argument constructor runs the default one first
 * and then overwrites every field, so the generated ID is replaced. FromXElement and ToXElement
 * mirror each other: every text field is HTML-encoded on write and decoded on read, under the
 * child elements id, name, description and imagename. GlassComparer sorts glasses by name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Galrador;

namespace PelteDex.Shared
{
    /// <summary>
    /// A kind of glass a mixed drink is served in.
    /// </summary>
    public class GlassBase : IGlass, IPelteDexSerializable
    {
        public virtual int RowIndex { get; set; }
        public virtual string GlassID { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public virtual string ImageName { get; set; }

        public GlassBase()
        {
            GlassID = Utils.GenID(true);
            Name = String.Empty;
            Description = String.Empty;
            ImageName = String.Empty;
        }

        public GlassBase(string glassId, string name, string description, string imageName) : this()
        {
            GlassID = glassId;
            Name = name;
            Description = description;
            ImageName = imageName;
        }

        public override string ToString()
        {
            return Name;
        }

        public virtual IGlass Clone()
        {
            // The constructor has no RowIndex parameter, so it is copied in the initializer;
            // without that, the clone would have RowIndex 0.
            return new GlassBase(GlassID, Name, Description, ImageName) { RowIndex = RowIndex };
        }

        public static GlassBase FromXElement(XElement element)
        {
            // If any of the four child elements is missing, Element returns null and reading Value
            // throws NullReferenceException. The catch turns that, or any other failure, into the
            // same PelteDexException, with no inner exception attached.
            try {
                return new GlassBase(
                    HtmlUtils.HtmlDecode(element.Element("id").Value),
                    HtmlUtils.HtmlDecode(element.Element("name").Value),
                    HtmlUtils.HtmlDecode(element.Element("description").Value),
                    HtmlUtils.HtmlDecode(element.Element("imagename").Value));
            } catch {
                throw new PelteDexException("Invalid glass");
            }
        }

        public virtual XElement ToXElement()
        {
            // RowIndex is not written, so a glass read back with FromXElement has RowIndex 0.
            return new XElement("glass",
                new XElement("id", HtmlUtils.HtmlEncode(GlassID)),
                new XElement("name", HtmlUtils.HtmlEncode(Name)),
                new XElement("description", HtmlUtils.HtmlEncode(Description)),
                new XElement("imagename", HtmlUtils.HtmlEncode(ImageName)));
        }
    }

    /// <summary>
    /// Orders glasses by name, ignoring case.
    /// </summary>
    public class GlassComparer : IComparer<IGlass>
    {
        /// <summary>
        /// Non-null glasses sort before nulls, and two nulls compare equal. Names compare
        /// case-insensitively under the current culture, so "Flute" and "flute" tie.
        /// </summary>
        public int Compare(IGlass x, IGlass y)
        {
            if (x != null && y != null) {
                return string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
            }
            if (x == null) {
                return y == null ? 0 : 1;
            }
            return -1;
        }
    }
}
