/*
 * A recipe ingredient placed by recipe, section and sort order, which can be turned into a
 * shopping list item for a given list id.
 */
using System;

namespace PelteDex.Shared
{
	public interface IIngredient : IIngredientBase, IDbItem
	{
		string RecipeID { get; set; }
		int SortOrder { get; set; }
		string SectionID { get; set; }

		IShoppingListItem ToShoppingListItem(string listId);
		IIngredient Clone();

        Int32 RowIndex { get; set; }
	}
}
