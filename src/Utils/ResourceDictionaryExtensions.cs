/*
 * Writes a ResourceDictionary to a file as indented XAML: XamlWriter produces the markup, and
 * reparsing it with XElement reformats it; an existing file is overwritten.
 */
using System.IO;
using System.Windows;
using System.Windows.Markup;

using System.Xml.Linq;

namespace Workstation.Utils
{
    public static class ResourceDictionaryExtensions
    {
        public static void SaveAsXaml(this ResourceDictionary resource, string filePath)
        {
            using (var streamWriter = new StreamWriter(filePath))
            {
                var xamlString = XElement.Parse(XamlWriter.Save(resource)).ToString();
                streamWriter.Write(xamlString);
            }
        }
    }
}
