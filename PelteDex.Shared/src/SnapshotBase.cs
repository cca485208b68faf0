using System.Xml.Linq;
using System;
using Galrador;

namespace PelteDex.Shared
{
	/// <summary>
	/// A container for recipe images. Stores the image ID, the remote Flickr and Picasa
	/// references, and the caption for the image.
	/// </summary>
	public class SnapshotBase: ISnapshot, IPelteDexSerializable
	{
		public virtual int RowIndex { get; set; }

		public virtual string RecipeID { get; set; }

		public string ItemID {
			get { return this.RecipeID; }
			set { this.RecipeID = value; }
		}

		public virtual string ID { get; set; }

		/// <value>A caption to identify the image</value>
		public virtual string Caption { get; set; }

		IItemImage IItemImage.Clone() {
			return this.Clone();
		}

		/// <value>Gets or sets the Flickr ID assigned to this image</value>
		public virtual string FlickrID { get; set; }

		/// <value>The URI of the remote Picasa image</value>
		public virtual string PicasaUri { get; set; }

		/// <summary>
		/// Default constructor for SnapshotBase. FlickrID and PicasaUri are set to the empty string.
		/// </summary>
		public SnapshotBase()
		{
			this.FlickrID = String.Empty;
			this.PicasaUri = String.Empty;
		}

		/// <summary>
		/// Creates a new SnapshotBase with the given image ID and caption.
		/// </summary>
		/// <param name="snapshotId">The internal ID of the image, typically generated with <c>UUID.GenUUID</c>.</param>
		/// <param name="recipeId">The recipe to with this image is associated.</param>
		/// <param name="caption">A caption that describes the image.</param>
		public SnapshotBase(string recipeId, string snapshotId, string caption) : this()
		{
			this.RecipeID = recipeId;
			this.ID = snapshotId;
			this.Caption = caption;
		}

		/// <summary>
		/// Creates a new SnapshotBase with the given image ID, Flickr image ID, Picasa URI, and caption.
		/// </summary>
		/// <param name="snapshotId">The internal ID of the image, typically generated with <c>UUID.GenUUID</c>.</param>
		/// <param name="recipeId">The recipe to with this image is associated.</param>
		/// <param name="caption">A caption that describes the image.</param>
		/// <param name="flickrId">The respresentation of the image ID in flickr.</param>
		/// <param name="picasaUri">The URI of the remote Picasa image.</param>
		public SnapshotBase(string recipeId, string snapshotId, string caption,
			string flickrId, string picasaUri)
		{
			this.RecipeID = recipeId;
			this.ID = snapshotId;
			this.Caption = caption;
			this.FlickrID = flickrId;
			this.PicasaUri = picasaUri;
		}

		/// <summary>
		/// Constructs a new SnapshotBase from an <c>IItemImage</c>.
		/// </summary>
		/// <param name="image">An <c>IItemImage</c>.</param>
		public SnapshotBase(IItemImage image): this()
		{
			this.ID = image.ID;
			this.Caption = image.Caption;
			this.RecipeID = image.ItemID;
			var shot = image as ISnapshot;
			if (shot != null) {
				this.FlickrID = shot.FlickrID;
				this.PicasaUri = shot.PicasaUri;
			}
		}

		/// <summary>
		/// Constructs a new SnapshotBase from another SnapshotBase.
		/// </summary>
		/// <param name="snap">Snapshot base.</param>
		public SnapshotBase(SnapshotBase snap)
			: this(snap.RecipeID, snap.ID, snap.Caption, snap.FlickrID, snap.PicasaUri){}

		/// <summary>
		/// Constructs a new SnapshotBase from its XML representation.
		/// </summary>
		public SnapshotBase(XElement element): this()
		{
			try {
				var recipeId = element.Element("recipeid");
				if (recipeId != null) {
					this.RecipeID = HtmlUtils.HtmlDecode(recipeId.Value);
				}
				this.ID = HtmlUtils.HtmlDecode(element.Element("id").Value);
				this.Caption = HtmlUtils.HtmlDecode((element.Element("caption") ?? new XElement("caption")).Value);
				this.FlickrID = HtmlUtils.HtmlDecode((element.Element("flickrid") ?? new XElement("flickrid")).Value);
				this.PicasaUri = HtmlUtils.HtmlDecode((element.Element("picasauri") ?? new XElement("picasauri")).Value);
			} catch {
				throw new PelteDexException("Invalid snapshot");
			}
		}

		/// <summary>
		/// Converts the snapshot to XML, with or without the ID of its recipe.
		/// </summary>
		public virtual XElement ToXElement(bool includeRecipeId)
		{
			var element = new XElement("snapshot");
			if (includeRecipeId) {
				element.Add(new XElement("recipeid", HtmlUtils.HtmlEncode(this.RecipeID)));
			}
			element.Add(new XElement("id", HtmlUtils.HtmlEncode(this.ID)),
				new XElement("caption", HtmlUtils.HtmlEncode(this.Caption)),
				new XElement("flickrid", HtmlUtils.HtmlEncode(this.FlickrID)),
				new XElement("picasauri", HtmlUtils.HtmlEncode(this.PicasaUri)));
			return element;
		}

		public virtual XElement ToXElement()
		{
			return ToXElement(true);
		}

		/// <summary>
		/// Returns the image's caption and ID
		/// </summary>
		/// <returns>The caption and ID</returns>
		public override string ToString()
		{
			return this.Caption + " (" + this.ID + ")";
		}

		public virtual ISnapshot Clone()
		{
			return new SnapshotBase(this.RecipeID, this.ID, this.Caption,
				this.FlickrID, this.PicasaUri);
		}
	} // End SnapshotBase
}
