/*
 * Stores and loads wine regions, favorites, cellar layouts and their cells in SQLite tables. Each
 * public method opens its work through Execute, which hands it a connection. Several methods have
 * two forms: one starts its own transaction, and the other takes a connection and transaction so
 * the caller can nest it inside a larger one. The bulk insert methods reuse one prepared command
 * per table, swap parameter values for each item, and log each success or failure through an
 * ILogProvider instead of throwing. When no logger is given, the messages go into a local list,
 * and the method returns them as one string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using PelteDex.Core;
using PelteDex.Shared;
using System.Text;

namespace PelteDex.DAL
{
    public partial class SqLiteDal : ADONETBase, IDalBase
    {
        /// <summary>
        /// Inserts every region inside one transaction and returns null unless a logger was not
        /// supplied and messages were collected. A region that fails to insert is logged and
        /// skipped, and the loop goes on, so the commit still keeps every row that succeeded.
        /// </summary>
        public string AddWineRegions(IEnumerable<IWineRegion> WineRegions, ILogProvider logger)
        {
            // Stays null when the caller passes a logger, and the final check then returns null.
            // Otherwise whatever the LegacyLogger passes to its callback is gathered here.
            List<string> errors = null;
            if (logger == null)
            {
                errors = new List<string>();
                logger = new LegacyLogger(msg => errors.Add(msg));
            }

            Execute(conn =>
            {
                using (var trans = conn.BeginTransaction())
                {

                    using (var comm = conn.CreateCommand())
                    {
                        comm.Transaction = trans;
                        comm.CommandText = @"INSERT INTO WineRegions (RegionID, RegionName, SubRegionName, Country, CountryCode) 
                                                    VALUES (@RegionID, @RegionName, @SubRegionName, @Country, @CountryCode);";

                        // Each parameter is registered once with a placeholder value, and only its
                        // Value is replaced for each region. This keeps one command for the whole
                        // batch.
                        comm.Parameters.AddWithValue("@RegionID", string.Empty);
                        comm.Parameters.AddWithValue("@RegionName", string.Empty);
                        comm.Parameters.AddWithValue("@SubRegionName", string.Empty);
                        comm.Parameters.AddWithValue("@Country", string.Empty);
                        comm.Parameters.AddWithValue("@CountryCode", string.Empty);

                        foreach (IWineRegion region in WineRegions)
                        {
                            try
                            {
                                comm.Parameters["@RegionID"].Value = region.RegionID;
                                comm.Parameters["@RegionName"].Value = region.RegionName;
                                comm.Parameters["@SubRegionName"].Value = region.SubRegionName;
                                comm.Parameters["@Country"].Value = region.Country;
                                comm.Parameters["@CountryCode"].Value = region.CountryCode;
                                comm.ExecuteNonQuery();
                                logger.Log(new StatusMessage(string.Format("Added Wine Region: {0}", region.RegionName), StatusMessage.StatusMessageType.Success));
                            }
                            catch (Exception ex)
                            {
                                // The exception text is lower-cased and searched for "duplicate"
                                // or "constraint". A match is reported as an existing item named
                                // after the region, and any other failure is reported with the raw
                                // exception message.
                                var msg = ex.Message.ToLowerInvariant();
                                if (msg.Contains("duplicate") || msg.Contains("constraint"))
                                {
                                    logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ItemExistsFmt", region.RegionName), StatusMessage.StatusMessageType.Error));
                                }
                                else
                                {
                                    logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ErrorAddingItem")  + ": " + ex.Message, StatusMessage.StatusMessageType.Error));
                                }
                            }
                        }
                    }
                    // Reached even when some inserts failed, because every per-row exception is
                    // caught inside the loop.
                    trans.Commit();
                }
            });
            // The localized "NonFatalErrors" heading goes first, then one collected message per
            // line. With two collected messages, the result is three lines joined by
            // Environment.NewLine.
            if (errors != null && errors.Count > 0)
            {
                errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));
                return string.Join(Environment.NewLine, errors);
            }
            return null;
        }

        /// <summary>
        /// Updates every column except RegionID, which picks the row. No transaction is opened, and
        /// an unmatched RegionID updates nothing without any error.
        /// </summary>
        public void EditWineRegion(IWineRegion region)
        {
            Execute(conn =>
            {
                using (var comm = conn.CreateCommand())
                {
                    comm.CommandText =
                        "UPDATE WineRegions SET RegionName = @RegionName, SubRegionName = @SubRegionName, Country = @Country, CountryCode = @CountryCode  WHERE RegionID = @RegionID;";
                    comm.Parameters.AddWithValue("@RegionID", region.RegionID);
                    comm.Parameters.AddWithValue("@RegionName", region.RegionName);
                    comm.Parameters.AddWithValue("@SubRegionName", region.SubRegionName);
                    comm.Parameters.AddWithValue("@Country", region.Country);
                    comm.Parameters.AddWithValue("@CountryCode", region.CountryCode);
                    comm.ExecuteNonQuery();
                }
            });
        }

        /// <summary>
        /// Removes one region by RegionID.
        /// </summary>
        public void DeleteWineRegion(IWineRegion region)
        {
            Execute(conn =>
            {
                using (var comm = conn.CreateCommand())
                {
                    comm.CommandText = "DELETE FROM WineRegions WHERE RegionID = @ID";
                    comm.Parameters.AddWithValue("@ID", region.RegionID);
                    // ExecuteNonQuery returns the number of affected rows, so zero means no region
                    // had this ID. That case throws a PelteDexException with code 521.
                    if (comm.ExecuteNonQuery() < 1)
                    {
                        throw new PelteDexException(521, "Wine Region not found");
                    }
                }
            });
        }

        /// <summary>
        /// Returns null when no row matches. If several rows match, only the first one read is
        /// mapped by GetRegion.
        /// </summary>
        public IWineRegion GetWineRegionByID(string regionId)
        {
            IWineRegion region = null;
            Execute(conn =>
            {
                using (var comm = conn.CreateCommand())
                {
                    comm.CommandText = "SELECT * FROM WineRegions WHERE RegionID = @RegionID";
                    comm.Parameters.AddWithValue("@RegionID", regionId);

                    using (var reader = comm.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            region = GetRegion(reader);
                        }
                    }
                }
            });
            return region;
        }

        /// <summary>
        /// Reads every row of WineRegions and maps each one with GetRegion. An empty table gives an
        /// empty list, not null.
        /// </summary>
        public List<IWineRegion> GetRegions()
        {
            var regions = new List<IWineRegion>();
            Execute(conn =>
            {
                using (var comm = conn.CreateCommand())
                {
                    comm.CommandText = "SELECT * FROM WineRegions";

                    // The reader is closed explicitly after the loop rather than by a using block.
                    var reader = comm.ExecuteReader();

                    while (reader.Read())
                    {
                        var region = GetRegion(reader);
                        regions.Add(region);
                    }
                    reader.Close();
                }
            });
            return regions;
        }

        #region Favorites

        /// <summary>
        /// Starts a transaction and passes it to the overload that takes a connection, so all
        /// favorites are committed together.
        /// </summary>
        public void AddFavorites(IEnumerable<FavoriteItem> items)
        {
            Execute(conn =>
            {
                var trans = conn.BeginTransaction();
                AddFavorites(conn, trans, items);
                trans.Commit();
            });
        }

        /// <summary>
        /// Inserts each favorite with the caller's connection and transaction, and does not commit.
        /// Any failing item, such as a duplicate, is swallowed without logging, and the loop moves
        /// on to the next item.
        /// </summary>
        public void AddFavorites(SQLiteConnection conn, SQLiteTransaction trans, IEnumerable<FavoriteItem> items)
        {
            using (var comm = conn.CreateCommand())
            {
                comm.Transaction = trans;
                comm.CommandText = "INSERT INTO Favorites (ItemID, ItemType) VALUES (@ItemID, @ItemType);";
                // Placeholders only. ItemID and ItemType are overwritten for each item before the
                // command runs.
                comm.Parameters.AddWithValue("@ItemID", string.Empty);
                comm.Parameters.AddWithValue("@ItemType", -1);

                foreach (var item in items)
                {
                    try
                    {
                        comm.Parameters["@ItemID"].Value = item.ItemID;
                        comm.Parameters["@ItemType"].Value = item.ItemType;
                        comm.ExecuteNonQuery();
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Deletes the favorite that matches both ItemID and ItemType, so the same ID under another
        /// type stays. If no row matches, nothing happens and no error is raised.
        /// </summary>
        public void DeleteFavorite(FavoriteItem item)
        {
            Execute(conn =>
            {
                var trans = conn.BeginTransaction();
                using (var comm = conn.CreateCommand())
                {
                    comm.Transaction = trans;
                    comm.Parameters.AddWithValue("@ItemID", item.ItemID);
                    comm.Parameters.AddWithValue("@ItemType", item.ItemType);
                    comm.CommandText = "DELETE FROM Favorites WHERE ItemID = @ItemID AND ItemType = @ItemType";
                    comm.ExecuteNonQuery();
                }
                trans.Commit();
            });
        }

        /// <summary>
        /// Returns all favorites, unfiltered. The lambda assigns items, so the result depends on
        /// Execute having run it.
        /// </summary>
        public List<FavoriteItem> GetFavorites()
        {
            List<FavoriteItem> items = null;
            Execute(conn =>
            {
                items = GetFavorites(conn);
            });
            return items;
        }

        /// <summary>
        /// Passes a null type filter, which selects every favorite.
        /// </summary>
        private List<FavoriteItem> GetFavorites(SQLiteConnection conn)
        {
            return GetFavorites(conn, null);
        }

        /// <summary>
        /// Returns only favorites of the given PairingTypes value. The value is lifted to the
        /// nullable overload.
        /// </summary>
        public List<FavoriteItem> GetFavorites(PairingTypes itemType)
        {
            List<FavoriteItem> items = null;
            Execute(conn =>
            {
                items = GetFavorites(conn, itemType);
            });
            return items;
        }

        /// <summary>
        /// Builds the query from the optional filter. If a row fails to map, the problem is written
        /// to the console and that row is skipped, so one bad row does not abort the whole load.
        /// </summary>
        private List<FavoriteItem> GetFavorites(SQLiteConnection conn, PairingTypes? itemType)
        {
            var items = new List<FavoriteItem>();

            using (var comm = conn.CreateCommand())
            {
                var sql = new StringBuilder("SELECT * FROM Favorites");
                var first = true;
                // first is always true at this point, so a type filter produces "SELECT * FROM
                // Favorites WHERE  ItemType = @ItemType ". The extra spaces in the SQL are
                // harmless.
                if (itemType != null)
                {
                    sql.Append(first ? " WHERE " : " AND " );
                    first = false;
                    sql.Append(" ItemType = @ItemType ");
                    comm.Parameters.AddWithValue("@ItemType", itemType);
                }

                comm.CommandText = sql.ToString();

                var reader = comm.ExecuteReader();

                while (reader.Read())
                {
                    try
                    {
                        items.Add(GetFavorite(reader));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(string.Format("Error loading food: {0}", ex.Message));
                    }
                }
                reader.Close();
            }
            return items;
        }

        #endregion

        #region CellarLayouts

        /// <summary>
        /// Wraps the connection overload in its own transaction and commits it. The layouts, their
        /// cells, and any layouts whose insert failed are all covered by the same commit.
        /// </summary>
        public string AddCellarLayouts(IEnumerable<ICellarLayout> layouts, ILogProvider logger = null)
        {
            List<string> errors = null;
            if (logger == null)
            {
                errors = new List<string>();
                logger = new LegacyLogger(msg => errors.Add(msg));
            }

            // The inner overload gets a non-null logger here, so it returns null. Messages come
            // back only through the errors list captured above.
            Execute(conn =>
            {
                using (var trans = conn.BeginTransaction())
                {
                    AddCellarLayouts(conn, trans, layouts, logger);
                    trans.Commit();
                }
                
            });
            if (errors != null && errors.Count > 0)
            {
                errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));
                return string.Join(Environment.NewLine, errors);
            }
            return null;
        }

        /// <summary>
        /// Changes the layout that is passed in: it gets a new LayoutID, a new CellID for every
        /// cell, and a free name. The layout is then inserted as a new row.
        /// </summary>
        public string CreateCellarLayoutCopy(ICellarLayout layout)
        {
            // New IDs are needed so the copy's layout and cell rows do not collide with the
            // source's primary keys in the constraint check.
            layout.LayoutID = Galrador.Utils.GenID(true);
            foreach (var cell in layout.Cells)
            {
                cell.CellID = Galrador.Utils.GenID(true);
            }

            // Gathers every existing layout name. GetNextAvailableName can then choose one for the
            // copy that is not already taken.
            var layoutNames = new List<string>();
            Execute(conn =>
            {
                using (var comm = conn.CreateCommand())
                {
                    comm.CommandText = "SELECT Name FROM CellarLayouts";
                    var reader = comm.ExecuteReader();
                    while (reader.Read())
                    {
                        layoutNames.Add(Convert.ToString(reader[0]));
                    }
                }
            });

            string newName = Core.Utils.GetNextAvailableName(layout.Name, layoutNames);
            layout.Name = newName;

            // A null logger makes AddCellarLayouts collect messages, so the caller gets them back
            // as a string, or null if none were collected.
            return AddCellarLayouts(new[] {layout}, null);
        }

        /// <summary>
        /// Inserts each layout row and then its cells, inside the caller's transaction, and does
        /// not commit. If a layout's insert throws, its cells are skipped, because the exception
        /// reaches the catch before AddCellarCells runs.
        /// </summary>
        public string AddCellarLayouts(SQLiteConnection conn, SQLiteTransaction trans, IEnumerable<ICellarLayout> layouts, ILogProvider logger)
        {
            List<string> errors = null;
            if (logger == null)
            {
                errors = new List<string>();
                logger = new LegacyLogger(msg => errors.Add(msg));
            }

            using (var comm = conn.CreateCommand())
            {
                comm.Transaction = trans;
                comm.CommandText =
                        "INSERT INTO CellarLayouts (LayoutID, Name, Description, Width, Height) VALUES (@LayoutID, @Name, @Description, @Width, @Height);";
                // Placeholder values fix the parameter set. Width and Height are seeded with
                // doubles, and all five are overwritten for each layout.
                comm.Parameters.AddWithValue("@LayoutID", string.Empty);
                comm.Parameters.AddWithValue("@Name", string.Empty);
                comm.Parameters.AddWithValue("@Description", string.Empty);
                comm.Parameters.AddWithValue("@Width", 0.0);
                comm.Parameters.AddWithValue("@Height", 0.0);

                foreach (var layout in layouts)
                {
                    try
                    {
                        comm.Parameters["@LayoutID"].Value = layout.LayoutID;
                        comm.Parameters["@Name"].Value = layout.Name;
                        comm.Parameters["@Description"].Value = layout.Description;
                        comm.Parameters["@Width"].Value = layout.Width;
                        comm.Parameters["@Height"].Value = layout.Height;
                        comm.ExecuteNonQuery();
                        logger.Log(new StatusMessage(string.Format("Added Cellar Layout: {0}", layout.Name), StatusMessage.StatusMessageType.Success));

                        // Every cell is stamped with its parent's LayoutID before insert, so the
                        // CellarCells rows point at the layout row just written.
                        foreach (var cell in layout.Cells)
                        {
                            cell.LayoutID = layout.LayoutID;
                        }

                        // locationId is null here, so any cell with Contents logs a "no location"
                        // error, but the cell row itself is still inserted. Cell failures are
                        // caught inside AddCellarCells and do not reach the catch below.
                        this.AddCellarCells(conn, trans, layout.Cells, null, logger);
                    }
                    catch (Exception ex)
                    {
                        // Uses the same text classification as the wine region insert. The
                        // existing-item message is built from the "ItemExists" string and the
                        // layout name.
                        var msg = ex.Message.ToLowerInvariant();
                        if (msg.Contains("duplicate") || msg.Contains("constraint"))
                        {
                            logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ItemExists") + ": " + layout.Name, StatusMessage.StatusMessageType.Error));
                        }
                        else
                        {
                            logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ErrorAddingItem") + ": " + ex.Message, StatusMessage.StatusMessageType.Error));
                        }
                    }
                }
            }
            // Only a locally created logger fills errors. When a caller passes a logger, this
            // method returns null.
            if (errors != null && errors.Count > 0)
            {
                errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));
                return string.Join(Environment.NewLine, errors);
            }
            return null;
        }

        /// <summary>
        /// Updates the layout row and replaces all of its cells, in one transaction.
        /// </summary>
        public void EditCellarLayout(ICellarLayout layout)
        {
            Execute(conn =>
            {
                using (var trans = conn.BeginTransaction())
                {
                    using (var comm = conn.CreateCommand())
                    {
                        comm.Transaction = trans;
                        comm.CommandText =
                            "UPDATE CellarLayouts SET Name = @Name, Description = @Description, Width = @Width, Height = @Height WHERE LayoutID = @LayoutID";
                        comm.Parameters.AddWithValue("@Name", layout.Name);
                        comm.Parameters.AddWithValue("@Description", layout.Description);
                        comm.Parameters.AddWithValue("@LayoutID", layout.LayoutID);
                        comm.Parameters.AddWithValue("@Width", layout.Width);
                        comm.Parameters.AddWithValue("@Height", layout.Height);
                        // Parameters are added in a different order from how they appear in the
                        // SQL. This works because they are bound by name.
                        comm.ExecuteNonQuery();

                        // The same command is reused, so @LayoutID is still bound from the update.
                        // Every existing cell of the layout is removed before the current Cells
                        // list is inserted again.
                        comm.CommandText = "DELETE FROM CellarCells WHERE LayoutID = @LayoutID";
                        comm.ExecuteNonQuery();

                        // Cells are inserted with no location and no logger, so failures are
                        // collected into a string that this method does not return. A failure such
                        // as a cell whose LayoutID differs does not stop the commit.
                        this.AddCellarCells(conn, trans, layout.Cells, null, null);
                    }

                    trans.Commit();
                }
            });
        }

        public void DeleteCellarLayout(ICellarLayout layout, string locationId = null)
        {
            Execute(conn =>
            {
                using (var trans = conn.BeginTransaction())
                {
                    using (var comm = conn.CreateCommand())
                    {
                        comm.Transaction = trans;
                        comm.Parameters.AddWithValue("@LayoutID", layout.LayoutID);
                        comm.CommandText = "DELETE FROM CellarLayouts WHERE LayoutID = @LayoutID";
                        comm.ExecuteNonQuery();

                        // Removes every CellarLocations row that refers to this layout.
                        // CellarContents rows are not touched by this statement.
                        comm.CommandText = "DELETE FROM CellarLocations WHERE LayoutID = @LayoutID";
                        comm.ExecuteNonQuery();

                        // Contents are cleared only for the given location. With no locationId,
                        // CellarContents rows for this layout's cells stay in the table.
                        if (!string.IsNullOrWhiteSpace(locationId))
                        {
                            // This must run before the CellarCells delete, because the subquery
                            // finds the layout's cell IDs through CellarCells. If the cells were
                            // deleted first, the subquery would match nothing.
                            comm.CommandText = "DELETE FROM CellarContents WHERE CellID IN (SELECT CellID FROM CellarCells WHERE LayoutID = @LayoutID) AND LocationID = @LocationID";
                            comm.Parameters.AddWithValue("@LocationID", locationId);
                            comm.ExecuteNonQuery();
                        }

                        comm.CommandText = "DELETE FROM CellarCells WHERE LayoutID = @LayoutID";
                        comm.ExecuteNonQuery();
                    }

                    trans.Commit();
                }
            });
        }

        /// <summary>
        /// Passes a null ID, which adds no WHERE clause, so every layout is returned with its
        /// cells.
        /// </summary>
        public List<ICellarLayout> GetCellarLayouts()
        {
            return GetCellarLayouts(null);
        }

        /// <summary>
        /// A null or blank layoutId adds no filter, so this returns the first of all layouts, or
        /// null if there are none.
        /// </summary>
        public ICellarLayout GetCellarLayoutByID(string layoutId)
        {
            ICellarLayout layout = null;
            Execute(conn =>
            {
                layout = GetCellarLayouts(conn, layoutId).FirstOrDefault();
            });
            return layout;
        }

        private ICellarLayout GetCellarLayoutByID(SQLiteConnection conn, string layoutId)
        {
            return GetCellarLayouts(conn, layoutId).FirstOrDefault();
        }

        /// <summary>
        /// Opens a connection and delegates to the connection overload. The empty list set first is
        /// replaced by that overload's result.
        /// </summary>
        public List<ICellarLayout> GetCellarLayouts(string layoutId)
        {
            var items = new List<ICellarLayout>();

            Execute(conn =>
            {
                items = GetCellarLayouts(conn, layoutId);
            });
            return items;
        }

        /// <summary>
        /// Reads the matching layout rows first, and then loads the cells for each layout. A layout
        /// that fails to map is written to the console and skipped.
        /// </summary>
        public List<ICellarLayout> GetCellarLayouts(SQLiteConnection conn, string layoutId)
        {
            var items = new List<ICellarLayout>();

            using (var comm = conn.CreateCommand())
            {
                comm.CommandText = "SELECT * FROM CellarLayouts";

                // The filter is added only for a non-blank ID. For example, "abc" gives "SELECT *
                // FROM CellarLayouts WHERE LayoutID = @LayoutID".
                if (!string.IsNullOrWhiteSpace(layoutId))
                {
                    comm.CommandText += " WHERE LayoutID = @LayoutID";
                    comm.Parameters.AddWithValue("@LayoutID", layoutId);
                }

                var reader = comm.ExecuteReader();

                while (reader.Read())
                {
                    try
                    {
                        items.Add(GetCellarLayout(reader));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(string.Format("Error loading Cellar Layout: {0}", ex.Message));
                    }
                }
                // The reader is closed before the cell queries start on the same connection.
                reader.Close();

                // Runs one GetCellarCells query per layout and appends the results to that
                // layout's Cells collection. N layouts therefore cost N extra queries.
                foreach (var layout in items)
                {
                    GetCellarCells(conn, layout.LayoutID).ForEach(c => layout.Cells.Add(c));
                }
            }
            return items;
        }

        #endregion

        #region CellarCells

        /// <summary>
        /// Inserts cells in a new transaction, with no location, so a cell's contents are not
        /// stored and each non-null Contents logs an error. The collected string is returned only
        /// when logger is null.
        /// </summary>
        public string AddCellarCells(IEnumerable<ICellarCell> cells, ILogProvider logger)
        {
            string errors = null;
            Execute(conn =>
            {
                using (var trans = conn.BeginTransaction()) 
                {
                    errors = AddCellarCells(conn, trans, cells, null, logger);
                    trans.Commit();
                }
            });
            return errors;
        }

        /// <summary>
        /// Inserts each cell and, when locationId is set, its contents row, using two prepared
        /// commands in the caller's transaction. Each cell's failure is logged and the loop goes
        /// on.
        /// </summary>
        public string AddCellarCells(SQLiteConnection conn, SQLiteTransaction trans, IEnumerable<ICellarCell> cells, string locationId, ILogProvider logger)
        {
            List<string> errors = null;
            if (logger == null)
            {
                errors = new List<string>();
                logger = new LegacyLogger(msg => errors.Add(msg));
            }
            using (var comm = conn.CreateCommand())
            {
                using (var locComm = conn.CreateCommand())
                {
                    comm.Transaction = trans;
                    locComm.Transaction = trans;
                    // The second command writes CellarContents. It runs only for cells whose
                    // Contents is non-null and only when a location is supplied.
                    locComm.CommandText = "INSERT INTO CellarContents (CellID, LocationID, WineID) VALUES (@CellID, @LocationID, @WineID);";
                    locComm.Parameters.AddWithValue("@CellID", string.Empty);
                    locComm.Parameters.AddWithValue("@LocationID", string.Empty);
                    locComm.Parameters.AddWithValue("@WineID", 0);

                    // Width and Height have no space between them in the column list, which is
                    // valid SQL. The placeholder values below are overwritten for each cell.
                    comm.CommandText =
                        "INSERT INTO CellarCells (CellID, LayoutID, X, Y, Rotation, Width,Height, BottleType) VALUES (@CellID, @LayoutID, @X, @Y, @Rotation, @Width, @Height, @BottleType);";
                    comm.Parameters.AddWithValue("@CellID", string.Empty);
                    comm.Parameters.AddWithValue("@LayoutID", string.Empty);
                    comm.Parameters.AddWithValue("@X", 0.0);
                    comm.Parameters.AddWithValue("@Y", 0.0);
                    comm.Parameters.AddWithValue("@Rotation", 0.0);
                    comm.Parameters.AddWithValue("@Width", 0.0);
                    comm.Parameters.AddWithValue("@Height", 0.0);
                    comm.Parameters.AddWithValue("@BottleType", string.Empty);
                    foreach (var cell in cells)
                    {
                        try
                        {
                            comm.Parameters["@CellID"].Value = cell.CellID;
                            comm.Parameters["@LayoutID"].Value = cell.LayoutID;
                            comm.Parameters["@X"].Value = cell.X;
                            comm.Parameters["@Y"].Value = cell.Y;
                            comm.Parameters["@Rotation"].Value = cell.Rotation;
                            comm.Parameters["@Width"].Value = cell.Width;
                            comm.Parameters["@Height"].Value = cell.Height;
                            // A cell with no BottleType stores SQL NULL. Otherwise only the
                            // bottle's BottleID is written.
                            if (cell.BottleType == null)
                            {
                                comm.Parameters["@BottleType"].Value = DBNull.Value;
                            }
                            else
                            {
                                comm.Parameters["@BottleType"].Value = cell.BottleType.BottleID;
                            }
                            comm.ExecuteNonQuery();

                            // The cell row is already inserted at this point. If there is no
                            // location, or the contents insert throws, the cell row stays in the
                            // table while its contents are missing.
                            if (cell.Contents != null)
                            {
                                if (string.IsNullOrEmpty(locationId))
                                {
                                    logger.Log(new StatusMessage(string.Format("Unable to add contents for cell {0} due to no location", cell.CellID), StatusMessage.StatusMessageType.Error));
                                }
                                else
                                {
                                    locComm.Parameters["@CellID"].Value = cell.CellID;
                                    locComm.Parameters["@LocationID"].Value = locationId;
                                    locComm.Parameters["@WineID"].Value = cell.Contents.WineID;
                                    locComm.ExecuteNonQuery();
                                }
                            }

                            // The success message is logged only after both the cell insert and
                            // any contents insert have finished.
                            logger.Log(new StatusMessage(string.Format("Added Cellar Cell: {0},{1} ({2} degrees) to layout {3}", cell.X, cell.Y, cell.Rotation, cell.LayoutID), StatusMessage.StatusMessageType.Success));
                        }
                        catch (Exception ex)
                        {
                            // A duplicate or constraint message is reported with the cell's
                            // CellID. Any other failure is reported with the raw exception text.
                            var msg = ex.Message.ToLowerInvariant();
                            if (msg.Contains("duplicate") || msg.Contains("constraint"))
                            {
                                logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ItemExists") + ": " + cell.CellID, StatusMessage.StatusMessageType.Error));
                            }
                            else
                            {
                                logger.Log(new StatusMessage(I18nUtils.GetString("Errors", "ErrorAddingItem") + ": " + ex.Message, StatusMessage.StatusMessageType.Error));
                            }
                        }
                    }
                }
            }
            // As in the other bulk inserts, a non-empty local list becomes a heading line followed
            // by one message per line. In every other case the result is null.
            if (errors != null && errors.Count > 0)
            {
                errors.Insert(0, I18nUtils.GetString("Errors", "NonFatalErrors"));
                return string.Join(Environment.NewLine, errors);
            }
            return null;
        }
        #endregion
    }
}
