/*
 * Root of a package file: the info element, package-level property elements and the installation
 * element.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("package")]
    public class PackageConfig
    {
        /// <summary>
        /// Only the property list is created here; info and installation stay null when their
        /// elements are absent.
        /// </summary>
        public PackageConfig()
        {
            Properties = new Collection<PropertyPackage>();
        }

        [XmlElement("info")]
        public PackageInfo PackageInfo { get; set; }

        [XmlElement("property")]
        public Collection<PropertyPackage> Properties { get; private set; }

        [XmlElement("installation")]
        public Installation Installation { get; set; }
    }

}
