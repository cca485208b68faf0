/*
 * Stand-in for WPFLocalizeExtension's LocalizeDictionary: holds the culture that localized text is read
 * in, finds a key in the named resource (Dict) of the named assembly through a ResourceManager, and
 * when Culture changes sets every LocText target still alive to its text in the new culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using WPFLocalizeExtension.Extensions;

namespace WPFLocalizeExtension.Engine
{
    public class LocalizeDictionary
    {
        private static readonly LocalizeDictionary instance = new LocalizeDictionary();

        private readonly Dictionary<string, ResourceManager> managers = new Dictionary<string, ResourceManager>();
        private readonly List<Target> targets = new List<Target>();
        private CultureInfo culture = CultureInfo.CurrentUICulture;

        private LocalizeDictionary()
        {
        }

        public static LocalizeDictionary Instance
        {
            get { return instance; }
        }

        public CultureInfo Culture
        {
            get { return culture; }
            // Setting Culture here only sets the text of the LocText targets registered through
            // AddTarget and raises no property change notice, while the library's
            // LocalizeDictionary also reports its Culture change through INotifyPropertyChanged.
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                culture = value;
                UpdateTargets();
            }
        }

        internal string GetText(string assemblyName, string dictionary, string key)
        {
            ResourceManager manager = GetResourceManager(assemblyName, dictionary);
            string text = manager == null || key == null ? null : manager.GetString(key, culture);
            return text ?? key;
        }

        internal void AddTarget(DependencyObject target, DependencyProperty property, LocTextExtension extension)
        {
            lock (targets)
                targets.Add(new Target { Element = new WeakReference(target), Property = property, Extension = extension });
        }

        private ResourceManager GetResourceManager(string assemblyName, string dictionary)
        {
            if (string.IsNullOrEmpty(assemblyName) || string.IsNullOrEmpty(dictionary))
                return null;

            string id = assemblyName + ":" + dictionary;
            lock (managers)
            {
                ResourceManager manager;
                if (!managers.TryGetValue(id, out manager))
                {
                    Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName)
                        ?? Assembly.Load(new AssemblyName(assemblyName));
                    string[] resources = assembly.GetManifestResourceNames();
                    string baseName = new[] { assemblyName + ".Properties." + dictionary, assemblyName + "." + dictionary }
                        .FirstOrDefault(b => resources.Contains(b + ".resources"));
                    manager = baseName == null ? null : new ResourceManager(baseName, assembly);
                    managers[id] = manager;
                }
                return manager;
            }
        }

        private void UpdateTargets()
        {
            List<Target> alive;
            lock (targets)
            {
                targets.RemoveAll(t => !t.Element.IsAlive);
                alive = targets.ToList();
            }
            foreach (Target target in alive)
            {
                DependencyObject element = target.Element.Target as DependencyObject;
                if (element == null)
                    continue;
                string text = target.Extension.GetText();
                if (element.CheckAccess())
                    element.SetValue(target.Property, text);
                else
                    element.Dispatcher.Invoke(new Action(() => element.SetValue(target.Property, text)));
            }
        }

        private class Target
        {
            public WeakReference Element;
            public DependencyProperty Property;
            public LocTextExtension Extension;
        }
    }
}
