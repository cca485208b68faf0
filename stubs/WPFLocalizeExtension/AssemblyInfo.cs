/*
 * Stand-in for WPFLocalizeExtension: maps the extension's XAML namespace onto the stand-in.
 */
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.root-project.org/xaml/presentation", "WPFLocalizeExtension.Engine")]
[assembly: XmlnsDefinition("http://schemas.root-project.org/xaml/presentation", "WPFLocalizeExtension.Extensions")]
[assembly: XmlnsPrefix("http://schemas.root-project.org/xaml/presentation", "lex")]
