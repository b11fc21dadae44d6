/*
 * Holds the info block of a package file; its values are child elements, not attributes, each read
 * as text.
 */
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("info")]
    public class PackageInfo
    {
        /// <summary>
        /// type defaults to aia and tool_minimal_version_required to 1.0 when those elements are
        /// missing; the other fields stay null.
        /// </summary>
        public PackageInfo()
        {
            TypePackage = "aia";
            ToolMinVersionRequired = "1.0";
        }

        [XmlElement("name")]
        public string Name { get; set; }

        [XmlElement("label")]
        public string Label { get; set; }

        [XmlElement("version")]
        public string Version { get; set; }

        [XmlElement("version_label")]
        public string VersionLabel { get; set; }

        [XmlElement("tool_minimal_version_required")]
        public string ToolMinVersionRequired { get; set; }

        [XmlElement("owner")]
        public string Owner { get; set; }

        [XmlElement("type")]
        public string TypePackage { get; set; }

        [XmlElement("description")]
        public string Description { get; set; }

        [XmlElement("copyright")]
        public string Copyright { get; set; }

        [XmlElement("package_icon")]
        public string PackageIcon { get; set; }

        [XmlElement("more_information_url")]
        public string MoreInformationLink { get; set; }
    }
}
