/*
 * Holds one condition on an application: a value, a dbvar name, a path and the result the check is
 * expected to give.
 */
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("condition")]
    public class ConditionApplication
    {
        public ConditionApplication()
        {
            // expected_result defaults to true when the attribute is left out.
            ExpectedResult = true;
        }

        [XmlAttribute("value")]
        public string Value { get; set; }

        [XmlAttribute("dbvar")]
        public string DbVar { get; set; }

        [XmlAttribute("path")]
        public string Path { get; set; }

        [XmlAttribute("expected_result")]
        public bool ExpectedResult { get; set; }
    }
}
