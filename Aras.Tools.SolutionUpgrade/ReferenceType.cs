/*
 * Two enums: how references to unknown packages are handled, and which kind of reference is meant.
 */
namespace Aras.Tools.SolutionUpgrade
{
    public enum ReferencesToUnknownPackages
    {
        RemoveSilently = 0,    // default behaviour
        RemoveWithWarning = 1,
        DoNotRemove = 2
    }
    public enum ReferenceType
    {
        Direct, DirectPoly, GetRequest, ItemTypeInstance, ItemTypeEdit
    }
}
