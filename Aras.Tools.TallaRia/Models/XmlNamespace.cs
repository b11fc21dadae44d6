/*
 * Pairs a namespace prefix with its uri, as read from a namespace element.
 */
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("namespace")]
    public class XmlNamespace
    {
        [XmlAttribute("prefix")]
        public string Prefix { get; set; }

        [XmlAttribute("uri")]
        public string UniformResourceIdentifier { get; set; }
    }
}
