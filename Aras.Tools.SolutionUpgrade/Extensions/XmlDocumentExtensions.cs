/*
 * Serializes an XmlDocument to a string with CRLF line breaks and no XML declaration, whatever the
 * host OS.
 */
using System.IO;
using System.Xml;

namespace Aras.Tools.SolutionUpgrade.Extensions
{
    internal static class XmlDocumentExtensions
    {
        /// <summary>
        /// XML library uses Environment.NewLine implicitly regardless of set settings
        /// https://github.com/dotnet/corefx/issues/33891
        /// </summary>
        public static string GetOuterXmlOsAgnostic(this XmlDocument xmlDocument)
        {
            // Replace handling rewrites every newline the writer emits to CRLF; omitting the
            // declaration also keeps the StringWriter's UTF-16 encoding out of the text.
            XmlWriterSettings settings = new XmlWriterSettings
            {
                NewLineChars = "\r\n",
                NewLineHandling = NewLineHandling.Replace,
                OmitXmlDeclaration = true
            };

            using (var writer = new StringWriter())
            using (var xmlWriter = XmlWriter.Create(writer, settings))
            {
                xmlDocument.Save(xmlWriter);
                // The text comes from the StringWriter, which holds everything the XmlWriter has
                // passed to it.
                return writer.ToString();
            }
        }
    }
}
