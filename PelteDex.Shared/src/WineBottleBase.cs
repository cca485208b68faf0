/*
 * Holds a wine bottle's ID, name, image name, size and rotation, orders bottles by name, and
 * writes them to and reads them from a winebottle XML element. Every constructor runs the
 * parameterless one first, so the defaults are set and an ID is generated before the passed values
 * replace them. ToXElement writes the same child elements that FromXElement reads back.
 */
using System.Xml.Linq;
using System;
using System.Globalization;
using Galrador;

namespace PelteDex.Shared
{
	public class WineBottleBase : IWineBottle, IDbItem, IComparable<IWineBottle>, IComparable, IPelteDexSerializable
	{
		#region Public properties
		public virtual int RowIndex { get; set; }
		public virtual string BottleID { get; set; }
		public virtual string Name { get; set; }
		/// <summary>
		/// ItemID is another name for BottleID, so setting either one changes both.
		/// </summary>
		public string ItemID {
			get {
				return BottleID;
			}
			set {
				BottleID = value;
			}
		}

		public virtual string ImageName { get; set; }

		public virtual double Width { get; set; }
		public virtual double Height { get; set; }
		public virtual double Rotation { get; set; }
		#endregion
		
		#region Constructors
		public WineBottleBase()
		{
			// A fresh ID comes from Galrador.Utils.GenID, and the other constructors then
			// overwrite it.
			BottleID = Galrador.Utils.GenID(true);
			Name = string.Empty;
			ImageName = string.Empty;
			Rotation = 0.0;
			Width = 100;
			Height = 100;
		}

		public WineBottleBase(string bottleId, string name, string image, double rotation, double width, double height) : this()
		{
			BottleID = bottleId;
			Name = name;
			ImageName = image;
			Rotation = rotation;
			Width = width;
			Height = height;
		}
		
		protected WineBottleBase(IWineBottle bottle) : this()
		{
			BottleID = bottle.BottleID;
			Rotation = bottle.Rotation;
			Width = bottle.Width;
			Height = bottle.Height;
			Name = bottle.Name;
			ImageName = bottle.ImageName;
		}
		#endregion
		
		public override string ToString()
		{
			return string.Format("Bottle {0} ({1})", Name, ImageName);
		}
		
		/// <summary>
		/// The copy keeps the same BottleID, and a subclass that does not override Clone gets a
		/// plain WineBottleBase back.
		/// </summary>
		public virtual IWineBottle Clone()
		{
			return new WineBottleBase(BottleID, Name, ImageName, Rotation, Width, Height);
		}

		/// <summary>
		/// Anything that is not an IWineBottle, null included, returns 1, so this bottle sorts
		/// after it.
		/// </summary>
		public int CompareTo(object obj)
		{
			IWineBottle bottle = obj as IWineBottle;
			if (bottle == null) {
				return 1;
			}
			return CompareTo(bottle);
		}

		public int CompareTo(IWineBottle other)
		{
			if (other == null) {
				return 1;
			}

			return Name.CompareTo(other.Name);
		}

		public static WineBottleBase FromXElement(XElement element)
		{
			try
			{
				// Accepts either a parent element holding a winebottle child or the winebottle
				// element itself.
				var winebottle = element.Element("winebottle") ?? element;

				var bottle = new WineBottleBase
								 {
									 BottleID = winebottle.Element("bottleid").Value.HtmlDecode(),
									 Name = winebottle.Element("name").Value.HtmlDecode(),
									 ImageName = winebottle.Element("image").Value.HtmlDecode(),
									 Rotation = Convert.ToDouble(winebottle.Element("rotation").Value, CultureInfo.InvariantCulture),
									 Width = Convert.ToDouble(winebottle.Element("width").Value, CultureInfo.InvariantCulture),
									 Height = Convert.ToDouble(winebottle.Element("height").Value, CultureInfo.InvariantCulture)
								 };

				return bottle;
			}
			catch
			{
				// A missing child element or an unparsable number ends up here and is rethrown as
				// a PelteDexException, without the original exception.
				throw new PelteDexException("Invalid bottle");
			}
		}

		public virtual XElement ToXElement()
		{
			// XElement writes the doubles in XmlConvert form, which the invariant-culture parse in
			// FromXElement can read back.
			var x = new XElement("winebottle",
								 new XElement("bottleid", BottleID.HtmlEncode()),
								 new XElement("name", Name.HtmlEncode()),
								 new XElement("image", ImageName),
								 new XElement("rotation", Rotation),
								 new XElement("width", Width),
								 new XElement("height", Height));
			return x;
		}
	}
}
