using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using PelteDex.Core;
using PelteDex.Shared;

namespace PelteDex.DAL {

	public partial class SqLiteDal : ADONETBase, IDalBase {

		/// <summary>
		/// Adds a list of IShoppingList with all of its items to the database
		/// </summary>
		/// <param name="lists">Shopping lists to add</param>
		/// <exception cref="PelteDex.Shared.Exceptions.PelteDexException">
		/// Thrown when the connection string is invalid or connecting to the database fails
		/// </exception>
		public void AddShoppingLists(
			IEnumerable<IShoppingList> lists
		) {
			var errors = new List<Exception>();

			Execute(conn => {
				using (var trans = conn.BeginTransaction())
				using (var insertListCmd = conn.CreateCommand()) {
					insertListCmd.Transaction = trans;
					insertListCmd.CommandText = @"INSERT INTO shoppinglists (ListID, name) VALUES (@ID, @name);";

					insertListCmd.Parameters.AddWithValue("@ID", string.Empty);
					insertListCmd.Parameters.AddWithValue("@name", string.Empty);

					foreach (var list in lists) {
						try {
							insertListCmd.Parameters["@ID"].Value = list.ID;
							insertListCmd.Parameters["@name"].Value = list.Name;
							insertListCmd.ExecuteNonQuery();

							foreach (var item in list.Items) {
								if (String.IsNullOrEmpty(item.ListID)) item.ListID = list.ID;
							}

							AddShoppingListItems(conn, trans, list.Items);
						} catch (Exception ex) {
							string msg = ex.Message.ToLowerInvariant();
							if (msg.Contains("unique") || msg.Contains("constraint"))
								errors.Add(new PelteDexException(String.Format("Shopping list '{0}' already exists", list.Name)));
							else errors.Add(new PelteDexException("Error adding shopping list: " + ex.Message, ex));
							continue;
						}
					}

					trans.Commit();
				}
			});


			if (errors.Any())
				throw new PelteDexException(
					I18nUtils.GetString("Errors", "NonFatalErrors") +
						errors.Aggregate(":\n", (list, e) => list + "\n" + e.Message)
				);
		}

		/// <summary>
		/// Edits an existing shopping list on the database, by updating all fields
		/// </summary>
		/// <param name="list">Shopping list to update</param>
		/// <exception cref="PelteDex.Shared.Exceptions.PelteDexException">
		/// Thrown when the connection string is invalid, connecting to the database fails, no list is found, or the query fails
		/// </exception>
		public void EditShoppingList(IShoppingList list) {
			Execute(conn => {
				using (var insertCmd = conn.CreateCommand()) {
					insertCmd.CommandText = @"UPDATE shoppinglists SET name = @name WHERE ListID = @ListID";

					insertCmd.Parameters.AddWithValue("@ListID", list.ID);
					insertCmd.Parameters.AddWithValue("@name", list.Name);

					if (insertCmd.ExecuteNonQuery() < 1) throw new PelteDexException(521, "List not found");
				}
			});
		}

		/// <summary>
		/// Deletes a shopping list from the database, with its items
		/// </summary>
		/// <param name="list">Shopping list to delete</param>
		/// <exception cref="PelteDex.Shared.Exceptions.PelteDexException">
		/// Thrown when the connection string is invalid, connecting to the database fails, no list or item is found, or the query fails
		/// </exception>
		public void DeleteShoppingList(IShoppingList list) {
			DeleteShoppingList(list.ID);
		}

		/// <summary>
		/// Deletes a shopping list from the database, with its items, by ID
		/// </summary>
		/// <param name="listId">ID of the list to delete</param>
		public void DeleteShoppingList(string listId) {
			Execute(conn => {
				using (var command = conn.CreateCommand()) {
					command.CommandText = "DELETE FROM shoppinglists WHERE ListID = @ID";
					command.Parameters.AddWithValue("@ID", listId);

					if (command.ExecuteNonQuery() < 1) throw new PelteDexException(521, "List not found");

					command.CommandText =  "DELETE FROM shoppinglistitems WHERE ListID = @ID";
					command.ExecuteNonQuery();
				}
			});
		}


