/*
 * Describes a language pack import by path and package; debug is false and failonerror true when
 * their attributes are absent.
 */
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("import_language_pack")]
    public class ImportLanguagePack : FailOnErrorProperty
    {
        [XmlAttribute("path")]
        public string Path { get; set; }

        [XmlAttribute("package")]
        public string Package { get; set; }

        [XmlAttribute("debug")]
        public bool Debug { get; set; }
    }
}
