/*
 * Describes a named property with a value, a type, a label and a readonly flag, read from a
 * property element.
 */
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("property")]
    public class PropertyPackage
    {
        public PropertyPackage()
        {
            // type defaults to text when the attribute is absent, and readonly to false.
            TypeValue = "text";
            LabelProperty = Name;
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("value")]
        public string Value { get; set; }

        [XmlAttribute("type")]
        public string TypeValue { get; set; }

        [XmlAttribute("label")]
        public string LabelProperty { get; set; }

        [XmlAttribute("readonly")]
        public bool ReadOnly { get; set; }
    }
}