		/// <summary>
		/// Gets a shopping list from the database, by name
		/// </summary>
		/// <param name="listName">Name of the shopping list</param>
		/// <returns>The requested shopping list</returns>
		/// <exception cref="PelteDex.Shared.Exceptions.PelteDexException">
		/// Thrown when the connection string is invalid, connecting to the database fails, no list is found, or the query fails
		/// </exception>
		public IShoppingList GetShoppingListByName(string listName) {
			IShoppingList shoppingList = null;

			Execute(conn => {
				using (var selectCmd = conn.CreateCommand()) {
					selectCmd.CommandText = "SELECT * FROM shoppinglists WHERE name = @name";
					selectCmd.Parameters.AddWithValue("@name", listName);

					var reader = selectCmd.ExecuteReader();
					if (reader.Read()) {
						try {
							shoppingList = GetShoppingList(reader);
							reader.Close();
						} catch (Exception e) {
							Console.WriteLine(String.Format("Error loading shopping list: {0}", e.Message));
						}
					}
					reader.Close();
				}

				if (shoppingList != null)
					shoppingList.Items = GetShoppingListItems(conn, shoppingList.ID);
			});

			return shoppingList;
		}

		/// <summary>
		/// Gets a shopping list from the database, by ID
		/// </summary>
		/// <param name="listId">ID of the shopping list</param>
		/// <returns>The requested shopping list</returns>
		/// <exception cref="PelteDex.Shared.Exceptions.PelteDexException">
		/// Thrown when the connection string is invalid, connecting to the database fails, no list is found, or the query fails
		/// </exception>
		public IShoppingList GetShoppingListByID(string listId) {
			IShoppingList shoppingList = null;

			Execute(conn => {
				using (var selectCmd = conn.CreateCommand()) {
					selectCmd.CommandText = "SELECT * FROM shoppinglists WHERE ListID = @ListID";
					selectCmd.Parameters.AddWithValue("@ListID", listId);

					var reader = selectCmd.ExecuteReader();
					if (reader.Read()) {
						try {
							shoppingList = GetShoppingList(reader);
							reader.Close();
						} catch (Exception e) {
							Console.WriteLine(String.Format("Error loading shopping list: {0}", e.Message));
						}
					}
					reader.Close();
				}

				if (shoppingList != null)
					shoppingList.Items = GetShoppingListItems(conn, shoppingList.ID);
			});

			return shoppingList;
		}


		public IList<IShoppingListItem> GetShoppingListItems(SQLiteConnection conn, string id)
		{
			IList<IShoppingListItem> items = new List<IShoppingListItem>();

			using (var selectItemCmd = conn.CreateCommand()) {
				selectItemCmd.CommandText = "SELECT * FROM shoppinglistitems WHERE ListID = @ListID";

				selectItemCmd.Parameters.AddWithValue("@ListID", id);

				var reader = selectItemCmd.ExecuteReader();

				while (reader.Read()) {
					try {
						items.Add(GetShoppingListItem(reader));
					} catch (Exception e) {
						Console.WriteLine(String.Format("Error loading shopping list item: {0}", e.Message));
						continue;
					}
				}
			}

			return items;
		}

		/// <summary>
		/// Gets all the shopping lists, with its items, from the database
		/// </summary>
		/// <returns>All the requested shopping lists</returns>
		/// <exception cref="PelteDex.Shared.Exceptions.PelteDexException">
		/// Thrown when the connection string is invalid, connecting to the database fails, no list is found, or the query fails
		/// </exception>
		public List<IShoppingList> GetShoppingLists() {
			var shoppingLists = new List<IShoppingList>();

			Execute(conn => {
				using (var selectListCmd = conn.CreateCommand()) {
						selectListCmd.CommandText = "SELECT * FROM shoppinglists ORDER BY name";
						var reader = selectListCmd.ExecuteReader();
						while (reader.Read()) {
							try {
								shoppingLists.Add(GetShoppingList(reader));
							} catch (Exception e) {
								Console.WriteLine(String.Format("Error loading shopping list: {0}", e.Message));
								continue;
							}
						}
						reader.Close();

						selectListCmd.CommandText = "SELECT * FROM shoppinglistitems WHERE ListID = @ListID";

						selectListCmd.Parameters.AddWithValue("@ListID", String.Empty);

						foreach (var list in shoppingLists) {
							selectListCmd.Parameters[0].Value = list.ID;
							reader = selectListCmd.ExecuteReader();

							while (reader.Read()) {
								try {
									list.Items.Add(GetShoppingListItem(reader));
								} catch (Exception e) {
									Console.WriteLine(String.Format("Error loading shopping list item: {0}", e.Message));
									continue;
								}
							}
							reader.Close();
						}
				}
			});

			return shoppingLists;
		}

