/*
 * Holds a tool name, defaulting to "Libs", plus the manifest and patches-folder paths.
 */
namespace Aras.Tools.SolutionUpgrade.DBPatches
{
    public class DBUpdateConfig
    {
        public string ToolName { get; set; } = "Libs";

        public string DBUpdatedManifestFilePath { get; set; }
        public string DBPatchesFolderPath { get; set; }
    }
}
