/*
 * Wraps a recipe photo record for binding: each setter writes through SnapshotBase and raises
 * PropertyChanged, and the Recipe alias maps onto ItemID. Instances come from an ISnapshot, from
 * explicit values, or from an XML element parsed by ToSnapshot. ToSnapshot turns one back into a
 * plain SnapshotBase, and Clone makes a fresh observable copy.
 */
using System.ComponentModel;
using System.Xml.Linq;

using PelteDex.Shared;
using PelteDex.Core;

namespace PelteDex
{
	public class ObservableSnapshot : SnapshotBase, INotifyPropertyChanged
	{
		public override int RowIndex {
			get { return base.RowIndex ; }
			set { base.RowIndex = value; OnPropertyChanged("RowIndex"); }
		}

		[System.Obsolete("Use ItemID")]
		public string Recipe {
			get { return ItemID; }
			// Setting Recipe raises "Recipe", not "ItemID", because ItemID itself is not
			// overridden in this class.
			set { ItemID = value; OnPropertyChanged("Recipe"); }
		}

		public override string ID {
			get { return base.ID; }
			set { base.ID = value; OnPropertyChanged("ID"); }
		}

		public override string Caption {
			get { return base.Caption; }
			set { base.Caption = value; OnPropertyChanged("Caption"); }
		}

		public override string FlickrID {
			get { return base.FlickrID; }
			set { base.FlickrID = value; OnPropertyChanged("FlickrID"); }
		}

		public override string PicasaUri {
			get { return base.PicasaUri; }
			set { base.PicasaUri = value; OnPropertyChanged("PicasaUri"); }
		}

		public ObservableSnapshot() { }

		public ObservableSnapshot(ISnapshot snapshot)
		{
			Caption = snapshot.Caption;
			FlickrID = snapshot.FlickrID;
			ID = snapshot.ID;
			PicasaUri = snapshot.PicasaUri;
			Recipe = snapshot.ItemID;
		}

		public ObservableSnapshot(string recipeId, string snapshotId, string caption) : base(recipeId, snapshotId, caption)
		{
		}

		public ObservableSnapshot(string recipeId, string snapshotId, string caption, string flickrId, string picasaUri) : base(recipeId, snapshotId, caption, flickrId, picasaUri)
		{
		}

		/// <summary>
		/// Parses into a temporary SnapshotBase and copies each field across; unlike the ISnapshot
		/// constructor, this one also carries RowIndex over.
		/// </summary>
		public ObservableSnapshot(XElement element)
		{
			SnapshotBase s = element.ToSnapshot();
			RowIndex = s.RowIndex;
			Recipe = s.ItemID;
			ID = s.ID;
			Caption = s.Caption;
			FlickrID = s.FlickrID;
			PicasaUri = s.PicasaUri;
		}

		/// <summary>
		/// Builds a plain SnapshotBase with no notifications, copying every field except RowIndex.
		/// </summary>
		public SnapshotBase ToSnapshot()
		{
			return new SnapshotBase {
				Caption = Caption,
				FlickrID = FlickrID,
				ID = ID,
				PicasaUri = PicasaUri,
				ItemID = Recipe
			};
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			if (PropertyChanged != null) {
				PropertyChanged (this, new PropertyChangedEventArgs (strPropertyName));
			}
		}

		public ObservableSnapshot Clone()
		{
			// The copy has none of the original's PropertyChanged handlers, and its RowIndex stays
			// at the default.
			return new ObservableSnapshot(Recipe, ID, Caption, FlickrID, PicasaUri);
		}
	}
}
