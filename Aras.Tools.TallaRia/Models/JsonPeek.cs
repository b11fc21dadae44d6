using System.Linq;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// Class for manipulate from json files
    /// </summary>
    [XmlRoot("jsonpeek")]
    public class JsonPeek: FailOnErrorProperty
    {
        /// <summary>
        /// Empty constructor keeps the parameterless form the serializer needs.
        /// </summary>
        public JsonPeek()
        {
        }
        /// <summary>
        /// The json file path
        /// </summary>
        [XmlAttribute("file")]
        public string File { get; set; }
        /// <summary>
        /// The path to obtain value
        /// </summary>
        [XmlAttribute("path")]
        public string Path { get; set; }
        /// <summary>
        /// Store result
        /// </summary>
        [XmlAttribute("property")]
        public string Property { get; set; }
    }
}
