/*
 * An image record with its own id and a caption, attached to an item through ItemID.
 */
using System;

namespace PelteDex.Shared
{
	public interface IItemImage : IDbItem
	{
		String ItemID { get; set; }

		String ID { get; set; }
		String Caption { get; set; }

		new IItemImage Clone();
	}
}
