using System.Linq;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    /// <summary>
    /// Class for encrypt values from xml files
    /// </summary>
    [XmlRoot("encrypt")]
    public class Encrypt: FailOnErrorProperty
    {
        /// <summary>
        /// Encrypt value
        /// </summary>
        public Encrypt()
        {
        }
        /// <summary>
        /// Property for algorithm
        /// </summary>
        [XmlAttribute("algorithm")]
        public string Algorithm { get; set; }
        /// <summary>
        /// Property for property
        /// </summary>
        [XmlAttribute("property")]
        public string Property { get; set; }
        /// <summary>
        /// Property for value to encrypt
        /// </summary>
        [XmlAttribute("value")]
        public string Value { get; set; }
    }
}
