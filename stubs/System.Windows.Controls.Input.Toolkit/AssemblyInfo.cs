/*
 * Stand-in for the WPF Toolkit's AutoCompleteBox: names the theme dictionary that holds its template.
 */
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
