/*
 * Describes a copy task, taking a single file or a fileset and a target directory from todir;
 * failonerror comes from the base class.
 */
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("copy")]
    public class Copy : FailOnErrorProperty
    {
        [XmlAttribute("file")]
        public string File { get; set; }

        [XmlAttribute("todir")]
        public string ToDirect { get; set; }

        [XmlElement("fileset")]
        public FileSet FileSet { get; set; }
    }
}
