using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// resources/resources.config.xml: the resource file of each language, paths relative to the
    /// resources folder.
    /// </summary>
    [XmlRoot("languages")]
    public class LanguageFiles
    {
        public LanguageFiles()
        {
            Files = new Collection<LanguageFile>();
        }

        [XmlElement("language")]
        public Collection<LanguageFile> Files { get; private set; }
    }

    [XmlRoot("language")]
    public class LanguageFile
    {
        [XmlAttribute("code")]
        public string Language { get; set; }

        [XmlAttribute("path")]
        public string Path { get; set; }
    }
}
