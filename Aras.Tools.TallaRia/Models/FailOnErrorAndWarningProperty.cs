/*
 * Supplies the failonerror attribute shared by the task models, and a second base that adds a
 * warning attribute.
 */
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    public class FailOnErrorProperty
    {
        public FailOnErrorProperty()
        {
            // failonerror defaults to true, so a task without the attribute has FailOnError set.
            FailOnError = true;
        }

        [XmlAttribute("failonerror")]
        public bool FailOnError { get; set; }
    }

    public class FailOnErrorAndWarningProperty : FailOnErrorProperty
    {
        /// <summary>
        /// Warning is kept as a raw string and is not parsed here.
        /// </summary>
        [XmlAttribute("warning")]
        public string Warning { get; set; }
    }
}
