/*
 * Reads and writes the SQLite tables for cellar cells, cellar locations and their contents, wine
 * bottle shapes, and suppliers. Public entry points hand a lambda to Execute, which supplies the
 * connection. Several have an overload that takes an existing connection (and, for the adds, a
 * transaction), so callers already inside one can reuse it. Bulk adds reuse one parameterised
 * command per table, catch failures per item and return null or a newline-joined report. Single
 * deletes of a cell, location or supplier throw PelteDexException 521 when no row matched.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using PelteDex.Core;
using PelteDex.Shared;

namespace PelteDex.DAL
{
    /// <summary>
    /// DAL class for SQLite databases.
    /// </summary>
    public partial class SqLiteDal : ADONETBase, IDalBase
    {
        #region Cellar locations & cells

        /// <summary>
        /// Overwrites every layout field of the cell identified by CellID. The affected row count
        /// is not checked, so an unknown CellID changes nothing and raises no error.
        /// </summary>
        public void EditCellarCell(ICellarCell cell)
        {
            Execute(conn =>
                        {
                            using (var cmd = conn.CreateCommand())
                            {
                                cmd.CommandText = "UPDATE CellarCells SET LayoutID = @LayoutID, X = @X, Y = @Y, " +
                                                  "Rotation = @Rotation, Width = @Width, Height = @Height, " +
                                                  "BottleType = @BottleType WHERE CellID = @CellID";
                                cmd.Parameters.AddWithValue("@CellID", cell.CellID);
                                cmd.Parameters.AddWithValue("@LayoutID", cell.LayoutID);
                                cmd.Parameters.AddWithValue("@X", cell.X);
                                cmd.Parameters.AddWithValue("@Y", cell.Y);
                                cmd.Parameters.AddWithValue("@Rotation", cell.Rotation);
                                cmd.Parameters.AddWithValue("@Width", cell.Width);
                                cmd.Parameters.AddWithValue("@Height", cell.Height);
                                // A cell with no bottle type stores NULL. Otherwise only the
                                // bottle's BottleID is stored.
                                if (cell.BottleType == null)
                                {
                                    cmd.Parameters.AddWithValue("@BottleType", DBNull.Value);
                                }
                                else
                                {
                                    cmd.Parameters.AddWithValue("@BottleType", cell.BottleType.BottleID);
                                }
                                cmd.ExecuteNonQuery();
                            }
                        });
        }

        /// <summary>
        /// Replaces what one cell holds at one location, with the delete and the optional insert in
        /// one transaction. If the insert fails, Commit is never reached and the old contents are
        /// not removed.
        /// </summary>
        public void EditLocatedCellarCell(ICellarCell cell, string locationId)
        {
            Execute(conn =>
                        {
                            using (var tran = conn.BeginTransaction())
                            using (var cmd = conn.CreateCommand())
                            {
                                cmd.Transaction = tran;
                                // Both statements use the same command, so @CellID and @LocationID
                                // are added once and shared; the insert adds @WineID on top.
                                cmd.Parameters.AddWithValue("@CellID", cell.CellID);
                                cmd.Parameters.AddWithValue("@LocationID", locationId);

                                // Delete any existing contents
                                cmd.CommandText = "DELETE FROM CellarContents WHERE CellID = @CellID AND LocationID = @LocationID";
                                // Deleting first means a null Contents empties the cell, and a
                                // non-null Contents replaces the previous contents rather than
                                // adding a second row for this cell and location.
                                cmd.ExecuteNonQuery();

                                // Add new contents, if present
                                if (cell.Contents != null)
                                {
                                    cmd.Parameters.AddWithValue("@WineID", cell.Contents.WineID);
                                    cmd.CommandText = "INSERT INTO CellarContents (WineID, CellID, LocationID) VALUES (@WineID, @CellID, @LocationID)";
                                    cmd.ExecuteNonQuery();
                                }
                                // Commits only after both steps succeeded.
                                tran.Commit();
                            }
                        });
        }

        /// <summary>
        /// Removes only the cell's row in CellarCells; CellarContents is not touched here.
        /// </summary>
        public void DeleteCellarCell(ICellarCell cell)
        {
            Execute(conn =>
                        {
                            using (var cmd = conn.CreateCommand())
                            {
                                cmd.CommandText = "DELETE FROM CellarCells WHERE CellID = @CellID";
                                cmd.Parameters.AddWithValue("@CellID", cell.CellID);
                                // Zero affected rows means the CellID was not found, which is
                                // reported as exception code 521.
                                if (cmd.ExecuteNonQuery() < 1)
                                    throw new PelteDexException(521, "Item not found");
                            }
                        });
        }

        /// <summary>
        /// Wraps the connection overload in Execute. A null or empty layoutId returns cells from
        /// every layout.
        /// </summary>
        public List<ICellarCell> GetCellarCells(string layoutId)
        {
            List<ICellarCell> items = null;
            Execute(conn => items = GetCellarCells(conn, layoutId));
            return items;
        }

        public List<ICellarCell> GetCellarCells(SQLiteConnection conn, string layoutId)
        {
            var items = new List<ICellarCell>();
            using (var cmd = conn.CreateCommand())
            {
                // The LEFT JOIN keeps cells with no bottle type; their WineBottles columns come
                // back NULL for GetCellarCell to handle.
                cmd.CommandText = "SELECT * FROM CellarCells c LEFT JOIN WineBottles b ON b.BottleID = c.BottleType";
                // Only null or empty disables the filter. Unlike GetCellarLocations, a
                // whitespace-only ID such as " " is still used as a filter and normally matches
                // nothing.
                if (!String.IsNullOrEmpty(layoutId))
                {
                    cmd.CommandText += " WHERE LayoutID = @LayoutID";
                    cmd.Parameters.AddWithValue("LayoutID", layoutId);
                }
                var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        // A row that fails to map is written to the console and skipped, so the
                        // list can hold fewer items than the query returned.
                        items.Add(GetCellarCell(reader));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(String.Format("Error loading cellar cell: {0}", ex.Message));
                    }
                }
                reader.Close();
            }
            return items;
        }

        /// <summary>
        /// Commits even when the returned text reports item failures, because those are caught
        /// inside the overload and never reach this lambda.
        /// </summary>
        public string AddCellarLocations(IEnumerable<ICellarLocation> locations, ILogProvider logger)
        {
            string errors = null;
            Execute(conn =>
                        {
                            using (var tran = conn.BeginTransaction())
                            {
                                errors = AddCellarLocations(conn, tran, locations, logger);
                                tran.Commit();
                            }
                        });
            return errors;
        }

        public string AddCellarLocations(SQLiteConnection conn, SQLiteTransaction trans, IEnumerable<ICellarLocation> locations, ILogProvider logger)
        {
            var errors = new List<string>();
            // Same pattern as AddWines: without a logger, logged messages are appended to errors
            // and come back in the returned text.
            if (logger == null) logger = new LegacyLogger(msg => errors.Add(msg));
            using (var chkCmd = conn.CreateCommand())
            using (var locCmd = conn.CreateCommand())
            using (var cellCmd = conn.CreateCommand())
            {
                chkCmd.Transaction = trans;
                // Checks whether the location's layout is already stored, so it can be created
                // before the location that references it.
                chkCmd.CommandText = "SELECT COUNT(LayoutID) FROM CellarLayouts WHERE LayoutID = @LayoutID";
                chkCmd.Parameters.AddWithValue("@LayoutID", string.Empty);

                cellCmd.Transaction = trans;
                cellCmd.CommandText = "INSERT INTO CellarContents (LocationID, CellID, WineID) VALUES (@LocationID, @CellID, @WineID)";
                cellCmd.Parameters.AddWithValue("@LocationID", string.Empty);
                cellCmd.Parameters.AddWithValue("@CellID", string.Empty);
                cellCmd.Parameters.AddWithValue("@WineID", string.Empty);

                locCmd.Transaction = trans;
                locCmd.CommandText = "INSERT INTO CellarLocations (LocationID, LayoutID, Name, Description) VALUES (@LocationID, @LayoutID, @Name, @Description);";
                locCmd.Parameters.AddWithValue("@LocationID", string.Empty);
                locCmd.Parameters.AddWithValue("@LayoutID", string.Empty);
                locCmd.Parameters.AddWithValue("@Name", string.Empty);
                locCmd.Parameters.AddWithValue("@Description", string.Empty);

                foreach (var cl in locations)
                {
                    try
                    {
                        chkCmd.Parameters["@LayoutID"].Value = cl.Layout.LayoutID;
                        var cnt = Convert.ToInt32(chkCmd.ExecuteScalar());
                        // A missing layout is added first through AddCellarLayouts on the same
                        // connection, transaction and logger, so its messages go to the same
                        // place.
                        if (cnt <= 0) AddCellarLayouts(conn, trans, new[] {cl.Layout}, logger);

                        locCmd.Parameters["@LocationID"].Value = cl.LocationID;
                        locCmd.Parameters["@LayoutID"].Value = cl.Layout.LayoutID;
                        locCmd.Parameters["@Name"].Value = cl.Name;
                        locCmd.Parameters["@Description"].Value = cl.Description;
                        // Runs after the layout step, so the LayoutID it stores refers to a layout
                        // that was either found or just added.
                        locCmd.ExecuteNonQuery();
                        logger.Log(new StatusMessage(string.Format("Added Cellar Location: {0}", cl.Name), StatusMessage.StatusMessageType.Success));
                        // After the location row, one CellarContents row is written for each cell
                        // of its layout that has non-null Contents, keyed by this location.
                        if (cl.Layout != null)
                        {
                            cellCmd.Parameters["@LocationID"].Value = cl.LocationID;
                            foreach (var cell in cl.Layout.Cells)
                            {
                                if (cell.Contents != null)
                                {
                                    cellCmd.Parameters["@CellID"].Value = cell.CellID;
                                    cellCmd.Parameters["@WineID"].Value = cell.Contents.WineID;
                                    cellCmd.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Classified as in AddWines: "duplicate" or "constraint" in the message
                        // logs the localized item-exists text with the location name. The rest of
                        // this location's rows are skipped, but rows it already inserted are not
                        // removed, and the outer method still commits.
                        var msg = ex.Message.ToLowerInvariant();
                        if (msg.Contains("duplicate") || msg.Contains("constraint"))
                            logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ItemExists") + ": " + cl.Name, StatusMessage.StatusMessageType.Error));
                        else
                            logger.Log(new StatusMessage(message: I18nUtils.GetString("Errors", "ErrorAddingItem") + ": " + ex.Message, type: StatusMessage.StatusMessageType.Error));

                    }
                }
                // Non-empty only when messages reached errors through the fallback logger; with a
                // caller-supplied logger this returns null.
                if (errors.Count > 0)
                {
                    errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));
                    return string.Join(Environment.NewLine, errors);
                }
            }
            return null;
        }

        /// <summary>
        /// Updates the location's layout reference, name and description by LocationID. No
        /// row-count check is made.
        /// </summary>
        public void EditCellarLocation(ICellarLocation location)
        {
            Execute(conn =>
                        {
                            using (var tran = conn.BeginTransaction())
                            using (var cmd = conn.CreateCommand())
                            {
                                cmd.Transaction = tran;
                                cmd.CommandText = "UPDATE CellarLocations SET LayoutID = @LayoutID, Name = @Name, Description = @Description WHERE LocationID = @LocationID";
                                cmd.Parameters.AddWithValue("@LocationID", location.LocationID);
                                cmd.Parameters.AddWithValue("@LayoutID", location.Layout.LayoutID);
                                cmd.Parameters.AddWithValue("@Name", location.Name);
                                cmd.Parameters.AddWithValue("@Description", location.Description);
                                cmd.ExecuteNonQuery();
                                tran.Commit();
                            }
                        });
        }

        public void DeleteCellarLocation(ICellarLocation location)
        {
            Execute(conn =>
                        {
                            using (var cmd = conn.CreateCommand())
                            {
                                cmd.CommandText = "DELETE FROM CellarLocations WHERE LocationID = @LocationID";
                                cmd.Parameters.AddWithValue("@LocationID", location.LocationID);
                                // Zero affected rows means the LocationID did not exist, which is
                                // reported as exception code 521.
                                if (cmd.ExecuteNonQuery() < 1)
                                    throw new PelteDexException(521, "Item not found");
                            }
                        });
        }

        public List<ICellarLocation> GetCellarLocations()
        {
            // Passing null removes the WHERE clause, so every location is returned.
            return GetCellarLocations(null);
        }

        public List<ICellarLocation> GetCellarLocations(string locationId)
        {
            var items = new List<ICellarLocation>();

            Execute(conn =>
                        {
                            using (var cmd = conn.CreateCommand())
                            {
                                cmd.CommandText = "SELECT * FROM CellarLocations";
                                // Null, empty or whitespace-only IDs all return every location,
                                // whereas GetCellarCells filters on a whitespace-only ID.
                                if (!string.IsNullOrWhiteSpace(locationId))
                                {
                                    cmd.CommandText += " WHERE LocationID = @LocationID";
                                    cmd.Parameters.AddWithValue("@LocationID", locationId);
                                }
                                var reader = cmd.ExecuteReader();
                                while (reader.Read())
                                {
                                    try
                                    {
                                        // Mapping failures are printed to the console and the row
                                        // is skipped.
                                        items.Add(GetCellarLocation(reader));
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine(String.Format("Error loading cellar location: {0}", ex.Message));
                                    }
                                }
                                reader.Close();
                            }
                        });
            return items;
        }

        #endregion

        #region Wine bottles

        /// <summary>
        /// Opens a transaction, delegates to the overload below and commits; per-bottle failures
        /// never reach here, so the commit happens regardless.
        /// </summary>
        public string AddWineBottles(IEnumerable<IWineBottle> cells, ILogProvider logger)
        {
            string errors = null;
            Execute(conn =>
                        {
                            using (var tran = conn.BeginTransaction())
                            {
                                errors = AddWineBottles(conn, tran, cells, logger);
                                tran.Commit();
                            }
                        });
            return errors;
        }

        public string AddWineBottles(SQLiteConnection conn, SQLiteTransaction trans, IEnumerable<IWineBottle> cells, ILogProvider logger)
        {
            var errors = new List<string>();
            // Without a logger, the success and error messages logged below are collected into
            // errors and returned.
            if (logger == null) logger = new LegacyLogger(msg => errors.Add(msg));
            using (var cmd = conn.CreateCommand())
            {
                cmd.Transaction = trans;
                cmd.CommandText = "INSERT INTO WineBottles (BottleID, Name, Image, Rotation, Width, Height) " +
                                  "VALUES (@BottleID, @Name, @Image, @Rotation, @Width, @Height);";
                cmd.Parameters.AddWithValue("@BottleID", string.Empty);
                cmd.Parameters.AddWithValue("@Name", string.Empty);
                cmd.Parameters.AddWithValue("@Image", string.Empty);
                // Rotation, Width and Height start as doubles here, but each is replaced by the
                // bottle's own value before execution.
                cmd.Parameters.AddWithValue("@Rotation", 0.0);
                cmd.Parameters.AddWithValue("@Width", 0.0);
                cmd.Parameters.AddWithValue("@Height", 0.0);

                foreach (var cell in cells)
                {
                    try
                    {
                        cmd.Parameters["@BottleID"].Value = cell.BottleID;
                        cmd.Parameters["@Name"].Value = cell.Name;
                        cmd.Parameters["@Image"].Value = cell.ImageName;
                        cmd.Parameters["@Rotation"].Value = cell.Rotation;
                        cmd.Parameters["@Width"].Value = cell.Width;
                        cmd.Parameters["@Height"].Value = cell.Height;
                        cmd.ExecuteNonQuery();
                        // Logs the bottle name with its image name, for example "Added wine
                        // bottle: Standard (std.png)".
                        logger.Log(new StatusMessage(string.Format("Added wine bottle: {0} ({1})", cell.Name, cell.ImageName), StatusMessage.StatusMessageType.Success));
                    }
                    catch (Exception ex)
                    {
                        var msg = ex.Message.ToLowerInvariant();
                        // The same substring test as the other bulk adds: "duplicate" or
                        // "constraint" is reported as an existing item, and anything else with the
                        // raw message.
                        if (msg.Contains("duplicate") || msg.Contains("constraint"))
                            logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ItemExists") + ": " + cell.Name, StatusMessage.StatusMessageType.Error));
                        else
                            logger.Log(new StatusMessage(message: I18nUtils.GetString("Errors", "ErrorAddingItem") + ": " + ex.Message, type: StatusMessage.StatusMessageType.Error));
                    }
                }
                if (errors.Count > 0)
                {
                    errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));
                    return string.Join(Environment.NewLine, errors);
                }
            }
            return null;
        }

        /// <summary>
        /// Overwrites name, image, rotation and size by BottleID. No row-count check is made, so an
        /// unknown ID changes nothing.
        /// </summary>
        public void EditWineBottle(IWineBottle cell)
        {
            Execute(conn =>
                        {
                            using (var cmd = conn.CreateCommand())
                            {
                                cmd.CommandText = "UPDATE WineBottles SET Name = @Name, Image = @Image, Rotation = @Rotation, Rotation = @Rotation, Width = @Width, Height = @Height WHERE BottleID = @BottleID";
                                cmd.Parameters.AddWithValue("@BottleID", cell.BottleID);
                                cmd.Parameters.AddWithValue("@Name", cell.Name);
                                cmd.Parameters.AddWithValue("@Image", cell.ImageName);
                                cmd.Parameters.AddWithValue("@Rotation", cell.Rotation);
                                cmd.Parameters.AddWithValue("@Width", cell.Width);
                                cmd.Parameters.AddWithValue("@Height", cell.Height);
                                cmd.ExecuteNonQuery();
                            }
                        });
        }

        public void DeleteWineBottle(IWineBottle cell)
        {
            Execute(conn =>
                        {
                            using (var tran = conn.BeginTransaction())
                            using (var cmd = conn.CreateCommand())
                            {
                                cmd.Transaction = tran;
                                cmd.Parameters.AddWithValue("@BottleID", cell.BottleID);
                                // Order matters. Contents are removed through a subquery on cells
                                // that use this bottle, which must run while those cells still
                                // exist. The cells go next, and the bottle last.
                                cmd.CommandText = "DELETE FROM CellarContents WHERE CellID IN (SELECT CellID FROM CellarCells WHERE BottleType = @BottleID)";
                                cmd.ExecuteNonQuery();
                                cmd.CommandText = "DELETE FROM CellarCells WHERE BottleType = @BottleID";
                                cmd.ExecuteNonQuery();
                                cmd.CommandText = "DELETE FROM WineBottles WHERE BottleID = @BottleID";
                                cmd.ExecuteNonQuery();
                                // All three deletes commit together; if any throws, none are
                                // committed.
                                tran.Commit();
                            }
                        });
        }

        public List<IWineBottle> GetWineBottles()
        {
            List<IWineBottle> items = null;
            // Runs the private reader inside Execute and returns the list it built.
            Execute(conn => items = GetWineBottles(conn));
            return items;
        }

        private List<IWineBottle> GetWineBottles(SQLiteConnection conn)
        {
            var items = new List<IWineBottle>();
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT * FROM WineBottles";
                var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    try
                    {
                        // Rows that fail to map are skipped after a console message, as with cells
                        // and locations.
                        items.Add(GetWineBottle(reader));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(String.Format("Error loading wine bottle: {0}", ex.Message));
                    }
                }

                reader.Close();
            }

            return items;
        }

        #endregion

        #region Supplier items

        /// <summary>
        /// Unlike the cell-location and bottle adds, this has no connection-sharing overload and
        /// always opens its own transaction. The insert includes Email.
        /// </summary>
        public string AddSuppliers(IEnumerable<ISupplier> Suppliers, ILogProvider logger)
        {
            var errors = new List<string>();
            // Without a logger, messages are appended to errors and returned below.
            if (logger == null) logger = new LegacyLogger(msg => errors.Add(msg));
            Execute(conn =>
                        {
                            using (var tran = conn.BeginTransaction())
                            {
                                using (var cmd = conn.CreateCommand())
                                {
                                    cmd.Transaction = tran;
                                    cmd.CommandText = @"INSERT INTO Suppliers (SupplierID, Company, Address1, Address2, City, PostCode,Country, Phone, Email, Url, Notes) 
                                                         VALUES (@SupplierID, @Company, @Address1, @Address2, @City, @PostCode,@Country, @Phone, @Email, @Url, @Notes);";
                                    cmd.Parameters.AddWithValue("@SupplierID", string.Empty);
                                    cmd.Parameters.AddWithValue("@Company", string.Empty);
                                    cmd.Parameters.AddWithValue("@Address1", string.Empty);
                                    cmd.Parameters.AddWithValue("@Address2", string.Empty);
                                    cmd.Parameters.AddWithValue("@City", string.Empty);
                                    cmd.Parameters.AddWithValue("@PostCode", string.Empty);
                                    cmd.Parameters.AddWithValue("@Country", string.Empty);
                                    cmd.Parameters.AddWithValue("@Phone", string.Empty);
                                    cmd.Parameters.AddWithValue("@Email", string.Empty);
                                    cmd.Parameters.AddWithValue("@Url", string.Empty);
                                    cmd.Parameters.AddWithValue("@Notes", string.Empty);

                                    foreach (var item in Suppliers)
                                    {
                                        try
                                        {
                                            cmd.Parameters["@SupplierID"].Value = item.SupplierID;
                                            cmd.Parameters["@Company"].Value = item.Company;
                                            cmd.Parameters["@Address1"].Value = item.Address1;
                                            cmd.Parameters["@Address2"].Value = item.Address2;
                                            cmd.Parameters["@City"].Value = item.City;
                                            cmd.Parameters["@PostCode"].Value = item.PostCode;
                                            cmd.Parameters["@Country"].Value = item.Country;
                                            cmd.Parameters["@Phone"].Value = item.Phone;
                                            cmd.Parameters["@Email"].Value = item.Email;
                                            cmd.Parameters["@Url"].Value = item.Url;
                                            cmd.Parameters["@Notes"].Value = item.Notes;
                                            cmd.ExecuteNonQuery();
                                            logger.Log(new StatusMessage(string.Format("Added Supplier: {0}", item.Company), StatusMessage.StatusMessageType.Success));
                                        }
                                        catch (Exception ex)
                                        {
                                            var msg = ex.Message.ToLowerInvariant();
                                            // Duplicates are reported with the SupplierID rather
                                            // than the company name.
                                            if (msg.Contains("duplicate") || msg.Contains("constraint"))
                                                logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ItemExistsFmt", item.SupplierID), StatusMessage.StatusMessageType.Error));
                                            else
                                                logger.Log(new StatusMessage(message: I18nUtils.GetString("Errors", "ErrorAddingItem") + ": " + ex.Message, type: StatusMessage.StatusMessageType.Error));
                                        }
                                    }
                                }
                                // Commits after all suppliers were tried, keeping every successful
                                // insert.
                                tran.Commit();
                            }
                        });

            // Same report format as the other bulk adds: a localized header line followed by each
            // collected message.
            if (errors.Count > 0)
            {
                errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));
                return string.Join(Environment.NewLine, errors);
            }
            return null;
        }

        /// <summary>
        /// Every column is overwritten from the object, so a null property replaces the stored
        /// value. No row-count check is made.
        /// </summary>
        public void EditSupplier(ISupplier Supplier)
        {
            Execute(conn =>
                        {
                            using (var cmd = conn.CreateCommand())
                            {
                                cmd.CommandText = @"UPDATE Suppliers SET Company = @Company, Address1 = @Address1, Address2 = @Address2, City = @City, PostCode = @PostCode,Country = @Country, Phone = @Phone, Email = @Email, Url = @Url, Notes = @Notes
                                        WHERE SupplierID = @SupplierID;";

                                cmd.Parameters.AddWithValue("@SupplierID", Supplier.SupplierID);
                                cmd.Parameters.AddWithValue("@Company", Supplier.Company);
                                cmd.Parameters.AddWithValue("@Address1", Supplier.Address1);
                                cmd.Parameters.AddWithValue("@Address2", Supplier.Address2);
                                cmd.Parameters.AddWithValue("@City", Supplier.City);
                                cmd.Parameters.AddWithValue("@PostCode", Supplier.PostCode);
                                cmd.Parameters.AddWithValue("@Country", Supplier.Country);
                                cmd.Parameters.AddWithValue("@Phone", Supplier.Phone);
                                cmd.Parameters.AddWithValue("@Email", Supplier.Email);
                                cmd.Parameters.AddWithValue("@Url", Supplier.Url);
                                cmd.Parameters.AddWithValue("@Notes", Supplier.Notes);

                                cmd.ExecuteNonQuery();
                            }
                        });
        }

        public void DeleteSupplier(ISupplier Supplier)
        {
            Execute(conn =>
                        {
                            using (var cmd = conn.CreateCommand())
                            {
                                cmd.CommandText = "DELETE FROM Suppliers WHERE SupplierID = @ID";
                                cmd.Parameters.AddWithValue("@ID", Supplier.SupplierID);
                                // No matching SupplierID throws code 521 with a supplier-specific
                                // message.
                                if (cmd.ExecuteNonQuery() < 1)
                                    throw new PelteDexException(521, "Supplier not found");
                            }
                        });
        }

        public List<ISupplier> GetSuppliers()
        {
            var Suppliers = new List<ISupplier>();
            Execute(conn =>
                        {
                            using (var cmd = conn.CreateCommand())
                            {
                                cmd.CommandText = "SELECT * FROM Suppliers";
                                var reader = cmd.ExecuteReader();
                                while (reader.Read())
                                {
                                    // There is no per-row catch here, so a row that fails to map
                                    // ends the read and the exception propagates out of Execute.
                                    Suppliers.Add(GetSupplier(reader));
                                }

                                reader.Close();
                            }
                        });

            return Suppliers;
        }

        public ISupplier GetSupplier(string supplierId)
        {
            ISupplier supplier = null;
            Execute(conn =>
                        {
                            using (var cmd = conn.CreateCommand())
                            {
                                // Gives the overload a fresh command, which it configures itself.
                                supplier = GetSupplier(supplierId, cmd);
                            }
                        });
            return supplier;
        }

        public ISupplier GetSupplier(string supplierId, SQLiteCommand cmd)
        {
            cmd.CommandText = "SELECT * FROM Suppliers WHERE SupplierID = @SupplierID";
            cmd.Parameters.AddWithValue("@SupplierID", supplierId);

            ISupplier supplier;
            var reader = cmd.ExecuteReader();
            if (!reader.Read()) throw new PelteDexException(521, "Supplier not found");
            supplier = GetSupplier(reader);
            reader.Close();

            return supplier;
        }

        #endregion
    }
}
