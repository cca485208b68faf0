/*
 * Stand-in for the Spark view engine's views: a view holds its parsed template and renders it, with its
 * own public members (such as a base class's Eval and ViewData) in reach of the template's expressions.
 */
using System.IO;
using Spark.Rendering;

namespace Spark
{
    public interface ISparkView
    {
        void RenderView(TextWriter writer);
    }

    public abstract class AbstractSparkView : ISparkView
    {
        internal TemplateNode Template { get; set; }

        public void RenderView(TextWriter writer)
        {
            Template.Render(new RenderContext(this, writer));
        }
    }
}
