/*
 * Wraps a recipe as a pairing item whose ID is the recipe's own ID and whose type is always
 * Recipe.
 */
using PelteDex.Shared;

namespace PelteDex.Core {
	public class RecipePairing : RecipeBase, IDbPairing {
		#region IDbPairing Members
		public new string ItemID { get { return ID; } set { ID = value; } }
		public new PairingTypes ItemType { get { return PairingTypes.Recipe; } }
		#endregion

		public RecipePairing() : base() {
		}

		public RecipePairing(IRecipe recipe) : base (recipe) {
		}

		#region IDbPairing Members

		/// <summary>
		/// Builds the pairing from a base clone, then assigns that clone's ingredients, categories,
		/// snapshots and pairings to it directly.
		/// </summary>
		public new IDbPairing Clone()
		{
			IRecipe recipe = base.Clone();
			var pairing = new RecipePairing(recipe);
			pairing.Ingredients = recipe.Ingredients;
			pairing.Categories = recipe.Categories;
			pairing.Snapshots = recipe.Snapshots;
			pairing.Pairings = recipe.Pairings;
			return pairing;
		}

		#endregion
	}
}
