/*
 * Label-photo record for a wine that raises PropertyChanged on each property assignment after
 * storing the value in WineImageBase. It can be built empty, from another image, or from separate
 * values, and Clone copies the four data fields into a new instance.
 */
using System.ComponentModel;
using PelteDex.Core;
using PelteDex.Shared;

namespace PelteDex
{
	public class ObservableWineImage : WineImageBase, INotifyPropertyChanged
	{
		#region Properties

		public override int RowIndex
		{
			get
			{
				return base.RowIndex;
			}

			set
			{
				base.RowIndex = value;
				OnPropertyChanged("RowIndex");
			}
		}

		public override string ItemID
		{
			get
			{
				return base.ItemID;
			}

			set
			{
				base.ItemID = value;
				OnPropertyChanged("ItemID");
			}
		}

		public override string ID
		{
			get
			{
				return base.ID;
			}

			set
			{
				base.ID = value;
				OnPropertyChanged("ID");
			}
		}

		public override string Caption
		{
			get
			{
				return base.Caption;
			}

			set
			{
				base.Caption = value;
				OnPropertyChanged("Caption");
			}
		}

		public override bool IsBottleLabel
		{
			get
			{
				return base.IsBottleLabel;
			}

			set
			{
				base.IsBottleLabel = value;
				OnPropertyChanged("IsBottleLabel");
			}
		}
		#endregion

		public ObservableWineImage()
			: base()
		{

		}

		/// <summary>
		/// Unlike the other constructors, this runs the parameterless base constructor and then
		/// copies through the overriding setters; nothing listens yet, so no events are raised.
		/// </summary>
		public ObservableWineImage(IWineImage image)
		{
			this.Caption = image.Caption;
			this.ItemID = image.ItemID;
			this.ID = image.ID;
			this.IsBottleLabel = image.IsBottleLabel;
		}

		public ObservableWineImage(string wineId, string snapshotId, string caption, bool isBottleLabel)
			: base(wineId, snapshotId, caption, isBottleLabel)
		{

		}

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			// Make sure someone is listening to event
			if (this.PropertyChanged == null)
				return;
			PropertyChanged(this, new PropertyChangedEventArgs(strPropertyName));
		}
		#endregion

		/// <summary>
		/// ItemID goes in as the wine id and ID as the snapshot id. RowIndex is not carried over,
		/// so the copy keeps whatever the base constructor gives it.
		/// </summary>
		public ObservableWineImage Clone()
		{
			return new ObservableWineImage(
				this.ItemID,
				this.ID,
				this.Caption,
				this.IsBottleLabel
				);
		}
	}


}
