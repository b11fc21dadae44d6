/*
 * Describes an echo task whose message can come from the message attribute or from the element's
 * text; file maps to LogFile, and append is false when absent.
 */
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("echo")]
    public class Echo : FailOnErrorProperty
    {
        [XmlAttribute("file")]
        public string LogFile { get; set; }

        [XmlAttribute("append")]
        public bool AppendToFile { get; set; }

        [XmlAttribute("message")] 
        public string Message { get; set; }

        [XmlText] 
        public string Text { get; set; }

    }
}
