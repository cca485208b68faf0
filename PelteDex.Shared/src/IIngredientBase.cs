/*
 * Shared ingredient fields: name, measurement, numeric quantity, read-only displayed quantity text
 * and a comment.
 */
using System;

namespace PelteDex.Shared
{
	public interface IIngredientBase : IDbItem
	{
		string Name { get; set; }
		string Measurement { get; set; }
		Double Quantity { get; set; }
        String DisplayedQuantity { get; }
		String Comment { get; set; }

		String ToString();
	}
}
