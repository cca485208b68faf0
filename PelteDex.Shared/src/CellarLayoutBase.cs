/*
 * Holds a named cellar layout: a canvas of a given width and height plus a list of cells placed on
 * it. Helpers move, rotate and center a cell while keeping it inside the canvas. Clone and the
 * protected copy constructor produce a copy with cloned cells. FromXElement and ToXElement use the
 * same element names and delegate each cell to CellarCellBase, so a layout round-trips through
 * XML.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using PelteDex.Shared;

namespace PelteDex.Shared
{
    public class CellarLayoutBase : ICellarLayout, IDbItem, IComparable<ICellarLayout>, IComparable, IPelteDexSerializable {
        #region Public Properties

        
        public virtual int RowIndex { get; set; }

        public virtual string LayoutID { get; set; }

        /// <summary>
        /// Exposes LayoutID under the IDbItem name; setting either one changes the same value.
        /// </summary>
        public string ItemID
        {
            get { return LayoutID; }
            set { LayoutID = value; }
        }

        
        public virtual string Name { get; set; }

        
        public virtual string Description { get; set; }

        public virtual IList<ICellarCell> Cells { get; set; }

        public virtual Double Width { get; set; }
        public virtual Double Height { get; set; }

        #endregion

        #region c'tors

        /// <summary>
        /// Each new layout gets a freshly generated id, empty texts, an empty cell list and a 500
        /// by 400 canvas; the other constructors run this first, so Cells is never left null.
        /// </summary>
        public CellarLayoutBase() {
            LayoutID = Galrador.Utils.GenID(true);
            Name = string.Empty;
            Description = string.Empty;
            Cells = new List<ICellarCell>();
            Width = 500;
            Height = 400;
        }


        public CellarLayoutBase(string layoutId, string name, string description, Double width, Double height) : this() {
            LayoutID = layoutId;
            Name = name;
            Description = description;
            Width = width;
            Height = height;
        }


        /// <summary>
        /// Adds a clone of each source cell instead of sharing the source's list.
        /// </summary>
        protected CellarLayoutBase(ICellarLayout layout) : this() {
            LayoutID = layout.LayoutID;
            Name = layout.Name;
            Description = layout.Description;
            Width = layout.Width;
            Height = layout.Height;

            foreach (ICellarCell cell in layout.Cells) {
                Cells.Add(cell.Clone());
            }
        }
        #endregion
        #region Public Methods

        public PointF GetCenter(ICellarCell cell) {
            return GetCenter(new SizeF(Convert.ToSingle(cell.Width), Convert.ToSingle(cell.Height)));
        }

        /// <summary>
        /// Returns the top-left point that centers a cell of this size: on a 500 by 400 layout, a
        /// 100 by 50 cell goes at (200, 175). If either layout dimension is zero or negative, it
        /// returns (0, 0).
        /// </summary>
        public PointF GetCenter(SizeF cellSize) {
            if ((Width > 0) && (Height > 0))
                return new PointF(
                    Convert.ToSingle((Width / 2) - (cellSize.Width/2)),
                    Convert.ToSingle(((Height/2) - (cellSize.Height/2)))
                    );
            
            return new PointF();
        }


        /// <summary>
        /// Clamps at the top edge, so this move never takes Y below 0.
        /// </summary>
        public void MoveCellUp(ICellarCell cell, int numPixels) {
            Double newY = (cell.Y - numPixels);
            cell.Y = (newY < 0) ? 0 : newY;
        }


        /// <summary>
        /// Keeps the cell's bottom on the canvas: with Height 400, a 50-high cell at Y 340 moved by
        /// 20 stops at 350, not 360.
        /// </summary>
        public void MoveCellDown(ICellarCell cell, int numPixels) {
            Double newY = (cell.Y + numPixels);
            cell.Y = (newY > (Height - cell.Height))
                         ? Height - cell.Height
                         : newY;
        }


        public void MoveCellLeft(ICellarCell cell, int numPixels) {
            Double newX = (cell.X - numPixels);
            cell.X = (newX < 0) ? 0 : newX;
        }


        /// <summary>
        /// Same clamp on the right edge, with Width minus the cell width as the largest X.
        /// </summary>
        public void MoveCellRight(ICellarCell cell, int numPixels) {
            Double newX = (cell.X + numPixels);

            cell.X = (newX > (Width - cell.Width))
                         ? Width - cell.Width
                         : newX;
        }


        /// <summary>
        /// Rotation is clamped, not wrapped, to the range -360 to 360: 350 plus 20 gives 360.
        /// </summary>
        public void RotateCell(ICellarCell cell, int degrees) {
            double newRotation = cell.Rotation + degrees;
            if (newRotation > 360)
                cell.Rotation = 360;
            else if (newRotation < -360)
                cell.Rotation = -360;
            else
                cell.Rotation = newRotation;
        }


        public override string ToString() {
            return Name;
        }


        /// <summary>
        /// Keeps the same LayoutID; each cloned cell is cast to CellarCellBase, so a cell whose
        /// Clone returns another type throws here.
        /// </summary>
        public virtual ICellarLayout Clone() {
            ICellarLayout clone = new CellarLayoutBase(LayoutID, Name, Description, Width, Height);

            foreach (ICellarCell cell in Cells) {
                clone.Cells.Add((CellarCellBase) cell.Clone());
            }

            return clone;
        }

        /// <summary>
        /// A missing required element or an unparsable number surfaces only as a PelteDexException;
        /// width and height are parsed with the invariant culture.
        /// </summary>
        public static CellarLayoutBase FromXElement(XElement element) {
            try {
                CellarLayoutBase layout = new CellarLayoutBase {
                                                          LayoutID = Galrador.HtmlUtils.HtmlDecode(element.Element("id").Value),
                                                          Name = Galrador.HtmlUtils.HtmlDecode(element.Element("name").Value),
                                                          Description = Galrador.HtmlUtils.HtmlDecode(element.Element("description").Value),
                                                          Width = Convert.ToDouble(element.Element("width").Value, CultureInfo.InvariantCulture),
                                                          Height = Convert.ToDouble(element.Element("height").Value, CultureInfo.InvariantCulture)
                                                      };

                // A missing cells element is treated as an empty one, so layouts without cells
                // still load.
                XElement cellElements = element.Element("cells") ?? new XElement("cells");
                var cells = cellElements.Elements("cell");

                if (cells.Any()) {
                    foreach (XElement cell in cells) {
                        // A bad cell is reported and skipped rather than failing the whole layout.
                        try {
                            layout.Cells.Add(CellarCellBase.FromXElement(cell));
                        } catch {
                            Console.WriteLine("Invalid cell in {0}", layout.Name);
                        }
                    }
                }

                return layout;
            } catch {
                throw new PelteDexException("Invalid layout");
            }
        }

        /// <summary>
        /// Cells that are not CellarCellBase, or that fail to serialize, are reported and left out
        /// of the output.
        /// </summary>
        public virtual XElement ToXElement() {
            XElement cells = new XElement("cells");

            foreach (ICellarCell cell in Cells) {
                try {
                    cells.Add(((CellarCellBase)cell).ToXElement());
                } catch(Exception ex) {
                    Console.WriteLine("Error exporting cell: {0}", ex.Message);
                }
            }

            // Text fields are HTML-encoded to match the decoding in FromXElement, and XElement
            // writes the numbers in invariant form, which that method parses back.
            XElement layout = new XElement("layout",
                                           new XElement("id", Galrador.HtmlUtils.HtmlEncode(LayoutID.ToString())),
                                           new XElement("name", Galrador.HtmlUtils.HtmlEncode(Name)),
                                           new XElement("description", Galrador.HtmlUtils.HtmlEncode(Description)),
                                           new XElement("width", Width),
                                           new XElement("height", Height),
                                           cells
                );

            return layout;
        }


        #endregion

        #region IComparable Members

        /// <summary>
        /// Anything that is not an ICellarLayout, null included, sorts before this layout. Equal
        /// lowercased names fall back to hash codes, so same-named layouts usually get an arbitrary
        /// order rather than 0.
        /// </summary>
        public int CompareTo(Object obj) {
            var other = obj as ICellarLayout;
            if (other == null) return 1;

            int nameBasedSort = Name.ToLower(CultureInfo.InvariantCulture).CompareTo(other.Name.ToLower(CultureInfo.InvariantCulture));
            if (nameBasedSort != 0) return nameBasedSort;

            return GetHashCode().CompareTo(obj.GetHashCode());
        }

        #endregion

        #region IComparable<ICellarLayout> Members

        /// <summary>
        /// Typed form of the same rule: null first, then lowercased name, then hash code.
        /// </summary>
        public int CompareTo(ICellarLayout other) {
            if (other == null) return 1;

            int nameBasedSort = Name.ToLower(CultureInfo.InvariantCulture).CompareTo(other.Name.ToLower(CultureInfo.InvariantCulture));
            if (nameBasedSort != 0) return nameBasedSort;

            return GetHashCode().CompareTo(other.GetHashCode());
        }

        #endregion
    }
}
