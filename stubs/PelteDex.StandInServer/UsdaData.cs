/*
 * Parses the embedded usda.txt into tables: a [NAME] line starts a table, and each later line that
 * is not blank and does not start with # becomes a row split on ^. A repeated name replaces the
 * earlier table, and a row before any header throws. WriteNutritionDatabase creates a SQLite file
 * with the full five-table schema. In one transaction it fills only the listed columns, leaving
 * the rest null, and it parses numeric fields with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;

namespace PelteDex.StandInServer
{
    /// <summary>
    /// The stand-in's USDA nutrient data (Data/usda.txt): tables of rows of ^-split fields. It feeds the
    /// nutrient database pages and writes a nutrition.db3 of the schema NutritionDBConverter makes.
    /// </summary>
    public class UsdaData
    {
        public Dictionary<string, List<string[]>> Tables { get; private set; }

        public static UsdaData Load()
        {
            var data = new UsdaData { Tables = new Dictionary<string, List<string[]>>() };
            List<string[]> table = null;
            foreach (string raw in StandInServer.ReadData("usda.txt").Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line.StartsWith("["))
                    data.Tables[line.Trim('[', ']')] = table = new List<string[]>();
                else
                    table.Add(line.Split('^'));
            }
            return data;
        }

        public string GroupName(string groupCode)
        {
            return Tables["FD_GROUP"].Where(g => g[0] == groupCode).Select(g => g[1]).FirstOrDefault();
        }

        public static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        public void WriteNutritionDatabase(string path)
        {
            SQLiteConnection.CreateFile(path);
            using (var conn = new SQLiteConnection("Data Source=" + path))
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    Execute(conn, @"CREATE TABLE FD_GROUP (FdGrp_CD text PRIMARY KEY, FdGrp_Desc text);
                        CREATE TABLE FOOD_DES (NDB_No text PRIMARY KEY, FdGrp_Cd text, Long_Desc text, Shrt_Desc text, ComName text,
                            ManufacName text, Survey text, Ref_Desc text, Refuse integer, SciName text, N_Factor real, Pro_Factor real,
                            Fat_Factor real, CHO_Factor real);
                        CREATE TABLE NUTR_DEF (Nutr_No text PRIMARY KEY, Units text, Tagname text, NutrDesc text, Decimal text, SR_Order integer);
                        CREATE TABLE NUT_DATA (NDB_No text, Nutr_No text, Nutr_Val real, Num_Data_Pts integer, Std_Error real, Src_Cd text,
                            Deriv_Cd text, Ref_NDB_No text, Add_Nutr_Mark text, Num_Studies integer, Min real, Max real, DF real, Low_EB real,
                            Up_EB real, Stat_Cmt text, PRIMARY KEY (NDB_No, Nutr_No));
                        CREATE TABLE WEIGHT (NDB_No text, Seq text, Amount real, Msre_Desc text, Gm_Wgt real, Num_Data_Pts integer,
                            Std_Dev real, PRIMARY KEY (NDB_No, Seq));");

                    Insert(conn, "INSERT INTO FD_GROUP (FdGrp_CD, FdGrp_Desc) VALUES (@p0, @p1)", Tables["FD_GROUP"], r => r);
                    Insert(conn, "INSERT INTO FOOD_DES (NDB_No, FdGrp_Cd, Long_Desc) VALUES (@p0, @p1, @p2)", Tables["FOOD_DES"], r => r);
                    Insert(conn, "INSERT INTO NUTR_DEF (Nutr_No, Units, NutrDesc) VALUES (@p0, @p1, @p2)", Tables["NUTR_DEF"], r => r);
                    Insert(conn, "INSERT INTO NUT_DATA (NDB_No, Nutr_No, Nutr_Val) VALUES (@p0, @p1, @p2)", Tables["NUT_DATA"],
                        r => new object[] { r[0], r[1], Number(r[2]) });
                    Insert(conn, "INSERT INTO WEIGHT (NDB_No, Seq, Amount, Msre_Desc, Gm_Wgt) VALUES (@p0, @p1, @p2, @p3, @p4)", Tables["WEIGHT"],
                        r => new object[] { r[0], r[1], Number(r[2]), r[3], Number(r[4]) });
                    transaction.Commit();
                }
            }
        }

        private static void Execute(SQLiteConnection conn, string sql)
        {
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        private static void Insert(SQLiteConnection conn, string sql, IEnumerable<string[]> rows, Func<string[], object[]> values)
        {
            foreach (string[] row in rows)
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    object[] v = values(row);
                    for (int i = 0; i < v.Length; i++)
                        cmd.Parameters.AddWithValue("@p" + i, v[i]);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}
