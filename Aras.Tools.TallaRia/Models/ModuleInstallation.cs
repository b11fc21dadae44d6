/*
 * Models a module element: everything AllTask holds, plus properties, if blocks, a dependencies
 * element, and attributes for id, label, description, the required and optional property lists and
 * an optional flag.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("module")]
    public class ModuleInstallation : AllTask
    {
        public ModuleInstallation()
        {
            Properties = new Collection<PropertyPackage>();
            IfElements = new Collection<IfElement>();
            LabelModule = Id;
        }

        [XmlElement("property")]
        public Collection<PropertyPackage> Properties { get; private set; }

        /// <summary>
        /// Null when the module has no dependencies element.
        /// </summary>
        [XmlElement("dependencies")]
        public DependenciesModule DependenciesModule { get; set; }

        [XmlElement("if")]
        public Collection<IfElement> IfElements { get; private set; }

        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlAttribute("label")]
        public string LabelModule { get; set; }

        [XmlAttribute("description")]
        public string Description { get; set; }

        /// <summary>
        /// Both property lists are read as raw strings; nothing here splits them into names.
        /// </summary>
        [XmlAttribute("required_properties")]
        public string RequiredProperties { get; set; }

        [XmlAttribute("optional_properties")]
        public string OptionalProperties { get; set; }

        [XmlAttribute("optional")]
        public bool Optional { get; set; }
    }
}
