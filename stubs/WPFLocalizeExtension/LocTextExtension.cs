/*
 * Stand-in for WPFLocalizeExtension's LocText markup extension: gives the text of Key in the resource
 * Dict of the assembly Assembly ("Assembly.Properties.Dict" or "Assembly.Dict"), in the culture of
 * LocalizeDictionary.Instance, and follows later changes of that culture. A key it can't find gives
 * the key itself.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using WPFLocalizeExtension.Engine;

namespace WPFLocalizeExtension.Extensions
{
    [MarkupExtensionReturnType(typeof(string))]
    public class LocTextExtension : MarkupExtension
    {
        public string Key { get; set; }

        public string Dict { get; set; }

        public string Assembly { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget target = serviceProvider == null ? null
                : serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            if (target != null)
            {
                // Inside a template the target is a shared placeholder; the extension is kept and
                // applied to each element the template makes.
                if (target.TargetObject != null && target.TargetObject.GetType().FullName == "System.Windows.SharedDp")
                    return this;

                DependencyObject element = target.TargetObject as DependencyObject;
                DependencyProperty property = target.TargetProperty as DependencyProperty;
                if (element != null && property != null)
                    LocalizeDictionary.Instance.AddTarget(element, property, this);
            }
            return GetText();
        }

        internal string GetText()
        {
            return LocalizeDictionary.Instance.GetText(Assembly, Dict, Key);
        }
    }
}
