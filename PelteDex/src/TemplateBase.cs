/*
 * Spark view base whose Eval overloads read expressions, optionally formatted, from ViewData,
 * which must be set before rendering.
 */
using Spark;
using System.Web.Mvc;

namespace PelteDex
{
    public abstract class TemplateBase : AbstractSparkView
    {
        public ViewDataDictionary ViewData { get; set; }
        public object Eval(string expression) { return ViewData.Eval(expression); }

        public string Eval(string expression, string format) { return ViewData.Eval(expression, format); }
    }
}
