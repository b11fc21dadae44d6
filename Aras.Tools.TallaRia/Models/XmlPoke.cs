using System.Xml;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// Changes the nodes an XPath selects in an XML file, or in the XML held by a property: sets
    /// their value, sets an attribute (action setAttribute) or appends a child (action appendChild).
    /// </summary>
    [XmlRoot("xmlpoke")]
    public class XmlPoke : FailOnErrorProperty
    {
        [XmlAttribute("file")]
        public string File { get; set; }

        [XmlAttribute("property")]
        public string Property { get; set; }

        [XmlAttribute("xpath")]
        public string XPath { get; set; }

        [XmlAttribute("action")]
        public string Action { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }

        /// <summary>
        /// The value child element, used with appendChild; its content is the XML to append.
        /// </summary>
        [XmlElement("value")]
        public XmlElement ValueNode { get; set; }

        [XmlElement("namespaces")]
        public XmlNamespaces Namespaces { get; set; }
    }
}
