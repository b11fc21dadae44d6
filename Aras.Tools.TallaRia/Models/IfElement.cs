/*
 * An if block that accepts every child AllTask accepts, plus a test attribute.
 */
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("if")]
    public class IfElement : AllTask
    {
        [XmlAttribute("test")]
        public string Test { get; set; }
    }
}
