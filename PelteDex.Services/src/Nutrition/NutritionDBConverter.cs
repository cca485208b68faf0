/*
 * Copies a nutrient database from an Access .mdb file into a SQLite file, table by table, in one
 * pass. The single static method opens the Access source over OLE DB, creates the SQLite file if
 * it is missing, and drops and recreates five tables. For each table it counts the source rows,
 * streams them with a data reader and inserts each one through a single reused, parameterized
 * SQLite command. All SQLite work runs in one transaction that is committed only after the last
 * table, so a failure leaves the destination's tables as they were. Progress goes to a
 * caller-supplied callback or, when none is given, to the console.
 */
using System;
using System.Data.OleDb;
using System.Data.SQLite;
using System.IO;
using PelteDex.Shared;

namespace PelteDex.Services.Nutrition
{
  /// <summary>
  /// Has no instance state. All the work is done by the static method, so no instance is needed to
  /// run a conversion.
  /// </summary>
  public class NutritionDBConverter
  {
    private static StatusChangedEventHandler defaultLogHandler;

    public NutritionDBConverter()
    {
    }

    /// <summary>
    /// Converts MS Access MDB file to SQLite using the data schema of version SR23 of the USDA's Nutrient Database
    /// </summary>
    /// <param name="accessDb">MS Access .MDB file name</param>
    /// <param name="destinationName">SQLite .SDF file name</param>
    public static void MdbToSqlite(string accessDb, string destinationName, StatusChangedEventHandler log)
    {
      // The callback is invoked at every stage and progress step, so a missing one is replaced by
      // a console writer. Error messages are framed with asterisks and all others are printed as
      // they are. Only the local parameter changes.
      if (log == null)
      {
        log = message => Console.WriteLine((message.MessageType == StatusMessage.StatusMessageType.Error ? "***" + message.Message + "***" : message.Message));
      }

      // Declared outside the try so the finally block can close it. It stays null if the
      // constructor throws, and the null check there covers that case.
      OleDbConnection mdb = null;

      // There is no catch. Any exception propagates to the caller after the finally blocks have
      // closed both connections, so the method reports failure only by throwing.
      try
      {
        mdb = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + accessDb);
        // A missing file or an unavailable provider throws here, before the destination file is
        // created or touched.
        mdb.Open();
        log(new StatusMessage(string.Format("Converting {0} to {1}", accessDb, destinationName), StatusMessage.StatusMessageType.Status));

        // One Access command is reused for every count and select. Each new CommandText replaces
        // the last, and each reader is closed before the command runs again.
        using (OleDbCommand mdbCmd = mdb.CreateCommand())
        {
          SQLiteConnection sqlite = null;

          // A missing destination gets an empty file. An existing one is reused: only the five
          // tables below are dropped and rebuilt, and any other tables in it are left intact.
          if (!File.Exists(destinationName))
            SQLiteConnection.CreateFile(destinationName);

          try
          {
            sqlite = new SQLiteConnection(string.Format("Data Source={0}", destinationName));
            sqlite.Open();

            // Everything from the DROP statements to the last insert runs in this transaction. If
            // any step throws, the using block disposes it without a Commit, which rolls it back,
            // so the old tables return and no partial import is kept. It also lets all the inserts
            // share one commit instead of one commit per row.
            using (var sqliteTransaction = sqlite.BeginTransaction())
            {
            using (var sqliteCmd = sqlite.CreateCommand())
            {
              // Binds the reused command to the transaction, so every statement it runs, the
              // schema script included, is part of it.
              sqliteCmd.Transaction = sqliteTransaction;

              // Progress state is shared by all five imports and reset before each one. counter
              // counts the inserted rows, total holds the source count, and quarter is the number
              // of rows between progress lines.
              int counter = 0;
              int total = 0;
              long quarter = 0;
              OleDbDataReader reader;

              log(new StatusMessage("Creating tables", StatusMessage.StatusMessageType.Status));

              // Dropping and then recreating each table makes a rerun start empty. NUT_DATA is
              // keyed by food and nutrient together, and WEIGHT by food and sequence. A duplicate
              // key in the Access data therefore fails its insert and rolls back the whole run. No
              // foreign keys are declared, so the schema puts no constraint on the import order.
              sqliteCmd.CommandText = @"DROP TABLE IF EXISTS FD_GROUP;
                                    DROP TABLE IF EXISTS FOOD_DES;
                                    DROP TABLE IF EXISTS NUTR_DEF;
                                    DROP TABLE IF EXISTS NUT_DATA;
                                    DROP TABLE IF EXISTS WEIGHT;

                                    CREATE TABLE FD_GROUP (
                                      FdGrp_CD    text PRIMARY KEY,
                                      FdGrp_Desc  text
                                    );

                                    CREATE TABLE FOOD_DES (
                                      NDB_No       text PRIMARY KEY,
                                      FdGrp_Cd     text,
                                      Long_Desc    text,
                                      Shrt_Desc    text,
                                      ComName      text,
                                      ManufacName  text,
                                      Survey       text,
                                      Ref_Desc     text,
                                      Refuse       integer,
                                      SciName      text,
                                      N_Factor     real,
                                      Pro_Factor   real,
                                      Fat_Factor   real,
                                      CHO_Factor   real
                                    );
                                    CREATE INDEX IDX_FOOD_DES_FdGrp_Cd ON FOOD_DES (FdGrp_Cd);
                                    CREATE UNIQUE INDEX IDX_FOOD_DES_NDB_No ON FOOD_DES (NDB_No);

                                    CREATE TABLE NUTR_DEF (
                                      Nutr_No   text PRIMARY KEY,
                                      Units     text,
                                      Tagname   text,
                                      NutrDesc  text,
                                      Decimal   text,
                                      SR_Order  integer
                                    );

                                    CREATE TABLE NUT_DATA (
                                      NDB_No         text,
                                      Nutr_No        text,
                                      Nutr_Val       real,
                                      Num_Data_Pts   integer,
                                      Std_Error      real,
                                      Src_Cd         text,
                                      Deriv_Cd       text,
                                      Ref_NDB_No     text,
                                      Add_Nutr_Mark  text,
                                      Num_Studies    integer,
                                      Min            real,
                                      Max            real,
                                      DF             real,
                                      Low_EB         real,
                                      Up_EB          real,
                                      Stat_Cmt       text,
                                      PRIMARY KEY (NDB_No, Nutr_No)
                                    );
                                    CREATE INDEX IDX_NUT_DATA_Deriv_Cd ON NUT_DATA (Deriv_Cd);
                                    CREATE INDEX IDX_NUT_DATA_NDB_No ON NUT_DATA (NDB_No);
                                    CREATE INDEX IDX_NUT_DATA_Num_Data_Pts ON NUT_DATA (Num_Data_Pts);
                                    CREATE INDEX IDX_NUT_DATA_Num_Studies ON NUT_DATA (Num_Studies);
                                    CREATE INDEX IDX_NUT_DATA_Nutr_No ON NUT_DATA (Nutr_No);
                                    CREATE INDEX IDX_NUT_DATA_Src_Cd ON NUT_DATA (Src_Cd);

                                    CREATE TABLE WEIGHT (
                                      NDB_No        text,
                                      Seq           text,
                                      Amount        real,
                                      Msre_Desc     text,
                                      Gm_Wgt        real,
                                      Num_Data_Pts  integer,
                                      Std_Dev       real,
                                      PRIMARY KEY (NDB_No, Seq)
                                    );
                                    CREATE INDEX IDX_WEIGHT_NDB_No ON WEIGHT (NDB_No);
                                    CREATE INDEX IDX_WEIGHT_Num_Data_Pts ON WEIGHT (Num_Data_Pts);
                                    ";

              // One ExecuteNonQuery call runs the whole multi-statement script.
              sqliteCmd.ExecuteNonQuery();


              log(new StatusMessage("Importing categories...", StatusMessage.StatusMessageType.Status));

              // COUNT of a column skips rows where that column is null, so total counts only rows
              // that have a group code. It is used only for progress messages; the loop below
              // inserts every row the select returns.
              mdbCmd.CommandText = "SELECT COUNT(FdGrp_CD) FROM FD_GROUP";
              // Convert.ToInt32 accepts whatever numeric type the provider returns for COUNT.
              total = Convert.ToInt32(mdbCmd.ExecuteScalar());

              counter = 0;
              // quarter is about a fifth of the total. For 23 rows it is 4, which logs 4/23
              // through 20/23: five lines, with none at 23 itself. Below 5 rows it is 1, so every
              // row is logged, and for 0 rows the loop never runs. Because quarter is at least 1,
              // the modulo never divides by zero.
              quarter = total >= 5 ? total / 5 : 1;

              mdbCmd.CommandText = "SELECT * FROM FD_GROUP";
              reader = mdbCmd.ExecuteReader();

              // Parameters are registered once with empty placeholder values. Only their Value is
              // reassigned for each row, so the same statement is executed for every record.
              sqliteCmd.CommandText = @"INSERT INTO FD_GROUP (FdGrp_CD, FdGrp_Desc) VALUES (@id, @desc)";
              sqliteCmd.Parameters.AddWithValue("@id", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@desc", string.Empty);

              // Values are copied as objects straight from the reader. A null Access field arrives
              // as DBNull and is bound as NULL.
              while (reader.Read())
              {
                ((SQLiteParameter)sqliteCmd.Parameters["@id"]).Value = reader["FdGrp_CD"];
                ((SQLiteParameter)sqliteCmd.Parameters["@desc"]).Value = reader["FdGrp_Desc"];

                // Each row is a separate execution inside the open transaction, and none of it is
                // committed until the end.
                sqliteCmd.ExecuteNonQuery();

                counter++;
                // Writes a counter/total line each time counter reaches a multiple of quarter.
                if (quarter > 0 && counter % quarter == 0)
                  log(new StatusMessage(string.Format("{0}/{1}", counter, total), StatusMessage.StatusMessageType.Status));
              }

              // The reader must be closed before mdbCmd runs the next count. Clearing the
              // parameters is needed because the next table registers its own set and names such
              // as @ndbNo recur. Without Clear, the old names would remain and those names would
              // be added a second time.
              reader.Close();
              sqliteCmd.Parameters.Clear();
              // Success is reported per table. A failure throws out of the method instead, so no
              // Done follows it.
              log(new StatusMessage("Done", StatusMessage.StatusMessageType.Success));


              log(new StatusMessage("Importing foods...", StatusMessage.StatusMessageType.Status));

              mdbCmd.CommandText = "SELECT COUNT(NDB_No) FROM FOOD_DES";
              // Same count-then-stream pattern as the categories. total, counter and quarter are
              // recomputed, so progress restarts at zero for this table.
              total = Convert.ToInt32(mdbCmd.ExecuteScalar());

              counter = 0;
              quarter = total >= 5 ? total / 5 : 1;

              mdbCmd.CommandText = "SELECT * FROM FOOD_DES";
              reader = mdbCmd.ExecuteReader();

              // Fourteen parameters, one per FOOD_DES column in schema order. The reader columns
              // are looked up by name, so the Access table needs columns with exactly these names,
              // or the reader's indexer throws.
              sqliteCmd.CommandText = @"INSERT INTO FOOD_DES (NDB_No, FdGrp_Cd, Long_Desc, Shrt_Desc, ComName, ManufacName, Survey, Ref_Desc, Refuse, SciName, N_Factor, Pro_Factor, Fat_Factor, CHO_Factor) 
                                                                       VALUES (@ndbNo, @fdGrpCd, @longDesc, @shortDesc, @comName, @manufName, @survey, @refDesc, @refuse, @sciName, @nFactor, @proFactor, @fatFactor, @choFactor)";
              sqliteCmd.Parameters.AddWithValue("@ndbNo", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@fdGrpCd", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@longDesc", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@shortDesc", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@comName", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@manufName", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@survey", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@refDesc", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@refuse", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@sciName", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@nFactor", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@proFactor", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@fatFactor", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@choFactor", string.Empty);

              while (reader.Read())
              {
                ((SQLiteParameter)sqliteCmd.Parameters["@ndbNo"]).Value = reader["NDB_No"];
                ((SQLiteParameter)sqliteCmd.Parameters["@fdGrpCd"]).Value = reader["FdGrp_Cd"];
                ((SQLiteParameter)sqliteCmd.Parameters["@longDesc"]).Value = reader["Long_Desc"];
                ((SQLiteParameter)sqliteCmd.Parameters["@shortDesc"]).Value = reader["Shrt_Desc"];
                ((SQLiteParameter)sqliteCmd.Parameters["@comName"]).Value = reader["ComName"];
                ((SQLiteParameter)sqliteCmd.Parameters["@manufName"]).Value = reader["ManufacName"];
                ((SQLiteParameter)sqliteCmd.Parameters["@survey"]).Value = reader["Survey"];
                ((SQLiteParameter)sqliteCmd.Parameters["@refDesc"]).Value = reader["Ref_Desc"];
                ((SQLiteParameter)sqliteCmd.Parameters["@refuse"]).Value = reader["Refuse"];
                ((SQLiteParameter)sqliteCmd.Parameters["@sciName"]).Value = reader["SciName"];
                ((SQLiteParameter)sqliteCmd.Parameters["@nFactor"]).Value = reader["N_Factor"];
                ((SQLiteParameter)sqliteCmd.Parameters["@proFactor"]).Value = reader["Pro_Factor"];
                ((SQLiteParameter)sqliteCmd.Parameters["@fatFactor"]).Value = reader["Fat_Factor"];
                ((SQLiteParameter)sqliteCmd.Parameters["@choFactor"]).Value = reader["CHO_Factor"];

                // A second row with an NDB_No that was already inserted violates the primary key.
                // It throws here and rolls back every table imported so far.
                sqliteCmd.ExecuteNonQuery();

                counter++;
                if (quarter > 0 && counter % quarter == 0)
                  log(new StatusMessage(string.Format("{0}/{1}", counter, total), StatusMessage.StatusMessageType.Status));
              }

              reader.Close();
              sqliteCmd.Parameters.Clear();
              log(new StatusMessage("Done", StatusMessage.StatusMessageType.Success));


              log(new StatusMessage("Importing nutrients...", StatusMessage.StatusMessageType.Status));

              // Counted by NDB_No, so rows with a null NDB_No are inserted but not counted, and
              // counter can then pass total in the progress lines.
              mdbCmd.CommandText = "SELECT COUNT(NDB_No) FROM NUT_DATA";
              total = Convert.ToInt32(mdbCmd.ExecuteScalar());

              counter = 0;
              quarter = total >= 5 ? total / 5 : 1;

              mdbCmd.CommandText = "SELECT * FROM NUT_DATA";
              reader = mdbCmd.ExecuteReader();

              sqliteCmd.CommandText = @"INSERT INTO NUT_DATA (NDB_No, Nutr_No, Nutr_Val, Num_Data_Pts, Std_Error,Src_Cd, Deriv_Cd, Ref_NDB_No, Add_Nutr_Mark, Num_Studies, Min, Max, DF, Low_EB, Up_EB, Stat_Cmt) 
                                                                        VALUES (@ndbNo, @nutrNo, @nutrVal, @numDataPts, @stdError, @srcCd, @derivCd, @refNdbNo, @addNutrMark, @numStudies, @min, @max, @df, @lowEb, @upEb, @statCmt)";
              // The @numDataPts name registered here is registered again for WEIGHT. This works
              // only because Parameters.Clear runs after each table.
              sqliteCmd.Parameters.AddWithValue("@ndbNo", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@nutrNo", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@nutrVal", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@numDataPts", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@stdError", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@srcCd", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@derivCd", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@refNdbNo", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@addNutrMark", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@numStudies", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@min", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@max", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@df", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@lowEb", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@upEb", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@statCmt", string.Empty);

              while (reader.Read())
              {
                ((SQLiteParameter)sqliteCmd.Parameters["@ndbNo"]).Value = reader["NDB_No"];
                ((SQLiteParameter)sqliteCmd.Parameters["@nutrNo"]).Value = reader["Nutr_No"];
                ((SQLiteParameter)sqliteCmd.Parameters["@nutrVal"]).Value = reader["Nutr_Val"];
                ((SQLiteParameter)sqliteCmd.Parameters["@numDataPts"]).Value = reader["Num_Data_Pts"];
                ((SQLiteParameter)sqliteCmd.Parameters["@stdError"]).Value = reader["Std_Error"];
                ((SQLiteParameter)sqliteCmd.Parameters["@srcCd"]).Value = reader["Src_Cd"];
                ((SQLiteParameter)sqliteCmd.Parameters["@derivCd"]).Value = reader["Deriv_Cd"];
                ((SQLiteParameter)sqliteCmd.Parameters["@refNdbNo"]).Value = reader["Ref_NDB_No"];
                ((SQLiteParameter)sqliteCmd.Parameters["@addNutrMark"]).Value = reader["Add_Nutr_Mark"];
                ((SQLiteParameter)sqliteCmd.Parameters["@numStudies"]).Value = reader["Num_Studies"];
                ((SQLiteParameter)sqliteCmd.Parameters["@min"]).Value = reader["Min"];
                ((SQLiteParameter)sqliteCmd.Parameters["@max"]).Value = reader["Max"];
                ((SQLiteParameter)sqliteCmd.Parameters["@df"]).Value = reader["DF"];
                ((SQLiteParameter)sqliteCmd.Parameters["@lowEb"]).Value = reader["Low_EB"];
                ((SQLiteParameter)sqliteCmd.Parameters["@upEb"]).Value = reader["Up_EB"];
                ((SQLiteParameter)sqliteCmd.Parameters["@statCmt"]).Value = reader["Stat_Cmt"];

                // A duplicate (NDB_No, Nutr_No) pair fails here under the composite primary key.
                sqliteCmd.ExecuteNonQuery();

                counter++;
                if (quarter > 0 && counter % quarter == 0)
                  log(new StatusMessage(string.Format("{0}/{1}", counter, total), StatusMessage.StatusMessageType.Status));
              }

              reader.Close();
              sqliteCmd.Parameters.Clear();
              log(new StatusMessage("Done", StatusMessage.StatusMessageType.Success));

              
              log(new StatusMessage("Importing nutrient definitions...", StatusMessage.StatusMessageType.Status));

              // The definitions are imported after the nutrient data that refers to them. With no
              // foreign keys in the schema, this order is accepted.
              mdbCmd.CommandText = "SELECT COUNT(Nutr_No) FROM NUTR_DEF";
              total = Convert.ToInt32(mdbCmd.ExecuteScalar());

              counter = 0;
              quarter = total >= 5 ? total / 5 : 1;

              mdbCmd.CommandText = "SELECT * FROM NUTR_DEF";
              reader = mdbCmd.ExecuteReader();

              // Decimal is declared text, so under SQLite's text affinity a number bound to it is
              // stored as text. SR_Order has integer affinity.
              sqliteCmd.CommandText = @"INSERT INTO NUTR_DEF (Nutr_No, Units, Tagname, NutrDesc, Decimal, SR_Order) 
                                                                        VALUES (@nutrNo, @units, @tagName, @nutrDesc, @decimal, @srOrder)";
              sqliteCmd.Parameters.AddWithValue("@nutrNo", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@units", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@tagName", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@nutrDesc", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@decimal", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@srOrder", string.Empty);

              while (reader.Read())
              {
                ((SQLiteParameter)sqliteCmd.Parameters["@nutrNo"]).Value = reader["Nutr_No"];
                ((SQLiteParameter)sqliteCmd.Parameters["@units"]).Value = reader["Units"];
                ((SQLiteParameter)sqliteCmd.Parameters["@tagName"]).Value = reader["Tagname"];
                ((SQLiteParameter)sqliteCmd.Parameters["@nutrDesc"]).Value = reader["NutrDesc"];
                ((SQLiteParameter)sqliteCmd.Parameters["@decimal"]).Value = reader["Decimal"];
                ((SQLiteParameter)sqliteCmd.Parameters["@srOrder"]).Value = reader["SR_Order"];

                sqliteCmd.ExecuteNonQuery();

                counter++;
                if (quarter > 0 && counter % quarter == 0)
                  log(new StatusMessage(string.Format("{0}/{1}", counter, total), StatusMessage.StatusMessageType.Status));
              }

              reader.Close();
              sqliteCmd.Parameters.Clear();
              log(new StatusMessage("Done", StatusMessage.StatusMessageType.Success));

              
              log(new StatusMessage("Importing measurements...", StatusMessage.StatusMessageType.Status));

              // Weights are the last table. After this loop the transaction is committed.
              mdbCmd.CommandText = "SELECT COUNT(NDB_No) FROM WEIGHT";
              total = Convert.ToInt32(mdbCmd.ExecuteScalar());

              counter = 0;
              quarter = total >= 5 ? total / 5 : 1;

              mdbCmd.CommandText = "SELECT * FROM WEIGHT";
              reader = mdbCmd.ExecuteReader();

              sqliteCmd.CommandText = @"INSERT INTO WEIGHT (NDB_No, Seq, Amount, Msre_Desc, Gm_Wgt, Num_Data_Pts, Std_Dev) 
                                                                      VALUES (@ndbNo, @seq, @amount, @msreDesc, @gmWgt, @numDataPts, @stdDev)";
              sqliteCmd.Parameters.AddWithValue("@ndbNo", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@seq", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@amount", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@msreDesc", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@gmWgt", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@numDataPts", string.Empty);
              sqliteCmd.Parameters.AddWithValue("@stdDev", string.Empty);

              while (reader.Read())
              {
                ((SQLiteParameter)sqliteCmd.Parameters["@ndbNo"]).Value = reader["NDB_No"];
                ((SQLiteParameter)sqliteCmd.Parameters["@seq"]).Value = reader["Seq"];
                ((SQLiteParameter)sqliteCmd.Parameters["@amount"]).Value = reader["Amount"];
                ((SQLiteParameter)sqliteCmd.Parameters["@msreDesc"]).Value = reader["Msre_Desc"];
                ((SQLiteParameter)sqliteCmd.Parameters["@gmWgt"]).Value = reader["Gm_Wgt"];
                ((SQLiteParameter)sqliteCmd.Parameters["@numDataPts"]).Value = reader["Num_Data_Pts"];
                ((SQLiteParameter)sqliteCmd.Parameters["@stdDev"]).Value = reader["Std_Dev"];

                // (NDB_No, Seq) is the key, so a repeated sequence number for the same food fails
                // here.
                sqliteCmd.ExecuteNonQuery();

                counter++;
                if (quarter > 0 && counter % quarter == 0)
                  log(new StatusMessage(string.Format("{0}/{1}", counter, total), StatusMessage.StatusMessageType.Status));
              }

              reader.Close();
              sqliteCmd.Parameters.Clear();
              log(new StatusMessage("Done", StatusMessage.StatusMessageType.Success));
            }

              // The import becomes visible to other connections only at this Commit, which is
              // reached only if all five tables were imported without an exception.
              sqliteTransaction.Commit();
            }
          }
          finally
          {
            // Runs whether or not the import succeeded. Errors from Close are swallowed so they
            // cannot replace an exception already leaving the method, and the state check skips a
            // connection that never opened.
            if (sqlite != null && sqlite.State == System.Data.ConnectionState.Open)
              try { sqlite.Close(); }
              catch { }
          }
        }
      }
      finally
      {
        // The Access connection is closed last, after the SQLite one, on both success and failure.
        // Close errors are ignored here for the same reason.
        if (mdb != null && mdb.State == System.Data.ConnectionState.Open)
          try { mdb.Close(); }
          catch { }
      }
    }
  }
}
