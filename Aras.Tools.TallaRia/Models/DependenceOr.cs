/*
 * Groups alternatives under an or element: any number of innovator version entries and application
 * entries, each collected in its own list.
 */
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace Aras.Tools.TallaRia.Models
{
    [XmlRoot("or")]
    public class DependenceOr
    {
        /// <summary>
        /// Both lists are created here because the serializer adds to them through their getters.
        /// </summary>
        public DependenceOr()
        {
            InnovatorDependences = new Collection<InnovatorDependence>();
            ApplicationDependences = new Collection<ArasApplication>();
        }

        [XmlElement("innovator")]
        public Collection<InnovatorDependence> InnovatorDependences { get; private set; }

        [XmlElement("application")]
        public Collection<ArasApplication> ApplicationDependences { get; private set; }
    }
}
