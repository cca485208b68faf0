/*
 * Bundles the collections of each record kind with a temporary file path. The constructor sets
 * only the path, and every collection stays null until a caller assigns it. Nothing in the class
 * fills, checks or combines the lists, so whoever builds a result decides what each one holds.
 * Dictionary and ItemImages are typed as plain sequences rather than lists.
 */
using System.Collections.Generic;

namespace PelteDex.Shared
{
	public class DatabaseMergeResult
	{
		/// <summary>
		/// Set once from the constructor argument; no code here creates, reads or removes a file at
		/// this path.
		/// </summary>
		public string TemporaryPath { get; set; }
		public IList<IShoppingList> ShoppingLists { get; set; }
		public IList<IPlannedMeal> PlannedMeals { get; set; }
		public IList<ISubstitution> Substitutions { get; set; }
		public IList<IRecipeCategory> Categories { get; set; }
		public IList<IRecipe> Recipes { get; set; }
		public IList<FavoriteItem> Favorites { get; set; }
		public IEnumerable<IDefinition> Dictionary { get; set; }
		public IEnumerable<ItemImage> ItemImages { get; set; }
		public IList<IWine> Wines { get; set; }
		public IList<IWineBottle> WineBottles { get; set; }
		public IList<IWineRegion> WineRegions { get; set; }
		public IList<ICellarLocation> CellarLocations { get; set; }
		public IList<ICellarLayout> CellarLayouts { get; set; }
		public IList<IGlass> Glasses { get; set; }
		public IList<IMixedDrink> MixedDrinks { get; set; }
		public IList<RDA> RDAs { get; set; }
		public IList<CommonFood> Foods { get; set; }
		public IList<CommonFoodServing> Servings { get; set; }

		public DatabaseMergeResult(string path)
		{
			TemporaryPath = path;
		}
	}
}
