/*
 * Describes a custom element, used in dependencies and validations, that can define properties and
 * run peeks, exec tasks, file loads, encryptions and nested if blocks. The name property is bound
 * twice: as an attribute to the string Property and as repeated child elements to Properties, and
 * the serializer tells them apart by node kind.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("custom")]
    public class CustomElement : FailOnErrorAndWarningProperty
    {
        /// <summary>
        /// The collections have private setters and are filled through their getters, so they are
        /// created here.
        /// </summary>
        public CustomElement()
        {
            Properties = new Collection<PropertyPackage>();
            XmlPeeks = new Collection<XmlPeek>();
            Execs = new Collection<Exec>();
            IfElements = new Collection<IfElement>();
            LoadFiles = new Collection<LoadFile>();
            JsonPeeks = new Collection<JsonPeek>();
            Encrypts = new Collection<Encrypt>();
        }

        [XmlAttribute("property")]
        public string Property { get; set; }

        [XmlElement("property")]
        public Collection<PropertyPackage> Properties { get; private set; }

        [XmlElement("xmlpeek")]
        public Collection<XmlPeek> XmlPeeks { get; private set; }

        [XmlElement("exec")]
        public Collection<Exec> Execs { get; private set; }

        [XmlElement("if")]
        public Collection<IfElement> IfElements { get; private set; }

        [XmlElement("loadfile")]
        public Collection<LoadFile> LoadFiles { get; private set; }

        [XmlElement("jsonpeek")]
        public Collection<JsonPeek> JsonPeeks { get; private set; }

        [XmlElement("encrypt")]
        public Collection<Encrypt> Encrypts { get; private set; }
    }
}
