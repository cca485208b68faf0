/*
 * Inserts and reads glass records, tests whether the schema is present, and builds the whole
 * SQLite schema from scratch. The public AddGlasses opens a transaction through Execute and
 * commits after the connection-level overload has inserted every item; that overload logs per-item
 * failures rather than aborting. CreateDatabase creates the folder and file when missing and then
 * calls CreateTables. CreateTables issues every CREATE TABLE and CREATE TRIGGER statement plus a
 * version row in Meta inside one transaction, so the schema is written whole or not at all.
 * IsInitialized probes for one of those tables, Nutrients.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Data.SQLite;

using PelteDex.Core;

namespace PelteDex.DAL
{
  public partial class SqLiteDal : ADONETBase, IDalBase
	{
		#region Glasses

		/// <summary>
		/// The lambda assigns errors captured from this scope, so the method returns whatever the
		/// inner overload produced. Commit runs even when some items failed, because the inner
		/// overload catches per-item exceptions. Only an exception escaping it skips Commit and
		/// leaves the transaction to roll back on dispose.
		/// </summary>
		public string AddGlasses(IEnumerable<Shared.IGlass> components, Shared.ILogProvider logger)
		{
			string errors = null;

			// lambda expression to avoid the need for casting everywhere
			Execute(delegate(SQLiteConnection conn)
			{
				using (SQLiteTransaction transaction = conn.BeginTransaction())
				{
					errors = AddGlasses(conn, transaction, components, logger);
					transaction.Commit();
				}
			});

			return errors;
		}

		/// <summary>
		/// Uses the caller's connection and transaction so glass inserts can share a unit of work
		/// with other writes, and it never commits. Returns null when a logger is supplied or
		/// nothing was collected. Otherwise it returns a NonFatalErrors heading followed by each
		/// collected message on its own line.
		/// </summary>
		public string AddGlasses(SQLiteConnection conn, SQLiteTransaction trans, IEnumerable<Shared.IGlass> drinks, Shared.ILogProvider logger)
		{
			List<string> errors = new List<string>();

			// Only a missing logger is replaced by one that collects into errors; a supplied
			// logger receives every message and errors stays empty.
			if (logger == null)
				logger = new Shared.LegacyLogger(msg => errors.Add(msg));

			using (SQLiteCommand cmd = conn.CreateCommand())
			{
				cmd.Transaction = trans;

				cmd.CommandText = "INSERT INTO Glasses (GlassID, Name, Description, ImageName) " +
					"VALUES (@GlassID, @Name, @Description, @ImageName);";

				// The parameters are created once with placeholder values and only their values
				// change per item, so one INSERT command serves the whole sequence.
				cmd.Parameters.AddWithValue("@GlassID", string.Empty);
				cmd.Parameters.AddWithValue("@Name", string.Empty);
				cmd.Parameters.AddWithValue("@Description", string.Empty);
				cmd.Parameters.AddWithValue("@ImageName", string.Empty);

				foreach (Shared.IGlass item in drinks)
				{
					try
					{
						cmd.Parameters["@GlassID"].Value = item.GlassID;
						cmd.Parameters["@Description"].Value = item.Description;
						cmd.Parameters["@Name"].Value = item.Name;
						cmd.Parameters["@ImageName"].Value = item.ImageName;

						// GlassID is the Glasses primary key, so re-adding an existing ID fails
						// here and is reported through the "ItemExists" branch with the item's
						// name.
						cmd.ExecuteNonQuery();
						logger.Log(new Shared.StatusMessage(string.Format("Added glass: {0} ({1})", item.Name, item.ImageName), Shared.StatusMessage.StatusMessageType.Success));
					}
					catch (Exception ex)
					{
						// Sorted by message text alone: "duplicate" or "constraint" means the item
						// already exists, and anything else is logged with the raw exception
						// message. Either way the loop moves on to the next item.
						string msg = ex.Message.ToLowerInvariant();
						if (msg.Contains("duplicate") || msg.Contains("constraint"))
							logger.Log(new Shared.StatusMessage(Shared.I18nUtils.GetString("Errors", "ItemExists") + ": " + item.Name, Shared.StatusMessage.StatusMessageType.Error));
						else
							logger.Log(new Shared.StatusMessage(Shared.I18nUtils.GetString("Errors", "ErrorAddingItem") + ": " + ex.Message, Shared.StatusMessage.StatusMessageType.Error));
					}
				}
			}

			if (errors.Count > 0)
			{
				errors.Insert(0, Shared.I18nUtils.GetString("Errors", "NonFatalErrors"));
				return string.Join(Environment.NewLine, errors);
			}

			return null;
		}

		/// <summary>
		/// Reads every row with no ORDER BY. A row that GetGlass cannot convert is written to the
		/// console and left out, so the list can be shorter than the table.
		/// </summary>
		public List<Shared.IGlass> GetGlasses()
		{
			List<Shared.IGlass> glasses = new List<Shared.IGlass>();

			Execute(delegate(SQLiteConnection conn)
			{
				using (SQLiteCommand cmd = conn.CreateCommand())
				{
					cmd.CommandText = "SELECT * FROM Glasses";

					SQLiteDataReader reader = cmd.ExecuteReader();

					while (reader.Read())
					{
						try
						{
							glasses.Add(GetGlass(reader));
						}
						catch (Exception ex)
						{
							Console.WriteLine(string.Format("Error loading glass: {0}", ex.Message));
						}
					}
					reader.Close();
				}
			});

			return glasses;
		}
		#endregion

		/// <summary>
		/// True only when a table named exactly Nutrients exists; sqlite_master names are compared
		/// with binary collation here. CreateTables makes that table in the same transaction as all
		/// the others, so its presence means the full schema was committed.
		/// </summary>
		public bool IsInitialized()
		{
			bool isInitialized = false;

			Execute(delegate(SQLiteConnection conn)
			{
				using (SQLiteCommand cmd = conn.CreateCommand())
				{
					cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name='Nutrients';";
					// ExecuteScalar returns the count as a 64-bit value, which is converted here;
					// any count above zero counts as initialized.
					isInitialized = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
				}
			});

			return isInitialized;
		}

		/// <summary>
		/// Returns true whenever no exception escapes; there is no false path. CreateTables runs
		/// whether or not the file already existed, and its statements have no IF NOT EXISTS. On a
		/// file that already holds the schema, the first CREATE TABLE therefore throws and that
		/// exception leaves this method.
		/// </summary>
		public override bool CreateDatabase(bool addDummyData)
		{
			bool tr = false;

			// Create db file if it doesn't exist already
			if (!File.Exists(FileName))
			{
				// The folder part of FileName is created first, because
				// SQLiteConnection.CreateFile writes the file there and cannot create missing
				// directories.
				var folder = Path.GetDirectoryName(FileName);

				if (!Directory.Exists(folder))
					Directory.CreateDirectory(folder);

				// Creates an empty file, which SQLite treats as a new database once a connection
				// opens it.
				SQLiteConnection.CreateFile(FileName);
			}

			CreateTables(addDummyData);
			tr = true;
			

			return tr;
		}

		public void CreateTables(bool addDummyData)
		{
			// lambda expression to avoid the need for casting everywhere
			Execute(delegate(SQLiteConnection conn)
			{
				// All DDL and the version insert share this transaction. SQLite DDL is
				// transactional, so a failure in any statement discards every table created before
				// it.
				using (SQLiteTransaction transaction = conn.BeginTransaction())
				{
					using (SQLiteCommand cmd = conn.CreateCommand())
					{
						#region Recipes
						// Each command text may hold several statements, which System.Data.SQLite
						// runs in order. The lengths in TEXT(n) are not enforced and only give
						// TEXT affinity. rowidx INTEGER PRIMARY KEY aliases rowid, which the
						// triggers match on. RecipeID is NOT NULL but has no UNIQUE constraint.
						// Name uses NOCASE, so comparisons and sorting on it ignore ASCII case.
						cmd.CommandText = @"CREATE TABLE Recipes (
							rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            RecipeID TEXT(10) NOT NULL,
                            Name TEXT(255) NOT NULL COLLATE NOCASE,
                            Description TEXT,
                            Note TEXT,
                            Directions TEXT,
                            Servings REAL NOT NULL DEFAULT 1,
                            Icon TEXT,
                            Rating INT NOT NULL DEFAULT 3,
                            IsRated INT NOT NULL DEFAULT '0',
                            Preheat TEXT,
                            Created DATETIME,
                            LastMod DATETIME,
                            UserName TEXT,
                            PrepTime INT NOT NULL DEFAULT 0,
                            IngredientSorting INT NOT NULL DEFAULT 0,
                            Url TEXT,
                            TimeEaten INT NOT NULL DEFAULT 0,
                            Allergens INT NOT NULL DEFAULT 0
                        );
                        CREATE TRIGGER recipeUpdateTime AFTER UPDATE ON recipes
                        BEGIN
                             UPDATE recipes SET LastMod = DATETIME('NOW') WHERE rowID = new.rowID;
                        END;
                        CREATE TRIGGER recipeInsertTime AFTER INSERT ON recipes
                        BEGIN
                             UPDATE recipes SET LastMod = DATETIME('NOW') WHERE rowID = new.rowID;
                        END;
                        CREATE TABLE RecipeSections (
                            SectionID TEXT(10) PRIMARY KEY NOT NULL,
                            RecipeID TEXT(10) NOT NULL,
                            Name TEXT(255) NOT NULL,
                            SortOrder INT DEFAULT 0
                        ); ";
						cmd.ExecuteNonQuery();

						#endregion

						#region Ingredients
						// Ingredient is NOCASE, like recipe names. RecipeCategories' composite key
						// stores each category and recipe pair once, while Categories.CategoryID
						// itself carries no uniqueness constraint.
						cmd.CommandText = @"
                        CREATE TABLE Ingredients (
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            Recipe TEXT(10) NOT NULL,
                            Ingredient TEXT(255) NOT NULL COLLATE NOCASE,
                            Measurement TEXT(255) NOT NULL,
                            Quantity REAL NOT NULL,
                            Comment TEXT(255), /* mashed, finely chopped etc */
                            SortOrder INT NOT NULL DEFAULT 0,
                            SectionID TEXT NOT NULL
                        );
                        CREATE TABLE Categories (
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            CategoryID TEXT(10) NOT NULL,
                            Name TEXT NOT NULL,
                            ParentID TEXT(10)
                        );
                        CREATE TABLE RecipeCategories (
                            CategoryID TEXT(10) NOT NULL,
                            RecipeID TEXT(10) NOT NULL,
                            PRIMARY KEY (CategoryID, RecipeID)
                        ); ";
						cmd.ExecuteNonQuery();

						#endregion

						#region Pairings
						// The key is the ordered pair (Item1ID, Item2ID): the same two IDs in
						// reverse order form a different key and are both accepted. The item types
						// are outside the key, so one ID pair cannot be stored twice with
						// different types.
						cmd.CommandText = @"CREATE TABLE Pairings (
                            Item1ID TEXT(10) NOT NULL,
                            Item1Type INT NOT NULL,
                            Item2ID TEXT(10) NOT NULL,
                            Item2Type INT NOT NULL,
                            PRIMARY KEY (Item1ID, Item2ID)
                        ); ";
						cmd.ExecuteNonQuery();

						#endregion Pairings

						#region Favorites
						// AUTOINCREMENT stops FavoriteID from reusing the ID of a deleted row,
						// which a plain INTEGER PRIMARY KEY could do.
						cmd.CommandText = @"CREATE TABLE Favorites ( 
                               FavoriteID INTEGER PRIMARY KEY AUTOINCREMENT, 
                               ItemID TEXT NOT NULL, 
                               ItemType INT NOT NULL 
                             );";
						cmd.ExecuteNonQuery();

						#endregion Favorites

						#region ShoppingList
						// ShoppingLists.Name is NOCASE. In ShoppingListItems, Quantity may be NULL
						// while Measurement may not, and IsInBasket is an integer flag defaulting
						// to 0.
						cmd.CommandText = @"
                        CREATE TABLE ShoppingLists (
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            ListID TEXT(10)  NOT NULL,
                            Name TEXT NOT NULL COLLATE NOCASE,
                            LastMod DATETIME,
                            RecipeID TEXT(10)
                        );
                        CREATE TRIGGER shoppingListUpdateTime AFTER UPDATE ON shoppinglists
                        BEGIN
                             UPDATE shoppinglists SET LastMod = DATETIME('NOW') WHERE rowID = new.rowID;
                        END;
                        CREATE TRIGGER shoppingListInsertTime AFTER INSERT ON shoppinglists
                        BEGIN
                             UPDATE shoppinglists SET LastMod = DATETIME('NOW') WHERE rowID = new.rowID;
                        END;
                        CREATE TABLE ShoppingListItems (
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            ListID TEXT(10) NOT NULL,
                            IngredientID TEXT(10) NOT NULL,
                            Ingredient TEXT NOT NULL COLLATE NOCASE,
                            Measurement TEXT(255) NOT NULL,
                            Quantity REAL,
                            Comment TEXT,
                            LastMod DATETIME,
                            IsInBasket INT NOT NULL DEFAULT 0
                        );
                        CREATE TRIGGER shoppingItemUpdateTime AFTER UPDATE ON shoppinglistitems
                        BEGIN
                             UPDATE shoppinglistitems SET LastMod = DATETIME('NOW') WHERE rowID = new.rowID;
                        END;
                        CREATE TRIGGER shoppingItemInsertTime AFTER INSERT ON shoppinglistitems
                        BEGIN
                             UPDATE shoppinglistitems SET LastMod = DATETIME('NOW') WHERE rowID = new.rowID;
                        END; ";
						// These four triggers stamp LastMod the same way as the recipe triggers.
						// An item's trigger touches only that item row, so changing an item does
						// not update its list's LastMod.
						cmd.ExecuteNonQuery();

						#endregion

						#region Etc
						// The last two Snapshots columns default to an empty string, so rows
						// inserted without them read back as '' rather than NULL. SQLite treats
						// NULLs as distinct under UNIQUE, so two otherwise identical Subs rows
						// with a NULL Quantity or Measurement are both stored.
						cmd.CommandText = @"
                        CREATE TABLE Snapshots (
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            RecipeID TEXT(10) NOT NULL,
                            FileName TEXT(10) NOT NULL,
                            Caption TEXT,
                            FlickrID TEXT DEFAULT '',
                            Picasauri TEXT DEFAULT ''
                        );
                        CREATE TABLE Subs (
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            Ingredient TEXT(255) NOT NULL,
                            Quantity REAL,
                            Measurement TEXT(255),
                            Substitutes TEXT NOT NULL,
                            UNIQUE(Ingredient,Quantity,Measurement,Substitutes)
                        );
                        CREATE TABLE Meals (
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            MealID TEXT(10),
                            RecipeID TEXT(10) NOT NULL,
                            Servings REAL NOT NULL DEFAULT 1,
                            date DATETIME NOT NULL,
                            MealTime TEXT NOT NULL
                        );
                        CREATE TABLE USDAMappings (
                            Ingredientname TEXT(255) COLLATE NOCASE PRIMARY KEY, 
                            FoodID INT NOT NULL DEFAULT -1
                        );
                        CREATE TABLE Fridge (
                            Ingredient TEXT(255) COLLATE NOCASE PRIMARY KEY
                        );
                        CREATE TABLE Meta (
                            Name TEXT(255) PRIMARY KEY,
                            Value TEXT(255) NOT NULL
                        );
                        CREATE TABLE Dictionary (
                            DefinitionID INTEGER PRIMARY KEY AUTOINCREMENT,
                            term TEXT NOT NULL,
                            Definition TEXT
                        );

                        CREATE TABLE Wines (
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            WineID TEXT(50),
                            Name TEXT(10) NOT NULL,
                            Supplier TEXT,
                            Style TEXT,
                            Type TEXT,
                            Region TEXT,
                            Country TEXT,
                            Attributes int NOT NULL default 0,
                            BestWith TEXT NOT NULL,
                            DrinkFrom DATETIME,
                            DrinkTo DATETIME,
                            Vintage DATETIME,
                            Rating INT NOT NULL DEFAULT 3,
                            IsRated INT NOT NULL DEFAULT '0',
                            BottleSize REAL NOT NULL DEFAULT 750,
                            BottleCost REAL NOT NULL DEFAULT 0,
                            StockQuantity REAL NOT NULL DEFAULT 1,
                            Servings INT NOT NULL DEFAULT 1,
                            Temperature INT NOT NULL DEFAULT 1,
                            HowToServe TEXT NOT NULL,
                            Icon TEXT NOT NULL,
                            Notes TEXT NOT NULL,
                            Url TEXT NOT NULL,
                            Created DATETIME,
                            LastMod DATETIME,
                            TimeEaten INT NOT NULL DEFAULT 0
                        );
                        CREATE TRIGGER winesUpdateTime AFTER UPDATE ON Wines
                        BEGIN
                             UPDATE Wines SET LastMod = DATETIME('NOW') WHERE rowID = new.rowID;
                        END;
                        CREATE TRIGGER winesInsertTime AFTER INSERT ON Wines
                        BEGIN
                             UPDATE Wines SET LastMod = DATETIME('NOW') WHERE rowID = new.rowID;
                        END;
                        ";
						// Table names in SQLite ignore case, so the frIDge and meals spellings
						// used by the queries reach these tables. Fridge's NOCASE primary key is
						// what makes AddToFridge report 507 for "milk" after "Milk". Dictionary
						// limits term only by NOT NULL, so one term can be added more than once.
						// Wines gets the same LastMod triggers as recipes.
						cmd.ExecuteNonQuery();

						// Each RegionName, SubRegionName and Country combination is allowed once;
						// a repeated triple fails with a constraint error.
						cmd.CommandText = @"CREATE TABLE WineRegions (
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            RegionID TEXT(10),
                            RegionName TEXT(255) NOT NULL,
                            SubRegionName TEXT(255) NOT NULL,
                            Country TEXT(255) NOT NULL,
                            CountryCode TEXT(255) NOT NULL,
                            UNIQUE(SubRegionName,RegionName,Country)
                        ); ";
						cmd.ExecuteNonQuery();

						// Company, Address1, Address2 and City are NOT NULL with no default, so
						// every insert must supply them, even as empty strings.
						cmd.CommandText = @"CREATE TABLE Suppliers (
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            SupplierID TEXT(50),
                            Company TEXT(10) NOT NULL,
                            Address1 TEXT(10) NOT NULL,
                            Address2 TEXT(10) NOT NULL,
                            City TEXT(10) NOT NULL,
                            PostCode TEXT,
                            Country TEXT,
                            Phone TEXT,
                            Email TEXT,
                            Url TEXT,
                            Notes TEXT
                        ); ";
						cmd.ExecuteNonQuery();

						// SuppliedItems has no key beyond rowidx, so the same item and supplier
						// link can be stored repeatedly.
						cmd.CommandText = @"CREATE TABLE SuppliedItems (
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            ItemID TEXT(50),
                            ItemType INT NOT NULL,
                            SupplierID TEXT(50) NOT NULL
                        ); ";
						cmd.ExecuteNonQuery();

						// IsBottleLabel defaults to the text '1', which INT affinity stores as the
						// integer 1.
						cmd.CommandText = @" CREATE TABLE WineImages (
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            WineID TEXT(50) NOT NULL,
                            FileName TEXT(10) NOT NULL,
                            Caption TEXT,
                            IsBottleLabel INT DEFAULT '1'
                        ); ";
						cmd.ExecuteNonQuery();

						cmd.CommandText = @" CREATE TABLE CellarLayouts(
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            LayoutID TEXT(10) NOT NULL,
                            Name TEXT(255) NOT NULL,
                            Description TEXT,
                            Width REAL NOT NULL DEFAULT 0,
                            Height REAL NOT NULL DEFAULT 0
                        ); ";
						cmd.ExecuteNonQuery();

						// Position, size and rotation default to 0, and BottleType defaults to -1
						// when omitted.
						cmd.CommandText = @" CREATE TABLE CellarCells(
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            CellID TEXT(10) NOT NULL,
                            LayoutID TEXT(10) NOT NULL,
                            X REAL NOT NULL DEFAULT 0,
                            Y REAL NOT NULL DEFAULT 0,
                            Rotation REAL NOT NULL DEFAULT 0,
                            Width REAL NOT NULL DEFAULT 0,
                            Height REAL NOT NULL DEFAULT 0,
                            BottleType INT DEFAULT -1
                        ); ";
						cmd.ExecuteNonQuery();

						cmd.CommandText = @" CREATE TABLE CellarLocations (
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            LocationID TEXT(10) NOT NULL,
                            LayoutID TEXT(10) NOT NULL,
                            Name TEXT(255) NOT NULL,
                            Description TEXT
                        ); ";
						cmd.ExecuteNonQuery();

						// CellarContents has no primary key, UNIQUE constraint or rowidx column,
						// so duplicate rows cannot be told apart by any column.
						cmd.CommandText = @" CREATE TABLE CellarContents (
                            CellID TEXT(10) NOT NULL,
                            LocationID TEXT(10) NOT NULL,
                            WineID TEXT(10) NOT NULL
                        ); ";
						cmd.ExecuteNonQuery();

						cmd.CommandText = @" CREATE TABLE WineBottles (
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            BottleID TEXT(10) NOT NULL,
                            Name TEXT(10) NOT NULL,
                            Image TEXT(10) NOT NULL,
                            Rotation REAL NOT NULL DEFAULT 0,
                            Width REAL NOT NULL DEFAULT 0,
                            Height REAL NOT NULL DEFAULT 0
                        ); ";
						cmd.ExecuteNonQuery();

						// Neither basket table declares a key; items relate to a basket only
						// through matching ListID values.
						cmd.CommandText = @" CREATE TABLE TescoBaskets (
                            ListID TEXT(10) NOT NULL,
                            Name TEXT(10) NOT NULL
                        ); ";
						cmd.ExecuteNonQuery();
					
						cmd.CommandText = @" CREATE TABLE TescoBasketItems (
                            ProductID TEXT(10) NOT NULL,
                            Name TEXT(10) NOT NULL,
                            ListID TEXT(10) NOT NULL,
                            Quantity REAL NOT NULL DEFAULT 0,
                            Price REAL NOT NULL DEFAULT 0
                        ); ";
						cmd.ExecuteNonQuery();

						cmd.CommandText = @" CREATE TABLE MixComponents (
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            ComponentID TEXT(10) NOT NULL,
                            Description TEXT(512) NOT NULL,
                            Name TEXT(255) NOT NULL,
                            ImageName TEXT(255) NOT NULL,
                            Proof REAL NOT NULL DEFAULT 0
                        ); ";
						cmd.ExecuteNonQuery();
						#endregion

						// The composite key allows each component at most once per drink.
						cmd.CommandText = @" CREATE TABLE MixDrinkComponents (
                            DrinkID TEXT(10) NOT NULL,
                            ComponentID TEXT(10) NOT NULL,
                            Percentage REAL NOT NULL DEFAULT 0,
                            PRIMARY KEY (DrinkID, ComponentID)
                        ); ";
						cmd.ExecuteNonQuery();

						// GlassID is NOT NULL but is not declared as a foreign key, so SQLite does
						// not check it against Glasses. Notes and Extras default to 0, which TEXT
						// affinity stores as the text '0'.
						cmd.CommandText = @" CREATE TABLE MixedDrinks (
                            rowidx INTEGER PRIMARY KEY AUTOINCREMENT,
                            DrinkID TEXT(10) NOT NULL,
                            Description TEXT(512) NOT NULL,
                            Name TEXT(255) NOT NULL,
                            MixMethod INT NOT NULL DEFAULT 0,
                            ImageName TEXT(255) NOT NULL,
                            Notes TEXT NOT NULL DEFAULT 0,
                            Extras TEXT NOT NULL DEFAULT 0,
                            GlassID TEXT(10) NOT NULL
                        ); ";
						cmd.ExecuteNonQuery();

						// GlassID is the primary key that AddGlasses relies on to detect a glass
						// already present.
						cmd.CommandText = @" CREATE TABLE Glasses (
                            GlassID TEXT(10) PRIMARY KEY,
                            Name TEXT(255) NOT NULL,
                            Description TEXT(512) NOT NULL,
                            ImageName TEXT(255) NOT NULL
                        ); ";
						cmd.ExecuteNonQuery();

						// RDAID is a text key; MinAge, MaxAge and the three REAL value columns
						// after Unit may all be NULL.
						cmd.CommandText = @" CREATE TABLE RDAs ( 
                           RDAID TEXT PRIMARY KEY, 
                           MinAge REAL, 
                           MaxAge REAL, 
                           PersonType TEXT NOT NULL, 
                           NutrientID TEXT NOT NULL, 
                           Unit TEXT NOT NULL, 
                           EAR REAL, 
                           RDA REAL, 
                           UL REAL 
                           ); ";
						cmd.ExecuteNonQuery();

						cmd.CommandText = @" CREATE TABLE Foods ( 
                           FoodID TEXT PRIMARY KEY, 
                           Name TEXT NOT NULL, 
                           CategoryID TEXT NOT NULL, 
                           Description TEXT NOT NULL, 
                           Url TEXT NOT NULL 
                           ); ";
						cmd.ExecuteNonQuery();

						// This is the table IsInitialized looks for, so its name and its creation
						// inside this transaction decide what that check reports.
						cmd.CommandText = @" CREATE TABLE Nutrients ( 
                           NutrientID TEXT PRIMARY KEY, 
                           Name TEXT NOT NULL, 
                           Description TEXT NOT NULL, 
                           Url TEXT NOT NULL, 
                           Sources TEXT NOT NULL
                           );";
						cmd.ExecuteNonQuery();

						cmd.CommandText = @"CREATE TABLE Servings ( 
                           ServingID TEXT PRIMARY KEY, 
                           FoodID TEXT NOT NULL, 
                           Name TEXT NOT NULL, 
                           Unit TEXT NOT NULL, 
                           Url TEXT NOT NULL, 
                           GramWeightPerServing REAL, 
                           Calories REAL 
                           ); ";
						cmd.ExecuteNonQuery();

						// ServingNutrients has no key, so the same nutrient can appear more than
						// once for one serving.
						cmd.CommandText = @"CREATE TABLE ServingNutrients ( 
                           ServingID TEXT NOT NULL, 
                           NutrientID TEXT NOT NULL, 
                           Amount REAL NOT NULL,
                           Unit TEXT NOT NULL
                           ); ";
						cmd.ExecuteNonQuery();

						// Searches has no key and a nullable Type, so repeated search terms are
						// kept as separate rows.
						cmd.CommandText = @"CREATE TABLE Searches ( 
                           SearchTerm TEXT NOT NULL, 
                           Type INT
                           ); ";
						cmd.ExecuteNonQuery();

						// ItemImages is keyed by ImageID, and Caption is NOT NULL with no default,
						// so a caption must always be given.
						cmd.CommandText = @" CREATE TABLE ItemImages (
                            ImageID TEXT(10) PRIMARY KEY,
                            ItemID TEXT(255) NOT NULL,
                            ItemType INT NOT NULL,
                            Filename TEXT(255) NOT NULL,
                            Caption TEXT(512) NOT NULL
                        ); ";
						cmd.ExecuteNonQuery();

						// The version row is written last so it commits together with the tables.
						// This is the only statement with a parameter, added to the collection
						// just before it runs.
						cmd.CommandText = " INSERT INTO meta(Name,Value) VALUES ('version', @version); ";
						cmd.Parameters.AddWithValue("@version", Shared.Constants.GetVersion().ToString());
						cmd.ExecuteNonQuery();
					}

					// Commit makes the schema visible all at once. If any statement above threw,
					// this line is skipped and the disposed transaction rolls back, leaving no
					// tables, so IsInitialized stays false.
					transaction.Commit();
				}
			});
		}
	}
}
