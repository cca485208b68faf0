/*
 * Contract for a recipe category linked to one recipe, with a selection flag and a copy method.
 */
namespace PelteDex.Shared
{
	public interface IAssignedRecipeCategory : IRecipeCategory, IDbItem
	{
		string RecipeID { get; set; }
        bool IsSelected { get; set; }

		IAssignedRecipeCategory Clone();
	}
}
