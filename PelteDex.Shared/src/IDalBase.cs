/*
 * Data-access contract for the recipe application. It covers add, edit, delete and query
 * operations for categories, substitutions, shopping lists, recipes, snapshots, planned meals,
 * definitions, wines, suppliers, foods, servings and nutrients, plus database creation, clearing
 * and upgrade. Bulk add methods take a status handler or a log provider for reporting while many
 * items are stored. Several of them return a string whose content is left to the implementation.
 */
using System;
using System.Collections.Generic;
using PelteDex.Shared;

public interface IDalBase
{
    /// <summary>
    /// The bulk add takes a status handler for reporting, while the single-item add, edit and
    /// delete below take none.
    /// </summary>
    void AddCategories(IEnumerable<IRecipeCategory> categories, StatusChangedEventHandler logHandler);
    void AddCategory(IRecipeCategory category);
    void EditCategory(IRecipeCategory category);
    void DeleteCategory(IRecipeCategory category);
    List<IRecipeCategory> GetCategories();
    IRecipeCategory GetCategoryByName(String name);
    /// <summary>
    /// This overload filters by a recipe id, unlike the parameterless version above.
    /// </summary>
    List<IRecipeCategory> GetCategories(String recipeId);
    /// <summary>
    /// Membership is addressed by the two ids alone, so linking and unlinking need no full objects.
    /// </summary>
    void AddRecipeToCategory(String recipeId, String categoryId);
    void RemoveRecipeFromCategory(String recipeId, String categoryId);

    List<String> GetMeasurements();

    /// <summary>
    /// Returns a string, unlike the void category bulk add. The meaning of that string is left to
    /// the implementation.
    /// </summary>
    String AddSubstitutions(IEnumerable<ISubstitution> substitutions, StatusChangedEventHandler logHandler);
    void EditSubstitution(ISubstitution substitution);
    void DeleteSubstitution(ISubstitution substitution);
    List<ISubstitution> GetSubstitutions();

    void AddShoppingLists(IEnumerable<IShoppingList> lists);
    void EditShoppingList(IShoppingList list);
    void DeleteShoppingList(IShoppingList list);
    IShoppingList GetShoppingListByName(string listName);
    List<IShoppingList> GetShoppingLists();
    void ClearShoppingList(String listId);
    /// <summary>
    /// Returns one Boolean for the whole batch of items, unlike the void bulk add of lists above.
    /// </summary>
    Boolean AddShoppingListItems(IEnumerable<IShoppingListItem> items);
    void EditShoppingListItem(IShoppingListItem item);
    void DeleteShoppingListItem(IShoppingListItem item);

    /// <summary>
    /// Returns a list of AddRecipeResult values rather than a single status.
    /// </summary>
    List<AddRecipeResult> AddRecipes(IEnumerable<IRecipe> recipes, StatusChangedEventHandler logHandler);
    void EditRecipe(IRecipe recipe);
    void DeleteRecipe(IRecipe recipe);
    void DeleteRecipes(IEnumerable<IRecipe> recipes);

    IList<IRecipe> GetRecipes();
    IRecipe GetRecipe(String id);

    String GetNextAvailableRecipeName(String name);

    List<String> GetIngredients();

    void AddSnapshot(ISnapshot snapshot);
    void AddSnapshots(IEnumerable<ISnapshot> snapshot);
    void EditSnapshot(ISnapshot snapshot);
    void DeleteSnapshot(ISnapshot snapshot);
    void UpdateSnapshotID(ISnapshot snapshot);
    IEnumerable<ISnapshot> GetSnapshots();

    void AddPlannedMeal(IPlannedMeal meal);
    void AddPlannedMeals(IEnumerable<IPlannedMeal> meals);
    void EditPlannedMeal(IPlannedMeal meal);
    void DeletePlannedMeal(IPlannedMeal meal);
    List<IPlannedMeal> GetPlannedMeals();
    List<IPlannedMeal> GetPlannedMeals(DateTime date);
    List<IPlannedMeal> GetPlannedMeals(DateTime startDate, DateTime endDate);
    /// <summary>
    /// This is the broadest planned-meal query. It takes nullable start and end dates, a nullable
    /// meal time and a sort expression string, unlike the overloads above.
    /// </summary>
    List<IPlannedMeal> GetPlannedMeals(DateTime? startDate, DateTime? endDate, Constants.MealTimes? mealTime, string sortExpression);

