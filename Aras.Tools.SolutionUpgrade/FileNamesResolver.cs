using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Aras.Tools.SolutionUpgrade
{
    /// <summary>
    /// Provides functionality to resolve file paths case-insensitively and return their actual casing.
    /// </summary>
    internal static class FileNamesResolver
    {
        private const string VeryLongPathPrefix = @"\\?\";

        /// <summary>
        /// Resolves the actual file path casing for a given relative or absolute path.
        /// </summary>
        /// <param name="path">The path to resolve (case-insensitively).</param>
        /// <returns>The path with actual case from the file system, or null if not found.</returns>
        public static string ResolveRealFilePathCaseInsensitive(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }

            var hasLongPathPrefix = StripLongPathPrefix(ref path);
            var resolvedPath = Path.IsPathRooted(path)
                ? ResolveAbsolutePathCaseInsensitive(path)
                : ResolveRelativeToCurrentDirectory(path);

            // Restore long path prefix if needed and path resolution was successful
            if (hasLongPathPrefix && resolvedPath != null)
            {
                return VeryLongPathPrefix + resolvedPath;
            }

            return resolvedPath;
        }

        /// <summary>
        /// Works on the path in place and reports whether the prefix was present, so the caller can
        /// restore it afterwards.
        /// </summary>
        private static bool StripLongPathPrefix(ref string path)
        {
            if (path.StartsWith(VeryLongPathPrefix, StringComparison.Ordinal))
            {
                path = path.Substring(VeryLongPathPrefix.Length);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The resolver returns a relative result, which is then anchored at the current directory
        /// to produce a full path.
        /// </summary>
        private static string ResolveRelativeToCurrentDirectory(string relativePath)
        {
            var result = ResolveRealFilePathCaseInsensitive(Environment.CurrentDirectory, relativePath);
            if (string.IsNullOrEmpty(result))
            {
                return null;
            }

            // Remove leading ".\" if present after path resolution
            var pathForCombining = result.StartsWith($".{Path.DirectorySeparatorChar}") ? result.Substring(2) : result;
            return Path.Combine(Environment.CurrentDirectory, pathForCombining);
        }

        /// <summary>
        /// Drive or UNC root is kept as typed. Only the segments after it are matched against the
        /// disk.
        /// </summary>
        private static string ResolveAbsolutePathCaseInsensitive(string absolutePath)
        {
            if (string.IsNullOrWhiteSpace(absolutePath) || !Path.IsPathRooted(absolutePath))
            {
                return null;
            }

            var normalizedPath = NormalizePath(absolutePath);
            var root = Path.GetPathRoot(normalizedPath);
            if (string.IsNullOrEmpty(root))
            {
                return null;
            }

            var remainingPath = normalizedPath.Substring(root.Length);
            var segments = SplitPathSegments(remainingPath);
            
            if (segments.Length == 0)
            {
                return root; // Return root directory itself
            }

            return BuildResolvedPath(root, segments, isAbsolute: true);
        }

        /// <summary>
        /// Returns a path relative to baseDirectory, not an absolute one. Input "./a/B.txt" returns
        /// ".\a\b.txt" (with the disk's real casing) when that file exists.
        /// </summary>
        internal static string ResolveRealFilePathCaseInsensitive(string baseDirectory, string relativePath)
        {
            if (string.IsNullOrWhiteSpace(baseDirectory) || string.IsNullOrWhiteSpace(relativePath))
            {
                return null;
            }

            var normalizedPath = NormalizePath(relativePath);
            var hasLeadingDot = StripLeadingDot(ref normalizedPath);

            if (string.IsNullOrEmpty(normalizedPath))
            {
                return null;
            }

            var segments = SplitPathSegments(normalizedPath);
            if (segments.Length == 0)
            {
                return null;
            }

            var result = BuildResolvedPath(Path.GetFullPath(baseDirectory), segments, isAbsolute: false);
            // Prefix is restored only when the input had it, so callers get back the same relative
            // form they passed in.
            return result != null && hasLeadingDot ? $".{Path.DirectorySeparatorChar}" + result : result;
        }

        /// <summary>
        /// Accepts both separator styles so that mixed input splits consistently on any OS.
        /// </summary>
        private static string NormalizePath(string path) => 
            path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);

        private static bool StripLeadingDot(ref string path)
        {
            if (path.StartsWith("." + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                path = path.Substring(2);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Dropping empty entries makes "a//b" and a trailing separator give the same segments as
        /// "a/b".
        /// </summary>
        private static string[] SplitPathSegments(string path) => 
            path.Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// Returns null when a segment is missing or when nothing was resolved. Input of only "."
        /// segments therefore yields null.
        /// </summary>
        private static string BuildResolvedPath(string startPath, string[] segments, bool isAbsolute)
        {
            var currentPath = startPath;
            var resolvedSegments = new List<string>();

            for (int i = 0; i < segments.Length; i++)
            {
                var segment = segments[i];
                var isLastSegment = i == segments.Length - 1;

                if (!ProcessSegment(segment, ref currentPath, resolvedSegments, isLastSegment, isAbsolute))
                {
                    return null;
                }
            }

            if (resolvedSegments.Count == 0)
            {
                return null;
            }

            // Combine resolved segments
            var result = startPath;
            foreach (var resolvedSegment in resolvedSegments)
            {
                result = Path.Combine(result, resolvedSegment);
            }

            // For absolute paths, ensure we don't end up with trailing separators that weren't there originally
            if (isAbsolute && result.Length > startPath.Length && result.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                result = result.TrimEnd(Path.DirectorySeparatorChar);
            }

            // For relative paths, reconstruct without extra separator at the start
            if (!isAbsolute)
            {
                result = string.Join(Path.DirectorySeparatorChar.ToString(), resolvedSegments);
            }

            return result;
        }

        private static bool ProcessSegment(string segment, ref string currentPath, 
            List<string> resolvedSegments, bool isLastSegment, bool isAbsolute)
        {
            if (segment == ".")
            {
                // Current directory - skip
                return true;
            }
            else if (segment == "..")
            {
                // Parent directory - drop the last resolved segment, or keep the step when there is
                // none to drop, so a relative path can lead above its base
                if (resolvedSegments.Count > 0 && resolvedSegments[resolvedSegments.Count - 1] != "..")
                {
                    resolvedSegments.RemoveAt(resolvedSegments.Count - 1);
                }
                else
                {
                    resolvedSegments.Add(segment);
                }
                currentPath = Path.GetDirectoryName(currentPath);
                return !string.IsNullOrEmpty(currentPath);
            }

            // Find actual name case for this segment
            string actualName = null;
            // Intermediate segments must be directories. The last one is tried as a file first,
            // and as a directory only for absolute paths.
            if (isLastSegment)
            {
                // For the last segment, be more flexible with matching
                actualName = FindActualNameInDirectory(currentPath, segment, false);
                
                // If not found as a file and this is an absolute path, 
                // it might be a directory path
                if (actualName == null && isAbsolute)
                {
                    actualName = FindActualNameInDirectory(currentPath, segment, true);
                }
            }
            else
            {
                actualName = FindActualNameInDirectory(currentPath, segment, true); // directories first
            }

            if (actualName == null)
            {
                return false; // File or directory not found
            }

            resolvedSegments.Add(actualName);
            currentPath = Path.Combine(currentPath, actualName);
            return true;
        }

        /// <summary>
        /// Returns the first entry that matches ignoring case. If several names differ only by
        /// case, enumeration order decides which one wins.
        /// </summary>
        private static string FindActualNameInDirectory(string directoryPath, string name, bool isDirectory)
        {
            // Handle long path prefixes before calling Directory.Exists
            var pathToCheck = directoryPath;
            if (directoryPath.StartsWith(VeryLongPathPrefix, StringComparison.Ordinal))
            {
                pathToCheck = directoryPath.Substring(VeryLongPathPrefix.Length);
            }
            
            if (!Directory.Exists(pathToCheck))
            {
                return null;
            }

            var enumeration = isDirectory 
                ? Directory.EnumerateDirectories(pathToCheck)
                : Directory.EnumerateFiles(pathToCheck);
                
            foreach (var item in enumeration)
            {
                var itemName = Path.GetFileName(item);
                if (string.Equals(itemName, name, StringComparison.OrdinalIgnoreCase))
                {
                    return itemName; // Return actual case
                }
            }
            
            return null; // Not found
        }
    }
}
