using System;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using HtmlAgilityPack;

namespace Galrador.HtmlXaml
{
    /// <summary>
    /// Converts HTML (such as release notes) to XAML flow content that XamlReader can load: paragraphs, headings,
    /// lists, sections, bold, italic, underlined and linked text, and line breaks. Other tags keep only their text.
    /// </summary>
    public static class HtmlToXamlConverter
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly Regex RgxWhiteSpace = new Regex(@"\s+");

        /// <summary>
        /// Converts an HTML string to XAML.
        /// </summary>
        /// <param name="htmlString">The HTML to convert; a fragment will do.</param>
        /// <param name="asFlowDocument">true for a FlowDocument as the root element, false for a Section.</param>
        /// <returns>The XAML text.</returns>
        public static string ConvertHtmlToXaml(string htmlString, bool asFlowDocument)
        {
            var html = new HtmlDocument();
            html.LoadHtml(htmlString ?? string.Empty);

            var root = new XElement(Xaml + (asFlowDocument ? "FlowDocument" : "Section"));
            AddBlocks(root, html.DocumentNode);
            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Adds the node's children to a block container. Inline content between blocks is gathered into paragraphs.
        /// </summary>
        private static void AddBlocks(XElement container, HtmlNode node)
        {
            XElement paragraph = null;

            foreach (HtmlNode child in node.ChildNodes)
            {
                if (IsSkipped(child))
                    continue;

                if (child.Name == "html" || child.Name == "body")
                {
                    AddBlocks(container, child);
                    paragraph = null;
                    continue;
                }

                XElement block = ToBlock(child);
                if (block != null)
                {
                    container.Add(block);
                    paragraph = null;
                    continue;
                }

                if (paragraph == null)
                {
                    if (child.NodeType == HtmlNodeType.Text && string.IsNullOrWhiteSpace(HtmlEntity.DeEntitize(child.InnerText)))
                        continue;

                    paragraph = new XElement(Xaml + "Paragraph");
                    container.Add(paragraph);
                }
                AddInline(paragraph, child);
            }
        }

        /// <summary>
        /// Returns the block for a block-level element, or null for anything else.
        /// </summary>
        private static XElement ToBlock(HtmlNode node)
        {
            if (node.NodeType != HtmlNodeType.Element)
                return null;

            switch (node.Name)
            {
                case "div":
                case "blockquote":
                case "center":
                case "form":
                    var section = new XElement(Xaml + "Section");
                    AddBlocks(section, node);
                    return section;

                case "p":
                case "pre":
                    var paragraph = new XElement(Xaml + "Paragraph");
                    AddInlines(paragraph, node);
                    return paragraph;

                case "h1":
                case "h2":
                case "h3":
                case "h4":
                case "h5":
                case "h6":
                    int level = node.Name[1] - '0';
                    var heading = new XElement(Xaml + "Paragraph",
                        new XAttribute("FontWeight", "Bold"),
                        new XAttribute("FontSize", 26 - 2 * level));
                    AddInlines(heading, node);
                    return heading;

                case "ul":
                case "ol":
                    var list = new XElement(Xaml + "List", new XAttribute("MarkerStyle", node.Name == "ol" ? "Decimal" : "Disc"));
                    foreach (HtmlNode item in node.ChildNodes)
                    {
                        if (item.Name == "li")
                        {
                            var listItem = new XElement(Xaml + "ListItem");
                            AddBlocks(listItem, item);
                            list.Add(listItem);
                        }
                    }
                    return list;

                default:
                    return null;
            }
        }

        private static void AddInlines(XElement parent, HtmlNode node)
        {
            foreach (HtmlNode child in node.ChildNodes)
            {
                if (!IsSkipped(child))
                    AddInline(parent, child);
            }
        }

        /// <summary>
        /// Adds the node to an inline container: text as a Run, known tags as their inline, other tags as a Span.
        /// </summary>
        private static void AddInline(XElement parent, HtmlNode node)
        {
            if (node.NodeType == HtmlNodeType.Text)
            {
                // HTML shows any run of white space as one space; the Text attribute keeps it, where element content would not
                string text = RgxWhiteSpace.Replace(HtmlEntity.DeEntitize(node.InnerText), " ");
                if (text.Length > 0)
                    parent.Add(new XElement(Xaml + "Run", new XAttribute("Text", text)));
                return;
            }

            XElement inline;
            switch (node.Name)
            {
                case "br":
                    parent.Add(new XElement(Xaml + "LineBreak"));
                    return;
                case "b":
                case "strong":
                    inline = new XElement(Xaml + "Bold");
                    break;
                case "i":
                case "em":
                    inline = new XElement(Xaml + "Italic");
                    break;
                case "u":
                    inline = new XElement(Xaml + "Underline");
                    break;
                case "a":
                    inline = new XElement(Xaml + "Hyperlink");
                    string href = node.GetAttributeValue("href", null);
                    if (href != null && Uri.IsWellFormedUriString(href, UriKind.RelativeOrAbsolute))
                        inline.Add(new XAttribute("NavigateUri", href));
                    break;
                default:
                    inline = new XElement(Xaml + "Span");
                    break;
            }
            AddInlines(inline, node);
            parent.Add(inline);
        }

        private static bool IsSkipped(HtmlNode node)
        {
            return node.NodeType == HtmlNodeType.Comment
                || node.Name == "head" || node.Name == "script" || node.Name == "style" || node.Name == "title";
        }
    }
}
