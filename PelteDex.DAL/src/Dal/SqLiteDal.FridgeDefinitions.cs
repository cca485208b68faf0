/*
 * Plans meals, keeps a fridge ingredient list and maintains a dictionary of definitions in SQLite,
 * running every query inside the Execute callback that supplies a SQLiteConnection. Planned meals
 * are read with optional date, meal-time and sort filters. Each meal is then matched in memory to
 * recipes fetched once through GetRecipes, and FillData adds their ingredients. Fridge writes turn
 * a uniqueness failure into PelteDexException 507. Bulk definition inserts share one transaction
 * and log per-row failures rather than aborting.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

using Galrador;

using PelteDex.Core;
using static PelteDex.Core.Comparers;

using PelteDex.Shared;
using static PelteDex.Shared.Constants;

namespace PelteDex.DAL
{
	public partial class SqLiteDal : ADONETBase, IDalBase
	{
		#region IDalBase Members

		#region PlannedMeals

		/// <summary>
		/// Dates are sent as yyyy-MM-dd text, so the filter compares strings against the date
		/// column. With both dates the range includes both ends. With only startDate it matches
		/// that single day. An endDate given without startDate adds no date filter at all.
		/// </summary>
		public List<IPlannedMeal> GetPlannedMeals(DateTime? startDate, DateTime? endDate, MealTimes? MealTime, string sortExpression)
		{
			List<IPlannedMeal> meals = new List<IPlannedMeal>();

			// load one copy of each recipe and reference as necessary
			IEnumerable<IRecipe> recipes = GetRecipes();
			Execute(conn =>
			        	{
							using(SQLiteCommand c = conn.CreateCommand())
							{
								// Keyed by recipe ID so each meal row finds its recipe without a
								// query; ToDictionary throws if GetRecipes yields two recipes with
								// the same ID.
								Dictionary<string, IRecipe> recipeCache = recipes.ToDictionary(r => r.ID, r => r);

								StringBuilder sqlQuery = new StringBuilder("SELECT m.* FROM meals m INNER JOIN recipes r ON m.recipeid = r.recipeid ");

								// Records whether WHERE has been written yet, so the meal-time
								// filter either opens the clause or joins it with AND.
								bool whereClauseRequired = true;
								if(startDate.HasValue && endDate.HasValue)
								{
									sqlQuery.Append(" WHERE date >= @startDate AND date <= @endDate");
									c.Parameters.AddWithValue("@startDate", startDate.Value.ToString("yyyy-MM-dd"));
									c.Parameters.AddWithValue("@endDate", endDate.Value.ToString("yyyy-MM-dd"));
									whereClauseRequired = false;
								}
								else if(startDate.HasValue)
								{
									sqlQuery.Append(" WHERE date = @date");
									c.Parameters.AddWithValue("@date", startDate.Value.ToString("yyyy-MM-dd"));
									whereClauseRequired = false;
								}

								if(MealTime.HasValue)
								{
									sqlQuery.Append(whereClauseRequired ? " WHERE" : " AND");
									sqlQuery.Append(" MealTime = @MealTime");
									// The enum's name is what gets matched, so the MealTime column
									// must hold the same text that MealTimes.ToString() produces.
									c.Parameters.AddWithValue("@MealTime", MealTime.Value.ToString());
								}
		
								// sortExpression is appended as raw SQL, so only letters, digits,
								// underscore, dot, comma and space pass. For example "date DESC,
								// r.Name" is kept, while an empty value or anything holding a
								// semicolon, quote or parenthesis falls back to "date".
								if(string.IsNullOrEmpty(sortExpression) || !Regex.IsMatch(sortExpression, @"^[A-Za-z0-9_\., ]+$"))
								{
									sortExpression = "date";
								}

								sqlQuery.Append(" ORDER BY ").Append(sortExpression);

								c.CommandText = sqlQuery.ToString();
								SQLiteDataReader r = c.ExecuteReader();

								while(r.Read())
								{
									string recipeID = r["RecipeID"].ToString();
									PlannedMealBase meal = GetPlannedMeal(r);

									IRecipe recipe = null;
									// An ID missing from the cache gets a bare RecipeBase holding
									// only that ID, so Recipe is never left null for FillData.
									meal.Recipe = recipeCache.TryGetValue(recipeID, out recipe) ? recipe : new RecipeBase() {
										ID = recipeID
									};

									meals.Add(meal);
								}

								r.Close();
							}
			        	});

			// GetRecipes returns bare rows: load the ingredients of the planned recipes
			FillData(meals.Select(m => m.Recipe).Distinct().ToList());

			return meals;
		}

		#endregion

		#region FrIDge

		/// <summary>
		/// Inserts one name; the Fridge key is COLLATE NOCASE, so adding "milk" while "Milk" is
		/// stored fails and surfaces as PelteDexException 507.
		/// </summary>
		public void AddToFridge(string IngredientName)
		{
			Execute(conn =>
			        	{
							using(SQLiteCommand c = conn.CreateCommand())
							{
								c.CommandText = "INSERT INTO frIDge (Ingredient) VALUES (@Ingredient)";
								c.Parameters.AddWithValue("@Ingredient", IngredientName);

								try
								{
									c.ExecuteNonQuery();
								}
								catch(Exception ex)
								{
									// The failure is recognised only by message text: "duplicate"
									// or "constraint" becomes 507, and any other exception is
									// rethrown by the bare throw with its stack trace intact.
									string msg = ex.Message.ToLowerInvariant();
									if(msg.Contains("duplicate") || msg.Contains("constraint"))
									{
										throw new PelteDexException(507, "Ingredient already exists");
									}
									throw;
								}
							}
			        	});
		}

		/// <summary>
		/// Runs one DELETE per name on a single reused command, swapping the parameter value each
		/// time. No transaction is used, so rows deleted before a failure stay deleted. Names that
		/// are not present are skipped silently.
		/// </summary>
		public void DeleteFromFridge(IEnumerable<string> IngredientNames)
		{
			Execute(conn =>
						{
							using(SQLiteCommand c = conn.CreateCommand())
							{
								c.CommandText = "DELETE FROM frIDge WHERE Ingredient = @Ingredient";
								c.Parameters.AddWithValue("@Ingredient", string.Empty);

								foreach(string name in IngredientNames)
								{
									c.Parameters["@Ingredient"].Value = name;
									c.ExecuteNonQuery();
								}
							}
						});
		}

		/// <summary>
		/// Replaces the whole list in one transaction: if any statement throws, Commit is never
		/// reached and the previous contents remain.
		/// </summary>
		public void SetFridgeContents(IEnumerable<string> contents)
		{
			Execute(conn =>
					{
						using(SQLiteTransaction tx = conn.BeginTransaction())
						{
							using(SQLiteCommand c = conn.CreateCommand())
							{
								// wipe out existing contents
								c.Transaction = tx;
								c.CommandText = "DELETE FROM frIDge";
								c.ExecuteNonQuery();

								// add each item
								c.CommandText = "INSERT INTO frIDge (Ingredient) VALUES (@Ingredient)";
								c.Parameters.AddWithValue("@Ingredient", string.Empty);

								// Names this comparer counts as equal are inserted once; a second
								// insert colliding on the NOCASE primary key would throw and
								// abandon the whole replace.
								var uniquecContents = contents.Distinct(new CaseInsensitiveStringComparer());

								foreach(string item in uniquecContents)
								{
									c.Parameters["@Ingredient"].Value = item;
									c.ExecuteNonQuery();
								}
							}

							tx.Commit();
						}
					});
		}

		/// <summary>
		/// The NOCASE collation makes the ordering ignore ASCII case. A NULL converts to an empty
		/// string through Convert.ToString and is skipped along with empty names.
		/// </summary>
		public List<string> GetFridgeContents()
		{
			List<string> contents = new List<string>();
			Execute(conn =>
						{
							using(SQLiteCommand c = conn.CreateCommand())
							{
								c.CommandText = "SELECT Ingredient FROM frIDge ORDER BY Ingredient";

								using(SQLiteDataReader r = c.ExecuteReader())
								while(r.Read())
								{
									string item = Convert.ToString(r[0]);
									if(!string.IsNullOrEmpty(item))
									{
										contents.Add(item);
									}
								}
							}
						});

			return contents;
		}

		#endregion

		#region Definitions

		/// <summary>
		/// Catches failures per row, so committed rows stay even when others failed. Only when
		/// logger is null does a local LegacyLogger feed messages into errors. Those messages come
		/// back under a NonFatalErrors heading joined by newlines; otherwise the method returns
		/// null.
		/// </summary>
		public string AddDefinitions(IEnumerable<IDefinition> Definitions, ILogProvider logger)
		{
			bool localLogger = logger == null;
			List<string> errors = new List<string>();

			if(localLogger)
			{
				// create a local logger if one was not provided
				logger = new LegacyLogger(msg => errors.Add(msg));
			}

			Execute(conn =>
			        	{
							using(SQLiteTransaction tx = conn.BeginTransaction())
							{
								using(SQLiteCommand c = conn.CreateCommand())
								{
									c.Transaction = tx;
									c.CommandText = "INSERT INTO dictionary (term, Definition) VALUES (@term, @Definition);";
									c.Parameters.AddWithValue("@term", string.Empty);
									c.Parameters.AddWithValue("@Definition", string.Empty);

									foreach(IDefinition s in Definitions)
									{
										try
										{
											c.Parameters["@term"].Value = s.Term;
											c.Parameters["@Definition"].Value = s.Definition;
											c.ExecuteNonQuery();
											logger.Log(new StatusMessage(string.Format("Added Definition: {0} - {1}", s.Term, s.Definition), StatusMessage.StatusMessageType.Status));
										}
										catch(Exception ex)
										{
											string msg = ex.Message.ToLowerInvariant();
											// Classified by message text only: "duplicate" or
											// "constraint" is reported as an existing definition,
											// and anything else is reported with the raw exception
											// message.
											if(msg.Contains("duplicate") || msg.Contains("constraint"))
											{
												logger.Log(new StatusMessage("{0}: {1}".FormatString(I18nUtils.GetString("Errors", "DefinitionExists"), s.Term), StatusMessage.StatusMessageType.Error));
											}
											else
											{
												logger.Log(new StatusMessage("{0}: {1}".FormatString(I18nUtils.GetString("Errors", "ErrorAddingItem"), ex.Message), StatusMessage.StatusMessageType.Error));
											}
										}
									}
								}

								tx.Commit();
							}
			        	});

			if(errors.Count > 0)
			{
				errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));
				return string.Join(Environment.NewLine, errors);
			}

			return null;
		}

		/// <summary>
		/// Matches on DefinitionID; an ID with no row updates nothing and raises no error, unlike
		/// DeleteDefinition.
		/// </summary>
		public void EditDefinition(IDefinition Definition)
		{
			Execute(conn =>
			        	{
							using(SQLiteCommand c = conn.CreateCommand())
							{
								c.CommandText = "UPDATE dictionary SET term = @term, Definition = @Definition WHERE DefinitionID = @ID";
								c.Parameters.AddWithValue("@term", Definition.Term);
								c.Parameters.AddWithValue("@Definition", Definition.Definition);
								c.Parameters.AddWithValue("@ID", Definition.DefinitionID);
								c.ExecuteNonQuery();
							}
			        	});
		}

		public void DeleteDefinition(IDefinition Definition)
		{
			Execute(conn =>
						{
							using(SQLiteCommand c = conn.CreateCommand())
							{
								c.CommandText = "DELETE FROM dictionary WHERE DefinitionID = @ID";
								c.Parameters.AddWithValue("@ID", Definition.DefinitionID);
								// Zero affected rows means no row had that ID, which is reported
								// as PelteDexException 521.
								if(c.ExecuteNonQuery() < 1)
								{
									throw new PelteDexException(521, "Item not found");
								}
							}
						});
		}

		public List<IDefinition> GetDefinitions()
		{
			List<IDefinition> subs = new List<IDefinition>();
			Execute(conn =>
						{
							using(SQLiteCommand c = conn.CreateCommand())
							{
								c.CommandText = "SELECT * FROM dictionary";

								SQLiteDataReader r = c.ExecuteReader();
								while(r.Read())
								{
									try
									{
										// A row that GetDefinition cannot convert is written to
										// the console and left out, so the list can be shorter
										// than the table.
										subs.Add(GetDefinition(r));
									}
									catch(Exception ex)
									{
										Console.WriteLine(string.Format("Error loading Definition: {0}", ex.Message));
									}
								}

								r.Close();
							}
						});

			return subs;
		}

		#endregion

		#endregion
	}
}
