/*
 * Describes an application check read from an application element: its name, whether it should
 * exist, and a list of condition children.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("application")]
    public class ArasApplication : FailOnErrorAndWarningProperty
    {
        public ArasApplication()
        {
            Conditions = new Collection<ConditionApplication>();
            // Exists stays true unless the exists attribute says otherwise, so an application
            // element without it counts as exists=true.
            Exists = true;
        }

        [XmlElement("condition")]
        public Collection<ConditionApplication> Conditions { get; private set; }

        [XmlAttribute("exists")]
        public bool Exists { get; set; }

        [XmlAttribute("name")]
        public string NameApplication { get; set; }
    }
}
