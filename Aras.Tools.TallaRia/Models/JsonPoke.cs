using System;
using System.Xml;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// Class for manipulate to json files
    /// </summary>
    [XmlRoot("jsonpoke")]
    public class JsonPoke : FailOnErrorProperty
    {
        /// <summary>
        /// The json file path
        /// </summary>
        [XmlAttribute("file")]
        public string File { get; set; }
        /// <summary>
        /// The json path to insert value
        /// </summary>
        [XmlAttribute("path")]
        public string Path { get; set; }
        /// <summary>
        /// The value for insert in json file
        /// </summary>
        [XmlAttribute("value")]
        public string Value { get; set; }
        /// <summary>
        /// The operation for json file
        /// </summary>
        [XmlAttribute("action")]
        public string Action { get; set; }
    }
}
