/*
 * Looks up message text by key, optionally filling in string arguments.
 */
using Aras.Tools.SolutionUpgrade;

namespace Aras.Tools.SolutionUpgrade
{
    public interface IResourceManager
    {
        string GetMessage(string key);
        string GetMessage(string key, params string[] args);
    }
}
