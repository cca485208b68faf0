/*
 * Stand-in for the Spark view engine's settings: the base type of rendered views, and the view folders
 * templates are read from (a file-system folder is given by its "basePath").
 */
using System;
using System.Collections.Generic;
using Spark.FileSystem;

namespace Spark
{
    public class SparkSettings
    {
        internal Type PageBaseType { get; private set; }

        internal List<string> ViewFolders { get; private set; }

        public SparkSettings()
        {
            PageBaseType = typeof(AbstractSparkView);
            ViewFolders = new List<string>();
        }

        public SparkSettings SetPageBaseType(Type type)
        {
            PageBaseType = type;
            return this;
        }

        public SparkSettings AddViewFolder(ViewFolderType type, IDictionary<string, string> settings)
        {
            ViewFolders.Add(settings["basePath"]);
            return this;
        }
    }
}

namespace Spark.FileSystem
{
    public enum ViewFolderType
    {
        FileSystem
    }
}