		/// <summary>
		/// Removes all items on a list
		/// </summary>
		/// <param name="ListID">List to clear</param>
		/// <exception cref="PelteDex.Shared.Exceptions.PelteDexException">
		/// Thrown when the connection string is invalid, connecting to the database fails, no list or item is found, or the query fails
		/// </exception>
		public void ClearShoppingList(string ListID) {
			Execute(conn => {
				using (var deleteCmd = conn.CreateCommand()) {
					deleteCmd.CommandText = @"DELETE FROM shoppinglistitems WHERE ListID = @ListID";
					deleteCmd.Parameters.AddWithValue("@ListID", ListID);
					deleteCmd.ExecuteNonQuery();
				}
			});
		}

		/// <summary>
		/// Adds a list of IShoppingListItem to a shopping list on the database
		/// </summary>
		/// <param name="items">Shopping list items to add (this IEnumerable must be the items of an IShoppingList)</param>
		/// <exception cref="PelteDex.Shared.Exceptions.PelteDexException">
		/// Thrown when the connection string is invalid, connecting to the database fails, the list is not found, or the query fails
		/// </exception>
		public bool AddShoppingListItems(IEnumerable<IShoppingListItem> items)
		{
			bool itemAdded = false;

			Execute(conn =>
			{
				using (var trans = conn.BeginTransaction())
				{
					itemAdded = AddShoppingListItems(conn, trans, items);
					trans.Commit();
				}
			});

			return itemAdded;
		}

		/// <summary>
		/// Adds a list of IShoppingListItem to a shopping list on the database
		/// </summary>
		/// <returns>Whether or not an item was added, when merging an item (increasing the quantity) returns false</returns>
		/// <param name="items">Shopping list items to add (this IEnumerable must be the items of an IShoppingList)</param>
		public bool AddShoppingListItems(SQLiteConnection connection, SQLiteTransaction transaction, IEnumerable<IShoppingListItem> items)
		{
			bool itemAdded = false;

			using (var verifyCmd = connection.CreateCommand())
			using (var insertItemCmd = connection.CreateCommand())
			using (var updateCmd = connection.CreateCommand())
			{
				verifyCmd.CommandText =
					@"SELECT IngredientID FROM shoppinglistitems WHERE ListID = @ListID AND Ingredient = @Ingredient " +
					@"AND Measurement =  @Measurement AND Comment = @Comment;";

				verifyCmd.Parameters.AddWithValue("@ListID", String.Empty);
				verifyCmd.Parameters.AddWithValue("@Ingredient", String.Empty);
				verifyCmd.Parameters.AddWithValue("@Measurement", String.Empty);
				verifyCmd.Parameters.AddWithValue("@Comment", String.Empty);

				insertItemCmd.Transaction = transaction;
				insertItemCmd.CommandText =
					"INSERT INTO shoppinglistitems (ListID, IngredientID, Ingredient, Measurement, " +
					"Quantity, Comment, IsInBasket) VALUES (@ListID, @IngredientID, @Ingredient, " +
					"@Measurement, @Quantity, @Comment, @IsInBasket);";

				insertItemCmd.Parameters.AddWithValue("@ListID", String.Empty);
				insertItemCmd.Parameters.AddWithValue("@IngredientID", String.Empty);
				insertItemCmd.Parameters.AddWithValue("@Ingredient", String.Empty);
				insertItemCmd.Parameters.AddWithValue("@Measurement", String.Empty);
				insertItemCmd.Parameters.AddWithValue("@Quantity", 0.0);
				insertItemCmd.Parameters.AddWithValue("@Comment", String.Empty);
				insertItemCmd.Parameters.AddWithValue("@IsInBasket", false);

				updateCmd.Transaction = transaction;
				updateCmd.CommandText = "UPDATE shoppinglistitems SET Quantity = Quantity + @Quantity WHERE IngredientID = @IngredientID";
				updateCmd.Parameters.AddWithValue("@Quantity", 0.0);
				updateCmd.Parameters.AddWithValue("@IngredientID", String.Empty);

				foreach (var item in items) {
					verifyCmd.Parameters["@ListID"].Value = item.ListID;
					verifyCmd.Parameters["@Ingredient"].Value = item.Name;
					verifyCmd.Parameters["@Measurement"].Value = item.Measurement;
					verifyCmd.Parameters["@Comment"].Value = item.Comment;

					string ingredientId = Convert.ToString(verifyCmd.ExecuteScalar());

					if (!String.IsNullOrWhiteSpace(ingredientId)) {
						item.IngredientID = ingredientId;

						updateCmd.Parameters["@Quantity"].Value = item.Quantity;
						updateCmd.Parameters["@IngredientID"].Value = item.IngredientID;
						updateCmd.ExecuteNonQuery();
						continue;
					}

					insertItemCmd.Parameters["@ListID"].Value = item.ListID;
					insertItemCmd.Parameters["@IngredientID"].Value = item.IngredientID;
					insertItemCmd.Parameters["@Ingredient"].Value = item.Name;
					insertItemCmd.Parameters["@Measurement"].Value = item.Measurement;
					insertItemCmd.Parameters["@Quantity"].Value = item.Quantity;
					insertItemCmd.Parameters["@Comment"].Value = item.Comment;
					insertItemCmd.Parameters["@IsInBasket"].Value = item.IsInBasket;
					insertItemCmd.ExecuteNonQuery();

					itemAdded = true;
				}
			}

			return itemAdded;
		}

