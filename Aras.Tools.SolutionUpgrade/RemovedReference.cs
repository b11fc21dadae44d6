/*
 * Holds one removed reference as source and target strings plus a reason code, all fixed at
 * construction and exposed read-only; Reason turns the code into resource text.
 */
using System.Linq;

namespace Aras.Tools.SolutionUpgrade
{
  public class RemovedReference
  {
    private string _from;
    private string _to;
    private RemovedRefReason _reason;

    public RemovedReference(string from, string to, RemovedRefReason reason)
    {
      _from = from;
      _to = to;
      _reason = reason;
    }

    public string From
    {
      get { return _from; }
    }

    public string To
    {
      get { return _to; }
    }

    /// <summary>
    /// Each known reason maps to its resource message; any other value yields the literal
    /// "Unknown", which is not looked up in the resources.
    /// </summary>
    public string Reason
    {
      get
      {
        switch (_reason)
        {
          case RemovedRefReason.RRR_Type:
            return ResourceManager.ResourceManagerInstance.GetMessage("RemovedReferenceTypeReason");
          case RemovedRefReason.RRR_Relationship:
            return ResourceManager.ResourceManagerInstance.GetMessage("RemovedReferenceRelationshipReason");
          case RemovedRefReason.RRR_Item:
            return ResourceManager.ResourceManagerInstance.GetMessage("RemovedReferenceItemReason");
          default:
            return "Unknown";
        }
      }
    }
  }
}
