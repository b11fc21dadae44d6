using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Aras.Tools.TallaRia.Extensions;

namespace Aras.Tools.TallaRia.Implementations
{
    /// <summary>
    /// Reading, writing and (de)serializing the XML files of a package.
    /// </summary>
    internal static class XmlService
    {
        internal static XmlDocument LoadDocument(string path, bool preserveWhitespace, bool ignoreComments)
        {
            var document = new XmlDocument { PreserveWhitespace = preserveWhitespace };
            using (var reader = XmlReader.Create(path, new XmlReaderSettings { IgnoreComments = ignoreComments }))
            {
                document.Load(reader);
            }

            return document;
        }

        /// <summary>
        /// An empty or null string gives an empty document.
        /// </summary>
        internal static XmlDocument GetDocumentFromXmlString(string xml)
        {
            var document = new XmlDocument();
            if (!string.IsNullOrEmpty(xml))
            {
                document.LoadXml(xml);
            }

            return document;
        }

        internal static XmlNodeList GetNodeListByXPath(string path, string xPath)
        {
            return LoadDocument(path, false, true).SelectNodes(xPath);
        }

        /// <summary>
        /// The child elements of every node the XPath selects, in document order.
        /// </summary>
        internal static IList<XmlNode> GetNodesFromDocByXpath(XmlDocument document, string xPath)
        {
            return document.SelectNodes(xPath).Cast<XmlNode>()
                .SelectMany(node => node.ChildNodes.Cast<XmlNode>())
                .Where(node => node.NodeType == XmlNodeType.Element)
                .ToList();
        }

        /// <summary>
        /// The value of the first node the XPath selects; null when none.
        /// </summary>
        internal static string GetValueNodeByXpath(string path, string xPath)
        {
            var node = LoadDocument(path, false, true).SelectSingleNode(xPath);
            return node?.Value ?? node?.InnerText;
        }

        internal static T GetObjectFromXml<T>(string path)
        {
            using (var reader = XmlReader.Create(path, new XmlReaderSettings { IgnoreComments = true }))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        internal static T XmlDeserializeFromString<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        internal static string XmlSerializeToString<T>(T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Writes the XML text to the file; the folder is created when missing.
        /// </summary>
        internal static void CreateXmlFile(string path, string xml)
        {
            FileManager.CreateDirectoryIfNotExists(Path.GetDirectoryName(Path.GetFullPath(path)));
            GetDocumentFromXmlString(xml).Save(path);
        }

        /// <summary>
        /// Deserializes a config element into the model its name stands for.
        /// </summary>
        internal static object GetTaskFromXmlNode(XmlNode node)
        {
            var type = node.Name.GetTypeByString();
            using (var reader = new StringReader(node.OuterXml))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }
    }
}
