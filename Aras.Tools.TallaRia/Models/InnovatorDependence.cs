/*
 * Holds an innovator version requirement, with failonerror and warning attributes from its base
 * class.
 */
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("innovator")]
    public class InnovatorDependence : FailOnErrorAndWarningProperty
    {
        [XmlAttribute("version")]
        public string Version { get; set; }
    }
}
