/*
 * Holds a cooking-dictionary term and its meaning and converts it to and from a definition
 * element, with text HTML-encoded and the meaning stored under the element name meaning.
 * DefinitionComparer sorts terms case-insensitively and puts nulls last.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Galrador;

namespace PelteDex.Shared
{
    /// <summary>
    /// A term of the cooking dictionary and its meaning.
    /// </summary>
    public class DefinitionBase : IDefinition, IPelteDexSerializable
    {
        public virtual int DefinitionID { get; set; }
        public virtual string Term { get; set; }
        public virtual string Definition { get; set; }

        /// <summary>
        /// A new definition starts with ID -1 and an empty term and meaning.
        /// </summary>
        public DefinitionBase()
        {
            DefinitionID = -1;
            Term = String.Empty;
            Definition = String.Empty;
        }

        public DefinitionBase(int definitionId, string term, string definition) : this()
        {
            DefinitionID = definitionId;
            Term = term;
            Definition = definition;
        }

        public override string ToString()
        {
            return Term;
        }

        /// <summary>
        /// Convert.ToInt32 reads the ID in the current culture. A missing element or a non-numeric
        /// ID raises PelteDexException("Invalid Definition").
        /// </summary>
        public static DefinitionBase FromXElement(XElement element)
        {
            try {
                return new DefinitionBase(
                    Convert.ToInt32(element.Element("id").Value),
                    HtmlUtils.HtmlDecode(element.Element("term").Value),
                    HtmlUtils.HtmlDecode(element.Element("meaning").Value));
            } catch {
                throw new PelteDexException("Invalid Definition");
            }
        }

        public virtual XElement ToXElement()
        {
            // The ID is written as a plain number and is not encoded, unlike the text fields.
            return new XElement("definition",
                new XElement("id", DefinitionID),
                new XElement("term", HtmlUtils.HtmlEncode(Term)),
                new XElement("meaning", HtmlUtils.HtmlEncode(Definition)));
        }
    }

    /// <summary>
    /// Orders definitions by term, ignoring case.
    /// </summary>
    public class DefinitionComparer : IComparer<IDefinition>
    {
        public int Compare(IDefinition x, IDefinition y)
        {
            if (x != null && y != null) {
                return string.Compare(x.Term, y.Term, StringComparison.CurrentCultureIgnoreCase);
            }
            // A null definition sorts after any non-null one, and two nulls compare as equal.
            if (x == null) {
                return y == null ? 0 : 1;
            }
            return -1;
        }
    }
}
