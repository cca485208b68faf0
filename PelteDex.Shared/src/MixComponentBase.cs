/*
 * Represents a drink component and its use in one drink, and converts both to and from XML.
 * MixComponentBase holds the shared fields: ID, name, description, image name and proof.
 * MixedComponentBase adds the drink ID and percentage. Each constructor chains to the
 * parameterless one, which generates an ID, and then overwrites the fields it is given. ToXElement
 * writes text fields HTML-encoded and numbers in the invariant culture, and FromXElement reverses
 * both, so an element round-trips; RowIndex is the one field left out of the XML.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Galrador;

namespace PelteDex.Shared
{
    /// <summary>
    /// A spirit, mixer or other component that mixed drinks are made from.
    /// </summary>
    public class MixComponentBase : IMixComponent, IPelteDexSerializable
    {
        /// <summary>
        /// Only the copy constructors carry RowIndex over; XML never stores it, so a component read
        /// by FromXElement has RowIndex 0.
        /// </summary>
        public virtual int RowIndex { get; set; }
        public virtual string ComponentID { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }
        public virtual string ImageName { get; set; }
        /// <summary>
        /// Stays 0 after the parameterless constructor; ToXElement writes it in the invariant
        /// culture, so 40.5 is always written "40.5" and never "40,5".
        /// </summary>
        public virtual double Proof { get; set; }

        public MixComponentBase()
        {
            // Every other constructor reaches this one first, so a component always has an ID,
            // even when a caller later overwrites it.
            ComponentID = Utils.GenID(true);
            Name = String.Empty;
            Description = String.Empty;
            ImageName = String.Empty;
        }

        /// <summary>
        /// Runs this() first, so the generated ID and empty strings are set and then replaced by
        /// the arguments.
        /// </summary>
        public MixComponentBase(string componentId, string name, string description, string imageName, double proof) : this()
        {
            ComponentID = componentId;
            Name = name;
            Description = description;
            ImageName = imageName;
            Proof = proof;
        }

        public MixComponentBase(IMixComponent component)
            : this(component.ComponentID, component.Name, component.Description, component.ImageName, component.Proof)
        {
            // The five-argument constructor takes no row index, so the copy constructor sets
            // RowIndex here.
            RowIndex = component.RowIndex;
        }

        public override string ToString()
        {
            return Name;
        }

        public virtual IMixComponent Clone()
        {
            // Builds the copy with the copy constructor, so it has the same ID and RowIndex and is
            // not a new component.
            return new MixComponentBase(this);
        }

        public static MixComponentBase FromXElement(XElement element)
        {
            try {
                // A missing child makes Element return null, and reading Value then throws; that
                // error, or a proof that is not a number, becomes the PelteDexException below.
                return new MixComponentBase(
                    HtmlUtils.HtmlDecode(element.Element("id").Value),
                    HtmlUtils.HtmlDecode(element.Element("name").Value),
                    HtmlUtils.HtmlDecode(element.Element("description").Value),
                    HtmlUtils.HtmlDecode(element.Element("imagename").Value),
                    Convert.ToDouble(element.Element("proof").Value, CultureInfo.InvariantCulture));
            } catch {
                // The original exception is dropped, so callers see only the message and the
                // default Code of -1.
                throw new PelteDexException("Invalid component");
            }
        }

        public virtual XElement ToXElement()
        {
            // Children are found by name in FromXElement, so their order here is not needed for
            // reading back.
            return new XElement("mixcomponent",
                new XElement("id", HtmlUtils.HtmlEncode(ComponentID)),
                new XElement("name", HtmlUtils.HtmlEncode(Name)),
                new XElement("description", HtmlUtils.HtmlEncode(Description)),
                new XElement("imagename", HtmlUtils.HtmlEncode(ImageName)),
                new XElement("proof", Proof.ToString(CultureInfo.InvariantCulture)));
        }
    }

    /// <summary>
    /// A component as used in one mixed drink, with the share of the drink it makes up.
    /// </summary>
    public class MixedComponentBase : MixComponentBase, IMixedComponent
    {
        public virtual string DrinkID { get; set; }
        /// <summary>
        /// Stays 0 when built from a plain IMixComponent or by the parameterless constructor.
        /// </summary>
        public virtual double Percentage { get; set; }

        public MixedComponentBase()
        {
            DrinkID = String.Empty;
        }

        public MixedComponentBase(string componentId, string name, string description, string imageName, double proof, string drinkId, double percentage)
            : base(componentId, name, description, imageName, proof)
        {
            DrinkID = drinkId;
            Percentage = percentage;
        }

        public MixedComponentBase(IMixComponent component) : base(component)
        {
            // A plain component has no drink, so DrinkID is empty and Percentage keeps its default
            // of 0.
            DrinkID = String.Empty;
        }

        public MixedComponentBase(IMixedComponent component) : base(component)
        {
            DrinkID = component.DrinkID;
            Percentage = component.Percentage;
        }

        public override string ToString()
        {
            // Percentage is formatted in the current culture; for example Name "Rum" with
            // Percentage 40 gives "Rum (40%)".
            return String.Format("{0} ({1}%)", Name, Percentage);
        }

        /// <summary>
        /// Hides the base Clone rather than overriding it, so a call made through a
        /// MixComponentBase-typed reference runs the base method and returns a plain
        /// MixComponentBase without DrinkID or Percentage.
        /// </summary>
        public new virtual IMixedComponent Clone()
        {
            return new MixedComponentBase(this);
        }

        public new static MixedComponentBase FromXElement(XElement element)
        {
            try {
                // Needs all seven children; an element written by the base ToXElement has no
                // drinkid or percentage, so it fails here.
                return new MixedComponentBase(
                    HtmlUtils.HtmlDecode(element.Element("id").Value),
                    HtmlUtils.HtmlDecode(element.Element("name").Value),
                    HtmlUtils.HtmlDecode(element.Element("description").Value),
                    HtmlUtils.HtmlDecode(element.Element("imagename").Value),
                    Convert.ToDouble(element.Element("proof").Value, CultureInfo.InvariantCulture),
                    HtmlUtils.HtmlDecode(element.Element("drinkid").Value),
                    Convert.ToDouble(element.Element("percentage").Value, CultureInfo.InvariantCulture));
            } catch {
                throw new PelteDexException("Invalid component");
            }
        }

        public override XElement ToXElement()
        {
            // Reuses the five base children, renames the root and appends the two extra ones, so
            // the layout stays in step with the base method.
            var element = base.ToXElement();
            element.Name = "mixedcomponent";
            element.Add(new XElement("drinkid", HtmlUtils.HtmlEncode(DrinkID)),
                new XElement("percentage", Percentage.ToString(CultureInfo.InvariantCulture)));
            return element;
        }
    }
}
