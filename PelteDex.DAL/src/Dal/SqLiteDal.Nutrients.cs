/*
 * Stores and reads nutrients for the SQLite data layer. AddNutrients imports a batch on the
 * caller's connection and transaction. It reuses a stored nutrient whose name matches and rewrites
 * the serving link for each ServingNutrient. Edit, delete, the filtered GetNutrients queries,
 * SimplifyKeys and the search-term methods each get their connection from Execute. SimplifyKeys
 * reads every nutrient through GetNutrients first, then renames ids in both tables inside one
 * transaction. AddParameters is a separate reflection helper that fills property values into a
 * message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;
using Galrador;
using PelteDex.Core;
using Utils = PelteDex.Core.Utils;
using PelteDex.Shared;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows;
using System.Reflection;
using System.Linq;
using System.Data;

namespace PelteDex.DAL
{
    public partial class SqLiteDal : ADONETBase, IDalBase
    { 
		/// <summary>
		/// Works on an open connection and transaction owned by the caller. Each nutrient is
		/// handled inside its own try block, so one failing item is logged and the rest still run.
		/// The method returns null when the errors list is empty; otherwise it returns that list
		/// joined by newlines under the localized NonFatalErrors heading.
		/// </summary>
		public string AddNutrients(SQLiteConnection conn, SQLiteTransaction trans, IEnumerable<CommonFoodNutrient> nutrients, ILogProvider logger)
        {
            List<string> errors = new List<string>();
            // Only the fallback logger writes to errors, and it receives every message, status
            // lines included. With no logger passed, every "Added"/"exists" line ends up in the
            // returned string. With a logger passed, errors stays empty and the method returns
            // null.
            if (logger == null) logger = new LegacyLogger(msg => errors.Add(msg));

            // The four commands are built once and reused for every item; the loop only changes
            // parameter values.
            using (var cmdInsertNutrient = conn.CreateCommand())
            using (var cmdSelectNutrient = conn.CreateCommand())
            using (var cmdDeleteServingNutrient = conn.CreateCommand())
            using (var cmdInsertServingNutrient = conn.CreateCommand())
            {
                //assign the transaction
                cmdInsertNutrient.Transaction = trans;

                cmdInsertNutrient.CommandText = "INSERT INTO Nutrients (NutrientID, Name, Description, URL, Sources) VALUES (@NutrientID, @Name, @Description, @URL, @Sources);";
                // The parameters are added here with placeholder values, and the loop overwrites
                // them by name. Each name must therefore match the one used in the loop exactly.
                cmdInsertNutrient.Parameters.AddWithValue("@NutrientID", string.Empty);
                cmdInsertNutrient.Parameters.AddWithValue("@Description", string.Empty);
                cmdInsertNutrient.Parameters.AddWithValue("@Name", string.Empty);
                cmdInsertNutrient.Parameters.AddWithValue("@URL", string.Empty);
                cmdInsertNutrient.Parameters.AddWithValue("@Sources", string.Empty);

                // The existence check is by Name, not by NutrientID. An incoming nutrient whose
                // name is already stored is reused under the stored id, even if its own NutrientID
                // differs.
                cmdSelectNutrient.CommandText = "SELECT NutrientID FROM Nutrients WHERE Name = @Name";
                cmdSelectNutrient.Parameters.AddWithValue("@Name", string.Empty);

                cmdDeleteServingNutrient.CommandText = "DELETE FROM ServingNutrients WHERE NutrientID = @NutrientID AND ServingID = @ServingID";
                cmdDeleteServingNutrient.Parameters.AddWithValue("@NutrientID", string.Empty);
                cmdDeleteServingNutrient.Parameters.AddWithValue("@ServingID", string.Empty);

                cmdInsertServingNutrient.CommandText = "INSERT INTO ServingNutrients (NutrientID, ServingID, Amount, Unit) VALUES (@NutrientID, @ServingID, @Amount, @Unit)";
                cmdInsertServingNutrient.Parameters.AddWithValue("@NutrientID", string.Empty);
                cmdInsertServingNutrient.Parameters.AddWithValue("@ServingID", string.Empty);
                cmdInsertServingNutrient.Parameters.AddWithValue("@Amount", 0.0);
                cmdInsertServingNutrient.Parameters.AddWithValue("@Unit", string.Empty);

                foreach (var n in nutrients)
                {
                    try
                    {
                        string nutrientId;
                        cmdSelectNutrient.Parameters["@Name"].Value = n.Name;
                        // ExecuteScalar yields null when no row matches, and Convert.ToString
                        // turns null or DBNull into an empty string, so the whitespace test below
                        // means "not found".
                        nutrientId = Convert.ToString(cmdSelectNutrient.ExecuteScalar());
                        if (string.IsNullOrWhiteSpace(nutrientId))
                        {
                            // A new nutrient keeps the id it arrived with, and that id is also
                            // used for its serving link below.
                            nutrientId = n.NutrientID;
                            cmdInsertNutrient.Parameters["@NutrientID"].Value = n.NutrientID;
                            cmdInsertNutrient.Parameters["@Description"].Value = n.Description;
                            cmdInsertNutrient.Parameters["@Name"].Value = n.Name;
                            cmdInsertNutrient.Parameters["@URL"].Value = n.URL;
                            cmdInsertNutrient.Parameters["@Sources"].Value = n.Sources;
                            cmdInsertNutrient.ExecuteNonQuery();
                            logger.Log(new StatusMessage(string.Format("Added nutrient: {0}", n.Name), StatusMessage.StatusMessageType.Status));
                        }
                        else
                        {
                            logger.Log(new StatusMessage(string.Format("Nutrient exists: {0}", n.Name), StatusMessage.StatusMessageType.Status));   
                        }
                        
                        // Only ServingNutrient items get a ServingNutrients row. A plain
                        // CommonFoodNutrient is finished once the nutrient row exists.
                        var sn = n as ServingNutrient;
                        if (sn != null)
                        {
                            // The caller's object takes the stored id. Example: incoming id "vitc"
                            // with a name already saved as "ascorbic" leaves n.NutrientID =
                            // "ascorbic".
                            n.NutrientID = nutrientId;
                            // Deleting the nutrient/serving pair first means a repeat import
                            // replaces the Amount and Unit written earlier instead of adding a
                            // second link row.
                            cmdDeleteServingNutrient.Parameters["@NutrientID"].Value = nutrientId;
                            cmdDeleteServingNutrient.Parameters["@ServingID"].Value = sn.Serving.ServingID;
                            cmdDeleteServingNutrient.ExecuteNonQuery();

                            cmdInsertServingNutrient.Parameters["@NutrientID"].Value = nutrientId;
                            cmdInsertServingNutrient.Parameters["@ServingID"].Value = sn.Serving.ServingID;
                            cmdInsertServingNutrient.Parameters["@Amount"].Value = sn.Amount;
                            cmdInsertServingNutrient.Parameters["@Unit"].Value = sn.Unit;
		                    cmdInsertServingNutrient.ExecuteNonQuery();
                            logger.Log(new StatusMessage(string.Format("Added nutrient '{0}' to serving '{1}'", n.Name, sn.Serving.Name), StatusMessage.StatusMessageType.Status));   
                        }
                    }
                    catch(Exception ex)
                    {
                        // The message is lowered so "Duplicate" or "CONSTRAINT" also match. Those
                        // failures are reported as ItemExists with the nutrient name; anything
                        // else is reported as ErrorAddingItem with the raw exception text.
                        var errmsg = ex.Message.ToLowerInvariant();
                        if(errmsg.Contains("duplicate") || errmsg.Contains("constraint"))
                        {
                            logger.Log(new StatusMessage(I18nUtils.GetString("Errors","ItemExists") + ": " + n.Name, StatusMessage.StatusMessageType.Error));
                        }
                        else
                        {
                            logger.Log(new StatusMessage(I18nUtils.GetString("Errors","ErrorAddingItem") + ": " + ex.Message, StatusMessage.StatusMessageType.Error));
                        }
                    }
                }
                if (errors.Count > 0)
                {
                    // The heading goes in at index 0 so it comes before the collected messages in
                    // the joined result.
                    errors.Insert(0, (I18nUtils.GetString("Errors", "NonFatalErrors")));
                    return string.Join(Environment.NewLine, errors);
                }                    
                return null;
            }
        }

        public void EditNutrient(CommonFoodNutrient comp)
        {
            // Updates the name, description, URL and sources of the row matched by NutrientID. The
            // id itself cannot be changed here, and a missing id updates nothing without raising
            // an error.
            Execute(conn =>
                        {
                            using (var cmd = conn.CreateCommand())
                            {
                                cmd.CommandText = "UPDATE Nutrients SET Name = @Name, Description = @Description, URL = @URL, Sources = @Sources WHERE NutrientID = @NutrientID";
                                cmd.Parameters.AddWithValue("@NutrientID", comp.NutrientID);
                                cmd.Parameters.AddWithValue("@Description", comp.Description);
                                cmd.Parameters.AddWithValue("@Name", comp.Name);
                                cmd.Parameters.AddWithValue("@URL", comp.URL);
                                cmd.Parameters.AddWithValue("@Sources", comp.Sources);
                                cmd.ExecuteNonQuery();
                            }
                        });
        }

        public void DeleteNutrient(CommonFoodNutrient comp)
        {
            // The link rows are removed before the nutrient row, and both deletes run in one
            // transaction, so they commit together. The single @NutrientID parameter serves both
            // statements because changing CommandText keeps the parameter collection.
            Execute(conn =>
                        {
                            using (var transaction = conn.BeginTransaction())
                            {
                                using (var cmd = conn.CreateCommand())
                                {
                                    cmd.Transaction = transaction;
                                    cmd.Parameters.AddWithValue("@NutrientID", comp.NutrientID);
                                    cmd.CommandText = "DELETE FROM ServingNutrients WHERE NutrientID = @NutrientID";
                                    cmd.ExecuteNonQuery();
                                    cmd.CommandText = "DELETE FROM Nutrients WHERE NutrientID = @NutrientID";
                                    cmd.ExecuteNonQuery();
                                }
                                transaction.Commit();
                            }
                        });
        }

		public List<CommonFoodNutrient> GetNutrients(string nutrientId, string name, string servingId)
		{
                List<CommonFoodNutrient> items = null;
                // Opens a connection through Execute and delegates to the connection overload;
                // items receives that overload's list.
                this.Execute(conn =>
                {
                    items = GetNutrients(conn, nutrientId, name, servingId);
                });
                return items;
            }

		public List<CommonFoodNutrient> GetNutrients(SQLiteConnection conn, string nutrientId, string foodName, string servingId)
		{
            		// Builds one SELECT from whichever filters are non-empty. noWhere decides
            		// whether the next filter starts with WHERE or AND. Example: servingId "s1"
            		// and foodName "vit" give "...INNER JOIN ServingNutrients sn ... WHERE
            		// ServingID = @ServingID AND Name LIKE '%' || @foodName || '%'". With all
            		// three filters null or empty, every nutrient is returned.
            		var items = new List<CommonFoodNutrient>();
            		using (var cmd = conn.CreateCommand())
            		{
                		var query = new StringBuilder("SELECT * FROM Nutrients n ");
                		bool noWhere = true;
                		if (!string.IsNullOrEmpty(servingId))
                		{ 
                    			// The join only happens when a serving is given, so the rows then
                    			// also carry the ServingNutrients columns.
                    			query.Append(" INNER JOIN ServingNutrients sn ON n.NutrientID = sn.NutrientID ");
                    			query.Append(noWhere ? " WHERE" : " AND");
                    			cmd.Parameters.AddWithValue("@ServingID", servingId);
                    			query.Append(" ServingID = @ServingID ");
                    			noWhere = false;
                		}
                		if (!string.IsNullOrEmpty(nutrientId))
                		{
                    			query.Append(noWhere ? " WHERE" : " AND");
                    			cmd.Parameters.AddWithValue("@NutrientID", nutrientId);
                    			query.Append(" n.NutrientID = @NutrientID ");
                    			noWhere = false;
                		}
                		if (!string.IsNullOrEmpty(foodName)) 
                		{
                    			query.Append(noWhere ? " WHERE" : " AND");
                    			cmd.Parameters.AddWithValue("@foodName", foodName);
                    			// The name filter is a substring match built with SQLite's ||
                    			// concatenation. The value stays a bound parameter rather than
                    			// being pasted into the SQL.
                    			query.Append(" Name LIKE '%' || @foodName || '%' ");
                    			noWhere = false;
                		}
                		cmd.CommandText = query.ToString();
                		var reader = cmd.ExecuteReader();
                		while (reader.Read())
                		{
                    			try
                    			{
                        			// With a serving filter, the rows are mapped by
                        			// GetServingNutrient, which can read the joined columns;
                        			// otherwise GetNutrient is used. A row that fails to map is
                        			// written to the console and skipped.
                        			if (!string.IsNullOrEmpty(servingId))
                        			{
                           				items.Add(GetServingNutrient(reader));
                        			}
                        			else
                        			{
                           				items.Add(GetNutrient(reader));
                        			}
                    			}
                    			catch (Exception ex)
                    			{
                        			Console.WriteLine(string.Format("Error loading nutrient: {0}", ex.Message));
                    			}
                		}
                		reader.Close();
            		}
            	return items; 
        	}

        public void SimplifyKeys(ILogProvider logger)
        {
            // All nutrients are loaded before the transaction opens and are keyed by their current
            // id. ToDictionary throws if two rows share an id.
            var nutrients = GetNutrients(null,null,null).ToDictionary(n=>n.NutrientID, n=>n);
            Execute(conn =>
            {
                using (var trans = conn.BeginTransaction())
                using (var cmdUpdateNutrient = conn.CreateCommand())
                using (var cmdUpdateServingNutrient = conn.CreateCommand())
                {
                    cmdUpdateNutrient.Transaction = trans;
                    cmdUpdateServingNutrient.Transaction = trans;

                    cmdUpdateNutrient.CommandText = "UPDATE Nutrients SET NutrientID = @NewNutrientID WHERE NutrientID = @OldNutrientID";
                    cmdUpdateNutrient.Parameters.AddWithValue("@NewNutrientID", string.Empty);
                    cmdUpdateNutrient.Parameters.AddWithValue("@OldNutrientID", string.Empty);
                    cmdUpdateServingNutrient.CommandText = "UPDATE ServingNutrients SET NutrientID = @NewNutrientID WHERE NutrientID = @OldNutrientID";
                    cmdUpdateServingNutrient.Parameters.AddWithValue("@NewNutrientID", string.Empty);
                    cmdUpdateServingNutrient.Parameters.AddWithValue("@OldNutrientID", string.Empty);

                    // usedKeys starts with every current id. A derived key that already belongs to
                    // another nutrient is therefore skipped, and that nutrient keeps its old id.
                    var usedKeys = new HashSet<string>(nutrients.Keys);
                    foreach (var kvp in nutrients)
                    {
                        // The new key is the lower-cased name with parentheses, semicolons,
                        // colons, hyphens, commas and spaces removed, passed through
                        // Utils.TrimText with 20. Example: "Vitamin B-6 (Pyridoxine)" becomes
                        // "vitaminb6pyridoxine" before the trim.
                        var newKey = Utils.TrimText(kvp.Value.Name.ToLower().Replace(")", string.Empty).Replace("(", string.Empty).Replace(";", string.Empty).Replace(":",string.Empty).Replace("-",string.Empty).Replace(",", string.Empty).Replace(" ",string.Empty), 20, string.Empty);
                        // A key equal to the nutrient's own id is not skipped; its updates just
                        // rewrite the same value.
                        if (newKey != kvp.Key && usedKeys.Contains(newKey)) continue;
                        // Freeing the old id lets a nutrient later in the loop take it as its new
                        // key.
                        usedKeys.Remove(kvp.Key);
                        usedKeys.Add(newKey);
                        kvp.Value.NutrientID = newKey;
                        // Link rows are moved to the new id before the nutrient row itself. Both
                        // updates stay uncommitted until the single Commit after the loop.
                        cmdUpdateServingNutrient.Parameters["@OldNutrientID"].Value = kvp.Key;
                        cmdUpdateServingNutrient.Parameters["@NewNutrientID"].Value = kvp.Value.NutrientID;
                        cmdUpdateServingNutrient.ExecuteNonQuery();
                        
                        cmdUpdateNutrient.Parameters["@OldNutrientID"].Value = kvp.Key;
                        cmdUpdateNutrient.Parameters["@NewNutrientID"].Value = kvp.Value.NutrientID;
                        cmdUpdateNutrient.ExecuteNonQuery();
                    }
                    trans.Commit();
                }
            });
        }

        public bool HasSearched(string searchTerm)
        {
            bool hasSearched = false;
            Execute(
                conn =>
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        // check hit table for hit
                        cmd.CommandText = "SELECT COUNT(*) FROM Searches WHERE SearchTerm = @SearchTerm;";
						cmd.Parameters.AddWithValue("@SearchTerm", searchTerm);
                        // COUNT(*) is converted to an int; any match counts as searched.
                        hasSearched = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                    }
                });

			return hasSearched;
        }

        public void SetHasSearched(string searchTerm)
        {
            Execute(
                conn =>
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        // add hit
                        cmd.CommandText = "INSERT OR REPLACE INTO Searches (SearchTerm) VALUES (@SearchTerm);";
						cmd.Parameters.AddWithValue("@SearchTerm", searchTerm);
                        cmd.ExecuteNonQuery();
                    }
                });
        }

		public static string AddParameters(string message, object commandParametersAndValues)
		{
            // Reads every public property of the object by reflection and replaces each occurrence
            // of a property's name in message with its value as text. Replacement is ordinal and
            // plain-text, applied in GetProperties order. Example: "id=ID", new { ID = 5 } gives
            // "id=5". A null property value becomes an empty string.
            return commandParametersAndValues.GetType().GetProperties().Select(property => new { Key = property.Name, Value = Convert.ToString(property.GetValue(commandParametersAndValues, new object[0])) }).Aggregate(message, (current, token) => current.Replace(token.Key, token.Value));
        }
    }
}
