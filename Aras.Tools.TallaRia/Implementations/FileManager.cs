using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Aras.Tools.TallaRia.Implementations
{
    /// <summary>
    /// File system operations of the tool. Deleting something that does not exist is not an error.
    /// </summary>
    internal static class FileManager
    {
        internal static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        internal static bool DirectroryExists(string path)
        {
            return Directory.Exists(path);
        }

        internal static void CreateDirectoryIfNotExists(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Creates an empty file, and its folder when missing.
        /// </summary>
        internal static void CreateFileIfNotExists(string path)
        {
            if (!File.Exists(path))
            {
                CreateDirectoryIfNotExists(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.Create(path).Dispose();
            }
        }

        internal static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        internal static void DeleteDirectory(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        /// <summary>
        /// Returns true when the folder was empty and has been deleted.
        /// </summary>
        internal static bool DeleteDirectoryIfEmpty(string path)
        {
            if (Directory.Exists(path) && !Directory.EnumerateFileSystemEntries(path).Any())
            {
                Directory.Delete(path);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Full path of the folder that holds the file or folder.
        /// </summary>
        internal static string GetParetnPathByPath(string path)
        {
            return Path.GetDirectoryName(Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        }

        /// <summary>
        /// The deepest folder that holds all the given files.
        /// </summary>
        internal static string GetCommonRootPathFromListOfPath(IList<string> paths)
        {
            var folders = paths.Select(path => GetParetnPathByPath(path).Split(Path.DirectorySeparatorChar)).ToList();
            var common = folders.First().AsEnumerable();
            foreach (var folder in folders.Skip(1))
            {
                common = common.Zip(folder, (x, y) => new { x, y }).TakeWhile(p => p.x == p.y).Select(p => p.x).ToList();
            }

            var root = string.Join(Path.DirectorySeparatorChar.ToString(), common);
            return root.Length == 0 ? Path.DirectorySeparatorChar.ToString() : root;
        }

        /// <summary>
        /// Copies the file into the target folder under its own name; the folder is created when
        /// missing.
        /// </summary>
        internal static void CopyFileByPath(string sourcePath, string targetDirectory, bool overwrite)
        {
            CreateDirectoryIfNotExists(targetDirectory);
            File.Copy(sourcePath, Path.Combine(targetDirectory, Path.GetFileName(sourcePath)), overwrite);
        }

        internal static string GetContentFileByPath(string path)
        {
            return File.ReadAllText(path);
        }

        internal static void SerializeToJsonFile<T>(string path, T value)
        {
            CreateDirectoryIfNotExists(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonConvert.SerializeObject(value, Formatting.Indented));
        }

        internal static T DeserializeFromJsonFile<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }
    }
}
