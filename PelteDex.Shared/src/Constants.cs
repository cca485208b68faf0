using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace PelteDex.Shared
{
    /// <summary>
    /// Values and enumerations shared by every part of the program.
    /// </summary>
    public static class Constants
    {
        public enum MealTimes
        {
            Breakfast,
            Lunch,
            Dinner,
            Snacks
        }

        public enum MeasurementTypes
        {
            Decimal,
            Fractional
        }

        /// <summary>
        /// The formats that recipes can be imported from.
        /// </summary>
        public enum DataType
        {
            Unknown,
            PelteDexXML,
            Zip,
            MasterCook,
            MasterCookMX2,
            MasterCookPlainText,
            MealMaster,
            FoodDataExchange,
            REML,
            RecipeMl,
            HangryGator
        }

        /// <summary>
        /// Three spellings of the same three modes: a two-way sync, a backup that keeps the local
        /// copy, and a restore that keeps the remote one.
        /// </summary>
        public enum DropboxSyncModes
        {
            Smart,
            TwoWayKeep,
            OneWayRemoteKeep
        }

        public enum DropBoxSyncResolution
        {
            Timestamp,
            Size,
            PreferLocal,
            PreferServer
        }

        /// <summary>
        /// The built-in recipe icons.
        /// </summary>
        public static readonly string[] Icons = new[]
        {
            "apple", "bread", "cake", "carrot", "cheese", "chicken", "cocktail", "coffee", "cookie",
            "drumstick", "egg", "fish", "pasta", "pie", "pizza", "salad", "soup", "steak", "wine"
        };

        /// <summary>
        /// The measurements offered before any recipe has been entered.
        /// </summary>
        public static readonly string[] CommonMeasurements = new[]
        {
            "cup", "cups", "tsp", "tbsp", "floz", "pint", "quart", "ml", "l", "g", "kg", "oz", "lb",
            "pinch", "dash", "clove", "slice", "can", "package"
        };

        /// <summary>
        /// Wine producing countries, by name, with their ISO country codes.
        /// </summary>
        public static readonly Dictionary<string, string> WineCountries = new Dictionary<string, string>
        {
            {"Argentina", "AR"},
            {"Australia", "AU"},
            {"Austria", "AT"},
            {"Bulgaria", "BG"},
            {"Canada", "CA"},
            {"Chile", "CL"},
            {"China", "CN"},
            {"Croatia", "HR"},
            {"England", "GB"},
            {"France", "FR"},
            {"Georgia", "GE"},
            {"Germany", "DE"},
            {"Greece", "GR"},
            {"Hungary", "HU"},
            {"Israel", "IL"},
            {"Italy", "IT"},
            {"Lebanon", "LB"},
            {"Mexico", "MX"},
            {"Moldova", "MD"},
            {"New Zealand", "NZ"},
            {"Portugal", "PT"},
            {"Romania", "RO"},
            {"Slovenia", "SI"},
            {"South Africa", "ZA"},
            {"Spain", "ES"},
            {"Switzerland", "CH"},
            {"United States", "US"},
            {"Uruguay", "UY"}
        };

        /// <summary>
        /// Matches a number that may be preceded by white space and an opening bracket, e.g. " (245g)";
        /// group 1 holds the number.
        /// </summary>
        public static readonly Regex RgxWhiteSpace = new Regex(@"^\s*\(?\s*([0-9]+(?:\.[0-9]+)?)", RegexOptions.Compiled);

        /// <summary>
        /// The version of the running program.
        /// </summary>
        public static Version GetVersion()
        {
            var assembly = Assembly.GetEntryAssembly() ?? typeof(Constants).Assembly;
            return assembly.GetName().Version;
        }

        /// <summary>
        /// The time the running program was built, taken from its file.
        /// </summary>
        public static DateTime BuildDate
        {
            get
            {
                var assembly = Assembly.GetEntryAssembly() ?? typeof(Constants).Assembly;
                return File.GetLastWriteTime(assembly.Location);
            }
        }
    }
}
