/*
 * Offers an attached Uri property that swaps an element's theme. Each time the property changes on
 * a FrameworkElement, a new theme dictionary is loaded from the Uri and inserted first among the
 * element's merged dictionaries, and every other theme dictionary is then removed. Only one theme
 * stays merged at a time, and setting null removes them all.
 */
using System;
using System.Linq;
using System.Windows;

namespace PelteDex
{
    /// <summary>
    /// An empty subclass that marks dictionaries added by the switcher, so OfType can find exactly
    /// those and leave the element's other merged dictionaries alone.
    /// </summary>
    public class ThemeResourceDictionary : ResourceDictionary
    {
    }

    public class ThemeSwitcher : DependencyObject
    {
        public static readonly DependencyProperty CurrentThemeDictionaryProperty =
            DependencyProperty.RegisterAttached("CurrentThemeDictionary", typeof (Uri), typeof (ThemeSwitcher),
                                                new UIPropertyMetadata(null, CurrentThemeDictionaryChanged));

        public static Uri GetCurrentThemeDictionary(DependencyObject obj)
        {
            return (Uri) obj.GetValue(CurrentThemeDictionaryProperty);
        }

        public static void SetCurrentThemeDictionary(DependencyObject obj, Uri value)
        {
            obj.SetValue(CurrentThemeDictionaryProperty, value);
        }

        private static void CurrentThemeDictionaryChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The property changes nothing on an element that is not a FrameworkElement.
            if (obj is FrameworkElement)
            {
                ApplyTheme(obj as FrameworkElement, GetCurrentThemeDictionary(obj));
            }
        }

        private static void ApplyTheme(FrameworkElement targetElement, Uri dictionaryUri)
        {
            if (targetElement == null) return;
            ThemeResourceDictionary rd = null;
            if (dictionaryUri != null)
            {
                rd = new ThemeResourceDictionary();
                rd.Source = dictionaryUri;
                // At index 0 it has the lowest priority among the merged dictionaries, so the
                // element's other merged dictionaries override keys it shares with them.
                targetElement.Resources.MergedDictionaries.Insert(0,rd);
            }

            // Copied into a list first, because removing items from MergedDictionaries while
            // enumerating it directly would throw.
            var oldDictionaries = targetElement.Resources.MergedDictionaries.OfType<ThemeResourceDictionary>().Select(
                dictionary => dictionary).ToList();

            foreach (var oldDictionary in oldDictionaries)
            {
                // A reference comparison keeps only the dictionary just inserted. When the Uri is
                // null, rd is null and every theme dictionary is removed.
                if (rd != oldDictionary)
                {
                    targetElement.Resources.MergedDictionaries.Remove(oldDictionary);
                }
            }
        }
    }
}
