/*
 * Describes a delete task that names a directory, a single file or a fileset; failonerror comes
 * from the base class.
 */
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("delete")]
    public class Delete : FailOnErrorProperty
    {
        [XmlAttribute("dir")]
        public string Dir { get; set; }

        [XmlAttribute("file")]
        public string File { get; set; }

        [XmlElement("fileset")]
        public FileSet FileSet { get; set; }
    }
}
