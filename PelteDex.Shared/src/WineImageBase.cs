/*
 * Describes an image attached to a wine. ItemID identifies the wine and ID identifies the image,
 * with a caption and a bottle-label flag alongside. Instances can be built from values, from other
 * images, or from a "wineimage" XML element. File locations come from SnapshotBLL using ItemID and
 * ID, and ToXElement writes the same element names the XML constructor reads.
 */
namespace PelteDex.Shared
{
    using System;
    using System.Xml.Linq;
    using Galrador;
    using PelteDex.Core;
    using PelteDex.Shared;

    public class WineImageBase : IWineImage, IItemImage, IDbItem
	{
        public virtual int RowIndex { get; set; }

		public virtual string ItemID { get; set; }

        public virtual string ID { get; set; }

        public virtual string Caption { get; set; }
        
        public virtual bool IsBottleLabel { get; set; }

		public WineImageBase()
		{
			Caption = string.Empty;
		}

		public WineImageBase(string wineId, string id, string caption, bool isBottleLabel)
			: this()
		{
			Caption = caption;
			ID = id;
			IsBottleLabel = isBottleLabel;
			ItemID = wineId;
		}

		public WineImageBase(IWineImage image)
			: this()
		{
			Caption = image.Caption;
			ID = image.ID;
			IsBottleLabel = image.IsBottleLabel;
			ItemID = image.ItemID;
			// Unlike the IItemImage overload, this copy also takes IsBottleLabel and RowIndex.
			// Which overload runs depends on the argument's static type.
			RowIndex = image.RowIndex;
		}

		public WineImageBase(XElement element)
			: this()
		{
			try
			{
				// Caption is optional and becomes empty when absent, but id, isbottlelabel and
				// wineid are required. Any missing element or a bottle-label value other than true
				// or false raises PelteDexException "Invalid wine image".
				Caption = HtmlUtils.HtmlDecode((element.Element("caption") ?? new XElement("caption")).Value);
				ID = HtmlUtils.HtmlDecode(element.Element("id").Value);
				IsBottleLabel = Convert.ToBoolean(element.Element("isbottlelabel").Value);
				ItemID = HtmlUtils.HtmlDecode(element.Element("wineid").Value);
			}
			catch
			{
				throw new PelteDexException("Invalid wine image");
			}
		}

		/// <summary>
		/// Initialize a new WineImage instance as a copy of an existing image.
		/// </summary>
		public WineImageBase(IItemImage wineImage)
			: this()
		{
			// Only the caption and the two IDs are copied, so IsBottleLabel stays false and
			// RowIndex stays 0.
			Caption = wineImage.Caption;
			ID = wineImage.ID;
			ItemID = wineImage.ItemID;
		}


		public override string ToString()
		{
			return Caption + " (" + ID + ")";
		}

		public virtual IItemImage Clone()
		{
			// RowIndex is not carried over to the copy.
			return new WineImageBase(ItemID, ID, Caption, IsBottleLabel);
		}

		public string FullSizePath
		{
			get
			{
				return SnapshotBLL.GetFullsizePath(ItemID, ID);
			}
		}

		public string ThumbPath
		{
			get
			{
				return SnapshotBLL.GetThumbnailPath(ItemID, ID);
			}
		}

		public virtual XElement ToXElement(bool includeWineId)
		{
			var xel = new XElement("wineimage");
			// Without wineid, the output cannot be read back by the XML constructor, which
			// requires that element.
			if (includeWineId)
			{
				xel.Add(new XElement("wineid", HtmlUtils.HtmlEncode(ItemID.ToString())));
			}
			xel.Add(new XElement("id", HtmlUtils.HtmlEncode(ID)),
							 new XElement("caption", HtmlUtils.HtmlEncode(Caption)),
							 new XElement("isbottlelabel", IsBottleLabel));
			return xel;
		}
	}
}
