/*
 * Stand-in for the Spark view engine: parses a template into nodes. Supported: ${expr}, !{expr} and
 * $!{expr} output (the last gives nothing where the expression fails or is null); <for each="var x in
 * list"> and the each="..." attribute on any element, which repeat their content with x, xIndex,
 * xCount, xIsFirst and xIsLast set; <if condition="..."> and the if="..." attribute, with a following
 * <else> or <else if="...">; <var name="expr"/> and <viewdata .../> declarations. Everything else is
 * copied as it stands. Attribute values are HTML-decoded before they are evaluated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Spark.Rendering
{
    internal static class TemplateParser
    {
        private static readonly Regex StartTag = new Regex(
            @"\G<([A-Za-z][\w:.-]*)((?:\s+[\w:.-]+(?:\s*=\s*(?:""[^""]*""|'[^']*'|[^\s>""']+))?)*)\s*(/?)>");
        private static readonly Regex Attribute = new Regex(
            @"([\w:.-]+)(?:\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>""']+)))?");
        private static readonly Regex TagEnd = new Regex(@"\G\s*>");
        private static readonly Regex EachClause = new Regex(@"^\s*(?:var|[\w.<>\[\]]+)\s+(\w+)\s+in\s+(.+)$", RegexOptions.Singleline);

        public static TemplateNode Parse(string text)
        {
            int position = 0;
            List<TemplateNode> nodes = ParseNodes(text, ref position, null);
            return new BlockNode(nodes);
        }

        /// <summary>
        /// Reads nodes until the end tag of endTag (at the same nesting depth), or the end of the text.
        /// </summary>
        private static List<TemplateNode> ParseNodes(string text, ref int position, string endTag)
        {
            List<TemplateNode> nodes = new List<TemplateNode>();
            System.Text.StringBuilder literal = new System.Text.StringBuilder();
            int depth = 0;

            while (position < text.Length)
            {
                // Only ${, !{ and $!{ open code here; the real engine's ?{...} conditional
                // attributes are not recognized and are copied as literal text.
                if (text[position] == '$' || text[position] == '!')
                {
                    bool silent = string.CompareOrdinal(text, position, "$!{", 0, 3) == 0;
                    int open = silent ? position + 2 : position + 1;
                    if (open < text.Length && text[open] == '{' && (text[position] == '!' || silent || text[position + 1] == '{'))
                    {
                        int close = FindClosingBrace(text, open);
                        if (close > 0)
                        {
                            Flush(literal, nodes);
                            nodes.Add(new OutputNode(Expression.Parse(text.Substring(open + 1, close - open - 1)), silent));
                            position = close + 1;
                            continue;
                        }
                    }
                }
                else if (text[position] == '<')
                {
                    if (endTag != null && IsEndTag(text, position, endTag))
                    {
                        if (depth == 0)
                        {
                            Flush(literal, nodes);
                            position = text.IndexOf('>', position) + 1;
                            return nodes;
                        }
                        depth--;
                    }
                    else
                    {
                        Match tag = StartTag.Match(text, position);
                        if (tag.Success)
                        {
                            TemplateNode node = ParseTag(text, tag, ref position);
                            if (node != null)
                            {
                                Flush(literal, nodes);
                                AddNode(nodes, node);
                                continue;
                            }
                            if (endTag != null && tag.Groups[3].Value.Length == 0
                                && string.Equals(tag.Groups[1].Value, endTag, StringComparison.OrdinalIgnoreCase))
                                depth++;
                        }
                    }
                }
                literal.Append(text[position]);
                position++;
            }
            Flush(literal, nodes);
            return nodes;
        }

        /// <summary>
        /// Gives the node of a Spark tag or of an element with an each or if attribute, and moves past
        /// it; gives null for any other tag, which stays literal text.
        /// </summary>
        private static TemplateNode ParseTag(string text, Match tag, ref int position)
        {
            string name = tag.Groups[1].Value;
            bool selfClosing = tag.Groups[3].Value.Length > 0;
            List<KeyValuePair<string, string>> attributes = ParseAttributes(tag.Groups[2].Value);
            string each = Value(attributes, "each");
            string condition = Value(attributes, "if");

            switch (name.ToLowerInvariant())
            {
                // In this stub a viewdata tag gives an empty node and its content is dropped, so
                // its attributes declare nothing; the real engine turns each attribute into a
                // typed view data variable that the template can read.
                case "viewdata":
                    position = tag.Index + tag.Length;
                    if (!selfClosing)
                        ParseNodes(text, ref position, name);
                    return new BlockNode(new List<TemplateNode>());
                case "var":
                    position = tag.Index + tag.Length;
                    List<TemplateNode> declarations = attributes
                        .Select(a => (TemplateNode)new VarNode(a.Key, Expression.Parse(a.Value)))
                        .ToList();
                    if (!selfClosing)
                        declarations.AddRange(ParseNodes(text, ref position, name));
                    return new BlockNode(declarations);
                case "for":
                    position = tag.Index + tag.Length;
                    return MakeEach(each, selfClosing ? new List<TemplateNode>() : ParseNodes(text, ref position, name));
                case "if":
                    position = tag.Index + tag.Length;
                    return new IfNode(Expression.Parse(Value(attributes, "condition") ?? condition),
                        selfClosing ? new List<TemplateNode>() : ParseNodes(text, ref position, name));
                case "else":
                    position = tag.Index + tag.Length;
                    return new ElseNode(condition == null ? null : Expression.Parse(condition),
                        selfClosing ? new List<TemplateNode>() : ParseNodes(text, ref position, name));
            }

            if (each == null && condition == null)
                return null;

            // The element is kept without its each and if attributes, and repeated or shown as a whole.
            string startTag = "<" + name + string.Concat(Attribute.Matches(tag.Groups[2].Value).Cast<Match>()
                .Where(m => m.Groups[1].Value != "each" && m.Groups[1].Value != "if")
                .Select(m => " " + m.Value));
            position = tag.Index + tag.Length;
            List<TemplateNode> element = new List<TemplateNode>();
            if (selfClosing)
            {
                element.AddRange(ParseNodes(startTag + "/>", 0));
            }
            else
            {
                element.AddRange(ParseNodes(startTag + ">", 0));
                element.AddRange(ParseNodes(text, ref position, name));
                element.Add(new TextNode("</" + name + ">"));
            }

            TemplateNode node = new BlockNode(element);
            if (condition != null)
                node = new IfNode(Expression.Parse(condition), new List<TemplateNode> { node });
            if (each != null)
                node = MakeEach(each, new List<TemplateNode> { node });
            return node;
        }

        private static List<TemplateNode> ParseNodes(string text, int position)
        {
            return ParseNodes(text, ref position, null);
        }

        private static TemplateNode MakeEach(string each, List<TemplateNode> body)
        {
            Match clause = EachClause.Match(each ?? string.Empty);
            if (!clause.Success)
                throw new FormatException("each must read \"var name in expression\": " + each);
            return new EachNode(clause.Groups[1].Value, Expression.Parse(clause.Groups[2].Value), body);
        }

        /// <summary>
        /// An else (or else if) joins the if or else-if before it, across white space only.
        /// </summary>
        private static void AddNode(List<TemplateNode> nodes, TemplateNode node)
        {
            ElseNode elseNode = node as ElseNode;
            if (elseNode != null)
            {
                int last = nodes.Count - 1;
                while (last >= 0 && nodes[last] is TextNode && string.IsNullOrWhiteSpace(((TextNode)nodes[last]).Text))
                    last--;
                IfNode ifNode = last >= 0 ? nodes[last] as IfNode : null;
                if (ifNode == null)
                    throw new FormatException("<else> must follow <if> or an element with an if attribute.");
                ifNode.AddElse(elseNode);
                nodes.RemoveRange(last + 1, nodes.Count - last - 1);
                return;
            }
            nodes.Add(node);
        }

        private static List<KeyValuePair<string, string>> ParseAttributes(string text)
        {
            return Attribute.Matches(text).Cast<Match>()
                .Select(m => new KeyValuePair<string, string>(m.Groups[1].Value,
                    m.Groups[2].Success ? WebUtility.HtmlDecode(m.Groups[2].Value)
                    : m.Groups[3].Success ? WebUtility.HtmlDecode(m.Groups[3].Value)
                    : m.Groups[4].Success ? WebUtility.HtmlDecode(m.Groups[4].Value) : null))
                .ToList();
        }

        private static string Value(List<KeyValuePair<string, string>> attributes, string name)
        {
            return attributes.Where(a => a.Key == name).Select(a => a.Value).FirstOrDefault();
        }

        private static bool IsEndTag(string text, int position, string name)
        {
            return position + 2 + name.Length <= text.Length
                && string.CompareOrdinal(text, position, "</", 0, 2) == 0
                && string.Compare(text, position + 2, name, 0, name.Length, StringComparison.OrdinalIgnoreCase) == 0
                && TagEnd.IsMatch(text, position + 2 + name.Length);
        }

        private static int FindClosingBrace(string text, int open)
        {
            int depth = 0;
            char quote = '\0';
            for (int i = open; i < text.Length; i++)
            {
                char c = text[i];
                if (quote != '\0')
                {
                    if (c == '\\')
                        i++;
                    else if (c == quote)
                        quote = '\0';
                }
                else if (c == '"' || c == '\'')
                    quote = c;
                else if (c == '{')
                    depth++;
                else if (c == '}' && --depth == 0)
                    return i;
            }
            return -1;
        }

        private static void Flush(System.Text.StringBuilder literal, List<TemplateNode> nodes)
        {
            if (literal.Length > 0)
            {
                nodes.Add(new TextNode(literal.ToString()));
                literal.Clear();
            }
        }
    }
}
