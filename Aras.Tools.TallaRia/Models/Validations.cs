/*
 * Holds a validations block: custom checks and application checks, with failonerror and warning
 * from its base class.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("validations")]
    public class Validations : FailOnErrorAndWarningProperty
    {
        /// <summary>
        /// Both lists start empty so the serializer can add to them through their getters.
        /// </summary>
        public Validations()
        {
            CustomDependences = new Collection<CustomElement>();
            ArasApplications = new Collection<ArasApplication>();
        }

        [XmlElement("custom")]
        public Collection<CustomElement> CustomDependences { get; private set; }

        [XmlElement("application")]
        public Collection<ArasApplication> ArasApplications { get; private set; }
    }
}
