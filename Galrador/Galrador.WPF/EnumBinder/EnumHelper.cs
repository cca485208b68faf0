/*
 * Lists an enum's values for a combo box's ItemsSource, so SelectedValue can be set to a value
 * of the enum itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galrador.WPF.EnumBinder
{
    public static class EnumHelper
    {
        public static List<Enum> ToList(Type enumType)
        {
            return Enum.GetValues(enumType).Cast<Enum>().ToList();
        }
    }
}
