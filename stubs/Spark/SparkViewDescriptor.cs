/*
 * Stand-in for the Spark view engine's view descriptor: the template (file name within a view folder)
 * a view is made from.
 */
using System.Collections.Generic;

namespace Spark
{
    public class SparkViewDescriptor
    {
        internal List<string> Templates { get; private set; }

        public SparkViewDescriptor()
        {
            Templates = new List<string>();
        }

        public SparkViewDescriptor AddTemplate(string template)
        {
            Templates.Add(template);
            return this;
        }
    }
}
