/*
 * Two-valued enum saying whether a customization is added or removed.
 */
namespace Aras.Tools.SolutionUpgrade
{
    public enum CustomizationAction
    {
        Add,
        Remove
    }
}