		/// <summary>
		/// Edits an existing item on the database, by updating all fields
		/// </summary>
		/// <param name="item">Item to update</param>
		/// <exception cref="PelteDex.Shared.Exceptions.PelteDexException">
		/// Thrown when the connection string is invalid, connecting to the database fails, no item is found, or the query fails
		/// </exception>
		public void EditShoppingListItem(IShoppingListItem item) {
			Execute(conn => {
				using (var listItemCmd = conn.CreateCommand()) {
					listItemCmd.CommandText = "UPDATE shoppinglistitems SET ListID = @ListID, Ingredient = @Ingredient, Measurement = @Measurement, " +
						"Quantity = @Quantity, Comment = @Comment, IsInBasket = @IsInBasket WHERE IngredientID = @IngredientID";
					listItemCmd.Parameters.AddWithValue("@ListID", item.ListID);
					listItemCmd.Parameters.AddWithValue("@Ingredient", item.Name);
					listItemCmd.Parameters.AddWithValue("@Measurement", item.Measurement);
					listItemCmd.Parameters.AddWithValue("@Quantity", item.Quantity);
					listItemCmd.Parameters.AddWithValue("@Comment", item.Comment);
					listItemCmd.Parameters.AddWithValue("@IngredientID", item.IngredientID);
					listItemCmd.Parameters.AddWithValue("@IsInBasket", item.IsInBasket);
					listItemCmd.ExecuteNonQuery();
				}
			});
		}

		/// <summary>
		/// Deletes an item from the database
		/// </summary>
		/// <param name="item">Item to delete</param>
		/// <exception cref="PelteDex.Shared.Exceptions.PelteDexException">
		/// Thrown when the connection string is invalid, connecting to the database fails, no item is found, or the query fails
		/// </exception>
		public void DeleteShoppingListItem(IShoppingListItem item) {
			Execute(conn => {
				using (var command = conn.CreateCommand()) {
					command.CommandText = "DELETE FROM shoppinglistitems WHERE IngredientID = @IngredientID";
					command.Parameters.AddWithValue("@IngredientID", item.IngredientID);
					if (command.ExecuteNonQuery() < 1) throw new PelteDexException(521, "Item not found");
				}
			});
		}

		/// <summary>
		/// Gets the pairings for an item on the database
		/// </summary>
		/// <param name="itemId">Item to get the pairings for</param>
		/// <param name="itemType">Type of the item requested</param>
		/// <returns>All pairings for the item</returns>
		/// <exception cref="PelteDex.Shared.Exceptions.PelteDexException">
		/// Thrown when the connection string is invalid, connecting to the database fails, no pairings is found, or the query fails
		/// </exception>
		public List<IDbPairing> GetPairingsForItem(string itemId, PairingTypes itemType) {
			List<IDbPairing> pairings = new List<IDbPairing>();

			Execute(conn => {
				pairings.AddRange(GetPairingsForItem(conn, itemId, itemType));
			});

			return pairings;
		}

