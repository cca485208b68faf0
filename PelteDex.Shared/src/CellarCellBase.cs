/*
 * Describes one bottle slot of a cellar layout and converts it to and from a cell XML element.
 * Text is HTML-encoded and numbers are written in invariant culture, and FromXElement reverses
 * both. The bottle type is nested as its own element, but the wine is stored by ID only, so
 * reading a cell back gives a WineBase that holds just WineID. Cells sort top to bottom, then left
 * to right.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Galrador;

namespace PelteDex.Shared
{
    /// <summary>
    /// A place for one bottle in a cellar layout: its position, size and rotation, the kind of
    /// bottle it takes and the wine it holds.
    /// </summary>
    public class CellarCellBase : ICellarCell, IPelteDexSerializable
    {
        public virtual int RowIndex { get; set; }
        public virtual string CellID { get; set; }
        public virtual string LayoutID { get; set; }
        public virtual double X { get; set; }
        public virtual double Y { get; set; }
        public virtual double Rotation { get; set; }
        public virtual double Width { get; set; }
        public virtual double Height { get; set; }
        public virtual IWineBottle BottleType { get; set; }
        public virtual IWine Contents { get; set; }

        /// <summary>
        /// A new cell gets a fresh ID, an empty layout ID and a 100 by 100 size at position 0,0
        /// with no rotation.
        /// </summary>
        public CellarCellBase()
        {
            CellID = Utils.GenID(true);
            LayoutID = String.Empty;
            Width = 100;
            Height = 100;
        }

        /// <summary>
        /// Chaining to this() first generates an ID, which the argument then replaces. RowIndex,
        /// BottleType and Contents stay at their defaults.
        /// </summary>
        public CellarCellBase(string cellId, string layoutId, double x, double y, double rotation, double width, double height) : this()
        {
            CellID = cellId;
            LayoutID = layoutId;
            X = x;
            Y = y;
            Rotation = rotation;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Copies the other cell's fields and takes its BottleType and Contents as they are,
        /// without calling Clone on them as Clone does.
        /// </summary>
        protected CellarCellBase(ICellarCell cell) : this(cell.CellID, cell.LayoutID, cell.X, cell.Y, cell.Rotation, cell.Width, cell.Height)
        {
            RowIndex = cell.RowIndex;
            BottleType = cell.BottleType;
            Contents = cell.Contents;
        }

        public override string ToString()
        {
            return string.Format("Cell {0},{1} ({2} degrees)", X, Y, Rotation);
        }

        /// <summary>
        /// The clone keeps the same CellID and LayoutID, and the bottle type and wine are cloned
        /// only when present. RowIndex is not passed to the constructor, so the clone's RowIndex is
        /// 0.
        /// </summary>
        public virtual ICellarCell Clone()
        {
            var clone = new CellarCellBase(CellID, LayoutID, X, Y, Rotation, Width, Height);
            if (BottleType != null) {
                clone.BottleType = BottleType.Clone();
            }
            if (Contents != null) {
                clone.Contents = Contents.Clone();
            }
            return clone;
        }

        /// <summary>
        /// A missing element or an unparsable number is replaced by PelteDexException("Invalid
        /// cell"), and the original exception is not kept.
        /// </summary>
        public static CellarCellBase FromXElement(XElement element)
        {
            try {
                var cell = new CellarCellBase(
                    HtmlUtils.HtmlDecode(element.Element("id").Value),
                    HtmlUtils.HtmlDecode(element.Element("layoutid").Value),
                    Convert.ToDouble(element.Element("x").Value, CultureInfo.InvariantCulture),
                    Convert.ToDouble(element.Element("y").Value, CultureInfo.InvariantCulture),
                    Convert.ToDouble(element.Element("rotation").Value, CultureInfo.InvariantCulture),
                    Convert.ToDouble(element.Element("width").Value, CultureInfo.InvariantCulture),
                    Convert.ToDouble(element.Element("height").Value, CultureInfo.InvariantCulture));

                if (element.Element("winebottle") != null) {
                    // The whole cell element is handed on, not the winebottle child that was
                    // tested for.
                    cell.BottleType = WineBottleBase.FromXElement(element);
                }

                var wineId = element.Element("wineid");
                // An empty or missing wineid leaves Contents null, which is the same as a cell
                // with no wine.
                if (wineId != null && wineId.Value.Length > 0) {
                    cell.Contents = new WineBase { WineID = HtmlUtils.HtmlDecode(wineId.Value) };
                }

                return cell;
            } catch {
                throw new PelteDexException("Invalid cell");
            }
        }

        public virtual XElement ToXElement()
        {
            var element = new XElement("cell",
                new XElement("id", HtmlUtils.HtmlEncode(CellID)),
                new XElement("layoutid", HtmlUtils.HtmlEncode(LayoutID)),
                new XElement("x", X.ToString(CultureInfo.InvariantCulture)),
                new XElement("y", Y.ToString(CultureInfo.InvariantCulture)),
                new XElement("rotation", Rotation.ToString(CultureInfo.InvariantCulture)),
                new XElement("width", Width.ToString(CultureInfo.InvariantCulture)),
                new XElement("height", Height.ToString(CultureInfo.InvariantCulture)));

            // A bottle type that does not implement IPelteDexSerializable is left out of the
            // element without any error.
            var bottle = BottleType as IPelteDexSerializable;
            if (bottle != null) {
                element.Add(bottle.ToXElement());
            }
            if (Contents != null) {
                element.Add(new XElement("wineid", HtmlUtils.HtmlEncode(Contents.WineID)));
            }
            return element;
        }

        /// <summary>
        /// Sorts by Y, then by X. Cells at (50,0) and (10,20) put the first one earlier because 0
        /// &lt; 20. A null other returns 1, so null sorts before this cell.
        /// </summary>
        public int CompareTo(ICellarCell other)
        {
            if (other == null) {
                return 1;
            }

            int result = Y.CompareTo(other.Y);
            if (result != 0) {
                return result;
            }
            return X.CompareTo(other.X);
        }

        /// <summary>
        /// Any object that is not an ICellarCell is treated as null and gives 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo(obj as ICellarCell);
        }
    }
}
