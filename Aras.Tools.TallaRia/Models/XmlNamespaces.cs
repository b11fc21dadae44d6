/*
 * Holds the namespace children of a namespaces element in one list, created empty by the
 * constructor so the serializer can add to it.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("namespaces")]
    public class XmlNamespaces
    {
        public XmlNamespaces()
        {
            XmlNamespace = new Collection<XmlNamespace>();
        }

        [XmlElement("namespace")]
        public Collection<XmlNamespace> XmlNamespace { get; private set; }
    }
}
