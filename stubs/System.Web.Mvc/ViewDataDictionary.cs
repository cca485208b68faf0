/*
 * Stand-in for ASP.NET MVC's ViewDataDictionary: holds a view's Model and evaluates expressions against
 * it. An expression is a dotted path ("Name", "Category.Name"), each step a property of the object
 * reached so far (matched ignoring case) or a key of a dictionary; a step that finds nothing gives null.
 * The formatted Eval passes the value through String.Format in the current culture ("{0:d}"), or plain
 * ToString without a format, and gives "" for null.
 */
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace System.Web.Mvc
{
    public class ViewDataDictionary
    {
        public ViewDataDictionary(object model)
        {
            Model = model;
        }

        public object Model { get; set; }

        public object Eval(string expression)
        {
            if (string.IsNullOrEmpty(expression))
                throw new ArgumentException("The expression is empty.", "expression");

            object value = Model;
            foreach (string step in expression.Split('.'))
            {
                if (value == null)
                    return null;
                IDictionary dictionary = value as IDictionary;
                if (dictionary != null)
                {
                    value = dictionary.Contains(step) ? dictionary[step] : null;
                    continue;
                }
                PropertyDescriptor property = TypeDescriptor.GetProperties(value).Find(step, true);
                value = property == null ? null : property.GetValue(value);
            }
            return value;
        }

        public string Eval(string expression, string format)
        {
            object value = Eval(expression);
            if (value == null)
                return string.Empty;
            if (string.IsNullOrEmpty(format))
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            return string.Format(CultureInfo.CurrentCulture, format, value);
        }
    }
}
