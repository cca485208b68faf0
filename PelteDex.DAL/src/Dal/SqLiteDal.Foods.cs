/*
 * Stores and reads the nutrition data kept in SQLite: recommended daily allowances, foods, their
 * servings and the nutrients of each serving. Public methods do their work inside Execute, which
 * hands them a connection. The batch-add methods also open a transaction there, call a
 * connection-and-transaction overload that does the work, and commit once it returns. Adding
 * cascades down the hierarchy: AddFoods inserts new foods and passes their servings to
 * AddFoodServings, which inserts those and passes their nutrients to AddNutrients, all in one
 * transaction. Reads build a WHERE clause from whichever filters are given, and deletes remove
 * child rows before their parents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using PelteDex.Shared;

namespace PelteDex.DAL
{
	public partial class SqLiteDal : ADONETBase, IDalBase
	{
		#region RDAs

		/// <summary>
		/// Takes a list of RDAs and adds them to the database.
		/// </summary>
		public void AddRDAs(SQLiteConnection conn, SQLiteTransaction trans, IEnumerable<RDA> rdas)
		{
			// Both commands are created once and reused for every RDA; the parameters are added
			// here with placeholder values so each loop pass only has to swap in new Values.
			using (var checkCmd = conn.CreateCommand())
			using (var insertCmd = conn.CreateCommand())
			{
				checkCmd.Transaction = trans;
				insertCmd.Transaction = trans;

				// An RDA counts as already present when a row with the same age range, person
				// type, nutrient and unit exists; RDAID is not part of the check, so an incoming
				// RDA with a new ID but an existing combination is not inserted.
				checkCmd.CommandText = "SELECT COUNT(*) FROM RDAs WHERE MinAge = @MinAge AND MaxAge = @MaxAge AND " +
										"PersonType = @PersonType AND NutrientID = @Vitamin AND Unit = @Unit";
				checkCmd.Parameters.AddWithValue("@MinAge", 0.0d);
				checkCmd.Parameters.AddWithValue("@MaxAge", 0.0d);
				checkCmd.Parameters.AddWithValue("@PersonType", string.Empty);
				checkCmd.Parameters.AddWithValue("@Vitamin", string.Empty);
				checkCmd.Parameters.AddWithValue("@Unit", string.Empty);

				insertCmd.CommandText
					= "INSERT INTO RDAs (RDAID, MinAge, MaxAge, PersonType, NutrientID, Unit, EAR, RDA, UL) " +
					  "VALUES (@RDAID, @MinAge, @MaxAge, @PersonType, @Vitamin, @Unit, @EAR, @RDA, @UL);";
				insertCmd.Parameters.AddWithValue("@RDAID", string.Empty);
				insertCmd.Parameters.AddWithValue("@MinAge", 0.0d);
				insertCmd.Parameters.AddWithValue("@MaxAge", 0.0d);
				insertCmd.Parameters.AddWithValue("@PersonType", string.Empty);
				insertCmd.Parameters.AddWithValue("@Vitamin", string.Empty);
				insertCmd.Parameters.AddWithValue("@Unit", string.Empty);
				insertCmd.Parameters.AddWithValue("@EAR", 0.0d);
				insertCmd.Parameters.AddWithValue("@RDA", 0.0d);
				insertCmd.Parameters.AddWithValue("@UL", 0.0d);
			
				// Each RDA is checked and inserted on its own inside the caller's transaction; an
				// exception for one RDA, such as one whose Nutrient is null, does not stop the
				// loop from going on to the next.
				foreach (var rda in rdas)
				{
					try
					{
						checkCmd.Parameters["@MinAge"].Value = rda.MinAge;
						checkCmd.Parameters["@MaxAge"].Value = rda.MaxAge;
						checkCmd.Parameters["@PersonType"].Value = rda.PersonType;
						checkCmd.Parameters["@Vitamin"].Value = rda.Nutrient.NutrientID;
						checkCmd.Parameters["@Unit"].Value = rda.Unit;

						// COUNT(*) comes back as a boxed integer, so it is converted before
						// comparing; any count above zero means the RDA is skipped.
						bool exists = Convert.ToInt32(checkCmd.ExecuteScalar()) > 0;

						if (!exists)
						{
							insertCmd.Parameters["@RDAID"].Value = rda.RDAID;
							insertCmd.Parameters["@MinAge"].Value = rda.MinAge;
							insertCmd.Parameters["@MaxAge"].Value = rda.MaxAge;
							insertCmd.Parameters["@PersonType"].Value = rda.PersonType;
							insertCmd.Parameters["@Vitamin"].Value = rda.Nutrient.NutrientID;
							insertCmd.Parameters["@Unit"].Value = rda.Unit;
							insertCmd.Parameters["@EAR"].Value = rda.EAR;
							insertCmd.Parameters["@RDA"].Value = rda.RecommendedDailyAllowance;
							insertCmd.Parameters["@UL"].Value = rda.UpperLimit;

							insertCmd.ExecuteNonQuery();
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Updates a rda in the database.
		/// </summary>
		public void EditRDA(RDA itm)
		{
			// Every column of the row whose RDAID matches is overwritten; if no row has that ID
			// the UPDATE affects nothing and raises no error.
			Execute(conn =>
			{
				using (var cmd = conn.CreateCommand())
				{
					cmd.CommandText = "UPDATE RDAs SET MinAge = @MinAge, MaxAge = @MaxAge, PersonType = @PersonType, " +
										"NutrientID = @Vitamin, Unit = @Unit, EAR = @EAR, RDA = @RDA, UL = @UL " +
										"WHERE RDAID = @RDAID";
					cmd.Parameters.AddWithValue("@RDAID", itm.RDAID);
					cmd.Parameters.AddWithValue("@MinAge", itm.MinAge);
					cmd.Parameters.AddWithValue("@MaxAge", itm.MaxAge);
					// PersonType is stored as the enum name, the same text GetRDAs compares
					// against when filtering by person type.
					cmd.Parameters.AddWithValue("@PersonType", itm.PersonType.ToString());
					// A missing Nutrient writes a null NutrientID instead of throwing.
					cmd.Parameters.AddWithValue("@Vitamin", itm.Nutrient == null ? null : (object)itm.Nutrient.NutrientID);
					cmd.Parameters.AddWithValue("@Unit", itm.Unit);
					cmd.Parameters.AddWithValue("@EAR", itm.EAR);
					cmd.Parameters.AddWithValue("@RDA", itm.RecommendedDailyAllowance);
					cmd.Parameters.AddWithValue("@UL", itm.UpperLimit);

					cmd.ExecuteNonQuery();
				}
			});
		}

		/// <summary>
		/// Delete a rda from the database.
		/// </summary>
		public void DeleteRDA(RDA comp)
		{
			Execute(conn =>
			{
				// The delete runs in its own transaction that must be committed explicitly; if the
				// delete throws, Commit is skipped and disposing the transaction rolls it back.
				using (var trans = conn.BeginTransaction())
				using (var cmd = conn.CreateCommand())
				{
					cmd.Transaction = trans;
					cmd.Parameters.AddWithValue("@RDAID", comp.RDAID);

					cmd.CommandText = "DELETE FROM RDAs WHERE RDAID = @RDAID";
					cmd.ExecuteNonQuery();

					trans.Commit();
				}
			});
		}

		/// <summary>
		/// Returns a list of rdas from the database using a nutrient name, age and person type.
		/// </summary>
		public List<RDA> GetRDAs(string nutrientName, double? age, PersonTypes? personType)
		{
			// The list is only assigned inside the callback, so it stays null if the callback
			// never runs.
			List<RDA> items = null;

			Execute(conn =>
			{
				items = GetRDAs(conn, nutrientName, age, personType);
			});

			return items;
		}

		/// <summary>
		/// Returns a list of rdas from the database using the specified nutrient name, age and person type.
		/// </summary>
		private List<RDA> GetRDAs(SQLiteConnection conn, string nutrientName, double? age, PersonTypes? personType)
		{
			List<RDA> items = new List<RDA>();

			using (var cmd = conn.CreateCommand())
			{
				// The query starts unfiltered and each supplied filter appends its own condition;
				// first decides whether that condition is joined with WHERE or AND. With no
				// filters the result is every RDA ordered by Unit.
				var query = new StringBuilder("SELECT * FROM RDAs");
				bool first = true;

				if (!string.IsNullOrWhiteSpace(nutrientName))
				{
					// Filtering by nutrient name needs the Nutrients table to reach its Name
					// column; the alias r is only added in this case, so the later conditions use
					// unqualified column names. Because the select is *, the joined rows also
					// carry the Nutrients columns.
					query.Append(" r INNER JOIN Nutrients n ON r.NutrientID = n.NutrientID ");
					query.Append(first ? " WHERE " : " AND ");
					first = false;
					query.Append(" n.Name = @nutrientName ");
					cmd.Parameters.AddWithValue("@nutrientName", nutrientName);
				}

				if (age.HasValue)
				{
					query.Append(first ? " WHERE " : " AND ");
					first = false;
					// Age ranges are half-open: a row with MinAge 19 and MaxAge 31 matches ages 19
					// and 30.5 but not 31, so adjacent ranges such as 19–31 and 31–51 never both
					// match one age.
					query.Append(" MinAge <= @Age AND MaxAge > @Age ");
					cmd.Parameters.AddWithValue("@Age", age.Value);
				}

				if (personType.HasValue)
				{
					query.Append(first ? " WHERE " : " AND ");
					first = false;
					query.Append(" PersonType = @PersonType ");
					cmd.Parameters.AddWithValue("@PersonType", personType.Value.ToString());
				}
			
				query.Append(" ORDER BY Unit");

				cmd.CommandText = query.ToString();

				// A row GetRDA cannot convert is written to the console and left out, so the list
				// can hold fewer items than the query returned.
				SQLiteDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					try
					{
						items.Add(GetRDA(reader));
					}
					catch (Exception ex)
					{
						Console.WriteLine(string.Format("Error loading rda: {0}", ex.Message));
					}
				}
				reader.Close();
			}

			return items;
		}

		#endregion

		#region Foods

		/// <summary>
		/// Takes a list of foods and adds them to the database.
		/// </summary>
		public string AddFoods(IEnumerable<CommonFood> food, ILogProvider logger)
		{
			// All foods, their new servings and those servings' nutrients go in under one
			// transaction; if the inner call throws, Commit is skipped and disposing the
			// transaction rolls everything back.
			string errors = null;

			Execute(conn =>
			{
				using (var trans = conn.BeginTransaction())
				{
					errors = AddFoods(conn, trans, food, logger);
					trans.Commit();
				}
			});
			return errors;
		}

		/// <summary>
		/// Takes a list of foods and adds them to the database.
		/// </summary>
		public string AddFoods(SQLiteConnection conn, SQLiteTransaction trans, IEnumerable<CommonFood> foods, ILogProvider logger)
		{
			// errors is only filled through the LegacyLogger created below when the caller passes
			// no logger; with a caller's logger the messages go to that logger and this method
			// returns null.
			var errors = new List<string>();

			if (logger == null)
				logger = new LegacyLogger(msg => errors.Add(msg));

			using (SQLiteCommand checkCmd = conn.CreateCommand())
			using (SQLiteCommand insertCmd = conn.CreateCommand())
			{
				checkCmd.Transaction = trans;
				insertCmd.Transaction = trans;

				// Existence is decided by FoodID alone; an existing food is logged and left
				// unchanged, and its servings are not added.
				checkCmd.CommandText = "SELECT COUNT(*) FROM Foods WHERE FoodID = @FoodID";
				checkCmd.Parameters.AddWithValue("@FoodID", string.Empty);

				insertCmd.CommandText = "INSERT INTO Foods (FoodID, CategoryID, Name, Description, URL) " +
										"VALUES (@FoodID, @CategoryID, @Name, @Description, @URL);";
				insertCmd.Parameters.AddWithValue("@FoodID", string.Empty);
				insertCmd.Parameters.AddWithValue("@CategoryID", string.Empty);
				insertCmd.Parameters.AddWithValue("@Description", string.Empty);
				insertCmd.Parameters.AddWithValue("@Name", string.Empty);
				insertCmd.Parameters.AddWithValue("@URL", string.Empty);

				// Servings of newly inserted foods are gathered here and inserted after the loop
				// in one AddFoodServings call, so a food's servings are only attempted when the
				// food row itself went in.
				var servings = new List<CommonFoodServing>();

				foreach (CommonFood food in foods)
				{
					try
					{
						checkCmd.Parameters["@FoodID"].Value = food.FoodID;
						var exists = Convert.ToInt32(checkCmd.ExecuteScalar()) > 0;

						if (exists)
						{
							logger.Log(new StatusMessage(string.Format("Food exists: {0} (#{1})", food.Name, food.FoodID),
								StatusMessage.StatusMessageType.Status));
						}
						else
						{
							insertCmd.Parameters["@FoodID"].Value = food.FoodID;
							insertCmd.Parameters["@CategoryID"].Value = food.CategoryID;
							insertCmd.Parameters["@Description"].Value = food.Description;
							insertCmd.Parameters["@Name"].Value = food.Name;
							insertCmd.Parameters["@URL"].Value = food.Url;

							insertCmd.ExecuteNonQuery();
							logger.Log(new StatusMessage(string.Format("Added food: {0}", food.Name), 
								StatusMessage.StatusMessageType.Status));
							servings.AddRange(food.Servings);
						}
					}
					catch (Exception ex)
					{
						// The exception text picks the warning: a message containing neither
						// "duplicate" nor "constraint", in any case, is reported as a general add
						// error with the exception text, while any other is reported as an
						// existing item under the food's name.
						var errorMsg = ex.Message.ToLowerInvariant();
						if (Equals(-1, errorMsg.IndexOf("duplicate"))
							&& Equals(-1, errorMsg.IndexOf("constraint")))
						{
							logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ErrorAddingItem")
								+ ": " + ex.Message, StatusMessage.StatusMessageType.Warning));
						}
						else
						{
							logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ItemExists")
								+ ": " + food.Name, StatusMessage.StatusMessageType.Warning));
						}
					}
				}

				// The servings share this transaction and logger; when the logger is the fallback,
				// their messages land in this method's errors list too and appear in the string
				// returned here, while the string AddFoodServings returns is ignored.
				AddFoodServings(conn, trans, servings, logger);
			}
			
			// The returned text is the NonFatalErrors heading followed by one collected message
			// per line, or null when nothing was collected; two collected messages give three
			// lines.
			if (errors.Count > 0)
			{
				errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));

				return string.Join(Environment.NewLine, errors);
			}

			return null;
		}

		/// <summary>
		/// Updates a food in the database.
		/// </summary>
		public void EditFood(CommonFood comp)
		{
			Execute(conn =>
			{
				using (SQLiteCommand cmd = conn.CreateCommand())
				{
					// Only Name, URL and Description are written, matched by FoodID; CategoryID
					// and the food's servings are left as they are.
					cmd.CommandText = "UPDATE Foods SET Name = @Name, URL = @URL, Description = @Description WHERE FoodID = @FoodID";
					cmd.Parameters.AddWithValue("@FoodID", comp.FoodID);
					cmd.Parameters.AddWithValue("@Description", comp.Description);
					cmd.Parameters.AddWithValue("@Name", comp.Name);
					cmd.Parameters.AddWithValue("@URL", comp.Url);

					cmd.ExecuteNonQuery();
				}
			});
		}

		/// <summary>
		/// Delete a food from the database.
		/// </summary>
		public void DeleteFood(CommonFood comp)
		{
			Execute(conn =>
			{
				using (SQLiteTransaction trans = conn.BeginTransaction())
				using (SQLiteCommand cmd = conn.CreateCommand())
				{
					cmd.Transaction = trans;
					cmd.Parameters.AddWithValue("@FoodID", comp.FoodID);

					// Rows are removed children first: serving nutrients are found through the
					// food's Servings rows, so those must still exist when this runs, and deleting
					// Servings first would leave the nutrient rows with nothing to select them by.
					// All three deletes commit together.
					cmd.CommandText = "DELETE FROM ServingNutrients WHERE ServingID IN(SELECT ServingID FROM Servings WHERE FoodID = @FoodID)";
					cmd.ExecuteNonQuery();

					cmd.CommandText = "DELETE FROM Servings WHERE FoodID = @FoodID";
					cmd.ExecuteNonQuery();

					cmd.CommandText = "DELETE FROM Foods WHERE FoodID = @FoodID";
					cmd.ExecuteNonQuery();

					trans.Commit();

				}
			});
		}

		/// <summary>
		/// Returns a list foods from the database using the specified food name and category id.
		/// </summary>
		public List<CommonFood> GetFoods(string foodName, string categoryId)
		{
			// The two-argument form returns the foods without their servings.
			return GetFoods(foodName, categoryId, false);
		}

		/// <summary>
		/// Returns a list foods from the database using the specified food name and category id.
		/// </summary>
		public List<CommonFood> GetFoods(string foodName, string categoryId, bool includeServings)
		{
			List<CommonFood> items = null;

			Execute(conn =>
			{
				items = GetFoods(conn, foodName, categoryId, includeServings);
			});

			return items;
		}

		/// <summary>
		/// Returns a list of foods from the database using the specified food name and category id.
		/// </summary>
		private List<CommonFood> GetFoods(SQLiteConnection conn, string foodName, string categoryId, bool includeServings)
		{
			List<CommonFood> items = new List<CommonFood>();

			using (var cmd = conn.CreateCommand())
			{
				var query = new StringBuilder("SELECT * FROM Foods");
				bool first = true;

				if (!string.IsNullOrWhiteSpace(foodName))
				{
					query.Append(first ? " WHERE " : " AND ");
					first = false;
					// The name filter is a substring match built with SQLite's || concatenation,
					// so "app" matches both "Apple" and "Pineapple"; SQLite's LIKE ignores case
					// only for ASCII letters by default.
					query.Append(" Name LIKE '%' || @foodName || '%' ");
					cmd.Parameters.AddWithValue("@foodName", foodName);
				}

				if (!string.IsNullOrWhiteSpace(categoryId))
				{
					query.Append(first ? " WHERE " : " AND ");
					first = false;
					query.Append(" CategoryID = @CategoryID ");
					cmd.Parameters.AddWithValue("@CategoryID", categoryId);
				}
				query.Append(" ORDER BY Name");

				cmd.CommandText = query.ToString();

				// Rows GetFood cannot read are written to the console and skipped.
				SQLiteDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					try
					{
						items.Add(GetFood(reader));
					}
					catch (Exception ex)
					{
						Console.WriteLine(string.Format("Error loading food: {0}", ex.Message));
					}
				}
				// The reader is closed before servings are loaded, since GetFoodServings runs
				// further commands on the same connection for each food.
				reader.Close();

				if (includeServings)
				{
					foreach (CommonFood food in items)
					{
						// Each food costs one GetFoodServings call with no name filter, which in
						// turn calls GetNutrients once for each of that food's servings.
						food.Servings = new List<CommonFoodServing>(GetFoodServings(conn, food.FoodID, null));
					}
				}
			}

			return items;
		}

		/// <summary>
		/// Return the food object matched with the given name
		/// </summary>
		/// <param name="foodName">Food to look up</param>
		/// <returns>The matching food</returns>
		public CommonFood GetFoodByName(string foodName)
		{
			CommonFood food = null;
			Execute(conn =>
			{
				using (var cmd = conn.CreateCommand())
				{
					// The name must match exactly, unlike the substring search in GetFoods; only
					// the first matching row is read, and null is returned when none matches.
					cmd.CommandText = "SELECT * FROM Foods WHERE Name = @Name";
					cmd.Parameters.AddWithValue("@Name", foodName);
					var reader = cmd.ExecuteReader();
					if (reader.Read())
						food = GetFood(reader);
					reader.Close();
				}
			});

			return food;
		}

		#endregion

		#region Food Servings


		/// <summary>
		/// Takes a list of foods servings and adds them to the database.
		/// </summary>
		public string AddFoodServings(IEnumerable<CommonFoodServing> serving, ILogProvider logger)
		{
			// Same transaction pattern as the AddFoods wrapper: the servings and their nutrients
			// are committed together or rolled back together.
			string errors = null;
			Execute(conn =>
			{
				using (var trans = conn.BeginTransaction())
				{
					errors = AddFoodServings(conn, trans, serving, logger);
					trans.Commit();
				}
			});
			return errors;
		}

		/// <summary>
		/// Takes a list of foods servings and adds them to the database.
		/// </summary>
		public string AddFoodServings(SQLiteConnection conn,
			SQLiteTransaction trans, IEnumerable<CommonFoodServing> servings, ILogProvider logger)
		{
			// As in AddFoods, the errors list only collects messages when no logger is given.
			var errors = new List<string>();
			if (logger == null)
				logger = new LegacyLogger(msg => errors.Add(msg));

			// No existence check is made before inserting a serving; whether a repeated ServingID
			// is rejected is up to the table's constraints, and a rejection is reported by the
			// catch below.
			using (var insertCmd = conn.CreateCommand())
			{
				insertCmd.Transaction = trans;

				insertCmd.CommandText =
					"INSERT INTO Servings (ServingID, FoodID, Name, Unit, URL, GramWeightPerServing, Calories) " +
					"VALUES (@ServingID, @FoodID, @Name, @Unit, @URL, @GramWeightPerServing, @Calories);";

				insertCmd.Parameters.AddWithValue("@ServingID", string.Empty);
				insertCmd.Parameters.AddWithValue("@FoodID", string.Empty);
				insertCmd.Parameters.AddWithValue("@Unit", string.Empty);
				insertCmd.Parameters.AddWithValue("@Name", string.Empty);
				insertCmd.Parameters.AddWithValue("@URL", string.Empty);
				insertCmd.Parameters.AddWithValue("@GramWeightPerServing", 0.0d);
				insertCmd.Parameters.AddWithValue("@Calories", 0.0d);

				var nutrients = new List<ServingNutrient>();

				foreach (CommonFoodServing serving in servings)
				{
					try
					{
						insertCmd.Parameters["@ServingID"].Value = serving.ServingID;
						// serving.Food must be set; a null Food throws here and the serving is
						// reported through the catch below instead of being inserted.
						insertCmd.Parameters["@FoodID"].Value = serving.Food.FoodID;
						// A serving with a null or empty Unit stores its Name as the unit; a
						// serving named "cup" with no unit is saved with Unit "cup".
						insertCmd.Parameters["@Unit"].Value = String.IsNullOrEmpty(serving.Unit) ? serving.Name : serving.Unit;
						insertCmd.Parameters["@Name"].Value = serving.Name;
						insertCmd.Parameters["@URL"].Value = serving.URL;
						insertCmd.Parameters["@GramWeightPerServing"].Value = serving.GramWeightPerServing;
						insertCmd.Parameters["@Calories"].Value = serving.Calories;

						// The serving's nutrients are collected only after its insert succeeds, so
						// a serving that failed to insert never has its nutrients attempted.
						insertCmd.ExecuteNonQuery();

						// add the servings nutrients
						nutrients.AddRange(serving.NutritionProperties.Values);

						logger.Log(new StatusMessage(string.Format("Added serving: {0}", serving.Name), 
							StatusMessage.StatusMessageType.Status));
					}
					catch (Exception ex)
					{
						var errorMsg = ex.Message.ToLowerInvariant();
						if (Equals(-1, errorMsg.IndexOf("duplicate"))
							&& Equals(-1, errorMsg.IndexOf("constraint")))
						{
							logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ErrorAddingItem")
								+ ": " + ex.Message, StatusMessage.StatusMessageType.Warning));
						}
						else
						{
							logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ItemExists")
								+ ": " + serving.Name, StatusMessage.StatusMessageType.Warning));
						}
					}
				}

				// add the servings nutrients
				AddNutrients(conn, trans, nutrients, logger);
			}

			if (errors.Count > 0)
			{
				errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));

				return string.Join(Environment.NewLine, errors);
			}

			return null;
		}

		/// <summary>
		/// Updates a food Serving in the database.
		/// </summary>
		public void EditFoodServing(CommonFoodServing comp)
		{
			Execute(conn =>
			{
				using (SQLiteCommand cmd = conn.CreateCommand())
				{
					// Every editable column is overwritten, matched by ServingID; FoodID is not in
					// the SET list, so an edit cannot move a serving to another food.
					cmd.CommandText = "UPDATE Servings SET Name = @Name, URL = @URL, Unit = @Unit, " +
										"GramWeightPerServing = @GramWeightPerServing, Calories = @Calories " +
										"WHERE ServingID = @ServingID";
					cmd.Parameters.AddWithValue("@ServingID", comp.ServingID);
					cmd.Parameters.AddWithValue("@Unit", comp.Unit);
					cmd.Parameters.AddWithValue("@GramWeightPerServing", comp.GramWeightPerServing);
					cmd.Parameters.AddWithValue("@Calories", comp.Calories);
					cmd.Parameters.AddWithValue("@Name", comp.Name);
					cmd.Parameters.AddWithValue("@URL", comp.URL);

					cmd.ExecuteNonQuery();
				}
			});
		}

		/// <summary>
		/// Delete a food Serving from the database.
		/// </summary>
		public void DeleteFoodServing(CommonFoodServing comp)
		{
			Execute(conn =>
			{
				using (SQLiteTransaction trans = conn.BeginTransaction())
				using (SQLiteCommand cmd = conn.CreateCommand())
				{
					cmd.Transaction = trans;
					cmd.Parameters.AddWithValue("@ServingID", comp.ServingID);

					// The serving's nutrient rows go first, then the serving itself, and both
					// deletes commit together.
					cmd.CommandText = "DELETE FROM ServingNutrients WHERE ServingID = @ServingID";
					cmd.ExecuteNonQuery();

					cmd.CommandText = "DELETE FROM Servings WHERE ServingID = @ServingID";
					cmd.ExecuteNonQuery();

					trans.Commit();
				}
			});
		}

		/// <summary>
		/// Returns a list of foods servings from the database using the given foodId.
		/// </summary>
		public List<CommonFoodServing> GetFoodServings(string foodId, string servingName)
		{
			List<CommonFoodServing> items = null;

			Execute(conn =>
			{
				items = GetFoodServings(conn, foodId, servingName);
			});

			return items;
		}

		/// <summary>
		/// Returns a list of foods servings from the database using the given foodId.
		/// </summary>
		private List<CommonFoodServing> GetFoodServings(SQLiteConnection conn, string foodId, string servingName)
		{
			List<CommonFoodServing> items = new List<CommonFoodServing>();

			using (var cmd = conn.CreateCommand())
			{
				// Filters are joined with WHERE or AND as in the other readers; with both filters
				// empty every serving of every food is returned, ordered by Name.
				var query = new StringBuilder("SELECT * FROM Servings ");
				bool first = true;

				if (!string.IsNullOrWhiteSpace(servingName))
				{
					query.Append(first ? " WHERE " : " AND ");
					first = false;
					query.Append(" Name LIKE '%' || @servingName || '%' ");
					cmd.Parameters.AddWithValue("@servingName", servingName);
				}

				if (!string.IsNullOrWhiteSpace(foodId))
				{
					query.Append(first ? " WHERE " : " AND ");
					first = false;
					query.Append(" FoodID = @foodId ");
					cmd.Parameters.AddWithValue("@foodId", foodId);
				}
				query.Append(" ORDER BY Name ");

				cmd.CommandText = query.ToString();

				SQLiteDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					try
					{
						items.Add(GetFoodServing(reader));
					}
					catch (Exception ex)
					{
						Console.WriteLine(string.Format("Error loading Food Serving: {0}", ex.Message));
					}
				}

				// fill in the nutrient info for the serving
				foreach (CommonFoodServing serving in items)
				{
					// Nutrients are looked up by ServingID alone, with the other two filters left
					// null.
					var nutrients = GetNutrients(conn, null, null, serving.ServingID);

					foreach (CommonFoodNutrient nutrient in nutrients)
					{
						// Nutrients are keyed by Name, so when two share a name only the first is
						// kept; the cast requires each returned nutrient to be a ServingNutrient
						// and throws InvalidCastException otherwise.
						if (serving.NutritionProperties.ContainsKey(nutrient.Name)) continue;
						serving.NutritionProperties.Add(nutrient.Name, (ServingNutrient)nutrient);
					}
				}
			}

			return items;
		}

		#endregion

		#region Nutrients

		/// <summary>
		/// Adds nutrients under a transaction of its own through the connection-and-transaction
		/// overload that AddFoodServings also calls, committing once it returns and passing back
		/// that overload's error text.
		/// </summary>
		public string AddNutrients(IEnumerable<CommonFoodNutrient> nutrients, ILogProvider logger)
		{
			string errors = null;
			Execute(conn =>
			{
				using (var trans = conn.BeginTransaction())
				{
					errors = AddNutrients(conn, trans, nutrients, logger);
					trans.Commit();
				}
			});
			return errors;
		}
		#endregion
	}
}