    /// <summary>
    /// Both methods take a flag that says whether dummy data is added. CreateDatabase also returns
    /// a Boolean.
    /// </summary>
    Boolean CreateDatabase(Boolean addDummyData);
    void CreateTables(Boolean addDummyData);

    /// <summary>
    /// Each flag selects one data area to clear, so any combination can be cleared in one call. All
    /// eleven parameters are bool, so argument order is the only thing that tells them apart.
    /// </summary>
    void ClearDatabase(bool recipes, bool shoppingList, bool substitutes, bool meals, bool dictionary, bool categories, bool wines, bool suppliers, bool cellar, bool cocktails, bool foods);

    /// <summary>
    /// From here on, the bulk adds take an ILogProvider instead of a StatusChangedEventHandler.
    /// </summary>
    String AddDefinitions(IEnumerable<IDefinition> definitions, ILogProvider logger);
    void EditDefinition(IDefinition definition);
    void DeleteDefinition(IDefinition definition);
    List<IDefinition> GetDefinitions();

    Boolean UpgradeIfRequired();

    String AddWines(IEnumerable<IWine> Wines, ILogProvider logger);
    void EditWine(IWine Wine);
    void DeleteWine(IWine Wine);
    List<IWine> GetWines();
    IWine GetWine(String wineId);
    /// <summary>
    /// Pairings are looked up by an item id together with its PairingTypes kind.
    /// </summary>
    List<IDbPairing> GetPairingsForItem(string itemId, PairingTypes itemType);

    void EditSupplier(ISupplier Supplier);
    String AddSuppliers(IEnumerable<ISupplier> Suppliers, ILogProvider logger);
    List<ISupplier> GetSuppliers();
    ISupplier GetSupplier(String supplierId);
    void DeleteSupplier(ISupplier Supplier);

    void DeleteCategories(IEnumerable<IRecipeCategory> categories);

	/// <summary>
	/// These id-based overloads sit beside the object-based versions above: delete a list by id,
	/// fetch a list by id, and delete recipes by their ids.
	/// </summary>
	void DeleteShoppingList(String listId);
    IShoppingList GetShoppingListByID(String listId);
    void DeleteRecipes(IEnumerable<String> recipeIds);
    IList<IRecipe> GetRecipes(RecipeSearchEventArgs e);
    /// <summary>
    /// Paged form of the search above: the same search arguments plus a sort expression, an offset
    /// and a limit.
    /// </summary>
    IList<IRecipe> GetRecipes(RecipeSearchEventArgs e, string sortExpression, int offset, int limit);
    /// <summary>
    /// Returns an SQL string for the given Allergens value. Because that enum is a flags type,
    /// several allergens can be passed at once.
    /// </summary>
    String GetAllergensSQL(Allergens specialDiets);

    /// <summary>
    /// Food, serving and nutrient methods work with the concrete Common classes rather than
    /// interfaces.
    /// </summary>
    String AddFoods(IEnumerable<CommonFood> food, ILogProvider logger);
    void EditFood(CommonFood comp);
    void DeleteFood(CommonFood comp);
    List<CommonFood> GetFoods(string foodName, string categoryId);

    String AddFoodServings(IEnumerable<CommonFoodServing> serving, ILogProvider logger);
    void EditFoodServing(CommonFoodServing comp);
    void DeleteFoodServing(CommonFoodServing comp);
    List<CommonFoodServing> GetFoodServings(string foodId, string servingName);

    String AddNutrients(IEnumerable<CommonFoodNutrient> nutrients, ILogProvider logger);
    void EditNutrient(CommonFoodNutrient comp);
    List<CommonFoodNutrient> GetNutrients(string nutrientId, string name, string servingId);

    CommonFood GetFoodByName(string foodName);
}
