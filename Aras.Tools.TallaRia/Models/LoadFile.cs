using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// Dataset for load file
    /// </summary>
    [XmlRoot("loadfile")]
    public class LoadFile : FailOnErrorProperty
    {
        /// <summary>
        /// The path of file to load
        /// </summary>
        [XmlAttribute("file")]
        public string FilePath { get; set; }

        /// <summary>
        /// Specify destination for loaded text file
        /// </summary>
        [XmlAttribute("property")]
        public string Property { get; set; }

        /// <summary>
        /// The encoding for read and write file
        /// </summary>
        [XmlAttribute("encoding")]
        public string Encoding { get; set; }
    }
}
