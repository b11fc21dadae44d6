using System.Linq;
using System.Xml;

namespace Aras.Tools.SolutionUpgrade
{
    /// <summary>
    /// Codes start at 10000 so they never clash with lower error codes used elsewhere.
    /// </summary>
    public enum eUnresolvedError
    {
        UE_DATA_SOURCE = 10000,
        UE_RELATED_ITEM = 10001,
        UE_SOURCE_REL = 10002,
        UE_RELATED_REL = 10003,
        UE_FOREIGN_PROP = 10004,
        UE_RELATED_RELITEM = 10005
        // just adding 10000 in order to differentiate from too existing errors
    }

    /// <summary>
    /// it is a record of unresolved error to manage and show for user
    /// </summary>
    public struct UnresolvedReference
    {
        /// <summary>
        /// Holds one of the eUnresolvedError values cast to int.
        /// </summary>
        public int m_faultcode;
        public XmlNode m_problem_node; // node with unresolve ref
    }

}
