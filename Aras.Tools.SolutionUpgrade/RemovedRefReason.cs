/*
 * Reason codes for a removed reference: by type, relationship or item.
 */
namespace Aras.Tools.SolutionUpgrade
{
    public enum RemovedRefReason 
    { 
        RRR_Type,
        RRR_Relationship,
        RRR_Item
    };
}
