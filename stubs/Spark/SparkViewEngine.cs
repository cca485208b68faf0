/*
 * Stand-in for the Spark view engine. CreateInstance reads the descriptor's template from the first view
 * folder that holds it, parses it, and makes a view of the page base type; an abstract base type gets a
 * plain subclass made at run time (the real engine compiles one from the template).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;
using Spark.Rendering;

namespace Spark
{
    public class SparkViewEngine
    {
        private static readonly Dictionary<Type, Type> viewTypes = new Dictionary<Type, Type>();
        private static ModuleBuilder viewModule;

        private readonly SparkSettings settings;

        public SparkViewEngine(SparkSettings settings)
        {
            this.settings = settings;
        }

        public ISparkView CreateInstance(SparkViewDescriptor descriptor)
        {
            // Only the first template is read here; the real engine renders any further templates
            // in the descriptor as layouts around that view.
            string template = descriptor.Templates.First();
            string path = settings.ViewFolders.Select(folder => Path.Combine(folder, template)).FirstOrDefault(File.Exists);
            if (path == null)
                throw new FileNotFoundException("Template not found in the view folders: " + template, template);

            AbstractSparkView view = (AbstractSparkView)Activator.CreateInstance(GetViewType(settings.PageBaseType));
            view.Template = TemplateParser.Parse(File.ReadAllText(path, Encoding.UTF8));
            return view;
        }

        public void ReleaseInstance(ISparkView view)
        {
            AbstractSparkView sparkView = view as AbstractSparkView;
            if (sparkView != null)
                sparkView.Template = null;
        }

        private static Type GetViewType(Type baseType)
        {
            if (!typeof(AbstractSparkView).IsAssignableFrom(baseType))
                throw new ArgumentException("The page base type must derive from AbstractSparkView: " + baseType);
            // A base type that is not abstract is used as it stands here, while the real engine
            // always generates a view class that derives from the page base type.
            if (!baseType.IsAbstract)
                return baseType;

            lock (viewTypes)
            {
                Type viewType;
                if (!viewTypes.TryGetValue(baseType, out viewType))
                {
                    if (viewModule == null)
                    {
                        AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(
                            new AssemblyName("Spark.CompiledViews"), AssemblyBuilderAccess.Run);
                        viewModule = assembly.DefineDynamicModule("Spark.CompiledViews");
                    }
                    TypeBuilder builder = viewModule.DefineType("Spark.CompiledViews.View" + viewTypes.Count,
                        TypeAttributes.Public | TypeAttributes.Class | TypeAttributes.Sealed, baseType);
                    builder.DefineDefaultConstructor(MethodAttributes.Public);
                    viewType = builder.CreateType();
                    viewTypes[baseType] = viewType;
                }
                return viewType;
            }
        }
    }
}
