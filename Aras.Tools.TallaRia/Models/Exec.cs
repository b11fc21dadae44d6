/*
 * Describes an exec task: the program, its base and working directories, command line, a timeout,
 * output and action strings, a property name and any AML child elements.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("exec")]
    public class Exec : FailOnErrorProperty
    {
        public Exec()
        {
            // Timeout starts at 0 and keeps that value when the timeout attribute is missing; when
            // present, the attribute must parse as an int.
            Timeout = 0;
            ItemsNode = new Collection<object>();
        }

        [XmlAttribute("program")]
        public string Program { get; set; }

        [XmlAttribute("basedir")]
        public string BaseDirectory { get; set; }

        [XmlAttribute("commandline")]
        public string CommandLine { get; set; }

        [XmlAttribute("workingdir")]
        public string WorkingDirect { get; set; }

        [XmlAttribute("timeout")]
        public int Timeout { get; set; }

        [XmlAttribute("output")]
        public string Output { get; set; }

        [XmlAttribute("action")]
        public string Action { get; set; }

        /// <summary>
        /// The items are typed as object, so AML children are not bound to a model class here;
        /// unlike the other collections this one has a public setter.
        /// </summary>
        [XmlElement("AML")]
        public Collection<object> ItemsNode { get; set; }

        [XmlAttribute("property")]
        public string Property { get; set; }    
    }
}