		public List<IDbPairing> GetPairingsForItem(SQLiteConnection conn, string itemId, PairingTypes itemType)
		{
			List<IDbPairing> items = new List<IDbPairing>();
			List<IDbPairing> pairings = new List<IDbPairing>();

			using (var selectPairingCmd = conn.CreateCommand())
			{
				selectPairingCmd.CommandText = " SELECT * FROM Pairings WHERE (Item1ID = @RecipeID AND " +
					" Item1Type = @RecipePairingType) OR (Item2ID = @RecipeID AND Item2Type = @RecipePairingType) ";

				selectPairingCmd.Parameters.AddWithValue("@RecipeID", itemId);
				selectPairingCmd.Parameters.AddWithValue("@RecipePairingType", itemType);

				var reader = selectPairingCmd.ExecuteReader();

				while (reader.Read()) {
					var Item1ID = Convert.ToString(reader["Item1ID"]);
					var Item1Type = (PairingTypes)Enum.Parse(typeof(PairingTypes), Convert.ToString(reader["Item1Type"]), true);
					var Item2ID = Convert.ToString(reader["Item2ID"]);
					var Item2Type = (PairingTypes)Enum.Parse(typeof(PairingTypes), Convert.ToString(reader["Item2Type"]), true);

					string itemID;
					PairingTypes itemTypee;

					if (Item1ID == itemId) {
						itemID = Item2ID;
						itemTypee = Item2Type;
					} else {
						itemID = Item1ID;
						itemTypee = Item1Type;
					}

					IDbPairing item = null;

					switch (itemTypee) {
						case PairingTypes.Recipe:
							item = new RecipePairing(new RecipeBase { ID = itemID });
							break;
						case PairingTypes.Wine:
							item = new WinePairing(new WineBase { WineID = itemID});
							break;
					}

					items.Add(item);
				}

				reader.Close();
			}

			using (var getRecipe = conn.CreateCommand())
			{
				getRecipe.CommandText = "SELECT r.*, (SELECT COUNT(ItemID) FROM Favorites f WHERE f.ItemID = r.RecipeID AND ItemType = @recipeItemType) >0 as IsFavorite FROM Recipes r WHERE RecipeID = @RecipeID";
				getRecipe.Parameters.AddWithValue("@RecipeID", String.Empty);
				getRecipe.Parameters.AddWithValue("@recipeItemType", PairingTypes.Recipe);
				var recipeItems = items.Where(p => p.ItemType == PairingTypes.Recipe).ToArray();
				foreach (var item in recipeItems) {
					getRecipe.Parameters["@RecipeID"].Value = item.ItemID;
					var reader = getRecipe.ExecuteReader();
					while (reader.Read())
					{
						var recipe = GetRecipe(reader);

						pairings.Add(new RecipePairing(recipe));
					}
					reader.Close();
				}
			}

			using (var getWine = conn.CreateCommand())
			{
				getWine.CommandText = "SELECT * FROM Wines WHERE WineID = @WineID";
				getWine.Parameters.AddWithValue("@WineID", String.Empty);
				var wineItems = items.Where(p => p.ItemType == PairingTypes.Wine).ToArray();
				foreach (var item in wineItems)
				{
					getWine.Parameters["@WineID"].Value = item.ItemID;
					var reader = getWine.ExecuteReader();
					while (reader.Read())
					{
						var wine = GetWine(reader);

						pairings.Add(new WinePairing(wine));
					}
					reader.Close();
				}
			}

			return pairings;
		}

		/// <summary>
		/// Gets every recipe and wine on the database as an item that can be paired
		/// </summary>
		/// <returns>All recipes and wines on the database, as pairings</returns>
		/// <exception cref="PelteDex.Shared.Exceptions.PelteDexException">
		/// Thrown when the connection string is invalid, connecting to the database fails, no pairings is found, or the query fails
		/// </exception>
		public List<IDbPairing> GetPairings() {
			List<IDbPairing> pairings = new List<IDbPairing>();

			pairings.AddRange(GetRecipes().Select(r => new RecipePairing(r)));
			pairings.AddRange(GetWines().Select(w => new WinePairing(w)));

			return pairings;
		}
	}
}
