/*
 * Lets an observable wine sit in a pairing list: ItemID reads and writes WineID, ItemType is
 * always Wine, and Clone wraps a cloned wine in a new pairing.
 */
using PelteDex.Core;
using PelteDex.Shared;
using PelteDex.DAL;

namespace PelteDex
{
	public class ObservableWinePairing : ObservableWine, IDbPairing
	{
		public string ItemID
		{
			get { return WineID; }
			set
			{
				WineID = value;
			}
		}

		public PairingTypes ItemType
		{
			get { return PairingTypes.Wine; }
		}

		public ObservableWinePairing(IWine wine)
			: base(wine)
		{

		}

		/// <summary>
		/// Throws InvalidCastException when the pairing is not also an IWine.
		/// </summary>
		public ObservableWinePairing(IDbPairing basePair)
			: base((IWine)basePair)
		{

		}

		public new IDbPairing Clone()
		{
			var wine = ((ObservableWine)this).Clone();
			return new ObservableWinePairing(wine);
		}
	}
}
