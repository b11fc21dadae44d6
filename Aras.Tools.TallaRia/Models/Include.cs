/*
 * Four single-attribute models for fileset entries, each carrying only the name attribute of its
 * include, exclude, includesfile or excludesfile element; they differ only in type and root
 * element name.
 */
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("include")]
    public class Include
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
    }

    [XmlRoot("exclude")]
    public class Exclude
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
    }

    [XmlRoot("includesfile")]
    public class IncludesFile
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
    }

    [XmlRoot("excludesfile")]
    public class ExcludesFile
    {
        [XmlAttribute("name")]
        public string Name { get; set; }
    }
}
