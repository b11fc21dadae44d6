using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// One language file of a package: resource elements whose keys the config names as @{key}.
    /// A resource with a type also becomes a property.
    /// </summary>
    [XmlRoot("resources")]
    public class ContentResourceFile
    {
        public ContentResourceFile()
        {
            Resources = new Collection<ContentResource>();
        }

        [XmlElement("resource")]
        public Collection<ContentResource> Resources { get; private set; }
    }

    [XmlRoot("resource")]
    public class ContentResource
    {
        [XmlAttribute("key")]
        public string Key { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }

        [XmlAttribute("type")]
        public string TypeProperty { get; set; }
    }
}
