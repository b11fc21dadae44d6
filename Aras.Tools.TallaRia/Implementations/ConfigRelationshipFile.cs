/*
 * Turns the delete, copy, XML poke and JSON poke task definitions of a package config into the
 * full paths of the files those tasks will change, without touching the files. Each method returns
 * a new list. A file set goes through ParsingFileSet only when it has at least one include or
 * exclude entry, and a single File entry is appended after the file set results.
 */
using System.Collections.Generic;
using System.IO;
using Aras.Tools.TallaRia.Models;
using Aras.Tools.TallaRia.Tasks.Common;
using System.Linq;

namespace Aras.Tools.TallaRia.Implementations
{
    internal class ConfigRelationshipFile
    {
        internal static IList<string> GetDeleteChangedFiles(Delete delete, string moduleDirectoryPath)
        {
            List<string> retVal = new List<string>();
            IList<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();

            if (delete.FileSet != null)
            {
                if (delete.FileSet.Include.Any() || 
                    delete.FileSet.Exclude.Any() || 
                    delete.FileSet.ExcludesFile.Any() || 
                    delete.FileSet.IncludesFile.Any())
                {
                    var parsingFileSet = new ParsingFileSet(delete.FileSet, moduleDirectoryPath);
                    files = parsingFileSet.GetFiles();
                }
            }

            if (!string.IsNullOrEmpty(delete.File))
            {
                string path = Path.Combine(moduleDirectoryPath, delete.File);
                // Delete paths resolve against the module directory; the null value is never read
                // because only the keys are returned.
                files.Add(new KeyValuePair<string, string>(path, null));
            }

            retVal.AddRange(files.Select(x => x.Key));
            return retVal;
        }

        internal static IList<string> GetCopyChangedFiles(Copy copy, string moduleDirectoryPath, string packagePath)
        {
            IList<string> retVal = new List<string>();
            // Copy sources resolve against the package path, while destinations resolve under
            // ToDirect inside the module directory.
            var toDirect = Path.Combine(moduleDirectoryPath, copy.ToDirect);
            IList<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();

            if (copy.FileSet != null)
            {
                if (copy.FileSet.Include.Any() ||
                    copy.FileSet.Exclude.Any() ||
                    copy.FileSet.ExcludesFile.Any() ||
                    copy.FileSet.IncludesFile.Any())
                {
                    var parsingFileSet = new ParsingFileSet(copy.FileSet, packagePath);
                    files = parsingFileSet.GetFiles();
                }
                
            }

            if (!string.IsNullOrEmpty(copy.File))
            {
                var path = Path.Combine(packagePath, copy.File);
                // The empty value means the file lands directly in the destination directory, with
                // no subdirectory.
                files.Add(new KeyValuePair<string, string>(path, string.Empty));
            }

            foreach (var file in files)
            {
                var fileName = new DirectoryInfo(file.Key).Name;
                // The destination is the target directory, then the pair value as a subdirectory,
                // then the last name segment of the source; e.g. moduleDirectoryPath C:\m,
                // ToDirect bin and File lib\a.dll give C:\m\bin\a.dll.
                var filePath = Path.Combine(Path.Combine(toDirect, file.Value), fileName);
                retVal.Add(filePath);
            }

            return retVal;
        }

        internal static IList<string> GetXmlPokeChangedFiles(XmlPoke xmlPoke, string moduleDirectoryPath)
        {
            IList<string> retVal = new List<string>();
            // An empty or missing File yields an empty list rather than the module directory
            // itself.
            if (!string.IsNullOrEmpty(xmlPoke.File))
            {
                string path = Path.Combine(moduleDirectoryPath, xmlPoke.File);
                retVal.Add(path);
            }

            return retVal;
        }

        internal static IList<string> GetJsonPokeChangedFiles(JsonPoke jsonPoke, string moduleDirectoryPath)
        {
            IList<string> retVal = new List<string>();
            string path = Path.Combine(moduleDirectoryPath, jsonPoke.File);
            retVal.Add(path);
            return retVal;
        }
    }
}
