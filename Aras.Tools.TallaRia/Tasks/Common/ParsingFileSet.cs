using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aras.Tools.TallaRia.Models;
using Microsoft.Extensions.FileSystemGlobbing;
using Microsoft.Extensions.FileSystemGlobbing.Abstractions;

namespace Aras.Tools.TallaRia.Tasks.Common
{
    /// <summary>
    /// Resolves a fileset: ant-style patterns ("**/*.xml") from include and exclude elements and
    /// from pattern files (one pattern a line), under basedir combined with the given base folder.
    /// With no include pattern every file is included.
    /// </summary>
    internal class ParsingFileSet
    {
        private readonly FileSet _fileSet;
        private readonly string _baseDir;
        private IList<KeyValuePair<string, string>> _files;

        internal ParsingFileSet(FileSet fileSet, string baseDir)
        {
            _fileSet = fileSet;
            _baseDir = baseDir ?? string.Empty;
        }

        private string RootPath => Path.GetFullPath(Path.Combine(_baseDir, _fileSet.BaseDirectory ?? string.Empty));

        /// <summary>
        /// Key: full path of a matched file; value: its folder relative to the fileset root ("" for
        /// files in the root itself).
        /// </summary>
        internal IList<KeyValuePair<string, string>> GetFiles()
        {
            if (_files != null)
            {
                return new List<KeyValuePair<string, string>>(_files);
            }

            var includes = _fileSet.Include.Select(x => x.Name)
                .Concat(_fileSet.IncludesFile.SelectMany(x => ReadPatterns(x.Name))).ToList();
            var excludes = _fileSet.Exclude.Select(x => x.Name)
                .Concat(_fileSet.ExcludesFile.SelectMany(x => ReadPatterns(x.Name)));

            var matcher = new Matcher();
            matcher.AddIncludePatterns(includes.Any() ? includes.Select(NormalizePattern) : new[] { "**/*" });
            matcher.AddExcludePatterns(excludes.Select(NormalizePattern));

            var rootPath = RootPath;
            _files = matcher.Execute(new DirectoryInfoWrapper(new DirectoryInfo(rootPath))).Files
                .Select(match => new KeyValuePair<string, string>(
                    Path.GetFullPath(Path.Combine(rootPath, match.Path)),
                    Path.GetDirectoryName(match.Path) ?? string.Empty))
                .ToList();

            return new List<KeyValuePair<string, string>>(_files);
        }

        /// <summary>
        /// The fileset root and every folder between it and a matched file, deepest first, so that
        /// removing empty subfolders folder by folder clears nested empty folders as well.
        /// </summary>
        internal IList<string> GetDeletedFolders()
        {
            var rootPath = RootPath.TrimEnd(Path.DirectorySeparatorChar);
            var folders = new HashSet<string> { rootPath };
            foreach (var file in GetFiles())
            {
                var folder = Path.GetDirectoryName(file.Key);
                while (folder != null && folder.Length > rootPath.Length && folders.Add(folder))
                {
                    folder = Path.GetDirectoryName(folder);
                }
            }

            return folders.OrderByDescending(x => x.Length).ToList();
        }

        private IEnumerable<string> ReadPatterns(string patternsFile)
        {
            return File.ReadAllLines(Path.Combine(_baseDir, patternsFile))
                .Select(x => x.Trim())
                .Where(x => x.Length > 0);
        }

        private static string NormalizePattern(string pattern)
        {
            return pattern.Replace('\\', '/');
        }
    }
}
