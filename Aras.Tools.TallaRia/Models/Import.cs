/*
 * Describes an import task from a directory and a manifest file name.
 */
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("import")]
    public class Import : FailOnErrorProperty
    {
        public Import()
        {
            // The manifest name defaults to imports.mf when the mfile attribute is absent.
            ManifestFileName = "imports.mf";
        }

        [XmlAttribute("dir")]
        public string Direct { get; set; }

        [XmlAttribute("mfile")]
        public string ManifestFileName { get; set; }
    }
}
