/*
 * Stand-in for the Spark view engine: the expressions templates use, evaluated by reflection instead of
 * compiled C#. Supported: string ("..." or '...'), number, true, false and null literals; names (a
 * template variable, else a public member of the view, else the view's Eval(name)); member access,
 * method calls and indexers; ! and unary -; * / % + -; < > <= >= == !=; && ||; ?? and ?:. A member of
 * null throws a NullReferenceException, as in C#.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Spark.Rendering
{
    internal class Expression
    {
        private readonly Func<RenderContext, object> evaluate;

        private Expression(Func<RenderContext, object> evaluate)
        {
            this.evaluate = evaluate;
        }

        public static Expression Parse(string text)
        {
            Parser parser = new Parser(text);
            Func<RenderContext, object> expression = parser.ParseExpression();
            parser.ExpectEnd();
            return new Expression(expression);
        }

        public object Evaluate(RenderContext context)
        {
            return evaluate(context);
        }

        public static bool IsTrue(object value)
        {
            // Any non-null value counts as true, and only null or a bool false counts as false. C#
            // conditions and the !, && and || operators that Spark compiles accept only bool
            // operands.
            return value is bool ? (bool)value : value != null;
        }

        private class Parser
        {
            private readonly string text;
            private readonly List<string> tokens = new List<string>();
            private int index;

            public Parser(string text)
            {
                this.text = text;
                Tokenize();
            }

            private string Peek
            {
                get { return index < tokens.Count ? tokens[index] : null; }
            }

            public void ExpectEnd()
            {
                if (Peek != null)
                    throw Error("Unexpected '" + Peek + "'");
            }

            public Func<RenderContext, object> ParseExpression()
            {
                Func<RenderContext, object> condition = ParseCoalesce();
                if (!Accept("?"))
                    return condition;
                Func<RenderContext, object> whenTrue = ParseExpression();
                Expect(":");
                Func<RenderContext, object> whenFalse = ParseExpression();
                return c => IsTrue(condition(c)) ? whenTrue(c) : whenFalse(c);
            }

            private Func<RenderContext, object> ParseCoalesce()
            {
                Func<RenderContext, object> left = ParseOr();
                if (!Accept("??"))
                    return left;
                Func<RenderContext, object> right = ParseCoalesce();
                return c => left(c) ?? right(c);
            }

            private Func<RenderContext, object> ParseOr()
            {
                Func<RenderContext, object> left = ParseAnd();
                while (Accept("||"))
                {
                    Func<RenderContext, object> l = left, right = ParseAnd();
                    left = c => IsTrue(l(c)) || IsTrue(right(c));
                }
                return left;
            }

            private Func<RenderContext, object> ParseAnd()
            {
                Func<RenderContext, object> left = ParseBinary(0);
                while (Accept("&&"))
                {
                    Func<RenderContext, object> l = left, right = ParseBinary(0);
                    left = c => IsTrue(l(c)) && IsTrue(right(c));
                }
                return left;
            }

            private static readonly string[][] Levels =
            {
                new[] { "==", "!=" },
                new[] { "<", ">", "<=", ">=" },
                new[] { "+", "-" },
                new[] { "*", "/", "%" }
            };

            private Func<RenderContext, object> ParseBinary(int level)
            {
                if (level == Levels.Length)
                    return ParseUnary();
                Func<RenderContext, object> left = ParseBinary(level + 1);
                while (Peek != null && Levels[level].Contains(Peek))
                {
                    string op = tokens[index++];
                    Func<RenderContext, object> l = left, right = ParseBinary(level + 1);
                    left = c => Operators.Binary(op, l(c), right(c));
                }
                return left;
            }

            private Func<RenderContext, object> ParseUnary()
            {
                if (Accept("!"))
                {
                    Func<RenderContext, object> operand = ParseUnary();
                    return c => !IsTrue(operand(c));
                }
                if (Accept("-"))
                {
                    Func<RenderContext, object> operand = ParseUnary();
                    // Negation is computed as 0 - x, so -x on an int yields a long, and on a
                    // double 0.0 it gives 0.0 rather than C#'s -0.0.
                    return c => Operators.Binary("-", 0, operand(c));
                }
                return ParsePostfix();
            }

            private Func<RenderContext, object> ParsePostfix()
            {
                Func<RenderContext, object> value = ParsePrimary();
                while (true)
                {
                    if (Accept("."))
                    {
                        string name = ExpectName();
                        Func<RenderContext, object> target = value;
                        if (Accept("("))
                        {
                            List<Func<RenderContext, object>> arguments = ParseArguments(")");
                            value = c => Members.Call(Members.NotNull(target(c), name), name, arguments.Select(a => a(c)).ToArray());
                        }
                        else
                        {
                            value = c => Members.Get(Members.NotNull(target(c), name), name);
                        }
                    }
                    else if (Accept("["))
                    {
                        Func<RenderContext, object> target = value;
                        List<Func<RenderContext, object>> arguments = ParseArguments("]");
                        value = c => Members.Index(Members.NotNull(target(c), "[]"), arguments.Select(a => a(c)).ToArray());
                    }
                    else
                    {
                        return value;
                    }
                }
            }

            private Func<RenderContext, object> ParsePrimary()
            {
                string token = Peek;
                if (token == null)
                    throw Error("Expression ends too soon");
                index++;

                if (token == "(")
                {
                    Func<RenderContext, object> inner = ParseExpression();
                    Expect(")");
                    return inner;
                }
                if (token[0] == '"' || token[0] == '\'')
                {
                    string literal = Unquote(token);
                    return c => literal;
                }
                if (char.IsDigit(token[0]))
                {
                    object number = ParseNumber(token);
                    return c => number;
                }
                if (token == "true" || token == "false")
                {
                    bool literal = token == "true";
                    return c => literal;
                }
                if (token == "null")
                    return c => null;
                if (!IsName(token))
                    throw Error("Unexpected '" + token + "'");

                if (Accept("("))
                {
                    List<Func<RenderContext, object>> arguments = ParseArguments(")");
                    return c => Members.Call(c.View, token, arguments.Select(a => a(c)).ToArray());
                }
                return c => Members.Resolve(c, token);
            }

            private List<Func<RenderContext, object>> ParseArguments(string close)
            {
                List<Func<RenderContext, object>> arguments = new List<Func<RenderContext, object>>();
                if (Accept(close))
                    return arguments;
                do
                {
                    arguments.Add(ParseExpression());
                }
                while (Accept(","));
                Expect(close);
                return arguments;
            }

            private bool Accept(string token)
            {
                if (Peek != token)
                    return false;
                index++;
                return true;
            }

            private void Expect(string token)
            {
                if (!Accept(token))
                    throw Error("Expected '" + token + "'");
            }

            private string ExpectName()
            {
                string token = Peek;
                if (token == null || !IsName(token))
                    throw Error("Expected a name");
                index++;
                return token;
            }

            private static bool IsName(string token)
            {
                return char.IsLetter(token[0]) || token[0] == '_';
            }

            private static object ParseNumber(string token)
            {
                // A trailing f or F gives a double here, not a float as in C#. There is no L or U
                // suffix, and an integer literal beyond int's range throws an OverflowException
                // from int.Parse, where C# would type it as uint or long.
                string digits = token.TrimEnd('m', 'M', 'd', 'D', 'f', 'F');
                if (token.EndsWith("m") || token.EndsWith("M"))
                    return decimal.Parse(digits, CultureInfo.InvariantCulture);
                if (digits.Contains('.') || digits != token)
                    return double.Parse(digits, CultureInfo.InvariantCulture);
                return int.Parse(digits, CultureInfo.InvariantCulture);
            }

            private static string Unquote(string token)
            {
                StringBuilder result = new StringBuilder();
                for (int i = 1; i < token.Length - 1; i++)
                {
                    char c = token[i];
                    if (c == '\\' && i + 1 < token.Length - 1)
                    {
                        c = token[++i];
                        c = c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c;
                    }
                    result.Append(c);
                }
                return result.ToString();
            }

            private void Tokenize()
            {
                string[] symbols = { "??", "||", "&&", "==", "!=", "<=", ">=", "(", ")", "[", "]", ".", ",", "?", ":", "!", "<", ">", "+", "-", "*", "/", "%" };
                int i = 0;
                while (i < text.Length)
                {
                    char c = text[i];
                    if (char.IsWhiteSpace(c))
                    {
                        i++;
                    }
                    else if (c == '"' || c == '\'')
                    {
                        int end = i + 1;
                        while (end < text.Length && text[end] != c)
                            end += text[end] == '\\' ? 2 : 1;
                        if (end >= text.Length)
                            throw Error("Unclosed string");
                        tokens.Add(text.Substring(i, end - i + 1));
                        i = end + 1;
                    }
                    else if (char.IsDigit(c))
                    {
                        int end = i;
                        while (end < text.Length && (char.IsDigit(text[end]) || (text[end] == '.' && end + 1 < text.Length && char.IsDigit(text[end + 1]))))
                            end++;
                        if (end < text.Length && "mMdDfF".IndexOf(text[end]) >= 0)
                            end++;
                        tokens.Add(text.Substring(i, end - i));
                        i = end;
                    }
                    else if (char.IsLetter(c) || c == '_')
                    {
                        int end = i;
                        while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_'))
                            end++;
                        tokens.Add(text.Substring(i, end - i));
                        i = end;
                    }
                    else
                    {
                        string symbol = symbols.FirstOrDefault(s => string.CompareOrdinal(text, i, s, 0, s.Length) == 0);
                        if (symbol == null)
                            throw Error("Unexpected character '" + c + "'");
                        tokens.Add(symbol);
                        i += symbol.Length;
                    }
                }
            }

            private FormatException Error(string message)
            {
                return new FormatException(message + " in expression: " + text);
            }
        }

        private static class Members
        {
            public static object NotNull(object target, string member)
            {
                if (target == null)
                    throw new NullReferenceException("'" + member + "' was read from null.");
                return target;
            }

            public static object Resolve(RenderContext context, string name)
            {
                object value;
                if (context.TryGetVariable(name, out value))
                    return value;
                if (FindProperty(context.View.GetType(), name) != null || FindField(context.View.GetType(), name) != null)
                    return Get(context.View, name);
                MethodInfo eval = context.View.GetType().GetMethod("Eval", new[] { typeof(string) });
                if (eval != null)
                    return eval.Invoke(context.View, new object[] { name });
                throw new MissingMemberException("Unknown name '" + name + "' in the template.");
            }

            public static object Get(object target, string name)
            {
                PropertyInfo property = FindProperty(target.GetType(), name);
                if (property != null)
                    return property.GetValue(target, null);
                FieldInfo field = FindField(target.GetType(), name);
                if (field != null)
                    return field.GetValue(target);
                // Reading a name that is neither a property nor a field off an IDictionary returns
                // the entry under that name, which member access in C# does not do.
                IDictionary dictionary = target as IDictionary;
                if (dictionary != null)
                    return dictionary[name];
                throw new MissingMemberException(target.GetType().Name, name);
            }

            public static object Call(object target, string name, object[] arguments)
            {
                // Only public instance methods are searched, so extension methods such as LINQ's
                // and static methods can't be called. The first overload whose arguments convert
                // wins, rather than the best match C# picks. Optional and params parameters are
                // never filled in, since the argument count must match exactly.
                foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .Where(m => m.Name == name && m.GetParameters().Length == arguments.Length))
                {
                    object[] converted;
                    if (TryConvert(method.GetParameters(), arguments, out converted))
                        return Invoke(method, target, converted);
                }
                throw new MissingMethodException(target.GetType().Name, name);
            }

            public static object Index(object target, object[] arguments)
            {
                IList list = target as IList;
                if (list != null && arguments.Length == 1)
                    return list[Convert.ToInt32(arguments[0], CultureInfo.InvariantCulture)];
                string text = target as string;
                if (text != null && arguments.Length == 1)
                    return text[Convert.ToInt32(arguments[0], CultureInfo.InvariantCulture)];
                IDictionary dictionary = target as IDictionary;
                if (dictionary != null && arguments.Length == 1)
                    return dictionary[arguments[0]];
                return Call(target, "get_Item", arguments);
            }

            private static object Invoke(MethodInfo method, object target, object[] arguments)
            {
                try
                {
                    return method.Invoke(target, arguments);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
            }

            private static PropertyInfo FindProperty(Type type, string name)
            {
                PropertyInfo[] properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.GetIndexParameters().Length == 0).ToArray();
                // Falls back to a match that ignores case, so a name whose case differs from the
                // property's still resolves, where compiled C# would reject it.
                return properties.FirstOrDefault(p => p.Name == name)
                    ?? properties.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            }

            private static FieldInfo FindField(Type type, string name)
            {
                return type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
            }

            private static bool TryConvert(ParameterInfo[] parameters, object[] arguments, out object[] converted)
            {
                converted = new object[arguments.Length];
                for (int i = 0; i < arguments.Length; i++)
                {
                    Type type = parameters[i].ParameterType;
                    object argument = arguments[i];
                    if (argument == null ? !type.IsValueType || Nullable.GetUnderlyingType(type) != null : type.IsInstanceOfType(argument))
                    {
                        converted[i] = argument;
                    }
                    else if (argument is IConvertible && typeof(IConvertible).IsAssignableFrom(Nullable.GetUnderlyingType(type) ?? type)
                        && !(argument is string) && (Nullable.GetUnderlyingType(type) ?? type) != typeof(string))
                    {
                        // Convert.ChangeType also accepts narrowing, so a double argument reaches
                        // an int parameter rounded to nearest even, e.g. 2.5 becomes 2, where C#
                        // would need an explicit cast.
                        converted[i] = Convert.ChangeType(argument, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        private static class Operators
        {
            public static object Binary(string op, object left, object right)
            {
                if (op == "+" && (left is string || right is string))
                    return Convert.ToString(left, CultureInfo.CurrentCulture) + Convert.ToString(right, CultureInfo.CurrentCulture);
                if (op == "==")
                    return AreEqual(left, right);
                if (op == "!=")
                    return !AreEqual(left, right);

                if (IsNumber(left) && IsNumber(right))
                {
                    if (left is double || left is float || right is double || right is float)
                        return Arithmetic(op, Convert.ToDouble(left, CultureInfo.InvariantCulture), Convert.ToDouble(right, CultureInfo.InvariantCulture));
                    if (left is decimal || right is decimal)
                        return Arithmetic(op, Convert.ToDecimal(left, CultureInfo.InvariantCulture), Convert.ToDecimal(right, CultureInfo.InvariantCulture));
                    // Integral operands of any type are widened to long, so 1 + 2 yields a long 3
                    // rather than the int C# gives.
                    return Arithmetic(op, Convert.ToInt64(left, CultureInfo.InvariantCulture), Convert.ToInt64(right, CultureInfo.InvariantCulture));
                }

                IComparable comparable = left as IComparable;
                // Two values of the same IComparable type, strings included, can be ordered with <
                // > <= >=, which C# does not allow on strings.
                if (comparable != null && right != null && left.GetType() == right.GetType())
                {
                    int order = comparable.CompareTo(right);
                    switch (op)
                    {
                        case "<": return order < 0;
                        case ">": return order > 0;
                        case "<=": return order <= 0;
                        case ">=": return order >= 0;
                    }
                }
                throw new InvalidOperationException(string.Format("Operator '{0}' can't be applied to {1} and {2}.", op,
                    left == null ? "null" : left.GetType().Name, right == null ? "null" : right.GetType().Name));
            }

            private static bool AreEqual(object left, object right)
            {
                if (IsNumber(left) && IsNumber(right))
                    return Convert.ToDecimal(left, CultureInfo.InvariantCulture) == Convert.ToDecimal(right, CultureInfo.InvariantCulture);
                return Equals(left, right);
            }

            private static bool IsNumber(object value)
            {
                return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
                    || value is long || value is ulong || value is float || value is double || value is decimal;
            }

            private static object Arithmetic(string op, double a, double b)
            {
                switch (op)
                {
                    case "+": return a + b;
                    case "-": return a - b;
                    case "*": return a * b;
                    case "/": return a / b;
                    case "%": return a % b;
                    case "<": return a < b;
                    case ">": return a > b;
                    case "<=": return a <= b;
                    default: return a >= b;
                }
            }

            private static object Arithmetic(string op, decimal a, decimal b)
            {
                switch (op)
                {
                    case "+": return a + b;
                    case "-": return a - b;
                    case "*": return a * b;
                    case "/": return a / b;
                    case "%": return a % b;
                    case "<": return a < b;
                    case ">": return a > b;
                    case "<=": return a <= b;
                    default: return a >= b;
                }
            }

            private static object Arithmetic(string op, long a, long b)
            {
                switch (op)
                {
                    case "+": return a + b;
                    case "-": return a - b;
                    case "*": return a * b;
                    case "/": return a / b;
                    case "%": return a % b;
                    case "<": return a < b;
                    case ">": return a > b;
                    case "<=": return a <= b;
                    default: return a >= b;
                }
            }
        }
    }
}
