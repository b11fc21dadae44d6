/*
 * Describes an item that something else refers to, keyed by its type and id, along with how strong
 * the reference is and whether it is direct or comes from a get request.
 */
using System.Xml;

namespace Aras.Tools.SolutionUpgrade
{
    public class ReferencedItem
    {
        public (string, string) Key { get; private set; }
        public ReferenceType ReferenceType { get; }
        public ReferenceStrength ReferenceStrength { get; }
        public XmlNode GetRequest { get; }

        public ReferencedItem(string type, 
            string id,
            ReferenceStrength refStrength,
            ReferenceType referenceType)
        {
            Key = (type, id);
            this.ReferenceType = referenceType;
            this.ReferenceStrength = refStrength;
        }

        public ReferencedItem(string type, string id,
            ReferenceStrength refStrength) : this(type, id, refStrength, ReferenceType.Direct)
        { }

        /// <summary>
        /// Only this constructor sets GetRequest, and such references are always Optional; the
        /// other two constructors leave GetRequest null.
        /// </summary>
        public ReferencedItem(string type, string id,
            XmlNode request) : this(type, id, ReferenceStrength.Optional, ReferenceType.GetRequest)
        {
            GetRequest = request;
        }
    }
}
