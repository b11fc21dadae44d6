/*
 * Thin static wrappers over File.Exists and Directory.Exists, which return false rather than
 * throwing for null or missing paths.
 */
using System.IO;

namespace Aras.Tools.QuameVanGui.Implementations
{
    internal static class FileManager
    {
        internal static bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        internal static bool DirectroryExists(string directoryPath)
        {
            return Directory.Exists(directoryPath);
        }
    }
}
