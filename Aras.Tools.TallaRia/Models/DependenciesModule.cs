/*
 * Models a module's dependencies element: or groups, custom checks, application entries and one
 * innovator element.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Aras.Tools.TallaRia.Models
{

    [XmlRoot("dependencies")]
    public class DependenciesModule
    {
        public DependenciesModule()
        {
            DependenceOr = new Collection<DependenceOr>();
            ApplicationDependences = new Collection<ArasApplication>();
            CustomDependences = new Collection<CustomElement>();
        }

        [XmlElement("or")]
        public Collection<DependenceOr> DependenceOr { get; private set; }

        [XmlElement("custom")]
        public Collection<CustomElement> CustomDependences { get; private set; }

        /// <summary>
        /// This is the only child held as a single object rather than a collection, so it stays
        /// null when the element is absent, while the three lists are created empty in the
        /// constructor.
        /// </summary>
        [XmlElement("innovator")]
        public InnovatorDependence InnovatorDependence { get; set; }

        [XmlElement("application")]
        public Collection<ArasApplication> ApplicationDependences { get; private set; }
    }
}
