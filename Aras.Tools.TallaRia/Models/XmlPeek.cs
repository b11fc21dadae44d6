using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// Reads the value of an XPath from an XML file or text into a property.
    /// </summary>
    [XmlRoot("xmlpeek")]
    public class XmlPeek : FailOnErrorProperty
    {
        [XmlAttribute("file")]
        public string File { get; set; }

        [XmlAttribute("text")]
        public string Text { get; set; }

        [XmlAttribute("xpath")]
        public string XPath { get; set; }

        [XmlAttribute("property")]
        public string Property { get; set; }

        /// <summary>
        /// Null when the element is absent.
        /// </summary>
        [XmlElement("namespaces")]
        public XmlNamespaces Namespaces { get; set; }
    }
}
